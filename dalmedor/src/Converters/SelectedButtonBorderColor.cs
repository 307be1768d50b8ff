/*
 * Maps a boolean selection flag to a border color: green when true, grey "999" when false.
 * ConvertBack always returns false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
	public class SelectedButtonBorderColor : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (bool)value ? Color.Green : Color.FromHex("999");
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return false;
		}
	}
}
