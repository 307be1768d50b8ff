/*
 * Exposes a command that opens whatever URL string it is given as its parameter in the external
 * browser, and leaves the page title empty.
 */
using System;
using Xamarin.Essentials;
using System.Windows.Input;
using Xamarin.Forms;
using dalmedor.Views;

namespace dalmedor.ViewModels
{
    public class DalmedorSignUpViewModel : BaseViewModel
    {
        // Constructor
        public DalmedorSignUpViewModel()
        {
            Title = "";

            OpenWebCommand = new Command(async (url) => await Browser.OpenAsync((string)url, BrowserLaunchMode.External));
        }

        public ICommand OpenWebCommand { get; }
    }
}
