/*
 * Shows a single workout and handles every action on it: paging to neighbouring workouts, opening
 * the map, charts, images and users, writing and deleting comments, deleting the workout and
 * logging out. The workout id comes either from the "workoutId" Shell query parameter or from the
 * constructor, and both paths go through LoadWorkout. LoadWorkout stores the id in WorkoutId for
 * later API calls and navigation, and builds a new view model as the binding context. Slow actions
 * share one pattern: show SpinnerOverlay, run the real work from a one-shot 25 ms timer, then hide
 * the spinner or show OkOverlay for 2.5 s.
 */
using dalmedor.Enumerations;
using dalmedor.Models;
using dalmedor.Services;
using dalmedor.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace dalmedor.Views
{
    [QueryProperty(nameof(_workoutId), "workoutId")]
    public partial class WorkoutDisplayPage : ContentPage
    {
        /// <summary>
        /// Last size seen by OnSizeAllocated, starting at 0, so repeated layout passes at the same
        /// size are ignored.
        /// </summary>
        private double width;
        private double height;

        /// <summary>
        /// Write-only target of the QueryProperty above, so Shell navigation with "?workoutId=N"
        /// loads workout N through this setter.
        /// </summary>
        public int _workoutId
        {
            set { LoadWorkout(value); }
        }

        /// <summary>
        /// Id of the workout on display, read later by the editor, comment and delete calls.
        /// </summary>
        public int WorkoutId { get; set; }

        public WorkoutDisplayPage()
        {
            InitializeComponent();
            // Item templates for the five bindable layouts are set in code here, so the XAML must
            // declare these named layouts.
            BindableLayout.SetItemTemplate(DataFields, CreateStatTemplate());
            BindableLayout.SetItemTemplate(Images, CreateWorkoutImageTemplate());
            BindableLayout.SetItemTemplate(Equipments, CreateParticipantTemplate());
            BindableLayout.SetItemTemplate(Friends, CreateUserRowTemplate());
            BindableLayout.SetItemTemplate(Likes, CreateUserTileTemplate());
        }

        public WorkoutDisplayPage(int workoutId) : this()
        {
            LoadWorkout(workoutId);
        }

        protected override void OnAppearing()
        {
            // Landscape is allowed while this page is shown; OnDisappearing sends the matching
            // "PreventLandscape".
            MessagingCenter.Send(typeof(ContentPage), "AllowLandscape");
            CommentOverlay.IsVisible = false;
            CommentOverlay.Opacity = 0.0;
            // Parks the comment editor one display height below its place, which CommentClicked
            // slides it up from and CommentCloseClicked slides it back to.
            CommentEditor.TranslationY = App.DisplayHeight;
            CommentInput.Text = "";
            OkOverlay.IsVisible = false;
            SpinnerOverlay.IsVisible = false;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            MessagingCenter.Send(typeof(ContentPage), "PreventLandscape");
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Layout can report the same size many times, so the page reacts only when width or
            // height actually changes.
            if (this.width != width || this.height != height)
            {
                this.width = width;
                this.height = height;

                // Turning the device to landscape, for example 800 by 400, opens ChartsPage; this
                // route carries no activityId.
                if (width > height)
                {
                    Shell.Current.GoToAsync("ChartsPage");
                }
            }
        }

        private void LoadWorkout(int workoutId)
        {
            WorkoutId = workoutId;
            BindingContext = new WorkoutDisplayViewModel(workoutId);
        }

        public async void GlobalSettingsClicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("Logga ut", "Vill du logga ut?", "Ja", "Nej"))
            {
                // Removing the stored user and replacing MainPage with LoginPage leaves the Shell
                // and its navigation stack behind.
                Preferences.Remove("User");

                App.Current.MainPage = new LoginPage();
            }
        }

        public async void CloseSwiped(object sender, EventArgs e)
        {
            // The user id travels as the CommandParameter of the first gesture recognizer on the
            // tapped or swiped element.
            int userId = (int)((SwipeGestureRecognizer)((StackLayout)sender).GestureRecognizers[0]).CommandParameter;

            // Goes up one level and passes the user id back, with regId and testDistance both set
            // to 0.
            await Shell.Current.GoToAsync($"..?regId=0&testDistance=0&userId={userId}");
        }
        public async void CloseClicked(object sender, EventArgs e)
        {
            int userId = (int)((TapGestureRecognizer)((Label)sender).GestureRecognizers[0]).CommandParameter;

            await Shell.Current.GoToAsync($"..?regId=0&testDistance=0&userId={userId}");
        }

        public async void CloseButtonClicked(object sender, EventArgs e)
        {
            int userId = (int)((Button)sender).CommandParameter;

            await Shell.Current.GoToAsync($"..?regId=0&testDistance=0&userId={userId}");
        }

        private async void EditClicked(object sender, EventArgs e)
        {
            SpinnerLabel.Text = "Laddar sidan...";
            SpinnerOverlay.IsVisible = true;
            // The 25 ms delay lets the spinner draw before navigation starts; returning false
            // makes the timer fire only once.
            Device.StartTimer(TimeSpan.FromMilliseconds(25), () =>
            {
                GoToEditor();
                return false;
            });
        }

        private async void GoToEditor()
        {
            await Shell.Current.GoToAsync($"{nameof(WorkoutEditPage)}?workoutId={WorkoutId}");

            // Runs after the navigation call returns, so the spinner stays up until the editor
            // page has been pushed.
            SpinnerLabel.Text = "";
            SpinnerOverlay.IsVisible = false;
        }

        private async void OnPreviousWorkoutClick(object sender, EventArgs e)
        {
            // Each button's CommandParameter holds the neighbouring workout id, or 0 when no
            // workout lies in that direction.
            await GotoWorkout((int)((Button)sender).CommandParameter, false);
        }

        private async void OnNextWorkoutClick(object sender, EventArgs e)
        {
            await GotoWorkout((int)((Button)sender).CommandParameter, true);
        }

        private async void OnWorkoutDateSwipe(object sender, SwipedEventArgs e)
        {
            if (e.Parameter == null)
            {
                return;
            }

            // A left swipe is treated like the next button (left = true), and a right swipe like
            // the previous one.
            await GotoWorkout((int)e.Parameter, e.Direction == SwipeDirection.Left);
        }

        private async Task GotoWorkout(int workoutId, bool left)
        {
            // An id of 0 means no neighbour, so the date label is nudged 150 units toward the
            // swipe and bounces back instead of navigating.
            if(workoutId == 0)
            {
                await WorkoutDate.TranslateTo(left ? -150 : 150, 0, 250);
                WorkoutDate.TranslateTo(0, 0, 250, Easing.BounceOut);
            }
            else
            {
                // Slides the whole page 500 units off screen before it is swapped for the
                // neighbouring workout's page.
                await Container.TranslateTo(left ? -500 : 500, 0, 250);
                await Navigation.PopModalAsync(false);
                await Shell.Current.GoToAsync($"{nameof(WorkoutDisplayPage)}?workoutId={workoutId}");
            }
        }

        private async void ShowMapClicked(object sender, EventArgs e)
        {
            // Opacity 1 marks the button as active; an id that does not parse, or is 0, shows the
            // "no map" slide-up instead.
            if (((Button)sender).Opacity == 1 && int.TryParse(((Button)sender).CommandParameter.ToString(), out int activityId) && activityId != 0)
            {
                SpinnerLabel.Text = "Laddar kartan...";
                SpinnerOverlay.IsVisible = true;
                Device.StartTimer(TimeSpan.FromMilliseconds(25), () =>
                {
                    ShowMap(activityId);
                    return false;
                });
            }
            else
            {
                await ShowSlideUp("Detta träningspass saknar karta");
            }
        }

        private async void ShowMap(int activityId)
        {
            MessagingCenter.Send(typeof(ContentPage), "AllowLandscape");

            // Spinner cleanup runs only after the map page has been pushed.
            await Shell.Current.GoToAsync($"{nameof(MapDisplayPage)}?activityId={activityId}");

            SpinnerOverlay.IsVisible = false;
            SpinnerLabel.Text = "";
        }

        private async void ShowChartsClicked(object sender, EventArgs e)
        {
            // Same rule as for the map: the button must be fully opaque and carry a non-zero
            // activity id.
            if (((Button)sender).Opacity == 1 && int.TryParse(((Button)sender).CommandParameter.ToString(), out int activityId) && activityId != 0)
            {
                SpinnerLabel.Text = "Laddar diagram...";
                SpinnerOverlay.IsVisible = true;
                Device.StartTimer(TimeSpan.FromMilliseconds(25), () =>
                {
                    ShowCharts(activityId);
                    return false;
                });
            }
            else
            {
                await ShowSlideUp("Detta träningspass saknar diagram");
            }
        }

        private async void ShowCharts(int activityId)
        {
            MessagingCenter.Send(typeof(ContentPage), "AllowLandscape");

            await Shell.Current.GoToAsync($"{nameof(ChartsPage)}?activityId={activityId}");

            SpinnerOverlay.IsVisible = false;
            SpinnerLabel.Text = "";
        }

        private async Task ShowSlideUp(string text, uint duration = 2500)
        {
            InfoSlideUpText.Text = text;

            // Springs the banner in over 400 ms, holds it by "moving" to the same spot for
            // duration ms, then drops it 55 units over 600 ms; the default takes 3.5 s in all.
            await InfoSlideUp.TranslateTo(0, 0, 400, Easing.SpringOut);
            await InfoSlideUp.TranslateTo(0, 0, duration);
            await InfoSlideUp.TranslateTo(0, 55, 600, Easing.SinIn);
        }
        private async void CommentClicked(object sender, EventArgs e)
        {
            CommentOverlay.IsVisible = true;
            CommentEditor.IsVisible = true;
            // The fade is not awaited, so it runs at the same time as the editor slides up.
            CommentOverlay.FadeTo(1, 400);
            // Target offset is DisplayHeightPx minus DisplayWidthPx minus 285, floored at 0; for
            // example 2000 - 1080 - 285 gives 635, while a screen whose height exceeds its width
            // by less than 285 gives 0.
            await CommentEditor.TranslateTo(0, Math.Max(0, App.DisplayHeightPx - App.DisplayWidthPx - 285), 300, Easing.SinIn);
            CommentInput.Focus();
        }

        private void InsertEmoji(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The button's CommandParameter is appended as text, and focus returns to the
                // input so typing can go on.
                CommentInput.Text += ((Button)sender).CommandParameter.ToString();
                CommentInput.Focus();
            });
        }

        private async void CommentSendClicked(object sender, EventArgs e)
        {
            // Starts the close animation first; because CommentCloseClicked returns at its first
            // await, the text check below runs while the editor is still sliding away.
            CommentCloseClicked(sender, e);

            if (CommentInput.Text.Length > 0)
            {
                SpinnerLabel.Text = "Sparar kommentaren...";
                SpinnerOverlay.IsVisible = true;
                Device.StartTimer(TimeSpan.FromMilliseconds(25), () =>
                {
                    CommentSend();
                    return false;
                });
            }
        }

        private async void CommentSend()
        {
            // Uses 0 as the user id when no person is cached.
            var success = await ApiService.AddCommentAsync(CacheService.GetPerson()?.DalmedorId ?? 0, WorkoutId, 7, CommentInput.Text);

            if (success)
            {
                OkLabel.Text = "Kommentaren har sparats";
                SpinnerOverlay.IsVisible = false;
                SpinnerLabel.Text = "";
                OkOverlay.IsVisible = true;
                // Navigates one level up and then back to this page, so the session loads again
                // with the new comment. The OK banner hides itself after 2.5 s.
                // The page is loaded from the workout cache, so the cached copy is refreshed first.
                CacheService.SetWorkout(ApiService.GetWorkout(WorkoutId));
                await Shell.Current.GoToAsync($"../{nameof(WorkoutDisplayPage)}?workoutId={WorkoutId}");
                Device.StartTimer(TimeSpan.FromMilliseconds(2500), () =>
                {
                    OkOverlay.IsVisible = false;
                    return false;
                });
            }
            else
            {
                SpinnerOverlay.IsVisible = false;
                SpinnerLabel.Text = "";
                // On failure only the spinner is removed; the typed text stays in CommentInput.
                await Application.Current.MainPage.DisplayAlert("Kunde inte spara kommentaren", null, "OK");
            }
        }

        private async void CommentCloseClicked(object sender, EventArgs e)
        {
            CommentOverlay.FadeTo(0, 400);
            await CommentEditor.TranslateTo(0, App.DisplayHeight, 300, Easing.SinIn);
            CommentOverlay.IsVisible = false;
            CommentEditor.IsVisible = false;
        }

        private async void CommentDeleteClicked(object sender, EventArgs e)
        {
            var commentId = (int)((TapGestureRecognizer)((Label)sender).GestureRecognizers[0]).CommandParameter;

            // Ids of 0 or below skip the confirmation and are never deleted.
            bool delete = commentId > 0;

            if (delete)
            {
                var action = await Application.Current.MainPage.DisplayActionSheet("Vill du radera kommentaren?", "Nej, avbryt", "Ja, radera");

                // Only the exact "Ja, radera" choice confirms; cancel or dismissing the sheet
                // leaves delete false.
                delete = action == "Ja, radera";
            }

            if (delete)
            {
                SpinnerLabel.Text = "Raderar kommentaren...";
                SpinnerOverlay.IsVisible = true;
                Device.StartTimer(TimeSpan.FromMilliseconds(25), () =>
                {
                    CommentDelete(commentId);
                    return false;
                });
            }
        }

        private async void CommentDelete(int commentId)
        {
            // This delete call returns its result directly, without awaiting, unlike
            // AddCommentAsync in CommentSend.
            var success = ApiService.DeleteComment(CacheService.GetPerson()?.DalmedorId ?? 0, commentId, ItemType.Workout);

            if (success)
            {
                OkLabel.Text = "Kommentaren har raderats";
                SpinnerOverlay.IsVisible = false;
                SpinnerLabel.Text = "";
                OkOverlay.IsVisible = true;
                // As with a new comment, the cached workout is refreshed before the page is
                // reopened, so the deleted comment no longer shows.
                CacheService.SetWorkout(ApiService.GetWorkout(WorkoutId));
                await Shell.Current.GoToAsync($"../{nameof(WorkoutDisplayPage)}?workoutId={WorkoutId}");
                Device.StartTimer(TimeSpan.FromMilliseconds(2500), () =>
                {
                    OkOverlay.IsVisible = false;
                    return false;
                });
            }
            else
            {
                SpinnerOverlay.IsVisible = false;
                SpinnerLabel.Text = "";
                await Application.Current.MainPage.DisplayAlert("Kunde inte radera kommentaren", null, "OK");
            }
        }

        private async void DeleteWorkout(object sender, EventArgs e)
        {
            var answer = await DisplayAlert("Vill du verkligen radera passet?", "Detta går inte att ångra", "Ja, radera", "Nej, avbryt");

            if (!answer)
                return;

            // Queues the spinner on the main thread; the delete request below runs without waiting
            // for it.
            MainThread.BeginInvokeOnMainThread(() => 
            {
                SpinnerLabel.Text = "Raderar passet...";
                SpinnerOverlay.IsVisible = true;
            });

            if (ApiService.DeleteWorkout(WorkoutId))
            {
                OkLabel.Text = "Passet har raderats";
                SpinnerOverlay.IsVisible = false;
                SpinnerLabel.Text = "";
                OkOverlay.IsVisible = true;
                // Goes up one level only, since the deleted workout can no longer be displayed.
                await Shell.Current.GoToAsync($"..");
                Device.StartTimer(TimeSpan.FromMilliseconds(2500), () =>
                {
                    OkOverlay.IsVisible = false;
                    return false;
                });
            }
            else
            {
                SpinnerOverlay.IsVisible = false;
                SpinnerLabel.Text = "";
                await Application.Current.MainPage.DisplayAlert("Kunde inte radera passet", null, "OK");
            }
        }

        private async void MoreClicked(object sender, EventArgs e)
        {
            // Further actions open only when the button is fully opaque and its CommandParameter
            // equals the signed-in user's id; any other case shows the slide-up.
            if (((Button)sender).Opacity != 1 || int.TryParse(((Button)sender).CommandParameter.ToString(), out int jId) == false || jId != Person.GetUserDalmedorId())
            {
                await ShowSlideUp("Det finns inga fler funktioner för detta pass");
                return;
            }

            var action = await DisplayActionSheet("Fler funktioner", "Avbryt", "Radera passet");

            if (action.Equals("Radera passet"))
            {
                // Sender and event arguments are passed as null, since DeleteWorkout uses neither.
                DeleteWorkout(null, null);
            }
        }

        private async void ShowImageClicked(object sender, EventArgs e)
        {
            var uri = (string)((TappedEventArgs)e).Parameter;

            if (string.IsNullOrEmpty(uri) || uri.StartsWith("https://") == false)
                return;

            // The address is appended to the query string as it is.
            await Shell.Current.GoToAsync("ImageDisplayPage?imageUrl=" + uri);
        }

        private async void ShowUser(object sender, EventArgs e)
        {
            int userId = (int)((TappedEventArgs)e).Parameter;

            // Only ids greater than 1 open a user page, so taps carrying 0 or 1 do nothing.
            if (userId > 1)
            {
                await Shell.Current.GoToAsync($"{nameof(UserPage)}?userId={userId}");
            }
        }

    }
}
