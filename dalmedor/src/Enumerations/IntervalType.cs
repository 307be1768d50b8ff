/*
 * Workout interval phases are numbered one to four, with no zero member.
 */
namespace dalmedor.Enumerations {
    public enum IntervalType {
        Warmup = 1,
        Cooldown = 2,
        Active = 3,
        Rest = 4,
    }
}
