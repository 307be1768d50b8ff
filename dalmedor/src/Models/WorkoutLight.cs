/*
 * Summarizes a workout for list display, carrying sport name and color as plain values. Its flags
 * sort a row into done, planned, missed or race states by comparing DateTime with the current time
 * and PlannedStatus with 0, 99 and 100. NewMonth and NewYear are plain flags and are not derived
 * here.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace dalmedor.Models
{
    public class WorkoutLight
    {
        public int WorkoutId { get; set; }
        public int UserId { get; set; }
        public DateTime DateTime { get; set; }
        public int SportId { get; set; }
        public string SportName { get; set; }
        public string SportColor { get; set; }
        public string SportVersionName { get; set; }
        public string WorkoutTypeName { get; set; }        
        public List<WorkoutLight> MultiWorkouts { get; set; }
        public int ParentId { get; set; }
        public bool IsRace { get; set; }
        public string RaceName { get; set; }
        public int PlannedStatus { get; set; }
        public string Name { get; set; }
        public string NotePublic { get; set; }
        public string NotePrivate { get; set; }
        public float Duration { get; set; }
        public float Distance { get; set; }
        public int HeartrateMean { get; set; }
        public int CadenceMean { get; set; }
        public int ElevationGain { get; set; }
        public int EffectMean { get; set; }
        public int Calories { get; set; }
        public int Borg { get; set; }
        public string RouteName { get; set; }
        public string ProgramName { get; set; }        

        public bool NewMonth { get; set; }
        public bool NewYear { get; set; }

        public string DisplayName
        {
            get
            {
                return string.IsNullOrWhiteSpace(Name) ? SportName : Name;
            }
        }

        public string DisplayDistance
        {
            get
            {
                // Sport id 8 shows raw meters, e.g. 850 m. Other sports show km with one decimal,
                // so 12345 gives 12.3 km. Zero gives an empty string.
                return Distance == 0 ? "" : (SportId == 8 ? string.Format("{0} m", Distance) : string.Format("{0:N1} km", Distance / 1000f));
            }            
        }

        public string DisplaySpeed
        {            
            get
            {
                return Utils.TimeUtils.DisplaySpeed(Distance, Duration, SportId, true);
            }
        }

        public string DisplayHeartrate
        {
            get
            {
                return HeartrateMean == 0 ? "" : $"{HeartrateMean} \xf21e";
            }
        }

        public double Opacity
        {
            get
            {
                // Full opacity only for workouts at or before now with status 99 or lower. Future
                // workouts and those with status above 99 are dimmed.
                return (DateTime <= DateTime.Now && PlannedStatus <= 99) ? 1.0 : 0.4;
            }
        }

        public bool IsMulti
        {
            get
            {
                return ParentId > 0 || SportId == 9;
            }
        }
        
        public bool IsRaceVisible
        {
            get
            {
                return IsRace && DateTime < DateTime.Now && PlannedStatus < 100;
            }
        }

        public bool IsPlanned
        {
            get
            {
                return DateTime > DateTime.Now && !IsRace;
            }
        }

        public bool IsPlannedRace
        {
            get
            {
                return IsRace && DateTime > DateTime.Now;
            }
        }

        public bool WasPlannedOk
        {
            get
            {
                // Past non-race rows with status 1 to 99 count as planned and done; races go to
                // IsRaceVisible instead. For example, a past race with status 50 sets
                // IsRaceVisible but not WasPlannedOk.
                return PlannedStatus > 0 && PlannedStatus < 100 && !IsRace && DateTime < DateTime.Now; 
            }
        }

        public bool WasPlannedMiss
        {
            get
            {
                // Any past status above 99 counts as missed, race or not; Opacity also dims such a
                // row.
                return PlannedStatus > 99 && DateTime < DateTime.Now;
            }
        }

        public bool IsTimeOfDayVisible
        {
            get
            {
                if (PlannedStatus > 99)
                {
                    return (!(DateTime.Hour == 0 && DateTime.Minute == 0));
                }
                return true;
            }
        }
        
        public bool IsMine
        {
            get
            {
                // Calls Person.GetUserDalmedorId on every read.
                return UserId == Person.GetUserDalmedorId();
            }
        }
    }
}
