using System;
namespace dalmedor.Models.TrainingPlans.Enums
{
    /// <summary>
    /// Descriptor type used to decide what metric is measured/input in a TrainingPlanEntity (descriptors)
    /// </summary>
    public enum EntityDescriptorType
    {
        /// <summary>
        /// Unknown (no descriptor)
        /// </summary>
        None = 0,

        /// <summary>
        /// Fixed descriptor type
        /// </summary>
        Fixed = 1,

        /// <summary>
        /// Range descriptor type
        /// </summary>
        Range = 2
    }
}
