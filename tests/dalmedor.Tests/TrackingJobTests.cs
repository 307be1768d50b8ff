// A GPS workout as a member records one: on the "Nytt pass" tab the first fix of the GPS (the track
// file TrackingJobTrack.txt) enables Start; after the countdown the fixes come in through
// LocationConsentAndroid and LocationService, and "Avsluta" then "Spara träning" send the workout,
// with its track, to the server, after which the app shows it.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost;
using dalmedor.Views;
using DalmedorServer;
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
    }
}
