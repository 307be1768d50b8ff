/*
 * Represents one entry of an activity feed, such as a workout, article, blog post, info item or
 * ad, together with the user actions on it. Computed properties build the header text, author
 * line, avatar and initials from the raw fields. Commands wrap liking, commenting, expanding
 * comments and opening info or ad links. Liking calls ApiService, then updates the counters and,
 * for workouts, the workout cached in CacheService. Commenting and expanding only change in-memory
 * state: WorkoutComments is the collection the view shows, and Comments is the full list that
 * ShowComments copies into it.
 */
using dalmedor.Enumerations;
using dalmedor.Services;
using dalmedor.Utils;
using dalmedor.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace dalmedor.Models
{
    public class FeedItem : BaseViewModel
    {
        public int Id { get; set; }
        public string EventHeader { get; set; }
        public string EventSubHeader { get; set; }
        public string EventText { get; set; }
        public DateTime EventTime { get; set; }
        public int CreatorUserId { get; set; }
        public string UserName { get; set; }
        public ItemType ItemType { get; set; }
        public int ItemId { get; set; }
        public int CommentsCount { get; set; }
        public int LikesCount { get; set; }
        public bool LikedByQueryingUser { get; set; }
        public string ImageUrl { get; set; }
        public bool UserHasAvatar { get; set; }
        public bool CreatorUserIsStarMember { get; set; }
        public Gender UserSex { get; set; }
        public Image Avatar { get; set; }
        public List<WorkoutComment> Comments { get; set; }

        public ObservableCollection<WorkoutComment> WorkoutComments { get; set; }

        /// <summary>
        /// Each read of a command property builds a new Command. The handler casts its parameter,
        /// so the view must bind a FeedItem, or a CommentParam for CommentCommand, or the cast
        /// throws.
        /// </summary>
        public ICommand LikeCommand => new Command(async param => await LikeWorkout((FeedItem) param));

        public ICommand CommentCommand =>
            new Command(async param => await CommentWorkout((CommentParam) param));

        public ICommand ShowCommentsCommand =>
            new Command(async param => await ShowComments((FeedItem) param));

        public ICommand InfoCommand => new Command(async () => await Shell.Current.GoToAsync(InfoLink));
        public ICommand AdCommand => new Command(async () => await Browser.OpenAsync(AdLink, BrowserLaunchMode.External));

        /// <summary>
        /// Creator id 1 gets a fixed label instead of a name. For any other creator, UserName is
        /// trimmed and its HTML entities are converted, so a null UserName throws here.
        /// </summary>
        public string NameAndTime => $"{(CreatorUserId == 1 ? "Publicerat" : TextUtils.HtmlToUnicode(UserName.Trim()))} " +
                                     $"{TimeUtils.CommentTime(EventTime)}";

        /// <summary>
        /// Joins the enum's numeric value and ItemId with a pipe; for example, type value 2 and
        /// item 57 give "2|57".
        /// </summary>
        public string ItemTypeAndId => $"{(int) ItemType}|{ItemId}";

        public string DisplayEventSubHeader
        {
            get
            {
                switch (ItemType)
                {
                    case ItemType.Article:
                        return "Artikeln öppnas i webbläsare";
                    case ItemType.BlogPost:
                        return "Blogginlägget öppnas i webbläsare";
                    case ItemType.Info:
                    case ItemType.Ad:
                        return string.Empty;
                    default:
                        // Reached for workouts and any type not listed above, and it throws if
                        // EventSubHeader is null. Bullet separators turn into spaces, and
                        // "&nbsp;min/" collapses so that pace units are shortened.
                        return EventSubHeader.Replace("•", "   ").Replace("&nbsp;min/", "/");
                }
            }
        }

        public string DisplayImage => ImageUrl;

        /// <summary>
        /// Follows the same creator id 1 rule as NameAndTime and returns a fixed avatar address for
        /// that id. For any other creator, Avatar must be set or reading this throws.
        /// </summary>
        public string DisplayAvatar => CreatorUserId == 1
            ? "https://www.runclub.example/Files/avatar_100/avatar_1.jpg"
            : Avatar.Url;

        public string Initials
        {
            get
            {
                if (string.IsNullOrWhiteSpace(UserName)) return "";
                // Splits on spaces, double quotes and hyphens and drops empty parts, so "Ab Cd-Ef"
                // gives "ACE".
                var names = UserName.Split(new[] {' ', '"', '-'}, StringSplitOptions.RemoveEmptyEntries);
                var initials = new System.Text.StringBuilder();
                foreach (var name in names)
                {
                    initials.Append(name[0]);
                }

                return initials.ToString();
            }
        }

        public string InfoText { get; set; }
        public string InfoLink { get; set; }
        public string AdId { get; set; }
        public string AdLink { get; set; }
        public bool IsInfo => ItemType == ItemType.Info;
        public bool IsAd => ItemType == ItemType.Ad;
        public bool IsWorkout => ItemType == ItemType.Workout;
        /// <summary>
        /// Compares with the signed-in user's id again on every read.
        /// </summary>
        public bool IsMine => CreatorUserId == Person.GetUserDalmedorId();
        public bool HasOwnComment { get; set; }
        public bool HasMoreComments { get; set; }

        /// <summary>
        /// Ignores the tap when there is no internet access. Liking needs no confirmation, but
        /// unliking asks the user first and stops if they decline.
        /// </summary>
        private async Task LikeWorkout(FeedItem item)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet) return;
            
            var likeToggle = !item.LikedByQueryingUser;
            if (!likeToggle)
            {
                likeToggle =
                    await Application.Current.MainPage.DisplayAlert("Sluta gilla?",
                        "Du gillar " +
                        (item.ItemType == ItemType.Workout
                            ? "det här passet"
                            : item.ItemType == ItemType.Article
                                ? "den här artikeln"
                                : "det här") + ". Vill du ta bort din gillamarkering?",
                        "Ja, ta bort", "Nej, behåll");
            }

            if (likeToggle)
            {
                // The server toggles the like. The local flag and count flip only when the call
                // reports success; on failure they stay unchanged and an alert is shown.
                var response = await ApiService.ToggleLikeAsync(item.ItemId, Models.Person.GetUserDalmedorId(),
                    (int) item.ItemType);
                if (response)
                {
                    item.LikedByQueryingUser = !item.LikedByQueryingUser;
                    // The count follows the new flag: with 4 likes, a new like gives 5 and an
                    // unlike gives 3.
                    item.LikesCount += item.LikedByQueryingUser ? 1 : -1;
                    OnPropertyChanged(nameof(LikedByQueryingUser));
                    OnPropertyChanged(nameof(LikesCount));
                    
                    if (item.ItemType == ItemType.Workout)
                    {
                        // For workouts, the cached copy is updated as well, so a later read of it
                        // shows the same likes. If nothing is cached the method returns here,
                        // which skips only this last step.
                        var cachedWorkout = CacheService.GetWorkout(item.ItemId, 3600);
                        if (cachedWorkout == null) return;

                        var likes = cachedWorkout.Likes;
                        var user = CacheService.GetJogger();
                        if (item.LikedByQueryingUser)
                        {
                            likes.Add(user);
                        }
                        else
                        {
                            // Removes every entry with the user's id, so duplicate entries are
                            // cleared too.
                            likes.RemoveAll(o => o.Id == user.Id);
                        }

                        cachedWorkout.Likes = likes;
                        CacheService.SetWorkout(cachedWorkout);
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Hoppsan!",
                        "Det gick inte att ändra gilla-status just nu. Försök igen om ett tag.", "OK");
                }
            }
        }

        /// <summary>
        /// Marks the item as commented, bumps its count and appends a comment built locally from
        /// the current time and the cached person's name. The new comment gets no CommentId and no
        /// user id.
        /// </summary>
        private async Task CommentWorkout(CommentParam param)
        {
            param.Item.HasOwnComment = true;
            param.Item.CommentsCount++;
            param.Item.WorkoutComments.Add(new WorkoutComment()
            {
                DateTime = DateTime.Now,
                Comment = param.Text,
                User = new DalmedorUser()
                {
                    Name = CacheService.GetPerson().FirstNameLastName
                }
            });
            OnPropertyChanged(nameof(HasOwnComment));
            OnPropertyChanged(nameof(CommentsCount));
            OnPropertyChanged(nameof(WorkoutComments));
        }

        private async Task ShowComments(FeedItem item)
        {
            // Replaces the shown comments with the full Comments list, so Comments must not be
            // null here. HasMoreComments then becomes false because every comment is now visible.
            item.WorkoutComments.Clear();
            foreach (var comment in item.Comments)
            {
                item.WorkoutComments.Add(comment);
            }

            item.HasMoreComments = false;
            OnPropertyChanged(nameof(WorkoutComments));
            OnPropertyChanged(nameof(HasMoreComments));
        }
        
        /// <summary>
        /// Bundles the target item with the comment text because a Command passes only one
        /// parameter.
        /// </summary>
        public class CommentParam
        {
            public FeedItem Item { get; set; }
            public string Text { get; set; }
        }
    }
}
