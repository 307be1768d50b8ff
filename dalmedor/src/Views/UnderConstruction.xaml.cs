/*
 * Builds the under-construction page from its XAML markup and binds it to a view model.
 */
using dalmedor.ViewModels;
using Xamarin.Forms;

namespace dalmedor.Views
{
    public partial class UnderConstructionPage : ContentPage
    {
        public UnderConstructionPage()
        {
            InitializeComponent();

            // Each page instance gets its own new view model rather than a shared one.
            BindingContext = new UnderConstructionViewModel();
        }
    }
}
