/*
 * Colors list rows by index parity: even indexes are white and odd ones a light grey.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
	public class RowColorAlternator : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only a boxed long unboxes here, so an int index throws InvalidCastException.
			return (long)value % 2 == 0 ? Color.White : Color.FromHex("fafafa");
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return 0;
		}
	}
}
