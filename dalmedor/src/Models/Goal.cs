/*
 * Describes a training goal and turns its numbers into picker state, display text and a progress
 * donut. Target, current and pacer values feed the text properties through switches on GoalType,
 * which pick units and formats per goal type. Picker properties translate between positions in the
 * fixed sport and goal-type arrays and stored ids: DalmedorIds holds sport ids, while
 * SelectedSport, SelectedSports and SelectedGoalType hold array indexes. Several lists are built
 * lazily and cached in private fields on first read. DrawDonut is a SkiaSharp paint handler that
 * draws four arcs through the nested Circle helper.
 */
using dalmedor.Enumerations;
using dalmedor.Utils;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace dalmedor.Models
{
    public partial class Goal
    {
        /// <summary>
        /// Sport picker order: a sport picker index is a position in this array, and 99, the last
        /// entry at index 12, is what the DalmedorIds setter substitutes for -1.
        /// </summary>
        private int[] dalmedorSportIds = new int[] { 1, 2, 6, 7, 17, 3, 11, 12, 15, 16, 9, 13, 99 };
        /// <summary>
        /// Maps goal-type picker index to GoalType: 0 is TotalDistance, 1 TotalDuration, 2
        /// NumberOfWorkouts, 3 NumberOfDays; GoalTypesList and the SelectedGoalType setter both
        /// rely on this order.
        /// </summary>
        private int[] goalTypes = new int[] { (int)GoalType.TotalDistance, (int)GoalType.TotalDuration, (int)GoalType.NumberOfWorkouts, (int)GoalType.NumberOfDays };

        /// <summary>
        /// -1 marks an index not yet chosen; GetSelectedGoalType fills it from GoalType on first
        /// read.
        /// </summary>
        private int _selectedGoalType = -1;
        private GoalType _goalType;
        /// <summary>
        /// Lazy caches built by GoalTypesList, SportNamesList and SelectedSportsList; nothing sets
        /// them back to null.
        /// </summary>
        private List<string> _goalTypes;
        private List<string> _sportNames;
        private List<int> _selectedSports;

        private int _selectedSport = -1;
        private List<int> _dalmedorIds;

        /// <summary>
        /// Names of the organisation's own goals; a member's goal may not take them (GoalsTemplate).
        /// </summary>
        private static readonly string[] officialGoalNames = new string[]
        {
            "är du den snabbaste personen i världen på ca 20km?",
            "är du den ultimata flockledaren, bestigit alla fjällen i sverige på en säsong?",
            "är du den som har spurtat hela vägen från lappland till sicilien under en säsong?"
        };

        public enum TargetValueTypes { km = 1, hours, workouts, days }

        public int Id { get; set; }
        public int GoalId => Id;
        public int UserId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public double TargetValue { get; set; }
        public string TargetUnit { get; set; }
        public int TargetValueType { get; set; }
        public double CurrentValue { get; set; }
        public double CurrentPercent { get; set; }
        public double PacerValue { get; set; }
        public double PacerPercent { get; set; }
        public GoalType GoalType
        { 
            get => _goalType; 
            set => _goalType = value; 
        }

        public List<int> DalmedorIds
        {
            get => _dalmedorIds; 
            set
            {
                // The incoming list is stored by reference, so later edits through SelectedSport
                // or SelectedSports change the caller's list too, unless the all-sports case below
                // swapped in a new one.
                _dalmedorIds = value;
                if (_dalmedorIds != null && _dalmedorIds.Count > 0) // Set sport picker to matching sport
                {
                    // Only the first id is checked: [6, 17] keeps both ids and selects index 2,
                    // while [-1, 6] is replaced whole by [99] and selects index 12.
                    if (_dalmedorIds[0] == -1) // All sports
                    {
                        _dalmedorIds = new List<int> { 99 };
                    }
                    // An id not in dalmedorSportIds gives -1, which shows no selection.
                    _selectedSport = Array.IndexOf(dalmedorSportIds, _dalmedorIds[0]);
                }
            }
        }

        /// <summary>
        /// DalmedorIds as comma-separated text, the form the goal editor checks and trims.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string Sports
        {
            // A null or empty list reads as null rather than an empty string; [6, 17] reads as
            // "6,17".
            get => DalmedorIds == null || DalmedorIds.Count == 0 ? null : string.Join(",", DalmedorIds);
            // Empty pieces are skipped, so "6,,17" gives [6, 17] and "" gives an empty list that
            // leaves the sport selection unchanged; null sets DalmedorIds to null, and a
            // non-numeric piece makes int.Parse throw FormatException.
            set => DalmedorIds = value?.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
        }

        public bool IsOfficialGoal()
        {
            // Exact, case-sensitive match against the official names; a null Name gives false.
            return officialGoalNames.Contains(Name);
        }

        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public bool IsPrivate { get; set; }
        public int SortOrder { get; set; }
        public List<Tuple<DateTime, double>>? Values { get; set; }


        public List<string> GoalTypes
        {
            get
            {
                return GoalTypesList();
            }
        }

        public int SelectedGoalType
        {
            get
            {
                return GetSelectedGoalType();
            }
            set
            {
                // -1 leaves both fields unchanged; any other value must be a valid index into
                // goalTypes or the array access throws IndexOutOfRangeException.
                if (value != -1)
                {
                    _selectedGoalType = value;
                    // Keeps GoalType in step with the picker, e.g. index 2 sets NumberOfWorkouts.
                    _goalType = (GoalType)goalTypes[value];
                }
            }
        }

        public List<string> SportNames
        {
            get
            {
                return SportNamesList();
            }
        }

        /// <summary>
        /// The getter and setter both use picker indexes, not sport ids. The setter needs
        /// DalmedorIds to be set already, and it throws on an index outside dalmedorSportIds.
        /// </summary>
        public List<int> SelectedSports
        {
            get
            {
                return SelectedSportsList();
            }
            set
            {
                _dalmedorIds.Clear();
                foreach (int id in value)
                {
                    // Each picker index is turned back into a sport id: indexes [0, 2] store ids
                    // [1, 6].
                    _dalmedorIds.Add(dalmedorSportIds[id]);
                }
            }
        }

        /// <summary>
        /// -1 is ignored. Any other index replaces DalmedorIds with exactly one sport id, so
        /// DalmedorIds must not be null.
        /// </summary>
        public int SelectedSport
        {
            get => _selectedSport; 
            set
            {
                if (value != -1)
                {
                    _selectedSport = value;
                    // The list is cleared in place, so index 4 leaves DalmedorIds as just [17].
                    _dalmedorIds.Clear();
                    _dalmedorIds.Add(dalmedorSportIds[value]);
                }
            }
        }

        public string TargetText
        {
            get
            {
                // At most two decimals and no trailing zeros: 10 gives "10" and 10.50 gives
                // "10.5", followed by the unit.
                return TargetValue.ToString("#0.##") + " " + TargetUnit;
            }
        }

        public string TargetDates
        {
            get
            {
                return TimeUtils.DateSpan(DateFrom, DateTo);
            }
        }

        public string CurrentText
        {
            get
            {
                return CurrentString();
            }
        }

        public string CurrentValueText
        {
            get
            {
                return CurrentValueString();
            }
        }

        public string CurrentValueTextShort
        {
            get
            {
                return CurrentValueString(true);
            }
        }

        public string RemainingTimeText
        {
            get
            {
                return RemainingTimeString();
            }
        }

        public string AheadText
        {
            get
            {
                return AheadString();
            }
        }

        public string AheadValueText
        {
            get
            {
                return AheadValueString();
            }
        }

        public string RemainingValueText
        {
            get
            {
                return RemainingValueString(); 
            }
        }

        public string TrainingFormText
        {
            get
            {
                return TrainingFormString();
            }
        }

        /// <summary>
        /// Bar length in pixels is the display width less 40, e.g. 400 gives 360.
        /// </summary>
        public double TargetWidth => (App.DisplayWidthPx - 40);  

        /// <summary>
        /// Filled part of the bar, 2 pixels shorter than the plain percentage: 50% of 360 gives
        /// 178.
        /// </summary>
        public double CurrentWidth => TargetWidth * CurrentPercent / 100 - 2;

        public double PacerWidth => TargetWidth * PacerPercent / 100;

        /// <summary>
        /// Left edge of the current-value label, about 4 pixels per character before the fill's end
        /// and held between 0 and a right limit of 6 pixels per character. Example: fill 178 and
        /// value 12.5 (4 characters) give min(162, 336) = 162.
        /// </summary>
        public double CurrentPosition => Math.Max(0, Math.Min(CurrentWidth - CurrentValue.ToString("#0.##").Length * 4, TargetWidth - CurrentValue.ToString("#0.##").Length * 6));

        public bool IsStarMember { get; set; } = false;
        public bool IsDataFromCache { get; set; } = false;
        public DateTime CacheTime { get; set; }
        public bool IsYearVisible { get; set; } = false;

        /// <summary>
        /// Weight loss and gain share one label; any type not listed gives an empty string.
        /// </summary>
        private string CurrentString()
        {
            switch (GoalType)
            {
                case GoalType.TotalDistance:
                    return "Avklarad distans";
                case GoalType.TotalDuration:
                    return "Avklarad tid";
                case GoalType.NumberOfDays:
                    return "Dagar med träning";
                case GoalType.NumberOfWorkouts:
                    return "Genomförda träningspass";
                case GoalType.WeightLoss:
                case GoalType.WeightGain:
                    return "Viktändring";
                case GoalType.TimeToBeat:
                    return "Förbättring";
                default:
                    return "";
            }
        }

        /// <summary>
        /// TotalDuration values are multiplied by 3600 before being formatted as seconds, while
        /// TimeToBeat values are formatted as seconds directly; shortFormat drops the unit word
        /// and, for distance, keeps one decimal instead of two.
        /// </summary>
        private string CurrentValueString(bool shortFormat = false)
        {
            switch (GoalType)
            {
                case GoalType.TotalDistance:
                    return shortFormat ? $"{CurrentValue:#0.#}" : $"{CurrentValue:#0.##} km";
                case GoalType.TotalDuration:
                    return TimeUtils.SecondsToTimeString(Math.Floor(CurrentValue * 3600), shortFormat);
                case GoalType.TimeToBeat:
                    return TimeUtils.SecondsToTimeString(Math.Floor(CurrentValue), false);
                case GoalType.NumberOfDays:
                    return shortFormat ? $"{CurrentValue:#0}" : $"{CurrentValue:#0} dagar";
                case GoalType.NumberOfWorkouts:
                    return shortFormat ? $"{CurrentValue:#0}" : $"{CurrentValue:#0} pass";
                case GoalType.WeightLoss:
                case GoalType.WeightGain:
                    return $"{CurrentValue:#0.#} kg";
                default:
                    return CurrentValue.ToString("#0.##");
            }
        }

        private string RemainingTimeString()
        {
            // Counts to the end of DateTo's day, so a goal ending today still shows time left
            // until midnight; once that day has passed it shows "--".
            if (DateTo.Date >= DateTime.Today)
            {
                var remainingDate = new DateTime(DateTo.Year, DateTo.Month, DateTo.Day);
                // The time of day on DateTo is dropped first, so adding one day reaches the
                // midnight after DateTo.
                var ts = remainingDate.AddDays(1) - DateTime.Now;
                var seconds = ts.TotalSeconds;
                // Under 172800 seconds (two days) the value is rounded up to whole hours,
                // otherwise to whole days: 6 hours left shows 6 hours, and 4 days 6 hours (367200
                // s) gives 4.25, shown as 5 days.
                if (seconds < 172800) // Less that two days
                {
                    return $"{Math.Ceiling(seconds / 3600):N0} timmar";
                }
                else
                {
                    return $"{Math.Ceiling(seconds / 86400):N0} dagar";
                }
            }
            return "--";
        }

        private string AheadString()
        {
            var diff = CurrentValue - PacerValue;
            string output;
            switch (GoalType)
            {
                case GoalType.TotalDistance:
                    output = "Distans";
                    break;
                case GoalType.TotalDuration:
                    output = "Tid";
                    break;
                case GoalType.NumberOfDays:
                    output = "Dagar";
                    break;
                case GoalType.NumberOfWorkouts:
                    output = "Pass ";
                    break;
                case GoalType.TimeToBeat:
                case GoalType.WeightLoss:
                case GoalType.WeightGain:
                    return "Kvar till målet";
                default:
                    output = "Du ligger";
                    break;
            }
            // A diff of exactly 0 counts as ahead of the pacer.
            return output + " " + (diff < 0 ? "efter" : "före") + " farthållaren";
        }

        private string AheadValueString()
        {
            var diff = CurrentValue - PacerValue;
            // Only the size of the gap is shown; AheadString supplies the direction.
            var absDiff = Math.Abs(diff);

            switch (GoalType)
            {
                case GoalType.TotalDistance:
                    return $"{absDiff:#0.##} km";
                case GoalType.TotalDuration:
                    return TimeUtils.SecondsToTimeString(Math.Floor(absDiff * 3600), false);
                case GoalType.TimeToBeat:
                    return TimeUtils.SecondsToTimeString(Math.Floor(absDiff), false);
                case GoalType.NumberOfDays:
                    return $"{absDiff:#0.##} dagar";
                case GoalType.NumberOfWorkouts:
                    return $"{absDiff:#0.#} pass";
                case GoalType.WeightLoss:
                case GoalType.WeightGain:
                    // For weight goals a negative diff shows the remaining kilograms, and zero or
                    // more shows the reached message.
                    return diff < 0 ? $"{absDiff:#0.#} kg" : "Målet uppnått!";
                default:
                    return absDiff.ToString("#0.##");
            }
        }

        private string RemainingValueString()
        {
            // Held at 0 so passing the target shows nothing left rather than a negative amount:
            // target 100, current 120 gives 0.
            var diff = Math.Max(0, TargetValue - CurrentValue);
            switch (GoalType)
            {
                case GoalType.TotalDistance:
                    return $"{diff:#0.##} km";
                case GoalType.TotalDuration:
                    return TimeUtils.SecondsToTimeString(Math.Floor(diff * 3600), false);
                case GoalType.TimeToBeat:
                    return TimeUtils.SecondsToTimeString(Math.Floor(diff), false);
                case GoalType.NumberOfDays:
                    return $"{diff:#0.##} dagar";
                case GoalType.NumberOfWorkouts:
                    return $"{diff:#0.#} pass";
                case GoalType.WeightLoss:
                case GoalType.WeightGain:
                    return $"{diff:#0.#} kg";
                default:
                    return diff.ToString("#0.##");
            }
        }

        private string TrainingFormString()
        {
            List<string> sportNames = new List<string>();
            // Throws if DalmedorIds is null.
            foreach (var id in DalmedorIds)
            {
                sportNames.Add(Sport.GetNameFromDalmedorId(id));
            }
            return string.Join(", ", sportNames);
        }

        /// <summary>
        /// Only the four picker goal types have names; every other type gives an empty string.
        /// </summary>
        public string GoalTypeName(GoalType goalType)
        {
            switch (goalType)
            {
                case GoalType.TotalDistance:
                    return "Distans";
                case GoalType.TotalDuration:
                    return "Tid";
                case GoalType.NumberOfWorkouts:
                    return "Antal träningspass";
                case GoalType.NumberOfDays:
                    return "Antal träningsdagar";
                default:
                    return "";
            }
        }

        private List<string> GoalTypesList()
        {
            if (_goalTypes == null)
            {
                _goalTypes = new List<string>();
                foreach (int i in goalTypes)
                {
                    // Labels come from translation keys built from the enum's integer value, in
                    // goalTypes order, so list positions match picker indexes.
                    _goalTypes.Add(TextUtils.Translate($"GoalType_{i}"));
                }
            }
            return _goalTypes;
        }

        private int GetSelectedGoalType()
        {
            if (_selectedGoalType == -1) // Initialize
            {
                // Derived once as the enum's integer value minus one, so a GoalType valued 1 gives
                // index 0; later changes made through the GoalType setter do not update this
                // cached index.
                _selectedGoalType = (int)GoalType - 1;
            }
            return _selectedGoalType;
        }

        private List<string> SportNamesList()
        {
            if (_sportNames == null)
            {
                _sportNames = new List<string>();
                foreach (int i in dalmedorSportIds)
                {
                    // Names follow dalmedorSportIds order, so position i is the name of sport
                    // dalmedorSportIds[i].
                    _sportNames.Add(Sport.GetNameFromDalmedorId(i));
                }
            }
            return _sportNames;
        }

        /// <summary>
        /// The result is cached. It is recomputed only while the cache is empty, so later changes
        /// to DalmedorIds are not reflected. Sports are matched to indexes by display name.
        /// </summary>
        private List<int> SelectedSportsList()
        {
            if (_selectedSports == null || _selectedSports.Count == 0)
            {
                var sportIds = new List<int>();
                if (DalmedorIds != null)
                {
                    foreach (var dalmedorId in DalmedorIds)
                    {
                        var name = Sport.GetNameFromDalmedorId(dalmedorId);
                        // Every position whose name matches is added, so two sports sharing a
                        // display name would add both indexes.
                        for (var j = 0; j < SportNames.Count; j++)
                        {
                            if (name == SportNames[j])
                            {
                                sportIds.Add(j);
                            }
                        }
                    }
                }
                // An empty result is stored too, but it is recomputed on the next read because the
                // check above treats an empty cache as missing.
                _selectedSports = sportIds;
            }
            return _selectedSports;
        }

        public void DrawDonut(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;
            // The whole surface is cleared before the four arcs are drawn on each paint.
            canvas.Clear();

            // Ring thickness is a quarter of the surface width, using integer division: width 400
            // gives 100 and a Size of 300.
            var strokeWidth = info.Width / 4;

            // Draw order matters: the two full background tracks go first, then the progress arcs
            // are painted over them.
            Circle circle = new Circle(info, canvas, info.Width - strokeWidth, strokeWidth);

            // Target track
            circle.Create(new PieSlice() { Percent = 100, Value = TargetValue, Color = Color.FromHex("cee5cf") }, -1);

            // Pacer track
            circle.Create(new PieSlice() { Percent = 100, Value = TargetValue, Color = Color.FromHex("ffe9c9") }, -2);

            // Self outer 
            circle.Create(new PieSlice() { Percent = CurrentPercent, Value = CurrentValue, Color = Color.FromHex("31a836") }, 1);

            // Pacer outer
            circle.Create(new PieSlice() { Percent = PacerPercent, Value = PacerValue, Color = Color.FromHex("fd9c00") }, 2);
        }

        class Circle
        {
            public SKImageInfo Info { get; private set; }
            public SKCanvas Canvas { get; private set; }
            public double Size { get; private set; }
            public double StrokeWidth { get; private set; }
            public Circle(SKImageInfo sKImageInfo, SKCanvas canvas, double size, double strokeWidth)
            {
                Info = sKImageInfo;
                Canvas = canvas;
                Size = size;
                StrokeWidth = strokeWidth;
            }

            /// <summary>
            /// Tracks -1 and 1 share the outer half of the ring, -2 and 2 the inner half, each with
            /// half the stroke width. Example with Size 300 and StrokeWidth 100: -1 uses a
            /// 350-pixel square at offset 25, so its 50-pixel stroke covers 0 to 50 pixels in from
            /// the edge; -2 uses 250 at offset 75, covering 50 to 100.
            /// </summary>
            public void Create(PieSlice slice, int track = 0)
            {
                // -90 degrees starts every arc at the top of the circle, and positive sweeps run
                // clockwise.
                float startAngle = -90;
                float sweepAngle;
                float strokeWidth;
                float size;
                float offset;

                switch (track)
                {
                    case -1: // Base track target circle
                        sweepAngle = 360;
                        strokeWidth = (float)StrokeWidth / 2;
                        size = (float)(Size + strokeWidth);
                        offset = strokeWidth / 2;
                        break;
                    case -2: // Base track pacer circle
                        sweepAngle = 360;
                        strokeWidth = (float)StrokeWidth / 2;
                        size = (float)(Size - strokeWidth);
                        offset = strokeWidth * 1.5f;
                        break;
                    case 1: // Self track
                        // Percent times 3.6 gives degrees, with at least 0.1 so a zero or negative
                        // percent still draws a sliver; 100 or more is a full circle. Example: 25%
                        // sweeps 90 degrees.
                        sweepAngle = slice.Percent < 100 ? Math.Max((float)slice.Percent * 3.6f, 0.1f) : 360;
                        strokeWidth = (float)StrokeWidth / 2;
                        size = (float)(Size + strokeWidth);
                        offset = strokeWidth / 2;
                        break;
                    case 2: // Pacer track
                        sweepAngle = slice.Percent < 100 ? Math.Max((float)slice.Percent * 3.6f, 0.1f) : 360;
                        strokeWidth = (float)StrokeWidth / 2;
                        size = (float)(Size - strokeWidth);
                        offset = strokeWidth * 1.5f;
                        break;
                    // Any other track number draws a full circle with the whole stroke width.
                    default:
                        sweepAngle = 360;
                        strokeWidth = (float)StrokeWidth;
                        size = (float)Size;
                        offset = strokeWidth / 2;
                        break;
                }

                SKRect skRectangle = new SKRect()
                {
                    Size = new SKSize(size, size),
                    Location = new SKPoint(offset, offset)
                };

                SKColor color = SKColor.Parse(slice.Color.ToHex());

                // Draw arc
                CreateArc(Canvas, skRectangle, startAngle, sweepAngle, strokeWidth, color, track > 0);
            }

            private static void CreateArc(SKCanvas canvas, SKRect skRectangle, float startAngle, float sweepAngle, float strokeWidth, SKColor color, bool isTrack)
            {
                SKPaint sKBrush = new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = color,
                    StrokeWidth = strokeWidth,
                    IsAntialias = true,
                    StrokeCap = SKStrokeCap.Butt
                };

                SKPath skPath = new SKPath();
                // Only the arc is added, with no line to the centre, so the stroke paint draws a
                // ring segment.
                skPath.AddArc(skRectangle, startAngle, sweepAngle);
                canvas.DrawPath(skPath, sKBrush);
            }
        }
        partial class PieSlice
        {
            public double Percent { get; set; }
            public double Value { get; set; }
            public Color Color { get; set; }
        }
    }
}
