namespace dalmedor.Models.TrainingPlans.Enums
{
    /// <summary>
    /// Rest type for a rest
    /// </summary>
    public enum RestType
    {
        /// <summary>
        /// Undefined rest type
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Stand location
        /// </summary>
        Stand = 1,

        /// <summary>
        /// Walk rest type
        /// </summary>
        Walk = 2,

        /// <summary>
        /// Dalmedor rest type
        /// </summary>
        Dalmedor = 3,

        /// <summary>
        /// Run rest type
        /// </summary>
        Run = 4
    }
}
