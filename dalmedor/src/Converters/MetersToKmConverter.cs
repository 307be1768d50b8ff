/*
 * Floors a bound double of meters and formats it with DistanceUtils.MetersToKm, passing 1000. Any
 * exception, such as from null or a boxed int failing to unbox as double, gives an empty string.
 */
using dalmedor.Utils;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
	public class MetersToKmConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			try
            {
                return DistanceUtils.MetersToKm(Math.Floor((double)value), 1000);
            }
            catch
            {
                return string.Empty;
            }
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return 0;
		}
	}
}
