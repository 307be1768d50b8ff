// Stands in for FormsAppCompatActivity of Xamarin.Forms' Android platform
// (Xamarin.Forms.Platform.Android): the activity that shows a Xamarin.Forms application.
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        Xamarin.Forms.Application application;

        /// <summary>The layouts base.OnCreate inflates the tab bar and toolbar from.</summary>
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        /// <summary>Each page the activity puts on screen (the main page, a modal page), once it has appeared.</summary>
        public event System.EventHandler<Page> PageShown;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Makes the application current and shows it. As on a phone, the application starts and its
        /// main page appears once the activity has been created: both are queued on the main thread.
        /// </summary>
        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            this.application = application;
            Xamarin.Forms.Application.SetCurrentApplication(application);
            var host = new PageHost(application, page => PageShown?.Invoke(this, page));
            new Handler(Looper.MainLooper).Post(() =>
            {
                application.SendStart();
                host.Start();
            });
        }

        /// <summary>The back key: the top modal page, then the main page, may handle it; else the activity ends.</summary>
        public override void OnBackPressed()
        {
            var mainPage = application?.MainPage;
            if (mainPage != null)
            {
                var modal = mainPage.Navigation.ModalStack.LastOrDefault();
                if (modal != null)
                {
                    if (!modal.SendBackButtonPressed())
                        mainPage.Navigation.PopModalAsync();
                    return;
                }
                if (mainPage.SendBackButtonPressed())
                    return;
            }
            base.OnBackPressed();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
