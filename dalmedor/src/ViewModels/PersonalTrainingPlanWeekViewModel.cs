/*
 * Shows one week of a personal training plan at a time. GetPlan, started from the constructor
 * without awaiting, loads the plan, counts how many calendar weeks it spans, picks the week to
 * show, builds the week-picker labels and then calls GetDays. GetDays loads that week's days from
 * the backend, pads the first week with rest days, fills derived fields on each workout and
 * notifies the page. The previous, next and picker commands change WeekIx, a 1-based week index,
 * and call GetDays again, which does nothing until TrainingPlan is loaded.
 */
using dalmedor.Models;
using dalmedor.Models.TrainingPlans;
using dalmedor.Models.TrainingPlans.Enums;
using dalmedor.Services;
using dalmedor.Utils;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace dalmedor.ViewModels
{
    public class PersonalTrainingPlanWeekViewModel : BaseViewModel
    {
        public int PlanId { get; set; }
        public int WeekIx { get; set; }

        public PersonalTrainingPlan TrainingPlan { get; set; }
        public List<PersonalTrainingPlanEntity> TrainingPlanDays { get; set; }

        public int WeekNumber { get; set; }
        public int TotalWeeks { get; set; }
        public bool IsReady { get; set; }

        public ICommand PrevWeekCommand
        {
            get
            {
                return new Command(() =>
                {
                    // Keeps WeekIx in 1..TotalWeeks; before the plan loads TotalWeeks is 0, so the
                    // next command does nothing.
                    if (WeekIx > 1)
                    {
                        WeekIx--;
                        GetDays();
                    }
                });
            }
        }
        public ICommand NextWeekCommand
        {
            get
            {
                return new Command(() =>
                {
                    if (WeekIx < TotalWeeks)
                    {
                        WeekIx++;
                        GetDays();
                    }
                });
            }
        }

        public List<string> WeekPickerItems { get; set; }
        public int WeekPickerIndex { get; set; }
        public ICommand PlanWeekSelectedCommand
        {
            get
            {
                return new Command(() =>
                {
                    // The picker index is 0-based and WeekIx 1-based, so index 0 maps to week 1.
                    WeekIx = WeekPickerIndex + 1;
                    GetDays();
                });
            }
        }

        public double PrevWeekOpacity { get; set; }
        public double NextWeekOpacity { get; set; }

        public string TrainingPlanName { get; set; }
        public string UserAvatar => $"{ApiService.DalmedorUrl}/Files/avatar_100/avatar_{Person.GetUserDalmedorId()}.jpg";

        /// <summary>
        /// The default weekIx of 0 means GetPlan chooses the week.
        /// </summary>
        public PersonalTrainingPlanWeekViewModel(int planId, int weekIx = 0)
        {
            TrainingPlanDays = new List<PersonalTrainingPlanEntity>();

            PlanId = planId;
            WeekIx = weekIx;

            // Plan id 0 means nothing is loaded: the page is ready with an empty day list.
            if (planId == 0)
            {
                IsReady = true;
                return;
            }

            IsReady = false;
            GetPlan();
        }

        private async void GetPlan()
        {
            TrainingPlan = await ApiService.GetMyTrainingPlanAsync(PlanId);

            // On a missing plan or plan definition the alert is shown and IsReady stays false.
            if (TrainingPlan == null || TrainingPlan.Plan == null)
            {
                await Shell.Current.DisplayAlert("Oj, problem!", "Det går inte att få kontakt med databasen just nu. Försök igen om en stund.", "OK");
                return;
            }

            // Example: 30 days gives 30 / 7.0 = 4.29, ceiling 5 weeks.
            var totalWeeks = (int)Math.Ceiling(TrainingPlan.Plan.TotalDayCount / 7.0);

            if (TrainingPlan.FirstDay != null)
            {
                // Adds a week when a mid-week start spills the plan into one more calendar week; %
                // binds tighter than +. Example: 14 days starting at index 3 (0 is Monday): 3 + 13
                // % 7 = 9 > 6, so 2 weeks become 3.
                if (TimeUtils.IsoDayOfWeek(TrainingPlan.FirstDay.Value) + (TrainingPlan.Plan.TotalDayCount - 1) % 7 > 6)
                {
                    totalWeeks++;
                }
            }

            TotalWeeks = totalWeeks;

            //If no week was specified as a fragment when the page was navigated to, we calculate 
            //which week should be shown   
            if (WeekIx == 0)
            {
                // Week 0 means "pick for me": today's 0-based calendar week from the week start
                // containing FirstDay plus one, or week 1 when FirstDay is unset.
                WeekIx = (TrainingPlan.FirstDay != null) ? (int)Math.Floor((DateTime.Today - TrainingPlan.FirstDay.Value.Date.AddDays(-TimeUtils.IsoDayOfWeek(TrainingPlan.FirstDay.Value))).TotalDays / 7.0) + 1 : 1;
            }

            // Clamps both computed and caller-supplied weeks, so a date before the plan shows week
            // 1 and one after it the last week. With a TotalDayCount of 0 the second clamp leaves
            // WeekIx at 0.
            if (WeekIx < 1) { WeekIx = 1; }
            if (WeekIx > TotalWeeks) { WeekIx = TotalWeeks; }

            WeekNumber = WeekIx;

            // Monday-aligned start (index 0) of the calendar week containing FirstDay (or today
            // when unset), used for the picker date labels.
            var firstDay = TrainingPlan.FirstDay ?? DateTime.Today;
            var week1 = firstDay.AddDays(-TimeUtils.IsoDayOfWeek(firstDay));
            WeekPickerItems = new List<string>();

            for (var i = 0; i < totalWeeks; i++)
            {
                // Each label holds the 1-based week and the first and last dates of that calendar
                // week in the current culture; %d is the unpadded day, and TrimEnd drops a
                // trailing period after abbreviated month names.
                WeekPickerItems.Add($"Vecka {i + 1} • {week1.AddDays(i * 7).ToString("%d MMM").TrimEnd('.')}–{week1.AddDays(i * 7 + 6).ToString("%d MMM").TrimEnd('.')}");
            }

            TrainingPlanName = TrainingPlan.Plan.Name;

            OnPropertyChanged(nameof(WeekPickerItems));
            OnPropertyChanged(nameof(TrainingPlan));
            OnPropertyChanged(nameof(TrainingPlanName));
            OnPropertyChanged(nameof(WeekNumber));
            OnPropertyChanged(nameof(TotalWeeks));

            // GetDays reads WeekIx and TotalWeeks, so both must be set before this call.
            GetDays();
        }

        private async void GetDays()
        {
            if (TrainingPlan == null)
            {
                return;
            }

            IsReady = false;
            OnPropertyChanged(nameof(IsReady));

            // Moves FirstDay forward by whole weeks, then back to the start of its calendar week
            // below; weekStartDate is a calendar date, while skipDays counts plan days.
            var weekStartDate = (TrainingPlan.FirstDay != null) ? TrainingPlan.FirstDay.Value.AddDays((WeekIx - 1) * 7) : DateTime.Today;

            //Must add training days on week 1 which fall before the training plan's FirstDay
            //These will be added as "planned rest day", shown on the first "row" on the screen
            var weekDayIx = TimeUtils.IsoDayOfWeek(weekStartDate);
            weekStartDate = weekStartDate.AddDays(-weekDayIx);
            // Plan days before this week's first calendar day. Example: FirstDay at index 2, week
            // 3: 14 - 2 = 12, and 7 days are fetched.
            var skipDays = (WeekIx - 1) * 7 - weekDayIx;
            var nrDaysToGet = 7;
            
            var trainingPlanDays = new List<PersonalTrainingPlanEntity>();
            // Week 1 gets weekDayIx placeholder rest days for calendar days before FirstDay;
            // skipDays becomes 0 and only 7 - weekDayIx real days are fetched, e.g. 5 when the
            // index is 2.
            if (weekDayIx > 0 && WeekIx == 1)
            {
                for (var i = 0; i < weekDayIx; i++)
                {
                    trainingPlanDays.Add(new PersonalTrainingPlanEntity
                    {
                        EntityType = TrainingPlanEntityType.RestDay,
                        TrainingType = EntityTrainingType.Rest,
                        DistanceFrom = 0,
                        DurationFrom = 0,
                        RepetitionCount = 0,
                        RepsCountFrom = 0,
                        RepsCountTo = 0,
                        SubEntities = new List<PersonalTrainingPlanEntity>()
                    });
                }
                skipDays = skipDays + weekDayIx;
                nrDaysToGet = nrDaysToGet - weekDayIx;
            }

            // Fetched days follow the padding, so list position i is the date weekStartDate + i.
            trainingPlanDays.AddRange(await ApiService.GetMyTrainingForDaysAsync(TrainingPlan.Id, skipDays, nrDaysToGet));

            TrainingPlanDays = trainingPlanDays;

            //Iterate over training days to set texts etc
            for (var i = 0; i < TrainingPlanDays.Count; i++)
            {
                var dt = weekStartDate.AddDays(i);

                // The null check in the loop condition skips days whose SubEntities is null.
                for (var j = 0; TrainingPlanDays[i].SubEntities != null && j < TrainingPlanDays[i].SubEntities.Count; j++)
                {
                    //For workouts, calculate distance and duration fields based on intervals
                    if (TrainingPlanDays[i].SubEntities[j].DistanceFrom == 0 && TrainingPlanDays[i].SubEntities[j].DurationFrom == 0)
                    {
                        // Runs only when both DistanceFrom and DurationFrom are 0; the interval
                        // sums then overwrite all four range fields.
                        var workoutSums = TrainingPlanUtils.GetWorkoutSums(TrainingPlanDays[i].SubEntities[j]);

                        TrainingPlanDays[i].SubEntities[j].DistanceFrom = workoutSums.TotalDistanceFrom;
                        TrainingPlanDays[i].SubEntities[j].DistanceTo = workoutSums.TotalDistanceTo;
                        TrainingPlanDays[i].SubEntities[j].DurationFrom = workoutSums.TotalDurationFrom;
                        TrainingPlanDays[i].SubEntities[j].DurationTo = workoutSums.TotalDurationTo;
                    }

                    TrainingPlanDays[i].SubEntities[j].IsMoreMenuVisible = true;
                    // Each sub-entity carries the week currently shown.
                    TrainingPlanDays[i].SubEntities[j].WeekNumber = WeekIx;
                }
                
                // The heading uses Swedish weekday and month names whatever the device culture,
                // unlike the picker labels.
                TrainingPlanDays[i].TodaysTrainingHeadingText = dt.ToString("dddd d MMMM", new System.Globalization.CultureInfo("sv-SE"));
                TrainingPlanDays[i].IsToday = dt.Date.Equals(DateTime.Today);
            }

            // 0.2 dims the arrow at the first and last week; the commands do their own bounds
            // checks.
            PrevWeekOpacity = (WeekIx == 1) ? 0.2 : 1;
            NextWeekOpacity = (WeekIx == TotalWeeks) ? 0.2 : 1;

            IsReady = true;
            WeekNumber = WeekIx;
            // Keeps the picker selection in step when the week changed through the arrows.
            WeekPickerIndex = WeekIx - 1;

            OnPropertyChanged(nameof(WeekPickerIndex));

            OnPropertyChanged(nameof(IsReady));
            OnPropertyChanged(nameof(WeekNumber));
            OnPropertyChanged(nameof(PrevWeekOpacity));
            OnPropertyChanged(nameof(NextWeekOpacity));
            OnPropertyChanged(nameof(TrainingPlanDays));
        }
    }
}
