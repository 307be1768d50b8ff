/*
 * Handles two actions on the start page: saving a comment on a feed item and deleting a workout
 * after the user confirms. Both first check connectivity, then call ApiService, hide the spinner
 * overlay and show a short confirmation on success or an alert on failure.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using dalmedor.Models;
using dalmedor.Services;
using dalmedor.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.Extensions;
using Color = Xamarin.Forms.Color;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Timers;
using System.Linq.Expressions;
using SkiaSharp.Views.Forms;
using System.Runtime.CompilerServices;

namespace dalmedor.Views;

public partial class StartPage : ContentPage
{
    private async void SendCommentButtonClicked(object sender, EventArgs e)
    {
        if (InternetTestOK())
        {
            // A null CommentInput.Text is treated as empty before trimming.
            string text = (CommentInput.Text ?? string.Empty).Trim();
            // The feed item is read from the button's CommandParameter, so it must be set to a
            // FeedItem before the click or this cast throws.
            FeedItem feedItem = (FeedItem)SendCommentButton.CommandParameter;

            if (await ApiService.AddCommentAsync(DalmedorUserId, feedItem.ItemId, (int)feedItem.ItemType, text))
            {
                // Runs only after the server accepted the comment, and passes the same trimmed
                // text so the local item matches what was saved.
                feedItem.CommentCommand.Execute(
                    new FeedItem.CommentParam { Item = feedItem, Text = text });
                SpinnerText.Text = "";
                SpinnerOverlay.IsVisible = false;
                ShowConfirmation("\uF058", Color.Green, "Kommentaren har sparats", 2);
                // The input is cleared only on success, so a failed comment stays in the box for
                // another try.
                CommentInput.Text = string.Empty;
            }
            else
            {
                SpinnerOverlay.IsVisible = false;
                await App.Current.MainPage
                    .DisplayAlert("Kunde inte spara kommentaren", null, "OK");
            }
        }
    }
    // När man trycker på skräpikonen på ett pass ska man först bekräfta att man verkligen vill radera
    private async void DeleteWorkoutButtonClicked(object sender, EventArgs e)
    {
        // The && short-circuits, so the confirmation dialog is not shown when the connectivity
        // test fails.
        if (InternetTestOK() &&
            await DisplayAlert("Vill du verkligen radera passet?", "Detta går inte att ångra",
                               "Ja, radera", "Nej, avbryt"))
        {
            ShowSpinner();
            // ItemId hämtas från CommandParameter i SwipeItemView
            if (ApiService.DeleteWorkout((int)((SwipeItemView)sender).CommandParameter))
            {
                // Assumes the SwipeView sits exactly two parents above the SwipeItemView in the
                // layout.
                SwipeView s = (SwipeView)((SwipeItemView)sender).Parent.Parent;
                await s.FadeTo(0, 500);
                s.Content = null;
                // Opacity goes back to 1 after the fade, so the emptied SwipeView is not left
                // invisible.
                s.Opacity = 1;
                SpinnerOverlay.IsVisible = false;
                ShowConfirmation("\uF2ED", Color.DarkGray, "Passet har raderats", 2);
            }
            else
            {
                SpinnerOverlay.IsVisible = false;
                await DisplayAlert("Passet kunde inte raderas", null, "OK");
            }

        }
    }
}
