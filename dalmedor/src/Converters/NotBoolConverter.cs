/*
 * Negates a bound boolean one way; converting back throws.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace dalmedor.Converters
{
    public class NotBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // XOR with true flips the value; a null or non-bool value makes the cast throw.
            return (bool)value ^ true;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
