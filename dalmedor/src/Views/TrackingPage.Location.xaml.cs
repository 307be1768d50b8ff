/*
 * Handles the back button and the first GPS fix on the tracking page. HandleBackNavigation turns a
 * back press into a race cancel when the cancel control is shown, and otherwise leaves the page
 * only when no tracker is running. InitLocation asks for a best-accuracy fix and retries until
 * accuracy is within MIN_REQUIRED_ACCURACY. It then centres the map, enables starting and fetches
 * the location consent service. Each kind of failure shows its own alert instead.
 */
using dalmedor.Helpers;
using dalmedor.Models;
using dalmedor.Services;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    public partial class TrackingPage : ContentPage, IQueryAttributable
    {
        private void HandleBackNavigation ()
        {
            // In race mode a visible cancel control makes the back press act exactly like tapping
            // cancel; sender and event args are passed as null.
            if (this.isRace && (this.RaceCancel as Xamarin.Forms.VisualElement).IsVisible == true)
            {
                this.RaceCancelClicked(null, null);
                return;
            }

            // In race mode with the cancel control hidden, or while the tracker runs, the back
            // press does nothing.
            if (! this.isRace && ! this.TrackerIsRunning)
            {
                Xamarin.Forms.Shell.Current.GoToAsync("..");
            }
        }

        private async void InitLocation()
        {
            try
            {
                var request = new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(60));
                // The same token is passed to the first request and to every retry below.
                this.cts = new CancellationTokenSource();
                var location = await Geolocation.GetLocationAsync(request, this.cts.Token);

                if (location == null)
                {
                    await DisplayAlert("Ingen GPS-signal", "Det gick inte att få tag i din position med tillräcklig noggrannhet.", "OK");
                    return;
                }

                // On iOS, a first fix reporting accuracy of exactly 65 skips both the retry loop
                // and the accuracy check; any other value, on any platform, goes through them.
                if (Device.RuntimePlatform != "iOS" || location.Accuracy != 65)
                {
                    int attempts = 0;
                    // The post-increment allows at most 30 retries, one second apart. If the third
                    // retry meets the limit, the loop stops with attempts at 3.
                    while (location.Accuracy > this.MIN_REQUIRED_ACCURACY && attempts++ < 30)
                    {
                        await Task.Delay(1000);
                        location = await Geolocation.GetLocationAsync(request, this.cts.Token);
                    }

                    // Still too inaccurate after all retries, so the map is not set up and
                    // starting stays disabled.
                    if (location.Accuracy > this.MIN_REQUIRED_ACCURACY)
                    {
                        await DisplayAlert("Ingen GPS-signal", "Det gick inte att få tag i din position med tillräcklig noggrannhet.", "OK");
                        return;
                    }
                }

                this.GpsSignalStrength.Text = "\uF68F";
                this.GpsSignalStrength.TextColor = Color.Green;
                this.UpdateLatLong(location);
                // Centres the map on the fix with a 100 metre radius.
                var span = MapSpan.FromCenterAndRadius(new Position(location.Latitude, location.Longitude), Distance.FromMeters(100));
                this.map.MoveToRegion(span);
                this.haveMap = true;
                this.EnableStart(true);
                this.locationConsent = DependencyService.Get<ILocationConsent>();
            }
            catch (FeatureNotSupportedException)
            {
                await DisplayAlert("GPS saknas", "Det verkar som om telefonen saknar GPS-funktion. Du måste använda en telefon med GPS för att kunna mäta din runda. Du kan även registrera din träning manuellt.", "OK");
            }
            catch (FeatureNotEnabledException)
            {
                await DisplayAlert("GPS avslagen", "Det verkar som om telefonens GPS är avslagen. Du måste slå på den för att kunna mäta din runda. Du kan även registrera din träning manuellt.", "OK");
            }
            catch (PermissionException)
            {
                // The two-button alert returns true only when the settings button is chosen.
                if (await DisplayAlert("GPS ej tillåten", "Du måste tillåta att appen får tillgång till din position för att kunna mäta din runda. Gå till Inställningar för att ändra. Du kan även registrera din träning manuellt.", "Inställningar", "Avbryt"))
                {
                    DependencyService.Get<ISettingsHelper>().OpenAppSettings();
                }
            }
            catch (Exception)
            {
                // Any other exception lands here, since the more specific handlers above are
                // checked first.
                await DisplayAlert("Ingen GPS-signal", "Det gick inte att få tag i din position så det går inte att mäta din runda. Du kan istället registrera din träning manuellt.", "OK");
            }
        }
    }
}
