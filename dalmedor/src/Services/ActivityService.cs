/*
 * Tracks a GPS workout by passing location fixes through a speed filter into an Activity,
 * splitting it into laps and building a final Result. Process starts a new Activity on the first
 * fix, then GoodToProcess computes each fix's speed and running distance from the last accepted
 * fix and decides whether the fix is added. lastLocation, lapNumber, lapSamples and the rejection
 * counter persist between calls: Start resets them, while Resume, AddLap and AddAutoLap advance
 * the lap. Pace strings and elapsed time are read from the current Activity, and GetResult clamps
 * totals to the target distance or time.
 */
using dalmedor.Models;
using dalmedor.Models.Tracking;
using dalmedor.Utils;
using System;
using System.Linq;
using Xamarin.Essentials;

namespace dalmedor.Services
{
    public class ActivityService
    {
        public ActivityService()
        {

        }

        /// <summary>
        /// Local-minus-UTC offset in ticks, captured once when the instance is created; at UTC+2
        /// this is two hours of ticks.
        /// </summary>
        private long TimeZoneOffsetTics = DateTime.Now.Ticks - DateTime.UtcNow.Ticks;

        public Activity Activity { get; set; }

        public Result GetResult(Person person, Registration registration, double targetMeters, int targetSeconds, double stopMeters = 0, double stopSeconds = 0)
        {
            Result result = new Result();

            result.PersonId = person.Id;
            result.RegistrationId = registration.Id;
            result.CreatedAt = DateTime.Now;

            result.StartTime = Activity.StartTime.LocalDateTime;
            // With a target set and reached, the target is reported exactly; otherwise the stop
            // distance is floored, so 3456.9 m becomes 3456.
            result.TotalMeters = (targetMeters > 0 && stopMeters >= targetMeters) ? targetMeters : Math.Floor(stopMeters);
            // On reaching the target distance, time is scaled at constant pace: 5020 m in 1506 s
            // with a 5000 m target gives 1506 * 5000 / 5020 = 1500 s. Otherwise a reached target
            // time is reported exactly, else stopSeconds.
            result.TotalSeconds = (targetMeters > 0 && stopMeters >= targetMeters) ? RecalculateTime(targetMeters, Activity.TotalMeters, Activity.TotalSeconds) : (targetSeconds > 0 && stopSeconds >= targetSeconds) ? targetSeconds : stopSeconds;

            result.Activity = Activity;

            // result.Activity refers to the same object as Activity, so these lines also overwrite
            // the service's own totals.
            result.Activity.TotalMeters = result.TotalMeters;
            result.Activity.TotalSeconds = result.TotalSeconds;

            return result;
        }

        private double RecalculateTime(double targetMeters, double totalMeters, double totalSeconds)
        {
            return totalSeconds * (targetMeters / totalMeters);
        }

        double totalMetersPerSecond;
        double metersPerSecond;

        /// <summary>
        /// Counts consecutive rejections; after three, the next fix is accepted unconditionally, so
        /// the filter cannot reject forever.
        /// </summary>
        int rejectedLocations = 0;
        const int MAX_REJECTED_LOCATIONS = 3;

        T3Location lastLocation;
        T3Location previousLocation;

        public bool Process(T3Location location, double TargetDistanceMeters)
        {
            // Counted before filtering, so rejected fixes count toward the lap's samples too.
            lapSamples++;
            
            // Start clears lastLocation and lapSamples, so the first fix is accepted with zero
            // distance.
            if (Activity == null)
                Start(location.Timestamp);

            if (GoodToProcess(location, TargetDistanceMeters))
            {
                previousLocation = lastLocation;
                lastLocation = location;

                Activity.Add(location);

                return true;
            }

            return false;
        }

        public void Start(DateTimeOffset start)
        {
            Activity = new Activity();
            Activity.Start(start);

            lastLocation = previousLocation = null;

            // With lapSamples at 0, the speed check is skipped until two fixes have been counted
            // in this lap.
            lapNumber = 1;
            lapSamples = 0;
        }

        public void Resume(DateTimeOffset start)
        {
            // lastLocation is kept, so distance keeps accumulating across the pause, while the
            // reset sample count lets the first fixes bypass the speed check.
            lapNumber++;
            lapSamples = 0;

            Activity.Resume(start);
        }

        public void AddLap(DateTimeOffset start)
        {
            lapNumber++;
            lapSamples = 0;

            Activity.AddLap(start, true);
        }

        public void AddAutoLap(AutolapSettings settings)
        {
            Lap previousLap = Activity.Laps[Activity.Laps.Count - 1];

            // At least two trackpoints are needed so that moving the last one does not leave the
            // previous lap empty.
            if(previousLap != null && previousLap.Trackpoints != null && previousLap.Trackpoints.Count > 1)
            {
                T3Location tLocation = previousLap.Trackpoints[previousLap.Trackpoints.Count - 1];

                if(tLocation is T3Location t3Location)
                {
                    Activity.AddLap(t3Location.Timestamp, false);

                    if(previousLap.Trackpoints.Remove(t3Location))
                    {
                        Activity.CurrentLap.Add(t3Location);

                        // Seconds per meter of the previous lap. With 1030 m in 309 s and a 1000 m
                        // interval, this is 0.3, so the previous lap becomes 300 s and 1000 m, and
                        // the new lap gets 9 s and 30 m.
                        double calculatedSeconds = previousLap.LapSeconds / previousLap.LapMeters;

                        double stopSeconds = previousLap.LapSeconds;

                        previousLap.LapSeconds = (calculatedSeconds * IntervalUtils.GetDistance(settings.Interval));

                        Activity.CurrentLap.LapSeconds = (stopSeconds - previousLap.LapSeconds);

                        Activity.CurrentLap.AdjustStartTime(stopSeconds - previousLap.LapSeconds);

                        // Must be computed before the next line overwrites the previous lap's
                        // LapMeters.
                        double calcMeters = previousLap.LapMeters - IntervalUtils.GetDistance(settings.Interval);

                        previousLap.LapMeters = IntervalUtils.GetDistance(settings.Interval);
                        Activity.CurrentLap.LapMeters = calcMeters;
                    }

                    lapNumber++;
                    // Set to the new lap's trackpoint count, not zero, because the moved point
                    // already belongs to it.
                    lapSamples = Activity.CurrentLap.Trackpoints.Count;
                }
            }
        }

