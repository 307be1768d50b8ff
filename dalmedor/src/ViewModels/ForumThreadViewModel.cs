/*
 * Shows one forum thread and pages through its posts. The constructor records connectivity, reads
 * forum settings from the cache and starts GetThread. GetThread fetches the thread, sizes the
 * title, sets the displayed category name and then starts LoadThreadPosts on a background task.
 * Each LoadThreadPosts call fetches up to ITEMS_PER_REQUEST posts, advances ReadPostsPosition and
 * skips ids already in PostIds. A refresh re-runs GetThread but keeps the existing posts and
 * position, so it only appends posts not yet shown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.CommunityToolkit.ObjectModel;
using dalmedor.Models.Forum;
using dalmedor.Services;
using dalmedor.Utils;
using dalmedor.Models;
using Xamarin.Essentials;

namespace dalmedor.ViewModels
{
    public class ForumThreadViewModel : BaseViewModel
    {
        protected const int ITEMS_PER_REQUEST = 10;

        public bool NoInternetAvailable { get; set; }

        public Person User { get; set; }
        public ImageSource UserAvatar { get; set; }

        public ICommand OpenWebCommand { get; set; }

        private int ThreadId { get; set; }
        public ForumThread Thread { get; set; }
        public string ThreadCategory { get; set; }
        public int PostCount { get; set; }
        public double TitleFontSize { get; set; }
        public ForumPost FirstPost { get; set; }
        public ObservableCollection<ForumPost> Posts { get; private set; }
        public ICommand LoadMore { get; set; }

        public ICommand RefreshCommand { get; set; }
        public ICommand SubscribeCommand { get; set; }
        public bool IsRefreshing { get; set; }
        public bool IsRefreshEnabled { get; set; }

        public ForumSettings ForumSettings { get; set; }

        private int ReadPostsPosition = 0;
        private List<int> PostIds = new List<int>();

        private Dictionary<int, string> CategoryNames;

        public ForumThreadViewModel(int threadId)
        {
            var connection = Connectivity.NetworkAccess;
            NoInternetAvailable = (connection != NetworkAccess.Internet);

            ThreadId = threadId;
            User = Person.GetUser();
            UserAvatar = User.AvatarSource;

            ForumSettings = CacheService.GetForumSettings();

            OpenWebCommand = new Command(
                async (url) =>
                {
                    await Browser.OpenAsync((string)url, BrowserLaunchMode.External);
                });

            Posts = new ObservableCollection<ForumPost>();

            LoadMore = new Command(() => { LoadThreadPosts(); });
            RefreshCommand = new Command(() => { RefreshThread(); });
            IsRefreshEnabled = true;

            GetThread();
        }

        private async void GetThread()
        {
            Thread = await ApiService.GetForumThread(ThreadId);

            // Scales 19 by 28 divided by the title length, clamped between 14 and 19. A
            // 28-character title gives 19, a 35-character title gives 15.2 and a 50-character
            // title gives 14. A null title counts as length 1, which gives 19.
            TitleFontSize = Math.Max(14d, Math.Min(19d, 28d / (Thread.Title?.Length ?? 1) * 19d));

            // Category names are taken from the cache while under a day old (its default).
            CategoryNames = await CacheService.GetForumCategoriesAsync();
            // A race name takes priority; otherwise the cached category name is used. If neither
            // applies, CategoryName stays as the API returned it.
            if (Thread.RaceId > 0 && !String.IsNullOrWhiteSpace(Thread.RaceName))
                Thread.CategoryName = Thread.RaceName;
            else if (CategoryNames.ContainsKey(Thread.CategoryId))
                Thread.CategoryName = CategoryNames[Thread.CategoryId];

            PostCount = Thread.PostCount;
            OnPropertyChanged(nameof(Thread));
            OnPropertyChanged(nameof(TitleFontSize));
            OnPropertyChanged(nameof(PostCount));

            // Not awaited, so the Posts notice below is raised before any posts arrive; the
            // ObservableCollection reports later additions itself.
            Task.Run(() => LoadThreadPosts());

            OnPropertyChanged(nameof(Posts));
        }

        private async void LoadThreadPosts()
        {
            // Stops once ReadPostsPosition exceeds PostCount; when the two are equal, one more
            // request is still made.
            if (ReadPostsPosition > PostCount || IsBusy)
                return;

            var current = Connectivity.NetworkAccess;
            if (current != NetworkAccess.Internet)
                return;

            IsBusy = true;

            // In descending mode pages are read from the end. With 25 posts, successive calls
            // start at 15, then 5, then max(0, -5) = 0, which fetches posts 0–9 again; the PostIds
            // check below drops the ones already shown.
            int fromPost = ForumSettings.SortDescending ?
                Math.Max(0, PostCount - ITEMS_PER_REQUEST - ReadPostsPosition) :
                ReadPostsPosition;
            var posts = await ApiService.GetForumPostsAsync(ThreadId, fromPost, ITEMS_PER_REQUEST);
            ReadPostsPosition += posts.Count;
            // Reversed so that, in descending mode, the newest post of each page comes first.
            if (ForumSettings.SortDescending)
                posts.Reverse();

            foreach (var item in posts)
            {
                if (!PostIds.Contains(item.Id))
                {
                    // Treating an unedited post as edited at creation lets the unread check
                    // compare the latest change with the user's read date.
                    if (item.EditedAt == null)
                        item.EditedAt = item.CreatedAt;
                    item.IsUnread = item.EditedAt > Thread.UserReadDate;
                    // Gives posts without an image an empty Image object.
                    if (item.PostImage == null)
                        item.PostImage = new Models.Image();
                    Posts.Add(item);
                    PostIds.Add(item.Id);
                }
            }

            IsBusy = false;
        }

        private string Linkify(string text)
        {
            if (String.IsNullOrWhiteSpace(text))
                return text;

            var i = text.IndexOf("http");
            if (i == -1)
                return text;

            int lastEndIx = 0;
            StringBuilder sb = new StringBuilder();
            while (i != -1)
            {
                var j = text.IndexOf(" ", i);
                if (j == -1)
                    j = text.Length;
                j = text.IndexOfAny(new char[] { ' ', ',', '.' }, j - 2);
                if (j == -1)
                    j = text.Length;

                sb.Append(text.Substring(lastEndIx, i - lastEndIx));
                var a = text.Substring(i, j - i);
                sb.Append("<a href=\"" + a + "\">" + a + "</a>");
                lastEndIx = j;
                i = text.IndexOf("http", lastEndIx);
            }
            if (lastEndIx < text.Length)
                sb.Append(text.Substring(lastEndIx));

            return sb.ToString();
        }

        /// <summary>
        /// GetThread is not awaited, so the refresh controls are enabled again before the new
        /// thread data arrives.
        /// </summary>
        private void RefreshThread()
        {
            IsRefreshEnabled = false;
            try
            {
                HapticFeedback.Perform(HapticFeedbackType.Click);
            }
            catch { }
            GetThread();
            IsRefreshing = false;
            IsRefreshEnabled = true;
            OnPropertyChanged(nameof(IsRefreshing));
        }
    }
}
