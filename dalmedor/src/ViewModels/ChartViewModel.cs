/*
 * Loads an activity's trackpoints, derives one set of per-point series from them, and exposes
 * whichever series is selected as bindable chart data with its name, axis labels, colour and
 * average. The constructor starts GetTrackpoints, which awaits the API, runs CalculateValues to
 * fill parallel lists and the enable flags, and then calls DrawChart for an initial series.
 * SelectChartCommand later redraws from the same lists. Because DrawChart indexes every list by
 * Distances' positions, all of them must stay the same length.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Numerics;
using System.Windows.Input;
using System.Xml.Linq;
using Newtonsoft.Json;
using SkiaSharp;
using Xamarin.Essentials;
using Xamarin.Forms;

using dalmedor.Models;
using dalmedor.Services;
using static dalmedor.ViewModels.ChartViewModel;
using static System.Net.Mime.MediaTypeNames;
using static Xamarin.Essentials.Permissions;


namespace dalmedor.ViewModels
{
    public class ChartViewModel : BaseViewModel
    {
        private const int SMOOTHING = 5;

        /// <summary>
        /// Set by CalculateValues when the last trackpoint's cumulative distance exceeds 1 metre;
        /// DrawChart uses it to label the X axis "km" instead of "tid".
        /// </summary>
        private bool HasDistance;

        public int ActivityId { get; set; }

        public string LineColor { get; set; }
        /// <summary>
        /// Recomputed from the LineColor hex on every read, which is why DrawChart raises its
        /// change notification right after LineColor's.
        /// </summary>
        public Color AvgLineColor { get { return Color.FromHex(LineColor).WithLuminosity(0.75f); } }
        /// <summary>
        /// These flags start false and CalculateValues turns each on once any point has a positive
        /// value for that series.
        /// </summary>
        public bool IsHeartrateEnabled { get; set; }
        public bool IsSpeedEnabled { get; set; }
        public bool IsAltitudeEnabled { get; set; }
        public bool HasDiagrams { get; set; }

        public bool IsNumeric { get; set; }


        /// <summary>
        /// The parameter is expected as a string; if it is null or does not parse, i stays 0 and
        /// the heart rate chart is drawn. Codes are 0 heart rate, 1 pace, 2 speed and 3 altitude;
        /// any other number leaves ChartPoints empty.
        /// </summary>
        public ICommand SelectChartCommand
        {
            get
            {
                return new Command((object o) =>
                {
                    int.TryParse((string)o, out int i);
                    DrawChart(i);
                });
            }
        }

        // The name of the chart
        public string ChartName { get; set; }

        // The name of the X axis
        public string XAxisName { get; set; }

        // The name of the Y axis
        public string YAxisName { get; set; }

        // The Y axis format
        public string YAxisFormat { get; set; }

        // The collection of data points representing the chart curve
        public ObservableCollection<ChartPoint> ChartPoints { get; set; }

        // The average value of the chart curve
        public double AvgValue { get; set; }
        public double AvgLineWidth { get; set; }

        /// <summary>
        /// Stays null until the awaited API call in GetTrackpoints returns.
        /// </summary>
        private List<Trackpoint> Trackpoints { get; set; }
        /// <summary>
        /// Parallel lists: index i in each one describes trackpoint i.
        /// </summary>
        private List<double> Distances = new List<double>();
        private List<double> Times = new List<double>();
        private List<double> HrValues = new List<double>();
        private List<double> SpeedValues = new List<double>();
        private List<TimeSpan> TempoValues = new List<TimeSpan>();
        private List<double> AltitudeValues = new List<double>();

        public ChartViewModel(int activityId)
        {
            IsHeartrateEnabled = false;
            IsSpeedEnabled = false;
            IsAltitudeEnabled = false;
            HasDiagrams = true;

            ActivityId = activityId;
            ChartPoints = new ObservableCollection<ChartPoint>();

            GetTrackpoints(activityId);
        }

        // Retreives trackpoints from the API server, and parses the content into trackpoints
        private async void GetTrackpoints(int activityId)
        {
            // Retreive the trackpoints
            Trackpoints = await ApiService.GetTrackpoints(activityId);

            // Calculate the various values from the trackpoints
            CalculateValues();

            if (HasDiagrams)
            {
                // Picks heart rate if present, otherwise pace, otherwise altitude; speed (type 2)
                // is reachable only through SelectChartCommand.
                DrawChart(IsHeartrateEnabled ? 0 : IsSpeedEnabled ? 1 : 3);
            }
        }

        /// <summary>
        /// forceTimeScale changes only the X axis name, since every point carries both Distance and
        /// Time. Called before CalculateValues has run, it produces an empty chart with an average
        /// of 0.
        /// </summary>
        private void DrawChart(int type, bool forceTimeScale = false)
        {
            ChartPoints.Clear();
            double sum = 0;
            switch (type)
            {
                case 0:
                    for (int i = 0; i < Distances.Count; i++)
                    {
                        ChartPoints.Add(new ChartPoint { Distance = Distances[i], Time = Times[i], Value = HrValues[i], LabelText = HrValues[i].ToString("###") });
                        sum += HrValues[i];
                    }
                    ChartName = "Puls";
                    YAxisName = "slag/min";
                    LineColor = "#c00";
                    break;

                case 1:
                    for (int i = 0; i < Distances.Count; i++)
                    {
                        ChartPoints.Add(new ChartPoint { Distance = Distances[i], Time = Times[i], Value = TempoValues[i].TotalMinutes, LabelText = TempoValues[i].ToString(@"%m\:ss") });
                        sum += TempoValues[i].TotalMinutes;
                    }
                    ChartName = "Tempo";
                    YAxisName = "min/km";
                    LineColor = "#0c0";
                    break;

                case 2:
                    for (int i = 0; i < Distances.Count; i++)
                    {
                        ChartPoints.Add(new ChartPoint { Distance = Distances[i], Time = Times[i], Value = SpeedValues[i], LabelText = SpeedValues[i].ToString("###.##") });
                        sum += SpeedValues[i];
                    }
                    ChartName = "Hastighet";
                    YAxisName = "km/h";
                    LineColor = "#0c0";
                    break;

                case 3:
                    for (int i = 0; i < Distances.Count; i++)
                    {
                        ChartPoints.Add(new ChartPoint { Distance = Distances[i], Time = Times[i], Value = AltitudeValues[i], LabelText = AltitudeValues[i].ToString("####") });
                        sum += AltitudeValues[i];
                    }
                    ChartName = "Höjd";
                    YAxisName = "meter";
                    LineColor = "#966";
                    break;
            }
            // The count check avoids dividing by zero when there are no points.
            AvgValue = Distances.Count > 0 ? sum / Distances.Count : 0;

            // Pace is a TimeSpan shown as minutes, so only it is treated as non-numeric for Y axis
            // formatting.
            IsNumeric = type != 1;

            XAxisName = HasDistance && !forceTimeScale ? "km" : "tid";
            YAxisFormat = IsNumeric ? "####.##" : "m:###.##";

            OnPropertyChanged("IsNumeric");
            OnPropertyChanged("ChartName");
            OnPropertyChanged("XAxisName");
            OnPropertyChanged("YAxisName");
            OnPropertyChanged("YAxisFormat");
            OnPropertyChanged("LineColor");
            OnPropertyChanged("AvgLineColor");
            OnPropertyChanged("AvgValue");
            // ChartPoints keeps the same instance, so Clear and Add raise collection events; this
            // notifies the property itself as well.
            OnPropertyChanged("ChartPoints");

        }

        // Calculates the chart values from the trackpoints, smoothing the speed with a moving average
        private void CalculateValues()
        {

            // At least four points are required, and the outlier checks below read indexes 0 to 2.
            if (Trackpoints.Count < 4)
            {
                HasDiagrams = false;
                OnPropertyChanged("HasDiagrams");
                return;
            }

            // Remove outlier points from phone GPS
            if (Trackpoints[1].Speed < Trackpoints[2].Speed * 0.7 || Trackpoints[1].Speed > 100)
            {
                Trackpoints[1].Speed = Trackpoints[2].Speed;
            }

            // Point 0 is compared with point 1 after point 1 was already corrected, so the order
            // matters. For speeds 0.5, 1 and 3, point 1 becomes 3 because 1 < 2.1, and then point
            // 0 also becomes 3.
            if (Trackpoints[0].Speed < Trackpoints[1].Speed * 0.7 || Trackpoints[0].Speed > 100)
            {
                Trackpoints[0].Speed = Trackpoints[1].Speed;
            }

            var n = Trackpoints.Count;
            var max = n - 1;
            // A radius of 2 averages up to five points. For i = 0 the window is 0..2, and for the
            // last point it is n-3..n-1.
            var r = 2;

            for (var i = 0; i < n; i++)
            {
                var point = Trackpoints[i];
                var sum = 0.0;
                var start = Math.Max(0, i - r);
                var end = Math.Min(max, i + r);
                var count = 0;
                for (var j = start; j <= end; j++)
                {
                    // Speeds above 100 are left out of the average. If every speed in the window
                    // is left out, count is 0 and the sum stays 0, which gives a speed of 0 and a
                    // pace of 0.
                    if (Trackpoints[j].Speed > 100) continue;
                    
                    sum += Trackpoints[j].Speed;
                    count++;
                }

                if (count > 0)
                {
                    sum = sum / count;
                }
                double totalSeconds = (point.Timestamp - Trackpoints[0].Timestamp).TotalSeconds;
                Times.Add(totalSeconds);
                // Rounds to whole metres before converting to kilometres, so 1234.6 becomes 1235
                // and then 1.235.
                double distance = Math.Round(point.DistanceMeters) / 1000;
                Distances.Add(distance);
                SpeedValues.Add(sum * 3.6);
                // 10e9 ticks is 1000 seconds, so the result is the time for 1000 units of distance
                // at this speed. At 4 per second that is 2.5e9 ticks, or 250 s, which the pace
                // label shows as 4:10. A speed of 0 gives a zero TimeSpan.
                long ticks = (long)(sum > 0 ? Math.Round(10e9 / sum) : 0);
                TempoValues.Add(new TimeSpan(ticks));
                HrValues.Add(point.Heartrate);
                AltitudeValues.Add(Math.Round(point.Altitude));

                IsHeartrateEnabled |= point.Heartrate > 0;
                IsSpeedEnabled |= sum > 0;
                IsAltitudeEnabled |= point.Altitude > 0;
            }

            this.HasDistance = Trackpoints[n - 1].DistanceMeters > 1;
            // If no series has data, the diagrams are hidden and GetTrackpoints skips the initial
            // draw.
            this.HasDiagrams = IsHeartrateEnabled || IsSpeedEnabled || IsAltitudeEnabled;

            OnPropertyChanged("IsHeartrateEnabled");
            OnPropertyChanged("IsSpeedEnabled");
            OnPropertyChanged("IsAltitudeEnabled");
            OnPropertyChanged("HasDiagrams");
        }

        // Represents a point that will be drawn on the chart
        public class ChartPoint
        {
            /// <summary>
            /// Distance is in kilometres and Time is in seconds since the first trackpoint; Value
            /// is in the selected series' unit, with pace given in minutes.
            /// </summary>
            public double Distance { get; set; }
            public double Time { get; set; }
            public double Value { get; set; }

            public string LabelText { get; set; }
        }
    }
}
