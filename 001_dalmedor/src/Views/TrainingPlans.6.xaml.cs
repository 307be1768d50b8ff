using dalmedor.Services;
using dalmedor.Utils;
using dalmedor.ViewModels;
using Syncfusion.SfChart.XForms;
using System;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    [QueryProperty(nameof(Pos), "pos")]
    public partial class TrainingPlans : ContentPage
    {
        public TrainingPlans()
        {
            InitializeComponent();
        }






        /// <summary>
        /// Set through the "pos" navigation query. It scrolls to the plan after the one whose Pos
        /// matches, wrapping to the first when the match is last. With no match, IndexOf gives -1,
        /// so the index becomes 0 and the first plan is shown.
        /// </summary>
        public int Pos
        {
            set
            {
                // Any failure is swallowed, such as a BindingContext that is not yet a
                // TrainingPlansViewModel or an empty list. In those cases navigation just leaves
                // the list where it is.
                try
                {
                    var _context = (TrainingPlansViewModel)BindingContext;
                    // Worked example: with four plans and a match at index 3, the index becomes 4.
                    // That is not below Count, so row 0 is used.
                    var index = _context.WorkoutPlans.IndexOf(_context.WorkoutPlans.FirstOrDefault(x => x.Pos == value)) + 1;
                    this.Content2.ScrollTo(_context.WorkoutPlans[index < _context.WorkoutPlans.Count ? index : 0]);
                }
                catch { }
            }
        }

        /// <summary>
        /// Page resources are checked first, then application resources. A key missing from both
        /// throws from the application dictionary.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds each row in code. The resource keys used here must exist on the page or the
        /// application, or building the row throws.
        /// </summary>
        private DataTemplate CreateTrainingPlanTemplate()
        {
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
                // The separator goes above the row, and its visibility comes from SortOrder
                // through the intToBool converter. This lets the converter hide it for a chosen
                // SortOrder value.
                separator.SetBinding(VisualElement.IsVisibleProperty, new Binding("SortOrder", converter: (IValueConverter)FindResource("intToBool")));
                layout.Children.Add(separator);

                var grid = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 10,
                    Margin = new Thickness(10, 5)
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // The 30-unit column holds the menu button. The plan content takes the remaining
                // width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });

                var planRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 10
                };
                var tap = new TapGestureRecognizer();
                tap.Tapped += TrainingPlanDetailsClicked;
                // Tapping passes only the plan's entity id, while the menu button below passes the
                // whole row item. The two handlers therefore receive different parameter types.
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
                // duration. This keeps an empty line out of the row.
                rangeRow.SetBinding(VisualElement.IsVisibleProperty, "HasDistanceOrDuration");

                var distanceFrom = new Label();
                distanceFrom.SetBinding(Label.TextProperty, new Binding("DistanceFrom", converter: (IValueConverter)FindResource("metersToKm")));
                // IsVisible is bound to the raw value, so this label is shown only when that value
                // converts to true.
                distanceFrom.SetBinding(VisualElement.IsVisibleProperty, "DistanceFrom");
                rangeRow.Children.Add(distanceFrom);

                var distanceTo = new Label();
                // The dash prefix renders a "from–to" range when both ends are shown.
                distanceTo.SetBinding(Label.TextProperty, new Binding("DistanceTo", converter: (IValueConverter)FindResource("metersToKm"), stringFormat: "–{0}"));
                distanceTo.SetBinding(VisualElement.IsVisibleProperty, "DistanceTo");
                rangeRow.Children.Add(distanceTo);

                var divider = new Label { Text = " / " };
                // The slash appears only when both a distance and a duration are present.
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
                Grid.SetColumn(menuButton, 1);
                menuButton.SetBinding(VisualElement.IsVisibleProperty, "IsMoreMenuVisible");
                menuButton.Clicked += TrainingPlanMenuClicked;
                menuButton.SetBinding(Button.CommandParameterProperty, ".");
                grid.Children.Add(menuButton);

                // No Grid.SetColumn is called, so the mark sits in column 0 over the icon. The
                // 35-unit left margin moves it onto the icon's corner.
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
                doneMark.SetBinding(VisualElement.IsVisibleProperty, "IsDone");
                grid.Children.Add(doneMark);

                layout.Children.Add(grid);
                return layout;
            });
        }
    }
}
