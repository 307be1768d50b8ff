/*
 * Feeds the forum screens: a paged list of all or favourite threads, a paged list for one
 * category, and a grouped view of categories with their recent threads, plus the category and race
 * lists that a new-thread editor picks from. The constructor picks which feed to start from the
 * slider position. The loaders append filtered threads to the shared Threads collection, and an
 * IsBusy guard lets only one page request run at a time. Category names come from a cache that is
 * fetched in the background at construction and reloaded when a thread carries an unknown category
 * id. The loaders are fire-and-forget and call themselves again to fill the list when the filters
 * drop most of a page; the refresh commands reset the paging offset and clear the list before
 * reloading.
 */
using Xamarin.Forms;
using Xamarin.Essentials;
using RestSharp;
using System.Windows.Input;
using Newtonsoft.Json;
using dalmedor.Services;
using dalmedor.Models;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using dalmedor.Models.Forum;

namespace dalmedor.ViewModels
{
    public class ForumViewModel : BaseViewModel
    {
        /// <summary>
        /// Page size for each thread request, and also the list length that the auto-fill keeps
        /// loading toward.
        /// </summary>
        protected const int ITEMS_PER_REQUEST = 20;

        /// <summary>
        /// Maps category id to name; it stays null until the first background fetch in
        /// GetCategoryNames completes.
        /// </summary>
        private Dictionary<int, string> CategoryNames;
        private ForumCategory selectedCategory = null;
        public Person User { get; set; }
        public ImageSource UserAvatar { get; set; }
        public bool IsFavs { get; set; }
        public string CategoryName { get; set; }
        public ObservableCollection<ForumThread> Threads { get; private set; }
        public ObservableCollection<ForumCategory> Categories { get; private set; }
        public ObservableCollection<ForumCategoryThreadWrapper> CategoryThreads { get; set; }
        public ObservableCollection<Race> Races { get; private set; }
        public bool NoInternetAvailable { get; set; }
        public bool NoUnreadThreads { get; set; }
        public int ForumFeedPosition { get; set; }
        public int ThreadFeedPosition { get; set; }
        public ICommand LoadMoreToForum { get; set; }
        public ICommand RefreshForumCommand { get; set; }
        public ICommand RefreshCategoryCommand { get; set; }
        public bool IsForumRefreshing { get; set; }
        public bool IsForumRefreshEnabled { get; set; }
        public bool IsCategoriesRefreshEnabled { get; set; }
        public ForumSettings ForumSettings { get; set; }
        public string EditorHeading { get; set; }
        /// <summary>
        /// Empty when no category is chosen, so the editor label never binds to null.
        /// </summary>
        public string EditorCategory { get { return SelectedCategory?.Name ?? ""; } }

        public ForumCategory SelectedCategory
        {
            get => selectedCategory;
            set
            {
                selectedCategory = value;

                // Any assignment, even of null, replaces the initial "Ny forumtråd" heading with
                // the category prefix.
                EditorHeading = "Kategori: ";

                // Category id 5 is the only one that offers a race; choosing any other category,
                // or none (read as 0), clears SelectedRace.
                if ((SelectedCategory?.Id ?? 0) != 5)
                {
                    SelectedRace = null;
                    OnPropertyChanged("SelectedRace");
                }

                // These properties are computed from SelectedCategory, so they raise no
                // notification of their own and must be announced here.
                OnPropertyChanged("IsRacePickerVisible");
                OnPropertyChanged("IsCategoryButtonEnabled");
                OnPropertyChanged("EditorHeading");
                OnPropertyChanged("EditorCategory");
            }
        }
        public Race SelectedRace { get; set; }
        public bool IsRacePickerVisible { get { return (SelectedCategory?.Id ?? 0) == 5; } }
        public bool IsCategoryButtonEnabled { get { return SelectedCategory != null; } }
        public bool IsCommentImageVisible { get; set; }


        // Constructor
        public ForumViewModel(int sliderPos, ForumSettings forumSettings, int categoryId = 0)
        {
            User = Person.GetUser();
            UserAvatar = User.AvatarSource;
            ForumSettings = forumSettings;
            // Read once here; nothing in this class updates it later.
            NoInternetAvailable = Connectivity.NetworkAccess != NetworkAccess.Internet;
            ForumFeedPosition = 0;
            IsFavs = sliderPos == 1;
            Threads = new ObservableCollection<ForumThread>();
            Categories = new ObservableCollection<ForumCategory>();
            CategoryThreads = new ObservableCollection<ForumCategoryThreadWrapper>();
            Races = new ObservableCollection<Race>();
            // The command parameters are cast directly, so bindings must pass a bool to the first
            // two commands and an int to the category refresh.
            LoadMoreToForum = new Xamarin.Forms.Command(o => LoadForumThreads((bool)o));
            RefreshForumCommand = new Xamarin.Forms.Command(o => RefreshForum((bool)o));
            RefreshCategoryCommand = new Xamarin.Forms.Command(o => RefreshCategory((int)o));
            IsForumRefreshEnabled = true;
            // With the last threads hidden the categories carry no thread lists, so there is
            // nothing to refresh per category.
            IsCategoriesRefreshEnabled = !ForumSettings.HideLastThreads;
            NoUnreadThreads = false;
            EditorHeading = "Ny forumtråd";
            IsCommentImageVisible = false;

            // Not awaited, so the first page may be processed before the names arrive;
            // LoadForumThreads covers that by reloading the names when an id is missing.
            GetCategoryNames();

            switch (sliderPos)
            {
                case 0: // All threads
                case 1: // Favorites
                    LoadForumThreads(IsFavs);
                    break;

                case 2: // Categories
                    // Asks for 7 days of recent threads per category, or 0 days when the
                    // per-category threads would be discarded anyway.
                    LoadForumCategoriesThreads(ForumSettings.HideLastThreads ? 0 : 7);
                    break;

                case 99: // Category
                    LoadCategoryThreads(categoryId);
                    break;
            }

            // Both run in the background alongside the feed load that was started above.
            GetForumCategories();
            GetRaces();
        }


