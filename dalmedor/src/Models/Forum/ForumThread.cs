/*
 * Holds one forum thread's data, plus a bindable command that toggles the user's subscription to
 * it. LastPostText and LastPostImageUrl read through LastPost with null propagation, so a thread
 * with no last post or image yields null. The toggle asks for confirmation only when unsubscribing
 * and calls ApiService only with internet access. It flips local state only after the server
 * returns true.
 */
using dalmedor.Services;
using dalmedor.ViewModels;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace dalmedor.Models.Forum
{
    public class ForumThread : BaseViewModel
    {
        public int Id { get; set; }
        public DateTime LastUpdated { get; set; }
        public int PostCount { get; set; }
        public short SiteId { get; set; }
        public int CategoryId { get; set; }
        public bool Blocked { get; set; }
        public string Title { get; set; }
        public long RaceId { get; set; }
        public string RaceName { get; set; }
        public long CreatorUserId { get; set; }
        public DateTime? UserReadDate { get; set; }
        public DalmedorUser CreatorUser { get; set; }
        public ForumPost LastPost { get; set; }
        public bool UnreadByQueryingUser { get; set; }
        public bool SubscribedByQueryingUser { get; set; }

        public string LastPostText => LastPost?.MessageText;
        public string LastPostImageUrl => LastPost?.PostImage?.Url;
        public string CategoryName { get; set; }
        public ICommand ToggleSubscribeCommand => new Command(async () => await ToggleSubscribe());

        private async Task ToggleSubscribe()
        {
            try { HapticFeedback.Perform(HapticFeedbackType.Click); } catch { }

            // Subscribing goes ahead at once; unsubscribing needs a confirming answer, and
            // declining does nothing.
            if(!SubscribedByQueryingUser || await Application.Current.MainPage.DisplayAlert("Sluta prenumerera?", "Du prenumererar på den här forumtråden. Vill du avsluta prenumerationen?", "Ja, avsluta", "Nej, behåll"))
            {
                var sendToServer = Connectivity.NetworkAccess == NetworkAccess.Internet;

                // Sends the desired new state, the negation of the current one; with no internet
                // the && skips the call entirely.
                sendToServer = sendToServer && await ApiService.SetForumThreadSubscribed(Id, !SubscribedByQueryingUser);

                if (sendToServer)
                {
                    // Flipped only after success, then announced by hand because the auto-property
                    // does not notify by itself.
                    SubscribedByQueryingUser = !SubscribedByQueryingUser;
                    OnPropertyChanged(nameof(SubscribedByQueryingUser));
                }
                else
                    await Application.Current.MainPage.DisplayAlert("Hoppsan!", "Det gick inte att ändra prenumerationen just nu. Försök igen om ett tag.", "OK");
            }
        }
    }
}
