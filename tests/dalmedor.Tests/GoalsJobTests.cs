// "Mina mål" as a member uses it: the goals list shows the server's goals, and a goal filled in
// and saved on the page ("Nytt mål", "Spara") is stored by the server and listed.
using System;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost;
using dalmedor.ViewModels;
using dalmedor.Views;
using DalmedorServer;
using Xamarin.Forms;
using Xunit;

namespace dalmedor.Tests
{
    /// <summary>
    /// The classes of this collection share one ApiFixture server, so this test removes the goal it
    /// adds.
    /// </summary>
    [Collection("Api")]
    public class GoalsJobTests
    {
        readonly ApiFixture api;

        public GoalsJobTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public async Task TheListShowsTheServersGoals_AndANewGoalIsSavedToTheServer()
        {
            // Anna's DalmedorId is kept so the stored goal's owner can be matched at the end.
            var anna = api.LogIn("anna@test.se");
            var phone = Phone.Start(Console.Out, keepRunningAfterCrash: true);
            await phone.WaitForPage(p => p is StartPage, Ui.Timeout);
            // The route opens GoalsPage with the query pos=1.
            await Ui.RunAsync(() => Shell.Current.GoToAsync("GoalsPage?pos=1"));
            var page = (GoalsPage)await phone.WaitForPage(p => p is GoalsPage, Ui.Timeout);
            var goals = await Ui.Run(() => (GoalsViewModel)page.BindingContext);

            // "Tidigare": the server's goal of 2025.
            await Ui.Run(() => Tap(page.FindByName<Label>("PreviousGoalsLabel")));
            // The test waits both for loading to finish and for the goal to appear, so the list is
            // not read halfway through a load.
            await Ui.Until(() => !goals.IsLoadingGoals && goals.MyGoals.Any(g => g.Name == "Springa 100 km"), "the goals of earlier years");

            await Ui.Run(() =>
            {
                // The edit form is opened first, before its fields are filled; the fields and
                // "Spara" are all set in one UI-thread run.
                page.FindByName<Button>("CreateButton").SendClicked();
                page.FindByName<Entry>("editName").Text = "Springa 50 km";
                page.FindByName<Picker>("editGoalType").SelectedIndex = 0; // km
                page.FindByName<Entry>("editTargetValue").Text = "50";
                page.FindByName<Picker>("editSelectedSport").SelectedIndex = 0;
                // The two date pickers are taken in tree order; the first gets the earlier date.
                // The period from ten days ago to twenty days ahead covers today, so the goal
                // should be listed under "Aktuella".
                var dates = Ui.Tree(page.FindByName<ContentView>("GoalEdit")).OfType<DatePicker>().ToList();
                dates[0].Date = DateTime.Today.AddDays(-10);
                dates[1].Date = DateTime.Today.AddDays(20);
                Ui.Tree(page.FindByName<ContentView>("GoalEdit")).OfType<Button>().Single(b => b.Text == "Spara").SendClicked();
            });

            var store = api.Server.Store;
            // The server store is read under its lock, as the other tests do; the goal must match
            // its name, Anna's DalmedorId and a target value of 50.
            await Ui.Until(() => { lock (store) return store.All("goals").Any(g => Store.Str(g, "Name") == "Springa 50 km" && Store.Int(g, "UserId") == anna.DalmedorId && Store.Dbl(g, "TargetValue") == 50); }, "the saved goal");
            // "Aktuella": the new goal is listed with this period's goals.
            await Ui.Run(() => Tap(page.FindByName<Label>("CurrentGoalsLabel")));
            await Ui.Until(() => !goals.IsLoadingGoals && goals.MyGoals.Any(g => g.Name == "Springa 50 km"), "the new goal in the list");

            // Removing the goal leaves the server's data as the other tests in the collection
            // expect it.
            lock (store)
                store.Remove("goals", g => Store.Str(g, "Name") == "Springa 50 km");
        }

        /// <summary>
        /// Fires the view's first gesture recognizer as a tap; the cast throws if that recognizer
        /// is not a TapGestureRecognizer.
        /// </summary>
        static void Tap(View view) => ((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view);
    }
}
