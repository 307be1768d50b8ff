// Stands in for the phone's dialer (Xamarin.Essentials PhoneDialer): prints the number the phone
// would dial.
using System;

namespace Xamarin.Essentials
{
    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            Console.WriteLine($"[phone] opens the dialer with: {number}");
        }
    }
}
