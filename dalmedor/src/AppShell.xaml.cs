/*
 * Builds the app's Shell navigation from the cached person. With no cached person, the app's main
 * page becomes the login page and this shell's XAML is never loaded. Otherwise the XAML is loaded,
 * and then either the member tabs are hidden or the member-only routes are registered. Routes
 * shared by every signed-in person are registered last, in both cases.
 */
using dalmedor.Models;
using dalmedor.Services;
using dalmedor.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell
    {
        public AppShell()
        {
            // The cached person decides everything here; null is treated as not logged in.
            Person person = CacheService.GetPerson();

            if (person == null)
            {
                // InitializeComponent is skipped in this branch, so the shell's XAML tabs and
                // fields are never created.
                Application.Current.MainPage = new LoginPage();
            }
            else
            {
                // Must run before the tab changes below, because forumPage, trackingPage and
                // calendarPage are only set when the XAML loads.
                InitializeComponent();

                // A DalmedorId of 0 means no community account. Forum, tracking and calendar tabs
                // are hidden, and the member-only routes are never registered, so navigating to
                // them fails.
                if (person.DalmedorId == 0)
                {
                    forumPage.IsVisible = false;
                    trackingPage.IsVisible = false;
                    calendarPage.IsVisible = false;
                }
                else
                {
                    // Each route name is the page type's name, so navigating with nameof(SomePage)
                    // matches its registration.
                    Routing.RegisterRoute(nameof(UserPage), typeof(UserPage));

                    Routing.RegisterRoute(nameof(ForumCategoryPage), typeof(ForumCategoryPage));
                    Routing.RegisterRoute(nameof(ForumThreadPage), typeof(ForumThreadPage));

                    Routing.RegisterRoute(nameof(WorkoutDisplayPage), typeof(WorkoutDisplayPage));
                    Routing.RegisterRoute(nameof(WorkoutEditPage), typeof(WorkoutEditPage));
                    Routing.RegisterRoute(nameof(ImageDisplayPage), typeof(ImageDisplayPage));
                    Routing.RegisterRoute(nameof(MapDisplayPage), typeof(MapDisplayPage));

                    Routing.RegisterRoute(nameof(ChartsPage), typeof(ChartsPage));

                    Routing.RegisterRoute(nameof(GoalsPage), typeof(GoalsPage));

                    Routing.RegisterRoute(nameof(UnderConstructionPage), typeof(UnderConstructionPage));
                }

                // Both string routes map to TrackingPage, so either name creates a new
                // TrackingPage.
                Routing.RegisterRoute("GpsPage", typeof(TrackingPage));
                Routing.RegisterRoute("RacePage", typeof(TrackingPage));
                // These routes are registered whatever the DalmedorId, including 0.
                Routing.RegisterRoute(nameof(TermsPage), typeof(TermsPage));
                Routing.RegisterRoute(nameof(PrivacyPolicy), typeof(PrivacyPolicy));
                Routing.RegisterRoute(nameof(ContactPage), typeof(ContactPage));
                Routing.RegisterRoute(nameof(AboutPage), typeof(AboutPage));
                Routing.RegisterRoute(nameof(DalmedorSignUpPage), typeof(DalmedorSignUpPage));
                Routing.RegisterRoute(nameof(RaceFinishPage), typeof(RaceFinishPage));
                Routing.RegisterRoute(nameof(TrainingPlans), typeof(TrainingPlans));
                Routing.RegisterRoute(nameof(PersonalTrainingPlanOverview), typeof(PersonalTrainingPlanOverview));
                Routing.RegisterRoute(nameof(TrainingPlanOverview), typeof(TrainingPlanOverview));               
                Routing.RegisterRoute(nameof(TrainingPlanWeek), typeof(TrainingPlanWeek));
                Routing.RegisterRoute(nameof(TrainingPlanDetails), typeof(TrainingPlanDetails));
            }          
        }
    }
}
