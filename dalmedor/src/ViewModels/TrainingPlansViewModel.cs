/*
 * Drives a two-tab screen of training plans: the user's own plans with today's session, and the
 * plans of every active organization, which can be filtered by race distance. Each tab loader
 * first flips the visibility flags and then returns early if its list is already loaded, unless
 * forced, so switching tabs reuses earlier results. GetAllPlans keeps the complete list in a
 * private field, and Filter rebuilds the public list from it and recomputes the organization group
 * markers. The loaders are async void and report progress only through IsLoading and the other
 * flags.
 */
using dalmedor.Models;
using dalmedor.Models.TrainingPlans;
using dalmedor.Services;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.CommunityToolkit;
using System;
using Newtonsoft.Json.Linq;

namespace dalmedor.ViewModels
{
    public class TrainingPlansViewModel : BaseViewModel
    {
        private const string todaysTrainingHeadingText = "Träningsprogram";

        #region Public properties
        /// <summary>
        /// Each get returns a new Command. Parameter "0" switches to the own-plans tab and "1" to
        /// the all-plans tab, and each loads only when the other tab is currently shown, so tapping
        /// the tab already active does nothing.
        /// </summary>
        public ICommand SliderCommand
        {
            get
            {
                return new Command(
                    (object param) =>
                    {
                        if (param.ToString() == "0")
                        {
                            // Mina träningsprogram
                            if (IsAllPlansVisible)
                                GetMyPlans(force: false);
                        }
                        else if (param.ToString() == "1")
                        {
                            // Alla träningsprogram
                            if (IsMyPlansVisible)
                                GetAllPlans(force: false);
                        }
                    });
            }
        }

        /// <summary>
        /// Pull-to-refresh always reloads the own plans, bypassing the early return for an already
        /// loaded list.
        /// </summary>
        public Command RefreshProgramsCommand
        {
            get
            {
                return new Command(
                    (object o) =>
                    {
                        GetMyPlans(force: true);
                    }
                    );
            }
        }

        public List<PersonalTrainingPlan> MyTrainingPlans { get; set; }
        public List<TrainingPlan> AllTrainingPlans { get; set; }
        public PersonalTrainingPlanEntity TrainingDetails { get; set; }

        public bool IsMyPlansVisible { get; set; }
        public bool IsAllPlansVisible { get; set; }
        public bool IsLoading { get; set; }
        public bool IsProgramsRefreshing { get; set; }
        public bool IsProgramsRefreshEnabled { get; set; }
        public bool IsTrainingDetailsVisble { get; set; }

        public List<string> FilterPickerItems { get; set; }
        public int FilterPickerIndex { get; set; }

        /// <summary>
        /// Applies the filter for whatever index the picker is bound to at the moment the command
        /// runs.
        /// </summary>
        public ICommand FilterSelectedCommand
        {
            get
            {
                return new Command(
                    () =>
                    {
                        Filter(FilterPickerIndex);
                    });
            }
        }

        #endregion

        private List<TrainingPlan> allTrainingPlans { get; set; }

        public TrainingPlansViewModel()
        {
            FilterPickerIndex = 0;
            IsProgramsRefreshEnabled = false;
            IsLoading = true;

            GetMyPlans(force: false);
        }

        /// <summary>
        /// Fetches all personal plans. For each plan whose first-to-last day range contains today,
        /// it loads today's planned day from CacheService and copies its steps into TodaysTraining.
        /// </summary>
        public async void GetMyPlans(bool force = false)
        {
            IsMyPlansVisible = true;
            IsAllPlansVisible = false;
            OnPropertyChanged(nameof(IsMyPlansVisible));
            OnPropertyChanged(nameof(IsAllPlansVisible));
            // Returns with the list unchanged when it already has items and force is false; a null
            // or empty list always leads to a fetch.
            if (!force && MyTrainingPlans?.Count > 0)
                return;

            IsProgramsRefreshEnabled = false;
            IsTrainingDetailsVisble = false;
            IsLoading = true;
            OnPropertyChanged(nameof(IsLoading));
            OnPropertyChanged(nameof(IsProgramsRefreshEnabled));

            MyTrainingPlans = await ApiService.GetMyTrainingPlansAsync();

            foreach (PersonalTrainingPlan trainingPlan in MyTrainingPlans)
            {
                trainingPlan.TodaysTraining = new List<PersonalTrainingPlanEntity>();
                if (trainingPlan.FirstDay.HasValue && trainingPlan.FirstDay.Value.Date <= DateTime.Today && trainingPlan.LastDay.HasValue && trainingPlan.LastDay.Value.Date >= DateTime.Today)
                {
                    // dayIx is the zero-based day within the plan: a plan whose first day was 10
                    // days ago gives dayIx 10 and a heading reading day 11 of the plan's
                    // TotalDayCount.
                    var dayIx = (DateTime.Today - trainingPlan.FirstDay.Value.Date).Days;
                    var trainingDay = await CacheService.GetPlannedTraining(trainingPlan.Id, dayIx);
                    // Today's steps are shown only when exactly one planned day comes back;
                    // otherwise TodaysTraining stays empty and no heading is set.
                    if (trainingDay.Count == 1)
                    {
                        foreach (var step in trainingDay[0].SubEntities)
                        {
                            // Container steps get totals from their sub-steps, but unlike the week
                            // view this uses the midpoint of the rep range and adds no rest. Reps
                            // 4 to 7 count as 5.5, so 1000 m gives 5500 m, and each sub-step's To
                            // value is multiplied as stored, even when zero.
                            if (step.DistanceFrom == 0 && step.DurationFrom == 0)
                            {
                                double distanceAccumulatedFrom = 0;
                                double distanceAccumulatedTo = 0;
                                double durationAccumulatedFrom = 0;
                                double durationAccumulatedTo = 0;
                                for (int i = 0; i < step.SubEntities.Count; i++)
                                {
                                    var subStep = step.SubEntities[i];
                                    double reps = subStep.RepsCountFrom > 1 ? subStep.RepsCountFrom : 1;
                                    reps = subStep.RepsCountTo > reps ? (reps + subStep.RepsCountTo) / 2 : reps;
                                    distanceAccumulatedFrom += (subStep.DistanceFrom * reps);
                                    distanceAccumulatedTo += (subStep.DistanceTo * reps);
                                    durationAccumulatedFrom += (subStep.DurationFrom * reps);
                                    durationAccumulatedTo += (subStep.DurationTo * reps);
                                }
                                step.DistanceFrom = distanceAccumulatedFrom;
                                step.DistanceTo = distanceAccumulatedTo;
                                step.DurationFrom = durationAccumulatedFrom;
                                step.DurationTo = durationAccumulatedTo;
                            }
                            step.IsMoreMenuVisible = true;
                            trainingPlan.TodaysTraining.Add(step);
                        }
                        trainingPlan.TodaysTrainingHeadingText = $"{todaysTrainingHeadingText} –\u00A0dag {dayIx + 1} av {trainingPlan.Plan.TotalDayCount}";
                    }
                }
            }

            IsLoading = false;
            IsMyPlansVisible = true;
            IsProgramsRefreshEnabled = true;
            IsProgramsRefreshing = false;
            OnPropertyChanged(nameof(IsProgramsRefreshing));
            OnPropertyChanged(nameof(MyTrainingPlans));
            OnPropertyChanged(nameof(IsProgramsRefreshEnabled));
            OnPropertyChanged("TodaysTrainingHeadingText");
            OnPropertyChanged(nameof(IsLoading));
        }

