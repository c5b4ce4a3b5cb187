/*
 * Negates a bound bool for Xamarin.Forms bindings, and ConvertBack reuses Convert, so inverting
 * twice restores the original value.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Lorrorix.Converters
{
    public class BooleanInverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool b)
            {
                return !b;
            }

            // Anything that is not a bool, null included, maps to false rather than true.
            return false;
        }

        /// <summary>
        /// Inverts the value back, as Convert does.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
