/*
 * Shows a user's profile: the user record, up to ten workouts from offset 0 marked where a new
 * year or month begins, and a follow state. Everything is loaded synchronously in the constructor.
 * The follow toggle reloads the profile by navigating to it again.
 */
using dalmedor.Models;
using dalmedor.Services;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using System;

namespace dalmedor.ViewModels
{
    public class UserViewModel : BaseViewModel
    {
        #region Public properties

        public int DalmedorUserId { get; set; }
        public bool IsOwner { get; set; }

        /// <summary>
        /// Both start at the current year and month, so a workout is marked only when its year or
        /// month differs from the previous workout's, or from now for the first workout.
        /// </summary>
        private int CurrentYear = DateTime.Now.Year;
        private int CurrentMonth = DateTime.Now.Month;
        public string UserAvatar { get; set; }
        public DalmedorUser User { get; set; }
        public bool IsFollower { get; set; }
        public string FollowText { get; set; }
        public List<WorkoutLight> UserWorkouts { get; set; }

        public ICommand ShowWorkoutSelected
        {
            get
            {
                return new Command(
                    (object param) =>
                    {
                        // A parameter that does not parse leaves workoutId at 0, which is still
                        // passed to the workout page.
                        int.TryParse((string)param, out var workoutId);
                        _ = Shell.Current.GoToAsync($"{nameof(Views.WorkoutDisplayPage)}?workoutId={workoutId}");
                    });
            }
        }

        #endregion

        public UserViewModel(int userId)
        {
            DalmedorUserId = CacheService.GetPerson()?.DalmedorId ?? 0;
            IsOwner = DalmedorUserId == userId;
            User = ApiService.GetDalmedorUser(userId);
            var workouts = ApiService.GetUserWorkouts(userId, 0, 10);
            foreach (var workout in workouts)
            {
                if (workout.DateTime.Year != CurrentYear)
                {
                    workout.NewYear = true;
                    CurrentYear = workout.DateTime.Year;
                }
                // Months are compared by number alone, so a workout in the same month of a
                // different year gets NewYear but not NewMonth.
                if (workout.DateTime.Month != CurrentMonth)
                {
                    workout.NewMonth = true;
                    CurrentMonth = workout.DateTime.Month;
                }
            }
            UserWorkouts = workouts;
            IsFollower = ApiService.GetIsFollower(DalmedorUserId, userId);

            FollowText = IsFollower ? "Du följer" : "Följ";

            FollowCommand = new Command(() => Like());
        }

        private async void Like()
        {
            bool doChange = !IsFollower;
            if (!doChange)
            {
                // The accept button keeps the follow, so the result is negated: only choosing the
                // second button leads to an unfollow.
                doChange = !(await Application.Current.MainPage.DisplayAlert("Sluta följa?", "Du följer den här personen. Vill du sluta med det?", "Nej, fortsätt följa", "Ja, sluta följa"));
            }
            if (doChange)
            {
                var success = await ApiService.SetFollowerAsync(DalmedorUserId, User.Id, !IsFollower);
                if (success)
                {
                    IsFollower = !IsFollower;
                    // A random rnd value makes each navigation query distinct while it returns to
                    // the same user's page.
                    await Shell.Current.GoToAsync($"../{nameof(Views.UserPage)}?userId={User.Id}&rnd={new Random().Next()}");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Hoppsan!", "Det gick inte att ändra följar-status just nu. Försök igen om ett tag.", "OK");
                }
            }
        }

        public System.Windows.Input.ICommand FollowCommand { get; set; }
    }
}
