/*
 * Requests the body-sensor permissions from the current activity. The assembly Dependency
 * attribute registers the class, so shared code gets it through DependencyService as
 * IPopupService.
 */
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android;
using Android.App;
using Xamarin.Forms;
using System.Linq;
using dalmedor.Droid;
using AndroidX.Core.App;
using AndroidX.Core.Content;

[assembly: Xamarin.Forms.Dependency(typeof(PopupServiceAndroid))]
namespace dalmedor.Droid
{
    public class PopupServiceAndroid : IPopupService
    {
        string[] _permissions = new[]{
            Manifest.Permission.BodySensors,
            Manifest.Permission.BodySensorsBackground
        };

        public void AskForPermissions()
        {
            // Only permissions that are still denied are requested, with request code 1. When both
            // are already granted, the array passed is empty.
            ActivityCompat.RequestPermissions(Xamarin.Essentials.Platform.CurrentActivity, _permissions.Where(p => ContextCompat.CheckSelfPermission(Android.App.Application.Context, p) == Permission.Denied).ToArray(), 1);
             
        }

        public void ApprovedPermission()
        {

        }
    }
}
