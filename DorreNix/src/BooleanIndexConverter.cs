/*
 * Converts a stored flag between text and an integer for a bound control. Anything other than the
 * True or False member of Define.PropertyWindow.Boolean becomes False. ConvertBack turns the int
 * back into text.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace DorreNix
{
    public class BooleanIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int returnValue = 0;
            // Seeded so that a null value converts to False.
            string inputValue = ((int)Define.PropertyWindow.Boolean.False).ToString();

            if (value != null)
            {
                inputValue = value.ToString();
            }

            // Empty or non-numeric text fails to parse and falls to False below.
            if (int.TryParse(inputValue, out returnValue))
            {
                if ((returnValue != (int)Define.PropertyWindow.Boolean.True) && (returnValue != (int)Define.PropertyWindow.Boolean.False))
                {
                    returnValue = (int)Define.PropertyWindow.Boolean.False;
                }
            }
            else
            {
                returnValue = (int)Define.PropertyWindow.Boolean.False;
            }

            return returnValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((int)value).ToString();
        }
    }
}
