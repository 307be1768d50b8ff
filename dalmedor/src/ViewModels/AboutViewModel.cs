using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace dalmedor.ViewModels
{
    /// <summary>
    /// The about page's version and copyright year; OpenWebCommand opens the URL given as the
    /// command parameter in the browser.
    /// </summary>
    public class AboutViewModel : BaseViewModel
    {
        public string Version { get; } = VersionTracking.CurrentVersion;
        public int CopyYear { get; } = DateTime.Now.Year;
        public ICommand OpenWebCommand { get; }

        public AboutViewModel()
        {
            Title = "Om";
            OpenWebCommand = new Command(async (url) => await Browser.OpenAsync((string)url));
        }
    }
}
