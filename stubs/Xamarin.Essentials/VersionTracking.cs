// Stands in for the phone's version tracking (Xamarin.Essentials VersionTracking): the versions of
// the app that have been launched on the phone are kept in the preferences file (key
// "VersionTracking.Versions", versions separated by '|'); Preferences.Clear leaves them.
// The app installed on the stand-in phone is version 1.0.
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        const string VersionsKey = Preferences.VersionTrackingPrefix + "Versions";

        public static string CurrentVersion => "1.0";

        public static bool IsFirstLaunchEver { get; private set; }

        public static bool IsFirstLaunchForCurrentVersion { get; private set; }

        public static void Track()
        {
            var versions = new List<string>(Preferences.Get(VersionsKey, string.Empty).Split(new[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries));
            IsFirstLaunchEver = versions.Count == 0;
            IsFirstLaunchForCurrentVersion = !versions.Contains(CurrentVersion);
            if (IsFirstLaunchForCurrentVersion)
            {
                versions.Add(CurrentVersion);
                Preferences.Set(VersionsKey, string.Join("|", versions));
            }
        }
    }
}
