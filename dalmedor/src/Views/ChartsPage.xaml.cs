/*
 * Builds a chart page whose view model comes from an activity id passed through Shell navigation.
 * The page asks for landscape through MessagingCenter while shown and reverts on leaving.
 * Chart-type buttons slide an indicator, and axis labels starting with "m:" are shown as minutes
 * and seconds.
 */
using System;
using dalmedor.ViewModels;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;

namespace dalmedor.Views
{
    [QueryProperty(nameof(activityId), nameof(activityId))]
    public partial class ChartsPage : ContentPage
    {
        public string activityId
        {
            set
            {
                // A value that isn't an integer leaves the binding context as it was.
                if (Int32.TryParse(value, out int p)) SetBindingContext(p);
            }
        }

        private int pos = 0;

        public ChartsPage()
        {
            MessagingCenter.Send<Type>(typeof(ContentPage), "AllowLandscape");

            InitializeComponent();
            chart.SecondaryAxis.LabelCreated += ModifyLabel;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Send<Type>(typeof(ContentPage), "AllowLandscape");
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Send<Type>(typeof(ContentPage), "PreventLandscape");
        }


        private void SetBindingContext(int activityId)
        {
            BindingContext = new ChartViewModel(activityId);
        }

        public async void CloseClicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("..");
        }


        private void ChartType_Clicked(object sender, EventArgs e)
        {
            int.TryParse((string)((Button)sender).CommandParameter, out int newPos);
            // The indicator moves a quarter of the display width per position, and each step adds
            // 50 ms, so going from 0 to 3 takes 3*50+150 = 300 ms.
            ChartIndicator.TranslateTo(newPos * App.DisplayWidthPx / 4d, 0, (uint)(Math.Abs(pos - newPos) * 50 + 150), Easing.CubicInOut);
            pos = newPos;
        }


        private void ModifyLabel(object sender, ChartAxisLabelEventArgs e)
        {
            var label = e.LabelContent;

            if (label.StartsWith("m:") && Double.TryParse(label.Substring(2), out double minutes))
            {
                var ts = TimeSpan.FromMinutes(minutes);
                // Hours are dropped, so 90.5 minutes shows as "30:30".
                e.LabelContent = $"{ts.Minutes}:{ts.Seconds:00}";
            }
        }
    }
}
