// Stand-in for the Syncfusion.SfChart.XForms package (ChartAxisLabelStyle,
// ChartTrackballAxisLabelStyle).
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    /// <summary>
    /// Label settings only: LabelFormat is stored and never applied to any text.
    /// </summary>
    public class ChartAxisLabelStyle : BindableObject
    {
        public static readonly BindableProperty LabelFormatProperty
            = BindableProperty.Create(nameof(LabelFormat), typeof(string), typeof(ChartAxisLabelStyle));

        public string LabelFormat
        {
            get { return (string)GetValue(LabelFormatProperty); }
            set { SetValue(LabelFormatProperty, value); }
        }
    }

    public class ChartTrackballAxisLabelStyle : ChartAxisLabelStyle
    {
        public Color BackgroundColor { get; set; }
    }
}
