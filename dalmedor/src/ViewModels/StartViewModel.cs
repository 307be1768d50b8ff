/*
 * Builds the start screen's lists of the user's races and cached results, synchronously in the
 * constructor. Without internet both lists stay empty and every visibility flag stays false.
 * Otherwise each registration is looked up as a race; races of this app's organization that ended
 * no more than a day ago get their registration id, banner image and sport colour, and their
 * cached result, if any, joins Results. The three feed flags are fixed at false.
 */
using dalmedor.Models;
using dalmedor.Models.Tracking;
using dalmedor.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace dalmedor.ViewModels
{
    public class StartViewModel : BaseViewModel
    {
        public Person User { get; set; }
        public List<Race> Races { get; set; }
        public List<Result> Results { get; set; }
        public ImageSource UserAvatar { get; set; }

        public ICommand OpenWebCommand { get; set; }

        public bool IsFeedRefreshEnabled => false;
        public bool IsFeedRefreshing => false;
        public bool IsTopLineVisible => false;
        public bool IsHaveRacesVisible { get; private set; }
        public bool IsNoRacesVisible { get; private set; }
        public bool IsResultsVisible { get; private set; }

        public bool NoInternetAvailable { get; set; }

        public StartViewModel()
        {
            User = Person.GetUser();
            UserAvatar = User.AvatarSource;

            OpenWebCommand = new Command<object>(async (url) =>
            {
                await Browser.OpenAsync((string)url, BrowserLaunchMode.External);
            });
            
            NoInternetAvailable = Connectivity.NetworkAccess != NetworkAccess.Internet;

            IsHaveRacesVisible = false;
            IsNoRacesVisible = false;

            var races = new List<Race>();
            var results = new List<Result>();

            if (NoInternetAvailable)
            {
                Races = races;
                Results = results;
                return;
            }

            // These lookups run synchronously in the constructor, one race and one banner request
            // per registration.
            var registrations = ApiService.RefreshRegistrationsForPerson(User.Id);
            
            foreach (var registration in registrations)
            {
                var race = ApiService.GetRace(registration.RaceId, false);
                if (race != null)
                {
                    // A race with no VirtualEndAt uses the current time and so passes; one that
                    // ended within the last day still shows.
                    if (race.OrganizationId == App.ORG_ID && (race.VirtualEndAt ?? DateTime.Now) > DateTime.UtcNow.AddDays(-1))
                    {
                        //Save local id from registration, to be able to get correct race when clicking on a race
                        race.RegistrationId = registration.Id;

                        // Sport and Image are created when missing so the banner values below have
                        // somewhere to go.
                        if (race.Sport == null) race.Sport = new Models.Sport();
                        if (race.Image == null) race.Image = new Models.Image();

                        //Get image and color for this race
                        var banner = ApiService.GetBannerForRace(race.Id);
                        race.Image.Url = banner.ImageUrl;
                        race.Sport.SportColor = banner.SportColor;

                        races.Add(race);

                        var result = CacheService.GetResult(registration);

                        if (result != null)
                        {
                            result.RaceName = race.Name;
                            // Seconds are rounded up to whole seconds, and the result list link is
                            // built from the race Guid.
                            result.TotalSeconds = Math.Ceiling(result.TotalSeconds);
                            result.ResultListUrl = $"https://www.results.example/resultlist/{race.Guid}";

                            results.Add(result);
                        }
                    }
                }
            }

            IsHaveRacesVisible = races.Count > 0;
            // The no-races message shows only when there are neither races nor results.
            IsNoRacesVisible = !IsHaveRacesVisible && results.Count == 0;
            IsResultsVisible = results.Count > 0;

            Races = races;
            Results = results;

            OnPropertyChanged(nameof(Races));
            OnPropertyChanged(nameof(Results));
        }
    }
}
