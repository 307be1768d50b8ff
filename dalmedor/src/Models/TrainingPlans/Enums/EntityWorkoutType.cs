namespace dalmedor.Models.TrainingPlans.Enums
{
    /// <summary>
    /// Workout type of the training/workout
    /// </summary>
    public enum EntityWorkoutType
    {
        /// <summary>
        /// Unspecified use of the workout (no specific training use)
        /// </summary>
        Unspecified = 0,

        /// <summary>
        /// Distance workout (based on meters)
        /// </summary>
        Distance = 1,

        /// <summary>
        /// Long run (based on meters)
        /// </summary>
        LongRun = 2,

        /// <summary>
        /// Tempo workout
        /// </summary>
        Tempo = 3,

        /// <summary>
        /// Interval workout
        /// </summary>
        Intervals = 4,

        /// <summary>
        /// Technique workout
        /// </summary>
        Technique = 5,

        /// <summary>
        /// Recovery workout
        /// </summary>
        Recovery = 6,

        /// <summary>
        /// Race workout
        /// </summary>
        Race = 7
    }
}
