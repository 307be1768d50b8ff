using VCard;
using dalmedor.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    public partial class ForumPage : ContentPage
    {
    }
}
