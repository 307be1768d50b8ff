using dalmedor.Services;
using Xamarin.Forms;

namespace dalmedor.Views
{
    [QueryProperty("Pos", "pos")]
    public partial class TrainingPlans : ContentPage
    {
    }
}
