/*
 * Produces a lighter version of a bound Color. A null value or white gives white, and ConvertBack
 * returns an empty string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters {
    public class FadedColor : IValueConverter {
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture) {
            if (value is null || ((Color)value).Equals (Color.White)) {
                return Color.White;
            }

            var color = (Color)value;
            // Colors with saturation under 0.2 only gain 0.25 luminosity. For example, a mid grey
            // at luminosity 0.5 becomes 0.75.
            if (color.Saturation < 0.2) {
                // For low saturation colors we'll add some luminosity
                return color.AddLuminosity (0.25);
            } else {
                // Colors brighter than 0.8 pass through unchanged. Others are set to luminosity
                // 0.9 and saturation 0.9, so luminosity 0.5 and saturation 0.6 both become 0.9.
                return color.Luminosity > 0.8 ? color : color.WithLuminosity (0.9).WithSaturation (0.9);
            }
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture) {
            return string.Empty;
        }
    }
}
