/*
 * Describes one step of a workout by its position, kind, distance and duration, with an optional
 * note, linked to its workout by WorkoutId.
 */
using dalmedor.Enumerations;

namespace dalmedor.Models
{
    public class Interval
    {
        public int Id { get; set; }
        public int WorkoutId { get; set; }
        public int Order { get; set; }
        public IntervalType IntervalType { get; set; }
        public float Distance { get; set; }
        public float Duration { get; set; }
        public string? Note { get; set; }
    }
}