        public void Stop(DateTimeOffset stop)
        {

        }

        public double GetTotalSeconds(DateTimeOffset now)
        {
            // Before any fix has been accepted, only wall-clock time since the start is available.
            if (lastLocation == null)
                return (now - Activity.StartTime).TotalSeconds;

            return Activity.TotalSeconds + (now - lastLocation.Timestamp).TotalSeconds;
        }

        /// <summary>
        /// Check if the location is good to process
        /// </summary>
        /// <param name="location">Location.</param>
        /// <param name="TargetDistanceMeters">Target distance meters.</param>
        public bool GoodToProcess(T3Location location, double TargetDistanceMeters)
        {
            try
            {
                // Measured against the last accepted fix, so a rejected fix never becomes the
                // reference point.
                double distanceMoved = GetDistanceMoved(lastLocation, location, out metersPerSecond);

                // Speed and cumulative distance are written onto the location even when it ends up
                // rejected.
                location.Speed = Math.Abs(metersPerSecond);
                location.DistanceMeters = (lastLocation == null ? 0 : lastLocation.DistanceMeters + distanceMoved);

                if (Activity == null || lapNumber == 0 || lapSamples < 2 || rejectedLocations >= MAX_REJECTED_LOCATIONS)
                {
                    rejectedLocations = 0;
                    return true;
                }

                if (metersPerSecond > 20) //Speed > 72 KM/H = 20 m/s
                {
                    rejectedLocations++;
                    return false;
                }

                rejectedLocations = 0;

                return true;
            }
            catch
            {
                // An exception while measuring counts as a rejection.
                rejectedLocations++;
                return false;
            }
        }

        /// <summary>
        /// Gets the distance moved.
        /// </summary>
        /// <returns>The distance moved.</returns>
        /// <param name="start">Start.</param>
        /// <param name="finish">Finish.</param>
        /// <param name="metersPerSecond">Meters per second.</param>
        private double GetDistanceMoved(Location start, Location finish, out double metersPerSecond)
        {
            try
            {   
                if (start == null || finish == null)
                {
                    // With no previous fix, the speed is reported as double.MaxValue.
                    metersPerSecond = double.MaxValue;
                    return 0;
                }

                // Activity.Add shifted the previous fix's timestamp by the offset between local and
                // UTC time; the new fix is shifted by the same offset, so the difference is the time
                // between the fixes.
                double seconds = (finish.Timestamp.AddTicks(TimeZoneOffsetTics) - start.Timestamp).TotalSeconds;
                double meters = Location.CalculateDistance(start, finish, DistanceUnits.Kilometers) * 1000;

                // Zero elapsed seconds gives infinity, which the 20 m/s check rejects.
                metersPerSecond = meters / seconds;

                return Math.Abs(meters);
            }
            catch
            {
                metersPerSecond = 0;
                return 0;
            }
        }

        int lapNumber;
        int lapSamples;

        public string CalculatePace(int sportId)
        {
            try
            {
                // With three or fewer points in the current lap, the whole-activity average is
                // used instead.
                if (Activity.CurrentLap.Trackpoints.Count <= 3)
                {
                    return CalculateAveragePace(sportId);
                }
                else
                {
                    // Pace over the last two intervals of the current lap, from the third-last
                    // trackpoint to the last.
                    Location start = Activity.CurrentLap.Trackpoints[Activity.CurrentLap.Trackpoints.Count - 3];
                    Location end = Activity.CurrentLap.Trackpoints[Activity.CurrentLap.Trackpoints.Count - 1];

                    double meters = Location.CalculateDistance(start, end, DistanceUnits.Kilometers) * 1000;
                    double seconds = (end.Timestamp - start.Timestamp).TotalSeconds;

                    string pace = TimeUtils.DisplaySpeedBySportId((float)meters, (float)seconds, sportId, false);
                    // An empty formatter result is mapped to "0", the same value returned on any
                    // exception.
                    return pace.Equals(string.Empty) ? "0" : pace;
                }
            }
            catch
            {
                return "0";
            }
        }

        public string CalculateAveragePace(int sportId)
        {
            try
            {
                if (Activity.TotalMeters > 0)
                {
                    string pace = TimeUtils.DisplaySpeedBySportId((float)Activity.TotalMeters, (float)Activity.TotalSeconds, sportId, false);
                    return pace.Equals(string.Empty) ? "0" : pace;
                }
                else
                    return "0";
            }
            catch
            {
                return "0";
            }
        }
    }
}
