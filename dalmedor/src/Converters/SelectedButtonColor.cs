/*
 * Maps a boolean selection flag to a button background: the "PrimaryLight" resource when true,
 * white when false. ConvertBack returns false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
	public class SelectedButtonColor : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (bool)value ? (Color)Application.Current.Resources["PrimaryLight"] : Color.White;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return false;
		}
	}
}
