/*
 * Turns an integer binding value into true only when it is exactly one; conversion back is
 * refused.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
    /// <summary>
    /// Convertar en int till en bool.
    /// </summary>
    public class IntToBoolConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Zero or two both give false, and a null or non-int value throws on the unbox.
            return (int)value == 1;
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