        private async void GetCategoryNames()
        {
            // The cache's default lifetime of a day applies; the feed loaders pass 0 to force a
            // reload when an unknown category id turns up.
            CategoryNames = await CacheService.GetForumCategoriesAsync();
        }


        private async void GetRaces()
        {
            // A blank Race is added first and stays at index 0, ahead of the real races.
            Races.Add(new Race());
            // Races from a week before today onward, with no practical upper bound on the date.
            List<Race> races = await ApiService.GetRaces(DateTime.Today.AddDays(-7), DateTime.MaxValue.AddDays(-1));
            foreach (Race r in races)
            {
                Races.Add(r);
            }
            OnPropertyChanged("Races");
        }


        // Load Forum Categories
        private async void GetForumCategories()
        {
            // Only active categories go into the editor's category list.
            List<ForumCategory> categories = await ApiService.GetSiteForumCategoriesAsync(1);

            foreach (ForumCategory category in categories)
            {
                if (category.Active)
                {
                    Categories.Add(category);
                }
            }
            OnPropertyChanged("Categories");
        }


        // Load Forum Category Threads
        private async void LoadForumCategoriesThreads(int daysBack)
        {
            List<ForumCategoryThreadWrapper> categories = await ApiService.GetSiteForumCategoriesThreadsAsync(daysBack);
            foreach (ForumCategoryThreadWrapper category in categories)
            {
                if (category.Category.Active)
                {
                    // The "Köp " name-prefix test is the same one the thread loaders use for
                    // HideBuyAndSell.
                    if (ForumSettings.HideBuyAndSell && (category.Category.Name.StartsWith("Köp ")))
                    {
                        continue;
                    }

                    if (ForumSettings.HideLastThreads)
                    {
                        // Clearing the list shows the category without its threads; the next block
                        // requires HideLastThreads to be false, so it never reads this null list.
                        category.Threads = null;
                    }
                    if (!ForumSettings.HideLastThreads && ForumSettings.HideReadThreads)
                    {
                        // Create a List of the indexes whant removed
                        List<int> RemoveList = new List<int>();
                        for (int i = 0; i < category.Threads.Count; i++)
                        {
                            if (!category.Threads[i].UnreadByQueryingUser)
                            {
                                RemoveList.Add(i);
                            }
                        }

                        // Reverse the order to start with the highest
                        RemoveList.Reverse();
                        foreach (int threadnumner in RemoveList)
                        {
                            category.Threads.RemoveAt(threadnumner);
                        }
                    }
                    CategoryThreads.Add(category);
                }
            }
            OnPropertyChanged("CategoryThreads");
        }


        // Load Forum Threads
        private async void LoadForumThreads(bool favs, bool fromStart = false)
        {
            // A call made while any page is loading is dropped, including a refresh, which then
            // neither clears the list nor reloads it.
            if (IsBusy)
            {
                return;
            }

            // With no connection, nothing happens and IsBusy is left untouched.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return;
            }

            IsBusy = true;

            if (fromStart)
            {
                ForumFeedPosition = 0;
                Threads.Clear();
            }


            // The offset advances by the number of threads returned, not the number kept, so
            // threads that were filtered out are not requested again.
            List<ForumThread> newItems = await ApiService.GetForumThreadsAsync(ForumFeedPosition, ITEMS_PER_REQUEST, favs, ForumSettings.HideReadThreads);
            ForumFeedPosition += newItems.Count;


            foreach (ForumThread newItem in newItems)
            {
                // If this is a new thread with a new category - update the cache
                if (CategoryNames?.ContainsKey(newItem.CategoryId) != true)
                {
                    // Update the CategoryNames collection with the current category information
                    CategoryNames = await CacheService.GetForumCategoriesAsync(0);

                    // If it still doesn't exist, assume this is a protected category that the user doesn't have
                    // access to, so hide this item
                    if (!CategoryNames.ContainsKey(newItem.CategoryId))
                    {
                        continue;
                    }
                }

                // A thread tied to a race shows the race name in place of its category name.
                if (newItem.RaceId > 0 && !string.IsNullOrWhiteSpace(newItem.RaceName))
                {
                    newItem.CategoryName = newItem.RaceName;
                }
                else
                {
                    newItem.CategoryName = CategoryNames[newItem.CategoryId];
                }

                // HideReadThreads is also sent to the API; this check drops any read thread that
                // still comes back.
                if (ForumSettings.HideReadThreads && !newItem.UnreadByQueryingUser)
                {
                    continue;
                }

                if (ForumSettings.HideBuyAndSell && (newItem.CategoryName.StartsWith("Köp ")))
                {
                    continue;
                }

                // Threads with no posts, and blocked threads, are never listed.
                if (newItem.PostCount != 0 && !newItem.Blocked)
                { 
                    Threads.Add(newItem);
                }
            }

