/*
 * Shows the support e-mail address for XAML binding and, on a tap, opens the device mail client
 * with a mailto link. If no client can handle the link, it shows a translated alert that includes
 * the address instead.
 */
using dalmedor.Utils;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPage : ContentPage {
        public string SupportEmail { get; set; }

        public ContactPage() {
            // The property raises no change notification, so it is set before BindingContext is
            // assigned.
            SupportEmail = App.SUPPORT_EMAIL;
            InitializeComponent();
            BindingContext = this;
        }

        private async void OnSupportClick(object sender, EventArgs e) {
            // CanOpenAsync checks for a mail handler first, so devices without one get the alert
            // rather than a failed launch.
            if (await Launcher.CanOpenAsync(new Uri("mailto:" + App.SUPPORT_EMAIL))) {
                await Launcher.OpenAsync(new Uri("mailto:" + App.SUPPORT_EMAIL));
            } else {
                // Any {0} placeholder in the translated text receives the support address.
                string message = String.Format(
                    TextUtils.Translate("AboutUsNotStartEmailClientMessage"), App.SUPPORT_EMAIL
                );
                await DisplayAlert(
                    TextUtils.Translate("AboutUsNotStartEmailClient"),
                    message,
                    TextUtils.Translate("Ok")
               );
            }
        }
    }
}
