/*
 * Sets up the app at launch: it binds the localized resources to a fixed Swedish culture, caches
 * the main display's metrics in static properties, and picks the first page by whether a cached
 * person exists. Lifecycle hooks repaint the status bar to match the system theme, and a static
 * logout routine clears preferences and returns to the login page.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using dalmedor.Helpers;
using dalmedor.Models;
using dalmedor.Resources.Resx;
using dalmedor.Services;
using dalmedor.Views;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace dalmedor
{
	public partial class App : Application
	{
        public static DisplayRotation DisplayRotation { get; set; }
        public static double DisplayWidth { get; set; }
        public static double DisplayHeight { get; set; }
        public static double DisplayDensity { get; set; }

        /// <summary>
        /// Divides the stored width by the density, so a width of 1080 at density 3 gives 360.
        /// </summary>
        public static double DisplayWidthPx {
            get { return (DisplayWidth/DisplayDensity); }
        }

        public static double DisplayHeightPx
        {
            get { return (DisplayHeight / DisplayDensity); }
        }

        public App()
		{
            // Subscribed before the culture is set below, so that assignment raises this handler
            // and the generated resource class follows the chosen culture.
            LocalizationResourceManager.Current.PropertyChanged += (sender, e) => AppResources.Culture = LocalizationResourceManager.Current.CurrentCulture;
            LocalizationResourceManager.Current.Init(AppResources.ResourceManager);

            LocalizationResourceManager.Current.CurrentCulture = CultureInfo.GetCultureInfo("sv-SE");

            var info = DeviceDisplay.MainDisplayInfo;

            DisplayRotation = info.Rotation;
            DisplayWidth = info.Width;
            DisplayHeight = info.Height;
            DisplayDensity = info.Density;

            VersionTracking.Track();

            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            InitializeComponent();

            // With no cached person the login page is shown; otherwise the shell is made the root
            // page.
            if (CacheService.GetPerson() == null)
            {
                MainPage = new LoginPage();
            }
            else
            {
                if (!(MainPage is AppShell))
                {
                    MainPage = new AppShell();
                }
            }
        }

        private CultureInfo GetSelectedCulture()
        {
            // Returns null when the "Language" preference is absent or empty.
            var l = Preferences.Get("Language", "");
            if (!string.IsNullOrEmpty(l))
            {
                return CultureInfo.GetCultureInfo(l);
            }

            return null;
        }

        public static void ConnectExternalTracker(string dataString)
        {
        }

        private void HandleRegistrations(Person person)
        {
            
        }

        protected override void OnStart()
        {
            SetStatusBarColor();
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
            SetStatusBarColor();
        }

        /// <summary>
        /// Called on start and on resume so the bar follows a theme change made while the app was
        /// in the background.
        /// </summary>
        public static void SetStatusBarColor()
        {
            IStatusBarColorHelper statusBarHelper = DependencyService.Get<IStatusBarColorHelper>();
            if (Application.Current.RequestedTheme == OSAppTheme.Dark)
            {
                // The color is only applied when a platform helper is registered.
                if (statusBarHelper != null)
                    statusBarHelper.SetStatusBarColor(Color.Black, false);
            }
            else
            {
                if (statusBarHelper != null)
                    statusBarHelper.SetStatusBarColor(Color.White, true);
            }
        }

        public static async Task GlobalSettingsClicked()
        {
            var result = await Current.MainPage.DisplayAlert("Logga ut", "Vill du logga ut?", "Ja", "Nej");
            if (result)
            {
                // Clears every stored preference, not just the login data.
                Preferences.Clear();
                Current.MainPage = new LoginPage();
            }
        }
    }
}
