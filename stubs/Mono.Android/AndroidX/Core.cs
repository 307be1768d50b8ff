// Stands in for AndroidX.Core (Xamarin.AndroidX.Core): asking the user for permissions and checking
// them. The stand-in phone's user allows what is asked: the permissions are granted and the result
// comes back to the activity on the main thread, as on a phone after the user taps Allow.
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            foreach (var permission in permissions)
            {
                Console.WriteLine($"[android] permission granted: {permission}");
                Context.Grant(permission);
            }
            var results = permissions.Select(_ => Permission.Granted).ToArray();
            new Handler(Looper.MainLooper).Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) =>
            Context.IsGranted(permission) ? Permission.Granted : Permission.Denied;
    }
}
