// Forum tab as a member uses it: the threads come from the server, a row shows its last post's
// picture, and a post written in an opened thread (the "Nytt inlägg" button, typed, sent) is stored
// by the server. A category newer than the cached names opens with its name.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using AndroidHost;
using dalmedor.Services;
using dalmedor.Tags;
using dalmedor.ViewModels;
using dalmedor.Views;
using DalmedorServer;
using Xamarin.CommunityToolkit.UI.Views;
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
            var store = api.Server.Store;
            lock (store)
                store.Find("forumPosts", 62)["PostImage"] = new JsonObject { ["Url"] = api.Server.Url + "/Files/avatar_100/62.jpg" };
            var phone = Phone.Start(TextWriter.Null, keepRunningAfterCrash: true);
            await phone.WaitForPage(p => p is StartPage, Ui.Timeout);
            await Ui.RunAsync(() => Shell.Current.GoToAsync("//ForumPage"));
            var forum = (ForumPage)await phone.WaitForPage(p => p is ForumPage, Ui.Timeout);

            var threads = await Ui.Run(() => ((ForumViewModel)forum.BindingContext).Threads);
            var thread = await Ui.Until(() => threads.FirstOrDefault(t => t.Id == 51), "thread 51 in the forum");
            Assert.Equal("Testtråd", thread.Title);

            // The thread opens from its row, made as the forum list makes it.
            await Ui.Run(() =>
            {
                var row = forum.FindByName<CollectionView>("Forum").ItemTemplate.CreateContent() as View;
                row.BindingContext = thread;
                Assert.True(Ui.Tree(row).OfType<AvatarView>().Single(a => a.Text == "Bilden laddas...").IsVisible);
                var tapped = Ui.Tree(row).OfType<StackLayout>().Single(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => t.CommandParameter == thread));
                ((TapGestureRecognizer)tapped.GestureRecognizers[0]).SendTapped(tapped);
            });
            var page = (ForumThreadPage)await phone.WaitForPage(p => p is ForumThreadPage, Ui.Timeout);
            await Ui.Run(() =>
            {
                page.Descendants().OfType<Button>().Single(b => b.Text == "Nytt inlägg").SendClicked();
                page.FindByName<Editor>("CommentInput").Text = "Jag hänger med!";
                page.FindByName<Button>("SendCommentButton").SendClicked();
            });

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
                store.Find("forumPosts", 62).Remove("PostImage");
            }
        }

        [Fact]
        public async Task ACategoryNewerThanTheCachedNamesOpensWithItsNameAndNoThreads()
        {
            api.LogIn("anna@test.se");
            // The names were cached before category 2 came to the server, and it has no threads yet.
            CacheService.SetForumCategories(new Dictionary<int, string> { [1] = "Allmänt" });
            var phone = Phone.Start(TextWriter.Null, keepRunningAfterCrash: true);
            await phone.WaitForPage(p => p is StartPage, Ui.Timeout);
            await Ui.RunAsync(() => Shell.Current.GoToAsync($"{nameof(ForumCategoryPage)}?id=2"));
            var page = (ForumCategoryPage)await phone.WaitForPage(p => p is ForumCategoryPage, Ui.Timeout);

            var category = await Ui.Until(() => page.BindingContext is ForumViewModel f && f.CategoryName == "Lopptips" ? f : null, "the category's name");
            Assert.Empty(category.Threads);
        }

        [Fact]
        public async Task ALinkInAPostBecomesATappableSpan()
        {
            api.LogIn("anna@test.se");
            var phone = Phone.Start(TextWriter.Null, keepRunningAfterCrash: true);
            await phone.WaitForPage(p => p is StartPage, Ui.Timeout);
            await Ui.RunAsync(() => Shell.Current.GoToAsync($"{nameof(ForumThreadPage)}?id=51"));
            var page = (ForumThreadPage)await phone.WaitForPage(p => p is ForumThreadPage, Ui.Timeout);

            var post = await Ui.Until(() => ((ForumThreadViewModel)page.BindingContext).Posts.FirstOrDefault(p => p.Id == 62), "post 62 in the thread");

            // The post's row as the thread's list makes it; the full stop after the link is not part of it.
            var span = await Ui.Run(() =>
            {
                var row = page.FindByName<CollectionView>("Posts").ItemTemplate.CreateContent() as View;
                row.BindingContext = post;
                return Ui.Tree(row).OfType<Label>().Single(l => l.FormattedText != null).FormattedText.Spans.OfType<HyperlinkSpan>().Single();
            });
            Assert.Equal(("lopp.example/dalmedor", "https://lopp.example/dalmedor"), (span.Text, span.Url));
            Assert.Single(span.GestureRecognizers.OfType<TapGestureRecognizer>());
        }
    }
}
