// Stands in for Rg.Plugins.Popup.Popup (Rg.Plugins.Popup package, Android): the plugin's set-up and
// its share of the back key. The app opens no popup page (it has no PopupPage), so a back press
// always goes on to the activity's own back handling.
using System;
using Android.Content;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static Context Context { get; private set; }

        public static void Init(Context context)
        {
            Context = context;
        }

        /// <summary>Closes the top popup if one is open (true); else calls the handler (false).</summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            backPressedHandler?.Invoke();
            return false;
        }
    }
}
