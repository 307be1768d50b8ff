/*
 * Hosts the Xamarin.Forms app as the Android launcher activity. On creation it sets up the popup,
 * Essentials, Forms and card-view libraries, writes the bundled database into the app data folder,
 * and then loads App. Back presses go to the popup library first, and permission results go to
 * Essentials and then to the IPopupService implementation.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Xamarin.Forms;
using System.IO;

namespace dalmedor.Droid
{
    /// <summary>
    /// Because these configuration changes are declared here, Android does not recreate the
    /// activity on rotation, size or UI-mode changes, so OnCreate and its database write do not run
    /// again for them.
    /// </summary>
    [Activity(Label = "dalmedor", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTask, HardwareAccelerated = true, Exported = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]

    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The tab bar and toolbar layouts are assigned before base.OnCreate, which reads them
            // when it builds the activity.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);

            // Flags must be set before Forms.Init below.
            global::Xamarin.Forms.Forms.SetFlags("CollectionView_Experimental");
            
            Rg.Plugins.Popup.Popup.Init(this);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            PanCardView.Droid.CardsViewRenderer.PreserveCardsView();

            string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            
            // WriteAllText replaces any existing file, so each OnCreate puts the pre-populated
            // content back before App is constructed.
            File.WriteAllText(Path.Combine(folder, "dalmedor.db3"), dalmedor.Resources.dalmedor.GetPrePopulatedDB());

            LoadApplication(new App());
        }

        public override void OnBackPressed()
        {
            Rg.Plugins.Popup.Popup.SendBackPressed(() => base.OnBackPressed());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // This runs for every result, whatever grantResults holds.
            Xamarin.Forms.DependencyService.Get<IPopupService>().ApprovedPermission();
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

    }
}
