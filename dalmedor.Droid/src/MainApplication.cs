using System;

using Android.App;
using Android.Runtime;
using Xamarin.Forms;
using Plugin.CurrentActivity;
using Android;

namespace dalmedor.Droid
{
#if DEBUG
    [Application(UsesCleartextTraffic = true)]
#else
    [Application]
#endif
    public class MainApplication : Android.App.Application
    {
        public static MainApplication Current { get; private set; }

        public MainApplication(IntPtr handle, JniHandleOwnership transer)
          : base(handle, transer)
        {
            Current = this;
        }

        public override void OnCreate()
        {
            base.OnCreate();
            CrossCurrentActivity.Current.Init(this);
        }
    }
}
