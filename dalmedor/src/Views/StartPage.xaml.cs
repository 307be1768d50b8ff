/*
 * Runs the start page, which shows a personal feed, a total feed or a races view. The choice is a
 * slider position Pos, saved in Preferences and applied by SetBindingContext, which builds a new
 * view model each time. Without a stored user the constructor swaps the app's main page for the
 * login page and stops there. NoInternetAvailable is set at construction, on each appearance and
 * on every connectivity change, and most feed actions pass through InternetTestOK first. Taps,
 * swipes and action sheets lead to Shell routes or the browser, while spinner, confirmation and
 * comment-editor overlays give feedback on the page itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

using dalmedor.ViewModels;
using dalmedor.Models;
using dalmedor.Models.Tracking;
using dalmedor.Utils;
using dalmedor.Services;
using dalmedor.Models.TrainingPlans;

namespace dalmedor.Views
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
   public partial class StartPage : ContentPage
   {
      /// <summary>
      /// Copied from the stored person's DalmedorId in the constructor, where the value 0 decides
      /// the layout.
      /// </summary>
      public int DalmedorUserId { get; set; }
      /// <summary>
      /// Selected tab: 0 is my feed, 1 the total feed, 2 the races view, matching the three labels.
      /// It picks the view model in SetBindingContext and moves the slider by 100 units per step.
      /// </summary>
      private int Pos;
      /// <summary>
      /// SwipeViews that have finished a swipe and may still be open. Starting any new swipe closes
      /// all of them and empties the list.
      /// </summary>
      List<SwipeView> swipeViews { get; set; } = new List<SwipeView>();
      /// <summary>
      /// True whenever NetworkAccess is anything other than full Internet, so constrained or
      /// local-only access also counts as offline.
      /// </summary>
      private bool NoInternetAvailable { get; set; }

      public StartPage()
      {
         // The logged-in person is stored as JSON under "User", and a missing or empty value means
         // nobody is logged in.
         string user = Preferences.Get("User", string.Empty);
         if (string.IsNullOrEmpty(user)) 
         {
            // Returning before InitializeComponent means none of this page's controls are created,
            // so only the main-page swap takes effect.
            App.Current.MainPage = new LoginPage();
            return;
         }
         Person person = JsonConvert.DeserializeObject<Person>(user);
         DalmedorUserId = person.DalmedorId;

         // Named controls stay null until InitializeComponent runs, so the template and layout
         // setup below must come after it.
         InitializeComponent();
         // The lists' rows come from the templates in StartPage.News/.GoalRow/.CommentRow/.RaceResults.
         newsCarousel.ItemTemplate = new DataTemplate(new NewsTemplate { root = this }.LoadDataTemplate);
         BindableLayout.SetItemTemplate(GoalsCollection, new DataTemplate(new GoalTemplate { root = this }.LoadDataTemplate));
         BindableLayout.SetItemTemplate(ResultsCollection, new DataTemplate(new RaceResultTemplate { root = this }.LoadDataTemplate));
         // Stored in the page's resource dictionary under a key rather than assigned to a control,
         // so markup can look it up by that key.
         Resources["commentTemplate"] = CreateCommentTemplate();

         // A DalmedorId of 0 forces the races tab (Pos 2) and hides the tab slider, so such a user
         // can never switch to either feed; the saved slider position is ignored.
         if (DalmedorUserId == 0)
         {
            Pos = 2;
            SliderContainer.IsVisible = false;
         }
         else
         {
            // The saved tab defaults to 0 when nothing has been stored yet.
            Pos = Preferences.Get("startSliderPos", 0);
            MyFeedLabel.FontFamily = (Pos == 0) ? "Bold" : "Regular";
            TotalFeedLabel.FontFamily = (Pos == 1) ? "Bold" : "Regular";
            RacesLabel.FontFamily = (Pos == 2) ? "Bold" : "Regular";
            // For example, Pos 2 puts the slider at 200 without animation, while SliderTapped
            // animates later moves.
            Slider.TranslationX = 100 * Pos;

            // Both sections default to expanded. A collapsed section gets its opener icon rotated
            // 180 degrees about the X axis, matching what ExpandTraining does on toggle.
            GoalsCollection.IsVisible = Preferences.Get("IsStartPageGoalsExpanded", true);
            GoalsOpenerIcon.RotateXTo((!GoalsCollection.IsVisible) ? 180 : 0);
            TrainingCollection.IsVisible = Preferences.Get("IsStartPagePlansExpanded", true);
            PlansOpenerIcon.RotateXTo((!TrainingCollection.IsVisible) ? 180 : 0);
         }

         // Runs only after Pos is final, because Pos picks both the visible container and the view
         // model type.
         SetBindingContext();

         NoInternetAvailable = Connectivity.NetworkAccess != NetworkAccess.Internet;
         // From here on, changes are handled by Connectivity_ConnectivityChanged, which can also
         // rebuild the view model.
         Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
         SetInternetVisibilty(NoInternetAvailable);
      }

      private sealed partial class NewsTemplate
      {
         internal StartPage root;
      }

      private sealed partial class GoalTemplate
      {
         internal StartPage root;
      }

      private sealed partial class RaceResultTemplate
      {
         internal StartPage root;
      }

      private async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
      {
         NoInternetAvailable = (e.NetworkAccess != NetworkAccess.Internet);
         SetInternetVisibilty(NoInternetAvailable);
         // Only regaining Internet rebuilds the view model. Losing it just shows the offline
         // controls.
         if (!NoInternetAvailable)
         {
            // This handler waits two seconds, without blocking its calling thread, before
            // rebuilding the view model, so the new view model starts loading only after that pause.
            await Task.Delay(2000);
            SetBindingContext();
         }
      }

      /// <summary>
      /// Rebuilds the view model from scratch on every call, so each tab switch or reconnect starts
      /// a fresh load.
      /// </summary>
      private void SetBindingContext()
      {
         if (Pos == 2)
         {
            FeedContainer.IsVisible = false;
            RacesContainer.IsVisible = true;
            BindingContext = new StartViewModel();
         }
         else
         {
            FeedContainer.IsVisible = true;
            RacesContainer.IsVisible = false;
            // The flag is true only for the total feed: Pos 1 gives FeedViewModel(true) and Pos 0
            // gives FeedViewModel(false).
            BindingContext = new FeedViewModel(Pos == 1);
         }
      }

      protected override void OnAppearing()
      {
         base.OnAppearing();

         // Hides any spinner left up by a navigation action such as OnRaceClick or EditWorkout
         // once the page is shown again.
         SpinnerOverlay.IsVisible = false;

         // Only the feed view model reloads news, planned training and goals here, while a races
         // view model is left as it is.
         if ((BindingContext != null) && (BindingContext is FeedViewModel))
         {
            ((FeedViewModel)BindingContext).LoadNews();
            ((FeedViewModel)BindingContext).LoadMyPlannedTraining();
            ((FeedViewModel)BindingContext).LoadMyGoals();
         }

         // Reads connectivity directly rather than relying only on the change event.
         NoInternetAvailable = Connectivity.NetworkAccess != NetworkAccess.Internet;
         SetInternetVisibilty(NoInternetAvailable);
      }

      /// <summary>
      /// One flag drives every offline control: the feed wrapper is disabled, the three notices are
      /// shown and results/races are hidden.
      /// </summary>
      private void SetInternetVisibilty(bool unvailable)
      {
         FeedWrapper.IsEnabled = !unvailable;
         NoInternetInfoBox.IsVisible = unvailable;
         NoInternetNoFeed.IsVisible = unvailable;
         NoInternetNoRaces.IsVisible = unvailable;
         ResultsAndRaces.IsVisible = !unvailable;
      }

      public async void GlobalSettingsClicked(object sender, EventArgs e)
      {
         await App.GlobalSettingsClicked();
      }

      public async void SliderTapped(object sender, EventArgs e)
      {
         // The tapped Frame's first gesture recognizer carries the tab index as a string. If it
         // fails to parse, pos becomes 0.
         int.TryParse((string)((TapGestureRecognizer)((Frame)sender).GestureRecognizers[0]).CommandParameter, out int pos);
         if (pos != Pos)
         {
            MyFeedLabel.FontFamily = (pos == 0) ? "Bold" : "Regular";
            TotalFeedLabel.FontFamily = (pos == 1) ? "Bold" : "Regular";
            RacesLabel.FontFamily = (pos == 2) ? "Bold" : "Regular";
            // The animation takes 150 ms per step, using the old Pos, so going from tab 0 to tab 2
            // takes 300 ms. Pos is updated only after it finishes.
            await Slider.TranslateTo(100 * pos, 0, (uint)(150 * Math.Abs(Pos - pos)), Easing.CubicInOut);
            Pos = pos;
            // The new tab is saved, then the view model is rebuilt for it.
            Preferences.Set("startSliderPos", pos);
            SetBindingContext();
         }
      }

      public async void OnResultListClicked(object sender, System.EventArgs e)
      {
         // An empty or null URL is ignored by OpenAppBrowserAsync, as is any URL while offline.
         string url = (string)((Button)sender).CommandParameter;
         OpenAppBrowserAsync(url);
      }

      private async void OnRaceClick(object sender, EventArgs e)
      {
         // The tap parameter is the registration id. A null parameter becomes 0, which skips the
         // result lookup and navigates with regId=0.
         int regId = (int)(((TappedEventArgs)e).Parameter ?? 0);
         if (regId != 0)
         {
            Result result = ApiService.GetResultForRegistration(regId);
            // Asks for confirmation only when a result for this exact registration has a positive
            // time. Declining returns without navigating.
            if (result != null && result.RegistrationId == regId && result.TotalSeconds > 0)
            {
               // The time is rounded up to whole seconds before formatting, so 1234.2 shows as
               // 1235 seconds.
               if (!await DisplayAlert("Vill du göra om loppet?", "Du har redan klarat av loppet på " + TimeUtils.SecondsToTimeString((float)Math.Ceiling(result.TotalSeconds), false) + ". Vill du göra ett nytt försök? Den senast registrerade tiden blir ditt resultat i tävlingen.", "Ja, gå till start", "Nej, avbryt"))
                  return;
            }
         }
         ShowSpinner("Laddar sidan...");
         // Navigation runs from a one-shot timer (returning false stops it repeating), 25 ms after
         // the spinner update is queued on the main thread.
         Device.StartTimer(TimeSpan.FromMilliseconds(25), () => { GotoTrackingPage(regId, 0); return false; });
      }

      private async void OnTestRunClick(object sender, EventArgs e)
      {
         Race race = (Race)RacesCarousel.SelectedItem;
         int sportId = race.SportId;
         // A race without a sport id is treated as sport 1.
         if (sportId == 0)
            sportId = 1;

         string userInfo = (Device.RuntimePlatform == Device.iOS) ? TextUtils.Translate("TestRunIosOnly") : "";
         int testDistance;
         // iOS prepends an extra notice to the sheet title. Both "2,5 km" and "2.5 km" are matched
         // because the 2.5 km option comes from a translation. Cancel or an unmatched answer falls
         // to the default branch and returns.
         switch (await DisplayActionSheet(userInfo + TextUtils.Translate("TestRunDistance"), TextUtils.Translate("Cancel"), null, new string[] { "1 km", TextUtils.Translate("TestRun2Point5K"), "5 km", "10 km" }))
         {
            case "1 km":
               testDistance = 1000;
               break;
            case "2,5 km":
            case "2.5 km":
               testDistance = 2500;
               break;
            case "5 km":
               testDistance = 5000;
               break;
            case "10 km":
               testDistance = 10000;
               break;
            default:
               return;
         }
         ShowSpinner("Laddar sidan...");
         // The sport id is passed negated in the regId slot, with the distance in metres. For
         // example, sport 3 at 5 km gives regId=-3&testDistance=5000, while a real race passes its
         // registration id with testDistance=0.
         Device.StartTimer(TimeSpan.FromMilliseconds(25), () => { GotoTrackingPage(-sportId, testDistance); return false; });
      }

      private async void GotoTrackingPage(int regId, int testDistance)
      {
         await Shell.Current.GoToAsync($"RacePage?regId={regId}&testDistance={testDistance}");
      }

      private async void FeedbackClicked(object sender, EventArgs e)
      {
         Uri uri = new Uri("mailto:betatest@dalmedor.example");
         // Falls back to an alert naming the address when no mail handler can open the mailto URI.
         if (await Launcher.CanOpenAsync(uri))
            await Launcher.OpenAsync(uri);
         else
            await DisplayAlert("Kunde inte starta e-postprogrammet", "För att kontakta oss, skicka e-post till betatest@dalmedor.example", "OK");
      }

      // Feed events
      public async void DisplayItem(object sender, System.EventArgs e)
      {
         if (!InternetTestOK()) return;

         // The parameter has the form "type|id". Both parts must parse as integers, otherwise
         // nothing happens.
         string[] param = ((string)((TapGestureRecognizer)((StackLayout)sender).GestureRecognizers[0]).CommandParameter).Split('|');
         if (int.TryParse(param[0], out int type))
         {
            if (int.TryParse(param[1], out int id))
            {
               switch (type)
               {
                  case (int)Enumerations.ItemType.Article:
                     // Article ids below 10000 open the article page and higher ids open the blog
                     // post page. For example, 9999 opens an article and 10000 a blog post.
                     await Browser.OpenAsync(string.Format("https://www.dalmedor.example/{0}.aspx?id={1}&from=joggapp"
                        , (id < 10000) ? "Artiklar/Artikel" : "Bloggar/BloggInlagg", id), BrowserLaunchMode.External);
                     break;
                  case (int)Enumerations.ItemType.BlogPost:
                     await Browser.OpenAsync($"https://www.dalmedor.example/Bloggar/BloggInlagg.aspx?id={id}&from=joggapp", BrowserLaunchMode.External);
                     break;
                  case (int)Enumerations.ItemType.ForumPost:
                     await Browser.OpenAsync($"https://www.dalmedor.example/Forum/Trad.aspx?post={id}&from=joggapp", BrowserLaunchMode.External);
                     break;
                  case (int)Enumerations.ItemType.Workout:
                     // Workouts open inside the app, while the other item types open in the
                     // external browser.
                     await Shell.Current.GoToAsync($"{nameof(WorkoutDisplayPage)}?workoutId={id}");
                     break;
                  default:
                     break;
               }
            }
         }
      }

      public async void OpenAppBrowserAsync(string uri)
      {
         // Does nothing for a null or empty URI or while offline, in which case InternetTestOK
         // shows the offline notice.
         if (string.IsNullOrEmpty(uri) || !InternetTestOK()) return;
         await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
      }

      private void SwipeView_SwipeStarted(object sender, SwipeStartedEventArgs e)
      {
         // Closes every row left open by earlier swipes before the new swipe goes on.
         if (swipeViews.Count > 0)
         {
            foreach (SwipeView swipeView in swipeViews)
            {
               swipeView.Close();
            }
            swipeViews.Clear();
         }
      }

      private void SwipeView_SwipeEnded(object sender, SwipeEndedEventArgs e)
      {
         SwipeView swipeView = (SwipeView)sender;
         // The Contains check keeps each SwipeView in the list at most once.
         if (!swipeViews.Contains(swipeView))
         {
            swipeViews.Add(swipeView);
         }
      }

      private async void EditWorkout(object sender, System.EventArgs e)
      {
         if (!InternetTestOK()) return;
         // The spinner stays up until GoToAsync completes and is then hidden, and OnAppearing also
         // hides it on return.
         ShowSpinner("Laddar sidan...");

         int workoutId = (int)((SwipeItemView)sender).CommandParameter;
         await Shell.Current.GoToAsync($"{nameof(WorkoutEditPage)}?workoutId={workoutId}");
         SpinnerOverlay.IsVisible = false;
      }

      private void OnLikeWorkoutTapped(object sender, System.EventArgs e)
      {
         // A failing haptic call is swallowed so it can't stop the handler.
         try { HapticFeedback.Perform(HapticFeedbackType.Click); } catch { }
         // The result is not used. The call only shows the offline notice when there is no
         // connection.
         InternetTestOK();
      }

      private async void OnCommentWorkoutSwiped(object sender, System.EventArgs e)
      {
         try { HapticFeedback.Perform(HapticFeedbackType.Click); } catch { }
         if (!InternetTestOK()) return;

         FeedItem feedItem = (FeedItem)((SwipeItemView)sender).CommandParameter;
         // The tapped feed item is kept on the send button, so the send path can read it from the
         // button later.
         SendCommentButton.CommandParameter = feedItem;
         await CommentWorkout();
      }

      private async void OnCommentWorkoutTapped(object sender, System.EventArgs e)
      {
         try { HapticFeedback.Perform(HapticFeedbackType.Click); } catch { }
         if (!InternetTestOK()) return;
         
         FeedItem feedItem = (FeedItem)((TapGestureRecognizer)((Label)sender).GestureRecognizers[0]).CommandParameter;
         SendCommentButton.CommandParameter = feedItem;
         await CommentWorkout();
      }

      private async Task CommentWorkout()
      {
         CommentOverlay.IsVisible = true;
         CommentEditor.IsVisible = true;
         // The fade is not awaited, so it runs alongside the slide.
         CommentOverlay.FadeTo(1, 400);
         // Slides the editor to Y = max(0, DisplayHeightPx - DisplayWidthPx - 275). For example,
         // 2000 by 1080 gives 645, and any width over height minus 275 gives 0.
         await CommentEditor.TranslateTo(0, Math.Max(0, (App.DisplayHeightPx - App.DisplayWidthPx - 275)), 300, Easing.SinIn);
         CommentInput.Focus();
      }
      
      private async void CommentSendClicked(object sender, EventArgs e)
      {
         if (!InternetTestOK()) return;
         
         // Closes the editor first but leaves CommentInput.Text in place, so the text check and
         // the send still see it.
         CommentCloseClicked(sender, e);
         if (!string.IsNullOrEmpty(CommentInput.Text))
         {
            ShowSpinner("Sparar kommentaren...");
            // The send is deferred by a one-shot 25 ms timer, as in the navigation handlers, and
            // receives the original sender and event args.
            Device.StartTimer(TimeSpan.FromMilliseconds(25), () => { SendCommentButtonClicked(sender, e); return false; } );
         }
      }

      private async void CommentCloseClicked(object sender, EventArgs e)
      {
         CommentOverlay.FadeTo(0, 400);
         // Slides the editor off below the display, and hides both overlays only after the slide
         // completes.
         await CommentEditor.TranslateTo(0, App.DisplayHeight, 300, Easing.SinIn);
         CommentOverlay.IsVisible = false;
         CommentEditor.IsVisible = false;
      }

      private void InsertEmoji(object sender, System.EventArgs e)
      {
         // Appends the button's parameter text on the main thread, then puts focus back on the
         // input.
         Device.BeginInvokeOnMainThread(() =>
         {
            CommentInput.Text += ((Button)sender).CommandParameter.ToString();
            CommentInput.Focus();
         });
      }

      private bool InternetTestOK()
      {
         // Offline calls show a five-second notice with an empty icon and return false, so callers
         // stop early.
         if (NoInternetAvailable)
         {
            ShowConfirmation("", Color.DarkOrange, "Denna funktion kräver internetanslutning", 5);
            return false;
         }
         return true;
      }

      /// <summary>
      /// With no text, only the spinner is shown and the label is hidden.
      /// </summary>
      private void ShowSpinner(string text = null)
      {
         Device.BeginInvokeOnMainThread(() =>
         {
            SpinnerText.Text = text;
            SpinnerText.IsVisible = !string.IsNullOrEmpty(text);
            SpinnerOverlay.IsVisible = true;
         });
      }

      private void ShowConfirmation(string icon, Color iconColor, string text = null, double duration = 2)
      {
         Device.BeginInvokeOnMainThread(() =>
         {
            ConfirmationIcon.Text = icon;
            ConfirmationIcon.TextColor = iconColor;
            ConfirmationText.Text = text;
            ConfirmationText.IsVisible = !string.IsNullOrEmpty(text);
            ConfirmOverlay.IsVisible = true;
         });
         // Hides the overlay once after the duration, two seconds by default. CloseOverlay can
         // hide it sooner.
         Device.StartTimer(TimeSpan.FromSeconds(duration), () => { ConfirmOverlay.IsVisible = false; return false; });
      }

      private void CloseOverlay(object sender, EventArgs e)
      {
         ConfirmOverlay.IsVisible = false;
      }

      private void ScrollToTop(object sender, EventArgs e)
      {
         // Scrolls to the first item, with group index -1 meaning no group.
         Feed.ScrollTo(0, -1);
      }

      private async void StarInfo(object sender, EventArgs e)
      {
         await Browser.OpenAsync("https://www.dalmedor.example/Medlemmar/Stjarnmedlemskap.aspx", BrowserLaunchMode.External);
      }

      private void ShowUser(object sender, EventArgs e)
      {
         int userId = (int)((TapGestureRecognizer)((View)sender).GestureRecognizers[0]).CommandParameter;
         // User ids below 2 are ignored and no profile opens.
         if (userId < 2) return;
         Shell.Current.GoToAsync($"{nameof(UserPage)}?userId={userId}");
      }

      private void CommentDeleteClicked(object sender, EventArgs e)
      {

      }

      // Plan
      private async void TrainingPlanDetailsClicked(object sender, EventArgs e)
      {
         // Navigates only when the tap parameter's text parses as an integer id.
         if (int.TryParse(((TappedEventArgs)e).Parameter.ToString(), out int id))
            await Shell.Current.GoToAsync($"TrainingPlanDetails?entityId={id}");
      }

      private async void TrainingPlanMenuClicked(object sender, EventArgs e)
      {
         PersonalTrainingPlanEntity pe = (PersonalTrainingPlanEntity)((Button)sender).CommandParameter;
         // Each option is null when it does not apply. GPS logging needs an unfinished,
         // GPS-enabled entry. Manual entry needs an unfinished one. Viewing needs a finished entry
         // with a positive workout id.
         string[] buttons = new string[]
         {
            (!pe.IsDone && pe.IsGpsEnabled) ? "Logga med GPS" : null,
            (!pe.IsDone) ? "Registrera manuellt" : null,
            (pe.IsDone && pe.WorkoutIdDalmedor > 0) ? "Visa ditt träningspass" : null,
         };
         // Cancel or any unmatched answer falls to the default branch and does nothing.
         switch (await Shell.Current.DisplayActionSheet(pe.Title, "Avbryt", null, buttons))
         {
            case "Logga med GPS":
               await Shell.Current.GoToAsync($"GpsPage?peId={pe.Id}");
               break;
            case "Registrera manuellt":
               await Shell.Current.GoToAsync($"{nameof(WorkoutEditPage)}?workoutId=0&peId={pe.Id}");
               break;
            case "Visa ditt träningspass":
               await Shell.Current.GoToAsync($"{nameof(WorkoutDisplayPage)}?workoutId={pe.WorkoutIdDalmedor}");
               break;
            case "Koppla till befintligt pass":
               await Shell.Current.DisplayAlert("Kommer snart!", null, "OK");
               break;
            case "Ej genomfört":
               await Shell.Current.DisplayAlert("Ej genomfört pass", "Vill du ta bort markeringen som visar att detta planerade pass är genomfört?" + ((pe.WorkoutIdDalmedor > 0) ? " Ditt registrerade pass finns fortfarande kvar i din träningsdagbok." : ""), "Ja, ta bort markeringen", "Nej, behåll markeringen");
               break;
            default:
               break;
         }
      }

      private void ExpandTraining(object sender, System.EventArgs e)
      {
         // Toggles the training list, rotates its opener icon to match and saves the new state,
         // which the constructor restores.
         TrainingCollection.IsVisible = !TrainingCollection.IsVisible;
         PlansOpenerIcon.RotateXTo((!TrainingCollection.IsVisible) ? 180 : 0);
         Preferences.Set("IsStartPagePlansExpanded", TrainingCollection.IsVisible);
      }

   }
}
