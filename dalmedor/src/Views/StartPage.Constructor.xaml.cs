/*
 * Builds the start page, loading its layout from the XAML that is compiled at build time.
 */
using dalmedor.Services;
using dalmedor.Views.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StartPage : ContentPage
	{
		public StartPage ()
		{
			// Must run first in the constructor, because controls named in the XAML stay null
			// until it runs.
			InitializeComponent ();
        }
    }
}
