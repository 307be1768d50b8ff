/*
 * Turns a bound hex string into a Color with Color.FromHex. A null value falls back to the app's
 * "Run" resource color, and ConvertBack always returns an empty string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
    public class ColorFromHex : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast to string throws InvalidCastException for any non-null value that is not a
            // string.
            return value != null ? Color.FromHex((string)value) : (Color)Application.Current.Resources["Run"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Empty;
        }
    }
}
