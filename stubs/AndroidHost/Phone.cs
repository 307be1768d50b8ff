// Stands in for Android starting and running the dalmedor app on a phone. The main thread runs
// Android's Looper; on it the app's [Application] class (found by its attribute in dalmedor.Droid) is
// created and its OnCreate run, then the same for the MainLauncher activity, as Android does at an
// app's start. Each page that becomes current is printed ("[android] page: ...").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Runtime;

namespace AndroidHost
{
    public sealed class Phone
    {
        static readonly object gate = new object();
        static readonly List<Exception> crashes = new List<Exception>();

        readonly List<Xamarin.Forms.Page> pages = new List<Xamarin.Forms.Page>();
        readonly System.IO.TextWriter log;

        Phone(System.IO.TextWriter log)
        {
            this.log = log;
        }

        public Android.App.Application Application { get; private set; }

        public Activity Activity { get; private set; }

        /// <summary>The pages that became current, in order.</summary>
        public IReadOnlyList<Xamarin.Forms.Page> Pages
        {
            get { lock (pages) return pages.ToList(); }
        }

        /// <summary>
        /// Exceptions the app let escape on the main thread, when Start was told to keep the main
        /// thread running after them (on a phone each would end the app).
        /// </summary>
        public static IReadOnlyList<Exception> Crashes
        {
            get { lock (crashes) return crashes.ToList(); }
        }

        /// <summary>
        /// Starts the app: the main thread (once per process), then on it the application and its
        /// launcher activity. An exception escaping on the main thread ends the process, as it ends
        /// the app on a phone, unless keepRunningAfterCrash: then it is printed, kept in Crashes,
        /// and the main thread goes on.
        /// </summary>
        public static Phone Start(System.IO.TextWriter log, bool keepRunningAfterCrash = false)
        {
            // The phone's locale, as Android gives it to the app: Swedish.
            var locale = System.Globalization.CultureInfo.GetCultureInfo("sv-SE");
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.CurrentCulture = locale;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = System.Globalization.CultureInfo.CurrentUICulture = locale;
            StartMainThread(log, keepRunningAfterCrash);
            var phone = new Phone(log);
            var started = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            new Handler(Looper.MainLooper).Post(() =>
            {
                try
                {
                    phone.Launch();
                    started.SetResult(true);
                }
                catch (Exception e)
                {
                    started.SetException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e);
                }
            });
            try
            {
                started.Task.Wait();
            }
            catch (AggregateException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return phone;
        }

        /// <summary>Waits until a page that matches has become current and returns the last such page.</summary>
        public async Task<Xamarin.Forms.Page> WaitForPage(Func<Xamarin.Forms.Page, bool> match, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                var page = Pages.LastOrDefault(match);
                if (page != null)
                    return page;
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("No matching page became current; pages: " + string.Join(", ", Pages.Select(p => p.GetType().Name)));
                await Task.Delay(20);
            }
        }

        static void StartMainThread(System.IO.TextWriter log, bool keepRunningAfterCrash)
        {
            lock (gate)
            {
                if (Looper.MainLooper != null)
                    return;
                using (var prepared = new ManualResetEventSlim())
                {
                    var thread = new Thread(() =>
                    {
                        Looper.PrepareMainLooper();
                        prepared.Set();
                        while (true)
                        {
                            try
                            {
                                Looper.Loop();
                                return;
                            }
                            catch (Exception e) when (keepRunningAfterCrash)
                            {
                                log.WriteLine("[android] FATAL EXCEPTION: main");
                                log.WriteLine(e);
                                lock (crashes)
                                    crashes.Add(e);
                            }
                        }
                    })
                    {
                        Name = "main",
                        IsBackground = true
                    };
                    thread.Start();
                    prepared.Wait();
                }
            }
        }

        void Launch()
        {
            var app = Assembly.Load("dalmedor.Droid");
            var applicationType = app.GetTypes().Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            var activityType = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

            Application = (Android.App.Application)Activator.CreateInstance(applicationType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            Application.OnCreate();

            Activity = (Activity)Activator.CreateInstance(activityType);
            typeof(Activity).GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Activity, new object[] { null });

            // The activity's application shows its first page after OnCreate, on the main thread.
            // Shell's tab pages appear through the application. The activity puts the main page and
            // modal pages on screen; a page Shell pushes over a modal page has appeared before it
            // belonged to the application, so only the activity tells of it.
            Xamarin.Forms.Application.Current.PageAppearing += (sender, page) => Record(page);
            ((Xamarin.Forms.Platform.Android.FormsAppCompatActivity)Activity).PageShown += (sender, page) => Record(page);
        }

        void Record(Xamarin.Forms.Page page)
        {
            lock (pages)
            {
                // Most pages the activity puts on screen have just appeared through the application.
                if (pages.LastOrDefault() == page)
                    return;
                pages.Add(page);
            }
            log.WriteLine($"[android] page: {page.GetType().FullName}");
        }
    }
}
