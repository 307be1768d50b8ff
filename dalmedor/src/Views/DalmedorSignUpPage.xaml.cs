/*
 * Sign-up page that binds a new DalmedorSignUpViewModel and handles its buttons. Sign-up and
 * continue leave the page the same way: pop one Shell level when StackNav is set, otherwise
 * replace the app's main page with a new AppShell. Support offers phone or email contact through
 * an action sheet.
 */
using dalmedor.Utils;
using dalmedor.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace dalmedor.Views
{
    [QueryProperty(nameof(StackNav), "stackNav")]
    public partial class DalmedorSignUpPage : ContentPage
    {
        /// <summary>
        /// Filled from the "stackNav" query parameter; when false the page was not pushed, so there
        /// is nothing to pop back to.
        /// </summary>
        public bool StackNav { get; set; }

        public DalmedorSignUpPage()
        {
            InitializeComponent();
            BindingContext = new DalmedorSignUpViewModel();
        }

		private async void OnSignupClicked(object sender, EventArgs e)
		{
			if (StackNav)
			{
				await Shell.Current.GoToAsync("..");
			}
			else
			{
				Application.Current.MainPage = new AppShell();
			}
		}

		private async void OnContinueClicked(object sender, EventArgs e)
		{
			if (StackNav)
			{
				await Shell.Current.GoToAsync("..");
			}
			else
			{
				Application.Current.MainPage = new AppShell();
			}
		}

		private async void OnSupportClicked(object sender, EventArgs e)
		{
			string phone = TextUtils.Translate("AboutUsContactViaPhone");
			string email = TextUtils.Translate("AboutUsContactViaEmail");

			// When App.SUPPORT_PHONE is null or empty the phone button gets empty text; the chosen
			// button's text is compared with the translated labels below.
			string result = await DisplayActionSheet(
                TextUtils.Translate("AboutUsContactVia"),
                TextUtils.Translate("Cancel"),
                null,
                string.IsNullOrEmpty(App.SUPPORT_PHONE) ? "" : TextUtils.Translate("AboutUsContactViaPhone"),
                TextUtils.Translate("AboutUsContactViaEmail"));

            if(result == phone)
            {
				try
				{
					// Any exception from the dialer is swallowed, so the tap just does nothing.
					PhoneDialer.Open(App.SUPPORT_PHONE);
				}
				catch (Exception) { }
			}
            else if (result == email)
            {
                var mailToUri = new Uri("mailto:" + App.SUPPORT_EMAIL);
				// Only opens when something can handle mailto; otherwise an alert shows the
				// address, plus the phone when one is set.
				if (await Launcher.CanOpenAsync(mailToUri))
                {
                    await Launcher.OpenAsync(mailToUri);
                    return;
                }

                string message = string.Format(TextUtils.Translate("AboutUsNotStartEmailClientMessage"), App.SUPPORT_EMAIL);
                if (!string.IsNullOrWhiteSpace(App.SUPPORT_PHONE))
                    message += string.Format(TextUtils.Translate("AboutUsNotStartEmailClientMessage2"), App.SUPPORT_PHONE);

				await DisplayAlert(TextUtils.Translate("AboutUsNotStartEmailClient"), message, TextUtils.Translate("Ok"));
            }
        }
	}
}
