/*
 * Maps a stored enable flag to an integer for a bound control, with the True member of
 * Define.PropertyWindow.Enable as the default. Null, unparsable text and any number other than the
 * True or False member all yield True. ConvertBack returns the int as text.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace DorreNix
{
    public class EnableIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int returnValue = 1;
            // Seeded so that a null value converts to True.
            string inputValue = ((int)Define.PropertyWindow.Enable.True).ToString();

            if (value != null)
            {
                inputValue = value.ToString();
            }

            if (int.TryParse(inputValue, out returnValue))
            {
                if ((returnValue != (int)Define.PropertyWindow.Enable.True) && (returnValue != (int)Define.PropertyWindow.Enable.False))
                {
                    returnValue = ((int)Define.PropertyWindow.Enable.True);
                }
            }
            else
            {
                returnValue = ((int)Define.PropertyWindow.Enable.True);
            }

            return returnValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((int)value).ToString();
        }
    }
}
