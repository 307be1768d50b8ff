/*
 * Runs the live workout screen: choosing a sport and sound, an optional pacer, a countdown to
 * start, pause, resume and stop of the tracker, and the flow of a virtual race or test race.
 * Navigation query values pick the mode: "peId" loads a planned training, a positive "regId" loads
 * the registration and its race, and a negative one builds a test race. On each appearance the
 * page first leaves when it has no user id, registration or test distance. It then sends any
 * locally cached workouts and a cached preliminary race result to the server. Bottom-bar panels
 * slide in and out, and only one is open at a time. ResetPage puts the screen back to its
 * pre-start state and drops the page's message subscriptions.
 */
using dalmedor.Messages;
using dalmedor.Models;
using dalmedor.Models.Speech;
using dalmedor.Models.Tracking;
using dalmedor.Models.TrainingPlans;
using dalmedor.Services;
using dalmedor.Utils;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Threading;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;
using Point = Xamarin.Forms.Point;
using Position = Xamarin.Forms.Maps.Position;

namespace dalmedor.Views
{
    [QueryProperty(nameof(PeId), nameof(peId))]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrackingPage : ContentPage, IQueryAttributable
    {
        /// <summary>
        /// Backing field for PeId. SetPersonalEntityAsync compares plan entity ids against this
        /// field.
        /// </summary>
        private int peId;

        /// <summary>
        /// Shell sets this from the "peId" query parameter (a planned training to do now), which
        /// loads that plan entity.
        /// </summary>
        public int PeId
        {
            get => peId;
            set
            {
                peId = value;
                // Not awaited. The setter returns at once while the plan entity loads in the
                // background.
                SetPersonalEntityAsync();
            }
        }

        /// <summary>
        /// RegistrationId and TestDistance are filled by ApplyQueryAttributes. The sign of
        /// RegistrationId picks the race mode: 0 means no race, below 0 means a test race, and
        /// above 0 means a real registration.
        /// </summary>
        private int DalmedorUserId;
        private int RegistrationId;
        private int TestDistance;

        /// <summary>
        /// registration holds either a server registration or a TestRaceRegistration built locally.
        /// Race is null until SetRaceSettingsAsync finds one.
        /// </summary>
        private Person user;
        private Registration registration;
        private Race Race;
        private PersonalTrainingPlanEntity Entity;
        private SpeechSettings speechSettings;
        private AutolapSettings autolapSettings;
        private ILocationConsent locationConsent;
        private ActivityService activityService;
        private System.Timers.Timer trackerTimer;
        private CancellationTokenSource cts;
        private Position position;
        private Polyline track = new Polyline
        {
            StrokeColor = Color.FromHex("ff60d7"),
            StrokeWidth = 3,
        };

        /// <summary>
        /// Largest accepted GPS accuracy, in meters, of the fix that enables Start.
        /// </summary>
        private readonly double MIN_REQUIRED_ACCURACY = 30;

        /// <summary>
        /// targetDistanceMeters holds the race's DistanceMeters. A positive value is a distance
        /// target, -1 means no target, and a value below -1 is a duration in seconds with the sign
        /// flipped. stopMeters and stopSeconds keep the totals taken when a race is stopped by
        /// hand.
        /// </summary>
        private int selectedSport;
        private bool TrackerIsRunning;
        private bool haveMap;
        private bool isRace;
        private bool wasRace;
        private bool isRaceFinished;
        private bool stopAtTarget;
        private bool hasPacer;
        private bool isFlipMapHintDispalyed;
        private double Meters;
        private double stopMeters;
        private double targetDistanceMeters;
        private int targetDurationSeconds;
        private int seconds;
        private int stopSeconds;
        private int elapsedTime;
        private int pacerSeconds;
        private int pacerDiffSeconds;
        private int countdownCounter;
        private DateTime startTime;
        private DateTime pauseStart;
        /// <summary>
        /// X offsets of the three slide-up panels. They are set once by SetSelectorPositions and
        /// reused by every slide animation, so a panel opens and closes in the same column.
        /// </summary>
        private double SportPosX;
        private double SoundPosX;
        private double AddWoPosX;

        public TrackingPage()
        {
            InitializeComponent();

            // DalmedorUserId comes from the stored user. OnAppearing reads 0 as "nobody signed in"
            // and leaves the page unless a race id or test distance is set.
            user = Person.GetUser();
            DalmedorUserId = user.DalmedorId;
            // The speech and autolap settings are built with every flag on and a kilometre
            // interval. They must exist before SetSound, because SetSound writes
            // speechSettings.Active.
            speechSettings = new SpeechSettings(true, true, true, true, true, true, IntervalEnum.Kilometer);
            autolapSettings = new AutolapSettings(true, IntervalEnum.Kilometer);

            SetSelectorPositions();
            // Restores the last sound choice and the last sport from Preferences. Sport defaults
            // to 1, sound defaults to on.
            SetSound(Preferences.Get("SoundOn", true));
            SetSport(Preferences.Get("lastUsedSport", 1));
            // Start waits for a GPS fix (InitLocation).
            EnableStart(false);
        }

        /// <summary>
        /// "regId" and "testDistance" come from the race start (RacePage), and come back as 0 from
        /// the finish page. A negative regId is a test race of sport -regId.
        /// </summary>
        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
            // A key that is absent leaves the earlier value in place. int.Parse throws on a value
            // that is not an integer.
            if (query.TryGetValue("regId", out string regId))
            {
                RegistrationId = int.Parse(Uri.UnescapeDataString(regId));
            }
            if (query.TryGetValue("testDistance", out string testDistance))
            {
                TestDistance = int.Parse(Uri.UnescapeDataString(testDistance));
            }
        }

