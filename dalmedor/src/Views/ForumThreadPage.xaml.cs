/*
 * Shows one forum thread and lets the signed-in user write posts or replies, attach a photo and
 * change forum display settings. The thread id arrives as the Shell query parameter "id", which
 * stores it and builds a ForumThreadViewModel as the BindingContext; settings toggles, a returning
 * connection and a successful post rebuild that view model the same way. Connectivity is tracked
 * in NoInternetAvailable, refreshed on construction, on appearing and by the ConnectivityChanged
 * handler, and network actions check it first through InternetTestOK. Posting goes through a
 * slide-up editor: the parent post id is kept in SendCommentButton.CommandParameter, the editor
 * closes, and CommentSend submits the text and Photo, then shows a timed confirmation overlay.
 */
using dalmedor.Models;
using dalmedor.Models.Forum;
using dalmedor.Services;
using dalmedor.ViewModels;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    [QueryProperty("_threadId", "id")]
    public partial class ForumThreadPage : ContentPage
    {
        public int DalmedorUserId { get; set; }
        public ForumSettings ForumSettings { get; set; }
        public bool IsSettingsVisible { get; set; }
        /// <summary>
        /// The photo attached to the next post, or null for none; cleared after a successful send,
        /// on delete, or when the picker returns nothing.
        /// </summary>
        public FileResult Photo { get; set; }
        /// <summary>
        /// Set just before the camera or gallery opens, so that the OnAppearing that follows the
        /// return from the picker leaves the editor open and keeps the draft.
        /// </summary>
        public bool IsCameraActive { get; set; }
        bool NoInternetAvailable { get; set; }
        /// <summary>
        /// Write-only target for the query parameter "id"; int.Parse throws on a value that is not
        /// a whole number.
        /// </summary>
        public string _threadId
        {
            set
            {
                SetThreadId(int.Parse(value));
            }
        }
        public int ThreadId { get; set; }
        public ForumThreadPage()
        {
            // Without a stored user the app's main page becomes the login page and construction
            // stops before InitializeComponent, so no named control exists on this instance.
            string strUser = Preferences.Get("User", "");
            if (string.IsNullOrEmpty(strUser))
            {
                Application.Current.MainPage = new LoginPage();
                return;
            }
            else
            {
                Person user = JsonConvert.DeserializeObject<Person>(strUser);
                DalmedorUserId = user.DalmedorId;
            }

            ForumSettings = CacheService.GetForumSettings();
            InitializeComponent();
            // Each post template gets a reference to this page through root.
            Posts.ItemTemplate = new DataTemplate(new PostTemplate { root = this }.LoadDataTemplate);
            NoInternetAvailable = (Connectivity.NetworkAccess != NetworkAccess.Internet);
            // OnAppearing later removes this handler before adding it again, so it stays attached
            // only once.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            SetInternetVisibilty(NoInternetAvailable);
        }
        private sealed partial class PostTemplate
        {
            internal ForumThreadPage root;
        }
        void SetThreadId(int id)
        {
            ThreadId = id;
            SetBindingContext();
        }
        void SetBindingContext()
        {
            // Every call builds a fresh view model for the current ThreadId, so the thread is
            // reloaded and earlier list state is dropped.
            BindingContext = new ForumThreadViewModel(ThreadId);
        }

        /// <summary>
        /// Updates the offline banner on each change and, only when the connection comes back,
        /// rebuilds the view model to reload the thread.
        /// </summary>
        private async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            NoInternetAvailable = (e.NetworkAccess != NetworkAccess.Internet);
            SetInternetVisibilty(NoInternetAvailable);
            if (!NoInternetAvailable)
            {
                // Waits 5 seconds before the view model is rebuilt, without blocking the thread
                // that raised the event.
                await Task.Delay(5000);
                SetBindingContext();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // After a return from the camera or gallery IsCameraActive is true, so the editor
            // stays as it was; otherwise the spinner is hidden and the editor is pushed below the
            // screen by the display height and its overlay hidden.
            if (!IsCameraActive)
            {
                SpinnerOverlay.IsVisible = false;
                CommentEditor.TranslationY = App.DisplayHeightPx;
                CommentOverlay.IsVisible = false;
            }
            IsCameraActive = false;
            // Removing before adding keeps exactly one subscription however many times the page
            // appears.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            NoInternetAvailable = (Connectivity.NetworkAccess != NetworkAccess.Internet);
            SetInternetVisibilty(NoInternetAvailable);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        }
        void SetInternetVisibilty(bool unvailable)
        {
            // While offline the whole thread area stops taking input and both info elements are
            // shown.
            ThreadWrapper.IsEnabled = !(unvailable);
            NoInternetInfoBox.IsVisible = unvailable;
            NoInternetInfo.IsVisible = unvailable;
        }
        public async void GlobalSettingsClicked(object sender, EventArgs e)
        {
            await App.GlobalSettingsClicked();
        }
        public async void OpenAppBrowserAsync(string uri)
        {
            // Does nothing for an empty uri, or when offline, where InternetTestOK has already
            // shown its notice.
            if (string.IsNullOrEmpty(uri) || !InternetTestOK())
            {
                return;
            }
            await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        }
        async void EditForumPost(object sender, EventArgs e)
        {
            if (!InternetTestOK())
            {
                return;
            }
            ShowSpinner("Laddar sidan...");
            // The swipe item's CommandParameter must hold an int or the cast throws; the spinner
            // is hidden once navigation completes.
            var workoutId = (int)((SwipeItemView)sender).CommandParameter;
            await Shell.Current.GoToAsync($"{nameof(WorkoutEditPage)}?workoutId={workoutId}");
            SpinnerOverlay.IsVisible = false;
        }
        async void OnNewForumPostTapped(object sender, System.EventArgs e)
        {
            try
            {
                // Fire haptic vibration
                HapticFeedback.Perform(HapticFeedbackType.Click);
            }
            catch { }
            if (!InternetTestOK())
            {
                return;
            }
            ForumPost post = (ForumPost)((Button)sender).CommandParameter;
            // Zero stands for a new top-level post; CommentSend reads this back and sends zero as
            // a null parent, so replying to post 42 stores 42 and sends parentPostId 42.
            SendCommentButton.CommandParameter = post?.Id ?? 0;
            await CommentForumPost(post);
        }
        async Task CommentForumPost(ForumPost post)
        {
            CommentHeading.Text = (post?.Id ?? 0) == 0 ? $"Nytt inlägg" : $"Svar på inlägg # {post.Id} av {post.CreatorUser.Name}";
            CommentOverlay.Opacity = 0;
            CommentOverlay.IsVisible = true;
            CommentEditor.IsVisible = true;
            // The fade is not awaited so it runs alongside the slide; focus is given only after
            // the slide has finished.
            CommentOverlay.FadeTo(1, 400);
            await CommentEditor.TranslateTo(0, 10, 300, Easing.CubicOut);
            CommentInput.Focus();
        }
        async void CommentSendClicked(object sender, System.EventArgs e)
        {
            if (!InternetTestOK())
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(CommentInput.Text))
            {
                // No text, warn and abort closing
                await Application.Current.MainPage.DisplayAlert("Text saknas", "Du måste skriva något", "OK");
                CommentInput.Focus();
                return;
            }
            ShowSpinner("Sparar inlägget...");
            // The send is deferred by a one-shot 25 ms timer (returning false stops it), so the
            // spinner shows and the editor starts closing before the request runs.
            Device.StartTimer(TimeSpan.FromMilliseconds(25), () =>
            {
                CommentSend();
                return false;
            });
            // Closing only unfocuses and hides the editor, so CommentInput.Text is still there
            // when CommentSend reads it.
            CommentCloseClicked(sender, e); // Hide editor while spinning
        }
        /// <summary>
        /// Sends the post with ThreadId, the input text, the stored parent id and Photo, then does
        /// all UI work on the main thread. On success it clears the form, marks the latest post as
        /// read and rebuilds the view model so the new post appears; on failure the text and photo
        /// stay for another try and the server message is shown.
        /// </summary>
        async void CommentSend()
        {
            int parentPostId = (int)SendCommentButton.CommandParameter;
            ForumPostResponse response = await WebApi.SetForumPost(
                threadId: ThreadId,
                commentType: ForumPost.CommentTypeText,
                text: CommentInput.Text,
                sourcePath: null,
                parentPostId: parentPostId == 0 ? (int?)null : parentPostId,
                image: Photo
                );
            Dispatcher.BeginInvokeOnMainThread(async () =>
            {
                SpinnerOverlay.IsVisible = false;
                if (response.Success)
                {
                    // Reset form
                    CommentInput.Text = string.Empty;
                    CommentImageContainer.IsVisible = false;
                    CommentImageDelete.IsVisible = false;
                    Photo = null;
                    await WebApi.SetLatestPostRead(ThreadId);
                    SetBindingContext();
                    ShowConfirmation("\uf118", Color.Lime);
                }
                else
                {
                    ShowConfirmation("\uf421", Color.DarkOrange, $"Inlägget kunde inte sparas [{response.Message}]{System.Environment.NewLine}Var god försök igen.");
                }
            });
        }
        async void CommentCloseClicked(object sender, System.EventArgs e)
        {
            CommentInput.Unfocus();
            CommentOverlay.FadeTo(0, 400);
            // The editor slides down by the display height; both visibility flags are cleared only
            // after the slide ends.
            await CommentEditor.TranslateTo(0, App.DisplayHeightPx, 300, Easing.SinIn);
            CommentOverlay.IsVisible = false;
            CommentEditor.IsVisible = false;
        }
        void InsertEmoji(object sender, System.EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The button's parameter text is appended at the end of the input, not at the
                // cursor.
                CommentInput.Text += ((Button)sender).CommandParameter.ToString();
                CommentInput.Focus();
            });
        }
        bool InternetTestOK()
        {
            if (NoInternetAvailable)
            {
                // The notice stays for 5 seconds instead of the default 2.
                ShowConfirmation("\uf6ac", Color.DarkOrange, $"Denna funktion kräver internetanslutning", 5);
                return false;
            }
            return true;
        }
        void ShowSpinner(string text = null)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                SpinnerText.Text = text;
                SpinnerText.IsVisible = !string.IsNullOrEmpty(text);
                SpinnerOverlay.IsVisible = true;
            });
        }
        /// <summary>
        /// The overlay is shown for duration seconds and then hidden by a one-shot timer;
        /// CloseOverlay can hide it earlier.
        /// </summary>
        void ShowConfirmation(string icon, Color iconColor, string text = null, double duration = 2)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ConfirmationIcon.Text = icon;
                ConfirmationIcon.TextColor = iconColor;
                ConfirmationText.Text = text;
                ConfirmationText.IsVisible = !string.IsNullOrEmpty(text);
                ConfirmOverlay.IsVisible = true;
            });
            Device.StartTimer(TimeSpan.FromSeconds(duration), () =>
            {
                ConfirmOverlay.IsVisible = false;
                return false;
            });
        }
        void CloseOverlay(object sender, System.EventArgs e)
        {
            ConfirmOverlay.IsVisible = false;
        }
        void ScrollToTop(object sender, System.EventArgs e)
        {
            Posts.ScrollTo(0, position: ScrollToPosition.MakeVisible, animate: true);
        }
        async void StarInfo(object sender, System.EventArgs e)
        {
            await Browser.OpenAsync("https://www.runclub.example/Medlemmar/Stjarnmedlemskap.aspx", BrowserLaunchMode.External);
        }
        void ShowUser(object sender, System.EventArgs e)
        {
            // The user id comes from the first gesture recognizer on the tapped view, and its
            // CommandParameter must be an int; ids below 2 open nothing.
            var userId = (int)((TapGestureRecognizer)((View)sender).GestureRecognizers[0]).CommandParameter;
            if (userId < 2)
            {
                return;
            }
            Shell.Current.GoToAsync($"{nameof(UserPage)}?userId={userId}");
        }
        async void ShowImageClicked(object sender, System.EventArgs e)
        {
            string url = (string)((TappedEventArgs)e).Parameter;
            // Only https URLs are opened.
            if (string.IsNullOrEmpty(url) || !url.StartsWith("https://"))
            {
                return;
            }
            if (url.Contains("itemimages/512/"))
            {
                // Asks for the larger image size, so ".../itemimages/512/a.jpg" becomes
                // ".../itemimages/1024/a.jpg"; every "/512/" in the URL is replaced.
                url = url.Replace("/512/", "/1024/");
            }
            await Shell.Current.GoToAsync($"{nameof(ImageDisplayPage)}?imageUrl={url}");
        }
        public void OnSettingsToggleEvent(object sender, EventArgs e)
        {
            ShowSettings();
        }
        async void ShowSettings()
        {
            // Each call flips the current state, so the same event both opens and closes the
            // panel.
            bool show = !IsSettingsVisible;
            // The overlay starts fully transparent when opening and fully opaque when closing, so
            // the fade always has a visible range.
            SettingsOverlay.Opacity = show ? 0 : 1;
            SettingsOverlay.IsVisible = true;
            SettingsOverlay.FadeTo(show ? 1 : 0);
            // The frame slides to 25 when opening and back to 305 when closing.
            SettingsFrame.TranslateTo(0, show ? 25 : 305);
            SettingsTitle.FontFamily = show ? "Aleo" : "Light";
            // Only the title scale is awaited; once it ends, visibility and the opener and closer
            // buttons switch to the new state.
            await SettingsTitle.ScaleTo(show ? 1 : 0.75);
            SettingsOverlay.IsVisible = show;
            SettingsOpener.IsVisible = !(show);
            SettingsCloser.IsVisible = show;
            IsSettingsVisible = show;
        }
        void OnHideReadThreadsToggled(object sender, ToggledEventArgs e)
        {
            // Each toggle saves the whole settings object at once; this one does not rebuild the
            // view model.
            ForumSettings.HideReadThreads = (((Switch)sender).IsToggled);
            CacheService.SetForumSettings(ForumSettings);
        }
        void OnHideLastThreadsToggled(object sender, ToggledEventArgs e)
        {
            ForumSettings.HideLastThreads = (((Switch)sender).IsToggled);
            CacheService.SetForumSettings(ForumSettings);
            // This setting changes which posts are loaded, so the view model is rebuilt.
            SetBindingContext();
        }
        void OnHideBuyAndSellToggled(object sender, ToggledEventArgs e)
        {
            ForumSettings.HideBuyAndSell = (((Switch)sender).IsToggled);
            CacheService.SetForumSettings(ForumSettings);
        }
        void OnSortDescendingToggled(object sender, ToggledEventArgs e)
        {
            ForumSettings.SortDescending = (((Switch)sender).IsToggled);
            CacheService.SetForumSettings(ForumSettings);
            // Sort order is applied when loading, so the list is rebuilt.
            SetBindingContext();
        }
        void OnSortHierarchicalToggled(object sender, ToggledEventArgs e)
        {
            ForumSettings.SortHierarchical = (((Switch)sender).IsToggled);
            CacheService.SetForumSettings(ForumSettings);
            SetBindingContext();
        }
        async void OnFlagForumPostTapped(object sender, System.EventArgs e)
        {
            await DisplayAlert("Vill du anmäla inlägget som olämpligt?", null, "Ja", "Nej");
        }
        void OnScrollToPostClicked(object sender, System.EventArgs e)
        {
            // Searches the loaded posts for the one this post replies to; if found it is scrolled
            // to the center with animation, otherwise the list jumps to its end without animation.
            var post = (ForumPost)((TappedEventArgs)e).Parameter;
            var list = ((ForumThreadViewModel)BindingContext).Posts;
            int index = -1;
            for (int i = 0; i < ((ForumThreadViewModel)BindingContext).Posts.Count; i++)
            {
                if (list[i].Id == post.InReplyToForumPostId)
                {
                    index = i;
                    break;
                }
            }
            if (index != -1)
            {
                Posts.ScrollTo(index, -1, ScrollToPosition.Center, true);
            }
            else
            {
                Posts.ScrollTo(-1, -1, ScrollToPosition.End, false);
            }
        }
        private void Posts_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            // The back-to-top arrow stays hidden up to an offset of 100 and then gains 0.02
            // opacity per unit, so 125 gives 0.5 and 150 or more gives 1.
            ToTopArrow.Opacity = Math.Min(Math.Max((e.VerticalOffset - 100) * .02, 0), 1);
        }
        async void OnUploadImageClick(object sender, EventArgs e)
        {
            try
            {
                // Where the camera can be used the user chooses camera or gallery; cancel returns
                // neither choice, so nothing changes.
                if (MediaPicker.IsCaptureSupported)
                {
                    var action = await DisplayActionSheet ("Lägg till bild", "Avbryt", null, "Ta ett foto", "Välj från bildgalleriet");
                    if (action == "Ta ett foto")
                    {
                        IsCameraActive = true;
                        LoadPhotoAsync(await MediaPicker.CapturePhotoAsync());
                    }
                    else if (action == "Välj från bildgalleriet")
                    {
                        IsCameraActive = true;
                        LoadPhotoAsync(await MediaPicker.PickPhotoAsync());
                    }
                }
                else
                {
                    IsCameraActive = true;
                    LoadPhotoAsync(await MediaPicker.PickPhotoAsync());
                }
            }
            catch (Exception)
            {
                // Permission exceptions (and other) are normal and not a bug in Xamarin.Essentials
            }
        }
        /// <summary>
        /// A null result, as when the picker is cancelled, removes any attached photo and hides the
        /// preview.
        /// </summary>
        private async Task LoadPhotoAsync(FileResult photo)
        {
            if (photo == null)
            {
                CommentImageContainer.IsVisible = false;
                CommentImageDelete.IsVisible = false;
                Photo = null;
                return;
            }
            Photo = photo;
            var stream = await Photo.OpenReadAsync();
            // The bytes are read once so that the image source factory can hand out a fresh stream
            // each time it is asked.
            var bytes = (stream is System.IO.MemoryStream memoryStream) ? memoryStream.ToArray() : ReadFully(stream);
            CommentImage.Source = ImageSource.FromStream(() => { return new System.IO.MemoryStream(bytes); });
            CommentImageContainer.IsVisible = true;
            CommentImageDelete.IsVisible = true;
        }
        /// <summary>
        /// Copies from the stream's current position to its end.
        /// </summary>
        private byte[] ReadFully(System.IO.Stream input)
        {
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
        /// <summary>
        /// Drops the attachment and clears the preview, so the next send has no image.
        /// </summary>
        void OnImageDeleteClick(object sender, EventArgs e)
        {
            Photo = null;
            CommentImage.Source = null;
            CommentImageContainer.IsVisible = false;
            CommentImageDelete.IsVisible = false;
        }
        async void StarOnlyInfo(object sender, EventArgs e)
        {
            await Application.Current.MainPage.DisplayAlert("Bara för stjärnmedlemmar", $"Denna funktion är endast tillgänglig för stjärnmedlemmar. Läs mer om stjärnmedlemskap på www.runclub.example/stjarnmedlem", "OK");
        }
    }
}
