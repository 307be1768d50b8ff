/*
 * True only when autolap is active, an activity with a current lap exists, and that lap's meters
 * have reached the interval's distance.
 */
namespace dalmedor.Models.Tracking
{
    public class AutolapSettings
    {
        public bool Active { get; set; }
        public IntervalEnum Interval { get; set; }

        public AutolapSettings(bool active, IntervalEnum interval)
        {
            this.Active = active;
            this.Interval = interval;
        }

        public bool ShouldAutoLap(Activity activity)
        {
            if(Active && activity != null && activity.CurrentLap != null && activity.CurrentLap.LapMeters >= IntervalUtils.GetDistance(Interval))
                return true;

            return false;
        }
    }
}
