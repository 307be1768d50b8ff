/*
 * Runs a live tracking session on the page: it starts, pauses, resumes and finishes a timed
 * activity, and turns location messages into distance, pace, pacer and race-progress readouts.
 * DoStart arranges the running layout and calls StartTracker, which subscribes to messages, starts
 * the location service and starts a one-second clock timer. Each "Location" message goes through
 * Calculate, which feeds the point to the activity service, draws the track, triggers auto-laps
 * and speech, and can end a stop-at-target race. The clock is derived from startTime, which
 * ResumeTracker shifts past each pause. FinishRace and SaveWorkout both pause and stop location
 * updates before they read results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using dalmedor.Messages;
using dalmedor.Models;
using dalmedor.Models.Speech;
using dalmedor.Models.Tracking;
using dalmedor.Services;
using dalmedor.Utils;
using Syncfusion.SfChart.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    public partial class TrackingPage : ContentPage, IQueryAttributable
    {
        /// <summary>
        /// Shows the running layout once the countdown is hidden. The controls depend on isRace and
        /// stopAtTarget: free sessions get add, pause and lap buttons, while races get either a
        /// stop button or, when stopping at the target, a flag, remaining readouts and a distance
        /// gauge.
        /// </summary>
        private void DoStart()
        {
            Countdown.IsVisible = false;
            MainContent.Opacity = 1.0;
            Start.IsVisible = false;
            Add.IsVisible = !isRace;
            Pause.IsVisible = !isRace;
            Lap.IsVisible = !isRace;
            RaceStop.IsVisible = isRace && !stopAtTarget;
            RaceFlag.IsVisible = isRace && stopAtTarget;
            RemainingWrapper.IsVisible = isRace && stopAtTarget;
            // Each remaining readout shows only for a positive target, so a race with both a
            // distance and a duration target shows both.
            RemainingDistance.IsVisible = targetDistanceMeters > 0;
            RemainingTime.IsVisible = targetDurationSeconds > 0;
            DistanceIndicator.IsVisible = isRace && stopAtTarget;

            // With a pacer the pace field shows the time gap to the pacer, not the runner's own
            // pace. The "ahead" wording set here stays until Display first picks a side.
            if (hasPacer)
            {
                PaceHeading.Text = TextUtils.Translate("Tracking_YouAre");
                PaceUnit.Text = TextUtils.Translate("Tracking_AheadOfPacer");
            }

            // Announcements and auto-laps come every kilometer (IntervalEnum has distances only).
            speechSettings.Interval = IntervalEnum.Kilometer;
            autolapSettings.Interval = IntervalEnum.Kilometer;

            // Failures of haptics or vibration are ignored so that they cannot stop the session
            // from starting.
            try
            {
                HapticFeedback.Perform(HapticFeedbackType.LongPress);
                Vibration.Vibrate();
            }
            catch
            {
            }

            SetTrackingVisibility(true);

            StartTracker();
            startTime = DateTime.Now;
        }

        /// <summary>
        /// The order matters: consent is requested and handlers are subscribed before the service
        /// start message is sent, so a handler is in place for the first location messages.
        /// Counters are then zeroed and a new ActivityService is created for this session.
        /// TrackerIsRunning is set last, and Calculate ignores points until it is true.
        /// </summary>
        private void StartTracker()
        {
            locationConsent.GetLocationConsent();
            HandleReceivedMessages();

            MessagingCenter.Send(new StartServiceMessage(), "ServiceStarted");
            seconds = 0;
            Meters = 0.0;
            stopSeconds = 0;
            stopMeters = 0.0;
            activityService = new ActivityService();
            trackerTimer = new System.Timers.Timer
            {
                Interval = 1000
            };
            trackerTimer.Elapsed += TrackerTimer_Elapsed;
            trackerTimer.Start();
            TrackerIsRunning = true;
            SpeechService.SpeakStart(speechSettings);
        }

        /// <summary>
        /// Clearing TrackerIsRunning first makes Calculate drop location messages that arrive while
        /// the service and timer stop. pauseStart records the pause moment for ResumeTracker.
        /// </summary>
        private void PauseTracker()
        {
            TrackerIsRunning = false;
            MessagingCenter.Send<StopServiceMessage>(new StopServiceMessage(), "ServiceStopped");
            trackerTimer.Stop();
            pauseStart = DateTime.Now;
        }

        private void ResumeTracker()
        {
            TrackerIsRunning = true;
            activityService.Resume(DateTimeOffset.Now);
            trackerTimer.Start();
            // Moving startTime forward by the pause length keeps the clock counting active time
            // only. For example, with 300 s on the clock, a 120 s pause moves startTime 120 s
            // later, so the clock resumes at 300 s instead of 420 s.
            startTime = startTime.AddTicks(DateTime.Now.Ticks - pauseStart.Ticks);
            MessagingCenter.Send(new StartServiceMessage(), "ServiceStarted");
        }

        /// <summary>
        /// Pauses the tracker if needed and waits for location updates to stop. It then asks the
        /// activity service for a result using the targets and the stop point that Calculate
        /// recorded (both are zero when the race is stopped by hand). wasRace copies isRace before
        /// ResetPage, so SaveActivity and the delayed callback in SaveWorkout still treat the
        /// session as a race.
        /// </summary>
        private async void FinishRace(bool saveResult = true)
        {
            // If we're not paused we must pause the tracker
            if (TrackerIsRunning)
                PauseTracker();

            if (locationConsent != null)
                await locationConsent.StopLocationUpdates();

            // When no tracker was ever started, activityService is null, the result is null and
            // nothing is saved.
            var result = activityService?.GetResult(
                user,
                registration,
                targetDistanceMeters,
                targetDurationSeconds,
                stopMeters,
                stopSeconds
            );

            // Race over - either saved or not
            wasRace = isRace;
            ResetPage(false);

            // With saveResult false, or with no result, control goes straight to the back
            // navigation at the end.
            if (saveResult)
            {
                if (result != null)
                {
                    isRaceFinished = true;

                    // The raw result is cached before the upload so that it survives a failed
                    // save. On success the method opens the finish page for this race and returns,
                    // which skips the final back navigation.
                    try
                    {
                        // Preserve raw result
                        CacheService.SetResult(result);

                        // Save result to race registration
                        var saved = ApiService.SaveResult(result);

                        // A save counts only when it comes back with a positive Id. A null result
                        // or an Id of 0 falls through to the local preliminary copy.
                        if (saved?.Id > 0)
                        {
                            await Shell.Current.GoToAsync(
                                $"{nameof(RaceFinishPage)}?raceId={registration.RaceId}");
                            return;
                        }

                        // If the save fails we'll save this result locally
                        // so it can be imported manually at a later time.
                        CacheService.SavePreliminaryResult(result);
                        // Network state only chooses the alert text; the preliminary result is
                        // stored in both cases.
                        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                        {
                            // The device is online, so this is a technical error
                            await DisplayAlert("Tekniskt fel",
                                "Ditt resultat kunde inte sparas just nu, försök igen senare.", "OK");
                        }
                        else
                        {
                            await DisplayAlert("Ingen internetanslutning",
                                "Din telefon verkar inte vara ansluten till Internet just " +
                                "nu, försök att spara ditt pass igen senare.", "OK");
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception from caching, saving or navigation shows its message, and
                        // control then continues to the back navigation.
                        await DisplayAlert("Tekniskt fel", ex.Message, "OK");
                    }
                }
            }

            // End race - back to where the race selection started
            await Shell.Current.GoToAsync("..");
        }

        /// <summary>
        /// Saves the session as a workout. A session under one meter is refused and the page is
        /// reset. Otherwise, when a user id is set, SaveActivity uploads the workout. On success
        /// the calendar is flagged for refresh and a confirmation shows; on failure the workout is
        /// queued locally. With DalmedorUserId 0 nothing is saved and no alert is shown.
        /// </summary>
        private async void SaveWorkout()
        {
            // Ensure we're not paused or recording any location changes.
            if (TrackerIsRunning)
                PauseTracker();

            if (locationConsent != null)
                await locationConsent.StopLocationUpdates();

            // Overlay changes are posted to the main thread because this method is also reached
            // from the location message handler through Calculate.
            Device.BeginInvokeOnMainThread(() =>
            {
                SaveOverlay.IsVisible = false;
            });

            // A session with no counted point keeps Meters at 0 and ends here.
            if (Meters < 1)
            {
                await DisplayAlert("Distans saknas",
                    "Ingen distans har registrerats, passet kan därför inte sparas.", "OK");
                ResetPage(true);

                return;
            }

            if (DalmedorUserId != 0)
            {
                // Make it clear that something is happening!
                Device.BeginInvokeOnMainThread(() =>
                {
                    SpinnerOverlay.IsVisible = true;
                });

                WorkoutWrapper outgoingWorkout;
                // The return value is the server workout id, or 0 on failure. The out value is the
                // built workout, so a failed save can be queued.
                var dalmedorWorkoutId = SaveActivity(out outgoingWorkout);

                Device.BeginInvokeOnMainThread(() =>
                {
                    SpinnerOverlay.IsVisible = false;
                });

                if (dalmedorWorkoutId > 0)
                {
                    Preferences.Set("RefreshCalendar", true);
                    OkOverlay.IsVisible = true;
                    // Returning false makes the timer callback run only once, after two seconds.
                    // Current or just-finished races skip opening the workout page because
                    // FinishRace does its own navigation. wasRace is then cleared so that the next
                    // session counts as free.
                    Device.StartTimer(TimeSpan.FromSeconds(2), () =>
                    {
                        OkOverlay.IsVisible = false;
                        if (!isRace && !wasRace)
                        {
                            Shell.Current.GoToAsync($"{nameof(WorkoutDisplayPage)}?workoutId={dalmedorWorkoutId}");
                            ResetPage(true);
                        }
                        
                        wasRace = false;
                        return false;
                    });
                }
                else
                {
                    // Saving the workout will be retried everytime
                    // this page is displayed, hopefully the server
                    // is back online soon.
                    CacheService.AddWorkoutToLocallySavedWorkouts(outgoingWorkout);
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        // The device is online, so this is a technical error
                        await DisplayAlert("Tekniskt fel",
                            "Ditt pass kunde inte sparas just nu, vi försöker igen varje gång du är på den här sidan.", "OK");
                    }
                    else
                    {
                        // But it's probably not a technical error - the device is offline!
                        await DisplayAlert("Ingen internetanslutning",
                            "Din telefon verkar inte vara ansluten till Internet just nu, vi försöker spara passet igen varje gång du är på den här sidan.", "OK");
                    }
                }
            }
        }


        /// <summary>
        /// Builds a WorkoutWrapper from the current activity and uploads it. The out parameter
        /// starts as null and is set to the wrapper before the upload, so the caller gets it
        /// whether or not the upload succeeds. It stays null only when there is no activity. Races
        /// take their name and race id from Race and use workout type 1; free sessions take
        /// Entity's title, or an empty string. If the upload returns a workout and a planned Entity
        /// exists, the plan entry is marked done with that id and today's cached training is
        /// cleared.
        /// </summary>
        private int SaveActivity(out WorkoutWrapper workout)
        {
            // Stop location updates to avoid workout being added to.
            workout = null;
            if (locationConsent != null)
                locationConsent.StopLocationUpdates();

            if (activityService == null || activityService.Activity == null)
            {
                return 0;
            }

            // DayIndex counts from zero, so an Entity with DayIndex 4 gives a public note for day
            // 5 followed by its description. Device joins the platform, manufacturer, model and OS
            // version into one string.
            var workoutWrapper = new WorkoutWrapper
            {
                Activity = activityService.Activity,
                UserId = DalmedorUserId,
                Distance = activityService.Activity.TotalMeters,
                DateTime = activityService.Activity.StartTime.ToLocalTime().DateTime,
                Duration = activityService.Activity.TotalSeconds,
                Name = (isRace || wasRace) ? Race.Name : Entity?.Title ?? "",
                NotePrivate = "",
                NotePublic = Entity != null
                    ? $"Träningsprogram dag {Entity.DayIndex + 1}\n{Entity.Description}"
                    : "",
                Sport = new Sport { Id = Sport.GetDalmedorId(selectedSport) },
                WorkoutType = new WorkoutType { Id = isRace || wasRace ? 1 : 0 }, // Free = 0, race = 1
                RaceId = (isRace || wasRace) ? Race.DalmedorId : 0,
                Equipment = new List<Equipment>(),
                Source = "joggapp",
                Device = Device.RuntimePlatform + ": " +
                         DeviceInfo.Manufacturer + " " +
                         DeviceInfo.Model + ", " +
                         DeviceInfo.VersionString
            };

            // store the outgoing workout to let the caller present a
            // human "error" friendly option for saving the workout
            workout = workoutWrapper;

            // Save the regular workout to the database
            // if that fails (localDalmedorWorkoutId == 0) - attempt a resend later.
            var jw = ApiService.SaveWorkoutToDalmedor(workoutWrapper);

            // If planned workout was saved with the dalmedor workout as result
            // then there's no need for saving the planned workout again.
            if (jw != null
                && Entity != null
                && ApiService.PersonalEntityDone(Entity.Id, jw.WorkoutId))
            {
                // Make sure user sees changes in plan.
                CacheService.ClearTodaysTraining();
            }
            // Return local workout Id - Will not be the same as remote workout Id!
            return jw?.WorkoutId ?? 0;
        }

        /// <summary>
        /// System.Timers raises Elapsed off the UI thread, so the clock is computed and shown on
        /// the main thread. Seconds are derived from startTime on each tick rather than counted, so
        /// late ticks do not make the clock drift. Display also reads elapsedTime.
        /// </summary>
        private void TrackerTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                elapsedTime = (int)TimeSpan.FromTicks(DateTime.Now.Ticks - startTime.Ticks).TotalSeconds;
                Time.Text = TimeUtils.SecondsToTimeString(elapsedTime);
            });
        }

        /// <summary>
        /// For each "Location" message, Calculate runs on the thread that delivered it, and Display
        /// then refreshes the labels on the main thread.
        /// </summary>
        private void HandleReceivedMessages()
        {
            MessagingCenter.Subscribe<LocationMessage>(
                this,
                "Location",
                message =>
                {
                    Calculate(message);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Display();
                    });
                });

            MessagingCenter.Subscribe<StopServiceMessage>(
                this,
                "ServiceStopped",
                message =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                    });
                });

            MessagingCenter.Subscribe<LocationErrorMessage>(
                this,
                "LocationError",
                message =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                    });
                });

            MessagingCenter.Subscribe<LocationMessage>(
                this,
                "NoLocation",
                message =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                    });
                });
        }

        /// <summary>
        /// The pacer estimate scales the pacer's total time by the fraction of distance covered.
        /// For example, 2,500 m of a 10,000 m race with a 3,600 s pacer gives 900 s expected; at
        /// 960 s elapsed the gap is -60, so it shows in red as behind. A gap of zero counts as
        /// ahead.
        /// </summary>
        private void Display()
        {
            if (hasPacer && targetDistanceMeters > 0)
            {
                // Estimate how long it should take for us to be here
                // with same speed as pacer. 
                var expected = (Meters / targetDistanceMeters) * pacerSeconds;
                // Subtract that with elapsed time to get a rough estimate
                // about how far ahead we are or how far behind we are.
                pacerDiffSeconds = (int)(expected - elapsedTime);
                if (pacerDiffSeconds < 0)
                {
                    Pace.TextColor = Color.DarkRed;
                    PaceUnit.Text = TextUtils.Translate("Tracking_BehindPacer");
                }
                else
                {
                    Pace.TextColor = Color.DarkGreen;
                    PaceUnit.Text = TextUtils.Translate("Tracking_AheadOfPacer");
                }
            }

            // Two decimals in km or nothing in meters.
            Dist.Text = Meters < 1000
                ? Meters.ToString("N0")
                : (Meters / 1000).ToString("F");

            // The number and the unit switch at the same 1000 m threshold. For example, 850 m
            // shows as 850 with the meter unit, and 12,345 m shows as 12.35 with the kilometer
            // unit.
            DistUnit.Text = Meters < 1000
                ? TextUtils.Translate("Tracking_meter")
                : TextUtils.Translate("Tracking_kilometer");

            AvgPace.Text = activityService.CalculateAveragePace(selectedSport);

            // The pacer gap is shown as an absolute value; its sign appears only through the color
            // and the ahead/behind label.
            Pace.Text = hasPacer
                ? TimeUtils.SecondsToTimeString(Math.Abs(pacerDiffSeconds))
                : activityService.CalculatePace(selectedSport);

            // Special for races (due to "remaining" distance instead of travelled)
            if (isRace)
            {
                // Distance before time - used for race and may be both
                if (targetDistanceMeters > 0)
                {
                    var remainingMeters = targetDistanceMeters - Meters;
                    RemainingDistance.Text = DistanceUtils.MetersToKm(remainingMeters);

                    // The gauge width is the display width less 20 px, times the fraction covered.
                    // With 1080 px and 5,000 of 10,000 m, it is 530 px.
                    DistanceGauge.WidthRequest = (App.DisplayWidthPx - 20) * (Meters / targetDistanceMeters);
                }

                // Duration based
                if (targetDurationSeconds > 0)
                {
                    var remainingSeconds = targetDurationSeconds - elapsedTime;
                    RemainingTime.Text = TimeUtils.SecondsToTimeString(remainingSeconds);

                    // When both targets are set, this duration-based width is assigned last and
                    // replaces the distance-based one.
                    DistanceGauge.WidthRequest = (App.DisplayWidthPx - 20) * ((double)elapsedTime / (double)targetDurationSeconds);
                }
            }
        }

        /// <summary>
        /// Handles one location point and ignores it while paused. The activity service's Process
        /// decides whether the point counts. Only counted points update the route, map, distance,
        /// auto-laps and speech. The first counted point adds a Start pin and centres the map with
        /// a 250 m radius. In stop-at-target mode, reaching a target records the stop values, saves
        /// the workout when a user id is set, and finishes the race.
        /// </summary>
        private void Calculate(LocationMessage message)
        {
            if (!TrackerIsRunning)
                return;

            var workoutRoutePoint = new T3Location(
                    message.Latitude,
                    message.Longitude,
                    message.Time
            );
            position = new Position(message.Latitude, message.Longitude);

            var processed = activityService.Process(workoutRoutePoint, targetDistanceMeters);

            if (processed)
            {
                UpdateLatLong(workoutRoutePoint);
                DrawTrack(position);

                // Check if this is the first observation
                if (track.Geopath.Count == 1)
                {
                    // Add a pin at the start position
                    map.Pins.Add(new Pin
                    {
                        Label = "Start",
                        Position = position,
                        Type = PinType.Place
                    });

                    // Center the map around us for now.
                    map.MoveToRegion(MapSpan.FromCenterAndRadius(
                        position,
                        Distance.FromMeters(250)));
                }

                // Meters changes only on counted points, so Display keeps showing the last counted
                // total in between.
                Meters = activityService.Activity.TotalMeters;

                if (autolapSettings.ShouldAutoLap(activityService.Activity))
                {
                    // Failures in auto-lap and speech are swallowed so that they cannot stop
                    // distance tracking.
                    try
                    {
                        activityService.AddAutoLap(autolapSettings);
                    }
                    catch (Exception)
                    {
                    }
                }

                if (speechSettings.ShouldSpeak(activityService.Activity.TotalMeters, activityService.Activity.TotalSeconds))
                {
                    try
                    {
                        SpeechService.SpeakNow(speechSettings, activityService.Activity, autolapSettings);
                    }
                    catch (Exception)
                    {
                    }
                }

                if (stopAtTarget)
                {
                    // && binds tighter than ||, so each target stops the session only when it is
                    // set and reached. For example, a 5,000 m target stops at 5,003 m, and a
                    // target of 0 never triggers its half.
                    if (targetDistanceMeters > 0 && Meters >= targetDistanceMeters
                        || targetDurationSeconds > 0 && activityService.Activity.TotalSeconds >= targetDurationSeconds)
                    {
                        // This is where we stop - measuring distance and time!
                        stopMeters = Meters;
                        // The fractional part of the total seconds is dropped. FinishRace passes
                        // these stop values to GetResult.
                        stopSeconds = (int)activityService.Activity.TotalSeconds;

                        if (DalmedorUserId != 0)
                        {
                            // SaveWorkout pauses the tracker synchronously before its first await,
                            // so FinishRace then finds the tracker already paused. The two methods
                            // are async void, so neither waits for the other to finish.
                            SaveWorkout();
                        }

                        FinishRace(true);
                        return;
                    }
                }
            }
        }
    }
}
