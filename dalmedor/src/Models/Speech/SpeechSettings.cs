/*
 * Decides, from the distance covered, when the next interval announcement is due, and remembers
 * the split time. ShouldSpeak must be fed each new distance and total time in order.
 */
using dalmedor.Models.Tracking;

namespace dalmedor.Models.Speech
{
    public class SpeechSettings
    {
        public bool Active { get; set; }
        public bool TellStart { get; set; }
        public bool TellFinish { get; set; }
        public bool TellTotalDistance { get; set; }
        public bool TellTotalTime { get; set; }
        public bool TellPace { get; set; }

        public IntervalEnum Interval { get; set; }
        double LastTotalSeconds;
        double LastDistance { get; set; }
        double LastSplitTotalSeconds { get; set; }
        int NumberOfSpeaks { get; set; }

        public SpeechSettings(bool active, bool tellStart, bool tellTotalDistance, bool tellTotalTime, bool tellPace, bool tellFinish, IntervalEnum interval)
        {
            this.Active = active;
            this.TellStart = tellStart;
            this.TellTotalDistance = tellTotalDistance;
            this.TellTotalTime = tellTotalTime;
            this.TellPace = tellPace;
            this.TellFinish = tellFinish;
            this.Interval = interval;
        }

        /// <summary>
        /// Fires once per crossed multiple of the interval. With Kilometer (1000), NumberOfSpeaks
        /// 0, last distance 980 and current 1003, it returns true, stores the split as totSec minus
        /// the previous announcement's total, and moves the next threshold to 2000.
        /// </summary>
        public bool ShouldSpeak(double currDist, double totSec)
        {
            if(Active)
            {
                var i = IntervalUtils.GetDistance(this.Interval);
                if (currDist >= (NumberOfSpeaks+1)*i && LastDistance < (NumberOfSpeaks + 1) * i)
                {
                    LastDistance = currDist;
                    LastSplitTotalSeconds = totSec - LastTotalSeconds;
                    LastTotalSeconds = totSec;

                    // A jump over several multiples skips ahead: going from 980 to 2100 sets
                    // NumberOfSpeaks to max(1, 2) = 2, so the next trigger is at 3000.
                    NumberOfSpeaks = i > 0 ? System.Math.Max(NumberOfSpeaks + 1, (int)(currDist / i)) : NumberOfSpeaks + 1;

                    return true;
                }
                
                // Updated even when silent, so the "was below" test always compares against the
                // previous call.
                LastDistance = currDist;
                return false; 
            }

            return false;
        }

        public double GetLastSplitTotalSeconds()
        {
            return LastSplitTotalSeconds;
        }
    }
}
