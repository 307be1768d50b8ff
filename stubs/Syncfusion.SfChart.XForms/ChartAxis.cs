// Stand-in for the Syncfusion.SfChart.XForms package (ChartAxis, NumericalAxis,
// EdgeLabelsDrawingMode, ChartAxisLabelEventArgs): axis settings, passed the chart's BindingContext.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    /// <summary>
    /// Keeps axis settings and gives its BindingContext to the title and both label styles when one
    /// is assigned or the context changes; it draws no axis.
    /// </summary>
    public abstract class ChartAxis : BindableObject
    {
        private ChartAxisTitle title;
        private ChartAxisLabelStyle labelStyle;
        private ChartTrackballAxisLabelStyle trackballLabelStyle;

        // Raised for each label the axis draws; this stand-in draws none.
        public event EventHandler<ChartAxisLabelEventArgs> LabelCreated;

        public ChartAxisTitle Title
        {
            get { return title; }
            set { title = value; Inherit(value); }
        }

        public ChartAxisLabelStyle LabelStyle
        {
            get { return labelStyle; }
            set { labelStyle = value; Inherit(value); }
        }

        public ChartTrackballAxisLabelStyle TrackballLabelStyle
        {
            get { return trackballLabelStyle; }
            set { trackballLabelStyle = value; Inherit(value); }
        }

        public bool ShowTrackballInfo { get; set; }

        public DataTemplate TrackballLabelTemplate { get; set; }

        public EdgeLabelsDrawingMode EdgeLabelsDrawingMode { get; set; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Inherit(title);
            Inherit(labelStyle);
            Inherit(trackballLabelStyle);
        }

        private void Inherit(BindableObject child)
        {
            if (child != null)
                SetInheritedBindingContext(child, BindingContext);
        }
    }

    public class NumericalAxis : ChartAxis
    {
    }

    public enum EdgeLabelsDrawingMode
    {
        Shift
    }

    public class ChartAxisLabelEventArgs : EventArgs
    {
        public string LabelContent { get; set; }
    }
}
