/*
 * Speed display units have None at zero, and the rest follow in declared order.
 */
namespace dalmedor.Models
{
    public enum SpeedType
    {
        None = 0,
        MinutesPerKilometer,
        KilometersPerHour,
        MinutesPer100m,
        Knots,
        MinutesPerMiles,
        MilesPerHour,
        MetersPerSecond
    }
}
