using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.Content.PM;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using dalmedor.Droid;
using dalmedor.Messages;
using dalmedor.Services;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(LocationConsentAndroid))]
namespace dalmedor.Droid
{
    /// <summary>
    /// Asks for the location permissions and runs the location updates of a workout: the tracker's
    /// "ServiceStarted" message starts them (LocationService sends each fix as "Location"),
    /// "ServiceStopped" pauses them, StopLocationUpdates ends them.
    /// </summary>
    public class LocationConsentAndroid : ILocationConsent
    {
        string[] _permissions = new[]{
            Manifest.Permission.AccessFineLocation,
            Manifest.Permission.AccessCoarseLocation
        };

        CancellationTokenSource _updates;

        public Task GetLocationConsent()
        {
            // Only the location permissions still denied are requested, under request code 2.
            var denied = _permissions.Where(p => ContextCompat.CheckSelfPermission(Android.App.Application.Context, p) == Permission.Denied).ToArray();
            if (denied.Length > 0)
                ActivityCompat.RequestPermissions(Xamarin.Essentials.Platform.CurrentActivity, denied, 2);

            MessagingCenter.Unsubscribe<StartServiceMessage>(this, "ServiceStarted");
            MessagingCenter.Unsubscribe<StopServiceMessage>(this, "ServiceStopped");
            MessagingCenter.Subscribe<StartServiceMessage>(this, "ServiceStarted", message => StartUpdates());
            MessagingCenter.Subscribe<StopServiceMessage>(this, "ServiceStopped", message => PauseUpdates());
            return Task.CompletedTask;
        }

        public Task StopLocationUpdates()
        {
            MessagingCenter.Unsubscribe<StartServiceMessage>(this, "ServiceStarted");
            MessagingCenter.Unsubscribe<StopServiceMessage>(this, "ServiceStopped");
            PauseUpdates();
            return Task.CompletedTask;
        }

        void StartUpdates()
        {
            if (_updates != null)
                return;
            _updates = new CancellationTokenSource();
            // Runs until cancelled; its end by cancellation is expected.
            _ = new LocationService().Run(_updates.Token);
        }

        void PauseUpdates()
        {
            _updates?.Cancel();
            _updates = null;
        }
    }
}
