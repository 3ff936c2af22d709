/*
 * WPF value converter that returns the negation of a bool, for one-way use only since ConvertBack
 * throws.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace EgBrow
{
    [ValueConversion(typeof(Boolean), typeof(Boolean))]
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only an exact Boolean target type is accepted, so a bool? target throws here; a
            // value that is not a boxed bool fails at the cast.
            if (targetType != typeof(Boolean))
                throw new InvalidOperationException("The target must be a boolean");

            return !(Boolean)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
