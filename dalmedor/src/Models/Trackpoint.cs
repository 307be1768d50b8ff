/*
 * Holds one timestamped sample of position, altitude, heart rate, cadence, Effect, speed and
 * distance.
 */
using System;
namespace dalmedor.Models
{
    public class Trackpoint
    {
        public DateTime Timestamp { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double Heartrate { get; set; }
        public double Cadence { get; set; }
        public double Effect { get; set; }
        public double Speed { get; set; }
        public double DistanceMeters { get; set; }

        /// <summary>
        /// Builds a new LatLong from the current coordinates on every read, so changing the
        /// returned object does not change this sample.
        /// </summary>
        public LatLong LatLong
        {
            get
            {
                return new LatLong
                {
                    Latitude = Latitude,
                    Longitude = Longitude
                };
            }
        }

        public Trackpoint()
        {
        }
    }
}
