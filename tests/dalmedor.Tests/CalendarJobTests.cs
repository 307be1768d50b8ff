// Calendar tab as a member uses it: the week's workouts and totals come from the server, and a
// workout deleted from its row (after the confirmation alert) is gone from the server; a session of
// the plan tab logged manually leaves the plan week shown. Also Ui:
// runs code on the app's main thread and waits there for what the app shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using AndroidHost;
using dalmedor.Services;
using dalmedor.ViewModels;
using dalmedor.Views;
using DalmedorServer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace dalmedor.Tests
{
    /// <summary>Runs test code on the app's main thread, as a tap or a typed text would run.</summary>
    static class Ui
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        public static Task<T> Run<T>(Func<T> func)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Device.BeginInvokeOnMainThread(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }

        public static Task Run(Action action) => Run(() => { action(); return true; });

        public static Task RunAsync(Func<Task> func) => Run(func).Unwrap();

        /// <summary>Waits until the probe (run on the main thread) gives a value other than null/false.</summary>
        public static async Task<T> Until<T>(Func<T> probe, string what)
        {
            var end = DateTime.UtcNow + Timeout;
            while (true)
            {
                var value = await Run(probe);
                if (value != null && !(value is bool b && !b))
                    return value;
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("Waited in vain for " + what);
                await Task.Delay(20);
            }
        }

        /// <summary>The element and all below it (for controls that have no x:Name).</summary>
        public static IEnumerable<Element> Tree(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Tree));

        /// <summary>The open alert or action sheet with this title.</summary>
        public static Task<OpenDialog> Dialog(string title) =>
            Until(() => Dialogs.Open.LastOrDefault(d => d.Title == title), "dialog " + title);
    }

    [Collection("Api")]
    public class CalendarJobTests
    {
        readonly ApiFixture api;

        public CalendarJobTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public async Task TheWeekShowsTheServersWorkoutsAndTotals_AndADeletedWorkoutLeavesTheServer()
        {
            var anna = api.LogIn("anna@test.se");
            var store = api.Server.Store;
            int workoutId;
            lock (store)
                workoutId = Store.Int(store.Add("workouts", JsonNode.Parse($@"{{ ""UserId"": {anna.DalmedorId}, ""DateTime"": ""{Store.Iso(DateTime.Today)}"",
                    ""Name"": ""Veckans runda"", ""Sport"": {{ ""Id"": 0, ""Name"": ""Löpning"" }}, ""Distance"": 8000, ""Duration"": 2400 }}").AsObject(), "WorkoutId"), "WorkoutId");

            var phone = Phone.Start(Console.Out, keepRunningAfterCrash: true);
            await phone.WaitForPage(p => p is StartPage, Ui.Timeout);
            await Ui.RunAsync(() => Shell.Current.GoToAsync("//Calendar"));
            var page = (CalendarPage)await phone.WaitForPage(p => p is CalendarPage, Ui.Timeout);

            var week = await Ui.Run(() => (CalendarViewModel)page.BindingContext);
            var workout = week.WeekWorkouts.Single(w => w.WorkoutId == workoutId);
            Assert.Equal(("Veckans runda", 8000f), (workout.Name, workout.Distance));
            // Other tests may have saved workouts this week too: the totals sum all of them.
            Assert.Equal(("Totalt", week.WeekWorkouts.Count, week.WeekWorkouts.Sum(w => w.Distance)), (week.Totals[0].SportName, week.Totals[0].Count, week.Totals[0].Distance));

            // The row as the week list makes it from its template; its delete item is swiped and tapped.
            await Ui.Run(() =>
            {
                var row = (Grid)page.FindByName<CollectionView>("WeekCalendar").ItemTemplate.CreateContent();
                row.BindingContext = workout;
                ((SwipeItemView)((SwipeView)row.Children[0]).RightItems[0]).OnInvoked();
            });
            (await Ui.Dialog("Vill du verkligen radera passet?")).Answer("Ja, radera");

            await Ui.Until(() => page.FindByName<Label>("ConfirmationText").Text == "Passet har raderats", "the deleted confirmation");
            lock (store)
                Assert.Null(store.Find("workouts", workoutId, "WorkoutId"));
        }

        [Fact]
        public async Task ASessionLoggedManuallyFromThePlanTabLeavesThePlanWeekShown()
        {
            var anna = api.LogIn("anna@test.se");
            var plan = await ApiService.CreatePersonalTrainingPlanAsync(1, anna.Email, DateTime.Today);
            var phone = Phone.Start(TextWriter.Null, keepRunningAfterCrash: true);
            await phone.WaitForPage(p => p is StartPage, Ui.Timeout);
            await Ui.RunAsync(() => Shell.Current.GoToAsync("//Calendar"));
            var page = (CalendarPage)await phone.WaitForPage(p => p is CalendarPage, Ui.Timeout);
            await Ui.Run(() => page.PlansTapped(null, EventArgs.Empty));
            var week = await Ui.Until(() => page.BindingContext is PersonalTrainingPlanWeekViewModel w && w.IsReady ? w : null, "the plan week");

            // Today's session row as the plan list makes it; its "…" button opens the menu.
            await Ui.Run(() =>
            {
                // The week starts on Monday; the days before today, the plan's first, are empty.
                var today = week.TrainingPlanDays.First(d => d.SubEntities.Count > 0);
                var day = (View)page.FindByName<CollectionView>("PlanCalendar").ItemTemplate.CreateContent();
                day.BindingContext = today;
                var session = (View)Ui.Tree(day).OfType<CollectionView>().Single().ItemTemplate.CreateContent();
                session.BindingContext = today.SubEntities[0];
                Ui.Tree(session).OfType<Button>().Single(b => b.Text == "\uF141").SendClicked();
            });
            (await Ui.Dialog("Lugnt pass")).Answer("Registrera manuellt");
            var edit = (WorkoutEditPage)await phone.WaitForPage(p => p is WorkoutEditPage, Ui.Timeout);
            await Ui.Run(() => edit.Descendants().OfType<Button>().Single(b => b.Text == "Spara").SendClicked());

            await phone.WaitForPage(p => p is CalendarPage, Ui.Timeout);
            await Ui.Until(() => page.BindingContext is PersonalTrainingPlanWeekViewModel w && w != week && w.IsReady, "the plan week again");
            var store = api.Server.Store;
            lock (store)
            {
                // The other tests of the collection expect the server's data as it started.
                store.Remove("workouts", w => Store.Int(w, "UserId") == anna.DalmedorId && Store.Str(w, "Name") == "Lugnt pass");
                store.Remove("personalPlans", p => Store.Int(p, "Id") == plan.Id);
                store.Remove("personalPlanDays", d => Store.Int(d, "PersonalTrainingPlanId") == plan.Id);
            }
        }
    }
}
