// Logging in as a new user does: with no stored person the app shows LoginPage; the e-mail typed
// there makes the server "mail" a code, which is typed on LoginCodePage box by box. The right code
// stores the person and opens AppShell; a wrong one shows the "Fel kod" alert and stores nothing,
// and the right code pasted after it still logs in, checked once.
using System.IO;
using System.Threading.Tasks;
using AndroidHost;
using dalmedor.Models;
using dalmedor.Views;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace dalmedor.Tests
{
    [Collection("Api")]
    public class LoginJobTests
    {
        const string Email = "erik@test.se";

        readonly ApiFixture api;

        public LoginJobTests(ApiFixture api)
        {
            this.api = api;
        }

        /// <summary>Starts the app with no stored person, types the address and waits for the code page.</summary>
        async Task<(Phone, LoginCodePage)> AskForCode()
        {
            Preferences.Remove("User");
            var phone = Phone.Start(TextWriter.Null, keepRunningAfterCrash: true);
            var login = await phone.WaitForPage(p => p is LoginPage, Ui.Timeout);
            await Ui.Run(() =>
            {
                var entry = login.FindByName<Entry>("Email");
                entry.Text = Email;
                entry.SendCompleted();
            });
            return (phone, (LoginCodePage)await phone.WaitForPage(p => p is LoginCodePage, Ui.Timeout));
        }

        static Task TypeCode(LoginCodePage page, int code) => Ui.Run(() =>
        {
            var digits = code.ToString("D6");
            for (var i = 0; i < 6; i++)
                page.FindByName<Entry>("Digit_" + i).Text = digits[i].ToString();
        });

        [Fact]
        public async Task TheMailedCodeLogsInAndStoresThePerson()
        {
            var (phone, page) = await AskForCode();

            await TypeCode(page, api.MailedCode(Email));

            await phone.WaitForPage(p => p is StartPage, Ui.Timeout);
            Assert.IsType<AppShell>(await Ui.Run(() => Application.Current.MainPage));
            var person = JsonConvert.DeserializeObject<Person>(Preferences.Get("User", null));
            Assert.Equal((202, Email, 22), (person.Id, person.Email, person.DalmedorId));
        }

        [Fact]
        public async Task AWrongCodeShowsAnAlertAndStoresNoPerson_ThenTheRightCodePastedLogsIn()
        {
            var (phone, page) = await AskForCode();
            var code = api.MailedCode(Email);

            // The wrong code ends in the same digit as the right one.
            await TypeCode(page, (code + 10) % 1_000_000);

            (await Ui.Dialog("Fel kod")).Answer("OK");
            Assert.Same(page, await Ui.Run(() => Application.Current.MainPage));
            Assert.Null(Preferences.Get("User", null));

            // A pasted code lands whole in the first box.
            await Ui.Run(() => page.FindByName<Entry>("Digit_0").Text = code.ToString("D6"));
            await phone.WaitForPage(p => p is StartPage, Ui.Timeout);
            // It is checked once: the used code gives no "Fel kod" over the start page.
            Assert.DoesNotContain(Dialogs.Open, d => d.Title == "Fel kod");
        }
    }
}
