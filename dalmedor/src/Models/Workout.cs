/*
 * Models a full workout with its samples, intervals, sub-workouts, equipment, companions, likes
 * and comments, and derives the values a detail view binds to. GetNew builds a blank workout for a
 * user from the cached workout-type selection and the last sport and type kept in Preferences.
 * GetDataFields turns the summary numbers into label, value and unit triples and caches them in
 * _dataFields, which DataCollectionHeight also reads through DataFields. JsonIgnore keeps every
 * derived property out of Newtonsoft.Json serialization.
 */
using System;
using System.Collections.Generic;
using dalmedor.Services;
using Newtonsoft.Json;
using Xamarin.Essentials;
using dalmedor.Utils;

namespace dalmedor.Models
{
    public class Workout
    {
        /// <summary>
        /// Cache for GetDataFields. It is null until DataFields is first read, then reused for the
        /// rest of the instance's life.
        /// </summary>
        private List<DataField> _dataFields;

        public int WorkoutId { get; set; }
        public int UserId { get; set; }
        public DateTime DateTime { get; set; }
        public int NextWorkoutId { get; set; }
        public int PreviousWorkoutId { get; set; }
        public Sport Sport { get; set; }
        public SportVersion SportVersion { get; set; }
        public WorkoutType WorkoutType { get; set; }
        public List<Interval> Intervals { get; set; }
        public List<Workout> MultiWorkouts { get; set; }
        public List<Trackpoint> Trackpoints { get; set; }
        public int ParentId { get; set; }
        public bool HasMap { get; set; }
        public bool IsRace { get; set; }
        public int RaceId { get; set; }
        public string RaceName { get; set; }
        public int PlannedStatus { get; set; }
        public string Name { get; set; }
        public string NotePublic { get; set; }
        public string NotePrivate { get; set; }
        public float Duration { get; set; }
        public float Distance { get; set; }        
        public int HeartrateMean { get; set; }
        public int HeartrateMax { get; set; }
        public int CadenceMean { get; set; }
        public int CadenceMax { get; set; }
        public int ElevationGain { get; set; }
        public int ElevationLoss { get; set; }
        public int AltitudeMin { get; set; }
        public int AltitudeMax { get; set; }
        public int EffectMax { get; set; }
        public int EffectMean { get; set; }
        public int Calories { get; set; }
        public int Borg { get; set; }
        public int RouteId { get; set; }
        public string RouteName { get; set; }
        public int ProgramId { get; set; }
        public int ProgramStep { get; set; }
        public string ProgramName { get; set; }
        public int ActivityDataId { get; set; }
        public List<Equipment> Equipments { get; set; }
        public List<Image> Images { get; set; }
        public List<DalmedorUser> Friends { get; set; }
        public List<DalmedorUser> Likes { get; set; }
        public List<WorkoutComment> Comments { get; set; }

        [JsonIgnore]
        public List<DataField> DataFields
        {
            get
            {
                return GetDataFields();
            }
        }

        public class DataField
        {
            public string Value { get; set; }
            public string Unit { get; set; }
            public string Label { get; set; }
        }

