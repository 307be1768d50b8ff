/*
 * Sets the current activity's status bar to a given color and picks dark or light icons to match
 * it. It is registered with the Xamarin.Forms dependency service.
 */
using Android.Views;
using dalmedor.Droid;
using dalmedor.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(StatusBarColorHelperAndroid))]
namespace dalmedor.Droid
{
    public class StatusBarColorHelperAndroid : IStatusBarColorHelper
    {
        public void SetStatusBarColor(System.Drawing.Color color, bool darkStatusBarTint)
        {
            var window = Xamarin.Essentials.Platform.CurrentActivity.Window;
            // Alpha and each channel are copied unchanged, so (255, 0, 128, 255) stays opaque and
            // keeps the same shade.
            window.SetStatusBarColor(Android.Graphics.Color.Argb(color.A, color.R, color.G, color.B));
            // A light bar needs dark icons, a dark bar light ones.
            window.DecorView.SystemUiVisibility = darkStatusBarTint ? (StatusBarVisibility)SystemUiFlags.LightStatusBar : StatusBarVisibility.Visible;
        }
    }
}
