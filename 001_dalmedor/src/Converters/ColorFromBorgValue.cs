using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
    public class ColorFromBorgValue : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Borg 6 (no effort) is green, 13 yellow and 20 (maximal) red.
            return Color.FromHsla((20 - (int)value) / 42.0, 0.8, 0.6);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 0;
        }
    }
}
