namespace dalmedor.Views
{
    using Xamarin.Forms;

    /// <summary>
    /// Represents the training plan details page.
    /// </summary>
    [QueryProperty(nameof(Week), "week")]
    [QueryProperty(nameof(PlanId), "planId")]
    [QueryProperty(nameof(EntityId), "entityId")]
    public partial class TrainingPlanDetails : Xamarin.Forms.ContentPage
    {
    }
}
