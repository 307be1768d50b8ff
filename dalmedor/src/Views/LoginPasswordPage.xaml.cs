using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    [QueryProperty(nameof(Email), "email")]
    public partial class LoginPasswordPage : ContentPage
    {
        /// <summary>
        /// Also settable from the "email" query parameter when the page is reached by Shell route
        /// navigation, which can overwrite the value given to the constructor.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="email">Email provided from LoginPage</param>
        public LoginPasswordPage(string email)
        {
            Email = email;
            InitializeComponent();
        }

        /// <summary>
        /// Event fired when password is typed in and return key has been pressed.
        /// </summary>
        private void OnPasswordEntered(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Event fired the user wants to go back to email previous login page. 
        /// </summary>
        private void OnGoBackClick(Object sender, EventArgs e)
        {
            Application.Current.MainPage = new LoginPage();
        }

        /// <summary>
        /// Handles hardware back button being pressed. Overrides it and goes back to LoginPage. 
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Replaces the root page instead of popping, so there is no navigation stack to return
            // through; returning true stops the platform's default back handling, such as closing
            // the app.
            Application.Current.MainPage = new LoginPage();
            return true;
        }
    }
}
