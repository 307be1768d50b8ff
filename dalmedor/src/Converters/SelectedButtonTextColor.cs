/*
 * Maps a boolean selection flag to a button text color: white when true, the "Text" resource when
 * false. ConvertBack returns false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
	public class SelectedButtonTextColor : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (bool)value ? Color.White : (Color)Application.Current.Resources["Text"];
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return false;
		}
	}
}