        public async void GetAllPlans(bool force = false)
        {
            IsMyPlansVisible = false;
            IsAllPlansVisible = true;
            OnPropertyChanged(nameof(IsMyPlansVisible));
            OnPropertyChanged(nameof(IsAllPlansVisible));
            if (!force && AllTrainingPlans?.Count > 0)
                return;

            IsLoading = true;
            OnPropertyChanged(nameof(IsLoading));

            // Plans are gathered into a local list that then becomes the unfiltered backing list,
            // and Filter always works from that list.
            var plans = new List<TrainingPlan>();
            // currentOrg persists across organizations and starts at 1, so IsNewOrg is true on the
            // first plan of each run with a new OrganizationId, except a leading run from
            // organization 1; ids 1, 1, 3 give false, false, true.
            var currentOrg = 1;
            var orgs = await ApiService.GetOrganizations();
            foreach (Organization org in orgs)
            {
                if (org.Active)
                {
                    var orgPlans = await ApiService.GetAvailableTrainingPlans(org.Id);
                    for (int i = 0; i < orgPlans.Count; i++)
                    {
                        orgPlans[i].OrgName = org.Name;
                        orgPlans[i].IsNewOrg = orgPlans[i].OrganizationId != currentOrg;
                        currentOrg = orgPlans[i].OrganizationId;
                    }
                    plans.AddRange(orgPlans);
                }
            }

            allTrainingPlans = plans;
            AllTrainingPlans = allTrainingPlans;

            IsLoading = false;
            // Filter's switch uses positions in this list, so the order of the items must match
            // its cases 0 to 4.
            FilterPickerItems = new List<string>
{
    "Alla",
    "5 km",
    "10 km",
    "Halvmaraton",
    "Maraton"
};
            FilterPickerIndex = 0;

            OnPropertyChanged(nameof(AllTrainingPlans));
            OnPropertyChanged(nameof(FilterPickerItems));
            OnPropertyChanged(nameof(FilterPickerIndex));
            OnPropertyChanged(nameof(IsLoading));
        }

        /// <summary>
        /// Filters by TargetDistance: cases 1 and 2 need exactly 5000 or 10000, while half and full
        /// marathon accept any value strictly between 20000 and 22000 or between 40000 and 44000,
        /// so 21097 lands in case 3.
        /// </summary>
        public void Filter(int filterIx)
        {
            switch (filterIx)
            {
                case 0:
                    AllTrainingPlans = allTrainingPlans;
                    break;
                case 1:
                    AllTrainingPlans = allTrainingPlans.FindAll(plan => plan.TargetDistance is 5000);
                    break;
                case 2:
                    AllTrainingPlans = allTrainingPlans.FindAll(plan => plan.TargetDistance is 10000);
                    break;
                case 3:
                    AllTrainingPlans = allTrainingPlans.FindAll(plan => plan.TargetDistance > 20000 && plan.TargetDistance < 22000);
                    break;
                case 4:
                    AllTrainingPlans = allTrainingPlans.FindAll(plan => plan.TargetDistance > 40000 && plan.TargetDistance < 44000);
                    break;
                // An index outside 0 to 4 leaves AllTrainingPlans as it was and raises no
                // notifications.
                default:
                    filterIx = 0;
                    return;
            }

            // Filtering drops plans, so the group markers are recomputed on the filtered list with
            // the same rule as GetAllPlans.
            int currentOrg = 1;
            for (int i = 0; i < AllTrainingPlans.Count; i++)
            {
                AllTrainingPlans[i].IsNewOrg = AllTrainingPlans[i].OrganizationId != currentOrg;
                currentOrg = AllTrainingPlans[i].OrganizationId;
            }

            OnPropertyChanged(nameof(AllTrainingPlans));
            OnPropertyChanged(nameof(FilterPickerIndex));
        }
    }
}