        /// <summary>
        /// Used for creating new and cached workout data.
        /// </summary>
        /// <returns>New workout.</returns>
        public static Workout GetNew(int userId)
        {
            // Reads the cached selection collection, at most a day old (the cache's default).
            var collection = CacheService.GetSelectionCollection(userId);                
            // Defaults apply when nothing is stored: sport index 1, which GetDalmedorId maps to 0,
            // and type -1.
            var storedSport = Preferences.Get ("lastUsedSport", 1);
            var storedType = Preferences.Get("lastUsedType", -1);
            // The stored type index goes through the same sport mapping as the sport. An unset
            // type (-1) is kept as -1.
            var sportId = Models.Sport.GetDalmedorId(storedSport);
            var typeId = storedType == -1 ? -1 : Models.Sport.GetDalmedorId(storedType);
            var workoutType = new WorkoutType();
            foreach (var type in collection.MainWorkoutTypes)
            {
                // && binds tighter than ||, so a type matches in two cases. It matches when it
                // belongs to the sport, has SortOrder 0 or 1 and no type is stored. It also
                // matches when its Id equals the stored type, whatever its sport. The first match
                // in list order wins.
                if (sportId == type.SportId && type.SortOrder < 2 && typeId == -1 || typeId == type.Id)
                {
                    workoutType = type;
                    break;
                }                                                            
            }
            // Id 0 means the loop found nothing and the fresh WorkoutType is still in place. Only
            // then are the user's own types searched, by Id alone. If both searches miss, the
            // workout keeps that empty type.
            if (workoutType.Id == 0)
            {
                foreach (var type in collection.UserWorkoutTypes)
                {
                    if (typeId == type.Id)
                    {
                        workoutType = type;
                        break;
                    }
                }
            }
            return new Workout
            {
                UserId = userId,
                DateTime = DateTime.Now,
                Sport = new Sport { Id = sportId, Name = Models.Sport.GetNameFromDalmedorId(sportId) },
                WorkoutType = workoutType,
                Name ="",
                NotePrivate = "",
                NotePublic = "",
                Equipments = new List<Equipment>(),
                Friends = new List<DalmedorUser>()
            };
        }

        private List<DataField> GetDataFields()
        {
            // Once the list is built, later changes to Duration, Distance or the other inputs are
            // not reflected.
            if (_dataFields != null)
            {
                return _dataFields;
            }
            var fieldList = new List<DataField>();
            if (Duration > 0)
            {
                fieldList.Add(new DataField { Label = "Tid", Value = TimeUtils.SecondsToTimeString(Duration, false) });
            }
            if (Distance > 0)
            {
                // Distance stays in meters below 1000 or for sport id 8, so 850 shows 850 m.
                // Otherwise it is divided by 1000 and shown with two decimals, so 12345 shows
                // 12.35 km in a dot-decimal culture.
                var meters = Distance < 1000 || Sport.Id == 8;
                fieldList.Add(new DataField { Label = "Distans", Value= meters? Distance.ToString("N0") : (Distance / 1000).ToString("N2"), Unit= meters ? "m" : "km" });
            }
            if (Duration > 0 && Distance > 0) 
            {
                // The label depends only on whether the unit from TimeUtils.SpeedUnitBySport
                // starts with a slash.
                var unit = TimeUtils.SpeedUnitBySport(Sport.Id);               
                fieldList.Add(new DataField { Label = unit.StartsWith("/") ? "Snittempo" : "Snitthastighet", Value = TimeUtils.DisplaySpeed(Distance, Duration, Sport.Id, false), Unit = unit });
            }
            if (HeartrateMean > 0)
            {
                fieldList.Add(new DataField { Label = "Snittpuls", Value = HeartrateMean.ToString(), Unit = "bpm" });
            }
            if (HeartrateMax > 0)
            {
                fieldList.Add(new DataField { Label = "Maxpuls", Value = HeartrateMax.ToString(), Unit = "bpm" });
            }
            if (CadenceMean > 0)
            {
                // Sport ids 5, 6 and 7 count as cycling and get rpm; every other sport gets steps
                // per minute.
                var isCycling = Sport.Id > 4 && Sport.Id < 8;               
                fieldList.Add(new DataField { Label = isCycling ? "Kadens" : "Stegfrekvens", Value = CadenceMean.ToString(), Unit = isCycling ? "rpm" : "steg/min" });
            }
            if (EffectMean > 0)
            {                
                fieldList.Add(new DataField { Label = "Snitteffekt", Value = EffectMean.ToString(), Unit = "watt" });
            }
            if (ElevationGain > 0)
            {
                fieldList.Add(new DataField { Label = "Stigning", Value = ElevationGain.ToString(), Unit = "m" });
            }
            _dataFields = fieldList;
            return fieldList;
        }

        [JsonIgnore]
        public int MaxTitleLines
        {
            get
            {
                return (PlannedStatus > 99)? 1 : 2;
            }
        }

