/*
 * Converts a tag's type code between its stored text and a zero-based selection index. Convert
 * checks the number against the lowest and highest TagType members and subtracts one. ConvertBack
 * adds one and returns text. Out-of-range or unparsable input yields -1, which clears the
 * selection.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace DorreNix
{
    public class DataTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int returnValue = 0;
            int minTypeIndex = -1;
            int maxTypeIndex = -1;
            bool firstIndex = true;

            int inputValue;
            // A null value, such as a new tag without a Type, clears the selection like other text
            // that is not a number.
            if (value != null && int.TryParse(value.ToString(), out inputValue))
            {
                // Scans every TagType member for the lowest and highest values. Only the bounds
                // are checked, so a number in a gap inside the range still passes.
                foreach (Define.PropertyWindow.TagType enumType in Enum.GetValues(typeof(Define.PropertyWindow.TagType)))
                {
                    if (firstIndex)
                    {
                        minTypeIndex = (int)enumType;
                        maxTypeIndex = (int)enumType;
                        firstIndex = false;
                    }

                    if ((int)enumType < minTypeIndex)
                    {
                        minTypeIndex = (int)enumType;
                    }
                    if (maxTypeIndex < (int)enumType)
                    {
                        maxTypeIndex = (int)enumType;
                    }
                }

                if ((minTypeIndex <= inputValue) && (inputValue <= maxTypeIndex))
                {
                    // For example, an input of 3 that lies within the bounds yields index 2.
                    returnValue = inputValue - 1;
                }
                else
                {
                    returnValue = -1;
                }
            }
            else
            {
                returnValue = -1;
            }

            return returnValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int returnValue = 0;
            // A value that is not an int, such as null, becomes "0", and so does an index of -1.
            if (value is int)
            {
                returnValue = (int)value + 1;
            }
            else
            {
                returnValue = 0;
            }

            return returnValue.ToString();
        }
    }
}
