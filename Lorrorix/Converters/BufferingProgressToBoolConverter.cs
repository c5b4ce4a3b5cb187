/*
 * Gives true for any double other than exactly 0 or 1 (0.4 gives true, while 0 or 1 gives false);
 * non-double values give false, and converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Lorrorix.Converters
{
    public class BufferingProgressToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double progress && progress != 0 && progress != 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
