// Stands in for the phone's vibrator (Xamarin.Essentials Vibration): prints that the phone would
// vibrate.
using System;

namespace Xamarin.Essentials
{
    public static class Vibration
    {
        public static void Vibrate()
        {
            Console.WriteLine("[phone] vibrates");
        }
    }
}
