/*
 * Accumulates a tracked activity as laps of location points with running totals. Start must come
 * first: it measures the local UTC offset in ticks, resets Laps and opens the first lap. Resume
 * and AddLap append later laps, and Add shifts each point by the same offset before storing it.
 * Totals are recomputed from all laps after each Add or Remove, so TotalSeconds is the sum of lap
 * times.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace dalmedor.Models.Tracking {
    public class Activity
    {
        public List<Lap> Laps { get; set; } = new List<Lap>();
        public Lap CurrentLap { get; set; }
        /// <summary>
        /// Average speed; e.g. 1000 m in 250 s gives 4 m/s, and zero seconds gives 0 instead of
        /// dividing.
        /// </summary>
        public double TotalMetersPerSecond => TotalSeconds > 0 ? (TotalMeters / TotalSeconds) : 0;
        public double TotalMeters { get; set; }
        public double TotalSeconds { get; set; }
        public DateTimeOffset StartTime { get; set; }
        public long TimeZoneOffsetTics { get; set; }
        Xamarin.Essentials.Location lastLocation; 

        public void Start(DateTimeOffset start) {
            // Now minus UtcNow in ticks is the local offset; at UTC+2 it is 2 × 3600 × 10^7 =
            // 72,000,000,000 ticks.
            TimeZoneOffsetTics = (DateTime.Now.Ticks - DateTime.UtcNow.Ticks);

            StartTime = start.AddTicks(TimeZoneOffsetTics);
            Laps = new List<Lap>();
            CurrentLap = new Lap(start.AddTicks(TimeZoneOffsetTics));

            


            Laps.Add(CurrentLap);
        }

        public void Resume(DateTimeOffset start) { // Resume starts a new lap
            CurrentLap = new Lap(start.AddTicks(TimeZoneOffsetTics));
            Laps.Add(CurrentLap);

        }

        public void AddLap(DateTimeOffset start, bool adjustTimeZoneOffset = true) { // When called on resume, the timezone offset should not be adjusted.
            var ts = adjustTimeZoneOffset ? start.AddTicks(TimeZoneOffsetTics) : start;
            
            CurrentLap = new Lap(ts);
            Laps.Add(CurrentLap);
        }

        public void Add(T3Location location) {
            // Stored points get the same offset as lap start times, so their differences give real
            // elapsed seconds.
            location.Timestamp = location.Timestamp.AddTicks(TimeZoneOffsetTics);

            // If we don't have a current lap by accident..               
            if(CurrentLap == null)
                CurrentLap = new Lap(location.Timestamp.AddTicks(TimeZoneOffsetTics));

            CurrentLap.Add(location);

            double ttm = 0;
            Laps.ForEach(o => ttm += o.LapMeters);
            TotalMeters = ttm;

            double tts = 0;
            Laps.ForEach(o => tts += o.LapSeconds);
            TotalSeconds = tts;
        }

        /// <summary>
        /// fromEnd counts back from the last point of the last lap, where 0 removes the last point.
        /// Any exception, such as from an empty Laps list, is swallowed and the totals keep their
        /// earlier values.
        /// </summary>
        public void Remove(int fromEnd) {
            try
            {
                Laps[Laps.Count - 1].Remove(Laps[Laps.Count - 1].Trackpoints.Count - fromEnd - 1);

                double ttm = 0;
                Laps.ForEach(o => ttm += o.LapMeters);
                TotalMeters = ttm;

                double tts = 0;
                Laps.ForEach(o => tts += o.LapSeconds);
                TotalSeconds = tts;
            }
            catch (Exception ex)
            {

            }



        }
    }
}
