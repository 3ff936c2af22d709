/*
 * Turns a boolean flag into a font weight: Bold for true, and Normal for false, null or a value
 * that is not a bool. ConvertBack maps only Bold back to true, and any other weight or type reads
 * as false.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace DorreNix
{
    public class FontWeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FontWeight tempValue = FontWeights.Normal;
            // A nullable bool that has a value boxes as a plain bool, so it passes this check too.
            if (value is bool)
            {
                bool isboldExpander = (bool)value;

                if (isboldExpander)
                {
                    tempValue = FontWeights.Bold;
                }
                else
                {
                    tempValue = FontWeights.Normal;
                }
            }
            else
            {
                tempValue = FontWeights.Normal;
            }
            return tempValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool tempValue = false;
            if (value is FontWeight)
            {
                FontWeight weight = (FontWeight)value;

                // Compares by weight value, so only exactly Bold matches, and heavier weights such
                // as ExtraBold or Black give false.
                if (weight == FontWeights.Bold)
                {
                    tempValue = true;
                }
                else
                {
                    tempValue = false;
                }
            }
            else
            {
                tempValue = false;
            }
            return tempValue;
        }
    }
}
