/*
 * Two-way binding between an int and a flag that is true only at zero.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
    public class ZeroToBoolConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return (Int32)value == 0;
            
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back, true gives 0 and false gives 1, so nonzero values other than 1
            // don't survive a round trip.
            return (bool)value == true ? 0:1;
        }
    }
}
