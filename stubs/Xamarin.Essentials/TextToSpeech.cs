// Stands in for the phone's speech synthesis (Xamarin.Essentials TextToSpeech): the stand-in phone
// has a Swedish (sv-SE) and an English (en-US) voice, and instead of speaking it prints what it
// would say on the console.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class TextToSpeech
    {
        public static Task<IEnumerable<Locale>> GetLocalesAsync()
        {
            IEnumerable<Locale> locales = new[]
            {
                new Locale("sv", "SE"),
                new Locale("en", "US")
            };
            return Task.FromResult(locales);
        }

        public static Task SpeakAsync(string text) => SpeakAsync(text, null);

        public static Task SpeakAsync(string text, SpeechOptions settings)
        {
            var locale = settings?.Locale;
            Console.WriteLine($"[phone] says ({(locale == null ? "default voice" : locale.Language + "-" + locale.Country)}): {text}");
            return Task.CompletedTask;
        }
    }

    public class SpeechOptions
    {
        public Locale Locale { get; set; }

        public float? Pitch { get; set; }

        public float? Volume { get; set; }
    }

    public class Locale
    {
        internal Locale(string language, string country)
        {
            Language = language;
            Country = country;
        }

        public string Language { get; }

        public string Country { get; }
    }
}
