/*
 * Prepares one workout for display from the cache, with flags for map and charts, ownership, the
 * current user's like, and a follower flag between the workout's owner and the current user. If
 * the workout cannot be loaded, the constructor alerts, navigates back and returns early, leaving
 * Workout and LikeCommand unset. Liking calls the API, updates the cached copy's like list and
 * reopens the page.
 */
using dalmedor.Models;
using dalmedor.Services;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.CommunityToolkit;
using dalmedor.Models.TrainingPlans.Enums;
using dalmedor.Models.TrainingPlans;

namespace dalmedor.ViewModels
{
    public class WorkoutDisplayViewModel : BaseViewModel
    {
        #region Public properties

        public int DalmedorUserId { get; set; }
        public string UserAvatar { get; set; }

        public Workout Workout { get; set; }

        public bool HasMap { get; set; }
        public bool HasCharts { get; set; }
        public bool MyWorkout { get; set; }
        public bool MeLike { get; set; }
        public bool IsFriend { get; set; }
        public string LikeText => MeLike == true ? "Du gillar" : "Gilla";


        #endregion

        #region Public methods

        public WorkoutDisplayViewModel(int workoutId)
        {
            DalmedorUserId = Person.GetUserDalmedorId();
            UserAvatar = $"{ApiService.DalmedorUrl}/Files/avatar_100/avatar_{DalmedorUserId}.jpg";

            var workout = CacheService.GetWorkout(workoutId, 120);
            // A workout whose id differs from the requested one is treated as missing; the alert
            // and the back navigation are not awaited.
            if (workout == null || workout.WorkoutId != workoutId)
            {
                Page page = (Page)Shell.Current;
                page.DisplayAlert("Träningspasset kunde inte laddas in", "Något gick fel när träningspasset skulle hämtas. Det kan vara problem att nå servern just nu eller passet kanske har raderats.", "OK");
                Shell.Current.GoToAsync("..");
                return;
            }
            if (string.IsNullOrWhiteSpace(workout.Name) && workout.Sport != null)
            {
                workout.Name = workout.Sport.Name;
            }
            // A map needs both the HasMap flag and activity data, while charts need only activity
            // data.
            HasMap = workout.HasMap && workout.ActivityDataId != 0;
            HasCharts = workout.ActivityDataId != 0;
            MyWorkout = DalmedorUserId == workout.UserId;
            var meLike = false;
            // Likes holds users, matched by Id against the current user's id.
            foreach (var like in workout.Likes)
            {
                if (like.Id == DalmedorUserId)
                {
                    meLike = true;
                    break;
                }
            }
            MeLike = meLike;
            Workout = workout;

            IsFriend = ApiService.GetIsFollower(Workout.UserId, DalmedorUserId);

            LikeCommand = new Command(Like);
        }

        private async void Like()
        {
            bool doChange = !MeLike;
            if (!doChange)
            {
                // Here the accept button removes the like, so the dialog result is used as is.
                doChange = await Application.Current.MainPage.DisplayAlert("Sluta gilla?", "Du gillar det här passet. Vill du ta bort din gillamarkering?", "Ja, ta bort", "Nej, behåll");
            }
            if (doChange)
            {
                var success = await ApiService.ToggleLikeAsync(Workout.WorkoutId, DalmedorUserId, 7);
                if (success)
                {
                    MeLike = !MeLike;
                    // The local like list is patched instead of refetched: the cached jogger is
                    // added, or every entry with that jogger's Id is removed. The workout is then
                    // stored back before the page is reopened.
                    var likes = Workout.Likes;
                    var user = CacheService.GetJogger();
                    if (MeLike)
                    {
                        likes.Add(user);
                    }
                    else
                    {
                        likes.RemoveAll(o => o.Id == user.Id);
                    }
                    Workout.Likes = likes;
                    CacheService.SetWorkout(Workout);
                    await Shell.Current.GoToAsync($"../{nameof(Views.WorkoutDisplayPage)}?workoutId={Workout.WorkoutId}");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Hoppsan!", "Det gick inte att ändra gilla-status just nu. Försök igen om ett tag.", "OK");
                }
            }
        }

        public System.Windows.Input.ICommand LikeCommand { get; set; }


        #endregion
    }
}
