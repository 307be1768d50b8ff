using System.Threading.Tasks;

namespace dalmedor {
    /// <summary>
    /// Platform code asks for location permission and can stop location updates later.
    /// </summary>
    public interface ILocationConsent {
        /// <summary>
        /// Requests the location consent from the device
        /// </summary>
        Task GetLocationConsent ();
        Task StopLocationUpdates ();
    }
}
