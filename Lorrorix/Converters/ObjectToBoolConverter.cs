/*
 * Turns a bound value into a bool that is true for any non-null value, including an empty string
 * or zero. Converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Lorrorix.Converters
{
    public class ObjectToBoolConverter : IValueConverter
    {
        /// <summary>
        /// True for any value that is not null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
