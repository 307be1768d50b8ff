// Stand-in for the Syncfusion.SfChart.XForms package (ChartBehavior, ChartZoomPanBehavior, ZoomMode,
// ChartTrackballBehavior): settings only, no touch handling.
namespace Syncfusion.SfChart.XForms
{
    public abstract class ChartBehavior
    {
    }

    public class ChartZoomPanBehavior : ChartBehavior
    {
        public ZoomMode ZoomMode { get; set; }
    }

    public enum ZoomMode
    {
        X
    }

    public class ChartTrackballBehavior : ChartBehavior
    {
        public bool ShowLabel { get; set; }

        public bool ShowLine { get; set; }
    }
}
