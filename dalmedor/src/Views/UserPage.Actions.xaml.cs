/*
 * Handles three user actions on the page: saving a comment, deleting a workout and toggling a
 * like. Each passes DalmedorUserId or a workout id from a swipe item to ApiService and branches on
 * its bool result, showing a confirmation on success and an alert on failure. SaveComment hides
 * SpinnerOverlay but never shows it, while the delete handler shows and hides it itself.
 */
using dalmedor.Models;
using dalmedor.Services;
using Syncfusion.Licensing;
using Syncfusion.SfChart.XForms;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace dalmedor.Views
{
    public partial class UserPage : ContentPage
    {
        private async void SaveComment()
        {
            // The comment text goes to the service as entered, with no check for empty or null.
            if (await ApiService.AddCommentAsync(DalmedorUserId, ThisItemId, ThisItemType, CommentInput.Text))
            {
                // Spinner is cleared on success here and on failure in the else branch.
                SpinnerText.Text = "";
                SpinnerOverlay.IsVisible = false;
                ShowConfirmation("\uF058", Color.Green, "Kommentaren har sparats", 2);
            }
            else
            {
                SpinnerText.Text = "";
                SpinnerOverlay.IsVisible = false;
                await Application.Current.MainPage.DisplayAlert("Kunde inte spara kommentaren", null, "OK");
            }
        }

        private async void DeleteWorkout_Invoked(object sender, EventArgs e)
        {
            // DisplayAlert returns true only for the accept button, so "Nej, avbryt" ends the
            // handler before anything changes.
            if (!await DisplayAlert("Vill du verkligen radera passet?", "Detta går inte att ångra", "Ja, radera", "Nej, avbryt"))
                return;

            SpinnerOverlay.IsVisible = true;

            // CommandParameter must hold a boxed int, or the cast below throws.
            SwipeItemView swipeItem = (SwipeItemView)sender;
            // DeleteWorkout is called without await.
            if (ApiService.DeleteWorkout((int)swipeItem.CommandParameter))
            {
                // Assumes the swipe item sits exactly two levels below its SwipeView.
                SwipeView swipeView = (SwipeView)swipeItem.Parent.Parent;
                await swipeView.FadeTo(0, 500);
                // The row is emptied rather than removed, and opacity is reset so the view is
                // visible again if it gets new content.
                swipeView.Content = null;
                swipeView.Opacity = 1;

                SpinnerOverlay.IsVisible = false;
                ShowConfirmation("\uF2ED", Color.DarkGray, "Passet har raderats", 2);
            }
            else
            {
                SpinnerOverlay.IsVisible = false;
                await DisplayAlert("Passet kunde inte raderas", null, "OK");
            }
        }

        private async void LikeWorkout_Invoked(object sender, EventArgs e)
        {
            int workoutId = (int)((SwipeItemView)sender).CommandParameter;
            bool alreadyLiked = false;

            // Fetches the workout without blocking the UI thread.
            Workout workout = await ApiService.GetWorkoutAsync(workoutId);
            // A fetched workout with a different id ends the handler silently.
            if (workout.WorkoutId != workoutId)
                return;

            foreach (DalmedorUser like in workout.Likes)
            {
                if (like.Id == DalmedorUserId)
                {
                    alreadyLiked = true;
                    break;
                }
            }

            // Short-circuit evaluation means the dialog appears only when the user already likes
            // the workout.
            bool proceed = !alreadyLiked
                || await Application.Current.MainPage.DisplayAlert("Sluta gilla?", "Du gillar det här passet. Vill du ta bort din gillamarkering?", "Ja, ta bort", "Nej, behåll");
            if (!proceed)
                return;

            // The same call both adds and removes a like, so alreadyLiked decides which
            // confirmation is shown.
            if (await ApiService.ToggleLikeAsync(workoutId, DalmedorUserId, 7))
            {
                if (alreadyLiked)
                    ShowConfirmation("\uF057", Color.DarkGray, "Gillamarkeringen har tagits bort", 2);
                else
                    ShowConfirmation("\uF164", Color.Green, null, 2);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Hoppsan!", "Det gick inte att ändra gilla-status just nu. Försök igen om ett tag.", "OK");
            }
        }
    }
}
