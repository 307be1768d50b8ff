// ApiFixture: starts the Dalmedor server replacement in this process on a free 127.0.0.1 port, with
// the tests' own data (ApiTestData.json), and points ApiService at it (DALMEDOR_URL) with a
// preferences file of its own (DALMEDOR_PREFS). Both settings are process-wide, so the "Api"
// collection runs apart from the others, and the settings are put back afterwards.
using System;
using System.IO;
using dalmedor.Models;
using dalmedor.Services;
using DalmedorServer;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Xamarin.Essentials;
using Xunit;

namespace dalmedor.Tests
{
    [CollectionDefinition("Api", DisableParallelization = true)]
    public class ApiCollection : ICollectionFixture<ApiFixture>
    {
    }

    // ApiTests check the server's own data, so they get a server that no job test has changed.
    [CollectionDefinition("ApiData", DisableParallelization = true)]
    public class ApiDataCollection : ICollectionFixture<ApiFixture>
    {
    }

    public sealed class ApiFixture : IDisposable
    {
        readonly string oldUrl = Environment.GetEnvironmentVariable("DALMEDOR_URL");
        readonly string oldPrefs = Environment.GetEnvironmentVariable("DALMEDOR_PREFS");
        readonly string prefs = Path.Combine(Path.GetTempPath(), $"dalmedor-api-tests-{Guid.NewGuid():N}.json");

        public RunningServer Server { get; }

        public ApiFixture()
        {
            Environment.SetEnvironmentVariable("DALMEDOR_PREFS", prefs);
            Server = DalmedorServer.Program.Start(Path.Combine(AppContext.BaseDirectory, "ApiTestData.json"));
            Environment.SetEnvironmentVariable("DALMEDOR_URL", Server.Url);
        }

        /// <summary>The code the server "mailed" to the address (its console shows the same).</summary>
        public int MailedCode(string email)
        {
            lock (Server.Store)
                return Server.Store.Codes[email];
        }

        /// <summary>
        /// Logs in as LoginPage and LoginCodePage do, and stores the person under "User" as they do
        /// (leaving out AvatarSource, which needs Forms.Init).
        /// </summary>
        public Person LogIn(string email)
        {
            Assert.True(ApiService.SendMailWithCodeAsync(1, email).Result > 0);
            var person = ApiService.ValidatePasscodeAsync(1, email, MailedCode(email)).Result;
            Preferences.Set("User", JsonConvert.SerializeObject(person, new JsonSerializerSettings { ContractResolver = new WithoutImageSources() }));
            return person;
        }

        // Reading Person.AvatarSource before Forms.Init would break Forms' image sources for the
        // whole test process, so the stored person leaves it out.
        sealed class WithoutImageSources : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Ignored |= property.PropertyType == typeof(Xamarin.Forms.ImageSource);
                return property;
            }
        }

        public void Dispose()
        {
            Server.DisposeAsync().AsTask().Wait();
            Environment.SetEnvironmentVariable("DALMEDOR_URL", oldUrl);
            Environment.SetEnvironmentVariable("DALMEDOR_PREFS", oldPrefs);
            File.Delete(prefs);
        }
    }
}
