using System;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace dalmedor.Converters
{
    public class HtmlToUnicode : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return "";
            var text = value as String;
            // Numeric entities are replaced before HtmlDecode, each cast to a single char. So
            // "&#233;" becomes "é", but a code above 65535 wraps around, and a number too long for
            // int makes int.Parse throw.
            text = Regex.Replace(
                text,
                @"&#(\d+);",
                match => ((char)int.Parse(match.Groups[1].Value)).ToString()
            );
            return WebUtility.HtmlDecode(text);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
