/*
 * Handles the calendar page's plan-related interactions: an animated swipe hint, a timed
 * confirmation overlay, and taps that open training plan pages through Shell navigation. The plan
 * item menu builds its choices from the tapped item's done and GPS flags, then navigates with the
 * item's ids as query parameters. The date button focuses one of two pickers depending on the
 * calendar type.
 */
using dalmedor.Models;
using dalmedor.Services;
using dalmedor.Utils;
using dalmedor.ViewModels;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Syncfusion.SfChart.XForms;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using dalmedor.Models.TrainingPlans;

namespace dalmedor.Views
{
    public partial class CalendarPage : ContentPage
    {
        private async void ShowSwipeHint()
        {
            // Opacity is reset before the hint becomes visible so it fades in from transparent
            // instead of appearing at full strength.
            SwipeHint.Opacity = 0;
            SwipeHint.IsVisible = true;

            await SwipeHint.FadeTo(1, 400);
            await SwipeHint.TranslateTo(50, 0, 300, Easing.SinInOut);
            // After the first 50-unit swing, each move crosses the full 100 units between -50 and
            // 50, so it gets 600 ms against 300 ms for the half-distance moves.
            await SwipeHint.TranslateTo(-50, 0, 600, Easing.SinInOut);
            await SwipeHint.TranslateTo(50, 0, 600, Easing.SinInOut);
            await SwipeHint.TranslateTo(-50, 0, 600, Easing.SinInOut);
            // The fade is not awaited, so it runs alongside the 300 ms return to centre and both
            // end together before the hint is hidden.
            SwipeHint.FadeTo(0, 300).ConfigureAwait(false);
            await SwipeHint.TranslateTo(0, 0, 300, Easing.SinInOut);
            SwipeHint.IsVisible = false;
        }

        private void ShowConfirmation(string icon, Color iconColor, string text = null, int duration = 2)
        {
            ConfirmationIcon.Text = icon;
            ConfirmationIcon.TextColor = iconColor;
            ConfirmationText.Text = text;
            // When the text is null or empty, its label is hidden and only the icon shows.
            ConfirmationText.IsVisible = !String.IsNullOrEmpty(text);
            ConfirmOverlay.IsVisible = true;
            // The callback returns false, so the timer fires once; with the default duration of 2
            // the overlay hides after two seconds.
            Device.StartTimer(TimeSpan.FromSeconds(duration), () =>
            {
                ConfirmOverlay.IsVisible = false;
                return false;
            });
        }

        private void OnPlanWeekPlus(object sender, EventArgs e)
        {

        }

        private void OnPlanWeekMinus(object sender, EventArgs e)
        {

        }

        async void AllProgramsTapped(Object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync("TrainingPlans?pos=1");
        }

        async void TrainingPlanDetailsClicked(Object sender, EventArgs e)
        {
            // A parameter that does not parse as an integer leads to no navigation.
            if (Int32.TryParse(((TappedEventArgs)e).Parameter.ToString(), out int TrainingPlanId))
                await Shell.Current.GoToAsync($"{nameof(TrainingPlanDetails)}?entityId={TrainingPlanId}");
        }

        async void TrainingPlanMenuClicked(Object sender, EventArgs e)
        {
            var DisplayButton = (Button)sender;
            var TrainingPlanItem = (PersonalTrainingPlanEntity)DisplayButton.CommandParameter;
            // A choice that does not apply is left null: an item that is not done and has GPS
            // enabled gets the GPS and manual choices, while a done item with WorkoutIdDalmedor 5
            // gets only the view choice.
            var Buttons = new string[] { TrainingPlanItem.IsDone || !TrainingPlanItem.IsGpsEnabled ? null : "Logga med GPS", TrainingPlanItem.IsDone ? null : "Registrera manuellt", TrainingPlanItem.IsDone && TrainingPlanItem.WorkoutIdDalmedor > 0 ? "Visa ditt träningspass" : null };
            string cancelButton = null;

            string action = await Shell.Current.DisplayActionSheet(TrainingPlanItem.Title, "Avbryt", cancelButton, Buttons);
            // The chosen button's text is matched here, so these case labels must equal the labels
            // built above.
            switch(action)
            {
                case "Logga med GPS":
                    await Shell.Current.GoToAsync($"GpsPage?peId={TrainingPlanItem.Id}");
                    break;
                case "Registrera manuellt":
                    // Passes workoutId 0 together with the plan item's id.
                    await Shell.Current.GoToAsync($"{nameof(WorkoutEditPage)}?workoutId=0&peId={TrainingPlanItem.Id}");
                    break;
                case "Visa ditt träningspass":
                    await Shell.Current.GoToAsync($"{nameof(WorkoutDisplayPage)}?workoutId={TrainingPlanItem.WorkoutIdDalmedor}");
                    break;
                case "Koppla till befintligt pass":
                    await Shell.Current.DisplayAlert("Kommer snart!", null, "OK");

                    break;
                case "Ej genomfört":
                    var discardMsg = (TrainingPlanItem.WorkoutIdDalmedor > 0? " Ditt registrerade pass finns fortfarande kvar i din träningsdagbok.":"" );
                    await Shell.Current.DisplayAlert("Ej genomfört pass", "Vill du ta bort markeringen som visar att detta planerade pass är genomfört?" + discardMsg , "Ja, ta bort markeringen", "Nej, behåll markeringen");

                    break;
            }
        }

        void OnDateSelectClicked(object sender, EventArgs e)
        {
            // CalendarType 2 uses the week picker; any other value uses the start date picker.
            if (CalendarType == 2)
            {
                PlanWeekPicker.Focus();
            }
            else
            {
                StartDatePicker.Focus();
            }
        }
    }
}
