/*
 * Holds app-wide static settings on the partial App class: an organisation number and support
 * contact details.
 */
using Xamarin.Forms;
using Xamarin.Essentials;

using Syncfusion.Licensing;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms.Xaml;

namespace dalmedor
{
    public partial class App : Application
    {
        /// <summary>
        /// These are mutable static fields, not constants, so any code can reassign them at
        /// runtime.
        /// </summary>
        public static int ORG_ID = 1;
        public static string SUPPORT_EMAIL = "support@support-desk.example";
        public static string SUPPORT_PHONE = "070-000 00 00";
    }
}
