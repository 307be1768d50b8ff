/*
 * Backs the form for creating or editing one workout. The constructor either loads an existing
 * workout from the cache or builds a new one, optionally prefilled from a training-plan entry, and
 * copies its numbers into text properties the form binds to. Sport, workout type and route choices
 * are linked: changing the sport rebuilds the type list, and picking the type named "Tävling"
 * swaps the saved routes for races near the start date. Equipment and friends appear as expandable
 * lists, which PopulateEquipment and PopulateFriends rebuild after every toggle. Saving parses the
 * text back, sends a WorkoutWrapper to ApiService, deletes or uploads images, then navigates back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using dalmedor.Models;
using dalmedor.Services;
using System.IO;
using dalmedor.Models.Tracking;
using Xamarin.Forms;
using dalmedor.Utils;

namespace dalmedor.ViewModels {
    /// <summary>
    /// Setters that call OnPropertyChanged refresh the view as soon as they are assigned;
    /// auto-properties such as Distance or CadenceLabel reach the view only when code raises their
    /// change by name.
    /// </summary>
    public class WorkoutEditViewModel : BaseViewModel {
        /// <summary>
        /// Signed-in user's id, read once in the constructor and passed to the new-workout factory
        /// and the cached selection lookups.
        /// </summary>
        private int dalmedorId = 0;
        /// <summary>
        /// Cached lookup lists that every Populate and Set method reads; the constructor assigns it
        /// before building types, routes, equipment and friends.
        /// </summary>
        private SelectionCollection selectionCollection = null;
        /// <summary>
        /// The list most recently built by SetWorkoutTypes, which is the same instance it returns
        /// into WorkoutTypes.
        /// </summary>
        private List<WorkoutType> workoutTypesForSport = null;
        /// <summary>
        /// Sport and type indexes captured at the end of the constructor, so that switching back to
        /// the starting sport restores the starting type instead of the first one.
        /// </summary>
        private int initialSportIx = -1;
        private int initialTypeIx = -1;
        /// <summary>
        /// True while the friends list is expanded; toggled by OpenFriends and the placeholder row,
        /// and forced to true by the first tap in SetFriend.
        /// </summary>
        private bool isFriendsOpen = false;
        private bool isEquipmentOpen = false;
        /// <summary>
        /// Midnight of the start day; PopulateRoutes searches for races four days either side of
        /// it.
        /// </summary>
        private DateTime startDate = DateTime.Now;
        private int selectedSportIx = -1;
        private int selectedWorkoutTypeIx = -1;
        /// <summary>
        /// Starts at -1 and is first set by PopulateRoutes; SelectedRouteIx reads the old value
        /// before overwriting it.
        /// </summary>
        private int selectedRouteIx = -1;
        private List<DalmedorUser> friendsList = null;
        private List<Equipment> equipmentList = null;
        /// <summary>
        /// Angle of the opener arrow: 180 while the list is expanded, 0 while it is collapsed.
        /// </summary>
        private double friendsOpenerRotation = 0;
        private double equipmentOpenerRotation = 0;
        private double equipmentHeight = 0;
        private double friendsHeight = 0;
        private double thumbnailContainerHeight = 0;
        private bool equipmentSelectVisible = false;
        private bool friendsSelectVisible = false;
        private int selectedDistanceUnitIx = 0;
        private bool spinnerVisible = false;
        private bool okVisible = false;

        public DalmedorUser User { get; set; }
        public Workout Workout { get; set; }
        public List<Sport> Sports { get; set; }
        /// <summary>
        /// SelectedSportIx is an index into Sports, and the cadence and elevation rules below go by
        /// that position rather than by the sport id, so they depend on the order of
        /// selectionCollection.Sports.
        /// </summary>
        public int SelectedSportIx {
            get { return selectedSportIx; }
            set {
                selectedSportIx = value;
                // SetWorkoutTypes receives -1 as the type to find, so the choice of type is left
                // to the next line.
                WorkoutTypes = SetWorkoutTypes(Sports[selectedSportIx].Id, -1);
                SelectedWorkoutTypeIx = selectedSportIx == initialSportIx ? initialTypeIx : 0;
                // Worked example: index 2 gives "Kadens" with rpm, index 5 gives "Simtag/min" with
                // spm, and every other index, including 0, gives "Stegfrekvens" with spm.
                CadenceLabel = selectedSportIx > 0 && selectedSportIx < 4 ? "Kadens" : (selectedSportIx == 5 ? "Simtag/min" : "Stegfrekvens");
                CadenceUnit = selectedSportIx > 0 && selectedSportIx < 4 ? "rpm" : "spm";
                // Elevation is shown for indexes 0 to 9 except 5, and for 14; index 12, for
                // example, hides it. This setter raises its own change event, while the two labels
                // above rely on the explicit calls that follow.
                IsElevationVisible = selectedSportIx != 5 && (selectedSportIx < 10 || selectedSportIx == 14);
                OnPropertyChanged("WorkoutTypes");
                OnPropertyChanged("SelectedWorkoutTypeIx");
                OnPropertyChanged("CadenceLabel");
                OnPropertyChanged("CadenceUnit");
            }
        }
        public List<WorkoutType> WorkoutTypes { get; set; }
        public int SelectedWorkoutTypeIx {
            get { return selectedWorkoutTypeIx; }
            set {
                selectedWorkoutTypeIx = value;
                // The guard skips -1 and any index outside the current list. The constructor
                // relies on this when it resets the index before WorkoutTypes has been built.
                if (selectedWorkoutTypeIx >= 0 && Workout != null && WorkoutTypes != null && WorkoutTypes.Count > selectedWorkoutTypeIx) {
                    // A type counts as a race only when its display name is exactly "Tävling".
                    var isRace = WorkoutTypes[selectedWorkoutTypeIx].Name == "Tävling";
                    // Routes are rebuilt only when the race flag actually flips, because a rebuild
                    // for a race runs a blocking API query. PopulateRoutes takes the new flag as
                    // an argument, since Workout.IsRace is updated only after the call.
                    if (Workout.IsRace != isRace) {
                        PopulateRoutes(isRace);
                    }
                    Workout.IsRace = isRace;
                    OnPropertyChanged("Workout");
                }
            }
        }
        public List<Route> Routes { get; set; }
        public int SelectedRouteIx {
            get { return selectedRouteIx; }
            set {
                // A failed parse leaves lastPrefilledDistance at 0, so unreadable text is handled
                // like an empty field and gets overwritten.
                double.TryParse(Distance, out double lastPrefilledDistance);
                // A route fills Distance only when the field is empty or zero, or still equals the
                // previous route's kilometres. Example: route A at 5 km was prefilled and the user
                // then picks route B at 21.1 km, so Distance becomes 21.10; had the user typed 7,
                // it would stay 7. Index 0, the blank row, never changes Distance.
                if (value > 0 && Routes != null && value < Routes.Count && (lastPrefilledDistance == 0 || (selectedRouteIx > 0 && selectedRouteIx < Routes.Count && lastPrefilledDistance == Routes[selectedRouteIx].Kilometers))) {
                    Distance = Routes[value].Kilometers.ToString("N2");
                    OnPropertyChanged("Distance");
                }
                // The index is stored only after the check, so the test above can still read the
                // previously selected route.
                selectedRouteIx = value;
            }
        }
        public List<DalmedorUser> Friends {
            get { return friendsList; }
            set { friendsList = value; OnPropertyChanged("Friends"); }
        }
        public List<Equipment> Equipment {
            get { return equipmentList; }
            set { equipmentList = value; OnPropertyChanged("Equipment"); }
        }
        public double FriendsOpenerRotation {
            get { return friendsOpenerRotation; }
            set { friendsOpenerRotation = value; OnPropertyChanged("FriendsOpenerRotation"); }
        }
        public double EquipmentOpenerRotation {
            get { return equipmentOpenerRotation; }
            set { equipmentOpenerRotation = value; OnPropertyChanged("EquipmentOpenerRotation"); }
        }
        /// <summary>
        /// Moving the date re-queries nearby races while the workout is a race. No change event is
        /// raised, and Workout must already be set because its IsRace is read here.
        /// </summary>
        public DateTime StartDate {
            get { return startDate; }
            set {
                startDate = value;
                if (Workout.IsRace) {
                    PopulateRoutes(true);
                }
            }
        }
        public TimeSpan StartTime { get; set; }
        /// <summary>
        /// The form fields are kept as text so that zero values can appear blank.
        /// SaveWorkoutToDalmedor parses them back and stops with an alert on the first one that is
        /// invalid.
        /// </summary>
        public string Distance { get; set; }
        public int SelectedDistanceUnitIx {
            get { return selectedDistanceUnitIx; }
            set { selectedDistanceUnitIx = value; OnPropertyChanged("SelectedDistanceUnitIx"); }
        }
        /// <summary>
        /// The hours, minutes and seconds of the duration are kept separately; the minutes and
        /// seconds are initially padded to two digits.
        /// </summary>
        public string DurationHours { get; set; }
        public string DurationMinutes { get; set; }
        public string DurationSeconds { get; set; }
        public string HeartrateMean { get; set; }
        public string HeartrateMax { get; set; }
        public string CadenceMean { get; set; }
        public string EffectMean { get; set; }
        public string ElevationGain { get; set; }
        public string WorkoutTitle { get; set; }
        public string BorgText {
            get {
                // The key is "Borg_" followed by the workout's Borg value, so a value of 13 is
                // looked up as "Borg_13".
                return TextUtils.Translate(string.Format("Borg_{0}", Workout.Borg));
            }
        }
        public string CadenceLabel { get; set; }
        public string CadenceUnit { get; set; }
        public double EquipmentHeight {
            get { return equipmentHeight; }
            set {
                equipmentHeight = value;
                OnPropertyChanged("EquipmentHeight");
            }
        }
        public double FriendsHeight {
            get { return friendsHeight; }
            set {
                friendsHeight = value;
                OnPropertyChanged("FriendsHeight");
            }
        }
        public double ThumbnailContainerHeight {
            get { return thumbnailContainerHeight; }
            set { thumbnailContainerHeight = value; OnPropertyChanged("ThumbnailContainerHeight"); }
        }
        public bool EquipmentSelectVisible {
            get { return equipmentSelectVisible; }
            set { equipmentSelectVisible = value; OnPropertyChanged("EquipmentSelectVisible"); }
        }
        public bool FriendsSelectVisible {
            get { return friendsSelectVisible; }
            set { friendsSelectVisible = value; OnPropertyChanged("FriendsSelectVisible"); }
        }
        public bool SpinnerVisible {
            get { return spinnerVisible; }
            set { spinnerVisible = value; OnPropertyChanged("SpinnerVisible"); }
        }
        public bool OkVisible {
            get { return okVisible; }
            set { okVisible = value; OnPropertyChanged("OkVisible"); }
        }

        /// <summary>
        /// Height of one row in the equipment and friends lists; list heights are row counts
        /// multiplied by this, so three rows give 183.
        /// </summary>
        public const double SELECTION_ROW_HEIGHT = 61;

        public ICommand OpenEquipment { get; set; }
        public ICommand OpenFriends { get; set; }
        public ICommand SaveWorkout { get; set; }
        public ICommand AddImageCommand { get; set; }
        public ICommand DeleteImageCommand { get; set; }
        /// <summary>
        /// The only unit offered is kilometre, and the save path always multiplies Distance by
        /// 1000.
        /// </summary>
        public List<string> DistanceUnits { get { return new List<string>(new string[] { "kilometer" }); } }
        /// <summary>
        /// Photo is the picked file that gets uploaded, while WorkoutImage is only its preview.
        /// Saving uploads Photo only while WorkoutImage is non-null.
        /// </summary>
        public Xamarin.Essentials.FileResult Photo { get; set; }
        public Xamarin.Forms.Image WorkoutImage { get; set; }

        private bool isElevationVisible = false;
        public bool IsElevationVisible {
            get => isElevationVisible;
            set { isElevationVisible = value; OnPropertyChanged("IsElevationVisible"); }
        }

        public Models.TrainingPlans.PersonalTrainingPlanEntity Entity { get; set; }

        /// <summary>
        /// Local time minus UTC in ticks, taken when the view model is built, so about two hours at
        /// UTC+2. It is added to the start time of new workouts before they are sent.
        /// </summary>
        private long TimeZoneOffsetTics = 0;

        /// <summary>
        /// The build runs in a fixed order: first the workout, then its text fields, then the
        /// selection collection and sport index, then types, routes, equipment and friends. Each
        /// later step reads what the earlier steps set. peId, when nonzero, names a training-plan
        /// entry used to prefill a new workout.
        /// </summary>
        public WorkoutEditViewModel(int workoutId, int peId = 0) {
            dalmedorId = Person.GetUserDalmedorId();
            TimeZoneOffsetTics = DateTime.Now.Ticks - DateTime.UtcNow.Ticks;
            OkVisible = false;
            SpinnerVisible = false;
            User = ApiService.GetDalmedorUser(dalmedorId);
            if (workoutId > 0) {
                Workout = CacheService.GetWorkout(workoutId, 60);
                // A returned workout with a different id is treated as a failed load. The alert is
                // not awaited, and the early return leaves every list and command below unset.
                if (Workout.WorkoutId != workoutId) {
                    Shell.Current.DisplayAlert("Oj!", "Det gick inte att ansluta till servern. Försök igen om en stund.", "OK");
                    return;
                }
            } else {
                Workout = Workout.GetNew(dalmedorId);
                if (peId != 0) {
                    // Find entity. Will be in the days calendar or will have to be loaded
                    var todaysEntities = CacheService.GetTodaysTraining();
                    if (todaysEntities != null) {
                        foreach (var main in todaysEntities) {
                            foreach (var sub in main.SubEntities) {
                                if (sub.Id == peId) {
                                    Entity = sub;
                                    break;
                                }
                            }
                        }
                    }
                    if (Entity == null) {
                        // Load
                        Entity = Task.Run(() => ApiService.GetPersonalTrainingPlanEntityAsync(peId)).GetAwaiter().GetResult();
                    }
                    if (Entity != null) {
                        // Each range contributes its midpoint, and an upper bound of 0 or less
                        // counts as equal to the lower bound. For example, 5000 to 7000 gives
                        // 6000, and 5000 to 0 gives 5000. Midpoints of sub-entries are added on
                        // top.
                        var distance = (Entity.DistanceFrom + (Entity.DistanceTo > 0 ? Entity.DistanceTo : Entity.DistanceFrom)) / 2;
                        var length = (Entity.DurationFrom + (Entity.DurationTo > 0 ? Entity.DurationTo : Entity.DurationFrom)) / 2;
                        foreach (var sub in Entity.SubEntities) {
                            distance += (sub.DistanceFrom + (sub.DistanceTo > 0 ? sub.DistanceTo : sub.DistanceFrom)) / 2;
                            length += (sub.DurationFrom + (sub.DurationTo > 0 ? sub.DurationTo : sub.DurationFrom)) / 2;
                        }
                        Workout.Name = Entity.Title;
                        // DayIndex is zero-based, so it is shown plus one.
                        Workout.NotePublic = $"Träningsprogram dag {Entity.DayIndex + 1}\n{Entity.Description}";
                        Workout.Distance = (float)distance;
                        Workout.Duration = (float)length;
                        Workout.Sport.Id = Sport.GetDalmedorId((int)Entity.TrainingType);
                        // Only running entries get a workout type mapped; every other training
                        // type keeps the type of the new workout.
                        if (Entity.TrainingType == Models.TrainingPlans.Enums.EntityTrainingType.Run) {
                            switch (Entity.WorkoutType) {
                                case Models.TrainingPlans.Enums.EntityWorkoutType.Distance:
                                    Workout.WorkoutType.Id = 0;
                                    break;
                                case Models.TrainingPlans.Enums.EntityWorkoutType.Intervals:
                                    // Intervals pick between two type ids using 400 on the summed
                                    // distance: 800 gives 3 and 300 gives 2.
                                    Workout.WorkoutType.Id = Workout.Distance > 400 ? 3 : 2;
                                    break;
                                case Models.TrainingPlans.Enums.EntityWorkoutType.LongRun:
                                    Workout.WorkoutType.Id = 5;
                                    break;
                                case Models.TrainingPlans.Enums.EntityWorkoutType.Race:
                                    Workout.WorkoutType.Id = 1;
                                    break;
                                case Models.TrainingPlans.Enums.EntityWorkoutType.Recovery:
                                    Workout.WorkoutType.Id = 8;
                                    break;
                                case Models.TrainingPlans.Enums.EntityWorkoutType.Technique:
                                    Workout.WorkoutType.Id = 11;
                                    break;
                                case Models.TrainingPlans.Enums.EntityWorkoutType.Tempo:
                                    Workout.WorkoutType.Id = 4;
                                    break;
                                default:
                                    Workout.WorkoutType.Id = 100;
                                    break;
                            }
                        }
                    }
                }
            }
            // Workout.Distance is in metres and is shown in kilometres with two decimals, so 10500
            // becomes 10.50, with the separator taken from the current culture.
            Distance = String.Format("{0:N2}", Workout.Distance / 1000);
            SelectedDistanceUnitIx = 0;
            // Worked example: 3725 seconds fill the fields with "1", "02" and "05".
            var duration = TimeSpan.FromSeconds(Workout.Duration);
            DurationHours = duration.Hours.ToString();
            DurationMinutes = duration.Minutes.ToString("D2");
            DurationSeconds = duration.Seconds.ToString("D2");
            StartTime = Workout.DateTime.TimeOfDay;
            // StartDate becomes midnight of the workout day. Setting it reaches PopulateRoutes
            // only for a race, and that call returns at once because Sports is still null; routes
            // are built by the explicit call further down.
            StartDate = Workout.DateTime.Add(-StartTime);
            // The local IntToString turns zero values into blank fields.
            HeartrateMean = IntToString(Workout.HeartrateMean);
            HeartrateMax = IntToString(Workout.HeartrateMax);
            CadenceMean = IntToString(Workout.CadenceMean);
            EffectMean = IntToString(Workout.EffectMean);
            ElevationGain = IntToString(Workout.ElevationGain);
            selectionCollection = CacheService.GetSelectionCollection(dalmedorId, 1440);
            Sports = selectionCollection.Sports;
            // The backing field is written directly so that the SelectedSportIx setter's type
            // reset does not run yet; the lines below compute the same labels. An unknown sport id
            // falls back to index 0.
            selectedSportIx = SetSelectedSportIx(Workout.Sport.Id);
            CadenceLabel = selectedSportIx > 0 && selectedSportIx < 4 ? "Kadens" : (selectedSportIx == 5 ? "Simtag/min" : "Stegfrekvens");
            CadenceUnit = selectedSportIx > 0 && selectedSportIx < 4 ? "rpm" : "spm";
            IsElevationVisible = selectedSportIx != 5 && (selectedSportIx < 10 || selectedSportIx == 14);
            // Assigning -1 passes the setter's guard without effect. SetWorkoutTypes then sets the
            // real index when the workout's type is in the list, and otherwise the index stays at
            // -1.
            SelectedWorkoutTypeIx = -1;

            WorkoutTypes = SetWorkoutTypes(Workout.Sport.Id, Workout.WorkoutType.Id);
            PopulateRoutes(Workout.IsRace);
            PopulateEquipment(true);
            OpenEquipment = new Command(() => {
                // When the list is open, the toggle collapses it to one row per chosen item, at
                // least one row; when it is closed, it expands to at most five rows. With 2 chosen
                // items out of 8 listed, opening gives 305 and closing gives 122.
                EquipmentHeight = isEquipmentOpen ? Math.Max(1, (Workout.Equipments.Count)) * SELECTION_ROW_HEIGHT : Math.Min(Equipment.Count, 5) * SELECTION_ROW_HEIGHT;
                isEquipmentOpen = !isEquipmentOpen;
                EquipmentOpenerRotation = isEquipmentOpen ? 180 : 0;
            });
            PopulateFriends(true);
            OpenFriends = new Command(() => {
                // Expanding also leaves room for all chosen friends: with 7 chosen and 9 listed it
                // opens to 7 rows, which is 427.
                FriendsHeight = isFriendsOpen ? Math.Max(1, (Workout.Friends.Count)) * SELECTION_ROW_HEIGHT : Math.Max(Workout.Friends.Count, Math.Min(Friends.Count, 5)) * SELECTION_ROW_HEIGHT;
                isFriendsOpen = !isFriendsOpen;
                FriendsOpenerRotation = isFriendsOpen ? 180 : 0;
            });
            if (Workout.Images == null) {
                Workout.Images = new List<Models.Image>();
                OnPropertyChanged("Images");
            }
            // An image counts only when it is not deleted and its URL has a dot after the last
            // slash, as in ".../a.jpg" but not ".../a". If no image counts, the list is emptied,
            // which sets the thumbnail height below to 0.
            if (Workout.Images.FindAll(o => !o.Deleted && o.Url.LastIndexOf('.') > o.Url.LastIndexOf('/')).Count == 0) {
                Workout.Images = new List<Models.Image>();
                OnPropertyChanged("Images");
            }
            // Each image takes 150, plus 10 for spacing when there are two or more, so 2 images
            // give 310.
            ThumbnailContainerHeight = (Workout.Images.Count * 150) + (Workout.Images.Count > 1 ? 10 : 0);
            AddImageCommand = new Command(() => AddImage());
            // Only the preview is cleared; Photo stays set, but the save path uploads only while
            // WorkoutImage is non-null.
            DeleteImageCommand = new Command(() => {
                WorkoutImage = null;
                OnPropertyChanged("WorkoutImage");
            });
            WorkoutTitle = workoutId == 0 ? "Nytt pass" : "Redigera pass";
            SaveWorkout = new Command(() => {
                SaveWorkoutToDalmedor();
            });
            string IntToString(int by) {
                return by == 0 ? "" : by.ToString();
            }
            // These are captured last, after SetWorkoutTypes has chosen the type, so that
            // SelectedSportIx can restore this pair.
            initialSportIx = selectedSportIx;
            initialTypeIx = SelectedWorkoutTypeIx;
        }

        /// <summary>
        /// Fills the route picker either with races for the selected sport near StartDate or with
        /// the user's saved routes. It then puts a blank row first and selects the workout's stored
        /// race id or route id.
        /// </summary>
        private void PopulateRoutes(bool isRace) {
            // The method returns early when Sports is unset, as happens when StartDate is set
            // during construction.
            if (Sports == null) {
                return;
            }
            var workoutRouteId = 0;
            var usedRoutes = new List<Route>();
            if (isRace) {
                // This blocks on the API call; the search window runs from four days before the
                // start date to four days after it.
                var races = Task.Run(() => ApiService.GetRaces(startDate.AddDays(-4), startDate.AddDays(4), Sports[SelectedSportIx].Id)).Result;
                foreach (var race in races) {
                    usedRoutes.Add(new Route { Id = race.Id, Name = race.Name, Kilometers = race.DistanceKm });
                }
                workoutRouteId = Workout.RaceId;
            } else {
                // usedRoutes refers to whatever list selectionCollection.Routes returns, so the
                // insert below changes that list.
                usedRoutes = selectionCollection.Routes;
                workoutRouteId = Workout.RouteId;
            }
            // The blank row is added only when the first row has a name. This also keeps repeat
            // calls on the shared routes list from adding a second blank row.
            if (usedRoutes.Count > 0 && !String.IsNullOrEmpty(usedRoutes[0].Name)) {
                usedRoutes.Insert(0, new Route { Id = 0, Name = "" });
            }
            Routes = usedRoutes;
            // Id 0 selects the blank row, and an id not in the list falls back to 0 because
            // FindIndex returns -1. Assigning through SelectedRouteIx can also prefill Distance.
            SelectedRouteIx = workoutRouteId == 0 ? 0 : Math.Max(Routes.FindIndex(o => o.Id == workoutRouteId), 0);
            OnPropertyChanged("Routes");
            OnPropertyChanged("SelectedRouteIx");
        }
        /// <summary>
        /// Rebuilds the equipment list with the chosen items first, marked as used. After them come
        /// the cached items whose type matches the sport's equipment type or is Other, each given a
        /// toggle command. A "Välj utrustning" placeholder row heads the list while nothing is
        /// chosen.
        /// </summary>
        private void PopulateEquipment(bool setHeight = false) {
            var allEquipment = new List<Equipment>();
            // The copy keeps this method's loops independent of later changes to
            // Workout.Equipments.
            var workoutEquipment = new List<Equipment>(Workout.Equipments);
            var sportType = Models.Equipment.GetEquipmentTypeForDalmedorSport(Workout.Sport.Id);
            foreach (Equipment equipment in selectionCollection.Equipment) {
                if (equipment.EquipmentType == sportType || equipment.EquipmentType == EquipmentType.Other) {
                    equipment.IsUsed = false;
                    allEquipment.Add(equipment);
                }
            }
            // Matching by id removes the catalog entry for each chosen item, so the item appears
            // only once, as the workout's own instance.
            foreach (Equipment workoutEquipmentItem in workoutEquipment) {
                foreach (Equipment availableEquipment in allEquipment) {
                    availableEquipment.IsUsed = false;
                    if (availableEquipment.Id == workoutEquipmentItem.Id) {
                        allEquipment.Remove(availableEquipment);
                        break;
                    }
                }
                workoutEquipmentItem.IsUsed = true;
            }
            allEquipment.InsertRange(0, workoutEquipment);
            foreach (Equipment equipment in allEquipment) {
                // The view's command parameter is cast to int and treated as an equipment id by
                // SetEquipment.
                equipment.ToggleEquipment = new Command(o => {
                    SetEquipment((int)o);
                });
            }
            if (Workout.Equipments.Count == 0) {
                // The placeholder row has no id of its own; its command opens and closes the list
                // instead of choosing an item.
                allEquipment.Insert(0, new Equipment { Name = "Välj utrustning", ToggleEquipment = new Command(() => {
                    EquipmentHeight = isEquipmentOpen ? Math.Max(SELECTION_ROW_HEIGHT, Workout.Equipments.Count) : Math.Max(Workout.Equipments.Count, Math.Min(Equipment.Count, 5)) * SELECTION_ROW_HEIGHT;
                    isEquipmentOpen = !isEquipmentOpen;
                    EquipmentOpenerRotation = isEquipmentOpen ? 180 : 0;
                })});
            } else if (allEquipment[0].Id == 0) {
                allEquipment.RemoveAt(0);
            }
            Equipment = allEquipment;
            // Only the first build sets the collapsed height; later rebuilds keep whatever height
            // the toggle methods chose.
            if (setHeight) {
                EquipmentHeight = Math.Max(1, Workout.Equipments.Count) * SELECTION_ROW_HEIGHT;
            }
        }
        /// <summary>
        /// Rebuilds the friends list in the same shape as the equipment list: chosen friends first,
        /// the rest of the cached friends after them, and a "Välj kompisar" placeholder while none
        /// are chosen. Unlike equipment, there is no type filter.
        /// </summary>
        private void PopulateFriends(bool setHeight = false) {
            // The copy means that removing chosen friends from allFriends leaves
            // selectionCollection.Friends untouched.
            var allFriends = new List<DalmedorUser>(selectionCollection.Friends);
            var workoutFriends = new List<DalmedorUser>(Workout.Friends);
            foreach (DalmedorUser workoutFriend in workoutFriends) {
                foreach (DalmedorUser friend in allFriends) {
                    friend.IsUsed = false;
                    if (friend.Id == workoutFriend.Id) {
                        allFriends.Remove(friend);
                        break;
                    }
                }
                workoutFriend.IsUsed = true;
            }
            allFriends.InsertRange(0, workoutFriends);
            foreach (DalmedorUser friend in allFriends) {
                friend.ToggleFriend = new Command(o => {
                    SetFriend((int)o);
                });
            }
            if (Workout.Friends.Count == 0) {
                allFriends.Insert(0, new DalmedorUser { Name = "Välj kompisar", ToggleFriend = new Command(() => {
                    FriendsHeight = isFriendsOpen ? Math.Max(1, Workout.Friends.Count) * SELECTION_ROW_HEIGHT : Math.Max(Workout.Friends.Count, Math.Min(Friends.Count, 5)) * SELECTION_ROW_HEIGHT;
                    isFriendsOpen = !isFriendsOpen;
                    FriendsOpenerRotation = isFriendsOpen ? 180 : 0;
                })});
            } else if (allFriends[0].Id == 0) {
                allFriends.RemoveAt(0);
            }
            Friends = allFriends;
            if (setHeight) {
                FriendsHeight = Math.Max(1, Workout.Friends.Count) * SELECTION_ROW_HEIGHT;
            }
        }
        /// <summary>
        /// A linear search for the sport id, which returns 0, the first sport, when nothing
        /// matches.
        /// </summary>
        private int SetSelectedSportIx(int sportId) {
            for (int i = 0; i < Sports.Count; i++) {
                if (Sports[i].Id == sportId) {
                    return i;
                }
            }
            return 0;
        }
        /// <summary>
        /// When the list is collapsed, a tap only expands it and the tapped id is ignored. When it
        /// is expanded, tapping a chosen item removes it, and tapping any other item adds it. Every
        /// change rebuilds the list, and each branch returns right after changing
        /// Workout.Equipments, so the loops never continue over a modified list.
        /// </summary>
        public void SetEquipment(int id) {
            if (!isEquipmentOpen) {
                // Expanding shows at least every chosen item and otherwise up to five rows of the
                // list.
                EquipmentHeight = Math.Max(Workout.Equipments.Count, Math.Min(Equipment.Count, 5)) * SELECTION_ROW_HEIGHT;
                EquipmentOpenerRotation = 180;
                isEquipmentOpen = true;
                PopulateEquipment();
                return;
            }
            foreach (Equipment workoutEquipment in Workout.Equipments) {
                if (workoutEquipment.Id == id) {
                    workoutEquipment.IsUsed = false;
                    Workout.Equipments.Remove(workoutEquipment);
                    PopulateEquipment();
                    return;
                }
            }
            foreach (Equipment equipment in Equipment) {
                if (equipment.Id == id) {
                    // Before a non-Other item is added, one already chosen item of the same type
                    // is dropped, so picking new shoes replaces the old ones. Items of type Other
                    // can be combined freely.
                    if (equipment.EquipmentType != EquipmentType.Other) {
                        foreach (Equipment workoutEquipment in Workout.Equipments) {
                            if (workoutEquipment.EquipmentType == equipment.EquipmentType && workoutEquipment.Id != equipment.Id) {
                                workoutEquipment.IsUsed = false;
                                Workout.Equipments.Remove(workoutEquipment);
                                break;
                            }
                        }
                    }
                    equipment.IsUsed = true;
                    Workout.Equipments.Add(equipment);
                    PopulateEquipment();
                    return;
                }
            }
        }
        /// <summary>
        /// Follows the same expand, remove and add steps as SetEquipment, but any number of friends
        /// can be chosen.
        /// </summary>
        public void SetFriend(int id) {
            if (!isFriendsOpen) {
                FriendsHeight = Math.Max(Workout.Friends.Count, Math.Min(Friends.Count, 5)) * SELECTION_ROW_HEIGHT;
                FriendsOpenerRotation = 180;
                isFriendsOpen = true;
                PopulateFriends();
                return;
            }
            foreach (DalmedorUser workoutFriend in Workout.Friends) {
                if (workoutFriend.Id == id) {
                    workoutFriend.IsUsed = false;
                    Workout.Friends.Remove(workoutFriend);
                    PopulateFriends();
                    return;
                }
            }
            foreach (DalmedorUser friend in Friends) {
                if (friend.Id == id) {
                    friend.IsUsed = true;
                    Workout.Friends.Add(friend);
                    PopulateFriends();
                    return;
                }
            }
        }
        /// <summary>
        /// Collects the main types and then the user's own types for the sport. ix counts only
        /// matching types, so it equals the position in the returned list: with main types [A, B]
        /// and user types [C], matching C sets index 2. The selection is set through
        /// SelectedWorkoutTypeIx as a side effect, and it stays unchanged when nothing matches.
        /// </summary>
        private List<WorkoutType> SetWorkoutTypes(int sportId, int selectedTypeId) {
            var ix = 0;
            workoutTypesForSport = new List<WorkoutType>();
            foreach (var type in selectionCollection.MainWorkoutTypes) {
                if (type.SportTypeId == sportId) {
                    workoutTypesForSport.Add(type);
                    if (type.Id == selectedTypeId) {
                        SelectedWorkoutTypeIx = ix;
                    }
                    ix += 1;
                }
            }
            foreach (var type in selectionCollection.UserWorkoutTypes) {
                if (type.SportTypeId == sportId) {
                    workoutTypesForSport.Add(type);
                    if (type.Id == selectedTypeId) {
                        SelectedWorkoutTypeIx = ix;
                    }
                    ix += 1;
                }
            }
            return workoutTypesForSport;
        }

        /// <summary>
        /// Converts the text fields in order and stops at the first invalid one with an alert;
        /// blank fields become 0, so optional values pass. Then it builds the wrapper, deletes
        /// images marked as deleted, creates or updates the workout, marks the plan entry done,
        /// uploads a new photo and navigates back.
        /// </summary>
        private async void SaveWorkoutToDalmedor() {
            if (String.IsNullOrWhiteSpace(Distance)) {
                Distance = "0";
            }
            // Parsing uses the current culture, matching the N2 text written into the field. In a
            // culture that uses a decimal comma, "5,5" gives 5.5 km.
            if (!double.TryParse(Distance, out double distance)) {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Oj, nu blev det fel!", "Du har skrivit in en felaktig distans. Använd bara siffror och decimalkomma.", "OK");
                return;
            }
            if (String.IsNullOrWhiteSpace(HeartrateMean)) {
                HeartrateMean = "0";
            }
            if (!Int32.TryParse(HeartrateMean, out int heartrateMean)) {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Oj, nu blev det fel!", "Du har skrivit in ett felaktigt värde för medelpuls. Använd bara siffror (utan decimaler), eller lämna tomt.", "OK");
                return;
            }
            if (String.IsNullOrWhiteSpace(HeartrateMax)) {
                HeartrateMax = "0";
            }
            if (!Int32.TryParse(HeartrateMax, out int heartrateMax)) {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Oj, nu blev det fel!", "Du har skrivit in ett felaktigt värde för maxpuls. Använd bara siffror (utan decimaler), eller lämna tomt.", "OK");
                return;
            }
            if (String.IsNullOrWhiteSpace(CadenceMean)) {
                CadenceMean = "0";
            }
            if (!Int32.TryParse(CadenceMean, out int cadenceMean)) {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Oj, nu blev det fel!", $"Du har skrivit in ett felaktigt värde för {CadenceLabel.ToLower()}. Använd bara siffror (utan decimaler), eller lämna tomt.", "OK");
                return;
            }
            if (String.IsNullOrWhiteSpace(EffectMean)) {
                EffectMean = "0";
            }
            if (!Int32.TryParse(EffectMean, out int effectMean)) {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Oj, nu blev det fel!", $"Du har skrivit in ett felaktigt värde för effekt. Använd bara siffror (utan decimaler), eller lämna tomt.", "OK");
                return;
            }
            if (String.IsNullOrWhiteSpace(ElevationGain)) {
                ElevationGain = "0";
            }
            if (!Int32.TryParse(ElevationGain, out int elevationGain)) {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Oj, nu blev det fel!", $"Du har skrivit in ett felaktigt värde för stigning. Använd bara siffror (utan decimaler), eller lämna tomt.", "OK");
                return;
            }
            // Duration parts that fail to parse quietly become 0 instead of raising an alert.
            if (!Int32.TryParse(DurationHours, out int durationHours)) {
                durationHours = 0;
            }
            if (!Int32.TryParse(DurationMinutes, out int durationMinutes)) {
                durationMinutes = 0;
            }
            if (!Int32.TryParse(DurationSeconds, out int durationSeconds)) {
                durationSeconds = 0;
            }

            try {
                // StartDate is midnight and StartTime is the time of day, so their sum is the full
                // start. If the addition throws, the save ends with no message and before the
                // spinner appears.
                Workout.DateTime = StartDate.Add(StartTime);
            } catch (Exception) {
                return;
            }
            SpinnerVisible = true;

            var friendIds = new List<int>();
            foreach (DalmedorUser friend in Workout.Friends) {
                friendIds.Add(friend.Id);
            }
            // Distance goes back to metres and the duration to seconds: 10.5 km and 1, 30, 0 give
            // 10500 and 5400. Borg values of 5 or less are sent as 0.
            var ww = new WorkoutWrapper {
                WorkoutId = Workout.WorkoutId,
                UserId = Workout.UserId,
                DateTime = Workout.DateTime,
                Distance = distance * 1000,
                Duration = durationHours * 3600 + durationMinutes * 60 + durationSeconds,
                Name = Workout.Name,
                Sport = Workout.Sport,
                WorkoutType = Workout.WorkoutType,
                RouteId = Workout.RouteId,
                Equipment = Workout.Equipments,
                HeartrateMean = heartrateMean,
                HeartrateMax = heartrateMax,
                CadenceMean = cadenceMean,
                EffectMean = effectMean,
                ElevationGain = elevationGain,
                BorgValue = Workout.Borg > 5 ? Workout.Borg : 0,
                NotePublic = Workout.NotePublic,
                NotePrivate = Workout.NotePrivate,
                Friends = friendIds
            };
            if (ww.WorkoutId == 0) {
                // Only new workouts have the local-to-UTC offset added to their time.
                ww.DateTime = ww.DateTime.AddTicks(TimeZoneOffsetTics);
            }
            // The picker choices replace the workout's own sport and type. An empty name is built
            // from the sport name, followed by a dash and the type name when a type is selected.
            if (SelectedSportIx > -1) {
                ww.Sport = Sports[SelectedSportIx];
                if (String.IsNullOrWhiteSpace(ww.Name)) {
                    ww.Name = ww.Sport.Name;
                    if (SelectedWorkoutTypeIx > -1) {
                        ww.Name += " – " + WorkoutTypes[SelectedWorkoutTypeIx].Name;
                    }
                }
            }
            if (SelectedWorkoutTypeIx > -1) {
                ww.WorkoutType = WorkoutTypes[SelectedWorkoutTypeIx];
            }
            // The selected row's id goes into RaceId or RouteId depending on the race flag, and
            // the blank row sends id 0. The route name becomes the workout name only if the name
            // is still empty after the sport step.
            if (SelectedRouteIx > -1 && SelectedRouteIx < Routes.Count) {
                if (Workout.IsRace) {
                    ww.RaceId = Routes[SelectedRouteIx].Id;
                } else {
                    ww.RouteId = Routes[SelectedRouteIx].Id;
                }
                if (String.IsNullOrWhiteSpace(ww.Name)) {
                    ww.Name = Routes[SelectedRouteIx].Name;
                }
            }
            // Source and device details are sent only when the workout is created.
            if (Workout.WorkoutId == 0) {
                ww.Source = "joggapp";
                ww.Device = Xamarin.Forms.Device.RuntimePlatform + ": " + Xamarin.Essentials.DeviceInfo.Manufacturer + " " + Xamarin.Essentials.DeviceInfo.Model + ", " + Xamarin.Essentials.DeviceInfo.VersionString + ", " + Xamarin.Essentials.VersionTracking.CurrentVersion;
            }

            // For existing workouts, images marked as deleted, whether by the user or by picking a
            // new photo, are deleted on the server. Only successful deletions leave the local
            // list, which is copied first because images are removed from it during the loop.
            if (Workout.Images != null && Workout.WorkoutId != 0) {
                var deletedImages = new List<Models.Image>(Workout.Images.FindAll(o => o.Deleted));
                foreach (Models.Image image in deletedImages) {
                    if (await ApiService.DeleteWorkoutImage(Workout.WorkoutId, image.Id)) {
                        Workout.Images.Remove(image);
                    }
                }
            }
            // Id 0 chooses create rather than update. A null result skips plan marking, upload and
            // navigation, so the only thing that follows is hiding the spinner.
            var w = Workout.WorkoutId == 0 ? ApiService.SaveWorkoutToDalmedor(ww) : ApiService.UpdateWorkout(ww);
            if (w != null && Entity != null) {
                // Links the training-plan entry to the saved workout's id.
                ApiService.PersonalEntityDone(Entity.Id, w.WorkoutId, 0);
            }
            if (w != null && WorkoutImage != null) {
                // Uploads the picked file, not the preview. If the upload fails the workout is
                // already saved, so the method flags the calendar for refresh, leaves the page and
                // returns at once.
                if (!await ApiService.AddWorkoutImage(w.WorkoutId, Photo)) {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Aj då!", "Passet är sparat, men det gick inte att ladda upp bilden. Den kanske är för stor eller i ett format som inte stödjs.", "OK");
                    Xamarin.Essentials.Preferences.Set("RefreshCalendar", true);
                    await Shell.Current.GoToAsync("..");
                    return;
                }
            }
            SpinnerVisible = false;
            if (w != null) {
                OkVisible = true;
                CacheService.SetWorkout(w);
                Xamarin.Essentials.Preferences.Set("RefreshCalendar", true);
                // Shows the OK mark for two seconds before leaving; returning false stops the
                // timer after a single run.
                Device.StartTimer(TimeSpan.FromSeconds(2), () => {
                    Shell.Current.GoToAsync("..");
                    return false;
                });
            }
        }

        /// <summary>
        /// Any exception from picking or loading the photo ends in the empty catch, and no message
        /// is shown.
        /// </summary>
        private async void AddImage() {
            try {
                // The picker runs on the main thread and is awaited, so errors that happen inside
                // the async lambda reach this try/catch.
                await Xamarin.Essentials.MainThread.InvokeOnMainThreadAsync(async () => {
                    var photo = await Xamarin.Essentials.MediaPicker.PickPhotoAsync();
                    await LoadPhotoAsync(photo);
                });
            } catch (Exception) {

            }
        }
        /// <summary>
        /// A cancelled pick (null) keeps Photo only while a preview is shown, so Photo and
        /// WorkoutImage stay paired. A picked file is read fully into bytes so that the image
        /// source can open a fresh stream each time it asks for one. Every existing image is then
        /// marked deleted and not deletable, so saving removes them and the new photo takes their
        /// place.
        /// </summary>
        async Task LoadPhotoAsync(Xamarin.Essentials.FileResult photo) {
            if (photo == null) {
                Photo = WorkoutImage == null ? null : Photo;
                return;
            }
            Photo = photo;
            var stream = await Photo.OpenReadAsync();
            // A MemoryStream is copied directly; any other stream goes through ReadFully.
            var bytes = stream is System.IO.MemoryStream ? ((System.IO.MemoryStream)stream).ToArray() : ReadFully(stream);
            WorkoutImage = new Xamarin.Forms.Image {
                Source = Xamarin.Forms.ImageSource.FromStream(() => new System.IO.MemoryStream(bytes))
            };
            foreach (var image in Workout.Images) {
                image.Deleted = true;
                image.IsDeletable = false;
            }
            OnPropertyChanged("WorkoutImage");
            OnPropertyChanged("Images");
        }

        /// <summary>
        /// Copies from the stream's current position to its end into a new byte array.
        /// </summary>
        byte[] ReadFully(Stream input) {
            using (var ms = new MemoryStream()) {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
