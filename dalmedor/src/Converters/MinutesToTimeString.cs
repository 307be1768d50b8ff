/*
 * Reads the bound value's text as minutes and converts it to whole seconds for
 * TimeUtils.SecondsToTimeString.
 */
using dalmedor.Utils;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
	public class MinutesToTimeString : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A failed parse leaves minutes at 0. For example, 2.5 becomes Math.Floor(150) = 150
			// seconds.
			float.TryParse(value.ToString(), out float minutes);

			//Convert minutes to seconds
			minutes = (float)Math.Floor(minutes * 60);

			return TimeUtils.SecondsToTimeString(minutes, false);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return 0;
		}
	}
}
