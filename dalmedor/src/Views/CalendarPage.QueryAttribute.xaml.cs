using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    [global::Xamarin.Forms.QueryPropertyAttribute("DalmedorUserId", "dalmedorUserId")]
    public partial class CalendarPage : global::Xamarin.Forms.ContentPage
    {
    }
}
