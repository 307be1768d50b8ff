// Stand-in for Xamarin.CommunityToolkit.Converters.BoolToObjectConverter (Xamarin.CommunityToolkit 1.x).
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Converters
{
    /// <summary>true → TrueObject, false → FalseObject.</summary>
    public class BoolToObjectConverter : ValueConverterExtension, IValueConverter
    {
        /// <summary>
        /// ConvertBack gives true for TrueObject, then false for FalseObject, else throws; Convert
        /// throws on non-bool values.
        /// </summary>
        public object TrueObject { get; set; }

        public object FalseObject { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool result)
                return result ? TrueObject : FalseObject;

            throw new ArgumentException("Value is not a valid boolean", nameof(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Equals(value, TrueObject))
                return true;
            if (Equals(value, FalseObject))
                return false;

            throw new ArgumentException("Value is neither TrueObject nor FalseObject", nameof(value));
        }
    }
}
