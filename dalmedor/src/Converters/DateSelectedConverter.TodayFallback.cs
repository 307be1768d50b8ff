/*
 * Turns a DateChangedEventArgs binding value into its NewDate, or today's date when the value is
 * null. ConvertBack always returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
	public class DateSelectedConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((DateChangedEventArgs)value)?.NewDate ?? DateTime.Today;
        }

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}

}
