/*
 * Builds the data for a start feed page: a paged activity feed, current news, goals that cover
 * today and today's training-plan entries. The constructor creates the collections and starts four
 * loads without waiting for them. Each load has its own guard flag (IsBusy, IsLoadingPlan,
 * IsLoadingNews, IsLoadingGoals), so a second call made while one is running returns at once.
 * FeedPosition is the offset for the next feed request; a refresh resets it, reloads the feed and
 * then reloads the plan. News and goals start from CacheService data and replace it with API
 * results when online, while the feed and plan loads do nothing offline; each load ends with
 * explicit OnPropertyChanged calls because most properties are plain auto-properties.
 */
using dalmedor.Enumerations;
using dalmedor.Models;
using dalmedor.Models.TrainingPlans;
using dalmedor.Services;
using dalmedor.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace dalmedor.ViewModels
{
    public class FeedViewModel : BaseViewModel
    {

        #region Properties

        /// <summary>
        /// Page size passed to GetFeedAsync, and the number of most recent comments shown per feed
        /// item before any are expanded.
        /// </summary>
        protected const int ITEMS_PER_REQUEST = 10;
        protected const int MAX_INITIAL_COMMENTS_PER_ITEM = 3;

        public Person User { get; set; }
        public ImageSource UserAvatar { get; set; }
        public ObservableCollection<FeedItem> FeedItems { get; private set; }

        public int FeedPosition { get; set; }
        public bool GetAll { get; set; }

        public ICommand LoadMore { get; set; }

        public ICommand RefreshFeedCommand { get; set; }
        public bool IsFeedRefreshing { get; set; }
        public bool IsFeedRefreshEnabled { get; set; }

        public bool IsTopLineVisible => true;
        public bool IsHaveRacesVisible => false;
        public bool IsNoRacesVisible => false;

        public List<PersonalTrainingPlan> MyTrainingPlans { get; set; }
        public ObservableCollection<PersonalTrainingPlanEntity> TodaysTraining { get; set; }
        /// <summary>
        /// Zero for a missing or empty list, otherwise 75 per entry minus 11; for example three
        /// entries give 3*75-11 = 214. It is computed, so LoadMyPlannedTrainingAsync raises its
        /// change notice explicitly.
        /// </summary>
        public double TodaysTrainingHeight => (TodaysTraining?.Count ?? 0) == 0 ? 0 : TodaysTraining.Count * 75 - 11;
        public string TodaysTrainingHeadingText { get; set; }
        /// <summary>
        /// Holds the translated base heading; the public property is reset to it on each plan load
        /// and may then get a day suffix appended.
        /// </summary>
        private string todaysTrainingHeadingText = TextUtils.Translate("TrainingPlan");

        bool isLoadingPlan;
        public bool IsLoadingPlan
        {
            get => isLoadingPlan;
            set => SetProperty(ref isLoadingPlan, value);
        }

        public ObservableCollection<News> CurrentNews { get; set; }
        public bool IsNewsVisible { get; set; }

        bool isLoadingNews;
        public bool IsLoadingNews
        {
            get => isLoadingNews;
            set => SetProperty(ref isLoadingNews, value);
        }

        public ObservableCollection<Goal> MyGoals { get; set; }
        /// <summary>
        /// Same pattern as TodaysTrainingHeight, plus 15 when the goals came from the cache; two
        /// cached goals give 2*72-8+15 = 151, and two fresh goals give 136.
        /// </summary>
        public double GoalsHeight => (MyGoals?.Count ?? 0) == 0 ? 0 : MyGoals.Count * 72 - 8 + (IsGoalsFromCache ? 15 : 0);
        public bool IsGoalsFromCache { get; set; }
        public DateTime GoalsCacheTime { get; set; }

        bool isLoadingGoals;
        public bool IsLoadingGoals
        {
            get => isLoadingGoals;
            set => SetProperty(ref isLoadingGoals, value);
        }

        #endregion

        #region FeedViewModel

        /// <summary>
        /// With all set, feed requests pass 0 instead of the user's id. The four loads below run
        /// concurrently, and the constructor returns before any of them finishes.
        /// </summary>
        public FeedViewModel(bool all)
        {
            User = Person.GetUser();
            UserAvatar = User.AvatarSource;

            FeedItems = new ObservableRangeCollection<FeedItem>();
            CurrentNews = new ObservableCollection<News>();
            TodaysTraining = new ObservableCollection<PersonalTrainingPlanEntity>();
            MyGoals = new ObservableCollection<Goal>();

            GetAll = all;
            LoadMore = new Command(LoadItems);
            RefreshFeedCommand = new Command(RefreshFeed);
            IsFeedRefreshEnabled = true;

            FeedPosition = 0;
            LoadItems();
            LoadNews();
            LoadMyGoals();
            LoadMyPlannedTraining();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Lets the Command and the constructor start the task-returning load without waiting for
        /// it.
        /// </summary>
        private async void LoadItems()
        {
            await LoadItemsAsync();
        }

        public async void LoadNews()
        {
            await LoadNewsAsync();
        }

        public async void LoadMyGoals()
        {
            // The preference defaults to true, so goals load unless the setting has been turned
            // off.
            var isVisible = Preferences.Get("IsStartPageGoalsVisible", true);
            if (isVisible)
            {
                await LoadGoalsAsync(User.DalmedorId);
            }
        }

        public async void LoadMyPlannedTraining()
        {
            var isVisible = Preferences.Get("IsStartPagePlannedTrainingVisible", true);
            if (isVisible)
            {
                await LoadMyPlannedTrainingAsync();
            }
        }

        /// <summary>
        /// Appends the next page; with fromStart it first clears the list and the offset. When a
        /// load is already running or there is no Internet access it returns without changes, so a
        /// LoadMore made during a refresh is dropped.
        /// </summary>
        async Task LoadItemsAsync(bool fromStart = false)
        {
            var current = Connectivity.NetworkAccess;
            if (IsBusy || current != NetworkAccess.Internet)
                return;
            IsBusy = true;
            if (fromStart)
            {
                FeedPosition = 0;
                FeedItems.Clear();
            }

            // Read once before the page arrives, and used only to decide whether the info item is
            // inserted.
            bool hasPersonalTrainingPlan = CacheService.GetTodaysTraining() != null;
            var updatedFeedItems = await ApiService.GetFeedAsync(GetAll ? 0 : User.DalmedorId, FeedPosition, ITEMS_PER_REQUEST);
            foreach (var item in updatedFeedItems)
            {
                // Counts every item received since the last reset, so it serves as the next
                // request's offset and as the index checked below for the info item.
                FeedPosition++;

                // Appends a random query value so the avatar URL differs on each load.
                item.Avatar.Url += String.Format("?rnd={0}", new Random().Next());

                item.WorkoutComments = new System.Collections.ObjectModel.ObservableCollection<WorkoutComment>();

                int commentCount = item.Comments?.Count ?? 0;
                item.CommentsCount = commentCount;
                item.HasOwnComment = false;
                if (commentCount > 0)
                {
                    // Only the last MAX_INITIAL_COMMENTS_PER_ITEM comments are added, in their
                    // original order; with 5 comments, cn runs from 1 to 5 and only values above 2
                    // pass, so comments 3, 4 and 5 are added. HasOwnComment still checks every
                    // comment.
                    int cn = 0;
                    foreach (var comment in item.Comments)
                    {
                        if (comment.IsMine)
                            item.HasOwnComment = true;
                        if (++cn > commentCount - MAX_INITIAL_COMMENTS_PER_ITEM)
                        {
                            comment.User.Avatar.Url += String.Format("?rnd={0}", new Random().Next());
                            item.WorkoutComments.Add(comment);
                        }
                    }
                }

                item.HasMoreComments = commentCount > MAX_INITIAL_COMMENTS_PER_ITEM;

                FeedItems.Add(item);

                // Inserts the info item directly after the fifth feed item when no training for
                // today is cached. FeedPosition equals 5 only once between resets, so the item is
                // added at most once per load from the start.
                if (FeedPosition == 5 && !hasPersonalTrainingPlan)
                {
                    FeedItems.Add(new FeedItem()
                    {
                        InfoText = "Kolla in våra träningsprogram",
                        InfoLink = "TrainingPlans?pos=1",
                        ItemType = ItemType.Info,
                        CreatorUserId = 1
                    });
                }
            }

            IsBusy = false;
        }

        /// <summary>
        /// The plan reload starts only after the feed refresh has completed.
        /// </summary>
        private async void RefreshFeed()
        {
            await RefreshFeedAsync();
            await LoadMyPlannedTrainingAsync();
        }

        async Task RefreshFeedAsync()
        {
            // Refresh stays disabled while the reload runs. IsFeedRefreshing is a plain property,
            // so it is cleared and then notified by hand.
            IsFeedRefreshEnabled = false;
            // Errors from haptic feedback are swallowed, so the refresh goes on without it.
            try
            {
                HapticFeedback.Perform(HapticFeedbackType.Click);
            }
            catch
            {
            }
            await LoadItemsAsync(true);
            IsFeedRefreshing = false;
            IsFeedRefreshEnabled = true;
            OnPropertyChanged(nameof(IsFeedRefreshing));
        }

        async Task LoadMyPlannedTrainingAsync()
        {
            var current = Connectivity.NetworkAccess;
            if (IsLoadingPlan || current != NetworkAccess.Internet)
                return;
            IsLoadingPlan = true;

            // Clearing the cache first means CacheService.GetTodaysTraining stays null unless a
            // plan below has exactly one entry for today; LoadItemsAsync relies on this to decide
            // on the info item.
            TodaysTraining.Clear();
            CacheService.ClearTodaysTraining();
            TodaysTrainingHeadingText = todaysTrainingHeadingText;
            MyTrainingPlans = await ApiService.GetMyTrainingPlansAsync();

            int totalSortOrder = 0;
            foreach (var trainingPlan in MyTrainingPlans)
            {
                // A plan counts only when both dates are set and today falls inside them, with
                // both ends included.
                if (trainingPlan.FirstDay != null && trainingPlan.LastDay != null &&
                    trainingPlan.FirstDay.Value.Date <= DateTime.Today && trainingPlan.LastDay.Value.Date >= DateTime.Today)
                {
                    // Zero-based day number: a plan that started two days ago gives 2, which the
                    // heading shows as day 3.
                    int dayIx = (DateTime.Today - trainingPlan.FirstDay.Value.Date).Days;
                    var tpList = await ApiService.GetMyTrainingForDay(trainingPlan.Id, dayIx);
                    // Only a day with exactly one entry is used. If several active plans match,
                    // the cache keeps the list from the last one.
                    if (tpList.Count == 1)
                    {
                        var pte = tpList[0];
                        CacheService.SetTodaysTraining(tpList);
                        foreach (var se in pte.SubEntities)
                        {
                            // Sub-entities that have neither a distance nor a duration get the
                            // totals from GetWorkoutSums.
                            if (se.DistanceFrom == 0 && se.DurationFrom == 0)
                            {
                                var ws = TrainingPlanUtils.GetWorkoutSums(se);
                                se.DistanceFrom = ws.TotalDistanceFrom;
                                se.DistanceTo = ws.TotalDistanceTo;
                                se.DurationFrom = ws.TotalDurationFrom;
                                se.DurationTo = ws.TotalDurationTo;
                            }
                            se.IsMoreMenuVisible = true;
                            // Adds a counter shared across all plans, 0 for the first sub-entity
                            // added, then 1, 2 and so on.
                            se.SortOrder += totalSortOrder++;
                            TodaysTraining.Add(se);
                        }

                        // The day suffix is added only when the user has exactly one plan in
                        // total, not merely one active plan.
                        if (MyTrainingPlans.Count == 1)
                            TodaysTrainingHeadingText = String.Format("{0} –\u00a0dag {1} av {2}", todaysTrainingHeadingText, dayIx + 1, trainingPlan.Plan.TotalDayCount);
                    }
                }
            }

            IsLoadingPlan = false;
            OnPropertyChanged(nameof(TodaysTrainingHeight));
            OnPropertyChanged(nameof(TodaysTrainingHeadingText));
            OnPropertyChanged(nameof(TodaysTraining));
        }

        async Task LoadNewsAsync()
        {
            if (IsLoadingNews)
                return;
            IsLoadingNews = true;

            // Hidden news ids are stored as one semicolon-separated string; "4;9" becomes {4, 9},
            // and empty pieces are skipped.
            var hiddenNewsStr = Preferences.Get("HiddenNewsIds", String.Empty);
            var hiddenNews = Array.ConvertAll<string, int>(hiddenNewsStr.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries), delegate (string s)
            {
                return int.Parse(s);
            });

            // Still-valid cached news is the fallback. When online and the API returns a list,
            // that list replaces it, sorted with the newest ValidFrom first. The cache is
            // rewritten in both cases, so an offline run stores the pruned list.
            var news = CacheService.GetNews().FindAll(delegate (News o)
            {
                return o.ValidUntil > DateTime.Now;
            });

            var connection = Connectivity.NetworkAccess;
            if (connection.Equals(NetworkAccess.Internet))
            {
                var n = await ApiService.GetNewsAsync();
                if (n != null)
                {
                    n.Sort(delegate (News a, News b)
                    {
                        return -a.ValidFrom.CompareTo(b.ValidFrom);
                    });
                    news = n;
                }
            }

            CacheService.SetNews(news);

            CurrentNews.Clear();
            // An item is shown only if its id is not hidden and the current time falls strictly
            // between ValidFrom and ValidUntil.
            foreach (var item in news)
                if (!Array.Exists(hiddenNews, delegate (int o)
                {
                    return o == item.Id;
                }) && item.ValidFrom < DateTime.Now && item.ValidUntil > DateTime.Now)
                    CurrentNews.Add(item);

            IsNewsVisible = CurrentNews.Count > 0;

            IsLoadingNews = false;
            OnPropertyChanged(nameof(CurrentNews));
            OnPropertyChanged(nameof(IsNewsVisible));
        }

        async Task LoadGoalsAsync(int userId)
        {
            if (IsLoadingGoals)
                return;
            IsLoadingGoals = true;

            bool isDataFromCache = true;
            var cacheTime = new DateTime();
            // cacheTime is set by the out parameter, and every displayed goal is stamped with it.
            var goals = CacheService.GetGoals(out cacheTime);

            var connection = Connectivity.NetworkAccess;
            if (connection.Equals(NetworkAccess.Internet))
            {
                // Fresh goals replace the cached ones and are written back only when the API
                // returns a list; otherwise the cached goals stay and isDataFromCache remains
                // true.
                var g = await ApiService.GetGoalsAsync(Person.GetUserDalmedorId(), "all");
                if (g != null)
                {
                    goals = g;
                    isDataFromCache = false;
                    CacheService.SetGoals(goals);
                }
            }

            DateTime startDate = DateTime.Today;
            DateTime endDate = DateTime.Today;
            // Keeps goals whose date range covers today, with both ends included.
            goals = goals.FindAll(delegate (Goal o)
            {
                return o.DateFrom.Date <= startDate && o.DateTo.Date >= endDate;
            });

            MyGoals.Clear();
            // SortOrder numbering starts at 1 for cached data and at 0 for fresh data.
            int ix = isDataFromCache ? 1 : 0;
            foreach (var g in goals)
            {
                g.SortOrder = ix++;
                g.IsDataFromCache = isDataFromCache;
                g.CacheTime = cacheTime;
                MyGoals.Add(g);
            }
            IsGoalsFromCache = isDataFromCache;
            GoalsCacheTime = cacheTime;

            IsLoadingGoals = false;
            OnPropertyChanged(nameof(IsGoalsFromCache));
            OnPropertyChanged(nameof(GoalsCacheTime));
            OnPropertyChanged(nameof(MyGoals));
            OnPropertyChanged(nameof(GoalsHeight));
        }

        #endregion

        /// <summary>
        /// pos is an index into CurrentNews, and RemoveAt throws when it is out of range. This does
        /// not change the HiddenNewsIds preference.
        /// </summary>
        public void RemoveNews(int pos)
        {
            CurrentNews.RemoveAt(pos);
            IsNewsVisible = CurrentNews.Count > 0;
            OnPropertyChanged(nameof(CurrentNews));
            OnPropertyChanged(nameof(IsNewsVisible));
        }
    }
}
