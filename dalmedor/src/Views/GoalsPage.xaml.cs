/*
 * Code-behind for a goals page with a three-position slider for previous, current and future
 * goals, a details card, and an edit card used both to change and to create goals. The selected
 * goal moves through binding contexts: a tap puts it on GoalDetails, editing copies it to
 * GoalEdit, and deleting reads it from the delete button's CommandParameter.
 * GoalDetails.BindingContext is shared state, because GoalDetailsHide reads the goal back from it
 * to detach the donut drawing handler. Going between details and edit uses a two-step Y-axis flip
 * whose halves must run in order.
 */
using dalmedor.ViewModels;
using Syncfusion.SfChart.XForms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    [QueryPropertyAttribute("Pos", "pos")]
    public partial class GoalsPage : ContentPage
    {
        /// <summary>
        /// Write-only property filled from the "pos" navigation query; it makes sure a
        /// GoalsViewModel exists before moving the slider.
        /// </summary>
        public int Pos
        {
            set
            {
                if (BindingContext == null)
                {
                    BindingContext = new GoalsViewModel();
                }
                SetSlider(value);
            }
        }

        /// <summary>
        /// Starts at 1, so the middle label counts as selected and a query or tap for position 1
        /// does nothing.
        /// </summary>
        private int sliderPos = 1;


        public GoalsPage()
        {
            if (BindingContext == null)
            {
                BindingContext = new GoalsViewModel();
            }
            InitializeComponent();
            GoalsList.ItemTemplate = CreateGoalItemTemplate();
        }

        /// <summary>
        /// Returns early when the position is unchanged. Otherwise it moves the slider 110 units
        /// per position (pos 2 gives x = 220) and makes that label bold only after the 150 ms
        /// animation ends.
        /// </summary>
        public async void SetSlider(int pos)
        {
            if (pos == sliderPos)
            {
                return;
            }
            sliderPos = pos;
            await GoalSlider.TranslateTo(110 * pos, 0, 150, Easing.CubicInOut);
            PreviousGoalsLabel.FontFamily = pos == 0 ? "Bold" : "Regular";
            CurrentGoalsLabel.FontFamily = pos == 1 ? "Bold" : "Regular";
            FutureGoalsLabel.FontFamily = pos == 2 ? "Bold" : "Regular";
        }

        void SliderTapped(object sender, EventArgs e)
        {
            // The tap parameter must be a boxed int, or the unboxing cast throws.
            var x = (int)((TappedEventArgs)e).Parameter;
            SetSlider(x);
        }


        async void GoalDetailsClicked(object sender, EventArgs e)
        {
            var goal = (Models.Goal)((TappedEventArgs)e).Parameter;
            GoalDetails.BindingContext = goal;
            // The goal's DrawDonut is attached here and detached in GoalDetailsHide, so
            // GoalDetails.BindingContext must keep this goal until the card is hidden.
            SkCanvasView.InvalidateSurface();
            SkCanvasView.PaintSurface += goal.DrawDonut;
            if (!string.IsNullOrWhiteSpace(GoalsCacheDate.Text))
            {
                GoalDetailsCacheDate.Text = GoalsCacheDate.Text;
            }
            GoalDetailsFromCache.IsVisible = GoalsFromCache.IsVisible;
            // If the edit card is showing, the cards flip: details is pre-turned edge-on at 90,
            // edit turns to -90, visibility swaps at the edge-on point, then details turns back to
            // 0.
            if (GoalEdit.IsVisible)
            {
                GoalDetailsCard.RotationY = 90;
                await GoalEditCard.RotateYTo(-90, 150, Easing.CubicIn);
                GoalEdit.IsVisible = false;
                GoalEditCard.RotationY = 0;
                GoalDetails.IsVisible = true;
                await GoalDetailsCard.RotateYTo(0, 150, Easing.CubicOut);
                return;
            }
            GoalDetails.IsVisible = true;
        }

        void GoalDetailsHideClicked(object sender, EventArgs e)
        {
            GoalDetailsHide();
        }

        void GoalDetailsHide()
        {
            var goal = (Models.Goal)GoalDetails.BindingContext;
            SkCanvasView.PaintSurface -= goal.DrawDonut;
            GoalDetails.IsVisible = false;
        }

        async void GoalEditClicked(object sender, EventArgs e)
        {
            // Edit binds the same goal instance that details showed, so changes land on that
            // object.
            GoalEdit.BindingContext = GoalDetails.BindingContext;
            GoalEditCard.RotationY = -90;
            await GoalDetailsCard.RotateYTo(90, 150, Easing.CubicIn);
            // Hiding at the halfway point detaches the donut handler while the card is edge-on.
            GoalDetailsHide();
            GoalDetailsCard.RotationY = 0;
            GoalEdit.IsVisible = true;
            await GoalEditCard.RotateYTo(0, 150, Easing.CubicOut);
        }

        void GoalEditHideClicked(object sender, EventArgs e)
        {
            // Resets the field backgrounds so a reopened edit card starts uncoloured, and brings
            // back the create button.
            editName.BackgroundColor = Color.Transparent;
            editSelectedSport.BackgroundColor = Color.Transparent;
            editSelectedSports.BackgroundColor = Color.Transparent;
            editTargetValue.BackgroundColor = Color.Transparent;
            editGoalType.BackgroundColor = Color.Transparent;
            GoalEdit.IsVisible = false;
            CreateButton.IsVisible = true;
        }

        void GoalCreateClicked(object sender, EventArgs e)
        {
            bool isStarMember = false;
            // Star membership is looked up only for an id above 0; a null user counts as not a
            // member.
            if (Models.Person.GetUserDalmedorId() > 0)
            {
                var user = Services.ApiService.GetDalmedorUser(Models.Person.GetUserDalmedorId());
                isStarMember = user != null && user.IsStarMember;
            }
            // The new goal starts with an empty id list, and the create button stays hidden while
            // it is being edited.
            GoalEdit.BindingContext = new Models.Goal()
            {
                IsStarMember = isStarMember,
                DalmedorIds = new System.Collections.Generic.List<int>()
            };
            GoalEdit.IsVisible = true;
            CreateButton.IsVisible = false;
        }

        private void GoalType_SelectedIndexChanged(object sender, EventArgs e)
        {
            string goalUnit = "";
            // Index 0 to 3 maps to km, timmar, pass and dagar; any other index, such as -1 with no
            // selection, leaves the unit empty.
            switch (((Picker)sender).SelectedIndex)
            {
                case 0:
                    goalUnit = "km";
                    break;
                case 1:
                    goalUnit = "timmar";
                    break;
                case 2:
                    goalUnit = "pass";
                    break;
                case 3:
                    goalUnit = "dagar";
                    break;
            }
            ((Models.Goal)GoalEdit.BindingContext).TargetUnit = goalUnit;
            editTargetUnit.Text = goalUnit;
        }


        async void GoalDelete_Clicked(object sender, EventArgs e)
        {
            var button = (Button)sender;
            // The button stays disabled until the prompt and the delete finish, so one goal can't
            // be deleted twice at once; it is re-enabled whatever the outcome.
            button.IsEnabled = false;
            var goal = (Models.Goal)button.CommandParameter;
            if (await Shell.Current.DisplayAlert("Radera?", "Vill du radera detta mål?\nÅtgärden kan inte ångras.", "Ja, radera målet", "Nej, behåll målet"))
            {
                var deleted = await Services.ApiService.DeleteGoalAsync(goal);
                if (deleted)
                {
                    // The edit handler ignores its arguments, so nulls work here; the goals are
                    // then reloaded through the view model.
                    GoalEditHideClicked(null, null);
                    ((GoalsViewModel)BindingContext).GetGoals();
                }
            }
            button.IsEnabled = true;
        }
    }
}
