/*
 * A tappable, underlined text span that carries a URL. Its color comes from the application's
 * TextLink resource, with a hex fallback. A tap on a URL containing the forum thread address pulls
 * out the subid value and navigates inside the Shell to ForumThreadPage. Any other URL opens in
 * the external browser.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace dalmedor.Tags
{
    public class HyperlinkSpan : Span
    {
        public static readonly BindableProperty UrlProperty = BindableProperty.Create(
            "Url", typeof(string), typeof(HyperlinkSpan), null);

        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        public HyperlinkSpan()
        {
            TextColor = (Color)(Application.Current.Resources["TextLink"] ?? Color.FromHex("333"));
            TextDecorations = TextDecorations.Underline;
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () =>
                {
                    if (Url.ToLower().Contains("dalmedor.example/forum/trad.aspx?subid="))
                    {
                        // Adding 6, the length of "subid=", puts p1 on the first character of the
                        // id.
                        var p1 = Url.IndexOf("subid=") + 6;
                        // The id ends at the first & or # or, failing both, at the end of the
                        // string. For example, ...trad.aspx?subid=42#p3 gives id 42.
                        var p2 = Url.IndexOfAny(new char[] {
                                    '&',
                                    '#'
                                });
                        if (p2 == -1)
                            p2 = Url.Length;

                        var id = Url.Substring(p1, p2 - p1);

                        await Shell.Current.GoToAsync($"ForumThreadPage?id={id}");
                    }
                    else
                    {
                        await Browser.OpenAsync(Url, BrowserLaunchMode.External);
                    }
                })
            });
        }
    }
}
