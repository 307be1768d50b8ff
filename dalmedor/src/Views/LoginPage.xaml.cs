/*
 * Validates a typed e-mail address and asks ApiService to mail a login code. The sign of the
 * returned value picks the next step. A positive value swaps the main page for a code page, zero
 * offers to create an account in the browser, and a negative value shows an error worded by
 * network state. Banner taps open their parameter as an external link, and the banner slideshow is
 * set by focus and reduce-motion.
 */
using System.Text.RegularExpressions;
using System;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Essentials;
using dalmedor.ViewModels;
using Newtonsoft.Json;
using RestSharp;
using Newtonsoft.Json.Serialization;
using dalmedor.Services;

namespace dalmedor.Views
{
    public partial class LoginPage : ContentPage
    {       
        public LoginPage()
        {
            InitializeComponent();
            
            BindingContext = new LoginViewModel();
        }

        async void OnEmailEntered(object sender, EventArgs e)
        {
            var myEmail = ((Entry)sender).Text;
          
            // A null or whitespace-only entry is rejected here, so Trim below never runs on null.
            var validEmail = (!string.IsNullOrWhiteSpace(myEmail));
            if (validEmail)
            {
                myEmail = myEmail.Trim();
                Regex regx = new Regex(@"^[\w\.\-]+@[\w\-]+(\.[\w\-]+)*(\.([a-zA-Z]){2,})$");
                var match = regx.Match(myEmail);
                validEmail &= match.Success;
            }
            if (!validEmail)
            {
                await DisplayAlert("Oj, nu blev det fel!", "Det ser inte ut som om du har skrivit in en giltig e-postadress. Försök igen!", "OK");
                return;
            }           
            
            // The same trimmed address that passed the pattern is sent and later passed on to the
            // code page.
            var resp = await ApiService.SendMailWithCodeAsync(App.ORG_ID, myEmail);
            if (resp > 0)
            {
                // The page fades out over 500 ms before the main page is replaced.
                await this.FadeTo(0, 500);
                Application.Current.MainPage = new LoginCodePage(myEmail);
            }                
            else if (resp == 0)
            {
                // The first button returns true, so only "Skapa konto" opens the registration
                // page.
                bool createNew = await DisplayAlert("Konto saknas", "Vi hittar inget konto på dalmedor.example med denna e-postadress. Du kanske har använt en annan adress där?", "Skapa konto", "Försök igen");
                if (createNew) await Browser.OpenAsync("https://www.dalmedor.example/Konto/RegistreraLight.aspx");

            }
            else
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    await DisplayAlert("TEkniZZka pRobL3m  😱", "Det går inte att logga in just nu –\u00A0appen får inte kontakt med själva modermodemet. Försök igen lite senare.", "OK");
                else
                    await DisplayAlert("Ingen internetanslutning", "Din telefon verkar inte vara ansluten till Internet just nu, försök att logga in igen lite senare.", "OK");
        }      

        async void SupportClicked(object sender, EventArgs e)
        {

            var answer = await DisplayActionSheet("Kontakta oss via", "Avbryt", null, "Telefon", "E-post");
            switch (answer)
            {
                case "Telefon": 
                    break;
                case "E-post":
                    break;
            }

        }       

        async void ReadMoreClicked(object sender, EventArgs e)
        {
            
        }

        async void TermsAndConditionsClicked(object sender, EventArgs e)
        {

        }

        async void OnBanner_Tapped(object sender, EventArgs e)
        {
            // The tap gesture's parameter is read as a string, and a null or empty one does
            // nothing.
            string uriString = (string)((TappedEventArgs)e).Parameter;
            if (!string.IsNullOrEmpty(uriString))
            {
                await Browser.OpenAsync(uriString, BrowserLaunchMode.External);
            }
        }
        void OnEmailFocused(Object sender, FocusEventArgs e)
        {
           
            // Focus or reduce-motion sets the duration to 0, otherwise 2500; losing focus with
            // reduce-motion off restores 2500.
            BannerCarousel.SlideShowDuration = ((e.IsFocused)||(DependencyService.Get<ISettingsHelper>().IsReduceMotionEnabled())) ? 0 : 2500;
            
        }

    }
}
