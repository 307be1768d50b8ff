/*
 * Maps a boolean selection flag to an option background: the "PrimaryDark" resource when true,
 * transparent when false. ConvertBack returns false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
	public class SelectedOptionColor : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (bool)value ? (Color)Application.Current.Resources["PrimaryDark"] : Color.Transparent;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return false;
		}
	}
}
