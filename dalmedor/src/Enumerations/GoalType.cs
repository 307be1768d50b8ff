/*
 * Goal kinds have Unknown fixed at zero, and the rest follow from one.
 */
namespace dalmedor.Enumerations
{
    public enum GoalType
    {
        Unknown = 0,
        TotalDistance,
        TotalDuration,
        NumberOfWorkouts,
        NumberOfDays,
        TimeToBeat,
        WeightLoss,
        WeightGain
    }
}
