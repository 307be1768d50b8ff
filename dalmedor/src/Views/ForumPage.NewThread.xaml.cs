/*
 * Saves a new forum thread together with its first post, optionally uploads an attached photo to
 * that post, and lets the user pick a replacement photo. The thread save has to finish before the
 * image upload, because the upload needs the thread and post ids the server returns. On success
 * the form fields, the Photo field and the spinner overlay are reset and the app navigates to the
 * new thread. On failure only the spinner is cleared.
 */
#nullable enable
using System;
using dalmedor.Models;
using dalmedor.Models.Forum;
using dalmedor.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    public partial class ForumPage                            : ContentPage
    {
        #region BUTTON "NYTT INLÄGG" - "SPARA" - SAVE NEW FORUM THREAD

        private async void CreateNewForumThread(object sender, EventArgs e)
        {

            // ForumThreadId is 0 because the thread does not exist yet; the saved ids come back in
            // the returned wrapper.
            var post                              = new ForumPost
            {
                CreatedAt = DateTime.UtcNow,
                CreatorUserId = DalmedorUserId,
                ForumThreadId = 0,
                MessageText = CommentInput.Text.Trim()
            };
            // When no race is selected, RaceId is sent as 0.
            var thread                            = new ForumThread
            {
                SiteId                                = 1,
                CategoryId                            = ((ForumCategory)Category.SelectedItem).Id,
                Title                                 = ThreadTitle.Text,
                CreatorUserId                         = DalmedorUserId,
                RaceId                                = Race?.SelectedItem == null ? 0 : ((Race)Race.SelectedItem).Id
            };
            var threadWrapper                     = new ForumThreadWrapper
            {
                Thread                                = thread,
                Post                                  = post
            };

            var savedThread                       = await ApiService.PostNewForumThread(threadWrapper);

            // A zero id on either the thread or the post is treated as a failed save.
            if (savedThread.Thread.Id != 0 && savedThread.Post.Id != 0)
            {
                // Starts as true so that a thread saved without a photo still gets the success
                // confirmation.
                bool imageSaved = true;

                if (Photo != null)
                {
                    // Uses the server-assigned ids, so the image is attached to the post that was
                    // just created.
                    imageSaved = await ApiService.PostForumPostImageAsync(
                        DalmedorUserId,
                        savedThread.Thread.Id,
                        savedThread.Post.Id,
                        Photo);
                }

                //Cleaning
                Category.SelectedIndex = -1;
                Race.SelectedIndex = -1;
                CommentInput.Text = string.Empty;
                ThreadTitle.Text = string.Empty;
                CommentImageContainer.IsVisible = false;
                CommentImageDelete.IsVisible = false;
                // Clearing Photo keeps this image from being attached to the next new thread.
                Photo = null;

                SpinnerText.Text = "";
                SpinnerOverlay.IsVisible = false;

                // The thread is saved in both branches; only the message differs when the image
                // upload failed.
                if (imageSaved)
                {
                    ShowConfirmation("\uF058", Color.Green, "Forumtråden har sparats", 2d);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(null, "Forumtråden har sparats men bilden kunde inte sparas", "OK");
                }

                // Opens the new thread by passing its id as a query parameter.
                await Shell.Current.GoToAsync($"{nameof(ForumThreadPage)}?id={savedThread.Thread.Id}");
            }
            else
            {
                // The form fields are not cleared here, so the user's input stays for another
                // attempt.
                SpinnerText.Text = "";
                SpinnerOverlay.IsVisible = false;
                await Application.Current.MainPage.DisplayAlert("Kunde inte spara forumtråden", null, "OK");
            }
        }

        #endregion
        #region SELECT "NYTT INLÄGG" CHANGE / DELETE
        /// <summary>
        /// Hands the picked photo to LoadPhotoAsync; any exception from picking or loading is
        /// caught and discarded, leaving the page unchanged.
        /// </summary>
        private async                           void ChangePhoto(object sender, EventArgs e)
        {
            try {
                // The picker and the photo loading are dispatched to the main thread and awaited,
                // so exceptions thrown inside this lambda reach the surrounding try.
                await MainThread.InvokeOnMainThreadAsync( async () => 
                    {   var photo               = await MediaPicker.PickPhotoAsync();
                        await                       LoadPhotoAsync(photo);
                    }
                );
            } catch (Exception) {
            }
        }
        #endregion
    }
}
