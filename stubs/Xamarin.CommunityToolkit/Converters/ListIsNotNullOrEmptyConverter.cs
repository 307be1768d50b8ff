// Stand-in for Xamarin.CommunityToolkit.Converters.ListIsNotNullOrEmptyConverter (Xamarin.CommunityToolkit 1.x).
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Converters
{
    /// <summary>true for a list with at least one item; false for null or an empty list.</summary>
    public class ListIsNotNullOrEmptyConverter : ValueConverterExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return false;
            if (value is IEnumerable list)
                return list.GetEnumerator().MoveNext();

            throw new ArgumentException("Value is not a list", nameof(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
