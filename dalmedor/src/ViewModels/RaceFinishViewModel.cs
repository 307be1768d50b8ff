/*
 * Builds the finish screen for a race from the cached result and a medal image. The constructor
 * reads the result once and rounds seconds and meters up; a missing result gives 0 for both.
 * Exactly 42195 m and 21098 m get a name instead of a kilometre figure. GetMedal prefers a
 * finisher medal URL from the stored app settings and otherwise builds one from the race id.
 */
using dalmedor.Models;
using dalmedor.Models.Tracking;
using dalmedor.Services;
using dalmedor.Utils;
using Newtonsoft.Json;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace dalmedor.ViewModels
{
    public class RaceFinishViewModel
    {
        public int RaceId { get; set; }
        public ImageSource RaceFinishImage { get; set; }
        public string RaceFinishTime { get; set; }
        public string RaceFinishDistance { get; set; }

        public RaceFinishViewModel(int raceId)
        {
            var result = CacheService.GetResult();

            RaceId = raceId;
            RaceFinishImage = GetMedal(raceId);
            RaceFinishTime = TimeUtils.SecondsToTimeString((float) Math.Ceiling(result?.TotalSeconds ?? 0), false);
            var distance = Math.Ceiling(result?.TotalMeters ?? 0);
            RaceFinishDistance = distance == 42195 ? "Marathon" :
                distance == 21098 ? "Halvmara" :
                DistanceUtils.MetersToKm(distance, 1000);
        }

        private ImageSource GetMedal(int raceId)
        {
            var appSettings =
                JsonConvert.DeserializeObject<AppSettings>(Preferences.Get("AppSettings", ""));

            return ImageSource.FromUri(new Uri(string.IsNullOrEmpty(appSettings?.FinisherMedalUrl)
                ? $"{ApiService.T3Url}/api/image/raceFinish/{raceId}"
                : appSettings.FinisherMedalUrl));
        }
    }
}
