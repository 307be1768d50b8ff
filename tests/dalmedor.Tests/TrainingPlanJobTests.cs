// Following a free training plan as a member does: under "Alla program" of TrainingPlans the plan
// is tapped, its overview takes a start date from the date picker and "Följ programmet"; the server
// then has the personal plan, and back under "Mina program" the app lists it; started anew, the app
// shows today's session of it there.
using System;
using System.IO;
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
    /// The "Api" collection shares one ApiFixture server with other test classes, and xUnit runs
    /// them one after another. Anything this test adds must therefore be removed before it ends.
    /// </summary>
    [Collection("Api")]
    public class TrainingPlanJobTests
    {
        readonly ApiFixture api;

        public TrainingPlanJobTests(ApiFixture api)
        {
            this.api = api;
        }

        /// <summary>
        /// Fires the view's one tap recognizer. Single throws if the view has none or more than
        /// one, which fails the test at that point.
        /// </summary>
        static void Tap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(view);

        [Fact]
        public async Task AFollowedFreePlanIsStoredAndListedUnderMinaProgram()
        {
            var anna = api.LogIn("anna@test.se");
            var start = DateTime.Today;
            var phone = Phone.Start(TextWriter.Null, keepRunningAfterCrash: true);
            await phone.WaitForPage(p => p is StartPage, Ui.Timeout);
            await Ui.RunAsync(() => Shell.Current.GoToAsync("TrainingPlans"));
            var plans = (TrainingPlans)await phone.WaitForPage(p => p is TrainingPlans, Ui.Timeout);
            var list = await Ui.Run(() => (TrainingPlansViewModel)plans.BindingContext);

            // The tap recognizer sits on the label's parent, not on the label.
            await Ui.Run(() => Tap((View)plans.FindByName<Label>("AllProgramsLabel").Parent));
            var free = await Ui.Until(() => list.AllTrainingPlans?.SingleOrDefault(p => p.Name == "Gratisprogrammet"), "all plans");
            await Ui.Run(() =>
            {
                // The row is made from the list's item template and bound to the plan directly,
                // instead of being searched for among rendered cells. The grid that carries a
                // gesture recognizer is the one tapped.
                var row = (View)Ui.Tree(plans).OfType<CollectionView>().Single(c => c.ItemsSource == list.AllTrainingPlans).ItemTemplate.CreateContent();
                row.BindingContext = free;
                Tap(Ui.Tree(row).OfType<Grid>().Single(g => g.GestureRecognizers.Count > 0));
            });
            var overview = (TrainingPlanOverview)await phone.WaitForPage(p => p is TrainingPlanOverview, Ui.Timeout);
            await Ui.Until(() => ((TrainingPlanOverviewViewModel)overview.BindingContext).IsReady, "the plan");
            await Ui.Run(() =>
            {
                // The start date is set before "Följ programmet", so the stored FirstDay is today.
                Ui.Tree(overview).OfType<DatePicker>().Single().Date = start;
                Ui.Tree(overview).OfType<Button>().Single(b => b.Text == "Följ programmet").SendClicked();
            });
            // The test waits on this flag as the sign that the follow request is done before it
            // reads the server.
            await Ui.Until(() => ((TrainingPlanOverviewViewModel)overview.BindingContext).IsFollowingVisible, "following");

            var store = api.Server.Store;
            // The server runs on other threads, so each read or change of its store is made under
            // the store's lock.
            lock (store)
                Assert.Contains(store.All("personalPlans"), p => Store.Int(p, "PersonId") == anna.Id && Store.Int(p, "TrainingPlanId") == free.Id && Store.Date(p, "FirstDay") == start);
            // Goes back to the TrainingPlans page that is still held in plans.
            await Ui.RunAsync(() => Shell.Current.GoToAsync(".."));
            await Ui.Run(() => Tap((View)plans.FindByName<Label>("MyProgramsLabel").Parent));
            // A null result while the list is still loading keeps Ui.Until polling.
            var mine = await Ui.Until(() => list.IsLoading ? null : list.MyTrainingPlans?.SingleOrDefault(p => p.Plan.Name == "Gratisprogrammet"), "Mina program");
            // A seven-day plan: the last day is the start plus 6 days.
            Assert.Equal((start, start.AddDays(6)), (mine.FirstDay, mine.LastDay));

            // Started anew, the start page caches today's session, which TrainingPlans then shows.
            phone = Phone.Start(TextWriter.Null, keepRunningAfterCrash: true);
            var startPage = (StartPage)await phone.WaitForPage(p => p is StartPage, Ui.Timeout);
            // The wait also needs IsLoadingPlan to be false, so the cached session is complete
            // before TrainingPlans is opened.
            await Ui.Until(() => startPage.BindingContext is FeedViewModel feed && feed.TodaysTraining.Count > 0 && !feed.IsLoadingPlan, "today's session on the start page");
            await Ui.RunAsync(() => Shell.Current.GoToAsync("TrainingPlans"));
            plans = (TrainingPlans)await phone.WaitForPage(p => p is TrainingPlans, Ui.Timeout);
            list = await Ui.Run(() => (TrainingPlansViewModel)plans.BindingContext);
            await Ui.Run(() => Tap((View)plans.FindByName<Label>("MyProgramsLabel").Parent));
            mine = await Ui.Until(() => list.IsLoading ? null : list.MyTrainingPlans?.SingleOrDefault(p => p.Plan.Name == "Gratisprogrammet"), "Mina program");
            // 4000d makes the tuple types match DistanceFrom as a double.
            Assert.Equal(("Lugnt pass", 4000d), (mine.TodaysTraining.Single().Title, mine.TodaysTraining.Single().DistanceFrom));
            // Started today, the session is day 1 of the plan's 7.
            Assert.EndsWith("dag 1 av 7", mine.TodaysTrainingHeadingText);
            // Clears the cached session so a later app start in another test does not show it.
            Xamarin.Essentials.Preferences.Remove("TodaysTraining");
            lock (store)
            {
                // The shared server's other tests see Anna's plans: this one goes again.
                store.Remove("personalPlans", p => Store.Int(p, "Id") == mine.Id);
                // The plan's days are found by the personal plan's id, the same id used to remove
                // the plan just above.
                store.Remove("personalPlanDays", d => Store.Int(d, "PersonalTrainingPlanId") == mine.Id);
            }
        }
    }
}
