/*
 * Holds one lap's points with its running distance and elapsed time. Add grows the distance one
 * segment at a time. Remove takes a point out and repairs both totals from its neighbours.
 */
using System;
using System.Collections.Generic;

namespace dalmedor.Models.Tracking
{
    public class Lap
    {
        public double LapMeters { get; set; }
        public double LapSeconds { get; set; }
        public DateTimeOffset StartTime { get; set; }
        public List<T3Location> Trackpoints { get; set; }

        public Lap(DateTimeOffset start)
        {
            StartTime = start;
            Trackpoints = new List<T3Location>();
        }
        /// <summary>
        /// The first point adds no distance. LapSeconds is the time from StartTime to the newest
        /// point, not a sum of segments.
        /// </summary>
        public void Add(T3Location location)
        {
            Trackpoints.Add(location);

            if (Trackpoints.Count > 1)
            {
                // CalculateDistance is asked for kilometers, so multiplying by 1000 keeps
                // LapMeters in meters.
                LapMeters += Xamarin.Essentials.Location.CalculateDistance(Trackpoints[Trackpoints.Count - 2], Trackpoints[Trackpoints.Count - 1], Xamarin.Essentials.DistanceUnits.Kilometers) * 1000;
                LapSeconds = (location.Timestamp - this.StartTime).TotalSeconds;
            }
        }
        /// <summary>
        /// Moving StartTime earlier lengthens LapSeconds when the next point arrives.
        /// </summary>
        public void AdjustStartTime(double seconds) {
            StartTime = StartTime.AddSeconds(seconds*-1.0); // Substract seconds it took to manually trigger lap from start of the new Lap
        }

        /// <summary>
        /// Removing inner point B of A, B, C subtracts AB and BC and adds AC; the time terms
        /// (tB−tA)+(tC−tB)−(tC−tA) cancel, so LapSeconds is unchanged. Removing an end point
        /// subtracts only its one segment and time gap, and an index at or past Count is ignored.
        /// </summary>
        public void Remove(int index) {
            if (index < Trackpoints.Count) {
                if (index > 0) { // Remove the distance to the point before this one
                    LapMeters -= Xamarin.Essentials.Location.CalculateDistance(Trackpoints[index], Trackpoints[index - 1 ], Xamarin.Essentials.DistanceUnits.Kilometers) * 1000;
                    LapSeconds = LapSeconds - (Trackpoints[index].Timestamp - Trackpoints[index - 1].Timestamp).TotalSeconds;
                }
                if (index < Trackpoints.Count - 1) { // Remove the distance to the point after this one
                    LapMeters -= Xamarin.Essentials.Location.CalculateDistance(Trackpoints[index + 1], Trackpoints[index], Xamarin.Essentials.DistanceUnits.Kilometers) * 1000;
                    LapSeconds = LapSeconds - (Trackpoints[index + 1].Timestamp - Trackpoints[index].Timestamp).TotalSeconds;
                    if (index > 0) // Add distance between the points before and after  
                    {
                        LapMeters += Xamarin.Essentials.Location.CalculateDistance(Trackpoints[index + 1], Trackpoints[index - 1], Xamarin.Essentials.DistanceUnits.Kilometers) * 1000;
                        LapSeconds = LapSeconds + (Trackpoints[index + 1].Timestamp - Trackpoints[index - 1].Timestamp).TotalSeconds;
                    }
                }
                Trackpoints.RemoveAt(index); 
            }
        }
    }
}
