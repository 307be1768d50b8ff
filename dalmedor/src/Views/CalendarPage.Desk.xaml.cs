/*
 * Shows a calendar of one user's workouts, resolves whose calendar it is and which theme to use
 * each time the page appears, and reloads the current month. Tapping a day either creates a
 * workout (empty day) or shows the day's workout in the desk view (`newDesk` / `_desk`), tracking
 * the tapped calendar in `_calendar`. Each list row is built in code as a swipe view whose four
 * actions (like, comment, delete, edit) read the workout id from the item's command parameter,
 * then reset the row's anchor and fade it back in. Opening an older workout in the desk attaches a
 * one-shot `Disappearing` handler that pauses shake detection until the desk closes.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using dalmedor.Services;
using dalmedor.ViewModels;
using dalmedor.Models;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Syncfusion.SfChart.XForms;

namespace dalmedor.Views
{
	/// <summary>
	/// Seite zur Anzeige eines Kalenders.
	/// </summary>
	[QueryProperty(nameof(DalmedorUserId), "dalmedorUserId")]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CalendarPage : ContentPage
	{
		#region Properities

		/// <summary>
		/// Gibt über die URL die übergebene DalmedorUserId an.
		/// </summary>
		public string DalmedorUserId { get; private set; }

		/// <summary>
		/// Set to true by the `Appearing` handler when no user id came through the query or it
		/// equals the signed-in user's id; set to false otherwise.
		/// </summary>
		public bool IsCurrentUser { get; set; }

		/// <summary>
		/// Holds the single pending desk-closing handler so it can be detached before a new one is
		/// attached, and from inside itself once it has run.
		/// </summary>
		private EventHandler _deskDisappearing;

		#endregion

        #region Constructor

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="CalendarPage" /> Klasse.
        /// </summary>
        public CalendarPage()
        {
            // Builds the visual tree from the page's XAML; the template and handler code below
            // relies on those named elements.
            InitializeComponent();

			// Defaults to "not the current user" until the `Appearing` handler has compared the
			// query parameter with the signed-in user.
			IsCurrentUser = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Wird bei Erscheinen aufgerufen.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // The handler is attached on each appearance and removed again in `OnDisappearing`, so
            // it stays attached only while the page is shown.
            Appearing += CalendarPage_Appearing;
            // Loads the month containing today; the `Appearing` handler loads the same month again
            // after it has set the user id and theme.
            await LoadMonth(DateTime.Now);

        }

        /// <summary>
        /// Decides whose calendar is shown and applies the colour scheme before reloading the
        /// month, so `LoadMonth` sees the final user id.
        /// </summary>
        private async void CalendarPage_Appearing(object sender, EventArgs e)
        {
            //URL-Parameter aktuell übergebener Benutzer?
            if (string.IsNullOrEmpty(DalmedorUserId) || (User.Instance.DalmedorUserId == DalmedorUserId))
            {
                // An empty query parameter falls back to the signed-in user, so the page shows
                // one's own calendar when opened without a parameter.
                DalmedorUserId = User.Instance.DalmedorUserId;
                IsCurrentUser = true;
            }
            else
            {
                DalmedorUserId = DalmedorUserId;
                IsCurrentUser = false;
            }

            // Mode 1 forces light, mode 2 forces dark, and mode 0 follows the clock; any other
            // value leaves the current theme unchanged.
            switch (User.Instance.ColorSchemaMode)
            {
                case 0:
                    // Both bounds are exclusive and given in fractional hours: `FromHours(17.30)`
                    // is 17.3 hours, i.e. 17:18, so at 17:20 the dark theme is chosen, and exactly
                    // 06:00 is still dark.
                    if (DateTime.Now.TimeOfDay.CompareTo(TimeSpan.FromHours(6.00)) > 0 && DateTime.Now.TimeOfDay.CompareTo(TimeSpan.FromHours(17.30)) < 0)
                        CurrentTheme.StandardTheme = ResourceDictionaryTheme.Light;
                    else
                        CurrentTheme.StandardTheme = ResourceDictionaryTheme.Dark;
                    break;
                case 1:
                    CurrentTheme.StandardTheme = ResourceDictionaryTheme.Light;
                    break;
                case 2:
                    CurrentTheme.StandardTheme = ResourceDictionaryTheme.Dark;
                    break;
            }

            // Runs after the user id and theme are settled, so the month is loaded for the
            // resolved calendar owner.
            await LoadMonth(DateTime.Now);
        }

        async protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Detaching here pairs with the attach in `OnAppearing`; without it, each later
            // appearance would add one more handler, and the month would be loaded several times.
            Appearing -= CalendarPage_Appearing;

            // Forces a full garbage collection on every disappearance of the page.
            GC.Collect();
        }

        /// <summary>
        /// Wähle einen einzelnen Tag aus.
        /// </summary>
        async void OnSelection(object sender, EventArgs e)
        {
            // Only a `CustomCalendar` sender is handled; other senders are ignored.
            if (sender is CustomCalendar calendar)
            {
                DateTime selectedDate;
                int isSelected;

                // The cast assumes the calendar grid always has a `DateTime` as its selected value
                // when this event fires.
                selectedDate = (DateTime)calendar.gridCalendar.SelectedValue;

                // A day counts as "having a workout" only if a selected `Workout` exists and its
                // id is non-empty; rows with an empty id, such as the placeholders built in
                // `DisplayWorkout`, count as empty days.
                if ((Workout)calendar.gridCalendar.SelectedItem == null || string.IsNullOrEmpty(((Workout)calendar.gridCalendar.SelectedItem).WorkoutId))
                    isSelected = 0;
                else
                    isSelected = 1;

                // Clears the multi-entry view on the previously tapped calendar before `_calendar`
                // is replaced, so at most one calendar shows the list.
                if (!(_calendar is null))
                    _calendar.IsMulti = false;

                _calendar = calendar;
                _calendar.IsMulti = false;


                // Keeps only the date part of the tap: a value of 15:40 on a day becomes that day
                // at 00:00.
                DateSing = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day);

                // Case 0 opens creation for an empty day. Case 1 passes the date itself as the
                // sender, which `DisplayWorkout` pattern-matches as a `DateTime`.
                switch (isSelected)
                {
                    case 0:
                        CreateWorkout(sender, e);
                        break;
                    case 1:
                        DisplayWorkout(selectedDate, e);
                        break;
                }
            }
        }

        /// <summary>
        /// Akutalisiert Swipe Items im Kalender.
        /// </summary>
        async void RefreshMonth(object sender, string refresh)
        {
            // The refresh string is not read; the month stored in `Month` is simply loaded again.
            await LoadMonth(Month);
        }

        /// <summary>
        /// View der Swipe Items im Kalender.
        /// </summary>
        void ShowMultipleEntries(ReadOnlyCollection<object> workouts, string title)
        {
            // Does nothing unless the multi-entry mode is switched on, leaving list and label
            // untouched.
            if (!_isMultiView)
                return;

            // Looked up before the filter so the title can still be set when `_calendar` is null;
            // the lookup then yields null and the label step is skipped.
            var labelMulti = _calendar?.FindByName<Label>("labelMulti");

            var list = new List<Workout>();

            // Drops entries with an empty `WorkoutId`, so placeholder days never appear in the
            // multi-entry list.
            foreach (var item in workouts)
                if (!string.IsNullOrEmpty((item as Workout).WorkoutId))
                    list.Add(item as Workout);

            if (_calendar != null)
            {
                _calendar.workoutsList.ItemsSource = list;

                // The list panel is shown only when at least one real workout survived the filter;
                // for example, three entries of which two are placeholders still show one row.
                if (list.Count > 0)
                    _calendar.IsMulti = true;
                else
                    _calendar.IsMulti = false;
            }

            // The title is written only when the named label exists in the calendar's visual tree.
            if (labelMulti != null)
                labelMulti.Text = title;
        }

        /// <summary>
        /// Swipe um Workout zu gefallen.
        /// </summary>
        async void LikeWorkout(object sender, EventArgs e)
        {
            if (sender is SwipeItem swipe)
            {
                // An empty id means the row has no stored workout, so the server call and reload
                // are skipped, but the row is still reset below.
                if (!string.IsNullOrEmpty(swipe.CommandParameter.ToString()))
                {
                    var app = Xamarin.Forms.Application.Current as App;

                    if (app.Model.CheckInternet())
                    {
                        // The query carries both the workout id and the signed-in user's id, not
                        // the id of the calendar being viewed.
                        var uri = $"{Services.Uris.DoLikeUnlikeWorkout}?workoutId={swipe.CommandParameter}&dalmedorUserId={User.Instance.DalmedorUserId}";

                        // The local like state is toggled first, and its boolean result selects
                        // which last argument is passed to the same endpoint: "Post" when `Like`
                        // returns true, an empty string otherwise.
                        if (User.Instance.Workouts.Like(swipe.CommandParameter.ToString()))
                            Http.PostContent(uri, swipe.CommandParameter, "Post");
                        else
                            Http.PostContent(uri, swipe.CommandParameter, "");


                        // The month and then the favourites are reloaded so both reflect the
                        // toggled like; offline, nothing is sent and nothing is reloaded.
                        await LoadMonth(Month);
                        Favorites.LoadFavorites();
                    }
                }

                ((VisualElement)swipe.Parent.Parent.Parent.Parent).AnchorY = 0;
                // Resets the anchor and fades the row four parents above the swipe item back to
                // full opacity, undoing the swipe's visual state whatever branch was taken.
                await ((VisualElement)swipe.Parent.Parent.Parent.Parent).FadeTo(1);
                return;
            }

            return;
        }

        /// <summary>
        /// Swipe um ein Workout zu ändern.
        /// </summary>
        async void EditWorkout(object sender, EventArgs e)
        {
            if (sender is SwipeItem swipe)
            {
                if (!string.IsNullOrEmpty(swipe.CommandParameter.ToString()))
                {
                    // Walks three parents up to a `Grid` whose parent is taken to be the owning
                    // `CustomCalendar`; this depends on the exact nesting of the template.
                    var calendar = (CustomCalendar)((Grid)swipe.Parent.Parent.Parent).Parent;

                    // When the calendar's swipe view is closed, the workout of the calendar's
                    // selected item is shown in the desk first, so the desk matches what is being
                    // edited.
                    if (!calendar.SwipeView.IsOpen)
                        DisplayWorkout(((Workout)calendar.gridCalendar.SelectedItem).DateTime, e);

                    // The workout id comes from the binding context of the row four levels up, not
                    // from the command parameter, and the form receives the id of the calendar
                    // owner.
                    SportDataForm page = new SportDataForm(this, DalmedorUserId, ((Workout)swipe.Parent.Parent.Parent.Parent.BindingContext).WorkoutId);
                    // The form opens as a popup above this page; this page is handed to it as its
                    // first argument.
                    await PopupNavigation.PushAsync(page);
                }

                ((VisualElement)swipe.Parent.Parent.Parent.Parent).AnchorY = 0;
                await ((VisualElement)swipe.Parent.Parent.Parent.Parent).FadeTo(1);
                return;
            }

            return;
        }

        /// <summary>
        /// Swipe um Kommentare anzusehen.
        /// </summary>
        async void CommentWorkout(object sender, EventArgs e)
        {
            if (sender is SwipeItem swipe)
            {
                if (!string.IsNullOrEmpty(swipe.CommandParameter.ToString()))
                {
                    // Opens the comment popup for this workout id, passing this page along.
                    CommentPost page = new CommentPost(swipe.CommandParameter.ToString(), this);
                    await PopupNavigation.PushAsync(page);
                }

                ((VisualElement)swipe.Parent.Parent.Parent.Parent).AnchorY = 0;
                await ((VisualElement)swipe.Parent.Parent.Parent.Parent).FadeTo(1);
                return;
            }

            return;
        }

        /// <summary>
        /// Swipe um Workout zu löschen.
        /// </summary>
        async void DeleteWorkout(object sender, EventArgs e)
        {
            if (sender is SwipeItem swipe)
            {
                if (!string.IsNullOrEmpty(swipe.CommandParameter.ToString()))
                {
                    var app = Xamarin.Forms.Application.Current as App;

                    // The local record is looked up by id and deleted before anything else, so the
                    // calendar updates even without a connection.
                    await app.Model.MyDB.DeleteAsync(app.Model.MyDB.FindWorkout(swipe.CommandParameter.ToString()));

                    // The month is reloaded after the local delete.
                    await LoadMonth(Month);

                    // Favourites are reloaded after the month so a deleted favourite disappears
                    // from both views.
                    Favorites.LoadFavorites();

                    var uri = Uris.DeleteWorkoutUri;

                    // The server delete is sent only when online; offline, the removal stays local
                    // only.
                    if (app.Model.CheckInternet())
                        Http.PostContent(uri, swipe.CommandParameter);
                }

                ((VisualElement)swipe.Parent.Parent.Parent.Parent).AnchorY = 0;
                await ((VisualElement)swipe.Parent.Parent.Parent.Parent).FadeTo(1);
                return;
            }
        }

        /// <summary>
        /// Zeige ein Workout an.
        /// </summary>
        async void DisplayWorkout(object sender, EventArgs e)
        {
            // Only a `DateTime` sender is handled: `OnSelection`, `EditWorkout` and the row tap
            // all pass a date here, while any other sender is ignored.
            if (sender is DateTime date)
            {
                var app = Xamarin.Forms.Application.Current as App;
                // The lookup uses the id of the user whose calendar is shown.
                var workout = app.Model.MyDB.FindWorkout(date, DalmedorUserId);
                // Kept apart from `date` because the desk-closing handler below shifts it by the
                // current time of day.
                var selectedDate = date;

                if(!(_calendar is null))
                {
                    // Hides the scroll-to-top frame only when the multi-entry list exists, has a
                    // source and that source is an empty `List<Workout>`.
                    if (!(_calendar.workoutsList is null) && !(_calendar.workoutsList.ItemsSource is null) && (((List<Workout>)_calendar.workoutsList.ItemsSource).Count == 0))
                    {
                        var scrollTop = _calendar.FindByName<Frame>("scrollTop");
                        if (!(scrollTop is null))
                            scrollTop.Opacity = 0;
                    }

                    _calendar.IsMulti = false;
                }

                // A missing workout is replaced by a placeholder with an empty id and the default
                // sport label, so the desk always has something to show.
                if (workout == null)
                {
                    workout = new Workout();
                    workout.WorkoutId = "";
                    workout.TypeName = Str.GetString("mySport");
                } else
                {
                    // Fills the display name from the sport type looked up by `CsStypeId`.
                    workout.TypeName = app.Model.MyDB.GetCsStype(workout.CsStypeId).TypeName;

                    // `&&` binds tighter than `||`, so this matches a non-"newID" workout without
                    // a timestamp, or any workout whose timestamp has a smaller day of year than
                    // today. Only the day of year is compared: a timestamp on 31 December (day
                    // 365) does not match on 5 January (day 5).
                    if (workout.WorkoutId != "newID" && workout.Timestamp == null || workout.Timestamp != null && workout.Timestamp.Value.DayOfYear < DateTime.Now.DayOfYear)
                    {
						// Shake detection is stopped while the desk shows the workout; the closing
						// handler restarts it.
						if (Accelerometer.IsMonitoring)
						{
							Accelerometer.Stop();
							Accelerometer.ShakeDetected -= Accelerometer_ShakeDetected;
						}

						// Removes an earlier pending handler, so repeated taps never stack several
						// closing actions on the desk.
						if (_deskDisappearing != null)
							newDesk.Disappearing -= _deskDisappearing;

						// Runs once when the desk closes: it deletes through the desk service,
						// re-dates the workout, refreshes the calendar and restarts the sensor.
						_deskDisappearing = async (sender2, e2) => {

							// Detaches itself first, so the handler runs at most once even if the
							// desk disappears again later.
							newDesk.Disappearing -= _deskDisappearing;
							_deskDisappearing = null;

							await app.Model.DeskService.DeleteAsync(workout.WorkoutId);

							// `selectedDate` is the tapped day at midnight, so adding the current
							// time of day yields that day at the present clock time; for example,
							// a tap at 14:30 gives that day at 14:30.
							selectedDate = selectedDate.Add(DateTime.Now.TimeOfDay);
							workout.DateTime = selectedDate;
							workout.DateTimeEnd = selectedDate;
							// Start and end are set to the same moment before the workout is
							// handed back to the desk.
							newDesk.Set(workout);

							// Refreshes the calendar before laying out the workout; this relies on
							// `_calendar` having been set by an earlier tap.
							await _calendar.RefreshCalendar();
							await _calendar.DoLayoutAsync(workout);

							// Restarts only when not already running, so no duplicate shake
							// subscription is added.
							if (!Accelerometer.IsMonitoring)
							{
								Accelerometer.ShakeDetected += Accelerometer_ShakeDetected;
								Accelerometer.Start(SensorSpeed.Game);
							}

						};
						// The closing action is wired to the desk before it shows the workout.
						newDesk.Disappearing += _deskDisappearing;

						// Collapses the workout to a single point in time by copying its start
						// into its end.
						workout.DateTimeEnd = workout.DateTime;
					}
			    } 
						
			    // Runs for found workouts and placeholders alike, so the desk always shows the
			    // tapped day.
			    newDesk.Set(workout);

				// The title uses the date part only; its weekday and month names follow the
				// current culture.
				_desk.Title = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day).ToString("dddd - dd. MMMM yyyy");

                // Lays out the desk after `Set` so it reflects the workout just assigned.
                await _desk.DoLayoutAsync(workout);

				// Clears the multi-entry view again after the awaited layout.
				if(_calendar != null)
					_calendar.IsMulti = false;
			}
        }

        #endregion

        #region Templates

        /// <summary>
        /// Vorlage für einen Workout-Eintrag mit Swipe-Aktionen.
        /// </summary>
        DataTemplate CreateWorkoutTemplate()
        {
            // The factory runs once per list row, so each row gets its own controls and handler
            // subscriptions.
            return new DataTemplate(() =>
            {
                // The background shared by the four swipe actions.
                var lightGray = Color.FromRgb(243, 243, 243);

                var swipeLike = new SwipeItemView { StyleId = "SwipeLike", BackgroundColor = lightGray };
                swipeLike.Invoked += LikeWorkout;
                // Each action binds its command parameter to the row's `WorkoutId`; the handlers
                // above read the id from it.
                swipeLike.SetBinding(SwipeItemView.CommandParameterProperty, "WorkoutId");
                // The last argument nudges only this icon upward by two units inside its circle.
                swipeLike.Content = CreateSwipeFrame(Color.Green, new Thickness(9, 7, 9, 0), "\uF164", 26, -2);

                var swipeComment = new SwipeItemView { StyleId = "SwipeComment", BackgroundColor = lightGray };
                swipeComment.Invoked += CommentWorkout;
                swipeComment.SetBinding(SwipeItemView.CommandParameterProperty, "WorkoutId");
                swipeComment.Padding = new Thickness(0, 0, 10, 0);
                swipeComment.Content = CreateSwipeFrame(Color.YellowGreen, new Thickness(0, 7, 0, 0), "\uF4AD", 28);

                var swipeDelete = new SwipeItemView { StyleId = "SwipeDelete", BackgroundColor = lightGray };
                swipeDelete.Invoked += DeleteWorkout;
                swipeDelete.SetBinding(SwipeItemView.CommandParameterProperty, "WorkoutId");
                swipeDelete.Content = CreateSwipeFrame(Color.Red, new Thickness(9, 7, 9, 0), "\uF2ED", 26);

                var swipeEdit = new SwipeItemView { StyleId = "SwipeEdit", BackgroundColor = lightGray };
                swipeEdit.Invoked += EditWorkout;
                swipeEdit.SetBinding(SwipeItemView.CommandParameterProperty, "WorkoutId");
                swipeEdit.Padding = new Thickness(10, 0, 0, 0);
                swipeEdit.Content = CreateSwipeFrame(Color.Orange, new Thickness(0, 7, 0, 0), "\uF304", 24);

                // Four rows (two fixed 22-unit lines, an auto-sized note, and a 5-unit gap) across
                // a 4-unit marker column, a 40-unit date column and a star-sized content column.
                var grid = new Grid
                {
                    Padding = new Thickness(2, 5, 2, 0),
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = 22 },
                        new RowDefinition { Height = 22 },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = 5 }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = 4 },
                        new ColumnDefinition { Width = 40 },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                // The row's opacity follows the item's `Opacity` property.
                grid.SetBinding(VisualElement.OpacityProperty, "Opacity");

                var tap = new TapGestureRecognizer();
                // Tapping a row shows the workout for the date of the bound item, using the same
                // path as a calendar tap.
                tap.Tapped += (s, args) => DisplayWorkout(((Workout)((BindableObject)s).BindingContext).DateTime, args);
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "WorkoutId");
                grid.GestureRecognizers.Add(tap);

                // Markierung für Mehrfacheinträge
                var multiMarker = new BoxView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromRgb(255, 245, 1),
                    Margin = new Thickness(-2, -8, 0, 0)
                };
                // The marker spans all four rows and is shown only for items whose `IsMulti` flag
                // is set.
                multiMarker.SetBinding(VisualElement.IsVisibleProperty, "IsMulti");
                Grid.SetRowSpan(multiMarker, 4);
                grid.Children.Add(multiMarker);

                // Datum
                var dateStack = new StackLayout { Spacing = 2, Margin = new Thickness(-4, -1, 2, 2) };

                var dayName = new Label { FontFamily = "AleoLight", FontSize = 14, HorizontalTextAlignment = TextAlignment.Center };
                // The day name uses the abbreviated weekday, the day number the plain day of the
                // month, and the time 24-hour hours and minutes.
                dayName.SetBinding(Label.TextProperty, "DateTime", stringFormat: "{0:ddd}");
                dateStack.Children.Add(dayName);

                var dayNumber = new Label { FontFamily = "AleoLight", FontSize = 22, HorizontalTextAlignment = TextAlignment.Center };
                dayNumber.SetBinding(Label.TextProperty, "DateTime", stringFormat: "{0:%d}");
                dateStack.Children.Add(dayNumber);

                var timeOfDay = new Label { FontFamily = "AleoLight", FontSize = 11, HorizontalTextAlignment = TextAlignment.Center };
                timeOfDay.SetBinding(Label.TextProperty, "DateTime", stringFormat: "{0:HH:mm}");
                // The time line is shown only when the item's `IsTimeOfDayVisible` flag is set.
                timeOfDay.SetBinding(VisualElement.IsVisibleProperty, "IsTimeOfDayVisible");
                dateStack.Children.Add(timeOfDay);

                Grid.SetColumn(dateStack, 1);
                Grid.SetRowSpan(dateStack, 3);
                grid.Children.Add(dateStack);

                // Titel mit Status
                var titleStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 5, Margin = new Thickness(0, 0, 0, 3) };
                // Each status icon is shown or hidden by its own boolean property on the item, so
                // several icons can appear before the title at once.
                titleStack.Children.Add(CreateStatusIcon("\uF783", "IsPlanned"));
                titleStack.Children.Add(CreateStatusIcon("\uF5A2", "IsRaceVisible"));
                titleStack.Children.Add(CreateStatusIcon("\uF736", "IsPlannedRace"));
                titleStack.Children.Add(CreateStatusIcon("\uF274", "WasPlannedOk"));
                titleStack.Children.Add(CreateStatusIcon("\uF273", "WasPlannedMiss"));

                var title = new Label
                {
                    FontFamily = "Bold",
                    FontSize = 14,
                    LineHeight = 0.85,
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // The name and note are passed through the converter stored under "htmlToUnicode"
                // in page or app resources.
                title.SetBinding(Label.TextProperty, "DisplayName", converter: FindConverter("htmlToUnicode"));
                titleStack.Children.Add(title);

                Grid.SetColumn(titleStack, 2);
                grid.Children.Add(titleStack);

                // Werte
                var valueStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10 };

                var sport = new Label
                {
                    FontFamily = "Icons",
                    FontSize = 16,
                    TextColor = Color.White,
                    WidthRequest = 24,
                    HeightRequest = 22,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TranslationY = -3
                };
                // The sport's icon and background colour are both derived from `SportId` through
                // separate converters.
                sport.SetBinding(Label.TextProperty, "SportId", converter: FindConverter("sportIconFromId"));
                sport.SetBinding(VisualElement.BackgroundColorProperty, "SportId", converter: FindConverter("colorFromDalmedorId"));
                valueStack.Children.Add(sport);

                var distance = new Label { FontFamily = "Regular", FontSize = 12 };
                distance.SetBinding(Label.TextProperty, "DisplayDistance");
                // The distance and speed labels take their visibility from `Distance`, and the
                // duration label from `Duration`.
                distance.SetBinding(VisualElement.IsVisibleProperty, "Distance");
                valueStack.Children.Add(distance);

                var duration = new Label { FontFamily = "Regular", FontSize = 12 };
                duration.SetBinding(Label.TextProperty, "Duration", converter: FindConverter("secondsToTimeString"));
                duration.SetBinding(VisualElement.IsVisibleProperty, "Duration");
                valueStack.Children.Add(duration);

                var speed = new Label { FontFamily = "Regular", FontSize = 12 };
                speed.SetBinding(Label.TextProperty, "DisplaySpeed");
                speed.SetBinding(VisualElement.IsVisibleProperty, "Distance");
                valueStack.Children.Add(speed);

                var heartrate = new Label { FontFamily = "Regular", FontSize = 12 };
                heartrate.SetBinding(Label.TextProperty, "HeartrateMean", stringFormat: "{0:N0} bpm");
                heartrate.SetBinding(VisualElement.IsVisibleProperty, "HeartrateMean");
                valueStack.Children.Add(heartrate);

                var borg = new Label
                {
                    FontFamily = "Black",
                    FontSize = 11,
                    TextColor = Color.Black,
                    LineHeight = 0.9,
                    Margin = new Thickness(2, -2, 6, 6),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    WidthRequest = 16,
                    HeightRequest = 16,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Clip = new Xamarin.Forms.Shapes.EllipseGeometry { Center = new Point(8, 8), RadiusX = 8, RadiusY = 8 }
                };
                borg.SetBinding(Label.TextProperty, "Borg");
                borg.SetBinding(VisualElement.BackgroundColorProperty, "Borg", converter: FindConverter("colorFromBorgValue"));
                // The effort badge is 16 by 16, clipped to a circle of radius 8 centred at (8, 8),
                // and hidden through the "intToBool" converter.
                borg.SetBinding(VisualElement.IsVisibleProperty, "Borg", converter: FindConverter("intToBool"));
                valueStack.Children.Add(borg);

                Grid.SetRow(valueStack, 1);
                Grid.SetColumn(valueStack, 2);
                grid.Children.Add(valueStack);

                // Notiz
                var note = new Label
                {
                    FontFamily = "Light",
                    FontSize = 12,
                    MaxLines = 2,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Margin = new Thickness(0, 0, 10, 3)
                };
                note.SetBinding(Label.TextProperty, "NotePublic", converter: FindConverter("htmlToUnicode"));
                Grid.SetRow(note, 2);
                Grid.SetColumn(note, 2);
                grid.Children.Add(note);

                // Trennlinie
                var separator = new BoxView
                {
                    HeightRequest = 1,
                    Margin = new Thickness(-120, 0),
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // A dynamic resource, so the separator colour changes with the theme switched in
                // the `Appearing` handler.
                separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "Border");
                Grid.SetRow(separator, 3);
                Grid.SetColumnSpan(separator, 3);
                grid.Children.Add(separator);

                // Like and comment appear when swiping from the left edge, delete and edit when
                // swiping from the right.
                return new SwipeView
                {
                    LeftItems = new SwipeItems { swipeLike, swipeComment },
                    RightItems = new SwipeItems { swipeDelete, swipeEdit },
                    Content = new ContentView
                    {
                        BackgroundColor = Color.White,
                        Content = grid
                    }
                };
            });
        }

        /// <summary>
        /// Erstellt den runden Rahmen einer Swipe-Aktion.
        /// </summary>
        Frame CreateSwipeFrame(Color color, Thickness margin, string icon, double fontSize, double translationY = 0)
        {
            // A corner radius of half the 50-unit size turns the frame into a circle.
            return new Frame
            {
                WidthRequest = 50,
                HeightRequest = 50,
                MinimumHeightRequest = 50,
                BackgroundColor = color,
                Padding = 0,
                Margin = margin,
                VerticalOptions = LayoutOptions.Start,
                CornerRadius = 25,
                IsClippedToBounds = true,
                HasShadow = false,
                Content = new Label
                {
                    Text = icon,
                    TextColor = Color.White,
                    FontFamily = "Icons",
                    FontSize = fontSize,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TranslationY = translationY
                }
            };
        }

        /// <summary>
        /// Erstellt ein Status-Symbol, das über eine Bindung ein- oder ausgeblendet wird.
        /// </summary>
        Label CreateStatusIcon(string icon, string visibilityPath)
        {
            var label = new Label { Text = icon, FontFamily = "Icons" };
            // Visibility follows the given property path on the row's binding context.
            label.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
            return label;
        }

        /// <summary>
        /// Sucht einen Konverter in den Ressourcen der Seite oder der App.
        /// </summary>
        IValueConverter FindConverter(string key)
        {
            // Page resources are checked first, so a converter defined there overrides an
            // app-level one with the same key; a resource that is not an `IValueConverter` yields
            // null.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IValueConverter;

            // Falls back to the app's resources; a key that is in neither dictionary makes the
            // indexer throw a `KeyNotFoundException`.
            return Xamarin.Forms.Application.Current.Resources[key] as IValueConverter;
        }

        #endregion
    }
}
