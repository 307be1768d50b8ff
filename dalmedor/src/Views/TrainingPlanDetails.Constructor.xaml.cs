/*
 * Declares a Shell page that receives the "week", "planId" and "entityId" navigation query values
 * into its Week, PlanId and EntityId properties.
 */
using dalmedor.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static dalmedor.Views.TrainingPlanDetails;

namespace dalmedor.Views
{
    [QueryProperty(nameof(Week), "week")]
    [QueryProperty(nameof(PlanId), "planId")]
    [QueryProperty(nameof(EntityId), "entityId")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrainingPlanDetails : ContentPage
    {
        public TrainingPlanDetails()
        {
            // Builds the compiled XAML layout, so named elements are usable only after this call.
            InitializeComponent();
        }
    }
}
