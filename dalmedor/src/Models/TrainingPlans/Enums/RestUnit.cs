namespace dalmedor.Models.TrainingPlans.Enums
{
    /// <summary>
    /// Measuring unit for the rest (e.g. rest for a period of x minutes or x maters)
    /// </summary>
    public enum RestUnit
    {
        /// <summary>
        /// Undefined unit (not specified)
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Specific heart rate for a specified period of time
        /// </summary>
        HeartRate = 1,

        /// <summary>
        /// Specific heart rate percentage for a specified meters
        /// </summary>
        HeartRatePercent = 2,

        /// <summary>
        /// Specific heart rate zone for a specified period of time
        /// </summary>
        HeartRateZone = 3,

        /// <summary>
        /// Specific meters for a specified period of time
        /// </summary>
        Distance = 4,

        /// <summary>
        /// Specific period of time (e.g. walk for 10 minutes)
        /// </summary>
        Duration = 5
    }
}
