#pragma warning disable CS1591

namespace dalmedor.Views {
    [global::Xamarin.Forms.QueryPropertyAttribute("DalmedorUserId", "dalmedorUserId")]
    public partial class CalendarPage : global::Xamarin.Forms.ContentPage {
    }
}
#pragma warning restore CS1591
