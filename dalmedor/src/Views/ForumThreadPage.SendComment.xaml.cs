using dalmedor.Models.Forum;
using dalmedor.Services;
using dalmedor.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace dalmedor.Views
{
    [QueryProperty("_threadId", "id")]
    public partial class ForumThreadPage : ContentPage
    {
        private async void SendComment()
        {
            Spinner("");

            var post = new ForumPost
            {
                CreatedAt = DateTime.UtcNow,
                CreatorUserId = DalmedorUserId,
                ForumThreadId = ThreadId,
                InReplyToForumPostId = (int)SendCommentButton.CommandParameter,
                MessageText = CommentInput.Text.Trim()
            };

            post = await ApiService.PostForumPostAsync(post);
    
            // An Id above zero means the server stored the post. The image upload needs that Id,
            // so it can only run after this check.
            if (post.Id > 0)
            {
                var imageUploadSuccessful = true;
                // The photo is optional. With no photo, the upload counts as successful and the
                // normal confirmation is shown.
                if (Photo != null)
                {
                    // Post image
                    imageUploadSuccessful = await ApiService.PostForumPostImageAsync(DalmedorUserId, ThreadId, post.Id, Photo);
                }

                // Reset form
                CommentInput.Text = string.Empty;
                // The form is cleared and the spinner hidden before any message appears, so the
                // alert is not covered by the overlay.
                CommentImageContainer.IsVisible = false;
                CommentImageDelete.IsVisible = false;
                Photo = null;
                SpinnerText.Text = "";
                SpinnerOverlay.IsVisible = false;
                if (imageUploadSuccessful)
                {
                    ShowConfirmation("\uf058", Color.Green, "Inlägget har sparats", 2);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("", "Inlägget har sparats men bilden kunde inte sparas", "OK");
                }

                // Add the new post to the thread
                var viewModel = (ForumThreadViewModel)this.BindingContext;

                // This adds the reply at the bottom of the page, the intended position. However, if any other comments has been posted in the meantime, the position will be wrong when reverting to
                // the thread
                viewModel.Posts.Add(post);
            }
            else
            {
                SpinnerText.Text = "";
                SpinnerOverlay.IsVisible = false;
                await Application.Current.MainPage.DisplayAlert("Kunde inte spara inlägget", "", "OK");
            }
        } 

        private async void ResizeImage()
        {
            try
            {
                // The picker shows platform UI, so it is started on the main thread.
                MainThread.BeginInvokeOnMainThread(PickAndShow);
            }
            catch (Exception)
            {
                // Permission exceptions (and other) are normal and not a bug in Xamarin.Essentials
            }
        }
        private async void PickAndShow()
        {
            try
            {
                FileResult photo = await MediaPicker.PickPhotoAsync();
                await LoadPhotoAsync(photo);
            }
            catch (Exception)
            {
                // Permission exceptions (and other) are normal and not a bug in Xamarin.Essentials
            }
        }

        public void ShowConfirmation(string icon, Color iconColor, string text, double duration)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                ConfirmationIcon.Text = icon;
                ConfirmationIcon.TextColor = iconColor;
                ConfirmationText.Text = text;
                // With empty text only the icon is shown.
                ConfirmationText.IsVisible = !string.IsNullOrEmpty(text);
                ConfirmOverlay.IsVisible = true;
            });

            // The callback returns false, so the timer fires only once. The overlay hides after
            // the given number of seconds, for example 2 after a saved post.
            Device.StartTimer(TimeSpan.FromSeconds(duration), () =>
            {
                ConfirmOverlay.IsVisible = false;

                return false;
            });
        }
    }
}
