using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
    /// <summary>
    /// Konvertera datum från dateselector.
    /// </summary>
    public class DateSelectedConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert selected date to local time
            return DateTime.SpecifyKind(((DateChangedEventArgs)value).NewDate, DateTimeKind.Local);
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way use is supported. Convert expects the DateChangedEventArgs from the
            // DateSelected event and throws for any other value.
            throw new NotSupportedException();
        }
    }
}
