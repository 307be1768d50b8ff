/*
 * Reads the text of the TextTemplate control aloud through Xamarin.Essentials text-to-speech
 * whenever the handler fires, using a Swedish locale that is looked up once and then cached.
 */
using System;
using Xamarin.Essentials;
using System.Linq;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VoiceTest : ContentPage
    {
        /// <summary>
        /// Cached result of the Swedish locale lookup; if no "sv" locale exists it stays null, so
        /// the lookup runs again on every call.
        /// </summary>
        private Locale SpeechLocale;
        public VoiceTest()
        {
            InitializeComponent();
        }

        private async void OnEmailEntered(object sender, EventArgs e)
        {
            if (SpeechLocale == null)
            {
                var locales = await TextToSpeech.GetLocalesAsync();

                // Grab the first Swedish locale
                SpeechLocale = locales.Where(o => o.Language == "sv").FirstOrDefault();
            }

            // This method will allow you to specify optional settings for Volume, Pitch and Locale
            var settings = new SpeechOptions()
            {
                Volume = 1.0f,
                Pitch = 1.0f,
                Locale = SpeechLocale

            };
            // Speaks whatever TextTemplate holds at this moment.
            await TextToSpeech.SpeakAsync(TextTemplate.Text, settings);
        }
    }
}
