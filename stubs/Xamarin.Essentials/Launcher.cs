// Stands in for the phone's app launcher (Xamarin.Essentials Launcher): the stand-in phone has an
// app for every address (a mail app for mailto:), and prints what it would open.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine($"[phone] opens: {uri}");
            return Task.CompletedTask;
        }
    }
}
