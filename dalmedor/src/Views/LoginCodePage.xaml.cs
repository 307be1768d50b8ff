/*
 * Login code-entry screen with six single-digit Entry boxes. Their focus and text-changed handlers
 * keep the shared digits array in step with the boxes, move focus forward, and spread a six-digit
 * paste into Digit_0 across all boxes. Once every box holds a digit, CheckCode sends the email and
 * number to ApiService.ValidatePasscodeAsync, stores the returned person as JSON in preferences
 * and replaces the app's main page. Both the back button and the go-back handler return to
 * LoginPage.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using dalmedor.Models;
using dalmedor.Services;
using dalmedor.Enumerations;
using Newtonsoft.Json;

namespace dalmedor.Views
{
    [QueryProperty(nameof(Email), "email")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginCodePage : ContentPage
    {
        /// <summary>
        /// Holds one slot per box, indexed by the number after the underscore in each box's
        /// ClassId. A null or empty slot means that box has no digit yet.
        /// </summary>
        private string[] digits = new string[6];
        private bool isPasted;
        /// <summary>
        /// Filled from the "email" navigation query parameter through the QueryProperty attribute,
        /// or by the second constructor, and sent with the code for validation.
        /// </summary>
        public string Email { get; set; }

        public LoginCodePage()
        {
            InitializeComponent();
            InfoText.Text = InfoText.Text.Replace("{0}", Email);

        }

        /// <summary>
        /// Sets Email before InitializeComponent so the {0} placeholder in InfoText is replaced
        /// with the address.
        /// </summary>
        public LoginCodePage(string email)
        {
            Email = email;
            InitializeComponent();
            InfoText.Text = InfoText.Text.Replace("{0}", Email);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so returning to the page starts with isPasted cleared and
            // the boxes refreshed from digits.
            ResetInput();
            this.FadeTo(1, 500);
        }

        void ResetInput()
        {
            digits.Initialize();
            Digit_0.Text = digits[0];
            Digit_1.Text = digits[1];
            Digit_2.Text = digits[2];
            Digit_3.Text = digits[3];
            Digit_4.Text = digits[4];
            Digit_5.Text = digits[5];
            isPasted = false;
        }

        private void OnInputFocus(object sender, System.EventArgs e)
        {
            var entry = (Entry)sender;
            // Focusing a box that already holds a digit clears both the box and its slot, so the
            // next keystroke replaces the digit instead of appending a second character.
            if (entry.Text != null && entry.Text.Length > 0)
            {
                // A ClassId of "Digit_3" gives index 3.
                var ix = int.Parse(entry.ClassId.Substring(entry.ClassId.IndexOf('_') + 1));
                // Clearing the text raises TextChanged, and OnInputChange fails to parse the empty
                // string, so it clears the slot again on its last line.
                digits[ix] = entry.Text = "";
            }
        }

        private void OnInputChange(object sender, System.EventArgs e)
        {
            var entry = (Entry)sender;
            var ix = int.Parse(entry.ClassId.Substring(entry.ClassId.IndexOf('_') + 1));
            // Text that is not a number, including empty text, falls through to the final line,
            // which clears both the box and the slot.
            if (int.TryParse(entry.Text, out int digit))
            {
                // Only the first box accepts a paste. Six numeric characters such as "482913" are
                // split so that digits[0] is "4" and digits[5] is "3".
                if (entry.ClassId == "Digit_0" && entry.Text.Length == 6)
                {
                    // Setting each box's text below raises TextChanged again. This flag keeps
                    // those events from checking the code early. Digit_0's own text is set only
                    // after this handler returns, so its event comes last: the Digit_0 case clears
                    // the flag, and a paste is checked exactly once.
                    isPasted = true;
                    for (var i = 0; i < 6; i++)
                    {
                        digits[i] = entry.Text[i].ToString();
                    }
                    Digit_0.Text = digits[0];
                    Digit_1.Text = digits[1];
                    Digit_2.Text = digits[2];
                    Digit_3.Text = digits[3];
                    Digit_4.Text = digits[4];
                    Digit_5.Text = digits[5];
                    return;
                }

                // Any other length, such as "47" after a second key press in one box, is cleared
                // below.
                if (entry.Text.Length == 1)
                {
                    switch (entry.ClassId)
                    {
                        case "Digit_0":
                            isPasted = false;
                            digits[0] = entry.Text;
                            // Focus moves forward only when the next box is empty; otherwise it
                            // stays on the box just edited.
                            if (string.IsNullOrWhiteSpace(Digit_1.Text))
                                Digit_1.Focus();
                            break;

                        case "Digit_1":
                            digits[1] = entry.Text;
                            if (string.IsNullOrWhiteSpace(Digit_2.Text))
                                Digit_2.Focus();
                            break;

                        case "Digit_2":
                            digits[2] = entry.Text;
                            if (string.IsNullOrWhiteSpace(Digit_3.Text))
                                Digit_3.Focus();
                            break;

                        case "Digit_3":
                            digits[3] = entry.Text;
                            if (string.IsNullOrWhiteSpace(Digit_4.Text))
                                Digit_4.Focus();
                            break;

                        case "Digit_4":
                            digits[4] = entry.Text;
                            if (string.IsNullOrWhiteSpace(Digit_5.Text))
                                Digit_5.Focus();
                            break;

                        case "Digit_5":
                            digits[5] = entry.Text;
                            // The last box has no box after it, so it drops focus instead.
                            Digit_5.Unfocus();
                            break;
                    }

                    // A pasted code is checked only once the Digit_0 event has cleared the flag.
                    if (IsCodeCompleted() && !isPasted)
                    {
                        CheckCode();
                    }

                    return;
                }

                digits[ix] = entry.Text = "";
                return;

            }

            digits[ix] = entry.Text = "";
        }

        /// <summary>
        /// Null slots join as nothing, so the string reaches length 6 only when all six boxes hold
        /// one character each. For example, five digits and a null give length 5 and false.
        /// </summary>
        bool IsCodeCompleted()
        {
            var code = string.Join("", digits);
            return code.Length == 6 && int.TryParse(code, out int val);
        }

        async void CheckCode()
        {
            var code = string.Join("", digits);
            if (code.Length != 6) return;

            // A null result covers both a rejected code and a failed call. The network check below
            // decides which message to show.
            var person = await ApiService.ValidatePasscodeAsync(App.ORG_ID, Email, int.Parse(code));
            if (person == null)
            {
                /* Check if device has internet connection */
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    await DisplayAlert("Fel kod", "Koden du skrev in stämmer inte med den vi skickat till dig. Om du har gjort flera försök, tänk på att använda den senaste koden –\u00A0varje kod är unik.", "OK");
                    return;
                }

                /* Tell the user that device has no internet connection and try to log in again at a later stage */
                await DisplayAlert("Ingen internetanslutning", "Din telefon verkar inte vara ansluten till Internet just nu, försök att logga in igen lite senare.", "OK");
                return;
            }

            var json = JsonConvert.SerializeObject(person);

            // The person is stored under the "User" key. Then a DalmedorId of 0 leads to
            // DalmedorSignUpPage and any other value to AppShell, each replacing the whole main
            // page.
            Preferences.Set("User", json);
            var r = ApiService.GetRegistrationsForPerson(person.Id);

            // Switch to proper page
            if (person.DalmedorId == 0)
                Application.Current.MainPage = new DalmedorSignUpPage();
            else
                Application.Current.MainPage = new AppShell();

        }

        /// <summary>
        /// Returns false when there is exactly one registration (ix stays 0) or exactly one Active
        /// registration (ix is its index). For example, three registrations with only index 1
        /// Active give false and ix 1. With zero or several Active registrations it returns true,
        /// and ix holds the last Active index or 0.
        /// </summary>
        bool UserMustChooseRegistration(List<Registration> registrations, out int ix)
        {
            ix = 0;

            if (registrations.Count == 1)
                return false;

            var numOfActiveRegistrations = 0;
            
            for (var i = 0; i < registrations.Count; i++)
            {
                if (registrations[i].Status == RegistrationStatus.Active)
                {
                    numOfActiveRegistrations++;
                    ix = i;
                }
            }

            return (numOfActiveRegistrations == 1) ? false : true;
        }

        /// <summary>
        /// Replaces the main page instead of navigating back, so this page is discarded.
        /// </summary>
        void OnGoBackClick(object sender, System.EventArgs e)
        {
            Application.Current.MainPage = new LoginPage();

        }

        protected override bool OnBackButtonPressed()
        {
            Application.Current.MainPage = new LoginPage();
            // Returning true marks the back press as handled, so the default back navigation does
            // not also run.
            return true;
        }

    }
}
