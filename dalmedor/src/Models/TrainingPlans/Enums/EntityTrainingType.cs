namespace dalmedor.Models.TrainingPlans.Enums
{
    /// <summary>
    /// The training type related to an entity in the training plan
    /// </summary>
    public enum EntityTrainingType
    {
        /// <summary>
        /// Rest type of training/workout/day/period (Can be combined with other workout types and training types)
        /// </summary>
        Rest = 0,

        /// <summary>
        /// Run training
        /// </summary>
        Run = 1,

        /// <summary>
        /// Bike training
        /// </summary>
        Bike = 2,

        /// <summary>
        /// Swim training
        /// </summary>
        Swim = 3,

        /// <summary>
        /// Ski training
        /// </summary>
        Ski = 4,

        /// <summary>
        /// Walk training
        /// </summary>
        Walk = 5,

        /// <summary>
        /// Strength training
        /// </summary>
        Strength = 6,

        /// <summary>
        /// MartialArt training
        /// </summary>
        MartialArt = 7,

        /// <summary>
        /// GroupTraining training
        /// </summary>
        GroupTraining = 8,

        /// <summary>
        /// CrossFit training
        /// </summary>
        CrossFit = 9,

        /// <summary>
        /// RaquetSport training
        /// </summary>
        RaquetSport = 10,

        /// <summary>
        /// TeamSport training
        /// </summary>
        TeamSport = 11,

        /// <summary>
        /// Triathlon training
        /// </summary>
        Triathlon = 12,

        /// <summary>
        /// Jogging training
        /// </summary>
        Jogging = 13,

        /// <summary>
        /// Long jogging training
        /// </summary>
        Long_jogging = 14,

        /// <summary>
        /// Running training
        /// </summary>
        Running = 15,

        /// <summary>
        /// Walking training
        /// </summary>
        Walking = 16,

        /// <summary>
        /// Other traning type
        /// </summary>
        Other = 98,

        /// <summary>
        /// Used for note of workout (fx. description of the workout)
        /// </summary>
        Note = 99
    }
}
