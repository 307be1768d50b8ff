// Stands in for Android.Manifest (Mono.Android): the permission names the app asks for.
namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string BodySensors = "android.permission.BODY_SENSORS";
            public const string BodySensorsBackground = "android.permission.BODY_SENSORS_BACKGROUND";
        }
    }
}
