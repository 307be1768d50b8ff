/*
 * A Xamarin.Essentials Location built from latitude, longitude and timestamp, with an extra
 * DistanceMeters value that starts at 0.
 */
using System;
using Xamarin.Essentials;

namespace dalmedor.Models.Tracking
{
    public class T3Location : Location
    {
        public double DistanceMeters { get; set; }
 
        public T3Location(double latitude, double longitude, DateTimeOffset timestamp): base(latitude, longitude, timestamp) {
            this.DistanceMeters = 0;
        }
    }
}
