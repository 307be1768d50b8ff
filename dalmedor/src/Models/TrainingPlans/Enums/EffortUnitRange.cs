/*
 * Gives a lower and an upper effort value for each effort unit.
 */
using System;

namespace dalmedor.Models.TrainingPlans.Enums
{
    public class EffortUnitRange
    {
        public static Tuple<int, int> GetRange(EffortUnit unit)
        {
            // Switches on the enum's numeric value, so results follow EffortUnit's integer values.
            // For example, value 4 gives (6, 20), and any unlisted value gives the full int range.
            switch ((int)unit)
            {
                case 3:
                    return new Tuple<int, int>(1, 7);
                case 4:
                    return new Tuple<int, int>(6, 20);
                case 5:
                    return new Tuple<int, int>(1, 10);
                case 2:
                    return new Tuple<int, int>(0, 100);
                case 1:
                    return new Tuple<int, int>(30, 250);
                default:
                    return new Tuple<int, int>(int.MinValue, int.MaxValue);
            }
        }
    }
}
