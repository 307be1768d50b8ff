/*
 * Sets the status bar color using System.Drawing.Color, not the Xamarin.Forms Color type.
 */
using System.Drawing;

namespace dalmedor.Helpers {
    public interface IStatusBarColorHelper {
        void SetStatusBarColor (Color color, bool darkStatusBarTint);
    }
}
