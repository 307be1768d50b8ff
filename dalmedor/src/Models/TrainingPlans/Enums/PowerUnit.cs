namespace dalmedor.Models.TrainingPlans.Enums
{
    /// <summary>
    /// Defines which metric the effort is based on
    /// </summary>
    public enum PowerUnit
    {
        /// <summary>
        /// Unknown is zero; Watt, WattPerKg and PercentFtp take 1 to 3.
        /// </summary>
        Unknown = 0,
        Watt,
        WattPerKg,
        PercentFtp
    }
}
