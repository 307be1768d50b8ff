/*
 * Loads the XAML and binds a MoreViewModel, then on click asks to log out, removing the stored
 * "User" preference and replacing the app's root page with LoginPage.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

using dalmedor.ViewModels;

namespace dalmedor.Views
{
    public partial class MorePage : ContentPage
    {
        public MorePage()
        {
            InitializeComponent();

            BindingContext = new MoreViewModel();
        }

        public async void GlobalSettingsClicked(object sender, System.EventArgs e)
        {
            // DisplayAlert returns true only for "Ja"; choosing "Nej" leaves the preference and
            // the current page unchanged.
            if (await DisplayAlert("Logga ut", "Vill du logga ut?", "Ja", "Nej"))
            {
                Preferences.Remove("User");

                Application.Current.MainPage = new LoginPage();
            }
        }
    }
}
