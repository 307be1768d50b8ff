/*
 * Classifies training types. HasDistance is true only for the walking, jogging, running and Other
 * types, which TrainingPlanEntity uses for IsGpsEnabled. HasWeight is true only for Strength, and
 * every other type returns false from both.
 */
namespace dalmedor.Models.TrainingPlans.Enums
{
    public class WorkoutProperties
    {
        public static bool HasDistance(EntityTrainingType type)
        {
            switch (type)
            {
                case EntityTrainingType.Walk:
                case EntityTrainingType.Jogging:
                case EntityTrainingType.Long_jogging:
                case EntityTrainingType.Running:
                case EntityTrainingType.Walking:
                case EntityTrainingType.Other:
                    return true;
                default:
                    return false;
            }
        }

        public static bool HasWeight(EntityTrainingType type)
        {
            switch (type)
            {
                case EntityTrainingType.Strength:
                    return true;
                default:
                    return false;
            }
        }
    }
}
