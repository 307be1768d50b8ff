using Android.Content;
using Android.Provider;
using dalmedor.Droid;
using dalmedor.Services;

[assembly: Xamarin.Forms.Dependency(typeof(SettingsHelperAndroid))]
namespace dalmedor.Droid
{
    public class SettingsHelperAndroid : ISettingsHelper
    {
        public void OpenAppSettings()
        {
            // The app's own page in the system settings, where the user can change its permissions.
            var context = Android.App.Application.Context;
            var intent = new Intent(Settings.ActionApplicationDetailsSettings, Android.Net.Uri.Parse("package:" + context.PackageName));
            Xamarin.Essentials.Platform.CurrentActivity.StartActivity(intent);
        }

        public bool IsReduceMotionEnabled()
        {
            // "Remove animations" in the accessibility settings sets the animator duration scale to 0.
            return Settings.Global.GetFloat(Android.App.Application.Context.ContentResolver, Settings.Global.AnimatorDurationScale, 1f) == 0f;
        }
    }
}
