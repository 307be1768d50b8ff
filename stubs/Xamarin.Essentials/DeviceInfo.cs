// Stands in for the phone's identity (Xamarin.Essentials DeviceInfo): fixed values of the stand-in
// phone, a Google Pixel 5 running Android 11.
namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Manufacturer => "Google";

        public static string Model => "Pixel 5";

        public static string VersionString => "11";
    }
}
