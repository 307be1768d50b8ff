using System;
using Xamarin.Forms;
using dalmedor.ViewModels;
using System.Threading.Tasks;
using dalmedor.Helpers;
using dalmedor.Services;
using dalmedor.Models;
using Xamarin.Essentials;

namespace dalmedor.Views
{
    public partial class CalendarPage : ContentPage
    {
        /// <summary>
        /// Static fields are evaluated once, on first use of the page type, so
        /// Application.Current.MainPage must already exist with its final padding by then.
        /// </summary>
        private static readonly double safeAreaHeight = Application.Current.MainPage.Padding.Top + Application.Current.MainPage.Padding.Bottom;

        /// <summary>
        /// Converts the screen width from pixels to device-independent units and splits it across
        /// the seven weekday columns.
        /// </summary>
        private static readonly double dayCellWidth = App.DisplayWidth / App.DisplayDensity / 7;
        private static readonly double dayCellHeight = 50;
        /// <summary>
        /// The 505 is subtracted along with the safe area before halving, so the offset goes
        /// negative on screens shorter than that in device-independent units.
        /// </summary>
        private static readonly double dayCellYOffset = (((App.DisplayHeight / App.DisplayDensity) - safeAreaHeight - 505) / 2); // YOffset = (Screenheight - top and bottom calendar spaces - treshold) / 2

        private async void Delete(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                if (await DisplayAlert("Vill du verkligen radera passet?", "Detta går inte att ångra", "Ja, radera", "Nej, avbryt"))
                {
                    SpinnerOverlay.IsVisible = true;
                    int workoutId = (int)(((SwipeItemView)sender).CommandParameter);
                    // Connectivity is checked again because it can drop while the confirmation
                    // dialog is open.
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        bool Deleted = ApiService.DeleteWorkout(workoutId);
                        if (Deleted)
                        {
                            // The SwipeItemView sits two levels below its SwipeView, so this cast
                            // depends on the row's template nesting.
                            SwipeView workout = (SwipeView)((SwipeItemView)sender).Parent.Parent;
                            await workout.FadeTo(0, 500);
                            // Clearing the content empties the row rather than removing it, and
                            // opacity is reset so the emptied view stays visible if it is reused.
                            workout.Content = null;
                            workout.Opacity = 1;
                            SpinnerOverlay.IsVisible = false;
                            ShowConfirmation("\uF2ED", Color.DarkGray, "Passet har raderats", 2);
                        }
                        else
                        {
                            SpinnerOverlay.IsVisible = false;
                            await DisplayAlert("Passet kunde inte raderas", null, "OK");
                        }
                    }
                    else
                    {
                        SpinnerOverlay.IsVisible = false;
                        await DisplayAlert("Passet kunde inte raderas", null, "OK");
                    }
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Ingen internetanslutning", "Det går inte att radera passet just nu. Försök igen om ett tag.", "OK");
            }
        }

        private async void ToggleLike(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                int workoutId = (int)(((SwipeItemView)sender).CommandParameter);

                bool userHasLiked = false;

                // Blocks the UI thread until the workout has been fetched.
                Workout workout = Task.Run(() => ApiService.GetWorkoutAsync(workoutId)).Result;
                // When the returned workout does not match the requested id, nothing happens and
                // no message is shown.
                if(workout.WorkoutId == workoutId)
                {
                    foreach (DalmedorUser user in workout.Likes)
                    {
                        if (user.Id == this.DalmedorUserId)
                        {
                            userHasLiked = true;
                            break;
                        }
                    }
                    // Only removing a like asks for confirmation; adding one goes straight to the
                    // service.
                    if (userHasLiked)
                    {
                        bool really = await Application.Current.MainPage.DisplayAlert("Sluta gilla?", "Du gillar det här passet. Vill du ta bort din gillamarkering?", "Ja, ta bort", "Nej, behåll");
                        if (!really)
                        {
                            return;
                        }
                    }
                    if (await ApiService.ToggleLikeAsync(workoutId, DalmedorUserId, 7))
                    {
                        if (userHasLiked)
                        {
                            ShowConfirmation("\uF057", Color.DarkGray, "Gillamarkeringen har tagits bort", 2);
                        }
                        else
                        {
                            ShowConfirmation("\uF164", Color.Green, null, 2);
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Hoppsan!", "Det gick inte att ändra gilla-status just nu. Försök igen om ett tag.", "OK");
                    }
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Ingen internetanslutning", "Det går inte att ändra gilla-status just nu. Försök igen om ett tag.", "OK");
            }
        }

        /// <summary>
        /// Returning false stops a repeating device timer after a single run, assuming this is used
        /// as that callback.
        /// </summary>
        private bool HideConfirmation()
        {
            ConfirmOverlay.IsVisible = false;
            return false;
        }
    }
}
