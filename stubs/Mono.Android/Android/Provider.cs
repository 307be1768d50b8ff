// Stands in for Android.Provider.Settings (Mono.Android): the system settings. The stand-in phone
// has its settings as they come from the factory: none is changed, so every read gives the
// default the caller names.
namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";

        public static class Global
        {
            public const string AnimatorDurationScale = "animator_duration_scale";

            public static float GetFloat(Android.Content.ContentResolver cr, string name, float def) => def;
        }
    }
}
