/*
 * Maps a bound flag to an opacity, fading items whose flag is off. It converts one way only.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
    /// <summary>
    /// Full opacity for true, faded for false.
    /// </summary>
    public class OpacityFromBool : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than a boolean true gives 0.4, including null and values of other
            // types.
            return value is bool b && b ? 1.0 : 0.4;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
