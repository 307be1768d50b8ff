/*
 * Turns a Borg exertion rating into a color for bindings. It converts one way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
    public class ColorFromBorgValue : IValueConverter
    {
        /// <summary>
        /// The hue is (20 - value)/42 of the color circle. A rating of 6 gives 14/42, a third of
        /// the circle (green), 13 gives 1/6 (yellow), and 20 or higher gives 0 (red).
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Borg 6 (lightest) is green, 20 (hardest) red.
            return Color.FromHsla(Math.Max(0, 20 - (int)value) / 42.0, 1, 0.45);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
