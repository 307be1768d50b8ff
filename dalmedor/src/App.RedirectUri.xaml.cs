/*
 * Starts the Xamarin.Forms app, registering its Syncfusion license, and offers a static async
 * relay for the stored redirect URI.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.Licensing;
using Dalmedor.Helpers;
using System.Threading.Tasks;
using Dalmedor.Resx;

namespace dalmedor
{
    public partial class App : Application
    {
        #region Constructors

        public App()
        {
            InitializeComponent();
            // Registration runs at startup, before any Syncfusion control is created.
            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("SYNCFUSION_LICENSE_KEY");
        }

        #endregion

        #region Statics

        public static async Task<string> GetRedirectUri()
        {
            // The helper's result is returned unchanged, with no validation or fallback.
            var uri = await LocalDataHelper.GetRedirectUri();

            return uri;
        }
        
        #endregion
    }

}
