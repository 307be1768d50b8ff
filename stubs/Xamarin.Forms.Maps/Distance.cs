// Stand-in for the Xamarin.Forms.Maps package (Distance): a length, and the great-circle distance
// between two positions on a sphere of the earth's mean radius.
using System;

namespace Xamarin.Forms.Maps
{
    public struct Distance
    {
        internal const double EarthRadiusKilometers = 6371.0;

        private Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public double Kilometers => Meters / 1000;

        public static Distance FromMeters(double meters)
        {
            return new Distance(meters);
        }

        public static Distance FromKilometers(double kilometers)
        {
            return new Distance(kilometers * 1000);
        }

        // Haversine formula.
        public static Distance BetweenPositions(Position position1, Position position2)
        {
            double lat1 = ToRadians(position1.Latitude);
            double lat2 = ToRadians(position2.Latitude);
            double dLat = lat2 - lat1;
            double dLon = ToRadians(position2.Longitude - position1.Longitude);

            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));

            return FromKilometers(EarthRadiusKilometers * c);
        }

        internal static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
