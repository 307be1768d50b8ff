// Stand-in for Xamarin.CommunityToolkit.Converters.InvertedBoolConverter (Xamarin.CommunityToolkit 1.x).
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Converters
{
    /// <summary>true → false, false → true (both ways).</summary>
    public class InvertedBoolConverter : ValueConverterExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Invert(value);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Invert(value);

        static object Invert(object value)
        {
            if (value is bool b)
                return !b;

            throw new ArgumentException("Value is not a valid boolean", nameof(value));
        }
    }
}
