/*
 * Split interval distances have None at zero, and the members are numbered consecutively in
 * declared order.
 */
namespace dalmedor.Models.Tracking
{
    public enum IntervalEnum
    {
        None = 0,
        Hundred,
        FourHundred,
        FiveHunded,
        Kilometer,
        Mile,
        TwoPointFive,
        FiveKm,
        TenKm,
        FiveMiles
    }
}
