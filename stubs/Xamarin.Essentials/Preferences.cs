// Stands in for the phone's preferences store (Xamarin.Essentials Preferences). The values live in
// a JSON file that outlives the process: one object, key -> string, number or boolean, e.g.
//   { "User": "{...}", "lastUsedSport": 1, "SoundOn": true }
// Its path is the DALMEDOR_PREFS environment variable, else dalmedor/preferences.json in the user's
// local application data folder. The file is read on every access and written on every change, so
// a value written by one process (or a test) is what the next access sees.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        // Keys of VersionTracking, which a phone keeps apart from the app's own preferences, so
        // Clear leaves them.
        internal const string VersionTrackingPrefix = "VersionTracking.";

        static readonly object gate = new object();

        static string FilePath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("DALMEDOR_PREFS");
                if (!string.IsNullOrEmpty(path))
                    return path;
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "dalmedor", "preferences.json");
            }
        }

        public static string Get(string key, string defaultValue) => Get<string>(key, defaultValue);

        public static int Get(string key, int defaultValue) => Get<int>(key, defaultValue);

        public static bool Get(string key, bool defaultValue) => Get<bool>(key, defaultValue);

        public static void Set(string key, string value)
        {
            if (value == null)
                Remove(key);
            else
                Set(key, new JValue(value));
        }

        public static void Set(string key, int value) => Set(key, new JValue(value));

        public static void Set(string key, bool value) => Set(key, new JValue(value));

        public static void Remove(string key)
        {
            lock (gate)
            {
                var values = Load();
                if (values.Remove(key))
                    Save(values);
            }
        }

        public static void Clear()
        {
            lock (gate)
            {
                var values = Load();
                foreach (var property in values.Properties().Where(p => !p.Name.StartsWith(VersionTrackingPrefix)).ToList())
                    property.Remove();
                Save(values);
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (gate)
            {
                var token = Load()[key];
                return token == null || token.Type == JTokenType.Null ? defaultValue : token.ToObject<T>();
            }
        }

        static void Set(string key, JToken value)
        {
            lock (gate)
            {
                var values = Load();
                values[key] = value;
                Save(values);
            }
        }

        static JObject Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
                return new JObject();
            var text = File.ReadAllText(path);
            return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
        }

        static void Save(JObject values)
        {
            var path = FilePath;
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllText(path, values.ToString());
        }
    }
}
