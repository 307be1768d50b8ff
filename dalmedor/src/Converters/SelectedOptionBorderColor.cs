/*
 * Maps a boolean selection flag to an option border: white when true, light grey "e3e3e3" when
 * false. ConvertBack returns false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
	public class SelectedOptionBorderColor : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (bool)value ? Color.White : Color.FromHex("e3e3e3");
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return false;
		}
	}
}
