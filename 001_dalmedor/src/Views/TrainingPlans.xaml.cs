using System;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using dalmedor.Models.TrainingPlans;
using dalmedor.ViewModels;


namespace dalmedor.Views
{
    [QueryProperty(nameof(Pos), "pos")]
    public partial class TrainingPlans : ContentPage
    {
        /// <summary>
        /// Tab currently shown: 0 for the user's own programmes, 1 for all programmes. Starts at 0,
        /// so the first SetSlider(0) call returns early.
        /// </summary>
        int sliderPos;

        public int Pos
        {
            set
            {
                // Shell can set query properties before the page appears, so the view model is
                // created here too if it does not exist yet.
                if (this.BindingContext == null) this.BindingContext = new TrainingPlansViewModel();

                // Only pos=1 acts: it hides the no-hits view, loads all plans and moves the slider
                // to the second tab. Any other value is ignored.
                if (value == 1)
                {
                    this.NoHits.IsVisible = false;
                    (this.BindingContext as TrainingPlansViewModel).GetAllPlans(false);
                    this.SetSlider(1);
                }
            }
        }

        public TrainingPlans()
        {
            if (this.BindingContext == null) this.BindingContext = new TrainingPlansViewModel();

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // The user's own plans are reloaded on every appearance while the first tab is active,
            // so changes made on pushed pages show up on return.
            if (this.sliderPos == 0)
            {
                (this.BindingContext as TrainingPlansViewModel).GetMyPlans(true);
            }
            
            base.OnAppearing();
        }

        void MyProgramsTapped(object sender, EventArgs e)
        {
            this.SetSlider(0);
        }

        void AllProgramsTapped(object sender, EventArgs e)
        {
            this.SetSlider(1);
        }

        /// <summary>
        /// Moves the indicator 110 units per tab index, then marks the chosen label bold. The label
        /// fonts change only after the 150 ms animation ends.
        /// </summary>
        public async void SetSlider(int pos)
        {
            // sliderPos is set before the await, so a second tap during the animation to the same
            // tab returns here.
            if (pos == this.sliderPos) return;
            this.sliderPos = pos;

            await this.Slider.TranslateTo(110 * pos, 0, 150, Easing.CubicInOut);

            this.MyProgramsLabel.FontFamily = pos == 0 ? "Bold" : "Regular";
            this.AllProgramsLabel.FontFamily = pos == 1 ? "Bold" : "Regular";
        }

        void OnFilterClicked(object sender, EventArgs e)
        {
            this.FilterPicker.Focus();
        }

        async void ProgramTapped(object sender, EventArgs e)
        {
            var ple = e as TappedEventArgs;

            int planId = (int)ple.Parameter;
            await Shell.Current.GoToAsync($"{nameof(TrainingPlanOverview)}?planId={planId}");
        }

        async void PersonalProgramTapped(object sender, EventArgs e)
        {
            var ple = e as TappedEventArgs;

            int planId = (int)ple.Parameter;
            await Shell.Current.GoToAsync($"{nameof(PersonalTrainingPlanOverview)}?planId={planId}");
        }

        async void TrainingPlanDetailsClicked(object sender, EventArgs e)
        {
            int entityId;
            var ple = e as TappedEventArgs;

            // Parameter is parsed as text, so any value whose string form is an integer works. If
            // parsing fails, nothing happens.
            if (Int32.TryParse(ple.Parameter.ToString(), out entityId))
            {
                await Shell.Current.GoToAsync($"{nameof(TrainingPlanDetails)}?entityId={entityId}");
            }
        }

        async void TrainingPlanMenuClicked(object sender, EventArgs e)
        {
            var btn = (sender as Button);
            var pe = btn.CommandParameter as PersonalTrainingPlanEntity;

            // Unfinished sessions offer GPS logging (only when enabled) and manual entry. Finished
            // sessions offer the workout only when its id is above zero. Options not offered stay
            // null.
            string gpsExercise = !pe.IsDone && pe.IsGpsEnabled ? "Logga med GPS" : null;
            string manualExercise = !pe.IsDone ? "Registrera manuellt" : null;
            string showWorkout = (pe.IsDone && pe.WorkoutIdDalmedor > 0) ? "Visa ditt träningspass" : null;
            string[] p = { gpsExercise, manualExercise, showWorkout };

            string result = null;

            // result is still null here, so the sheet has no destructive button.
            result = await Shell.Current.DisplayActionSheet(pe.Title, "Avbryt", result, p);

            switch (result)
            {
                case "Logga med GPS":
                    {
                        await Shell.Current.GoToAsync($"GpsPage?peId={pe.Id}");
                    }
                    break;

                case "Registrera manuellt":
                    {
                        // workoutId=0 makes the edit page start a new workout tied to this planned
                        // session.
                        await Shell.Current.GoToAsync($"{nameof(WorkoutEditPage)}?workoutId=0&peId={pe.Id}");
                    }
                    break;

                case "Visa ditt träningspass":
                    {
                        await Shell.Current.GoToAsync($"{nameof(WorkoutDisplayPage)}?workoutId={pe.WorkoutIdDalmedor}");
                    }
                    break;

                case "Koppla till befintligt pass":
                    {
                        await Shell.Current.DisplayAlert("Kommer snart!", null, "OK");
                    }
                    break;

                case "Ej genomfört":
                    {
                        await Shell.Current.DisplayAlert(
                            "Ej genomfört pass",
                            "Vill du ta bort markeringen som visar att detta planerade pass är genomfört?" +
                            (pe.WorkoutIdDalmedor > 0 ? " Ditt registrerade pass finns fortfarande kvar i din träningsdagbok." : ""),
                            "Ja, ta bort markeringen",
                            "Nej, behåll markeringen"
                        );
                    }
                    break;
            }
        }
    }
}
