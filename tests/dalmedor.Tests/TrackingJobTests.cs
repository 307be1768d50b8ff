// A GPS workout as a member records one: on the "Nytt pass" tab the first fix of the GPS (the track
// file TrackingJobTrack.txt) enables Start; after the countdown the fixes come in through
// LocationConsentAndroid and LocationService, and "Avsluta" then "Spara träning" send the workout,
// with its track, to the server, after which the app shows it. A race result kept while the server
// was unreachable is sent when the tab appears; a race tapped while it is unreachable ends in an alert;
// a test run from the races tab opens the race page as a test race.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using AndroidHost;
using dalmedor.Models;
using dalmedor.Models.Tracking;
using dalmedor.Services;
using dalmedor.ViewModels;
using dalmedor.Views;
using DalmedorServer;
using PanCardView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace dalmedor.Tests
{
    [Collection("Api")]
    public class TrackingJobTests
    {
        readonly ApiFixture api;

        public TrackingJobTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public async Task ARecordedRunIsSavedWithItsTrack()
        {
            Environment.SetEnvironmentVariable("DALMEDOR_GPS", Path.Combine(AppContext.BaseDirectory, "TrackingJobTrack.txt"));
            var anna = api.LogIn("anna@test.se");
            var phone = Phone.Start(TextWriter.Null, keepRunningAfterCrash: true);
            await phone.WaitForPage(p => p is StartPage, Ui.Timeout);
            await Ui.RunAsync(() => Shell.Current.GoToAsync("//TrackingPage"));
            var page = (TrackingPage)await phone.WaitForPage(p => p is TrackingPage, Ui.Timeout);

            var start = await Ui.Until(() => page.FindByName<Button>("Start") is var b && b.IsEnabled ? b : null, "Start enabled by a fix");
            await Ui.Run(start.SendClicked);
            await Ui.Until(() => int.TryParse(page.FindByName<Label>("Dist").Text, out var meters) && meters > 0, "meters run");
            await Ui.Run(page.FindByName<Button>("Stop").SendClicked);
            await Ui.Until(() => page.FindByName<ContentView>("SaveOverlay").IsVisible, "the save overlay");
            await Ui.Run(page.FindByName<Button>("SaveWorkoutButton").SendClicked);

            var shown = (WorkoutDisplayPage)await phone.WaitForPage(p => p is WorkoutDisplayPage, Ui.Timeout);
            var store = api.Server.Store;
            lock (store)
            {
                var workout = store.Find("workouts", shown.WorkoutId, "WorkoutId");
                Assert.Equal((anna.DalmedorId, "joggapp"), (Store.Int(workout, "UserId"), Store.Str(workout, "Source")));
                Assert.True(Store.Dbl(workout, "Distance") > 0);
                var track = store.Find("activities", Store.Int(workout, "ActivityDataId"))["Trackpoints"].AsArray();
                Assert.True(track.Count >= 2);
                Assert.All(track, p => Assert.Equal(15.62, Store.Dbl(p, "Longitude")));
                // The shared server's other tests count Anna's workouts: this one goes again.
                store.Remove("workouts", w => w == workout);
                store.Remove("activities", a => Store.Int(a, "Id") == Store.Int(workout, "ActivityDataId"));
            }
            Environment.SetEnvironmentVariable("DALMEDOR_GPS", null);
        }

        [Fact]
        public async Task ARaceResultKeptWhenTheServerWasUnreachableIsSentWhenTheTabAppears_AndItsRaceFinishShows()
        {
            api.LogIn("anna@test.se");
            // As FinishRace keeps a result the server could not take.
            CacheService.SavePreliminaryResult(new Result { RegistrationId = 41, TotalMeters = 5000, TotalSeconds = 1620 });
            var phone = Phone.Start(TextWriter.Null, keepRunningAfterCrash: true);
            await phone.WaitForPage(p => p is StartPage, Ui.Timeout);
            await Ui.RunAsync(() => Shell.Current.GoToAsync("//TrackingPage"));

            var finish = await phone.WaitForPage(p => p is RaceFinishPage, Ui.Timeout);
            Assert.Equal(31, await Ui.Run(() => ((RaceFinishViewModel)finish.BindingContext).RaceId));
            Assert.Null(CacheService.GetPreliminaryResult());
            var store = api.Server.Store;
            lock (store)
            {
                Assert.Equal(1620, Store.Dbl(store.All("results").Single(r => Store.Int(r, "RegistrationId") == 41), "TotalSeconds"));
                store.Remove("results", r => Store.Int(r, "RegistrationId") == 41);
            }
        }

        [Fact]
        public async Task ATestRunFromTheRacesTabOpensTheRacePageAsATestRace()
        {
            var (phone, page, _) = await OpenTheRacesTab();
            try
            {
                await Ui.Run(Ui.Tree(page).OfType<Button>().Single(b => b.Text == "Testa loppet").SendClicked);
                (await Ui.Dialog("Välj distans för testloppet")).Answer("1 km");
                var race = (TrackingPage)await phone.WaitForPage(p => p is TrackingPage, Ui.Timeout);
                await Ui.Until(() => race.FindByName<Label>("TitleBar").Text == "Testlopp 1,0 km", "the test race's title");
            }
            finally
            {
                Preferences.Remove("startSliderPos");
            }
        }

        [Fact]
        public async Task ARaceTappedWhileTheServerIsUnreachableEndsInTheNoContactAlert()
        {
            var (_, page, race) = await OpenTheRacesTab();
            var races = page.FindByName<CoverFlowView>("RacesCarousel");

            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            Environment.SetEnvironmentVariable("DALMEDOR_URL", $"http://127.0.0.1:{((IPEndPoint)closed.LocalEndpoint).Port}");
            closed.Stop();
            try
            {
                // The race's card as the carousel makes it from its template, tapped.
                await Ui.Run(() =>
                {
                    var card = (View)races.ItemTemplate.CreateContent();
                    card.BindingContext = race;
                    ((TapGestureRecognizer)card.GestureRecognizers[0]).SendTapped(card);
                });
                (await Ui.Dialog("Ingen kontakt med servern")).Answer("OK");
            }
            finally
            {
                Environment.SetEnvironmentVariable("DALMEDOR_URL", api.Server.Url);
                Preferences.Remove("startSliderPos");
            }
        }

        /// <summary>Anna's start page with its "Lopp" tab tapped, once the first race card is there.</summary>
        async Task<(Phone, StartPage, Race)> OpenTheRacesTab()
        {
            api.LogIn("anna@test.se");
            var phone = Phone.Start(TextWriter.Null, keepRunningAfterCrash: true);
            var page = (StartPage)await phone.WaitForPage(p => p is StartPage, Ui.Timeout);
            var tab = await Ui.Run(() => Ui.Tree(page).OfType<Frame>().Single(f => f.GestureRecognizers.OfType<TapGestureRecognizer>().Any(g => (string)g.CommandParameter == "2")));
            await Ui.Run(() => ((TapGestureRecognizer)tab.GestureRecognizers[0]).SendTapped(tab));
            var races = page.FindByName<CoverFlowView>("RacesCarousel");
            return (phone, page, await Ui.Until(() => races.ItemsSource?.Cast<Race>().FirstOrDefault(), "the race card"));
        }
    }
}
