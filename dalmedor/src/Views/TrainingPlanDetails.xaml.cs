/*
 * Shows one training plan entity on a card that flips between a details front and a back showing a
 * picture or a video. The page's view model is built from the entityId query value. Close and both
 * menu actions go back one page, and they pass week and planId back when Week is positive. The
 * menu then opens either the GPS page or the workout editor. The media handlers share FlipCard to
 * turn the card over, and Done uses it to turn the card back.
 */
using dalmedor.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    [QueryProperty(nameof(Week), "week")]
    [QueryProperty(nameof(PlanId), "planId")]
    [QueryProperty(nameof(EntityId), "entityId")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrainingPlanDetails : ContentPage
    {
        public int Week { get; set; }
        public int PlanId { get; set; }
        int planId;
        public int EntityId
        {
            get => planId;
            set
            {
                planId = value;
                // Each assignment replaces the binding context with a new view model for that id,
                // including the assignment Shell makes from the entityId query value.
                base.BindingContext = new TrainingPlanDetailsViewModel(value);
            }
        }
        public TrainingPlanDetails()
        {
            InitializeComponent();
            // This runs after InitializeComponent because that call creates the carousel field.
            carousel.ItemTemplate = CreateImageTemplate();
        }

        async private void OnCloseClicked(object sender, EventArgs e)
        {
            // With Week 3 and PlanId 7 this navigates to "..?week=3&planId=7". With Week 0 it
            // navigates to "..".
            await Shell.Current.GoToAsync($"..{(Week > 0 ? $"?week={Week}&planId={PlanId}" : "")}");
        }

        async private void OnImageClicked(object sender, EventArgs e)
        {
            string uri = ((ImageButton)sender).CommandParameter?.ToString();
            if (!string.IsNullOrEmpty(uri))
            {
                // Only the picture is made visible before the flip, so the back shows one medium
                // at a time.
                picture.Source = uri;
                picture.IsVisible = true;
                video.IsVisible = false;
                await FlipCard(true);
            }
        }

        async private void ShowImage(object sender, EventArgs e)
        {
            // The handler does the same as OnImageClicked but casts the sender to Button, so other
            // sender types throw.
            string uri = ((Button)sender).CommandParameter?.ToString();
            if (!string.IsNullOrEmpty(uri))
            {
                picture.Source = uri;
                picture.IsVisible = true;
                video.IsVisible = false;
                await FlipCard(true);
            }
        }

        async private void PlayVideo(object sender, EventArgs e)
        {
            string uri = ((Button)sender).CommandParameter?.ToString();
            if (!string.IsNullOrEmpty(uri))
            {
                // Every "autoplay=0" in the address becomes "autoplay=1", so the video starts by
                // itself once the back is shown.
                video.Source = uri.Replace("autoplay=0", "autoplay=1");
                picture.IsVisible = false;
                video.IsVisible = true;
                await FlipCard(true);
            }
        }

        async private void OnDoneClicked(object sender, EventArgs e)
        {
            await FlipCard(false);
        }

        async private Task FlipCard(bool flip)
        {
            try
            {
                if (flip)
                {
                    // The incoming side starts edge-on at -90 so it seems to continue the turn.
                    // The outgoing side rotates until edge-on, the visibility swaps, then the
                    // incoming side turns to 0, taking 200 ms each.
                    cardBack.RotationY = -90;
                    await cardFront.RotateYTo(90, 200, Easing.SinIn);
                    cardFront.IsVisible = false;
                    cardBack.IsVisible = true;
                    await cardBack.RotateYTo(0, 200, Easing.SinOut);
                }
                else
                {
                    cardFront.RotationY = 90;
                    await cardBack.RotateYTo(-90, 200, Easing.SinIn);
                    cardBack.IsVisible = false;
                    cardFront.IsVisible = true;
                    await cardFront.RotateYTo(0, 200, Easing.SinOut);
                }
            }
            catch
            {
            }
        }

        async private void TrainingPlanMenuClicked(object sender, EventArgs e)
        {
            // The button's CommandParameter must be a PersonalTrainingPlanEntity, or the cast
            // throws.
            var pe = (Models.TrainingPlans.PersonalTrainingPlanEntity)((Button)sender).CommandParameter;
            var buttons = new string[] { pe.IsGpsEnabled ? "Logga med GPS" : null, "Registrera manuellt" };
            var choice = await Shell.Current.DisplayActionSheet(pe.Title, "Avbryt", null, buttons);
            // Choosing "Avbryt" or dismissing the sheet matches no case and leaves the page as it
            // is.
            switch (choice)
            {
               case "Logga med GPS":
                    // Closes details the same way the close handler does, then opens the log page.
                    await Shell.Current.GoToAsync($"..{(Week > 0 ? $"?week={Week}&planId={PlanId}" : "")}");
                    // The GPS page opens only after the details page has been closed.
                    await Shell.Current.GoToAsync($"GpsPage?peId={pe.Id}");
                    break;

                case "Registrera manuellt":
                    await Shell.Current.GoToAsync($"..{(Week > 0 ? $"?week={Week}&planId={PlanId}" : "")}");
                    await Shell.Current.GoToAsync($"{nameof(WorkoutEditPage)}?workoutId=0&peId={pe.Id}");
                    break;
            }
        }
    }
}
