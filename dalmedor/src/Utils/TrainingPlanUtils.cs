/*
 * Sums a planned workout's sub-entries into distance and duration ranges. Each sub-entry has from
 * and to values for distance, duration and repetitions. Repetition counts are raised to at least
 * one, to-values are raised to at least the from-values, and rest between repetitions is added to
 * distance or duration according to its unit. A To total equal to its From total is reported as 0,
 * meaning no range.
 */
using dalmedor.Models.TrainingPlans;
using dalmedor.Models.TrainingPlans.Enums;

namespace dalmedor.Utils
{
    public class TrainingPlanUtils
    {
        public TrainingPlanUtils()
        {
        }
        
        public static TrainingPlanSums GetWorkoutSums(PersonalTrainingPlanEntity workout)
        {
            double tdFrom = 0;
            double tdTo = 0;
            double tdurFrom = 0;
            double tdurTo = 0;

            for (var i = 0; i < workout.SubEntities.Count; i++)
            {
                var v = workout.SubEntities[i];

                // A repetition count of 0 or 1 counts as one, and repsTo never falls below
                // repsFrom.
                var repsFrom = v.RepsCountFrom > 1 ? v.RepsCountFrom : 1;
                var repsTo = v.RepsCountTo > repsFrom ? v.RepsCountTo : repsFrom;

                // For example, 400 m run 4–6 times with 200 m distance rest gives from 400·4+200·3
                // = 2200 and to 400·6+200·5 = 3400.
                tdFrom += v.DistanceFrom * repsFrom;
                tdTo += (v.DistanceTo > v.DistanceFrom ? v.DistanceTo : v.DistanceFrom) * repsTo;
                
                tdurFrom += v.DurationFrom * repsFrom;
                tdurTo += (v.DurationTo > v.DurationFrom ? v.DurationTo : v.DurationFrom) * repsTo;

                // Rest falls only between repetitions, hence reps−1. When repsFrom is 1, the From
                // side adds nothing.
                if (repsTo > 1 && v.IncludeRest)
                {
                    switch (v.RepsRestUnit)
                    {
                        case RestUnit.Distance:
                            tdFrom += (v.RepsRestValueFrom * (repsFrom - 1));
                            tdTo += (v.RepsRestValueTo > v.RepsRestValueFrom ? v.RepsRestValueTo : v.RepsRestValueFrom) * (repsTo - 1);
                            break;
                        case RestUnit.Duration:
                            tdurFrom += (v.RepsRestValueFrom * (repsFrom - 1));
                            tdurTo += (v.RepsRestValueTo > v.RepsRestValueFrom ? v.RepsRestValueTo : v.RepsRestValueFrom) * (repsTo - 1);
                            break;
                    }
                }
            }

            // Callers read a To value of 0 as "no upper bound differing from From".
            return new TrainingPlanSums{ TotalDistanceFrom = tdFrom, TotalDistanceTo = tdTo == tdFrom ? 0 : tdTo, TotalDurationFrom = tdurFrom, TotalDurationTo = tdurTo == tdurFrom ? 0 : tdurTo };
        }
    }

    /// <summary>
    /// Holds the result of GetWorkoutSums; a To value of 0 means it equals the matching From value.
    /// </summary>
    public class TrainingPlanSums
    {
        public double TotalDistanceFrom { get; set; }
        public double TotalDistanceTo { get; set; }
        public double TotalDurationFrom { get; set; }
        public double TotalDurationTo { get; set; }
    }
}
