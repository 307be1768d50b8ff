/*
 * Builds a Xamarin.Forms page from its XAML and binds it to a new AboutViewModel.
 */
using dalmedor.ViewModels;
using Xamarin.Forms;

namespace dalmedor.Views
{
    public partial class AboutPage : ContentPage
    {
        public int SampleRate { get; set; }
        public int WaitTime { get; set; }
        public AboutPage()
        {
            InitializeComponent();
            // Each page instance gets its own view model for its XAML bindings.
            BindingContext = new AboutViewModel();
        }
    }
}
