namespace dalmedor.Models.TrainingPlans.Enums
{
    /// <summary>
    /// Defines which metric the effort is based on
    /// </summary>
    public enum EffortUnit
    {
        /// <summary>
        /// Unknown is zero for an unset unit; other members count up from one in order.
        /// </summary>
        Unknown = 0,
        HeartRate,
        HeartRatePercent,
        HeartRateZone,
        BorgScale,
        OneToTen
    }
}
