using System;
using System.Globalization;
using System.Net;
using Xamarin.Forms;

namespace dalmedor.Converters
{
    /// <summary>
    /// Converta en html till unicode.
    /// </summary>
    public class HtmlToUnicode : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Decodes entities such as &amp; to &; a null string comes back as null, and a value
            // that is not a string throws.
            return WebUtility.HtmlDecode((string)value);
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
