/*
 * Reads the bound value's text as a float of seconds and formats it with
 * TimeUtils.SecondsToTimeString.
 */
using dalmedor.Utils;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
	public class SecondsToTimeString : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A failed parse leaves seconds at 0, and fractions are passed on without rounding.
			float.TryParse(value.ToString(), out float seconds);
			return TimeUtils.SecondsToTimeString(seconds, false);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return 0;
		}
	}
}
