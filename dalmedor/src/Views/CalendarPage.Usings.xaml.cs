using Syncfusion.SfChart.XForms;
using SkiaSharp;
using dalmedor.ViewModels;
using Xamarin.Forms;
using Xamarin.Essentials;
using SkiaSharp.Extended.Svg;
using Newtonsoft.Json;
using PanCardView.Commands;
using PanCardView.Behaviors;
using Xamarin.CommunityToolkit.Extensions;

namespace dalmedor.Views
{
    [QueryProperty(nameof(DalmedorUserId), "dalmedorUserId")]
    public partial class CalendarPage : ContentPage
    {
    }
}
