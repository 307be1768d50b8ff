// Stands in for Xamarin.Forms.Forms of Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android):
// SetFlags before Init; Init makes Xamarin.Forms run on the stand-in phone: the platform services
// (main thread, timers, ticker, sizes, streams, storage), the device info of its screen, the system
// resources, and the dialogs that DisplayAlert/DisplayActionSheet open.
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void SetFlags(params string[] flags)
        {
            Device.SetFlags(flags);
        }

        public static void Init(Activity activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            Dialogs.Subscribe();
            IsInitialized = true;
        }
    }
}
