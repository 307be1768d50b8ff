// Stand-in for the Syncfusion.SfChart.XForms package (ChartAxisTitle).
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    /// <summary>
    /// The title text is stored and never drawn.
    /// </summary>
    public class ChartAxisTitle : BindableObject
    {
        public static readonly BindableProperty TextProperty
            = BindableProperty.Create(nameof(Text), typeof(string), typeof(ChartAxisTitle));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
