/*
 * Loads one training plan and a seven-day slice of its days for binding. It fills in totals for
 * steps that only carry sub-steps and labels each day with a Swedish weekday heading. The
 * constructor starts GetPlan, which fetches the plan and then calls GetDays, so properties fill in
 * after construction and each change is announced through OnPropertyChanged. IsReady stays false
 * until GetDays has processed the days.
 */
using dalmedor.Models;
using dalmedor.Models.TrainingPlans;
using dalmedor.Services;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Essentials;
using Xamarin.CommunityToolkit;
using System;
using dalmedor.Models.TrainingPlans.Enums;

namespace dalmedor.ViewModels
{
    public class TrainingPlanWeekViewModel : BaseViewModel
    {
        #region Public properties
        public int PlanId { get; set; }
        public int WeekIx { get; set; }
        public TrainingPlan TrainingPlan { get; set; }
        public List<TrainingPlanEntity> TrainingPlanDays { get; set; }
        public int WeekNumber { get; set; }
        public int TotalWeeks { get; set; }
        public bool IsReady { get; set; }

        public string TrainingPlanName { get; set; }

        #endregion

        public TrainingPlanWeekViewModel(int planId, int weekIx = 0)
        {
            PlanId = planId;
            this.WeekIx = weekIx;
            IsReady = false;
            // GetPlan is async void, so the constructor returns before any data has loaded and
            // callers must rely on the property-change notifications.
            GetPlan();
        }

        async void GetPlan()
        {
            TrainingPlan = await ApiService.GetTrainingPlanAsync(PlanId);
            // A null plan or one with Id 0 counts as a failed fetch: the user sees an alert and
            // GetDays is not reached, so TrainingPlanDays stays null and IsReady false.
            if (TrainingPlan?.Id is null or 0)
            {
                Page page = (Page)Xamarin.Forms.Shell.Current;
                await page.DisplayAlert("Oj, problem!", $"Det går inte att få kontakt med databasen just nu. Försök igen om en stund.", "OK");
                return;
            }

            TrainingPlanName = TrainingPlan.Name;
            OnPropertyChanged(nameof(TrainingPlanName));
            OnPropertyChanged(nameof(TrainingPlan));

            GetDays();
        }

        async void GetDays()
        {
            if (TrainingPlan == null)
                return;

            IsReady = false;
            OnPropertyChanged(nameof(IsReady));

            DateTime weekStartDate;
            // WeekIx only chooses the dates used for the headings: 0 starts from a fixed constant
            // date, and any other value starts from the Monday on or before today.
            if (WeekIx == 0)
            {
                weekStartDate = new DateTime(2021, 11, 1);
            }
            else
            {
                weekStartDate = DateTime.Today;
                while (weekStartDate.DayOfWeek != DayOfWeek.Monday)
                {
                    weekStartDate = weekStartDate.AddDays(-1);
                }
            }
            // Which week is fetched does not depend on WeekIx: for TotalDayCount 80, totalWeeks is
            // ceil(80/7) = 12, thisWeekIx is floor(12 × 0.33) = 3, and days 21 to 27 are
            // requested.
            int totalWeeks = (int)Math.Ceiling(TrainingPlan.TotalDayCount / 7d);
            int thisWeekIx = (int)Math.Floor(totalWeeks * 0.33);

            int startDayIx = thisWeekIx * 7;
            TrainingPlanDays = await ApiService.GetTrainingForDaysAsync(PlanId, startDayIx, 7);

            for (int i = 0; i < TrainingPlanDays.Count; i++)
            {
                for (int j = 0; j < TrainingPlanDays[i].SubEntities.Count; j++)
                {
                    // A step with neither distance nor duration is treated as a container and gets
                    // its range from its sub-steps; each sub-step is clamped so reps are at least
                    // 1 and every upper value is at least the lower one.
                    if (TrainingPlanDays[i].SubEntities[j].DistanceFrom == 0 && TrainingPlanDays[i].SubEntities[j].DurationFrom == 0)
                    {
                        double distanceSumFrom = 0;
                        double distanceSumTo = 0;
                        double durationSumFrom = 0;
                        double durationSumTo = 0;
                        for (int k = 0; k < TrainingPlanDays[i].SubEntities[j].SubEntities.Count; k++)
                        {
                            var subStep = TrainingPlanDays[i].SubEntities[j].SubEntities[k];
                            int repsFrom = subStep.RepsCountFrom > 1 ? subStep.RepsCountFrom : 1;
                            int repsTo = subStep.RepsCountTo > repsFrom ? subStep.RepsCountTo : repsFrom;
                            distanceSumFrom += (subStep.DistanceFrom * repsFrom);
                            distanceSumTo += ((subStep.DistanceTo > subStep.DistanceFrom ? subStep.DistanceTo : subStep.DistanceFrom) * repsTo);
                            durationSumFrom += subStep.DurationFrom * repsFrom;
                            durationSumTo += ((subStep.DurationTo > subStep.DurationFrom ? subStep.DurationTo : subStep.DurationFrom) * repsTo);
                            // Rest falls between repetitions, so it is added reps minus one times
                            // into whichever total its unit names. Example: 400 m for 6 to 8 reps
                            // with 200 m rest gives from 400×6 + 200×5 = 3400 and to 400×8 + 200×7
                            // = 4600.
                            if (repsTo > 1 && subStep.IncludeRest)
                            {
                                switch(subStep.RepsRestUnit)
                                {
                                    case RestUnit.Distance:
                                        distanceSumFrom += subStep.RepsRestValueFrom * (repsFrom - 1);
                                        distanceSumTo += (subStep.RepsRestValueTo > subStep.RepsRestValueFrom ? subStep.RepsRestValueTo : subStep.RepsRestValueFrom) * (repsTo - 1);
                                        break;
                                    case RestUnit.Duration:
                                        durationSumFrom += subStep.RepsRestValueFrom * (repsFrom - 1);
                                        durationSumTo += (subStep.RepsRestValueTo > subStep.RepsRestValueFrom ? subStep.RepsRestValueTo : subStep.RepsRestValueFrom) * (repsTo - 1);
                                        break;
                                }
                            }
                        }
                        TrainingPlanDays[i].SubEntities[j].DistanceFrom = distanceSumFrom;
                        // A To value of 0 marks a single value rather than a range, so equal sums
                        // store 0 instead of repeating the From value.
                        TrainingPlanDays[i].SubEntities[j].DistanceTo = distanceSumTo == distanceSumFrom ? 0 : distanceSumTo;
                        TrainingPlanDays[i].SubEntities[j].DurationFrom = durationSumFrom;
                        TrainingPlanDays[i].SubEntities[j].DurationTo = durationSumTo == durationSumFrom ? 0 : durationSumTo;
                    }
                }
                
                // Day i of the fetched list is labelled weekStartDate plus i days in Swedish
                // culture; with WeekIx 0 only the weekday name is shown, otherwise the day and
                // month are appended.
                TrainingPlanDays[i].TodaysTrainingHeadingText = weekStartDate.AddDays(i).ToString("dddd" + (WeekIx == 0 ? "" : " d MMMM"), new CultureInfo("sv-SE"));
                TrainingPlanDays[i].IsDone = false;
                TrainingPlanDays[i].IsMoreMenuVisible = false;
            }

            IsReady = true;
            WeekNumber = thisWeekIx + 1;
            TotalWeeks = totalWeeks;
            OnPropertyChanged(nameof(IsReady));
            OnPropertyChanged(nameof(WeekNumber));
            OnPropertyChanged(nameof(TotalWeeks));
            OnPropertyChanged(nameof(TrainingPlanDays));
        }
    }
}
