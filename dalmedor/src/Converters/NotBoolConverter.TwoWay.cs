/*
 * Negates a boolean in both directions, so it works for two-way bindings as well as one-way ones.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
    /// <summary>
    /// Convertar en bool till en omvänd bool.
    /// </summary>
    public class NotBoolConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-bool value throws on the unbox.
            return !((bool)value);
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Same negation as Convert, so a round trip returns the original value.
            return !((bool)value);
        }
    }
}
