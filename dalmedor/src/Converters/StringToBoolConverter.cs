/*
 * Maps a string binding value to a boolean by exact text match; conversion back is refused.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
    /// <summary>
    /// Convertera en string till en bool.
    /// </summary>
    public class StringToBoolConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The comparison is case-sensitive, so "true" or null give false, and a non-string
            // value throws.
            return (string)value == "True";
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
