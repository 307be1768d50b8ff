/*
 * Converts text to and from HTML decimal character references and looks up localized strings.
 * UnicodeToHtml escapes characters with codes above 8496, plus 8205, as &#n; entities, and joins
 * UTF-16 surrogate pairs into one code point. HtmlToUnicode turns decimal references back into
 * characters and then runs WebUtility.HtmlDecode for everything else. Translate reads a resource
 * key for the current localization culture.
 */
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using dalmedor.Resources.Resx;
using Xamarin.CommunityToolkit.Helpers;

namespace dalmedor.Utils
{
    public class TextUtils
    {
        public TextUtils()
        {
        }

        public static string UnicodeToHtml(string text)
        {
            if (string.IsNullOrEmpty(text))
                return "";

            // The capacity is a guess 10% above the input length, leaving room for some entity
            // expansion.
            StringBuilder html = new StringBuilder((int) (text.Length * 1.1));
            int firstPart = 0;
            foreach (var c in text)
            {
                int i = Convert.ToInt32(c);
                if (i > 8496 || i == 8205)
                {
                    if (i > 0xD7FF && i < 0xE000) // fix for surrogate pair remove  Dx
                    {
                        if (i < 0xDc00)
                        {
                            // A high surrogate stores its partial code point and waits for the low
                            // one, which adds its offset from 0xDC00. For example, 0xD83D gives
                            // 0x3D·0x400+0x10000 = 0x1F400, and a following 0xDE00 adds 0x200,
                            // giving "&#128512;".
                            firstPart = ((i - 0xD800) * 0x400) + 0x10000;
                            continue;
                        }

                        // A low surrogate with no pending high surrogate is dropped.
                        if (firstPart == 0)
                        {
                            continue;
                        }

                        i = i + firstPart - 0xDC00;
                        firstPart = 0;
                    }

                    html.AppendFormat("&#{0};", i);
                }
                else
                {
                    html.Append(c);
                }
            }

            return html.ToString();
        }
        public static string HtmlToUnicode(string text)
        {
            //special case crash fix until WebUtility.HtmlDecode(text) can handle this char conversion     
            text = text.Replace("&zwj;", "&#8205;");

            string MatchToUnicode(Match m)
            {
                if (m.Groups.Count == 2)
                {
                    // A number too large for int fails the parse, and the whole reference is
                    // replaced with an empty string.
                    if (int.TryParse(m.Groups[1].Value, out int num))
                    {
                        return Char.ConvertFromUtf32(num);
                    }
                }
                return "";
            }

            // The lazy \d+? still takes every digit, because the match must end at ";".
            var r = new Regex(@"&#(\d+?);");
            var txt = r.Replace(text, MatchToUnicode);

            return WebUtility.HtmlDecode(txt);
        }

        public static string Translate(string key)
        {
            // Localized evaluates the lookup once here, so the result is a plain string that won't
            // follow later culture changes.
            var ls = new LocalizedString(() => AppResources.ResourceManager.GetString(key, LocalizationResourceManager.Current.CurrentCulture));

            return ls.Localized;
        }
    }
}
