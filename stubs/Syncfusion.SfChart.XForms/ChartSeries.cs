// Stand-in for the Syncfusion.SfChart.XForms package (ChartSeries, SplineSeries): the data and
// settings of a line, not drawn.
using System.Collections;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    /// <summary>
    /// Series settings are only stored: no data is read through the binding paths and nothing is
    /// drawn.
    /// </summary>
    public abstract class ChartSeries : BindableObject
    {
    }

    public class SplineSeries : ChartSeries
    {
        public static readonly BindableProperty ItemsSourceProperty
            = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SplineSeries));

        public static readonly BindableProperty ColorProperty
            = BindableProperty.Create(nameof(Color), typeof(Color), typeof(SplineSeries), Color.Default);

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public string XBindingPath { get; set; }

        public string YBindingPath { get; set; }

        public bool EnableDataPointSelection { get; set; }

        public double StrokeWidth { get; set; }

        public DataTemplate TrackballLabelTemplate { get; set; }
    }
}
