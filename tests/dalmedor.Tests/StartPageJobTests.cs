// Start page as a member uses it: the feed shows the server's items, and a comment written on a
// feed item (swiped open, typed, sent) is stored by the server.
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
    [Collection("Api")]
    public class StartPageJobTests
    {
        readonly ApiFixture api;

        public StartPageJobTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public async Task TheFeedShowsTheServersItems_AndACommentIsStoredByTheServer()
        {
            api.LogIn("anna@test.se");
            var phone = Phone.Start(TextWriter.Null, keepRunningAfterCrash: true);
            var page = (StartPage)await phone.WaitForPage(p => p is StartPage, Ui.Timeout);

            var feed = await Ui.Run(() => page.BindingContext as FeedViewModel);
            Assert.NotNull(feed);
            // Anna follows Erik: his workout is in her feed, as the server gives it.
            var item = await Ui.Until(() => feed.FeedItems.FirstOrDefault(i => i.IsWorkout && i.ItemId == 2), "Erik's workout in the feed");
            Assert.Equal(("Eriks runda", 22), (item.EventHeader, item.CreatorUserId));

            // The item's row as the feed makes it from its template; its comment item is swiped and tapped.
            await Ui.Run(() =>
            {
                var row = (SwipeView)page.FindByName<CollectionView>("Feed").ItemTemplate.CreateContent();
                row.BindingContext = item;
                ((SwipeItemView)row.RightItems[0]).OnInvoked();
                page.FindByName<Editor>("CommentInput").Text = "Snyggt jobbat!";
                page.FindByName<Button>("SendCommentButton").SendClicked();
            });

            await Ui.Until(() => page.FindByName<Label>("ConfirmationText").Text == "Kommentaren har sparats", "the saved confirmation");
            var store = api.Server.Store;
            bool Mine(JsonObject c) => Store.Int(c, "ItemType") == 7 && Store.Int(c, "ItemId") == 2
                && Store.Int(c, "UserId") == 21 && Store.Str(c, "Comment") == "Snyggt jobbat!";
            lock (store)
            {
                Assert.Contains(store.All("comments"), Mine);
                // The other tests of the collection expect the server's data as it started.
                store.Remove("comments", Mine);
            }
        }
    }
}
