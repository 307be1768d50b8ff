// A member's own workout: WorkoutDisplayPage shows it as the server has it, and a new name, note
// and distance typed on WorkoutEditPage and saved with "Spara" reach the server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using AndroidHost;
using dalmedor.Models;
using dalmedor.ViewModels;
using dalmedor.Views;
using DalmedorServer;
using Xamarin.Forms;
using Xunit;

namespace dalmedor.Tests
{
    /// <summary>
    /// Shares the "Api" collection's server, so the workout this test adds is removed at its end.
    /// </summary>
    [Collection("Api")]
    public class WorkoutJobTests
    {
        readonly ApiFixture api;

        public WorkoutJobTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public async Task TheWorkoutIsShown_AndItsEditedNameNoteAndDistanceAreStoredByTheServer()
        {
            var anna = api.LogIn("anna@test.se");
            var store = api.Server.Store;
            int workoutId;
            // Add returns the stored object with a WorkoutId assigned, and that id is read back
            // for the routes. The workout is dated yesterday, belongs to Anna through her
            // DalmedorId, and has 6000 in Distance.
            lock (store)
                workoutId = Store.Int(store.Add("workouts", JsonNode.Parse($@"{{ ""UserId"": {anna.DalmedorId}, ""DateTime"": ""{Store.Iso(DateTime.Today.AddDays(-1))}"",
                    ""Name"": ""Kvällspass"", ""Sport"": {{ ""Id"": 0, ""Name"": ""Löpning"" }}, ""WorkoutType"": {{ ""Id"": 1, ""Name"": ""Distans"" }}, ""Distance"": 6000, ""Duration"": 1800,
                    ""Images"": [], ""Equipments"": [], ""Friends"": [] }}").AsObject(), "WorkoutId"), "WorkoutId");

            var phone = Phone.Start(TextWriter.Null, keepRunningAfterCrash: true);
            await phone.WaitForPage(p => p is StartPage, Ui.Timeout);
            // Opens the page by its route with the id as a query parameter, not through the start
            // page's list.
            await Ui.RunAsync(() => Shell.Current.GoToAsync($"{nameof(WorkoutDisplayPage)}?workoutId={workoutId}"));
            var display = (WorkoutDisplayPage)await phone.WaitForPage(p => p is WorkoutDisplayPage, Ui.Timeout);
            var shown = await Ui.Run(() => (WorkoutDisplayViewModel)display.BindingContext);
            // Distance is compared as a float, 6000f. MyWorkout is expected true because the
            // stored UserId is Anna's.
            Assert.Equal(("Kvällspass", 6000f, true), (shown.Workout.Name, shown.Workout.Distance, shown.MyWorkout));

            // The display page is modal; it is closed with "Stäng" and the workout edited from
            // its route, as StartPage's edit swipe item opens it.
            await Ui.Run(() => display.Descendants().OfType<Button>().Single(b => b.Text == "Stäng").SendClicked());
            // Waits for the modal stack to empty before the edit route is opened.
            await Ui.Until(() => Shell.Current.Navigation.ModalStack.Count == 0, "the display page to close");
            await Ui.RunAsync(() => Shell.Current.GoToAsync($"{nameof(WorkoutEditPage)}?workoutId={workoutId}"));
            var edit = (WorkoutEditPage)await phone.WaitForPage(p => p is WorkoutEditPage, Ui.Timeout);
            await Ui.Run(() =>
            {
                // The fields are found by their placeholders, so each lookup needs exactly one
                // match.
                edit.Descendants().OfType<Entry>().Single(e => e.Placeholder == "Namn").Text = "Morgonpass";
                edit.Descendants().OfType<Editor>().Single(e => e.Placeholder == "Anteckning").Text = "Lätt och fint";
                // With a decimal point this value is refused, which the dialog below checks.
                edit.Descendants().OfType<Entry>().Single(e => e.Placeholder == "Distans").Text = "9.5";
                edit.Descendants().OfType<Button>().Single(b => b.Text == "Spara").SendClicked();
            });
            // The phone is Swedish: a decimal point is refused, a decimal comma taken.
            var refused = await Ui.Dialog("Oj, nu blev det fel!");
            Assert.Contains("distans", refused.Message);
            refused.Answer("OK");
            await Ui.Run(() =>
            {
                // Only the distance is typed again. The name and note entered above are still in
                // their fields when saved.
                edit.Descendants().OfType<Entry>().Single(e => e.Placeholder == "Distans").Text = "21,3";
                edit.Descendants().OfType<Button>().Single(b => b.Text == "Spara").SendClicked();
            });

            // Saving is asynchronous, so the store is polled until the new name arrives.
            await Ui.Until(() =>
            {
                lock (store)
                    return Store.Str(store.Find("workouts", workoutId, "WorkoutId"), "Name") == "Morgonpass";
            }, "the new name on the server");
            lock (store)
            {
                Assert.Equal("Lätt och fint", Store.Str(store.Find("workouts", workoutId, "WorkoutId"), "NotePublic"));
                // The entry's 21,3 is stored as 21300, a factor of 1000, compared to 3 decimals.
                Assert.Equal(21300, (double)store.Find("workouts", workoutId, "WorkoutId")["Distance"], 3);
                // The other tests of the collection expect the server's data as it started.
                store.Remove("workouts", w => Store.Int(w, "WorkoutId") == workoutId);
            }
        }

        [Fact]
        public async Task EditOpenedFromTheWorkoutShowsTheEquipmentRow_WhichOpensTheList()
        {
            var anna = api.LogIn("anna@test.se");
            var store = api.Server.Store;
            int workoutId;
            lock (store)
                workoutId = Store.Int(store.Add("workouts", JsonNode.Parse($@"{{ ""UserId"": {anna.DalmedorId}, ""DateTime"": ""{Store.Iso(DateTime.Today.AddDays(-1))}"", ""Name"": ""Kvällspass"",
                    ""Sport"": {{ ""Id"": 0, ""Name"": ""Löpning"" }}, ""WorkoutType"": {{ ""Id"": 1, ""Name"": ""Distans"" }}, ""Images"": [], ""Equipments"": [], ""Friends"": [] }}").AsObject(), "WorkoutId"), "WorkoutId");
            var phone = Phone.Start(TextWriter.Null, keepRunningAfterCrash: true);
            await phone.WaitForPage(p => p is StartPage, Ui.Timeout);
            await Ui.RunAsync(() => Shell.Current.GoToAsync($"{nameof(WorkoutDisplayPage)}?workoutId={workoutId}"));
            var display = (WorkoutDisplayPage)await phone.WaitForPage(p => p is WorkoutDisplayPage, Ui.Timeout);
            // This time the edit page is reached through the display page's "Redigera" button.
            await Ui.Run(() => display.Descendants().OfType<Button>().Single(b => b.Text == "Redigera").SendClicked());
            var edit = (WorkoutEditPage)await phone.WaitForPage(p => p is WorkoutEditPage, Ui.Timeout);

            // The equipment list's first row ("Välj utrustning", nothing chosen) as the list makes it from its template.
            var list = edit.FindByName<CollectionView>("EquipmentCollection");
            // Polls until the list has items and takes the first one.
            var item = await Ui.Until(() => (list.ItemsSource as IEnumerable<Equipment>)?.FirstOrDefault(), "the equipment list");
            // The row is made from the list's own template on the UI thread, then bound to the
            // first item.
            var row = await Ui.Run(() => (Grid)list.ItemTemplate.CreateContent());
            await Ui.Run(() => row.BindingContext = item);
            var name = Ui.Tree(row).OfType<Label>().Single();
            // The expected text color comes from the app's "Text" resource, with a transparent
            // background.
            Assert.Equal(("Välj utrustning", (Color)Application.Current.Resources["Text"], Color.Transparent), (name.Text, name.TextColor, row.BackgroundColor));
            await Ui.Run(() => row.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(row));
            // The opener label turned to 180 is what the test takes as the list having been opened
            // by the tap.
            Assert.Equal(180, await Ui.Run(() => edit.FindByName<Label>("EquipmentOpener").Rotation));
            // The store gives the id out again; the app's cache of workouts must not keep this one.
            lock (store)
                store.Remove("workouts", w => Store.Int(w, "WorkoutId") == workoutId);
            // The app's stored "Workouts" cache is cleared together with the store entry.
            Xamarin.Essentials.Preferences.Remove("Workouts");
        }
    }
}
