/*
 * Shows a training plan the user does not yet have, with a chosen start date and the end date that
 * follows from it. GetPlan, started from the constructor without awaiting, loads the plan, places
 * it to end on its default target date if it has one or else to start today, and picks the follow
 * or buy button. BuyPlan either creates a personal plan on the backend for free plans or opens the
 * web shop for paid ones. DateSelected moves the start and recomputes the end.
 */
using dalmedor.Models;
using dalmedor.Models.TrainingPlans;
using dalmedor.Services;
using dalmedor.Utils;
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace dalmedor.ViewModels
{
    public class TrainingPlanOverviewViewModel : BaseViewModel
    {
        public int PlanId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public TrainingPlan TrainingPlan { get; set; }
        public string ExampleHeading { get; set; }
        public ICommand ShowExampleCommand
        {
            get
            {
                return new Command(() =>
                {
                    Shell.Current.GoToAsync($"TrainingPlanWeek?planId={PlanId}&week=0");
                });
            }
        }

        public ICommand BuyPlanCommand
        {
            get
            {
                return new Command(BuyPlan);
            }
        }
        
        public ICommand DateSelectedCommand
        {
            get
            {
                return new Command(o =>
                {
                    // The command parameter must be a DateTime; any other type makes the cast
                    // throw.
                    DateSelected((DateTime)o);
                });
            }
        }

        public bool IsReady { get; set; }
        public string ShopUrl { get; set; }
        public bool IsBuyButtonVisible { get; set; }
        public bool IsFollowButtonVisible { get; set; }
        public bool IsFollowingVisible { get; set; }
        
        public TrainingPlanOverviewViewModel(int id)
        {
            IsReady = false;

            // A negative id leaves IsReady false and nothing is loaded.
            if (id < 0) { return; }

            PlanId = id;
            StartDate = DateTime.Today;
            EndDate = StartDate;

            GetPlan();
        }

        private async void GetPlan()
        {
            if (TrainingPlan == null || TrainingPlan.Id != PlanId)
            {
                TrainingPlan = await ApiService.GetTrainingPlanAsync(PlanId);
                
                if (TrainingPlan.DefaultTargetDate != null)
                {
                    // Example: with a target day X and TotalDayCount 84, the start is X - 83 and
                    // the end below is start + 83 = X, both days inclusive.
                    StartDate = TrainingPlan.DefaultTargetDate.Value.AddDays(-TrainingPlan.TotalDayCount+1);
                }                
                EndDate = StartDate.AddDays(TrainingPlan.TotalDayCount-1);
            }

            // IsFreeOfCharge alone decides which button shows.
            IsFollowButtonVisible = TrainingPlan.IsFreeOfCharge;
            IsBuyButtonVisible = !IsFollowButtonVisible;
            
            IsReady = true;
            OnPropertyChanged(nameof(StartDate));
            OnPropertyChanged(nameof(EndDate));
            OnPropertyChanged(nameof(IsFollowButtonVisible));
            OnPropertyChanged(nameof(IsBuyButtonVisible));
            OnPropertyChanged(nameof(TrainingPlan));
            OnPropertyChanged(nameof(ShopUrl));
            OnPropertyChanged(nameof(IsReady));
        }

        private async void BuyPlan()
        {
            // The visible button doubles as the mode switch: free plans are followed in the app,
            // paid ones go to the shop.
            if (IsFollowButtonVisible)
            {
                //Take the user to our own app, to follow a free training plan

                //Indicate to user that request is being processed
                IsReady = false;
                OnPropertyChanged(nameof(IsReady));

                // The new personal plan starts on the StartDate currently selected.
                var createdPersonalPlan = await ApiService.CreatePersonalTrainingPlanAsync(
                    PlanId, Person.GetUser().Email, StartDate);

                //Indicate that we're done
                IsReady = true;
                OnPropertyChanged(nameof(IsReady));

                if (createdPersonalPlan == null)
                {
                    await Shell.Current.DisplayAlert(
                        TextUtils.Translate("AlertHeader_TrainingPlan_CreateFailed"),
                        TextUtils.Translate("AlertText_TrainingPlan_CreateFailed"),
                        TextUtils.Translate("Ok"));
                    return;
                }

                // On success the follow button is replaced by the following notice.
                IsFollowButtonVisible = false;
                IsFollowingVisible = true;
                OnPropertyChanged(nameof(IsFollowButtonVisible));
                OnPropertyChanged(nameof(IsFollowingVisible));

            }
            else
            { 
                //Go to paid training plan page in the web shop, starting on the selected start date
                await Browser.OpenAsync($"https://www.plans-shop.example/traningsprogram/?progid={PlanId}&progemail={Person.GetUser().Email}&progstart={StartDate.ToString("yyyy-MM-dd")}", BrowserLaunchMode.External);

                // After opening the external browser with plan id, email and a yyyy-MM-dd start
                // date, the page goes back one level.
                await Shell.Current.GoToAsync("..");
            }
        }

        private void DateSelected(DateTime date)
        {
            StartDate = date;
            // Needs TrainingPlan loaded. The end stays TotalDayCount - 1 days after the chosen
            // start, e.g. day X + 83 for an 84-day plan.
            EndDate = StartDate.AddDays(TrainingPlan.TotalDayCount - 1);

            OnPropertyChanged(nameof(StartDate));
            OnPropertyChanged(nameof(EndDate));
        }
    }
}
