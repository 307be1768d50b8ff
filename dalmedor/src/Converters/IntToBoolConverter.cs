/*
 * Maps an integer count to a boolean, optionally inverted; converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
    public class IntToBoolConverter : IValueConverter
    {
        public bool Invert { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var count = (int)value;

            // With Invert, 0 gives true and 3 false; otherwise only counts above zero give true.
            if (Invert) return 0 >= count;
            return 0 < count;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
