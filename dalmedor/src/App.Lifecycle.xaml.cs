/*
 * Builds the app at startup. It loads resources, sets MainPage, sets up the popup and frame
 * libraries, and runs the local migration synchronously. It then starts data loads and stat
 * updates as background tasks that are not awaited, and finally reads settings and adds a caching
 * processor to CardsView.
 */
using dalmedor.Models;
using dalmedor.Services.Intervals;
using PanCardView;
using PanCardView.Processors;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace dalmedor
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            Localization.Resources.RessourceLoader.Init();
            Views.LoaderPage.Init();

            MainPage = new MainPage();

            Rg.Plugins.Popup.Popup.Init();
            Sharpnado.MaterialFrame.Initializer.Initialize(loggerEnable: false);

            // This runs on the constructing thread, before any of the background tasks below
            // start.
            LocalMigrationService.Instance.MigrateIfNeeded();

            Task.Run(() => TranformOldDates.Transform());
            Task.Run(() => Services.Intervals.MyWellnessService.Instance.LoadMyWellnesses());
            Task.Run(() => Services.Intervals.UserWorkoutDataService.Instance.LoadMyWorkoutData());

            // ContinueWith without options runs the update once the current year's calendar load
            // ends, whether that load succeeded or faulted.
            Task.Run(() => Services.Intervals.IntervalsService.Instance.LoadCalendar(DateTime.UtcNow.Year).ContinueWith((result) =>
            {

                BackgroundServices.UpdateManager.Update();
            }));

            Task.Run(() => StatService.Instance.UpdateSportSet());
            Task.Run(() => StatService.Instance.UpdateSportStat());
            Task.Run(() => StatService.Instance.UpdateTotalStat());

            //creation des périodes de distance si besoin
            Task.Run(async () => {  await Services.DistanceBestTimePeriodService.Instance.InitPeriods();
                // Periods are set up first. The two calls after the 2-second pause run only once
                // InitPeriods has completed.
                await Task.Delay(2000);
                Services.DistanceBestTimePeriodService.Instance.UpdateBasedOnSportSet();
                Services.DistanceBestTimePeriodService.Instance.SyncFromIntervals(); });

            // This runs synchronously, so it may overlap the background tasks started above.
            SettingsService.Instance.ReadAndStore();

            CardsView.Processors.Add(new CardsViewCachingProcessor());
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {

        }
    }
}
