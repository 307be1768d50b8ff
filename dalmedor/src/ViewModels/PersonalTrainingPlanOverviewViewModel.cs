/*
 * Loads one of the user's personal training plans by id and exposes its dates, current week and
 * display flags for a Xamarin.Forms page, raising property-change notifications by hand because
 * the properties are plain auto-properties. The constructor starts GetPlan without awaiting it, so
 * IsReady stays false until the backend reply has been handled. Picking a new start date runs
 * DateSelected, which asks the backend to reschedule and shows an updated notice for four seconds.
 * The delete command confirms through an action sheet, calls the backend, shows a deleted notice
 * and navigates back four seconds later.
 */
using System;
using dalmedor.Models;
using dalmedor.Models.TrainingPlans;
using dalmedor.Services;
using dalmedor.Utils;
using System.Windows.Input;
using Xamarin.Forms;

namespace dalmedor.ViewModels
{
    public class PersonalTrainingPlanOverviewViewModel : BaseViewModel
    {
        public int PersonalPlanId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int CurrentWeek { get; set; }
        public PersonalTrainingPlan PersonalTrainingPlan { get; set; }
        /// <summary>
        /// Each read builds a new Command that reads PersonalPlanId and CurrentWeek when it runs,
        /// so it always navigates with the values current at tap time.
        /// </summary>
        public ICommand ShowCurrentWeekCommand
        {
            get
            {
                return new Command(() =>
                {
                    Shell.Current.GoToAsync($"TrainingPlanWeek?planId={PersonalPlanId}&week={CurrentWeek}");
                });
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

        public ICommand DeletePersonalTrainingPlan
        {
            get
            {
                // DeletePlan is async void, so the command returns at its first await while the
                // dialog and backend call continue.
                return new Command(DeletePlan);
            }
        }

        public bool IsReady { get; set; }
        public bool IsDateChangeAllowed { get; set; }
        public bool IsChangeDateInfoVisible { get; set; }
        public bool IsUpdatedVisible { get; set; }
        public bool IsDeletedVisible { get; set; }

        public PersonalTrainingPlanOverviewViewModel(int id)
        {
            // A negative id leaves every property at its default and never loads, so IsReady stays
            // false.
            if (id < 0) { return; }

            PersonalPlanId = id;

            CurrentWeek = 1;
            IsDateChangeAllowed = false;
            IsChangeDateInfoVisible = false;
            IsUpdatedVisible = false;
            IsDeletedVisible = false;
            IsReady = false;

            // Returns before the plan arrives; GetPlan finishes later and notifies the page.
            GetPlan();
        }

        private async void GetPlan()
        {
            // Skips the fetch when the plan with this id is already loaded; IsReady is still set
            // and notified at the end.
            if (PersonalTrainingPlan == null || PersonalTrainingPlan.Id != PersonalPlanId)
            {
                PersonalTrainingPlan = await ApiService.GetMyTrainingPlanAsync(PersonalPlanId);

                // An Id of 0 is treated as a failed response: the alert is shown and IsReady is
                // set so the page stops waiting, but no dates or flags change.
                if (PersonalTrainingPlan.Id == 0)
                {
                    await Shell.Current.DisplayAlert(TextUtils.Translate("TechErr"), TextUtils.Translate("ServerUnavailable"), TextUtils.Translate("Ok")).ConfigureAwait(false);
                    IsReady = true;
                    OnPropertyChanged(nameof(IsReady));
                    return;
                }

                // Without both dates, StartDate, EndDate, CurrentWeek and the date-change flags
                // keep their constructor values.
                if (PersonalTrainingPlan.FirstDay != null && PersonalTrainingPlan.LastDay != null)
                {
                    StartDate = PersonalTrainingPlan.FirstDay.Value;
                    EndDate = PersonalTrainingPlan.LastDay.Value;

                    // Comparing with tomorrow and yesterday at midnight makes both ends inclusive
                    // for date-only values: the week is computed only while today lies within the
                    // plan, otherwise CurrentWeek stays 1.
                    if (StartDate < DateTime.Today.AddDays(1) && EndDate > DateTime.Today.AddDays(-1))
                    {
                        // Backs up to the start of the calendar week holding StartDate, using
                        // IsoDayOfWeek as a 0-based offset.
                        var weekStart = StartDate.AddDays(-TimeUtils.IsoDayOfWeek(StartDate));
                        // Example: weekStart is day 0 and today is day 9: (9 + 1) / 7 = 1.43,
                        // ceiling 2. Today equal to weekStart gives 1 / 7, ceiling 1.
                        CurrentWeek = (int) Math.Ceiling(((DateTime.Today - weekStart).TotalDays + 1) / 7);
                    }

                    // Date changes are allowed for free plans, or for paid plans whose Created is
                    // later than seven days before today.
                    IsDateChangeAllowed = PersonalTrainingPlan.Plan.PriceInclVat == 0 || (PersonalTrainingPlan.Created != null && PersonalTrainingPlan.Created.Value > DateTime.Today.AddDays(-7));
                    // The explanatory text appears only for paid plans still inside that seven-day
                    // window, not for free plans.
                    IsChangeDateInfoVisible = IsDateChangeAllowed && PersonalTrainingPlan.Plan.PriceInclVat != 0;

                    OnPropertyChanged(nameof(StartDate));
                    OnPropertyChanged(nameof(EndDate));
                    OnPropertyChanged(nameof(IsDateChangeAllowed));
                    OnPropertyChanged(nameof(IsChangeDateInfoVisible));
                    OnPropertyChanged(nameof(ShowCurrentWeekCommand));
                }
             }

            IsReady = true;
            OnPropertyChanged(nameof(PersonalTrainingPlan));
            OnPropertyChanged(nameof(IsReady));
        }

        private async void DateSelected(DateTime date)
        {
            // Dates earlier than this fixed cutoff, parsed with Swedish culture, are ignored.
            DateTime.TryParse("2020-01-01", System.Globalization.CultureInfo.CreateSpecificCulture("sv-SE"), System.Globalization.DateTimeStyles.None, out var unacceptableDate);
            
            // FirstDay must have a value here, or .Value throws.
            if (date < unacceptableDate || date.Equals(PersonalTrainingPlan.FirstDay.Value))
            {
                //Same date or unacceptable date selected, nothing to do
                return;
            }

            //Indicate to user that request is being processed
            IsReady = false;
            OnPropertyChanged(nameof(IsReady));

            //Call backend
            var updatedPersonalPlan = await ApiService.UpdatePersonalTrainingPlanStartDateAsync(PersonalTrainingPlan, Person.GetUser().Id, Person.GetUser().Email, date);

            //Indicate that we're done
            IsReady = true;
            OnPropertyChanged(nameof(IsReady));

            // IsReady is already back to true, so the alert shows over a ready page.
            if (updatedPersonalPlan == null)
            {
                //Not possible, most likely because 1) Not enough days left before race day to start the plan, or 2) TP has ended, or 3)backend and/or database is down
                await Shell.Current.DisplayAlert(TextUtils.Translate("AlertHeader_TrainingPlan_UpdateFailed"), TextUtils.Translate("ServerUnavailable"), TextUtils.Translate("Ok"));
                return;
            }
            
            //Refresh plan on screen with response from backend
            PersonalTrainingPlan = updatedPersonalPlan;
            // Only StartDate and EndDate are refreshed from the reply; CurrentWeek and the
            // date-change flags keep the values set in GetPlan.
            if (PersonalTrainingPlan.FirstDay != null && PersonalTrainingPlan.LastDay != null)
            {
                StartDate = PersonalTrainingPlan.FirstDay.Value;
                EndDate = PersonalTrainingPlan.LastDay.Value;
                OnPropertyChanged(nameof(StartDate));
                OnPropertyChanged(nameof(EndDate));
            }

            //Show info to user that plan has been re-scheduled (and quietly disappear again after a few seconds)
            IsUpdatedVisible = true;
            OnPropertyChanged(nameof(IsUpdatedVisible));

            // Returning false stops the timer after its first tick, so the notice is hidden once.
            Device.StartTimer(TimeSpan.FromSeconds(4), () =>
            {
                IsUpdatedVisible = false;
                OnPropertyChanged(nameof(IsUpdatedVisible));
                return false;
            });
        }

        private async void DeletePlan()
        {
            // The translated labels are kept so the answer can be compared with them, because
            // DisplayActionSheet returns the text of the chosen button.
            var yes = TextUtils.Translate("AlertYes_TrainingPlan_Leave");
            var no = TextUtils.Translate("AlertNo_TrainingPlan_Leave");

            // Free plans (price 0) get a different warning than paid ones. No cancel button is
            // passed; yes is the destruction button and no a plain one.
            var result = await Shell.Current.DisplayActionSheet(PersonalTrainingPlan.Plan.PriceInclVat == 0 ? TextUtils.Translate("AlertText_TrainingPlan_LeaveFree") : TextUtils.Translate("AlertText_TrainingPlan_LeavePayed"), null, yes, no);

            if (result == yes)
            {
                IsReady = false;
                OnPropertyChanged(nameof(IsReady));

                var isOk = await ApiService.DeletePersonalTrainingPlan(PersonalTrainingPlan, Person.GetUser().Id, Person.GetUser().Email);

                // On failure the alert appears, yet the deleted notice and the navigation back
                // below still run.
                if (!isOk)
                {
                    await Shell.Current.DisplayAlert(TextUtils.Translate("AlertHeader_TrainingPlan_DeleteFailed"), TextUtils.Translate("ServerUnavailable"), TextUtils.Translate("Ok")).ConfigureAwait(false);
                }

                IsReady = true;
                OnPropertyChanged(nameof(IsReady));

                IsDeletedVisible = true;
                OnPropertyChanged(nameof(IsDeletedVisible));

                // Four seconds later the notice hides and Shell goes up one level; returning false
                // makes the timer fire only once.
                Device.StartTimer(TimeSpan.FromSeconds(4), () =>
                {
                    IsDeletedVisible = false;
                    OnPropertyChanged(nameof(IsDeletedVisible));

                    Shell.Current.GoToAsync($"..");

                    return false;
                });
            }
        }
    }
}
