using dalmedor.Common;
using dalmedor.Localization;
using dalmedor.Models;
using dalmedor.Resources;
using dalmedor.Services;
using dalmedor.Services.Common;
using dalmedor.Services.EventHandler;
using dalmedor.Services.Logging.Events;
using dalmedor.ViewModels;
using Xamarin.CommunityToolkit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views.Modules {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Pos), "pos")]
    public partial class GoalsTemplate : ContentView {
    }
}
