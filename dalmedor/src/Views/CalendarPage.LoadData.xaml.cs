/*
 * Loads the calendar for the user chosen by the "dalmedorUserId" navigation query and refreshes
 * the calendar view each time the page appears. OnAppearing resets a shared cancellation source,
 * finds the user, may reset the scroll window, and then starts LoadData. LoadData merges workouts
 * from the API with stored ones and comment data, saves the result, and then, on a background
 * task, refreshes the calendar and may offer to resume a workout that was left hanging.
 * OnDisappearing cancels that source, so every pending step of LoadData stops at its next check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using dalmedor.Models;
using dalmedor.Helpers;
using dalmedor.ViewModels;
using dalmedor.Converters;
using System.Threading;
using System.Runtime.CompilerServices;
using dalmedor.Services;
using PanCardView;
using PanCardView.EventArgs;
using dalmedor.Cells;
using System.Collections.ObjectModel;

namespace dalmedor.Views
{
    [QueryProperty(nameof(DalmedorUserId), "dalmedorUserId")]
    public partial class CalendarPage : ContentPage
    {
        private UserViewModel userModel;

        private int _selectedWeekIndex = 0;

        private bool init_done = false;

        private bool calendar_becomeactive = false;

        private int displaying_weeks = 0;

        /// <summary>
        /// Static, so all instances of the page share one cancellation source; Reset in OnAppearing
        /// must run before LoadData so the token LoadData reads is not already cancelled.
        /// </summary>
        private static LoadDataCancel _loadDataCancel = new LoadDataCancel();

        /// <summary>
        /// Filled from the "dalmedorUserId" query parameter by the QueryProperty attribute, before
        /// OnAppearing looks the user up.
        /// </summary>
        public int DalmedorUserId { get; set; }

        public int SelectedWeekIndex
        {
            get => _selectedWeekIndex;
            set
            {
                if (_selectedWeekIndex == value)
                    return;

                _selectedWeekIndex = value;
            }
        }

        public CalendarPage() 
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            _loadDataCancel.Reset();

            // Picks the first stored user whose ID equals DalmedorUserId; if none matches,
            // BindingContext and userModel keep their earlier values.
            List<Models.User> users = await StorageService.Instance.FetchUsers();

            foreach (Models.User user in users)
            {
                if (user.ID == DalmedorUserId)
                {
                    BindingContext = userModel = new UserViewModel(user, null, true);
                    break;
                }
            }

            // A value below 1 is replaced by 5 so the window always spans at least one month.
            if (StorageService.Instance.Calendar_Scroll_Reset)
            {
                if (StorageService.Instance.Display_Calendar_Months < 1)
                {
                    StorageService.Instance.Display_Calendar_Months = 5;
                }
                // On a Monday the date taken is a week earlier, so the start week differs from the
                // one taken on other days.
                _displayed_start_week_date = DateTime.Now.DayOfWeek != DayOfWeek.Monday ? DateTime.Now.ToMondayOf() : DateTime.Now.AddDays(-7).ToMondayOf();
                // The window reaches Months*4-4 weeks before the start week; with 5 months that is
                // 16 weeks, or 112 days back.
                _displayed_from_week_date = _displayed_start_week_date.Value.AddDays(-7 * (StorageService.Instance.Display_Calendar_Months * 4 - 4));


                // The scroll position is the start week's index in the window, counted in weeks;
                // in the 5-month example, 112 days / 7 gives 16.
                StorageService.Instance.Calendar_Scroll = (_displayed_start_week_date.Value - _displayed_from_week_date.Value).Days / 7;
            }

            LoadData();
        }

        protected override void OnDisappearing()
        {
            calendar_becomeactive = false;

            base.OnDisappearing();

            _loadDataCancel.Cancel();

            next_load_data = false;
            init_done = false;
        }

        /// <summary>
        /// async void, so OnAppearing does not wait for it; a cancellation anywhere inside ends the
        /// method quietly through the catch at the bottom.
        /// </summary>
        private async void LoadData()
        {
            try
            {
            StorageService ss = StorageService.Instance;

            List<Workout> new_workouts = await ApiService.Instance.LoadWorkoutFromAPI(userModel.User.ID, _loadDataCancel.Token);
            // The token is checked after each await so that loading stops if the page has
            // disappeared meanwhile.
            if (_loadDataCancel.Token.IsCancellationRequested)
            {
                throw new OperationCanceledException("Operation has been canceled.", null, _loadDataCancel.Token);
            }

            // A null result from the API ends the load without touching storage or the view.
            if (new_workouts == null)
                return;

            List<Workout> workout_changes = await ss.FetchCalendarChangeWorkouts();
            if (_loadDataCancel.Token.IsCancellationRequested)
            {
                throw new OperationCanceledException("Operation has been canceled.", null, _loadDataCancel.Token);
            }

            List<Workout> previous_workouts = await ss.FetchCalendarWorkouts(userModel.UserId);
            if (_loadDataCancel.Token.IsCancellationRequested)
            {
                throw new OperationCanceledException("Operation has been canceled.", null, _loadDataCancel.Token);
            }

            if (userModel == null || userModel.User == null || _loadDataCancel.Token.IsCancellationRequested)
            {
                throw new OperationCanceledException("Operation has been canceled.", null, _loadDataCancel.Token);
            }
            // The stored calendar change list is overwritten with an empty list once the user is
            // confirmed.
            ss.SaveCalendarChangeWorkouts(new List<Workout>());

            Dictionary<int, string> d = await ss.FetchCommentContexts(Feed.AS_USER, userModel.UserId);

            Feed f = await ss.FetchFeed(Feed.AS_USER, userModel.UserId, userModel.UserId, 0, ASC: false);
            if (f.MyWorkoutsCommented != null)
            {
                foreach (Workout w in f.MyWorkoutsWithMe)
                {
                    w.IsCommented = true;
                    w.IsCommentedWithMe = true;
                    // TryGetValue leaves tc null when the workout has no stored context, so "W" is
                    // used as the default.
                    d.TryGetValue(w.WorkoutId, out string tc);
                    if (tc == null)
                    {
                        w.CommentContext = "W";
                    }
                    else
                    {
                        w.CommentContext = tc;
                    }
                }

                foreach (Workout w in f.MyWorkoutsCommented)
                {
                    w.IsCommented = true;
                    d.TryGetValue(w.WorkoutId, out string tc);
                    if (tc == null)
                    {
                        w.CommentContext = "W";
                    }
                    else
                    {
                        w.CommentContext = tc;
                    }
                }

                foreach (Workout w in f.OtherWorkoutsWithMe)
                {
                    w.IsCommentedWithMe = true;
                    d.TryGetValue(w.WorkoutId, out string tc);
                    if (tc == null)
                    {
                        w.CommentContext = "W";
                    }
                    else
                    {
                        w.CommentContext = tc;
                    }
                }

                // Joins the three comment groups in order: my workouts with me, my commented
                // workouts, then other workouts with me.
                List<Workout> comment_workouts = f.MyWorkoutsWithMe.Concat(f.MyWorkoutsCommented.Concat(f.OtherWorkoutsWithMe)).ToList();
                // Merges the comment workouts into the user's workouts, pairing items through a
                // comparer on WorkoutId and passing the selectors for the comment flags, count and
                // context.
                userModel.User.Workouts = StorageService.Instance.MergeLists(userModel.User.Workouts.ToList(), comment_workouts, Comparer<Models.Workout>.Create((lw, rw) => lw.WorkoutId.CompareTo(rw.WorkoutId)),
                    (Workout w) => w.IsCommented,
                    (Workout w) => w.CommentCount,
                    (Workout w) => w.IsCommentedWithMe,
                    (Workout w) => w.CommentContext );
                if (_loadDataCancel.Token.IsCancellationRequested)
                {
                    throw new OperationCanceledException("Operation has been canceled.", null, _loadDataCancel.Token);
                }
            }

            // Merges the stored calendar workouts with the new API workouts, again paired by
            // WorkoutId, and the merged list is saved as the user's calendar.
            List<Workout> workouts_res =
                    StorageService.Instance.MergeLists(previous_workouts.ToList(), new_workouts,
                    Comparer<Models.Workout>.Create((Workout lw, Workout rw) => lw.WorkoutId.CompareTo(rw.WorkoutId)),
                    (Workout w) => true,
                    (Workout w) => w,
                    (Workout w) => false,
                    (Workout w) => 0,
                    (Workout w) => false,
                    (Workout w) => w.IsCommented,
                    (Workout w) => w.CommentCount,
                    (Workout w) => w.IsCommentedWithMe,
                    (Workout w) => w.CommentContext
                    ).ToList();

            ss.SaveCalendarWorkouts(userModel.UserId, workouts_res);
            if (_loadDataCancel.Token.IsCancellationRequested)
            {
                throw new OperationCanceledException("Operation has been canceled.", null, _loadDataCancel.Token);
            }

            // Runs on a thread-pool thread, so the Thread.Sleep polling below does not block the
            // UI; view updates are sent to the main thread.
            await Task.Run(async () =>
            {
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // Only on iOS are the cached calendar workouts fetched and, once the wait
                    // below ends, assigned to the calendar.
                    List<Workout> ws = await StorageService.Instance.FetchCalendarWorkouts(userModel.UserId, num: userModel.CalendarCacheCount);
                    // Polls every 50 ms until calendar_becomeactive is true or the token is
                    // cancelled.
                    while (_loadDataCancel.Token.IsCancellationRequested == false)
                    {
                        if (calendar_becomeactive == false)
                        {
                            Thread.Sleep(50);
                        }
                        else
                        {
                            break;
                        }
                    }

                    if (_loadDataCancel.Token.IsCancellationRequested)
                    {
                        throw new OperationCanceledException("Operation has been canceled.", null, _loadDataCancel.Token);
                    }

                    // Sorted newest first, so First() below gives the most recent workout.
                    calendar.Workouts = new ObservableCollection<Workout>(ws.OrderByDescending(w => w.DateTime));

                    MyCalendarView.RefreshWorkouts();
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        RefreshCalendar();
                    });
                }
                else
                {
                    MyCalendarView.RefreshWorkouts();
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        RefreshCalendar();
                    });
                }

                // The hanging-workout check runs only when the calendar has workouts and the
                // storage flag asks for it.
                if (calendar.Workouts.Count > 0 && StorageService.Instance.DetectResumeFromHangingWorkout)
                {
                    Workout w = calendar.Workouts.First();
                    // Polls every 200 ms until the newest workout has a local start date or the
                    // load is cancelled.
                    while (_loadDataCancel.Token.IsCancellationRequested == false)
                    {
                        if (w.StartDateLocal == null)
                        {
                            Thread.Sleep(200);
                        }
                        else
                        {
                            break;
                        }
                    }

                    if (_loadDataCancel.Token.IsCancellationRequested)
                    {
                        throw new OperationCanceledException("Operation has been canceled.", null, _loadDataCancel.Token);
                    }

                    if (w.StartDateLocal != null)
                    {
                        DateTimeOffset start_date = w.StartDateLocal.Value.DateTime;
                        // Only a workout that started more than 4 hours ago counts as hanging.
                        if (start_date.AddHours(4) < DateTimeOffset.UtcNow)
                        {
                            while (_loadDataCancel.Token.IsCancellationRequested == false)
                            {
                                if (calendar_becomeactive == false)
                                {
                                    Thread.Sleep(50);
                                }
                                else
                                {
                                    break;
                                }
                            }

                            if (_loadDataCancel.Token.IsCancellationRequested)
                            {
                                throw new OperationCanceledException("Operation has been canceled.", null, _loadDataCancel.Token);
                            }

                            for (int j = 0; j < calendar.Workouts.Count(); j++)
                            {
                                // Matches calendar workouts dated within two days either side of
                                // the hanging workout's start.
                                if (calendar.Workouts[j].DateTime < start_date.UtcDateTime.AddDays(2) && calendar.Workouts[j].DateTime > start_date.UtcDateTime.AddDays(-2))
                                {
                                    // The flag is cleared on the first match, so the retrieval and
                                    // the modal page happen at most once even if several workouts
                                    // fall in the window.
                                    if (ss.DetectResumeFromHangingWorkout)
                                    {
                                        ss.DetectResumeFromHangingWorkout = false;
                                        StorageService.Instance.RetrieveOfflineWorkouts(userModel.User.ID, replaceResumed: true);
                                        // The modal page is pushed on the main thread and is given
                                        // a callback that retrieves the offline workouts for the
                                        // user again.
                                        MainThread.BeginInvokeOnMainThread(() => Navigation.PushModalAsync(new StaticContentPage(async () => await StorageService.Instance.RetrieveOfflineWorkouts(userModel.User.ID))));
                                    }
                                }
                            }
                        }
                    }
                }
            });
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Must run on the main thread because it resets the view's ItemsSource.
        /// </summary>
        private void RefreshCalendar()
        {
            List<DateTime> firstdays = MyCalendarView.GetFirstWeekDays();
            
            // Calendar_Scroll is used as an index into the week list, so it has to be below the
            // number of weeks returned.
            _displayed_start_week_date = firstdays[StorageService.Instance.Calendar_Scroll];
            _displayed_from_week_date = firstdays[0];

            // Setting null first makes the view rebind even when the same list instance is
            // assigned again.
            MyCalendarView.ItemsSource = null;
            MyCalendarView.ItemsSource = firstdays;
        }

        /// <summary>
        /// Wraps a CancellationTokenSource that can be swapped out, so a page can cancel one load
        /// and start the next with a fresh token.
        /// </summary>
        public class LoadDataCancel
        {
            private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

            public CancellationToken Token
            {
                // Returns the token of the current source, so a caller that reads it after Reset
                // gets the new, uncancelled token.
                get { return cancellationTokenSource.Token; }
            }

            public void Reset()
            {
                // The old source is replaced and not disposed; a load that kept the old token
                // stays cancelled.
                cancellationTokenSource = new CancellationTokenSource();
            }

            public void Cancel()
            {
                cancellationTokenSource.Cancel();
            }
        }
    }
}
