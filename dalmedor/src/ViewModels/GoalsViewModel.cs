/*
 * Loads the user's goals and shows them filtered by a three-position slider: 0 completed, 1
 * current, 2 future. Each load reads the cached goals, replaces them with a fresh API result when
 * online and writes that result back to the cache, filters by today's date, then refills MyGoals
 * with sort order, cache flags and year headers. A single CancellationTokenSource is shared: a
 * load for a different position cancels the running one, while a repeat load for the same position
 * is skipped unless ForceGetGoals is used. GoalsHeight turns the item and year-header counts into
 * a list height.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using RestSharp;
using Newtonsoft.Json;
using System.Threading;
using dalmedor.Services;
using dalmedor.Models;
using Xamarin.Essentials;

namespace dalmedor.ViewModels
{
    public class GoalsViewModel : BaseViewModel
    {
        // Properties used for binding to pages
        public ICommand SliderCommand
        {
            get
            {
                // A new Command is built on each read; choosing the position already shown does
                // nothing.
                return new Command((param) =>
                {
                    int newPos = (int)param;
                    if (newPos != Pos)
                    {
                        Pos = newPos;
                        GetGoals();
                    }
                });
            }
        }
        public int Pos { get; set; }
        public Command RefreshGoalsCommand => new Command(o => GetGoals());
        public ObservableCollection<Goal> MyGoals { get; set; }
        /// <summary>
        /// For example, 3 goals with 2 year headers from the cache give 3*76 - 8 + 2*26 + 15 = 287;
        /// an empty or null list gives 0.
        /// </summary>
        public double GoalsHeight { get { return MyGoals?.Count > 0 ? (MyGoals.Count * 76 - 8 + this.yearsCount * 26 + (IsGoalsFromCache?15:0)) : 0; } }
        public bool IsGoalsFromCache { get; set; }
        public bool IsGoalsRefreshEnabled { get; set; }
        public DateTime GoalsCacheTime { get; set; }

        private bool isLoadingGoals = false;
        public bool IsLoadingGoals
        {
            get => isLoadingGoals;
            set => SetProperty(ref isLoadingGoals, value);
        }

        /// <summary>
        /// The slider position the running load was started for, compared with Pos to decide
        /// whether a new request is a repeat.
        /// </summary>
        private int loadingPos = 0;

        private CancellationTokenSource cts;
        /// <summary>
        /// Number of year headers from the last load, used by GoalsHeight.
        /// </summary>
        private int yearsCount = 0;
        private bool isStarMember;

        /// <summary>
        /// Starts on the current goals (position 1), where the goals page's slider starts.
        /// </summary>
        public GoalsViewModel()
        {
            Pos = 1;
            MyGoals = new ObservableCollection<Goal>();
            cts = new CancellationTokenSource();
            var dalmedorId = Person.GetUserDalmedorId();
            // Star membership is fetched once, synchronously, here; without a positive id or
            // without internet it is false.
            isStarMember = dalmedorId > 0 && Connectivity.NetworkAccess == NetworkAccess.Internet && ApiService.GetDalmedorUser(dalmedorId)?.IsStarMember == true;
            GetGoals();
        }

        /// <summary>
        /// Reloads even while a load for the same position runs; that load is cancelled.
        /// </summary>
        public void ForceGetGoals()
        {
            if (IsLoadingGoals)
            {
                cts.Cancel();
                cts = new CancellationTokenSource();
                // Cleared so that GetGoals does not return early as a repeat of the cancelled
                // load.
                IsLoadingGoals = false;
            }
            GetGoals();
        }

        /// <summary>
        /// An official goal is shown among the current goals, so the list moves to position 1.
        /// </summary>
        public void ForceOfficialGoalsUpdate()
        {
            Pos = 1;
            // Only Pos is changed and announced; no reload is started here.
            OnPropertyChanged(nameof(Pos));
        }

        // Get Goals from cache or api
        public async void GetGoals()
        {
            // An async void wrapper so that commands and other callers can start a load without
            // awaiting it.
            await LoadGoalsAsync();
        }

        private async Task LoadGoalsAsync()
        {
            if (IsLoadingGoals)
            {
                if (loadingPos == Pos)
                {
                    return;
                }
                // cts is created in the constructor and renewed after each cancel.
                cts.Cancel();
                cts = new CancellationTokenSource();
            }

            loadingPos = Pos;
            IsLoadingGoals = true;
            IsGoalsRefreshEnabled = false;
            OnPropertyChanged("IsGoalsRefreshEnabled");


            // Load from cache
            bool isDataFromCache = true;
            DateTime cacheTime;
            // Reading the cache first gives a list even when offline or when the API returns
            // nothing.
            List<Goal> goals = CacheService.GetGoals(out cacheTime);

            // Load from api
            if (Connectivity.NetworkAccess.Equals(NetworkAccess.Internet))
            {
                List<Goal> newGoals = await ApiService.GetGoalsAsync(Person.GetUserDalmedorId(), "all", cts.Token);
                // A null result keeps the cached list and its flags.
                if (newGoals != null)
                {
                    goals = newGoals;
                    isDataFromCache = false;
                    CacheService.SetGoals(goals);
                }
            }

            // Filter goals by slider position
            switch (Pos)
            {
                case 0: // Completed
                    // Completed goals are sorted by end date, newest first; future and active
                    // goals keep the order they arrived in.
                    goals = goals.FindAll(o => o.DateTo.Date < DateTime.Today);
                    goals.Sort((a, b) => b.DateTo.CompareTo(a.DateTo));
                    break;

                case 2: // Future
                    goals = goals.FindAll(o => o.DateFrom.Date > DateTime.Today);
                    break;

                default: // Active
                    goals = goals.FindAll(o => o.DateFrom.Date <= DateTime.Today && o.DateTo.Date >= DateTime.Today);
                    break;
            }

            // Empty existing goals list
            MyGoals.Clear();

            // Update goal details and add to list
            int sortOrder = isDataFromCache ? 1 : 0;
            int year = 0;
            yearsCount = 0;
            foreach (Goal o in goals)
            {
                o.IsStarMember = isStarMember;
                o.SortOrder = sortOrder++;
                o.IsDataFromCache = isDataFromCache;
                o.CacheTime = cacheTime;
                // The slider at position 1 gets no year headers. Elsewhere a header is marked
                // wherever the end year differs from the previous goal's: end years A, A, B put
                // headers on the first and third goals and make yearsCount 2.
                if (Pos != 1 && o.DateTo.Year != year)
                {
                    o.IsYearVisible = true;
                    yearsCount++;
                }
                MyGoals.Add(o);
                year = o.DateTo.Year;
            }

            IsGoalsFromCache = isDataFromCache;
            // This is the time from the cache read, even when fresh data replaced the cached list.
            GoalsCacheTime = cacheTime;
			IsLoadingGoals = false;
            IsGoalsRefreshEnabled = true;
            OnPropertyChanged("IsGoalsRefreshEnabled");
            OnPropertyChanged("IsGoalsFromCache");
            OnPropertyChanged("GoalsCacheTime");
            OnPropertyChanged("MyGoals");
            OnPropertyChanged("GoalsHeight");
		}
    }
}
