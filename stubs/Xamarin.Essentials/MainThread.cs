// Stands in for the phone's main (UI) thread dispatcher (Xamarin.Essentials MainThread): the
// action runs at once on the calling thread.
using System;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            action();
        }
    }
}
