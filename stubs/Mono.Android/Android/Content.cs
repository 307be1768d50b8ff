// Stands in for Android.Content and Android.Content.PM (Mono.Android): the context the app and its
// activities share, intents, and the package manager's enums. The package manager's record of granted
// permissions lives here: a permission is granted once the user allowed it (ActivityCompat).
using System;
using System.Collections.Generic;

namespace Android.Content
{
    public class Context
    {
        static readonly HashSet<string> granted = new HashSet<string>();

        public string PackageName => "dalmedor.droid";

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public virtual void StartActivity(Intent intent)
        {
            Console.WriteLine($"[android] start activity: {intent.Action} {intent.Data}");
        }

        internal static bool IsGranted(string permission)
        {
            lock (granted)
                return granted.Contains(permission);
        }

        internal static void Grant(string permission)
        {
            lock (granted)
                granted.Add(permission);
        }
    }

    public class ContentResolver
    {
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }

        public Android.Net.Uri Data { get; }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}
