// Stands in for Android.App (Mono.Android): the [Activity] and [Application] attributes the Android
// build reads into the manifest, and the Application and Activity objects the system creates.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public bool HardwareAccelerated { get; set; }
        public bool Exported { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool UsesCleartextTraffic { get; set; }
    }

    /// <summary>
    /// The app's process-wide object. The system makes it before any activity; from then on it is
    /// the application context.
    /// </summary>
    public class Application : Context
    {
        public static Context Context { get; private set; }

        public Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
            Context = this;
        }

        public virtual void OnCreate()
        {
        }
    }

    /// <summary>
    /// One screen of the app. The system calls OnCreate when it starts it; Finish ends it.
    /// </summary>
    public class Activity : Context
    {
        public Window Window { get; } = new Window();

        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual void OnBackPressed()
        {
            // At the bottom of the app's own back stack, back leaves the activity.
            Finish();
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        public void Finish()
        {
            IsFinishing = true;
            Console.WriteLine($"[android] activity finished: {GetType().FullName}");
        }
    }
}
