/*
 * Two Xamarin.Forms value converters for bindings. One turns a bool, number, string or object into
 * an inverted "is empty" flag. The other maps an int to a bool and back to 1 or 0.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
    public class NotBoolConverter : IValueConverter
    {
        /// <summary>
        /// Bools are negated. Int32, double and float give true only for zero. Strings give true
        /// when null or empty, and any other value gives true only when null. For example, 0 gives
        /// true and "a" gives false.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
                return !(bool)value;
            else if (value is Int32)
                return (Int32)value == 0;
            else if (value is double)
                return (double)value == 0;
            else if (value is float)
                return (float)value == 0;
            else if (value is string)
                return string.IsNullOrEmpty((string)value);
            else
                return value == null;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed bool; the original numeric or string type is not rebuilt.
            return !(bool)value;
        }
    }

    public class IntToBoolConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be null or a boxed Int32, so 0 or null gives false and 5 gives true.
            return value != null && (Int32)value != 0;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value == true ? 1 : 0;
        }
    }
}
