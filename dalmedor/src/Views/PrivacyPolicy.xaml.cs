/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML, with no logic of its
 * own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPolicy : ContentPage
    {
        public PrivacyPolicy()
        {
            // Builds the XAML-declared controls; they cannot be used before this call.
            InitializeComponent();
        }
    }
}
