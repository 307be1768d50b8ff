/*
 * Holds one forum post as data, plus two bindable commands that like or flag it. Each command asks
 * for confirmation where needed and calls ApiService only when the device reports internet access.
 * It changes local state only after the server call returns true, then calls OnPropertyChanged by
 * hand so bound views refresh. On failure it shows an alert and leaves the state as it was.
 */
using dalmedor.Services;
using dalmedor.ViewModels;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using System;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace dalmedor.Models.Forum
{
    public class ForumPost : BaseViewModel
    {
        public const string CommentTypeText = "text";
        public int Id { get; set; }
        public DateTime CreatedAt { get; set; }
        public string MessageText { get; set; }
        public int ForumThreadId { get; set; }
        public int CreatorUserId { get; set; }
        public DalmedorUser CreatorUser { get; set; }
        public bool Hide { get; set; }
        public DateTime? EditedAt { get; set; }
        public bool Edited { get; set; }
        public int InReplyToForumPostId { get; set; }
        public int LikeCount { get; set; }
        public string PostImageName { get; set; }
        public Image PostImage { get; set; }
        public List<int> Replies { get; set; }
        public bool LikedByQueryingUser { get; set; }
        public bool FlaggedByQueryingUser { get; set; }
        /// <summary>
        /// True only while the post is under an hour old by the local clock and the current user
        /// wrote it; e.g. a post created at 10:15 is editable at 11:00, where the cutoff is 10:00,
        /// but not at 11:20.
        /// </summary>
        public bool IsEditable { get => CreatedAt > DateTime.Now.AddHours(-1) && CreatorUserId == Person.GetUserDalmedorId(); }
        public bool IsUnread { get; set; }
        public bool IsTouched { get; set; }
        public int ReplyLevel { get; set; }
        public int PostNumber { get; set; }
        /// <summary>
        /// A new Command is built on every read, and the command parameter must be a ForumPost
        /// because it is cast directly.
        /// </summary>
        public ICommand LikeCommand => new Command(async param => await LikeForumPost((ForumPost)param));
        public ICommand FlagCommand => new Command(async param => await FlagForumPost((ForumPost)param));

        /// <summary>
        /// Reads the liked state from post but sends this instance's Id and updates this instance's
        /// fields, so the parameter is expected to be this same post.
        /// </summary>
        private async Task LikeForumPost(ForumPost post)
        {
            try { HapticFeedback.Perform(HapticFeedbackType.Click); } catch { }

            var isLiked = !post.LikedByQueryingUser;

            // Liking goes ahead at once; removing a like needs a confirming answer, and declining
            // leaves everything unchanged.
            if (isLiked || await Application.Current.MainPage.DisplayAlert("Sluta gilla?", "Du gillar det här inlägget. Vill du ta bort din gillamarkering?", "Ja, ta bort", "Nej, behåll"))
            {
                var sendToServer = Connectivity.NetworkAccess == NetworkAccess.Internet;
                // The && short-circuits, so without internet the API is never called and
                // sendToServer stays false.
                sendToServer = sendToServer && await ApiService.ToggleLikeAsync(Id, Person.GetUserDalmedorId(), (int)Enumerations.ItemType.ForumPost);

                if (sendToServer)
                {
                    // Counts change only after the server succeeds; e.g. a LikeCount of 4 becomes
                    // 5 on like, or 3 on unlike.
                    LikeCount += isLiked ? 1 : -1;
                    LikedByQueryingUser = isLiked;
                    OnPropertyChanged(nameof(LikeCount));
                    OnPropertyChanged(nameof(LikedByQueryingUser));
                }
                else
                    await Application.Current.MainPage.DisplayAlert("Hoppsan!", "Det gick inte att ändra gilla-status just nu. Försök igen om ett tag.", "OK");
            }
        }

        private async Task FlagForumPost(ForumPost post)
        {
            try { HapticFeedback.Perform(HapticFeedbackType.Click); } catch { }

            // Flagging is one-way: an already flagged post only gets an alert, and there is no way
            // to unflag.
            if (post.FlaggedByQueryingUser)
            {
                await Application.Current.MainPage.DisplayAlert("Du har redan flaggat det här inlägget", null, "OK");
                return;
            }

            if (await Application.Current.MainPage.DisplayAlert("Flagga inlägg", "Vill du flagga det här inlägget som olämpligt?", "Ja", "Nej"))
            {
                var sendToServer = Connectivity.NetworkAccess == NetworkAccess.Internet;

                sendToServer = sendToServer && await ApiService.FlagForumPostAsync(Id);

                if (sendToServer)
                {
                    FlaggedByQueryingUser = true;
                    OnPropertyChanged(nameof(FlaggedByQueryingUser));
                }
                else
                    await Application.Current.MainPage.DisplayAlert("Hoppsan!", "Det gick inte att flagga inlägget just nu. Försök igen om ett tag.", "OK");
            }
        }
    }
}