        /// <summary>
        /// Returning true stops the platform's own back action. HandleBackNavigation decides
        /// instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            HandleBackNavigation();
            return true;
        }

        /// <summary>
        /// Centres the map on the current position and enables Start once the fix is good enough.
        /// </summary>
        private void DisplayCurLoc()
        {
            // Only delegates. It is called from OnAppearing until haveMap is set, and again when a
            // race is chosen in RaceYesClicked.
            InitLocation();
        }

        private void EnableStart(bool enable)
        {
            Start.IsEnabled = enable;
        }

        /// <summary>
        /// The four buttons of the bottom bar, in the order CloseSelectors takes their panels.
        /// </summary>
        private void EnableButtons(bool sport, bool sound, bool settings, bool add)
        {
            SportSelector.IsEnabled = sport;
            SoundSelector.IsEnabled = sound;
            WorkoutSettings.IsEnabled = settings;
            AddWorkout.IsEnabled = add;
        }

        /// <summary>
        /// Looks up the user's registration with the id RegistrationId and caches it for the finish
        /// page. Without such a registration it is null.
        /// </summary>
        private void SetRegistration()
        {
            registration = null;
            // Takes the first registration whose Id equals RegistrationId. A null is cached too,
            // so an old cached registration does not survive a failed lookup.
            foreach (var r in ApiService.GetRegistrationsForPerson(user.Id))
            {
                if (r.Id == RegistrationId)
                {
                    registration = r;
                    break;
                }
            }
            CacheService.SetRegistration(registration);
        }

        private void UpdateLatLong(Location location)
        {
            // Four decimals, so a latitude of 59.329312 is shown as 59.3293.
            LatLong.Text = $"{location.Latitude:F4} {location.Longitude:F4}";
        }

        /// <summary>
        /// The route line is put on the map with its first point.
        /// </summary>
        private void DrawTrack(Position position)
        {
            // An empty Geopath means the polyline is not on the map. This holds after ResetPage
            // too, which clears both the path and MapElements, so the first new point adds the
            // line again.
            if (track.Geopath.Count == 0)
            {
                map.MapElements.Add(track);
            }
            track.Geopath.Add(position);
        }

        public void StartClicked(object sender, EventArgs e)
        {
            // Start is disabled at once so a second tap cannot run a second countdown. The
            // countdown length is 3 seconds.
            EnableStart(false);
            CountdownToStart(3);
        }

        public void PauseClicked(object sender, EventArgs e)
        {
            PauseTracker();
            Pause.IsVisible = false;
            Resume.IsVisible = true;
        }

        public void ResumeClicked(object sender, EventArgs e)
        {
            ResumeTracker();
            Resume.IsVisible = false;
            Pause.IsVisible = true;
        }

        public void StopClicked(object sender, EventArgs e)
        {
            // A plain Stop tap is never a cancel. Cancelling comes from the discard and
            // race-cancel paths.
            StopClicked(false);
        }

        /// <summary>
        /// In a race, stopping takes the result where it stands, as reaching the target does, and
        /// cancel leaves the race unsaved. Outside a race the tracker pauses and the save overlay
        /// asks what to do; cancel throws the workout away.
        /// </summary>
        private async void StopClicked(bool cancel)
        {
            if (isRace)
            {
                // The result is frozen here from the live Meters and elapsedTime before FinishRace
                // runs. The workout is saved only when a user id is known, while FinishRace is
                // reached either way.
                if (!cancel)
                {
                    stopMeters = Meters;
                    stopSeconds = elapsedTime;
                    if (DalmedorUserId != 0)
                    {
                        SaveWorkout();
                    }
                }
                FinishRace(!cancel);
                return;
            }

            // Pausing first stops the clock while the save overlay is open. Resume on the overlay
            // then continues from the same totals.
            if (TrackerIsRunning)
            {
                PauseTracker();
            }
            if (!cancel)
            {
                SaveOverlay.IsVisible = true;
                return;
            }
            // Location updates are stopped only when a consent object exists. It is null until
            // something assigns it.
            if (locationConsent != null)
            {
                await locationConsent.StopLocationUpdates();
            }
            ResetPage(true);
        }

        public void SaveWorkoutClicked(object sender, EventArgs e)
        {
            SaveWorkout();
        }

        public void ResumeWorkoutClicked(object sender, EventArgs e)
        {
            // Hides the overlay before resuming so the stats are visible again as the tracker
            // restarts.
            SaveOverlay.IsVisible = false;
            ResumeClicked(sender, e);
        }

        public void DiscardWorkoutClicked(object sender, EventArgs e)
        {
            SaveOverlay.IsVisible = false;
            // Discarding uses the cancel path, which outside a race stops location updates and
            // resets the page.
            StopClicked(true);
        }

        /// <summary>
        /// Puts the shown stats, route and buttons back as before a start (the counters are reset
        /// by the next start). isRace is cleared, so a caller that needs it afterwards keeps it in
        /// wasRace first.
        /// </summary>
        private void ResetPage(bool enableStart)
        {
            // After a reset the page no longer handles the location, location error,
            // service-stopped and no-location messages.
            MessagingCenter.Unsubscribe<LocationMessage>(this, "Location");
            MessagingCenter.Unsubscribe<StopServiceMessage>(this, "ServiceStopped");
            MessagingCenter.Unsubscribe<LocationErrorMessage>(this, "LocationError");
            MessagingCenter.Unsubscribe<LocationMessage>(this, "NoLocation");

            isRace = false;
            stopAtTarget = false;
            // Only labels, the route and the pins are cleared. Meters, seconds and the other
            // counters keep their values until the next start.
            Time.Text = Pace.Text = AvgPace.Text = "0:00";
            Dist.Text = "0";
            DistUnit.Text = "meter";
            track.Geopath.Clear();
            map.MapElements.Clear();
            map.Pins.Clear();

            Add.IsVisible = false;
            Resume.IsVisible = false;
            Start.IsVisible = true;
            // Callers pass false when a new GPS fix must enable Start again.
            EnableStart(enableStart);
        }

        public void MapFlipHintClicked(object sender, EventArgs e)
        {
            MapFlipHint.IsVisible = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            SpinnerOverlay.IsVisible = false;
            // Without a user id, a registration id or a test distance there is nothing to track,
            // so the page goes back one level.
            if (DalmedorUserId == 0 && RegistrationId == 0 && TestDistance == 0)
            {
                Shell.Current.GoToAsync("..");
                return;
            }

            // The map is centred only once per page instance. Later appearances keep the current
            // map view.
            if (!haveMap)
            {
                DisplayCurLoc();
            }
            // Not awaited. Race checks and dialogs run while the rest of OnAppearing continues.
            if (RegistrationId != 0)
            {
                SetRaceSettingsAsync();
            }

            // Eventuellt kvarliggande händelser
            try
            {
                // Sends each cached workout in turn. A WorkoutId above 0 counts as saved, and any
                // other reply keeps the workout for a later try. Example: with 3 cached and 2
                // accepted, the alert reports 2 and the cache keeps 1.
                int movedCounter = 0;
                List<WorkoutWrapper> eventWorkouts = CacheService.GetLocallySavedWorkouts();
                List<WorkoutWrapper> stillUnsaved = new List<WorkoutWrapper>();
                if (eventWorkouts.Count > 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SpinnerOverlay.IsVisible = true;
                    });
                    foreach (var workout in eventWorkouts)
                    {
                        if (ApiService.SaveWorkoutToDalmedor(workout).WorkoutId > 0)
                        {
                            movedCounter++;
                        }
                        else
                        {
                            stillUnsaved.Add(workout);
                        }
                    }
                    // The cache is rewritten only after the loop. If any call throws, this step is
                    // skipped and the cached list stays as it was.
                    if (stillUnsaved.Count == 0)
                    {
                        CacheService.ClearLocallySavedWorkouts();
                    }
                    else
                    {
                        CacheService.SetLocallySavedWorkouts(stillUnsaved);
                    }

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SpinnerOverlay.IsVisible = false;
                    });
                    if (movedCounter > 0)
                    {
                        // The noun gets the plural ending only when more than one workout was
                        // sent.
                        DisplayAlert("Sparade pass", $"{movedCounter} aktivitet{(movedCounter > 1 ? "er" : "")} som inte hade sparats tidigare har nu sparats till Dalmedor", "OK");
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while sending cached workouts only hides the spinner. The page stays
                // usable.
                Device.BeginInvokeOnMainThread(() =>
                {
                    SpinnerOverlay.IsVisible = false;
                });
            }

            // Om resultat för tävling är tillgängligt, skicka till server
            var preliminaryResult = CacheService.GetPreliminaryResult();
            // A result cached earlier is sent again on each appearance until the server accepts
            // it.
            if (preliminaryResult != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    SpinnerOverlay.IsVisible = true;
                });
                var result = ApiService.SaveResult(preliminaryResult);
                Device.BeginInvokeOnMainThread(() =>
                {
                    SpinnerOverlay.IsVisible = false;
                });
                // Accepted means a non-null result with Id above 0. The result is cached for the
                // finish page, the preliminary copy is cleared so it is not sent twice, and the
                // page moves to the finish page. Otherwise the preliminary result stays cached.
                if (result != null && result.Id > 0)
                {
                    CacheService.SetResult(result);
                    CacheService.SavePreliminaryResult(null);
                    Shell.Current.GoToAsync($"{nameof(RaceFinishPage)}?raceId={result.RaceId}&resultId={result.Id}");
                }
            }
        }

        /// <summary>
        /// Returns early when there is no registration, or when distance has already been covered.
        /// A page that reappears mid-workout therefore keeps its race settings.
        /// </summary>
        private async void SetRaceSettingsAsync()
        {
            // Om man tränar med Dalmedor
            if (RegistrationId == 0 || Meters > 0) return;

            // Om testdistanslopp
            if (RegistrationId < 0)
            {
                // The test race uses the query's test distance, or 1000 m when none was given. The
                // sport is the absolute value of the registration id, so regId -2 gives sport 2.
                registration = new TestRaceRegistration(TestDistance > 0 ? TestDistance : 1000);
                registration.SportId = -RegistrationId;
                CacheService.SetRegistration(registration);
                DalmedorLogo.IsVisible = false;
                // The race name is shown with each period turned into a comma.
                TitleBar.Text = registration.RaceName.Replace('.', ',');
                RaceCancel.IsVisible = true;
                targetDistanceMeters = registration.DistanceMeters;
                targetDurationSeconds = 0;
                SetUnits(registration.SportId);
                SetSport(registration.SportId, false);
                // In a test race the sport can still be changed. The add button is off in both
                // race modes.
                EnableButtons(true, true, true, false);
                PacerOptions.IsVisible = registration.SportId == (int)SportEnum.Running;
                stopAtTarget = true;
                isRace = true;
                // An empty Race object keeps later code that reads Race from finding null in test
                // races.
                Race = new Race();
            }
            else
            {
                // After this call registration may still be null (the registrations could not be
                // read), and then there is no race either.
                SetRegistration();

                // Sätt target length
                Race = registration == null ? null : ApiService.GetRace(registration.RaceId);
                // A failed registration lookup and a failed race fetch both end here. The page
                // goes back and no race state is set.
                if (Race == null)
                {
                    await DisplayAlert("Ingen kontakt med servern", "Det går inte att få kontakt med servern just nu, vi kan därför inte hämta de uppgifter som behövs för att du ska kunna springa loppet virtuellt. Försök igen om en liten stund.", "OK");
                    await Shell.Current.GoToAsync("..");
                    return;
                }
                // Both window checks compare against UtcNow. A race can be run only between
                // VirtualStartAt and VirtualEndAt.
                if (Race.VirtualStartAt > DateTime.UtcNow)
                {
                    await DisplayAlert("Loppet har inte startat än", $"{Race.Name} går {Race.VirtualStartAt:d MMM HH:mm}–{Race.VirtualEndAt:d MMM HH:mm}. Du kan inte delta i loppet än.", "OK");
                    await Shell.Current.GoToAsync("..");
                    return;
                }
                if (Race.VirtualEndAt < DateTime.UtcNow)
                {
                    await DisplayAlert("Loppet är avslutat", $"{Race.Name} gick {Race.VirtualStartAt:d MMM HH:mm}–{Race.VirtualEndAt:d MMM HH:mm}. Du kan inte längre delta i loppet.", "OK");
                    await Shell.Current.GoToAsync("..");
                    return;
                }

                // The organization's app settings for this race are stored as JSON in Preferences
                // for use elsewhere.
                AppSettings appSettings = ApiService.GetAppSetings(Race.OrganizationId, Race.Id);
                Preferences.Set("AppSettings", JsonConvert.SerializeObject(appSettings));

                DalmedorLogo.IsVisible = false;
                // Removes a space followed by the current local year from the race name for the
                // title.
                TitleBar.Text = registration.RaceName.Replace($" {DateTime.Now.Year}", "");
                RaceCancel.IsVisible = true;
                targetDistanceMeters = registration.DistanceMeters;
                // A distance below -1 is a time race. For example, -3600 gives a 3600 s target and
                // stopAtTarget is true. 5000 gives a 5000 m target, and a pacer is offered for
                // running. -1 gives no target, stopAtTarget is false, and only then is the manual
                // RaceStop enabled.
                targetDurationSeconds = targetDistanceMeters < -1 ? Math.Abs((int)targetDistanceMeters) : 0;
                PacerOptions.IsVisible = registration.SportId == (int)SportEnum.Running && targetDistanceMeters > 0;
                stopAtTarget = targetDistanceMeters > 0 || targetDurationSeconds > 0;
                RaceStop.IsEnabled = targetDistanceMeters == -1;
                isRace = true;
                SetUnits(registration.SportId);
                SetSport(registration.SportId, false);
                // The sport is fixed by the registration, so the sport button is disabled for real
                // races.
                EnableButtons(false, true, true, false);
            }
        }

        private void SetUnits(int sportId)
        {
            // Cycling shows speed in km/h. Every other sport shows pace in min/km.
            string unit = sportId == (int)SportEnum.Cycling ? "km/h" : "min/km";
            PaceUnit.Text = AvgPaceUnit.Text = unit;
            PaceHeading.Text = unit == "km/h" ? TextUtils.Translate("Tracking_Speed") : TextUtils.Translate("Tracking_Tempo");
            AvgPaceHeading.Text = unit == "km/h" ? TextUtils.Translate("Tracking_AvgSpeed") : TextUtils.Translate("Tracking_AvgTempo");
        }

        private async void SetPersonalEntityAsync()
        {
            // A planned training hides the tab bar and shifts the title and subtitle to the right.
            Shell.SetTabBarIsVisible(this, false);
            DalmedorLogo.IsVisible = false;
            TitleBar.TranslationX = 6;
            SubTitle.TranslationX = 15;

            // Hämta PE:n, om en sådan har angetts
            if (PeId > 0)
            {
                // Om PE:n finns i dagens träningar
                var todaysTraining = CacheService.GetTodaysTraining();
                // Looks through the cached sub-entities of today's training first. The server is
                // asked only when no cached entity matches.
                if (todaysTraining != null)
                {
                    foreach (var tpe in todaysTraining)
                    {
                        foreach (var pe in tpe.SubEntities)
                        {
                            if (pe.Id == peId)
                            {
                                Entity = pe;
                                break;
                            }
                        }
                    }
                }
                if (Entity == null)
                {
                    Entity = await ApiService.GetPersonalTrainingPlanEntityAsync(peId);
                }
            }

            // Without an entity, for example when PeId is 0 or the fetch returns nothing, the
            // screen falls back to the last used sport.
            if (Entity == null)
            {
                SetSport(Preferences.Get("lastUsedSport", 1));
                return;
            }

            SubTitle.Text = Entity.Title;
            SubTitle.IsVisible = true;
            // The entity's TrainingType is used directly as the sport number.
            SetSport((int)Entity.TrainingType);
        }

        public void ToggleLatLong(object sender, EventArgs e)
        {
            LatLong.IsVisible = !LatLong.IsVisible;
        }

        private void SetSelectorPositions()
        {
            // Places the panels at 1/8, 3/8 and 7/8 of the display width, minus fixed offsets.
            // With 1080 px the values are 115, 370 and 895.
            SportPosX = App.DisplayWidthPx * 0.125 - 20;
            SoundPosX = App.DisplayWidthPx * 0.375 - 35;
            AddWoPosX = App.DisplayWidthPx * 0.875 - 50;
            SportOptions.TranslationX = SportPosX;
            SoundOptions.TranslationX = SoundPosX;
            AddOptions.TranslationX = AddWoPosX;
        }

        /// <summary>
        /// Closes every panel. It is used before global settings and the workout settings alert.
        /// </summary>
        private void CloseSelectors()
        {
            CloseSelectors(true, true, true, true);
        }

        /// <summary>
        /// Each open panel slides down to Y 550 in 150 ms and is then hidden. The panels close one
        /// after another, and a hidden panel is skipped.
        /// </summary>
        private async void CloseSelectors(bool closeSport, bool closeSound, bool closeSettings, bool closeAdd)
        {
            if (closeSport && SportOptions.IsVisible)
            {
                await SportOptions.TranslateTo(SportPosX, 550, 150);
                SportOptions.IsVisible = false;
            }
            if (closeSound && SoundOptions.IsVisible)
            {
                await SoundOptions.TranslateTo(SoundPosX, 550, 150);
                SoundOptions.IsVisible = false;
            }
            if (closeSettings && WorkoutSettingsContainer.IsVisible)
            {
                await WorkoutSettingsContainer.TranslateTo(0, 550, 150);
                WorkoutSettingsContainer.IsVisible = false;
            }
            if (closeAdd && AddOptions.IsVisible)
            {
                await AddOptions.TranslateTo(AddWoPosX, 550, 150);
                AddOptions.IsVisible = false;
            }
        }

        public void SportSelectorClicked(object sender, EventArgs e)
        {
            ToggleSportSelector();
        }

        public async void ToggleSportSelector()
        {
            // Not awaited. The other panels slide away while this one toggles.
            CloseSelectors(false, true, true, true);
            if (SportOptions.IsVisible)
            {
                await SportOptions.TranslateTo(SportPosX, 550, 150);
                SportOptions.IsVisible = false;
            }
            else
            {
                SportOptions.IsVisible = true;
                // Opens by sliding up to Y -30 over 250 ms with an ease-out curve. It closes back
                // to Y 550.
                await SportOptions.TranslateTo(SportPosX, -30, 250, Easing.CubicOut);
            }
        }

        public void SetSport(object sender, EventArgs e)
        {
            // A CommandParameter that does not parse gives 0. SetSport shows 0 as running, but 0
            // is what is stored as the last used sport.
            int.TryParse((string)((Button)sender).CommandParameter, out int sport);
            // The sport name replaces the title only outside a race, so a race title is kept.
            SetSport(sport, !isRace);
            ToggleSportSelector();

            Preferences.Set("lastUsedSport", sport);
        }

        public void SetSport(int sport, bool setTitle = true)
        {
            var sportText = "";
            var unit = "";
            selectedSport = sport;
            // Clears the highlight of the four selectable sports first. Swimming and the
            // non-distance sports then leave none highlighted.
            SportSelector_1.TextColor = (Color)Application.Current.Resources["TextMedium"];
            SportSelector_2.TextColor = (Color)Application.Current.Resources["TextMedium"];
            SportSelector_4.TextColor = (Color)Application.Current.Resources["TextMedium"];
            SportSelector_5.TextColor = (Color)Application.Current.Resources["TextMedium"];
            switch (sport)
            {
                // Distance sports set a pace or speed unit. The other sports leave the unit empty,
                // so the unit labels show blank.
                case (int)SportEnum.Running:
                    SportSelector_1.TextColor = (Color)Application.Current.Resources["Primary"];
                    SportSelector.Text = "\uF70C"; // 1
                    sportText = "Löpning";
                    unit = "min/km";
                    break;
                case (int)SportEnum.Cycling:
                    SportSelector_2.TextColor = (Color)Application.Current.Resources["Primary"];
                    SportSelector.Text = "\uF84A"; // 2
                    sportText = "Cykling";
                    unit = "km/h";
                    break;
                case (int)SportEnum.Swimming:
                    SportSelector.Text = "\uF5C4"; // 3
                    sportText = "Simning";
                    unit = "min/100 m";
                    break;
                case (int)SportEnum.Skiing:
                    SportSelector_4.TextColor = (Color)Application.Current.Resources["Primary"];
                    SportSelector.Text = "\uF7CA"; // 4
                    sportText = "Skidor";
                    unit = "min/km";
                    break;
                case (int)SportEnum.Walking:
                    SportSelector_5.TextColor = (Color)Application.Current.Resources["Primary"];
                    SportSelector.Text = "\uF554"; // 5
                    sportText = "Gång";
                    unit = "min/km";
                    break;
                case (int)SportEnum.StrengthTraining:
                    SportSelector.Text = "\uF44B"; // 6
                    sportText = "Styrketräning";
                    break;
                case (int)SportEnum.Combat:
                    SportSelector.Text = "\uF438"; // 7
                    sportText = "Kampsport";
                    break;
                case (int)SportEnum.Group:
                    SportSelector.Text = "\uF0C0"; // 8
                    sportText = "Gruppträning";
                    break;
                case (int)SportEnum.CrossFit:
                    SportSelector.Text = "XF"; // 9
                    sportText = "CrossFit";
                    break;
                case (int)SportEnum.Racket:
                    SportSelector.Text = "\uF45A"; // 10
                    sportText = "Racketsport";
                    break;
                case (int)SportEnum.Ballgames:
                    SportSelector.Text = "\uF45F"; // 11
                    sportText = "Bollsport";
                    break;
                case (int)SportEnum.Other:
                    SportSelector.Text = "\uF335"; // 12
                    sportText = "Övrigt";
                    break;
                case (int)SportEnum.Note:
                    SportSelector.Text = "\uF10E"; // 13
                    sportText = "Notering";
                    break;
                default: // Tillbaka till springa
                    SportSelector.Text = "\uF70C"; // 1
                    sportText = "Löpning";
                    unit = "min/km";
                    break;
            }
            if (setTitle)
            {
                TitleBar.Text = sportText;
            }
            PaceUnit.Text = AvgPaceUnit.Text = unit;
            // Only km/h switches the headings to speed. An empty unit keeps the tempo headings.
            PaceHeading.Text = unit == "km/h" ? "Hastighet" : "Tempo";
            AvgPaceHeading.Text = unit == "km/h" ? "Medelhastighet" : "Medelempo";
        }

        public void SoundSelectorClicked(object sender, EventArgs e)
        {
            ToggleSoundSelector();
        }

        public async void ToggleSoundSelector()
        {
            CloseSelectors(true, false, true, true);
            if (SoundOptions.IsVisible)
            {
                await SoundOptions.TranslateTo(SoundPosX, 500, 250);
                SoundOptions.IsVisible = false;
            }
            else
            {
                SoundOptions.IsVisible = true;
                await SoundOptions.TranslateTo(SoundPosX, 10, 200, Easing.CubicOut);
            }
        }

        public void SetSound(object sender, EventArgs e)
        {
            // Highlights the tapped button. Its CommandParameter is parsed as a bool, and a value
            // that does not parse turns sound off.
            SoundOn.TextColor = (Color)Application.Current.Resources["TextMedium"];
            SoundOff.TextColor = (Color)Application.Current.Resources["TextMedium"];

            ((Button)sender).TextColor = (Color)Application.Current.Resources["Primary"];
            bool.TryParse((string)((Button)sender).CommandParameter, out bool isOn);
            SetSound(isOn);
            ToggleSoundSelector();
        }

        public void SetSound(bool isOn)
        {
            // The same choice drives the speech output and is saved in Preferences under
            // "SoundOn", which the constructor reads at the next start of the page.
            SoundSelector.Text = isOn ? "\uF6A8" : "\uF6A9";
            speechSettings.Active = isOn;
            Preferences.Set("SoundOn", isOn);
        }

        public void SoundSettings(object sender, EventArgs e)
        {
            ToggleSoundSelector();
        }

        public async void AddWorkoutClicked(object sender, EventArgs e)
        {
            // Shows the spinner while Shell opens the edit page for a new workout, which is id 0.
            Device.BeginInvokeOnMainThread(() =>
            {
                SpinnerOverlay.IsVisible = true;
            });

            await Shell.Current.GoToAsync("WorkoutEditPage?workoutId=0");

            Device.BeginInvokeOnMainThread(() =>
            {
                SpinnerOverlay.IsVisible = false;
            });
        }

        public async void ToggleAddSelector()
        {
            // Same toggle pattern as the sound panel: the others close, and this one slides to Y
            // 10 or back to Y 500.
            CloseSelectors(true, true, true, false);
            if (AddOptions.IsVisible)
            {
                await AddOptions.TranslateTo(AddWoPosX, 500, 250);
                AddOptions.IsVisible = false;
            }
            else
            {
                AddOptions.IsVisible = true;
                await AddOptions.TranslateTo(AddWoPosX, 10, 200, Easing.CubicOut);
            }
        }

        public async void WorkoutSettingsClicked(object sender, EventArgs e)
        {
            CloseSelectors();
            await DisplayAlert("🚧 🚧 🚧 🚧 🚧 🚧 🚧", "\n\nUnder construction\n\n", "OK");
        }

        private void OnTimeChanged(object sender, EventArgs e)
        {
            // The pickers' indexes are used as the values: seconds, minutes and hours. Example:
            // hours 1, minutes 30, seconds 0 gives 5400.
            int time = PacerSeconds.SelectedIndex
                        + PacerMinutes.SelectedIndex * 60
                        + PacerHours.SelectedIndex * 3600;
            // Set stays disabled for a zero time and for the time already in use.
            SetPacer.IsEnabled = time > 0 && time != pacerSeconds;
        }

        private void OnNoPacerClicked(object sender, EventArgs e)
        {
            // Removing the pacer puts the tempo heading and min/km unit back, and shows "--:--"
            // until pace values arrive.
            hasPacer = false;
            pacerSeconds = 0;
            PaceHeading.Text = TextUtils.Translate("Tracking_Tempo");
            Pace.Text = "--:--";
            Pace.TextColor = Color.Black;
            PaceUnit.Text = "min/km";
            PacerOptions.IsVisible = false;
            PacerInfo.IsVisible = false;
            ShowMapFlipHint();
        }

        private void OnSetPacerClicked(object sender, EventArgs e)
        {
            hasPacer = true;
            // Same sum as OnTimeChanged. The time is written twice: once as PacerTime via
            // TimeUtils, and once as zero-padded hh:mm:ss in Pace, for example 01:30:00.
            pacerSeconds = PacerSeconds.SelectedIndex
                            + PacerMinutes.SelectedIndex * 60
                            + PacerHours.SelectedIndex * 3600;
            PacerTime.Text = TimeUtils.SecondsToTimeString(pacerSeconds);
            PaceHeading.Text = TextUtils.Translate("Tracking_Pacer");
            Pace.Text = $"{PacerHours.SelectedIndex:D2}:{PacerMinutes.SelectedIndex:D2}:{PacerSeconds.SelectedIndex:D2}";
            PaceUnit.Text = TextUtils.Translate("Tracking_ChangePacer");
            PacerOptions.IsVisible = false;
            PacerInfo.IsVisible = true;
            ShowMapFlipHint();
        }

        private void OnChangePacerClicked(object sender, EventArgs e)
        {
            // Only an active pacer can be changed. The no-pacer button is relabelled as a remove
            // action when the options reopen.
            if (hasPacer)
            {
                NoPacer.Text = TextUtils.Translate("Tracking_RemovePacer");
                PacerOptions.IsVisible = true;
            }
        }

        private void OnClosePacerClicked(object sender, EventArgs e)
        {
            PacerOptions.IsVisible = false;
            ShowMapFlipHint();
        }

        private void ShowMapFlipHint()
        {
            // Shown at most once per page instance, and only on the first launch of the current
            // app version. The timer hides it after 4 s.
            if (!isFlipMapHintDispalyed && VersionTracking.IsFirstLaunchForCurrentVersion)
            {
                MapFlipHint.IsVisible = true;
                Device.StartTimer(TimeSpan.FromSeconds(4), () =>
                {
                    MapFlipHint.IsVisible = false;
                    return false; // False kör bara en gång
                });
                isFlipMapHintDispalyed = true;
            }
        }

        public void SelectRaceClicked(object sender, System.EventArgs e)
        {
            // The frame is made fully opaque because RaceNoClicked leaves it faded to 0.
            RaceFrame.IsVisible = true;
            RaceFrame.Opacity = 1;
            RaceFrame.TranslateTo(0, 0, 100);
        }

        public async void RaceYesClicked(object sender, System.EventArgs e)
        {
            // Maps the three choices to 70000, 120000 and 160000 m. Cancel, or any other reply, is
            // handled as declining the race.
            string resp = await DisplayActionSheet("Vilken distans ska du cykla?", "Avbryt", default, new[] { "7 mil", "12 mil", "16 mil" });
            if (resp == "7 mil")
            {
                targetDistanceMeters = 70000;
            }
            else if (resp == "12 mil")
            {
                targetDistanceMeters = 120000;
            }
            else if (resp == "16 mil")
            {
                targetDistanceMeters = 160000;
            }
            else
            {
                RaceNoClicked(sender, e);
                return;
            }

            // Zeroes the distance and time and clears the map before the race, so nothing from a
            // previous workout counts.
            seconds = 0;
            Meters = 0;
            Time.Text = Pace.Text = AvgPace.Text = "0:00";
            Dist.Text = "0";
            DistUnit.Text = "meter";
            map.MapElements.Clear();
            map.Pins.Clear();
            DisplayCurLoc();

            // A chosen race always stops at its target and is always cycling. The title is not
            // replaced by the sport name.
            stopAtTarget = true;
            isRace = true;
            SetSport((int)SportEnum.Cycling, false);
            // The frame slides up in two steps, with the title changed between them, then hides.
            await RaceFrame.TranslateTo(0, -200, 100);
            TitleBar.Text = "Skogsrundan";
            RaceCancel.IsVisible = true;
            await RaceFrame.TranslateTo(0, -500, 300);
            RaceFrame.IsVisible = false;
            EnableStart(true);
            EnableButtons(false, true, true, false);
        }

        public async void RaceNoClicked(object sender, System.EventArgs e)
        {
            // Not awaited, so the slide and the fade run together.
            RaceFrame.TranslateTo(-500, 0, 200);
            await RaceFrame.FadeTo(0, 250);
            RaceFrame.IsVisible = false;
            RaceFlag.IsVisible = true;
            EnableStart(true);
            // Declining a race frees all four bottom-bar buttons and enables Start.
            EnableButtons(true, true, true, true);
        }

        public async void RaceCancelClicked(object sender, EventArgs e)
        {
            // The accept button is the "continue" choice, so a true reply keeps the race going. A
            // race with RegistrationId 0, picked from the race frame, is cancelled without asking.
            if (RegistrationId < 0)
            {
                if (await DisplayAlert("", "Vill du avbryta testloppet?", "Nej, fortsätt", "Ja, avbryt"))
                {
                    return;
                }
            }
            if (RegistrationId > 0)
            {
                // Shows the race's end time so the user knows how long a later attempt remains
                // open. Race is set here because SetRaceSettingsAsync returns early otherwise.
                string answer = $"(Du har till och med {Race.VirtualEndAt:d MMMM kl HH:mm} på dig.)";
                if (await DisplayAlert("", "Vill du avbryta och genomföra loppet vid ett senare tillfälle? " + answer, "Nej, fortsätt", "Ja, avbryt"))
                {
                    return;
                }
            }

            StopClicked(true);
        }

        public async void GlobalSettingsClicked(object sender, EventArgs e)
        {
            // Global settings are not opened while the tracker runs.
            if (TrackerIsRunning)
            {
                return;
            }

            CloseSelectors();
            await App.GlobalSettingsClicked();
        }

        public void FlipMapClicked(object sender, EventArgs e)
        {
            FlipMap();
        }

        private void SetTabBarVisibility(bool isVisible)
        {
            // On iOS the Bar element is shown whenever the tab bar is hidden.
            Shell.SetTabBarIsVisible(this, isVisible);
            // Fakespela fullscreen i iOS
            if (Device.RuntimePlatform == Device.iOS)
            {
                Bar.IsVisible = !isVisible;
            }
        }

        private void SetTrackingVisibility(bool isVisible)
        {
            // true forces the stats face and false forces the map face. If that face is already
            // showing, nothing happens.
            FlipMap(isVisible, !isVisible);
        }

        private async void FlipMap(bool forceTracker = false, bool forceMap = false)
        {
            // With no force flag the faces always swap. With a flag, the call returns when its
            // face is already up.
            if (forceTracker && tracker.IsVisible)
            {
                return;
            }
            if (forceMap && MapWrapper.IsVisible)
            {
                return;
            }

            if (tracker.IsVisible)
            {
                // The incoming face is first turned 90 degrees away. The outgoing face turns out
                // in 200 ms, the visibility is swapped, and the incoming face turns back to 0 in
                // 200 ms.
                MapWrapper.RotationY = -90;
                await tracker.RotateYTo(90, 200, Easing.SinIn);
                tracker.IsVisible = false;
                MapWrapper.IsVisible = true;
                await MapWrapper.RotateYTo(0, 200, Easing.SinOut);
            }
            else
            {
                tracker.RotationY = 90;
                await MapWrapper.RotateYTo(-90, 200, Easing.SinIn);
                MapWrapper.IsVisible = false;
                tracker.IsVisible = true;
                await tracker.RotateYTo(0, 200, Easing.SinOut);
            }
        }

        private void CountdownToStart(int seconds)
        {
            // A count below 1 shows nothing and never reaches DoStart.
            if (seconds < 1)
            {
                return;
            }

            // The number is set at scale 0, so it stays hidden until the first one-second tick
            // animates it. The rest of the screen dims to 25% behind it.
            countdownCounter = seconds;
            Countdown.Scale = 0;
            Countdown.Opacity = 1;
            Countdown.Text = countdownCounter.ToString();
            Countdown.IsVisible = true;
            MainContent.Opacity = 0.25;
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Countdown.Scale = 0;
                    Countdown.Opacity = 1;
                    Countdown.Text = countdownCounter.ToString();
                    Countdown.ScaleTo(1.5, 750);
                    Countdown.FadeTo(0, 750);
                    // A device that cannot give haptic feedback throws. The exception is swallowed
                    // so the countdown still reaches the start.
                    try
                    {
                        // Snoddar pipningen vid "0"
                        if (countdownCounter > 0)
                        {
                            HapticFeedback.Perform(HapticFeedbackType.Click);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Each tick shows the counter, clicks only while it is above 0, calls DoStart
                    // when it is 0, and then counts down.
                    if (countdownCounter == 0)
                    {
                        DoStart();
                    }
                    countdownCounter--;
                });
                // The timer repeats while the counter is above 0.
                return countdownCounter > 0;
            });
        }
    }
}
