/*
 * Shows one user's workouts and lets the viewer open, edit or comment on them. Shell passes the
 * user id through the query, which builds the view model and starts tracking network state.
 * Network state is kept in NoInternetAvailable, which drives the offline banner and blocks
 * commenting while offline. Commenting slides an editor in, stores the target item's type and id,
 * and saves behind a spinner. Confirmation and spinner overlays share helpers that marshal their
 * updates to the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.StyleSheets;
using dalmedor.ViewModels;
using dalmedor.Services;
using System.Net.Http;
using Xamarin.CommunityToolkit.UI.Views;
using Syncfusion.SfChart.XForms;

namespace dalmedor.Views
{
    [QueryProperty(nameof(_userId), "userId")]
    public partial class UserPage : ContentPage
    {
        public int UserId { get; set; }
        public int DalmedorUserId { get; set; }
        public int ThisItemType { get; set; }
        public int ThisItemId { get; set; }
        List<SwipeView> swipeViews { get; set; }
        bool  NoInternetAvailable { get; set; }

        bool isInfoOpen;
        bool listensToConnectivity;
        /// <summary>
        /// Shell sets this from the "userId" query value, so assigning it runs LoadUser rather than
        /// storing anything.
        /// </summary>
        public int _userId { set { LoadUser(value); } }

        public UserPage()
        {
            InitializeComponent();
            // Each workout row is built in code by the factory method instead of from XAML.
            Workouts.ItemTemplate = new DataTemplate(CreateWorkoutItemView);
        }

        public UserPage(int userId) : this()
        {
            // This path sets no connectivity listening, so listensToConnectivity stays false and
            // OnAppearing will not subscribe.
            DalmedorUserId = CacheService.GetPerson().DalmedorId;
            this.BindingContext = new UserViewModel(userId);
            InfoContainer.HeightRequest = App.DisplayHeightPx - 350;
        }

        void LoadUser(int userId)
        {
            UserId = userId;
            DalmedorUserId = CacheService.GetPerson().DalmedorId;
            this.BindingContext = new UserViewModel(userId);

            NoInternetAvailable = (Connectivity.NetworkAccess != NetworkAccess.Internet);
            listensToConnectivity = true;
            // Removing before adding keeps at most one subscription; removing a handler that is
            // not attached does nothing.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            SetInternetVisibilty(NoInternetAvailable);
        }

        async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            NoInternetAvailable = (e.NetworkAccess != NetworkAccess.Internet);
            SetInternetVisibilty(NoInternetAvailable);

            if (!NoInternetAvailable)
            {
                // The handler is attached at most once while the page is shown. The view model is
                // rebuilt after 5 seconds, without blocking the thread that raised the event.
                await Task.Delay(5000);
                BindingContext = new UserViewModel(UserId);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Hides a spinner left visible, for example after a save, when the page appears again.
            SpinnerOverlay.IsVisible = false;
            NoInternetAvailable = (Connectivity.NetworkAccess != NetworkAccess.Internet);
            SetInternetVisibilty(NoInternetAvailable);
            // Only pages loaded through the query resubscribe after OnDisappearing detached the
            // handler.
            if (listensToConnectivity)
            {
                Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
                Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Detaching stops a hidden page from rebuilding its view model when the network
            // changes.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
        }
        void SetInternetVisibilty(bool unvailable)
        {
            NoInternetInfoBox.IsVisible = unvailable;
        }

        public async void CloseClicked(object sender, EventArgs e)
        {
            // The ".." route goes back one level in the Shell navigation stack.
            await Shell.Current.GoToAsync("..");
        }

        async void EditWorkout(object sender, EventArgs e)
        {
            // The swipe item carries the workout id as an int in its CommandParameter.
            int WorkoutId = (int)((SwipeItemView)sender).CommandParameter;
            await Shell.Current.GoToAsync($"{nameof(WorkoutEditPage)}?workoutId={WorkoutId}");
        }

        async void DisplayWorkout(object sender, EventArgs e)
        {
            // Here the id comes from the tap gesture's parameter instead of the sender.
            int WorkoutId = (int)((TappedEventArgs)e).Parameter;
            await Shell.Current.GoToAsync($"{nameof(WorkoutDisplayPage)}?workoutId={WorkoutId}");
        }

        async void CommentWorkout(object sender, EventArgs e)
        {
            if (!InternetTestOK())
            {
                return;
            }

            // The parameter has the form "type|workoutId", so "2|17" gives type 2 and workout 17.
            string[] parameter = ((string)((SwipeItemView)sender).CommandParameter).Split('|');
            int type, workoutId;

            if (int.TryParse(parameter[0], out type) && int.TryParse(parameter[1], out workoutId))
            {
                ThisItemType = type;
                ThisItemId = workoutId;
                CommentOverlay.IsVisible = true;
                CommentEditor.IsVisible = true;
                CommentOverlay.FadeTo(1);
                // The editor moves to height minus width minus 275, clamped at zero; with 2000 and
                // 1080 that is 645, with 1200 and 1080 it is -155, so 0.
                await CommentEditor.TranslateTo(0.0, Math.Max(0, App.DisplayHeightPx  - App.DisplayWidthPx - 275), 300, Easing.SinIn);
                CommentInput.Focus();
            }
        }

        async void CommentSendClicked(object sender, EventArgs e)
        {
            if (!InternetTestOK())
            {
                return;
            }
            // The close animation is not awaited, so it runs while the text below is still read
            // and the spinner appears.
            CommentCloseClicked(sender, e);

            if (!string.IsNullOrEmpty(CommentInput.Text))
            {
                ShowSpinner("Sparar kommentaren...");
                // The 25 ms timer returns to the UI loop before SaveComment runs, so the spinner
                // is drawn first. Returning false makes the timer run once.
                Device.StartTimer(TimeSpan.FromMilliseconds(25), () =>
                {
                    SaveComment();
                    return false;
                });
            }
        }

        async void CommentCloseClicked(object sender, EventArgs e)
        {
            CommentOverlay.FadeTo(0);
            // The editor slides down by the display height, and both views are hidden only after
            // the 300 ms animation ends.
            await CommentEditor.TranslateTo(0.0, App.DisplayHeight, 300, Easing.SinIn);
            CommentOverlay.IsVisible = false;
            CommentEditor.IsVisible = false;
        }

        void InsertEmoji(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Appends the button's CommandParameter text at the end of the input, then
                // refocuses so typing can continue.
                CommentInput.Text += ((Button)sender).CommandParameter.ToString();
                CommentInput.Focus();
            });
        }

        bool InternetTestOK()
        {
            if (NoInternetAvailable)
            {
                // Shown for 5 seconds instead of the default 2.
                ShowConfirmation("\uf6AC", Color.DarkOrange, "Denna funktion kräver internetanslutning", 5);
                return false;
            }
            else
            {
                return true;
            }
        }

        void ShowSpinner(string text = null)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                SpinnerText.Text = text;
                // The label is hidden when no text is given, leaving only the spinner.
                SpinnerText.IsVisible = !string.IsNullOrEmpty(text);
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
                ConfirmationText.IsVisible = !string.IsNullOrEmpty(text);
                ConfirmOverlay.IsVisible = true;
            });
            // The overlay hides itself after duration seconds; CloseOverlay lets the user dismiss
            // it sooner.
            Device.StartTimer(TimeSpan.FromSeconds(duration), () =>
            {
                ConfirmOverlay.IsVisible = false;
                return false;
            });
        }

        void CloseOverlay(object sender, EventArgs e)
        {
            ConfirmOverlay.IsVisible = false;
        }

        void ToggleInfo(object sender, EventArgs e)
        {
            // The flag starts false, so the first tap opens the info panel.
            isInfoOpen = !isInfoOpen;
            InfoContainer.IsVisible = isInfoOpen;
        }
    }
}