        [JsonIgnore]
        public double MainOpacity
        {
            get
            {
                // Dimmed to 0.4 only when the status is above 99 and the workout time has passed.
                // WorkoutLight.Opacity uses a different rule that also dims future workouts.
                return (PlannedStatus > 99 && DateTime < DateTime.Now) ? 0.4 : 1.0;
            }
        }

        [JsonIgnore]
        public double DataCollectionHeight
        {
            get
            {
                // Three fields per row at 65 per row: 3 fields give ceil(0.9) = 1 row, 65; 4
                // fields give ceil(1.23) = 2 rows, 130; no fields give 0.
                return Math.Ceiling((DataFields.Count / 3.0) - 0.1) * 65;
            }
        }

        [JsonIgnore]
        public double ThumbnailContainerHeight
        {
            get
            {
                return (Images.Count * 160) + 20;
            }
        }

        [JsonIgnore]
        public double EquipmentCollectionHeight
        {
            get
            {
                return Equipments.Count * 60;
            }
        }

        [JsonIgnore]
        public double FriendsCollectionHeight
        {
            get
            {
                return Friends.Count * 60;
            }
        }

        [JsonIgnore]
        public double LikesCollectionHeight
        {
            get
            {
                // Five likes per row at 85 per row: 5 likes give 85, and 6 give ceil(1.1) = 2
                // rows, 170. Likes must be non-null.
                return Math.Ceiling((Likes.Count / 5.0) -0.1) * 85;
            }
        }

        [JsonIgnore]
        public double BorgWidth
        {
            get
            {
                // A zero or negative Borg means no rating and gives no bar.
                if (Borg <= 0)
                {
                    return 0;
                }
               // The bar shrinks as Borg rises, measured against the display width minus 20. Borg
               // 5 gives the full width, Borg 20 gives 0, and Borg 11 gives 0.6 of it.
               return ((1 - (((double)Borg - 5) / 15)) * (App.DisplayWidthPx - 20.0));
            }
        }

        [JsonIgnore]
        public string BorgText
        {
            get
            {
                return TextUtils.Translate($"Borg_{Borg}");
            }
        }

        [JsonIgnore]
        public string RouteOrRaceName
        {
            get
            {
                return IsRace ? RaceName : RouteName;
            }
        }

        [JsonIgnore]
        public bool IsTimeOfDayVisible
        {
            get
            {
                // For statuses above 99, a time of exactly midnight is treated as date only, and
                // the time is hidden.
                if (PlannedStatus > 99)
                {
                    return (!(DateTime.Hour == 0 && DateTime.Minute == 0));
                }
                return true;
            }
        }

        [JsonIgnore]
        public bool IsTextVisible
        {
            get
            {
                return (!String.IsNullOrEmpty(NotePublic) || !String.IsNullOrEmpty(NotePrivate));
            }            
        }

        [JsonIgnore]
        public bool EquipmentVisible
        {
            get
            {
                return (Equipments.Count > 0);
            }
        }

        [JsonIgnore]
        public bool FriendsVisible
        {
            get
            {
                return (Friends.Count > 0);
            }
        }

        [JsonIgnore]
        public bool LikesVisible
        {
            get
            {
                return (Likes.Count > 0);
            }            
        }

        [JsonIgnore]
        public bool CommentsVisible
        {
            get
            {
                return (Comments.Count > 0);
            }            
        }

        [JsonIgnore]
        public bool IsOwner
        {
            get
            {
                return UserId == Person.GetUserDalmedorId();
            }
        }

        [JsonIgnore]
        public DalmedorUser Owner
        {
            get
            {
                // For other users' workouts, each read of Owner calls ApiService.GetDalmedorUser.
                // For the user's own workout it returns an empty DalmedorUser instead.
                if (IsOwner)
                {
                    return new DalmedorUser();
                }
                else
                {
                    return ApiService.GetDalmedorUser(UserId);
                }
            }
        }
    }
}
