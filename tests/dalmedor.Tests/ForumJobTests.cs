// Forum tab as a member uses it: the threads come from the server, and a post written in an
// opened thread (the "Nytt inlägg" button, typed, sent) is stored by the server.
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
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
    public class ForumJobTests
    {
        readonly ApiFixture api;

        public ForumJobTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public async Task ThreadsComeFromTheServer_AndAPostInAThreadIsStoredByTheServer()
        {
            api.LogIn("anna@test.se");
            var phone = Phone.Start(TextWriter.Null, keepRunningAfterCrash: true);
            await phone.WaitForPage(p => p is StartPage, Ui.Timeout);
            await Ui.RunAsync(() => Shell.Current.GoToAsync("//ForumPage"));
            var forum = (ForumPage)await phone.WaitForPage(p => p is ForumPage, Ui.Timeout);

            var threads = await Ui.Run(() => ((ForumViewModel)forum.BindingContext).Threads);
            var thread = await Ui.Until(() => threads.FirstOrDefault(t => t.Id == 51), "thread 51 in the forum");
            Assert.Equal("Testtråd", thread.Title);

            // The thread opens as the forum list's tap does.
            await Ui.RunAsync(() => Shell.Current.GoToAsync($"{nameof(ForumThreadPage)}?id={thread.Id}&count={thread.PostCount}"));
            var page = (ForumThreadPage)await phone.WaitForPage(p => p is ForumThreadPage, Ui.Timeout);
            await Ui.Run(() =>
            {
                page.Descendants().OfType<Button>().Single(b => b.Text == "Nytt inlägg").SendClicked();
                page.FindByName<Editor>("CommentInput").Text = "Jag hänger med!";
                page.FindByName<Button>("SendCommentButton").SendClicked();
            });

            var store = api.Server.Store;
            bool Mine(JsonObject p) => Store.Int(p, "ForumThreadId") == 51 && Store.Int(p, "CreatorUserId") == 21 && Store.Str(p, "MessageText") == "Jag hänger med!";
            await Ui.Until(() =>
            {
                lock (store)
                    return store.All("forumPosts").Any(Mine);
            }, "the post on the server");
            // The other tests of the collection expect the server's data as it started.
            lock (store)
            {
                store.Remove("forumPosts", Mine);
                store.Remove("threadReads", r => Store.Int(r, "UserId") == 21);
            }
        }
    }
}
