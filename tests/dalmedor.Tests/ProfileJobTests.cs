// Another member's profile (UserPage, opened as the forum and feed open it): "Följ" makes the
// server store the follow, and a comment written on one of their workouts is stored by the server.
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
    [Collection("Api")]
    public class ProfileJobTests
    {
        readonly ApiFixture api;

        public ProfileJobTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public async Task FollowingAMember_AndCommentingTheirWorkout_AreStoredByTheServer()
        {
            var anna = api.LogIn("anna@test.se");
            var phone = Phone.Start(Console.Out, keepRunningAfterCrash: true);
            await phone.WaitForPage(p => p is StartPage, Ui.Timeout);
            await Ui.RunAsync(() => Shell.Current.GoToAsync($"{nameof(UserPage)}?userId=23"));
            var page = (UserPage)await phone.WaitForPage(p => p is UserPage, Ui.Timeout);
            var olle = await Ui.Run(() => (UserViewModel)page.BindingContext);
            Assert.Equal(("Olle Test", "Följ"), (olle.User.Name, olle.FollowText));

            await Ui.Run(() => Ui.Tree(page).OfType<Button>().Single(b => b.Command == olle.FollowCommand).SendClicked());
            // The app opens the profile anew (Shell gives the page the query again): Anna follows Olle.
            olle = await Ui.Until(() => page.BindingContext is UserViewModel vm && vm.FollowText == "Du följer" ? vm : null, "\"Du följer\"");
            var store = api.Server.Store;
            lock (store)
                Assert.Contains(store.All("follows"), f => Store.Int(f, "Follower") == anna.DalmedorId && Store.Int(f, "Followed") == 23);

            // Olle's workout row as the list makes it from its template; its comment item is swiped and tapped.
            var workout = olle.UserWorkouts.Single();
            await Ui.Run(() =>
            {
                var row = (StackLayout)Ui.Tree(page).OfType<CollectionView>().Single().ItemTemplate.CreateContent();
                row.BindingContext = workout;
                ((SwipeItemView)((SwipeView)row.Children[1]).LeftItems[1]).OnInvoked();
            });
            await Ui.Until(() => page.FindByName<Frame>("CommentEditor").IsVisible, "the comment editor");
            await Ui.Run(() =>
            {
                page.FindByName<Editor>("CommentInput").Text = "Snyggt, Olle!";
                Ui.Tree(page.FindByName<Frame>("CommentEditor")).OfType<Button>().Single(b => b.Text == "Skicka").SendClicked();
            });

            await Ui.Until(() => page.FindByName<Label>("ConfirmationText").Text == "Kommentaren har sparats", "the saved confirmation");
            lock (store)
            {
                Assert.Contains(store.All("comments"), c => Store.Int(c, "ItemType") == 7 && Store.Int(c, "ItemId") == workout.WorkoutId
                    && Store.Int(c, "UserId") == anna.DalmedorId && Store.Str(c, "Comment") == "Snyggt, Olle!");
                store.Remove("comments", c => Store.Str(c, "Comment") == "Snyggt, Olle!");
                store.Remove("follows", f => Store.Int(f, "Follower") == anna.DalmedorId && Store.Int(f, "Followed") == 23);
            }
        }
    }
}
