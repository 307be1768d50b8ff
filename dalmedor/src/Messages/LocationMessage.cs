/*
 * Message types for location updates. LocationMessage carries one position fix with its time,
 * while the three empty classes signal by their type alone.
 */
using System;

namespace dalmedor.Messages
{
    public class LocationErrorMessage
    {
    }

    public class LocationMessage
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public DateTimeOffset Time { get; set; }
    }


    public class StartServiceMessage
    {
    }

    public class StopServiceMessage
    {
    }
}
