// Stand-in for the Syncfusion.SfChart.XForms package (SfChart): holds axes, series and behaviours,
// passes its BindingContext on to them, draws nothing.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    /// <summary>
    /// Stores axes, series and behaviours and copies its BindingContext to the axes and each series
    /// when set, added or changed; it measures and draws nothing.
    /// </summary>
    public class SfChart : View
    {
        private ChartAxis primaryAxis;
        private ChartAxis secondaryAxis;

        public SfChart()
        {
            Series.CollectionChanged += OnSeriesChanged;
        }

        public ObservableCollection<ChartBehavior> ChartBehaviors { get; } = new ObservableCollection<ChartBehavior>();

        public ObservableCollection<ChartSeries> Series { get; } = new ObservableCollection<ChartSeries>();

        public ChartAxis PrimaryAxis
        {
            get { return primaryAxis; }
            set { primaryAxis = value; Inherit(value); }
        }

        public ChartAxis SecondaryAxis
        {
            get { return secondaryAxis; }
            set { secondaryAxis = value; Inherit(value); }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Inherit(primaryAxis);
            Inherit(secondaryAxis);
            foreach (var series in Series)
                Inherit(series);
        }

        private void OnSeriesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (ChartSeries series in e.NewItems)
                    Inherit(series);
        }

        private void Inherit(BindableObject child)
        {
            if (child != null)
                SetInheritedBindingContext(child, BindingContext);
        }
    }
}
