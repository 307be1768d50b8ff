/*
 * Loads the user's goals, from the cache and, when online, from the API, then filters them into
 * the tab chosen by Pos: past goals for 0, future for 2, current for any other value.
 * SliderCommand switches tab and RefreshGoalsCommand reloads; both go through GetGoals.
 * Overlapping loads are guarded by isLoadingGoals, loadingPos and a CancellationTokenSource. Each
 * shown goal is stamped with cache state, sort order and year-header visibility. GoalsHeight
 * derives a layout height from the goal count, the year headers and a cache notice. MyGoals must
 * already hold a collection before a load, because the load clears and refills it.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using dalmedor.Models;
using dalmedor.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace dalmedor.ViewModels.Modules
{
    public class GoalsTemplateViewModel : BaseViewModel
    {
        public ICommand SliderCommand
        {
            // The binding must pass a boxed int; choosing the tab already shown does nothing.
            get { return new Command<object>(delegate(object param)
            {
                var pos = (int)param;
                if (pos == Pos)
                    return;
                
                this.Pos = pos;
                this.GetGoals();
            }); }
        }

        public int Pos { get; set; }

        public Command RefreshGoalsCommand {
            get
            {
                return new Command(o =>
                {
                    GetGoals();
                });
            }
        }

        public ObservableCollection<Goal> MyGoals { get; set; }

        private bool isLoadingGoals;
        private int loadingPos;
        private CancellationTokenSource cts;
        /// <summary>
        /// Each goal takes 76 units less 8 overall, each year header 26, and the cache notice 15.
        /// For example, 3 cached goals over 2 years give 228−8+52+15 = 287.
        /// </summary>
        public double GoalsHeight => MyGoals?.Count > 0 ? MyGoals.Count * 76 - 8 + yearsCount * 26 + (this.IsGoalsFromCache ? 15 : 0) : 0;
        public bool IsGoalsFromCache { get; set; }
        public bool IsGoalsRefreshEnabled { get; set; }
        public DateTime GoalsCacheTime { get; set; }

        private int yearsCount = 0;
        private bool isStarMember;

        public bool IsLoadingGoals
        {
            get => isLoadingGoals;
            set => SetProperty(ref isLoadingGoals, value);
        }
        /// <summary>
        /// async void lets commands fire it without awaiting, so callers never see when the load
        /// finishes.
        /// </summary>
        public async void GetGoals()
        {
            await LoadGoalsAsync();
        }
        private async Task LoadGoalsAsync()
        {
            // A repeat request for the tab already loading is ignored. A different tab cancels the
            // token given to the earlier API call and starts over.
            if (IsLoadingGoals)
            {
                if (loadingPos == Pos) // Same page requested
                    return;

                cts.Cancel();
            }

            this.loadingPos = Pos;
            this.cts = new CancellationTokenSource();
            this.IsLoadingGoals = true;
            this.IsGoalsRefreshEnabled = false;
            this.OnPropertyChanged("IsGoalsRefreshEnabled");

            var isDataFromCache = true;
            // Cache data is read first, so goals still show offline or when the API returns null.
            var goals = CacheService.GetGoals(out var cacheTime);

            if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
            {
                // A successful API result replaces the cached list and is written back to the
                // cache.
                var apiGoals = await ApiService.GetGoalsAsync(Person.GetUserDalmedorId(), "all", cts.Token);
                if (apiGoals != null)
                {
                    goals = apiGoals;
                    isDataFromCache = false;

                    CacheService.SetGoals(goals);
                }
            }

            // Sort list and empty Goals list
            switch(Pos)
            {
                case 0:
                    // Past goals are sorted by end date, newest first; the other tabs keep the
                    // source order.
                    goals = goals.FindAll(o => o.DateTo.Date < DateTime.Today); // Old goals
                    goals.Sort((a, b) => b.DateTo.CompareTo(a.DateTo));
                    break;
                case 2:
                    goals = goals.FindAll(o => o.DateFrom.Date > DateTime.Today); // Future goals
                    break;
                default:
                    goals = goals.FindAll(o => o.DateFrom.Date <= DateTime.Today && o.DateTo.Date >= DateTime.Today); // Current goals
                    break;
            };

            MyGoals.Clear();
            var currentSortOrder = isDataFromCache ? 1 : 0; // If cacheData then add some more sortorder to match online data when rebinding and fading Title on ScrollView
            var currentYear = 0;

            yearsCount = 0;

            foreach (var g in goals)
            {
                g.IsStarMember = isStarMember;
                g.SortOrder = currentSortOrder++;
                g.IsDataFromCache = isDataFromCache;
                g.CacheTime = cacheTime;

                // Outside the current tab, a goal whose end year differs from the previous goal's
                // shows a year header, and yearsCount feeds GoalsHeight.
                if (this.Pos != 1 && g.DateTo.Year != currentYear)
                {
                    g.IsYearVisible = true;
                    yearsCount++;
                }

                MyGoals.Add(g);
                currentYear = g.DateTo.Year;
            }

            this.IsGoalsFromCache = isDataFromCache;
            this.GoalsCacheTime = cacheTime;

            // These are plain auto-properties, so their change notifications are raised by hand
            // once the list is final.
            this.IsLoadingGoals = false;
            this.IsGoalsRefreshEnabled = true;
            this.OnPropertyChanged("IsGoalsRefreshEnabled");
            this.OnPropertyChanged("IsGoalsFromCache");
            this.OnPropertyChanged("GoalsCacheTime");
            this.OnPropertyChanged("MyGoals");
            this.OnPropertyChanged("GoalsHeight");
        }
    }
}
