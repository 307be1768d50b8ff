/*
 * Binds an int id to the color that Sport.GetColorFromDalmedorId gives for it. It converts one way
 * only.
 */
using dalmedor.Models;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace dalmedor.Converters
{
    public class ColorFromDalmedorId : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws unless the bound value is a boxed int.
            return Sport.GetColorFromDalmedorId((int)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
