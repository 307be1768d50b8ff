/*
 * A goals panel with three slider tabs (previous, current, future), a details card that draws a
 * goal's donut on a canvas, and an edit card for creating or changing a goal. Tapping a goal puts
 * that Goal in GoalDetails.BindingContext and hooks its DrawDonut to the canvas. The edit button
 * flips the details card to the edit card, which takes the same goal. Saving checks the fields,
 * sends the goal to ApiService as a new goal or an update, and then asks the GoalsViewModel to
 * reload.
 */
using dalmedor.Models;
using dalmedor.Services;
using dalmedor.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views.Modules
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Pos), "pos")]
    public partial class GoalsTemplate : ContentView
    {
        /// <summary>
        /// Starts at 1, the middle tab index, so a first SetSlider(1) returns at once without
        /// animating.
        /// </summary>
        private int sliderPos = 1;
        /// <summary>
        /// Write-only; Shell fills it from the "pos" query parameter through the QueryProperty
        /// attribute, as in the "//goals?pos=1" navigation after a save.
        /// </summary>
        public int Pos
        {
            set
            {
                // Makes sure a GoalsViewModel exists even if Shell sets Pos before anything else
                // has set the context.
                if (BindingContext == null) BindingContext = new GoalsViewModel();
                SetSlider(value);
            }
        }

        public GoalsTemplate()
        {
            // Set before InitializeComponent so the XAML bindings find the view model when they
            // are created.
            if (BindingContext == null) BindingContext = new GoalsViewModel();
            InitializeComponent();
        }

        /// <summary>
        /// Moves the slider 110 units per step over 150 ms: pos 0 goes to x 0, 1 to 110, 2 to 220.
        /// The labels switch to bold only after the awaited animation ends.
        /// </summary>
        public async void SetSlider(int pos)
        {
            // Tapping the tab that is already selected does nothing.
            if (pos == sliderPos) return;
            
            sliderPos = pos;
            await GoalSlider.TranslateTo(110 * pos, 0, 150, Easing.CubicInOut);
            PreviousGoalsLabel.FontFamily = pos == 0 ? "Bold" : "Regular";
            CurrentGoalsLabel.FontFamily  = pos == 1 ? "Bold" : "Regular";
            FutureGoalsLabel.FontFamily   = pos == 2 ? "Bold" : "Regular";
        }

        private void SliderTapped(object sender, EventArgs e)
        {
            // The tap gesture's parameter must be a boxed int, or the cast throws.
            SetSlider((int)((TappedEventArgs)e).Parameter);
        }

        private async void GoalDetailsClicked(object sender, EventArgs e)
        {
            var goal = (Goal)((TappedEventArgs)e).Parameter;
            GoalDetails.BindingContext = goal;

            // The handler added here must be removed later with the same goal in GoalDetailsHide,
            // or earlier goals' donuts stay attached to PaintSurface.
            SkCanvasView.InvalidateSurface();
            SkCanvasView.PaintSurface += goal.DrawDonut;

            // A blank cache date leaves the previous details date in place.
            if (!string.IsNullOrWhiteSpace(GoalsCacheDate.Text)) GoalDetailsCacheDate.Text = GoalsCacheDate.Text;
            GoalDetailsFromCache.IsVisible = GoalsFromCache.IsVisible;

            // Flip from edit to details: details is preset edge-on at 90, edit turns to -90, the
            // cards swap, edit is reset flat for next time, and details turns back to 0.
            if (GoalEdit.IsVisible)
            {
                GoalDetailsCard.RotationY = 90;
                await GoalEditCard.RotateYTo(-90, 150, Easing.CubicIn);
                GoalEdit.IsVisible = false;
                GoalEditCard.RotationY = 0;
                GoalDetails.IsVisible = true;
                await GoalDetailsCard.RotateYTo(0, 150, Easing.CubicOut);
            }
            else
            {
                GoalDetails.IsVisible = true;
            }            
        }

        private void GoalDetailsHideClicked(object sender, EventArgs e)
        {
            GoalDetailsHide();
        }

        private void GoalDetailsHide()
        {
            // Depends on GoalDetails.BindingContext still holding the Goal set in
            // GoalDetailsClicked.
            SkCanvasView.PaintSurface -= ((Goal)GoalDetails.BindingContext).DrawDonut;
                        
            GoalDetails.IsVisible = false;
        }

        private async void GoalEditClicked(object sender, EventArgs e)
        {
            // The edit card is bound to the goal shown in details, so a save goes through GoalId
            // to UpdateGoal when it is non-zero. The flip below mirrors the one in
            // GoalDetailsClicked.
            GoalEdit.BindingContext = GoalDetails.BindingContext;
            GoalEditCard.RotationY = -90;
            await GoalDetailsCard.RotateYTo(90, 150, Easing.CubicIn);
            // Removes the donut handler before details is hidden.
            GoalDetailsHide();
            GoalDetailsCard.RotationY = 0;
            GoalEdit.IsVisible = true;
            await GoalEditCard.RotateYTo(0, 150, Easing.CubicOut);
        }
        private void GoalEditHideClicked(object sender, EventArgs e)
        {
            // Clears the MistyRose marks that GoalSave_Clicked left on the fields.
            editName.BackgroundColor = editSelectedSport.BackgroundColor = editSelectedSports.BackgroundColor = editTargetValue.BackgroundColor = editGoalType.BackgroundColor = Color.Transparent;
            GoalEdit.IsVisible = false;
            CreateButton.IsVisible = true;
        }

        private void GoalCreateClicked(object sender, EventArgs e)
        {
            // IsStarMember is true only for a positive user id whose API user reports star
            // membership; an id of 0 or below skips the API call. GoalId is left unset for the
            // save check.
            GoalEdit.BindingContext = new Goal
            {
                IsStarMember = Person.GetUserDalmedorId() > 0 && ApiService.GetDalmedorUser(Person.GetUserDalmedorId())?.IsStarMember == true,
                DalmedorIds = new System.Collections.Generic.List<int>(),
            };

            GoalEdit.IsVisible = true;
            CreateButton.IsVisible = false;
        }

        private void GoalType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Picker index 0 to 3 maps to a unit. Any other index, such as -1 when nothing is
            // picked, gives an empty unit. The label text written here is what GoalSave_Clicked
            // reads back.
            string unit = "";
            switch (((Picker)sender).SelectedIndex)
            {
                case 0:
                    unit = "km";
                    break;
                case 1:
                    unit = "timmar";
                    break;
                case 2:
                    unit = "pass";
                    break;
                case 3:
                    unit = "dagar";
                    break;
            }
            ((Goal)this.GoalEdit.BindingContext).TargetUnit = unit;
            editTargetUnit.Text = unit;
        }

        private async void GoalSave_Clicked(object sender, EventArgs e)
        {
            Goal editedGoal = (Goal)GoalEdit.BindingContext;
            // Each failed check appends a line here, so several fields can be marked before one
            // alert shows them all.
            string errorMessage = "";

            #region Validate Name

            // The goal counts as a trophy when the text of TargetValue equals one of three fixed
            // phrases; then a blank name or one of those phrases is accepted.
            bool isATrophy = false;
            if (editedGoal.TargetValue != null)
            {
                if (editedGoal.TargetValue.ToString() == "är du den snabbaste personen i världen på ca 20km?")
                {
                    isATrophy = true;
                }
                if (editedGoal.TargetValue.ToString() == "är du den ultimata flockledaren, bestigit alla fjällen i sverige på en säsong?")
                {
                    isATrophy = true;
                }
                if (editedGoal.TargetValue.ToString() == "är du den som har spurtat hela vägen från lappland till sicilien under en säsong?")
                {
                    isATrophy = true;
                }
            }

            // Outside trophies, a reserved phrase used as the name is rejected and cleared both in
            // the entry and on the goal.
            if (string.IsNullOrWhiteSpace(editedGoal.Name) && isATrophy == false)
            {
                errorMessage += "\nNamn saknas\n";
                this.editName.BackgroundColor = Color.MistyRose;
            }
            else if (editedGoal.Name == "är du den snabbaste personen i världen på ca 20km?" && isATrophy == false)
            {
                errorMessage += "\nNamnet du har angett kan inte heta så för att den används av admin\n";
                editName.Text = "";
                editedGoal.Name = null;
                this.editName.BackgroundColor = Color.MistyRose;
            }
            else if (editedGoal.Name == "är du den ultimata flockledaren, bestigit alla fjällen i sverige på en säsong?" && isATrophy == false)
            {
                errorMessage += "\nNamnet du har angett kan inte heta så för att den används av admin\n";
                editName.Text = "";
                editedGoal.Name = null;
                this.editName.BackgroundColor = Color.MistyRose;
            }
            else if (editedGoal.Name == "är du den som har spurtat hela vägen från lappland till sicilien under en säsong?" && isATrophy == false)
            {
                errorMessage += "\nNamnet du har angett kan inte heta så för att den används av admin\n";
                editName.Text = "";
                editedGoal.Name = null;
                this.editName.BackgroundColor = Color.MistyRose;
            }

            #endregion

            #region Validate Sports

            // Null and blank Sports get the same message. Empty entries are not counted, so
            // "a,b,,c,d,e" counts 5 and fails the limit of 4.
            if (editedGoal.Sports == null)
            {
                errorMessage += "\nSport(er) saknas\n";
                this.editSelectedSports.BackgroundColor = Color.MistyRose;
            }
            else if (editedGoal.Sports.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Length > 4)
            {
                errorMessage += "\nMax antal valbara sporter är 4\n";
                this.editSelectedSports.BackgroundColor = Color.MistyRose;
            }
            else if (string.IsNullOrWhiteSpace(editedGoal.Sports))
            {
                errorMessage += "\nSport(er) saknas\n";
                this.editSelectedSports.BackgroundColor = Color.MistyRose;
            }

            #endregion

            #region Validate GoalType

            // Goal type is checked only when the target value is non-zero, so at most one of these
            // two messages appears per save.
            if (editedGoal.TargetValue == 0)
            {
                errorMessage += "\nMålsätningsvärde saknas\n";
                this.editTargetValue.BackgroundColor = Color.MistyRose;
            }
            else if (editedGoal.GoalType == 0)
            {
                errorMessage += "\nMålsättningstyp saknas\n";
                this.editGoalType.BackgroundColor = Color.MistyRose;
            }

            #endregion

            #region Validate TargetValue

            string unit = this.editTargetUnit.Text;
            // Text other than the four units leaves TargetValueType as it was.
            switch (unit)
            {
                case "km":
                    editedGoal.TargetValueType = (int)Goal.TargetValueTypes.km;
                    break;
                case "timmar":
                    editedGoal.TargetValueType = (int)Goal.TargetValueTypes.hours;
                    break;
                case "pass":
                    editedGoal.TargetValueType = (int)Goal.TargetValueTypes.workouts;
                    break;
                case "dagar":
                    editedGoal.TargetValueType = (int)Goal.TargetValueTypes.days;
                    break;
            }
            // A null unit shows its own alert and returns at once, before any collected messages
            // are shown; the alert is not awaited.
            if (unit == null)
            {
                this.editGoalType.BackgroundColor = Color.MistyRose;
                Task task = Application.Current.MainPage.DisplayAlert("Obs", "Valt Målsättningsvärde måste vara av typen heltal (Hours, Days, TargetValue) \n \nDetta för att målsättningsvärdet kommer användas i om målsättningen blivit uppfylld", "OK");
                return;
            }

            #endregion

            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                Task task = Application.Current.MainPage.DisplayAlert("Fyll i följande", errorMessage, "OK");
                return;
            }
            else
            {
                this.editName.BackgroundColor = Color.Transparent;
                // Strips leading and trailing commas: ",run,ski," becomes "run,ski".
                editedGoal.Sports = editedGoal.Sports.Trim(',');
                this.editSelectedSports.BackgroundColor = Color.Transparent;
                this.editTargetValue.BackgroundColor = Color.Transparent;
                this.editGoalType.BackgroundColor = Color.Transparent;
                GoalEdit.IsVisible = false;
                CreateButton.IsVisible = true;
                GoalEdit.IsVisible = false;
                // A GoalId of zero marks a goal never saved, so it is added; any other id updates
                // it.
                if (editedGoal.GoalId == 0)
                {
                    ApiService.AddNewGoal(editedGoal);
                } 
                else if (editedGoal.GoalId != 0)
                {
                    ApiService.UpdateGoal(editedGoal);
                }

                // For official goals, the official list is refreshed and navigation sets Pos to 1,
                // moving the slider to the middle tab.
                if (editedGoal.IsOfficialGoal())
                {
                    ((GoalsViewModel)this.BindingContext).ForceOfficialGoalsUpdate();

                    await Shell.Current.GoToAsync("//goals?pos=1");
                }

                ((GoalsViewModel)this.BindingContext).ForceGetGoals();

                // Runs after every save that passes validation, following the view model's goal
                // reload.
                Person.TriggerGoalsUpade();
            }
        }
    }
}
