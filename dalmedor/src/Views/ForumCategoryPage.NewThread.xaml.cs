/*
 * Lets the forum category page attach a photo and post a new thread together with its first post.
 * A button handler queues the photo picker on the main thread, and the picked file goes to
 * LoadPhotoAsync. SaveNewForumThread sends the thread and post in one request and treats a zero id
 * on either as a failure. Only after both ids exist does it upload Photo, then it clears the form
 * and spinner and opens the new thread's page.
 */
using dalmedor.Models;
using dalmedor.Models.Forum;
using dalmedor.Services;
using dalmedor.Services;
using Syncfusion.SfChart.XForms;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Essentials.Permissions;

namespace dalmedor.Views
{
    public partial class ForumCategoryPage : ContentPage
    {
       

        /// <summary>
        /// Any exception from picking or loading the photo is swallowed without notice to the user.
        /// </summary>
        async void OnPickPhotoAsyncClicked()
        {
          try
          {
            var photo = await MediaPicker.PickPhotoAsync();
            await LoadPhotoAsync(photo);
          }
          catch (Exception)
          {
          }
        }


        private async void SaveNewForumThread()
        {
            var post = new ForumPost
            {
                CreatedAt = DateTime.UtcNow,
                CreatorUserId = DalmedorUserId,
                ForumThreadId = 0,
                MessageText = CommentInput.Text.Trim()
            };

            var thread = new ForumThread
            {
                SiteId = 1,
                CategoryId = ((ForumCategory)Category.SelectedItem).Id,
                Title = ThreadTitle.Text,
                CreatorUserId = DalmedorUserId,
                RaceId = Race?.SelectedItem == null ? 0 : ((dalmedor.Models.Race)Race.SelectedItem).Id
            };

            var savedThread = await ApiService.PostNewForumThread(new ForumThreadWrapper { Thread = thread, Post = post });

            // A zero id on either the thread or the post counts as a failed save. The spinner is
            // hidden before the alert so the page is usable again.
            if (savedThread.Thread.Id == 0 || savedThread.Post.Id == 0)
            {
                SpinnerText.Text = "";
                SpinnerOverlay.IsVisible = false;
                await Application.Current.MainPage.DisplayAlert("Kunde inte spara forumtråden", null, "OK");
                return;
            }

            // Stays true when no photo is attached, so a text-only thread still gets the success
            // confirmation.
            bool imageSaved = true;
            if (Photo != null)
            {
                imageSaved = await ApiService.PostForumPostImageAsync(DalmedorUserId, savedThread.Thread.Id, savedThread.Post.Id, Photo);
            }

            // The form is cleared whether or not the image upload succeeded, because the thread
            // itself is already saved.
            Category.SelectedIndex = -1;
            Race.SelectedIndex = -1;
            CommentInput.Text = string.Empty;
            ThreadTitle.Text = string.Empty;
            CommentImageContainer.IsVisible = false;
            CommentImageDelete.IsVisible = false;
            Photo = null;
            SpinnerText.Text = "";
            SpinnerOverlay.IsVisible = false;

            if (imageSaved)
            {
                ShowConfirmation("\uF058", Color.Green, "Forumtråden har sparats", 2);
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(null, "Forumtråden har sparats men bilden kunde inte sparas", "OK");
            }

            // Example: a saved thread id of 42 gives the route ForumThreadPage?id=42.
            await Shell.Current.GoToAsync(string.Format("{0}?id={1}", nameof(ForumThreadPage), savedThread.Thread.Id));
        }


        private async void OnButtonClickedAsync(object sender, EventArgs e)
        {
            try
            {
                // Starts the picker on the main thread rather than awaiting it here.
                MainThread.BeginInvokeOnMainThread(OnPickPhotoAsyncClicked);
            }
            catch (Exception)
            {
            }
        }


    }
}
