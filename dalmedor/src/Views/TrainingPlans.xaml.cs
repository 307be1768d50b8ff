/*
 * Shows training plans on two tabs, the user's own plans and all plans, with a sliding indicator
 * whose current tab is kept in sliderPos. The page uses a TrainingPlansViewModel as its binding
 * context. It asks the view model for the user's plans when the page appears on the first tab, and
 * for all plans when navigation passes pos=1. CreateTrainingPlanTemplate builds each personal plan
 * row in code: tapping the row opens the plan details, and a menu button opens an action sheet for
 * logging or viewing the workout. All moves to other pages go through Shell routes with query
 * parameters.
 */
using System;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.UI.Views;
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
        /// Index of the selected tab: 0 for own plans, 1 for all plans. It starts at 0, so a new
        /// page counts as being on the first tab.
        /// </summary>
        int sliderPos;

        /// <summary>
        /// Set from the "pos" navigation query. Only the value 1 has an effect; any other value
        /// leaves the page as it is.
        /// </summary>
        public int Pos
        {
            set
            {
                // Ensures a view model exists before the cast below, which would otherwise give
                // null.
                if (this.BindingContext == null) this.BindingContext = new TrainingPlansViewModel();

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

            // Resources["dataTemplate"] is read only after InitializeComponent and
            // LoadDataTemplate have run, so the key must be present by then or the lookup throws.
            InitializeComponent();
            LoadDataTemplate();
            AllPlans.ItemTemplate = (DataTemplate)Resources["dataTemplate"];
            // ResourceDictionary.Add throws on a duplicate key. This is safe here only because
            // each page instance runs its constructor once.
            Resources.Add("trainingPlanTemplate", CreateTrainingPlanTemplate());
        }

        protected override void OnAppearing()
        {
            // The own-plans list is reloaded every time the page appears on the first tab. The
            // all-plans list loads only through Pos.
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

        public async void SetSlider(int pos)
        {
            // Returns early when the tab is unchanged, so repeated taps neither re-animate nor
            // restyle. On a new page, SetSlider(0) does nothing.
            if (pos == this.sliderPos) return;
            // Stored before the await, so a second tap during the animation compares against the
            // new target tab.
            this.sliderPos = pos;

            // Moves the indicator 110 units per tab over 150 ms: x=0 for tab 0 and x=110 for tab
            // 1.
            await this.Slider.TranslateTo(110 * pos, 0, 150, Easing.CubicInOut);

            // The bold and regular fonts switch only after the animation finishes.
            this.MyProgramsLabel.FontFamily = pos == 0 ? "Bold" : "Regular";
            this.AllProgramsLabel.FontFamily = pos == 1 ? "Bold" : "Regular";
        }

        void OnFilterClicked(object sender, EventArgs e)
        {
            // Focusing the picker is what opens its list of choices.
            this.FilterPicker.Focus();
        }

        async void ProgramTapped(object sender, EventArgs e)
        {
            var ple = e as TappedEventArgs;

            // Unboxing needs the tap parameter to be a boxed int; any other type throws
            // InvalidCastException.
            int planId = (int)ple.Parameter;
            await Shell.Current.GoToAsync($"{nameof(TrainingPlanOverview)}?planId={planId}");
        }

        async void PersonalProgramTapped(object sender, EventArgs e)
        {
            var ple = e as TappedEventArgs;

            // Same unboxing rule as ProgramTapped, but navigates to the personal plan overview
            // route.
            int planId = (int)ple.Parameter;
            await Shell.Current.GoToAsync($"{nameof(PersonalTrainingPlanOverview)}?planId={planId}");
        }

        async void TrainingPlanDetailsClicked(object sender, EventArgs e)
        {
            int entityId;
            var ple = e as TappedEventArgs;

            // The parameter is passed through ToString and TryParse, so a value that is not
            // numeric skips navigation instead of throwing. For example, "42" navigates with
            // entityId=42.
            if (Int32.TryParse(ple.Parameter.ToString(), out entityId))
            {
                await Shell.Current.GoToAsync($"{nameof(TrainingPlanDetails)}?entityId={entityId}");
            }
        }

        async void TrainingPlanMenuClicked(object sender, EventArgs e)
        {
            // The button's CommandParameter is bound to the whole row item in the template, so it
            // carries the PersonalTrainingPlanEntity itself.
            var btn = (sender as Button);
            var pe = btn.CommandParameter as PersonalTrainingPlanEntity;

            // Each option is either its label or null, depending on the plan's state. For example,
            // IsDone=false and IsGpsEnabled=true gives the GPS and manual options, with
            // showWorkout left null.
            string gpsExercise = !pe.IsDone && pe.IsGpsEnabled ? "Logga med GPS" : null;
            string manualExercise = !pe.IsDone ? "Registrera manuellt" : null;
            string showWorkout = (pe.IsDone && pe.WorkoutIdDalmedor > 0) ? "Visa ditt träningspass" : null;
            string[] p = { gpsExercise, manualExercise, showWorkout };

            string result = null;

            // result is still null at this point, so no destructive button is passed. Choosing
            // cancel returns that button's text, which matches no case below.
            result = await Shell.Current.DisplayActionSheet(pe.Title, "Avbryt", result, p);

            switch (result)
            {
                case "Logga med GPS":
                    {
                        // GpsPage is addressed by a literal route name rather than nameof, so
                        // renaming it will not update this string.
                        await Shell.Current.GoToAsync($"GpsPage?peId={pe.Id}");
                    }
                    break;

                case "Registrera manuellt":
                    {
                        // Opens the workout editor with workoutId=0 and the plan entry's Id as
                        // peId.
                        await Shell.Current.GoToAsync($"{nameof(WorkoutEditPage)}?workoutId=0&peId={pe.Id}");
                    }
                    break;

                case "Visa ditt träningspass":
                    {
                        // This option is offered only when WorkoutIdDalmedor is above 0, so the id
                        // passed here is always positive.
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

        private object FindResource(string key)
        {
            // Page-level resources take precedence. Application.Current.Resources is then indexed
            // directly, so a key found in neither place throws.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private DataTemplate CreateTrainingPlanTemplate()
        {
            // The factory runs once per displayed item, giving each row its own views. The
            // bindings resolve against that item, which is a PersonalTrainingPlanEntity.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout { Spacing = 0 };

                var separator = new BoxView
                {
                    BackgroundColor = (Color)FindResource("InputBorderColor"),
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 7)
                };
                // Whether the line above a row shows follows SortOrder through the intToBool
                // converter.
                separator.SetBinding(VisualElement.IsVisibleProperty, new Binding("SortOrder", converter: (IValueConverter)FindResource("intToBool")));
                layout.Children.Add(separator);

                var grid = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 10,
                    Margin = new Thickness(10, 5)
                };
                // Column 0 fills the remaining width and holds the plan content. Column 1 is 30
                // wide and holds the menu button. The single row is 50 high, matching the icon.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });

                var planRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 10
                };
                var tap = new TapGestureRecognizer();
                // Each row gets its own recognizer, which sends TrainingPlanEntityId to
                // TrainingPlanDetailsClicked.
                tap.Tapped += TrainingPlanDetailsClicked;
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "TrainingPlanEntityId");
                planRow.GestureRecognizers.Add(tap);

                var icon = new AvatarView
                {
                    TextColor = Color.White,
                    FontSize = 24,
                    FontFamily = "Icons",
                    Size = 50,
                    HeightRequest = 50,
                    MinimumHeightRequest = 50,
                    MinimumWidthRequest = 50
                };
                icon.SetBinding(AvatarView.TextProperty, "IconUnicode");
                icon.SetBinding(AvatarView.ColorProperty, "IconColor");
                planRow.Children.Add(icon);

                var textColumn = new StackLayout { VerticalOptions = LayoutOptions.Center };

                var title = new Label { FontFamily = "Bold" };
                title.SetBinding(Label.TextProperty, "Title");
                textColumn.Children.Add(title);

                var rangeRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Center
                };
                // The whole range line is hidden when the plan has neither a distance nor a
                // duration.
                rangeRow.SetBinding(VisualElement.IsVisibleProperty, "HasDistanceOrDuration");

                var distanceFrom = new Label();
                distanceFrom.SetBinding(Label.TextProperty, new Binding("DistanceFrom", converter: (IValueConverter)FindResource("metersToKm")));
                distanceFrom.SetBinding(VisualElement.IsVisibleProperty, "DistanceFrom");
                rangeRow.Children.Add(distanceFrom);

                var distanceTo = new Label();
                // The converted "to" value is formatted with a leading en dash, so it reads as the
                // upper end of a range after the "from" label.
                distanceTo.SetBinding(Label.TextProperty, new Binding("DistanceTo", converter: (IValueConverter)FindResource("metersToKm"), stringFormat: "–{0}"));
                distanceTo.SetBinding(VisualElement.IsVisibleProperty, "DistanceTo");
                rangeRow.Children.Add(distanceTo);

                var divider = new Label { Text = " / " };
                // The separator appears only when both a distance and a duration are present.
                divider.SetBinding(VisualElement.IsVisibleProperty, "HasDistanceAndDuration");
                rangeRow.Children.Add(divider);

                var durationFrom = new Label();
                durationFrom.SetBinding(Label.TextProperty, new Binding("DurationFrom", converter: (IValueConverter)FindResource("secondsToTimeString")));
                durationFrom.SetBinding(VisualElement.IsVisibleProperty, "DurationFrom");
                rangeRow.Children.Add(durationFrom);

                var durationTo = new Label();
                durationTo.SetBinding(Label.TextProperty, new Binding("DurationTo", converter: (IValueConverter)FindResource("secondsToTimeString"), stringFormat: "–{0}"));
                durationTo.SetBinding(VisualElement.IsVisibleProperty, "DurationTo");
                rangeRow.Children.Add(durationTo);

                textColumn.Children.Add(rangeRow);
                planRow.Children.Add(textColumn);
                // planRow has no column set, so it stays in column 0.
                grid.Children.Add(planRow);

                var menuButton = new Button
                {
                    Text = "\uF141",
                    TextColor = (Color)FindResource("Primary"),
                    FontSize = 28,
                    FontFamily = "Icons",
                    CornerRadius = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // Places the menu button in the fixed 30-wide column at the right.
                Grid.SetColumn(menuButton, 1);
                menuButton.SetBinding(VisualElement.IsVisibleProperty, "IsMoreMenuVisible");
                menuButton.Clicked += TrainingPlanMenuClicked;
                // The "." path binds the entire row item, which TrainingPlanMenuClicked reads back
                // as the entity.
                menuButton.SetBinding(Button.CommandParameterProperty, ".");
                grid.Children.Add(menuButton);

                var doneMark = new AvatarView
                {
                    Text = "\uF058",
                    FontFamily = "Icons",
                    FontSize = 18,
                    Color = Color.White,
                    Size = 20,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(35, 0, 0, 0)
                };
                doneMark.SetBinding(AvatarView.TextColorProperty, "IconColor");
                // The mark shows only for completed plans. Its glyph takes the plan's IconColor on
                // a white circle.
                doneMark.SetBinding(VisualElement.IsVisibleProperty, "IsDone");
                grid.Children.Add(doneMark);

                layout.Children.Add(grid);
                return layout;
            });
        }
    }
}
