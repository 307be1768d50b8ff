// The app's start: the phone stand-in (stubs/AndroidHost's Phone) starts MainApplication and
// MainActivity as `dotnet run --project stubs/AndroidHost` does, against the server replacement of
// the "Api" collection; the first page that becomes current is LoginPage with no stored person and
// AppShell (showing StartPage) with one.
using System;
using System.IO;
using System.Threading.Tasks;
using AndroidHost;
using dalmedor.Views;
using Xamarin.Essentials;
using Xunit;

namespace dalmedor.Tests
{
    [Collection("Api")]
    public class AppStartTests
    {
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        readonly ApiFixture api;

        public AppStartTests(ApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public async Task WithNoStoredPersonTheAppShowsLoginPage()
        {
            Preferences.Remove("User");

            var phone = Phone.Start(TextWriter.Null, keepRunningAfterCrash: true);

            await phone.WaitForPage(p => p is LoginPage, Timeout);
            Assert.IsType<LoginPage>(phone.Pages[0]);
        }

        [Fact]
        public async Task WithAStoredPersonTheAppShowsAppShell()
        {
            api.LogIn("anna@test.se");

            var phone = Phone.Start(TextWriter.Null, keepRunningAfterCrash: true);

            await phone.WaitForPage(p => p is StartPage, Timeout);
            Assert.IsType<AppShell>(phone.Pages[0]);
        }
    }
}
