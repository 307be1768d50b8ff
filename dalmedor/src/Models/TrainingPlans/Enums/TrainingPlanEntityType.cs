namespace dalmedor.Models.TrainingPlans.Enums
{
    /// <summary>
    /// Used to determine the object type of entity
    /// </summary>
	public enum TrainingPlanEntityType
    {
        /// <summary>
        /// Unknown data type
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Activity training day
        /// </summary>
        Day = 1,

        /// <summary>
        /// Rest day
        /// </summary>
        RestDay = 2,

        /// <summary>
        /// Activity training
        /// </summary>
        Workout = 3,

        /// <summary>
        /// A subworkout is a pause and/or interval on a Workout
        /// </summary>
        WorkoutPart = 4,

        /// <summary>
        /// This entity is used TEMPLATE, by the TrainingPlanTemplate class (eksporteret data format)
        /// </summary>
        TemplateRestDay = 12,

        /// <summary>
        /// This entity is used TEMPLATE, by the TrainingPlanTemplate class (eksporteret data format)
        /// </summary>
        TemplateWorkout = 13,

        /// <summary>
        /// This entity is used TEMPLATE, by the TrainingPlanTemplate class (eksporteret data format)
        /// </summary>
        TemplateWorkoutPart = 14,

        /// <summary>
        /// This entity is used Favorite, by the TrainingPlan class
        /// </summary>
        FavoriteWeek = 20,

        /// <summary>
        /// This entity is used Favorite, by the TrainingPlan class
        /// </summary>
        FavoriteDay = 21,

        /// <summary>
        /// This entity is used Favorite, by the TrainingPlan class
        /// </summary>
        FavoriteRestDay = 22,

        /// <summary>
        /// This entity is used Favorite, by the TrainingPlan class
        /// </summary>
        FavoriteWorkout = 23,

        /// <summary>
        /// This entity is used Favorite, by the TrainingPlan class
        /// </summary>
        FavoriteWorkoutPart = 24
    }
}