            // IsBusy is cleared before the auto-fill call below, so that call is not rejected by
            // the guard.
            IsBusy = false;

            // If there were any new items, but none were added because they were already read, we should
            // automatically attempt to get additional content because otherwise the list will appear to be empty
            if (newItems.Count > 0 && Threads.Count < ITEMS_PER_REQUEST && ForumFeedPosition < 200)
            {
                // Continues with IsFavs, the mode chosen at construction, rather than the favs
                // argument. The call returns at its first await, so the lines below run with the
                // current count, and each later call sets NoUnreadThreads again when it finishes.
                LoadForumThreads(IsFavs);
            }

            // True whenever the list is empty, whether the threads were filtered out or none
            // exist.
            NoUnreadThreads = (Threads.Count == 0);
            OnPropertyChanged("NoUnreadThreads");
        }


        // Load Category Threads
        private async void LoadCategoryThreads(int categoryId, bool fromStart = false)
        {
            if (IsBusy)
            {
                return;
            }

            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return;
            }

            IsBusy = true;

            if (fromStart)
            {
                ThreadFeedPosition = 0;
                Threads.Clear();
            }

            List<ForumThread> newItems = await ApiService.GetCategoryForumThreadsAsync(categoryId, ThreadFeedPosition, ITEMS_PER_REQUEST);
            // This uses its own offset, separate from ForumFeedPosition, but fills the same
            // Threads collection.
            ThreadFeedPosition += newItems.Count;


            // If this is a new category - update the cache
            if (!CategoryNames.ContainsKey(categoryId))
            {
                // Update the CategoryNames collection with the current category information
                CategoryNames = await CacheService.GetForumCategoriesAsync(0);
            }

            foreach (ForumThread newItem in newItems)
            {
                // If it still doesn't exist, assume this is a protected category that the user doesn't have
                // access to, so hide this item
                if (!CategoryNames.ContainsKey(categoryId))
                {
                    continue;
                }

                if (newItem.RaceId > 0 && !string.IsNullOrWhiteSpace(newItem.RaceName))
                {
                    newItem.CategoryName = newItem.RaceName;
                }
                else
                {
                    newItem.CategoryName = CategoryNames[categoryId];
                }

                if (ForumSettings.HideReadThreads && !newItem.UnreadByQueryingUser)
                {
                    continue;
                }

                if (ForumSettings.HideBuyAndSell && (newItem.CategoryName.StartsWith("Köp ")))
                {
                    continue;
                }

                if (newItem.PostCount != 0 && !newItem.Blocked)
                {
                    Threads.Add(newItem);
                }
            }

            IsBusy = false;

            // If there were any new items, but none were added because they were already read, we should
            // automatically attempt to get additional content because otherwise the list will appear to be empty
            if (newItems.Count > 0 && Threads.Count < ITEMS_PER_REQUEST && ThreadFeedPosition < 200)
            {
                LoadCategoryThreads(categoryId);
            }

            NoUnreadThreads = (Threads.Count == 0);
            // Stays empty when the category is unknown even after the reload.
            CategoryName = CategoryNames.ContainsKey(categoryId) ? CategoryNames[categoryId] : "";
            OnPropertyChanged("NoUnreadThreads");
            OnPropertyChanged("CategoryName");
        }


        // Refresh Forum
        private void RefreshForum(bool favs)
        {
            // The load returns at its first await, so this flag is turned back on almost at once
            // rather than when the data arrives.
            IsForumRefreshEnabled = false;

            try
            {
                // Haptic failures are swallowed so that the refresh still runs.
                HapticFeedback.Perform(HapticFeedbackType.Click);
            }
            catch { }

            LoadForumThreads(favs, fromStart: true);

            // Clearing this ends the pull-to-refresh indicator as soon as the load has started,
            // without waiting for data.
            IsForumRefreshing = false;
            IsForumRefreshEnabled = true;
            OnPropertyChanged("IsForumRefreshing");
        }


        // Refresh Category
        private void RefreshCategory(int categoryId)
        {
            IsCategoriesRefreshEnabled = false;

            try
            {
                HapticFeedback.Perform(HapticFeedbackType.Click);
            }
            catch { }

            LoadCategoryThreads(categoryId, fromStart: true);

            IsForumRefreshing = false;
            // Restores the same rule that the constructor applies.
            IsCategoriesRefreshEnabled = !ForumSettings.HideLastThreads;
            OnPropertyChanged("IsForumRefreshing");
        }
    }
}
