// Stands in for the phone's location type (Xamarin.Essentials Location): a GPS fix, and the
// great-circle (haversine) distance between two fixes on a sphere of the earth's mean radius.
using System;

namespace Xamarin.Essentials
{
    public class Location
    {
        const double EarthRadiusKm = 6371.0;
        const double KmPerMile = 1.609344;

        public Location(double latitude, double longitude, DateTimeOffset timestamp)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = timestamp;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public DateTimeOffset Timestamp { get; set; }

        /// <summary>Meters per second; null when the receiver gave none.</summary>
        public double? Speed { get; set; }

        /// <summary>Horizontal accuracy in meters; null when the receiver gave none.</summary>
        public double? Accuracy { get; set; }

        public static double CalculateDistance(Location locationStart, Location locationEnd, DistanceUnits units)
        {
            double lat1 = ToRadians(locationStart.Latitude);
            double lat2 = ToRadians(locationEnd.Latitude);
            double dLat = lat2 - lat1;
            double dLon = ToRadians(locationEnd.Longitude - locationStart.Longitude);
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            double km = 2 * EarthRadiusKm * Math.Asin(Math.Min(1, Math.Sqrt(a)));
            return units == DistanceUnits.Miles ? km / KmPerMile : km;
        }

        static double ToRadians(double degrees) => degrees * Math.PI / 180.0;
    }

    public enum DistanceUnits
    {
        Kilometers,
        Miles
    }
}
