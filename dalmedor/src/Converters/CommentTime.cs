using dalmedor.Utils;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
	/// <summary>
	/// A DateTime shown as a Swedish relative time ("för 5 minuter sen", "igår kl 18:30").
	/// </summary>
	public class CommentTime : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return TimeUtils.CommentTime((DateTime)value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
