/*
 * Shows one forum category's thread list in a Xamarin.Forms Shell page, plus overlays for
 * composing a new thread, a busy spinner, a timed confirmation toast and an animated settings
 * panel. Shell supplies the category id through the "id" query property, and that builds a fresh
 * ForumViewModel as the BindingContext. The same rebuild happens when the internet comes back or a
 * filter setting changes. Connectivity events drive the NoInternetAvailable flag, which blanks the
 * list and gates every network action through InternetTestOK. The handler is subscribed in the
 * constructor, re-subscribed on appearing and removed on disappearing.
 */
using dalmedor.Models;
using dalmedor.Models.Forum;
using dalmedor.Services;
using dalmedor.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace dalmedor.Views
{
    [QueryProperty(nameof(_categoryId), "id")]
    public partial class ForumCategoryPage : ContentPage
    {
        /// <summary>
        /// Taken from the stored "User" preference in the constructor.
        /// </summary>
        public int DalmedorUserId { get; set; }
        public int CategoryId { get; set; } = 0;
        private List<SwipeView> swipeViews { get; set; }
        bool NoInternetAvailable { get; set; }
        ForumSettings forumSettings { get; set; }
        public bool IsSettingsVisible { get; set; } = false;
        /// <summary>
        /// Set by LoadPhotoAsync and cleared when the picture is deleted or the picker is
        /// cancelled.
        /// </summary>
        public FileResult Photo { get; set; }
        /// <summary>
        /// Read once by OnAppearing to keep the composer open on return from the camera, then reset
        /// to false there.
        /// </summary>
        public bool IsCameraActive { get; set; } = false;
        
        /// <summary>
        /// Write-only target for Shell's "id" query value; int.Parse throws on a non-numeric value,
        /// so the view model is never built then.
        /// </summary>
        public string _categoryId
        {
            set
            {
                //Load the data you need by using the pageId passed
                SetCategoryId(int.Parse(value));
            }
        }
        public ForumCategoryPage()
        {
            // With no stored user the page swaps in LoginPage and returns before
            // InitializeComponent, so none of its controls exist afterwards.
            string json = Preferences.Get("User", "");
            if (string.IsNullOrEmpty(json))
            {
                // bad, user not logged in. Should not get here
                Application.Current.MainPage = new LoginPage();
                return;
            }
            Person user = JsonConvert.DeserializeObject<Person>(json);
            DalmedorUserId = user.DalmedorId;
            forumSettings = CacheService.GetForumSettings(); // Load settings

            InitializeComponent();
            // The thread rows come from the hand-written template in ForumCategoryPage.ThreadRow.xaml.cs.
            Forum.ItemTemplate = new DataTemplate(new ThreadTemplate { root = this }.LoadDataTemplate);
            IsSettingsVisible = false;

            swipeViews = new List<SwipeView>();

            NoInternetAvailable = (Connectivity.NetworkAccess != NetworkAccess.Internet);
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged; // subscripe to connectivity changes
            SetInternetVisibilty(NoInternetAvailable);
        }

        private sealed partial class ThreadTemplate
        {
            /// <summary>
            /// Lets the row template reach back to this page.
            /// </summary>
            internal ForumCategoryPage root;
        }

        private void SetCategoryId(int id)
        {
            CategoryId = id;
            SetBindingContext(); // enough code
        }

        private async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            NoInternetAvailable = (e.NetworkAccess != NetworkAccess.Internet);
            SetInternetVisibilty(NoInternetAvailable);
            if (!NoInternetAvailable)
            {
                // On reconnect the handler waits five seconds before rebuilding the view model,
                // which reloads the list; going offline only updates visibility.
                await Task.Delay(5000); // give it time
                SetBindingContext();

            }
        }

        private void SetBindingContext()
        {
            // Every call replaces the whole view model, so filters, category and connectivity
            // changes all reload through here.
            BindingContext = new ForumViewModel(99, forumSettings, CategoryId);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // hide spinner and comment box if coming back from camera
            if(!IsCameraActive)
            { 
                SpinnerOverlay.IsVisible = false;
                CommentEditor.TranslationY = App.DisplayHeightPx;
                CommentOverlay.IsVisible = false;
                NewForumThreadButton.IsEnabled = true; // prevent quick obe-open
            }
            IsCameraActive = false;
            // Removing before adding keeps exactly one handler attached, whether the constructor
            // or a previous appearance subscribed it.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            // Network state is re-read because changes made while the page was hidden raised no
            // handler call.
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
            ForumWrapper.IsEnabled = !unvailable;
            NoInternetInfoBox.IsVisible = unvailable;
            NoInternetInfo_Forum.IsVisible = unvailable;
        }

        public async void GlobalSettingsClicked(object sender, EventArgs e)
        {
            await App.GlobalSettingsClicked();
        }
        
        public async void DisplayThread(object sender, EventArgs e)
        {
            if (!InternetTestOK())
                return;
            

            // The sender must be a StackLayout whose first gesture recognizer is a
            // TapGestureRecognizer carrying a ForumThread, otherwise the casts throw; a thread
            // with Id 42 and 7 posts navigates to "ForumThreadPage?id=42&count=7".
            ForumThread thread = (ForumThread)((TapGestureRecognizer)((StackLayout)sender).GestureRecognizers[0]).CommandParameter;

            await Shell.Current.GoToAsync($"{nameof(ForumThreadPage)}?id={thread.Id}&count={thread.PostCount}");
        }

        private async void ComposeNewForumThread(object sender, EventArgs e)
        {
            // Any exception from the haptic call is swallowed so composing still opens.
            try
            { HapticFeedback.Perform(HapticFeedbackType.Click); } catch { }
            if (!InternetTestOK())
                return;
            NewForumThreadButton.IsEnabled = false; // prevent quick obe-open
            CommentOverlay.Opacity = 0;
            CommentOverlay.IsVisible = true;
            CommentEditor.IsVisible = true;
            // The fade is not awaited, so it runs alongside the 300 ms slide of the editor to
            // y=10.
            CommentOverlay.FadeTo(1);
            await CommentEditor.TranslateTo(0, 10, 300, Easing.CubicOut);
        }

        private async void CommentSendClicked(object sender, EventArgs e)
        {
            if (!InternetTestOK())
                return;
            // Title is checked before body, so a form missing both only reports the title.
            if (string.IsNullOrWhiteSpace(ThreadTitle.Text))
            {
                await Application.Current.MainPage.DisplayAlert("Rubrik saknas", "Du måste ange en rubrik för forumtråden", "OK");
                ThreadTitle.Focus();
                return;
            }
            if (string.IsNullOrWhiteSpace(CommentInput.Text))
            {
                await Application.Current.MainPage.DisplayAlert("Text saknas", "Du måste skriva något", "OK");
                CommentInput.Focus();
                return;
            }

            ShowSpinner("Sparar inlägget...");
            // The 25 ms one-shot timer lets the spinner render before SaveNewForumThread runs.
            Device.StartTimer(TimeSpan.FromMilliseconds(25), () =>
            {
                SaveNewForumThread();
                return false; // timer fires yjust once
            });

            // The composer closes at once, without waiting for the save to finish.
            CommentCloseClicked(sender, e); // fortsätt med animationerna
        }

        private async void CommentCloseClicked(object sender, EventArgs e)
        {
            NewForumThreadButton.IsEnabled = true; // prevent quick obe-open
            CommentInput.Unfocus();
            CommentOverlay.FadeTo(0);
            // After sliding off-screen the editor is hidden and the category picker is shown again
            // for the next thread.
            await CommentEditor.TranslateTo(0, App.DisplayHeightPx, 300, Easing.SinIn);

            CommentOverlay.IsVisible = false;
            CommentEditor.IsVisible = false;

            CategoryPicker.IsVisible = true;
            ChangeCategory.IsVisible = false;
        }

        private bool InternetTestOK()
        {
            if (NoInternetAvailable)
            {
                // The toast uses ShowConfirmation's default two-second duration.
                ShowConfirmation("\uF6AC", Color.DarkOrange, "Denna funktion kräver internetanslutning");
                return false;
            }
            return true;
        }

        void ShowSpinner(string text=null)
        {
            // UI updates are marshalled to the main thread; a null or empty text hides the label
            // and shows the spinner alone.
            Device.BeginInvokeOnMainThread(() =>
            {
                SpinnerText.Text = text;
                SpinnerText.IsVisible = !String.IsNullOrEmpty(text);
                SpinnerOverlay.IsVisible = true;
            });
        }
        void ShowConfirmation(string icon, Color iconColor, string text = null, double duration = 2)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ConfirmationIcon.Text = icon;
                ConfirmationIcon.TextColor = iconColor;
                ConfirmationText.Text = text;
                ConfirmationText.IsVisible = !String.IsNullOrEmpty(text);
                ConfirmOverlay.IsVisible = true;
            });
            // A duration of zero or less leaves the toast up until CloseOverlay hides it; the
            // timer callback returns false so it fires once.
            if(duration > 0)
            {
                Device.StartTimer(TimeSpan.FromSeconds(duration), () =>
                {
                    ConfirmOverlay.IsVisible = false;
                    return false;
                });
            }
        }
        void CloseOverlay(object sender, EventArgs e)
        {
            
            ConfirmOverlay.IsVisible = false;
        }

        void ScrollToTop(object sender, EventArgs e)
        {
            Forum.ScrollTo(0, position: ScrollToPosition.MakeVisible);
        }

        private async void StarInfo(object sender, EventArgs e)
        {
            await Browser.OpenAsync("https://www.dalmedor.example/Medlemmar/Stjarnmedlemskap.aspx", BrowserLaunchMode.External);
        }

        private async void StarOnlyInfo(object sender, EventArgs e)
        {
            await Application.Current.MainPage.DisplayAlert("Bara för stjärnmedlemmar", "Denna funktion är endast tillgänglig för stjärnmedlemmar. Läs mer om stjärnmedlemskap på www.dalmedor.example/stjarnmedlem", "OK");
        }

        private void ShowUser(object sender, EventArgs e)
        {
            // Ids below 2 are ignored: id 1 does nothing, id 5 navigates to "UserPage?userId=5";
            // the navigation task is not awaited.
            int id = (int)((TapGestureRecognizer)((View)sender).GestureRecognizers[0]).CommandParameter;
            if (id < 2) // skip admins and super accounts
                return;
            Shell.Current.GoToAsync($"{nameof(UserPage)}?userId={id}");
        }
        #region Settings
        /////////////////////////////////// Settings /////////////////////////////////// 


        public void OnSettingsToggleEvent(object sender, EventArgs e)
        {
            ShowSettings();
        }

        private async void ShowSettings()
        {
            // Each call flips the panel, so taps alternate between opening and closing.
            bool show = !IsSettingsVisible;

            if (show) // animate from zero degrees to 90
            {
                SettingsOpener.RotateXTo(180, length: 250);
                SettingsCloser.RotationX = 0;
            }
            else  // animate reverse from 90 to 0 degrees
            {
                SettingsCloser.RotateXTo(180, length: 250);
                SettingsOpener.RotationX = 0;
            }

            // The overlay is made visible in both directions so the fade-out can be seen; its
            // final visibility is set only after the animations.
            SettingsOverlay.Opacity = show ? 0 : 1;
            SettingsOverlay.IsVisible = true;
            SettingsOverlay.FadeTo(show ? 1 : 0, 250);
            // The frame, overlay and opener/closer rotations are not awaited; the awaited 250 ms
            // title scale matches their length and so paces the final visibility changes.
            SettingsFrame.TranslateTo(0, show ? 25 : 305, 250);
            SettingsTitle.FontFamily = show ? "Bold" : "Light";
            SettingsTitle.TranslationY = show ? -7 : -14;
            await SettingsTitle.ScaleTo(show ? 1.25 : 1, 250);
            SettingsOverlay.IsVisible = show;
            SettingsOpener.IsVisible = !show;
            SettingsCloser.IsVisible = show;

            IsSettingsVisible = show;
        }

        void OnHideReadThreadsToggled(object sender, ToggledEventArgs e)
        {
            // Each of the three filter switches saves the settings and rebuilds the view model so
            // the list reloads with the new filter.
            forumSettings.HideReadThreads = ((Switch)sender).IsToggled;
            CacheService.SetForumSettings(forumSettings);
            SetBindingContext();
        }
        void OnHideLastThreadsToggled(object sender, ToggledEventArgs e)
        {
            forumSettings.HideLastThreads = ((Switch)sender).IsToggled;
            CacheService.SetForumSettings(forumSettings);
            SetBindingContext();
        }
        void OnHideBuyAndSellToggled(object sender, ToggledEventArgs e)
        {
            forumSettings.HideBuyAndSell = ((Switch)sender).IsToggled;
            CacheService.SetForumSettings(forumSettings);
            SetBindingContext();
        }
        void OnSortDescendingToggled(object sender, ToggledEventArgs e)
        {
            // The two sort switches only save the settings; no view model is rebuilt here.
            forumSettings.SortDescending = ((Switch)sender).IsToggled;
            CacheService.SetForumSettings(forumSettings);
        }
        void OnSortHierarchicalToggled(object sender, ToggledEventArgs e)
        {
            forumSettings.SortHierarchical = ((Switch)sender).IsToggled;
            CacheService.SetForumSettings(forumSettings);
        }



        #endregion

        async Task LoadPhotoAsync(FileResult photo)
        {
            // canceled
            if (photo == null)
            {
                CommentImageContainer.IsVisible = false;
                CommentImageDelete.IsVisible = false;
                Photo = null;
                return;
            }
            Photo = photo;

            var stream = await Photo.OpenReadAsync();
            byte[] bytes;
            // A MemoryStream is copied directly; any other stream is read from its current
            // position by ReadFully.
            if (stream is MemoryStream)
            {
                bytes = ((MemoryStream)stream).ToArray();
            }
            else
            {
                bytes = ReadFully(stream);
            }

            // Holding the bytes lets the image source factory hand out a new MemoryStream each
            // time it is asked for one.
            CommentImage.Source = ImageSource.FromStream(() => new MemoryStream(bytes));

            CommentImageContainer.IsVisible = true;
            CommentImageDelete.IsVisible = true;
        }

        private byte[] ReadFully(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }

        void OnImageDeleteClick(object sender, EventArgs e)
        {
            // Clears both the pending attachment and its preview.
            Photo = null;
            CommentImage.Source = null;
            CommentImageContainer.IsVisible = false;
            CommentImageDelete.IsVisible = false;
        }

        private void CategorySelected(object sender, EventArgs e)
        {
            // After a choice the picker gives way to a change button, which ChangeCategoryClicked
            // reverses.
            CategoryPicker.IsVisible = false;
            ChangeCategory.IsVisible = true;
        }

        private void ChangeCategoryClicked(object sender, EventArgs e)
        {
            CategoryPicker.IsVisible = true;
            ChangeCategory.IsVisible = false;
        }
    }
}
