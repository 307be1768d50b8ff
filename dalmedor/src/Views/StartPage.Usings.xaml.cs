using Syncfusion.SfChart.XForms;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using dalmedor.ViewModels;
using dalmedor.Models;
using dalmedor.Services.Api;

namespace dalmedor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartPage : ContentPage
    {
    }
}
