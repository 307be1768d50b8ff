namespace dalmedor.Models
{
    /// <summary>
    /// Sport ids as the server numbers them (TrackingPage's sport selector).
    /// </summary>
    public enum SportEnum
    {
        Running = 1,
        Cycling = 2,
        Swimming = 3,
        Skiing = 4,
        Walking = 5,
        StrengthTraining = 6,
        Combat = 7,
        Group = 8,
        CrossFit = 9,
        Racket = 10,
        Ballgames = 11,
        Other = 12,
        Note = 13
    }
}
