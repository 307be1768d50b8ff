// Stand-in for the Xamarin.Forms.Maps package (MapSpan): a region around a centre, in degrees.
using System;

namespace Xamarin.Forms.Maps
{
    public class MapSpan
    {
        private MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }

        // The span reaches the radius from the centre each way: a degree of latitude is the
        // earth's circumference / 360; a degree of longitude shrinks with the cosine of the latitude.
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            double kilometersPerDegree = 2 * Math.PI * Distance.EarthRadiusKilometers / 360;
            double latitudeDegrees = 2 * radius.Kilometers / kilometersPerDegree;
            double longitudeDegrees = latitudeDegrees / Math.Cos(Distance.ToRadians(center.Latitude));

            return new MapSpan(center, latitudeDegrees, longitudeDegrees);
        }
    }
}
