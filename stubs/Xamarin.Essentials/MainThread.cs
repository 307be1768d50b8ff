// Stands in for the phone's main (UI) thread dispatcher (Xamarin.Essentials MainThread): the
// action is posted to the main thread that Platform.Init (the Android part) names; before that it
// runs at once on the calling thread.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

[assembly: InternalsVisibleTo("Mono.Android")]

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        internal static SynchronizationContext Main;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (Main == null)
                action();
            else
                Main.Post(_ => action(), null);
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            var done = new TaskCompletionSource<object>();
            BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await funcTask();
                    done.SetResult(null);
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return done.Task;
        }
    }
}
