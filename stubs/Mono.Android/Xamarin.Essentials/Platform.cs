// Stands in for Xamarin.Essentials.Platform, the Android part of Xamarin.Essentials (its Android
// build), which the activity hands itself and its permission results to.
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
            MainThread.Main = System.Threading.SynchronizationContext.Current;
        }

        /// <summary>
        /// Hands the results to Essentials' own pending permission requests. The app asks Essentials
        /// for no permission (its Permissions class is empty), so none is ever pending.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
