/*
 * Speaks text aloud, with an optional Xamarin.Essentials Locale that defaults to null.
 */
using Xamarin.Essentials;

namespace dalmedor.Services {
    public interface ISpeechHelper {
        void Speak (string text, Locale locale = null);
    }
}
