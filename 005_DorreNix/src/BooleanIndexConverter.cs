using System;
using System.Windows.Data;
using System.Globalization;

namespace DorreNix
{
    /// <summary>
    /// Same pattern as the enable converter, but null, non-numeric or unknown values fall back to
    /// FALSE.
    /// </summary>
    public class BooleanIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int returnValue = 0;
            string inputValue = ((int)BooleanFlag.FALSE).ToString();

            if (value != null)
            {
                inputValue = value.ToString();
            }

            if (int.TryParse(inputValue, out returnValue))
            {
                if ((returnValue != (int)BooleanFlag.TRUE) && (returnValue != (int)BooleanFlag.FALSE))
                {
                    returnValue = (int)BooleanFlag.FALSE;
                }
            }
            else
            {
                returnValue = (int)BooleanFlag.FALSE;
            }

            return returnValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws if the bound value is not a boxed int.
            return ((int)value).ToString();
        }
    }
}
