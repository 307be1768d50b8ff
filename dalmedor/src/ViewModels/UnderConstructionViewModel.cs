/*
 * Exposes one command that opens the URL passed as its command parameter in the system browser
 * through Xamarin.Essentials.
 */
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace dalmedor.ViewModels
{
    public class UnderConstructionViewModel
    {
        public ICommand OpenWebCommand { get; }

        public UnderConstructionViewModel()
        {
            OpenWebCommand = new Command(async (url) => await Browser.OpenAsync((string)url));
        }
    }
}
