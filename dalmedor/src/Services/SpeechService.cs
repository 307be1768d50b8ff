/*
 * Builds short Swedish phrases about a training activity and speaks them through
 * Xamarin.Essentials TextToSpeech. Each Speak method returns at once when speech is inactive. On
 * its first run, a Speak method picks a Swedish voice, or an English one if Swedish is missing,
 * and keeps it in static fields shared by all three methods. SpeakNow builds distance, time and
 * pace phrases either from completed autolaps or from the activity totals, with the helpers below
 * turning numbers and seconds into spoken text. The methods are async void and do not await
 * SpeakAsync, so callers cannot wait for the speech to finish.
 */
using dalmedor.Models;
using dalmedor.Models.Speech;
using dalmedor.Models.Tracking;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace dalmedor.Services
{
    public class SpeechService
    {
        private static Locale SpeechLocale;
        private static bool LocalesSearched = false;
        public static async void SpeakStart(SpeechSettings speechSettings)
        {
            if (!speechSettings.Active)
            {
                return;
            }
            if (!LocalesSearched)
            {
                // The flag is set before the lookup is awaited. A second call made meanwhile skips
                // the lookup and speaks with the device default voice while SpeechLocale is still
                // null. The lookup is never repeated, even if no locale was found.
                LocalesSearched = true;
                IEnumerable<Locale> locales = await TextToSpeech.GetLocalesAsync();
                SpeechLocale = locales.Where(o => o.Language == "sv").FirstOrDefault();
                if (SpeechLocale == null)
                {
                    SpeechLocale = locales.Where(o => o.Language == "en").FirstOrDefault();
                }
            }
            // Start is spoken only when TellStart is set as well as Active.
            if (speechSettings.TellStart)
            {
                if (SpeechLocale != null)
                {
                    SpeechOptions settings = new SpeechOptions()
                    {
                        Volume = 1,
                        Pitch = 1,
                        Locale = SpeechLocale
                    };
                    TextToSpeech.SpeakAsync("Träningen startad", settings);
                }
                else
                {
                    TextToSpeech.SpeakAsync("Träningen startad");
                }
            }
        }
        public static async void SpeakFinish(SpeechSettings speechSettings)
        {
            if (!speechSettings.Active)
            {
                return;
            }
            if (!LocalesSearched)
            {
                LocalesSearched = true;
                IEnumerable<Locale> locales = await TextToSpeech.GetLocalesAsync();
                SpeechLocale = locales.Where(o => o.Language == "sv").FirstOrDefault();
                if (SpeechLocale == null)
                {
                    SpeechLocale = locales.Where(o => o.Language == "en").FirstOrDefault();
                }
            }
            if (speechSettings.TellFinish)
            {

                // Without a found locale, the text is spoken with the platform default voice.
                if (SpeechLocale != null)
                {
                    SpeechOptions settings = new SpeechOptions()
                    {
                        Volume = 1,
                        Pitch = 1,
                        Locale = SpeechLocale
                    };
                    TextToSpeech.SpeakAsync("Träningen avslutad!", settings);
                }
                else
                {
                    TextToSpeech.SpeakAsync("Träningen avslutad!");
                }
            }
        }

        public static async void SpeakNow(SpeechSettings speechSettings, Activity activity, AutolapSettings autolapSettings)
        {
            if (!speechSettings.Active)
            {
                return;
            }
            if (!LocalesSearched)
            {
                LocalesSearched = true;
                IEnumerable<Locale> locales = await TextToSpeech.GetLocalesAsync();

                SpeechLocale = locales.Where(o => o.Language == "sv").FirstOrDefault();
                if (SpeechLocale==null)
                {
                    SpeechLocale = locales.Where(o => o.Language == "en").FirstOrDefault();
                }
            }

            // Convert.ToInt32 rounds to the nearest whole number, with halves going to the even
            // neighbour. For example, 2500 m gives 2 km and 3500 m gives 4 km. Miles use 1609 m
            // each.
            int totalKm = System.Convert.ToInt32(activity.TotalMeters / 1000.0);
            int totalMiles = System.Convert.ToInt32(activity.TotalMeters / 1609.0);
            string speech = "";
            // When autolap runs on the same interval as speech, totals come from completed laps
            // only. The sum of all laps minus the current lap is used; for example, laps of 1000,
            // 1000 and 400 m with the 400 m lap current give 2000 m, which is 2 km.
            if (autolapSettings.Active && autolapSettings.Interval == speechSettings.Interval)
            {
                totalKm = System.Convert.ToInt32((activity.Laps.Sum(o => o.LapMeters) - activity.CurrentLap.LapMeters) / 1000.0);
                var totalSeconds = activity.Laps.Sum(o => o.LapSeconds) - activity.CurrentLap.LapSeconds;
                if (speechSettings.TellTotalDistance)
                {
                    // The mile phrase uses totalMiles from the activity total and a singular word
                    // for exactly one.
                    if (speechSettings.Interval == IntervalEnum.Mile)
                    {
                        speech = "Total distans! " + GetNumberSaying(totalMiles);
                        if (totalMiles == 1)
                        {
                            speech += " majl! ";
                        }
                        else
                        {
                            speech += " majls! ";
                        }
                    }
                    else
                    {
                        speech = "Total distans! " + GetNumberSaying(totalKm) + " kilometer! ";
                    }

                }
                if (speechSettings.TellTotalTime)
                {
                    speech += "Total tid!" + GetTotalTimeSaying(totalSeconds);
                }
                if (speechSettings.TellPace)
                {
                    speech += "Senaste " + GetIntervalSaying(speechSettings) + "! " + GetLastLapTimeSaying(activity, speechSettings);
                }
            }
            else
            {
                // Without matching autolap, distance is always spoken in kilometres and time comes
                // from the activity totals.
                if (speechSettings.TellTotalDistance)
                {
                    speech = "Total distans! " + GetNumberSaying(totalKm) + " kilometer! ";
                }
                if (speechSettings.TellTotalTime)
                {
                    speech += "Total tid!" + GetTotalTimeSaying(activity.TotalSeconds);
                }
                if (speechSettings.TellPace)
                {
                    speech += "Senaste " + GetIntervalSaying(speechSettings) + "! " + GetLastSplitTimeSaying(activity, speechSettings);
                }
            }
            if (SpeechLocale != null)
            {
                SpeechOptions settings = new SpeechOptions()
                {
                    Volume = 1,
                    Pitch = 1,
                    Locale = SpeechLocale
                };
                TextToSpeech.SpeakAsync(speech, settings);
            }
            else
            {
                TextToSpeech.SpeakAsync(speech);
            }
        }

        /// <summary>
        /// Kilometer, FiveKm and TenKm have their own words. Every other interval gets the generic
        /// word for a stage.
        /// </summary>
        private static string GetIntervalSaying(SpeechSettings settings)
        {
            if (settings.Interval == IntervalEnum.Kilometer)
            {
                return "kilometern";
            }
            if (settings.Interval == IntervalEnum.FiveKm)
            {
                return "femman";
            }
            if (settings.Interval == IntervalEnum.TenKm)
            {
                return "milen";
            }
            return "etappen";
        }

        /// <summary>
        /// Only 1 and 21 are spelled out. Other numbers are spoken as digits, and each result ends
        /// with "! " as a pause.
        /// </summary>
        private static string GetNumberSaying(int distance)
        {
            if (distance == 1)
            {
                return "en! ";
            }
            else if (distance == 21)
            {
                return "tjugoen! ";
            }
            return distance.ToString() + "! ";
        }

        private static string GetLastSplitTimeSaying(Activity activity, SpeechSettings settings)
        {
            // The split time comes from the speech settings, not from the activity.
            return GetTotalTimeSaying(settings.GetLastSplitTotalSeconds());
        }
        private static string GetLastLapTimeSaying(Activity activity, SpeechSettings settings)
        {
            // Reads the second-to-last lap, which is the last completed one when the final entry
            // is the current lap. The list must hold at least two laps.
            return GetTotalTimeSaying(activity.Laps[activity.Laps.Count - 2].LapSeconds);
        }

        /// <summary>
        /// Fractions of a second are truncated. For example, 3725.8 seconds gives 1 hour, 2 minutes
        /// and 5 seconds. Hours are spoken only when positive, but minutes and seconds are always
        /// spoken, even when zero.
        /// </summary>
        private static string GetTotalTimeSaying(double seconds)
        {
            int secondsTotal = (int)seconds;
            int hours = secondsTotal / (60 * 60);
            int minutesTotal = (secondsTotal % (60 * 60)) / 60;
            int secondsLeft = secondsTotal % 60;
            string speech = "";
            if (hours > 0)
            {
                speech += GetNumberSaying(hours);
                if (hours == 1)
                {
                    speech += " timme! ";
                }
                else
                {
                    speech += " timmar! ";
                }
            }
            speech += GetNumberSaying(minutesTotal);
            if (minutesTotal == 1)
            {
                speech += " minut! och ";
            }
            else
            {
                speech += " minuter! och ";
            }
            speech += GetNumberSaying(secondsLeft);
            if (secondsLeft == 1)
            {
                speech += " sekund! ";
            }
            else
            {
                speech += "sekunder!";
            }
            return speech;
        }
    }
}
