/*
 * Opens the app's settings and asks whether reduce-motion is enabled.
 */
namespace dalmedor.Services {
    public interface ISettingsHelper {
        void OpenAppSettings ();
        bool IsReduceMotionEnabled ();
    }
}
