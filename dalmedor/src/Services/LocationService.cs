using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Essentials;
using System.Threading;
using dalmedor.Messages;

namespace dalmedor.Services
{
    /// <summary>
    /// Service handling phone location.
    /// Message location messages
    /// All registered listeners will receive the message.
    /// To registered on location info, use: 
    ///     MessagingCenter.Subscribe<LocationMessage>(this, "Location", (message) => 
    /// To registered on missing location info: 
    ///     MessagingCenter.Subscribe<LocationMessage>(this, "NoLocation", (message) => 
    /// To registered on location error info: 
    ///     MessagingCenter.Subscribe<LocationErrorMessage>(this, "LocationError", (message) =>
    /// 
    /// To unsubscribe, use:
    ///     MessagingCenter.Unsubscribe<LocationMessage>(this, "Location");
    ///     MessagingCenter.Unsubscribe<LocationMessage>(this, "NoLocation");
    ///     MessagingCenter.Unsubscribe<LocationErrorMessage>(this, "LocationError");
    /// </summary>
    public class LocationService
    {
        /// <summary>
        /// Never assigned, so it stays false. The loop ends only through the cancellation token.
        /// </summary>
        private readonly bool stopping;
        /// <summary>
        /// Pause between successful polls, in milliseconds.
        /// </summary>
        private static int sampleRateMs = 1250; // default, check every 1250ms
        /// <summary>
        /// Longest time each Geolocation request may wait, in milliseconds.
        /// </summary>
        private static int locationWaitTimeMs = 2000;
        public LocationService()
        {

        }

        /// <summary>
        /// Geolocation is called on the main thread, and the result reaches the caller through a
        /// TaskCompletionSource. An exception inside the lambda faults the task.
        /// </summary>
        private Task<Location> GetLocationFromPhone()
        {
            TaskCompletionSource<Location> locationTaskCompletionSource = new TaskCompletionSource<Location>();
            Device.BeginInvokeOnMainThread(async () => {
                try
                {
                    GeolocationRequest request = new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromMilliseconds(locationWaitTimeMs));
                    locationTaskCompletionSource.SetResult(await Geolocation.GetLocationAsync(request));
                }
                catch (Exception ex)
                {
                    locationTaskCompletionSource.TrySetException(ex);
                }
            });
            return locationTaskCompletionSource.Task;
        }
        /// <summary>
        /// Polls until the token is cancelled, which surfaces as an OperationCanceledException. A
        /// fix sends "Location", no fix sends "NoLocation", and any exception sends
        /// "LocationError". All of these are sent on the main thread.
        /// </summary>
        public async Task Run(CancellationToken token)
        {
            await Task.Run(async () =>
            {
                while (!stopping)
                {
                    token.ThrowIfCancellationRequested();
                    try
                    {
                        // Blocks the background thread until the main thread delivers a fix.
                        var result = GetLocationFromPhone().Result;
                        if (result != null)
                        {
                            LocationMessage message = new LocationMessage
                            {
                                Latitude = result.Latitude,
                                Longitude = result.Longitude,
                                Time = result.Timestamp
                            };
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                MessagingCenter.Send(message, "Location");
                            });
                        }
                        else
                        {

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                MessagingCenter.Send(new LocationMessage(), "NoLocation");
                            });
                        }
                        // Only reached when no exception occurs, so after an error the loop polls
                        // again without the pause.
                        await Task.Delay(sampleRateMs);//Delay for next run
                    }
                    catch (Exception)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            MessagingCenter.Send<LocationErrorMessage>(new LocationErrorMessage(), "LocationError");
                        });
                    }
                }

            }, token);

        }
    }


}
