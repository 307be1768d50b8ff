using dalmedor.Models;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static dalmedor.Helpers.Constants;

namespace dalmedor.Views
{
    [QueryProperty(nameof(Pos), "pos")]
    public partial class GoalsPage : ContentPage
    {
    }
}
