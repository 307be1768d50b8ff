/*
 * Turns date-change event arguments into the new date for a bound command; converting back throws.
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
            // Other types give null here, so the next line throws.
            var eventArgs = (value as DateChangedEventArgs);

            return eventArgs.NewDate;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
