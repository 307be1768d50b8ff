/*
 * Converts a string holding HTML entities and URLs into a FormattedString of plain and hyperlink
 * spans. Convert decodes entities with TextUtils.HtmlToUnicode and splits the text into lines.
 * ProcessString cuts each line into StringSection pieces around http and https URLs, and
 * CreateSpan turns each piece into a Span or HyperlinkSpan. ProcessString adds a newline to the
 * last piece of every line, so Convert trims it only from the final span. ConvertBack is not
 * supported.
 */
using dalmedor.Utils;
using dalmedor.Tags;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using System.Text.RegularExpressions;

namespace dalmedor.Converters {
    public class HtmlStringConverter : IValueConverter {
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture) {
            // Null, empty or non-string values give an empty string, not a FormattedString.
            if (string.IsNullOrEmpty (value as string)) {
                return string.Empty;
            }

            //Quick hack to replace HTML unicode tags with real values
            var text = TextUtils.HtmlToUnicode ((string)value);

            FormattedString formattedText = new FormattedString ();
            // Line breaks are rebuilt from the newline that ProcessString appends to each line. An
            // empty line gives no sections, so it adds no span.
            var lines = text.Split ('\n');
            foreach (var line in lines) {
                var fillers = ProcessString (line);

                foreach (var filler in fillers) {
                    formattedText.Spans.Add (CreateSpan (filler));
                }
            }

            //Removeing last \n character
            if (formattedText.Spans.Count > 0)
                formattedText.Spans[(formattedText.Spans.Count -1)].Text = formattedText.Spans[(formattedText.Spans.Count - 1)].Text.TrimEnd('\n');
            return formattedText;
        }

        /// <summary>
        /// Sections with a Link become HyperlinkSpan and the rest become a plain Span.
        /// </summary>
        private Span CreateSpan (StringSection section) {
            if (!string.IsNullOrEmpty (section.Link)) {
                string trimmedText = section.Text;
                
                //Trim links that are longer than 64 characters
                if(trimmedText.Length > 64)
                {
                    // Keeps text up to and including the first '/' at or after index 9, but at
                    // least 30 characters, then " ... " and the last 30 characters. With no such
                    // '/', IndexOf gives -1, so max(0,30) keeps 30.
                    trimmedText = trimmedText.Substring(0, Math.Max(trimmedText.IndexOf('/', 9)+1, 30)) + " ... " + trimmedText.Substring(trimmedText.Length - 30, 30);
                }

                return new HyperlinkSpan
                {
                    Text = trimmedText,
                    Url = section.Link
                };
            }

            return new Span {
                Text = section.Text
            };
        }

        public IList<StringSection> ProcessString (string rawText) {
            // The match runs from the scheme to the next space, so trailing punctuation is caught
            // and trimmed below.
            const string pattern = "(https?://[^ ]+)";
            var matches = Regex.Matches (rawText, pattern, RegexOptions.Singleline);

            var fillers = new List<StringSection> ();

            var lastIdx = 0;
            foreach (Match match in matches) {
                // Text between the previous match and this one becomes a plain section, possibly
                // empty.
                fillers.Add (new StringSection { Text = rawText.Substring (lastIdx, match.Index - lastIdx) });
                lastIdx = match.Index + match.Length;

                //Clean string before adding to link
                var linkValue = match.Value;
                if (linkValue.EndsWith(".") || linkValue.EndsWith(",")) {
                    linkValue = linkValue.TrimEnd('.', ',');
                    lastIdx--;
                }

                var filler = new StringSection { 
                    Link = linkValue, 
                    Text = Regex.Replace(linkValue, "https?://", string.Empty)
                };
                fillers.Add (filler);
            }

            // Adds any text after the last match, or the whole line when nothing matched.
            if (lastIdx < rawText.Length) {
                fillers.Add (new StringSection { Text = rawText.Substring (lastIdx) });
            }

            //Add newline to end of list only if list contains anything
            if(fillers.Count > 0) {
                fillers[fillers.Count - 1].Text = fillers[fillers.Count - 1].Text + "\n";
            }

            return fillers;
        }
        /// <summary>
        /// Link stays null for plain text, which is how CreateSpan tells the two kinds of section
        /// apart.
        /// </summary>
        public class StringSection {
            public string Text { get; set; }
            public string Link { get; set; }
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException ();
        }
    }
}
