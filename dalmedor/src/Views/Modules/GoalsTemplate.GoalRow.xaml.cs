/*
 * Builds, in code, the row template for a list of goals. Each row stacks a year header, a
 * separator line and a three-row grid. The grid holds the goal's name, unit and target value, a
 * set of overlapping progress bars, and a label for the current value. Every shown value comes
 * from bindings on the row's item. Resources are looked up in the view's own dictionary first and
 * then in the application's. Tapping a row calls GoalDetailsClicked.
 */
using Xamarin.Forms;
using dalmedor;
using dalmedor.Models;
using dalmedor.ViewModels;
using dalmedor.Views;


namespace dalmedor.Views.Modules
{
    public partial class GoalsTemplate : ContentView
    {
        /// <summary>
        /// Checks this view's Resources first and falls back to the application-wide dictionary, so
        /// a local entry overrides an application entry with the same key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private DataTemplate CreateGoalTemplate()
        {
            // The factory runs once for each row that gets created, so every row gets its own
            // controls, bindings and tap recognizer. FindResource is also called at that point,
            // not when the template is defined.
            return new DataTemplate(() =>
            {
                var yearLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromHex("#DDDDDD"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    Padding = new Thickness(0, 2),
                    Margin = new Thickness(-20, 0)
                };
                // Only the year part of DateTo is shown.
                yearLabel.SetBinding(Label.TextProperty, new Binding("DateTo", stringFormat: "{0:yyyy}"));
                // The FallbackValue applies when the IsYearVisible path cannot be resolved on the
                // bound item.
                yearLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsYearVisible") { FallbackValue = "True" });

                var separator = new BoxView
                {
                    BackgroundColor = (Color)FindResource("InputBorderColor"),
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // The separator's visibility comes from SortOrder, passed through the intToBool
                // converter taken from resources.
                separator.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("SortOrder", converter: (IValueConverter)FindResource("intToBool")));

                // The row heights are 30 for the labels, 10 for the bars and 16 for the
                // current-value label.
                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = 30 },
                        new RowDefinition { Height = 10 },
                        new RowDefinition { Height = 16 }
                    },
                    RowSpacing = 1,
                    Margin = new Thickness(0, 8)
                };

                var tap = new TapGestureRecognizer();
                tap.Tapped += GoalDetailsClicked;
                // The "." path passes the whole bound item as the CommandParameter, where the tap
                // handler can read it.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tap);

                var nameLabel = new Label
                {
                    FontFamily = "Bold",
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Start,
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                // The name, unit and target labels all sit in row 0, column 0 and overlap. The
                // name is centred at the top, the unit sits bottom-left and the target
                // bottom-right.
                grid.Children.Add(nameLabel);

                var unitLabel = new Label
                {
                    FontSize = 12,
                    VerticalTextAlignment = TextAlignment.End,
                    Margin = new Thickness(2, 0, 0, 2)
                };
                unitLabel.SetBinding(Label.TextProperty, new Binding("TargetUnit"));
                grid.Children.Add(unitLabel);

                var targetLabel = new Label
                {
                    FontSize = 12,
                    VerticalTextAlignment = TextAlignment.End,
                    HorizontalTextAlignment = TextAlignment.End,
                    Margin = new Thickness(0, 0, 5, 2)
                };
                // "#.##" keeps at most two decimals and drops trailing zeros, so 12.50 shows as
                // "12.5" and 3.456 as "3.46". A value of zero shows as an empty string.
                targetLabel.SetBinding(Label.TextProperty, new Binding("TargetValue", stringFormat: "{0:#.##}"));
                grid.Children.Add(targetLabel);

                var targetBar = new Frame
                {
                    HeightRequest = 10,
                    CornerRadius = 5,
                    HorizontalOptions = LayoutOptions.Start,
                    BackgroundColor = Color.FromHex("#E5E5E5")
                };
                // The three bars share row 1 and are left-aligned, so they overlap. Children added
                // later draw on top: grey target, then orange pacer, then green current.
                Grid.SetRow(targetBar, 1);
                targetBar.SetBinding(VisualElement.WidthRequestProperty, new Binding("TargetWidth"));
                grid.Children.Add(targetBar);

                var pacerBar = new Frame
                {
                    HeightRequest = 10,
                    CornerRadius = 5,
                    HorizontalOptions = LayoutOptions.Start,
                    BackgroundColor = Color.FromHex("#FD9C00")
                };
                Grid.SetRow(pacerBar, 1);
                pacerBar.SetBinding(VisualElement.WidthRequestProperty, new Binding("PacerWidth"));
                grid.Children.Add(pacerBar);

                // This bar is 2 units lower than the others and has a 1-unit margin, which leaves
                // it inset inside the outer bars.
                var currentBar = new Frame
                {
                    HeightRequest = 8,
                    CornerRadius = 4,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(1),
                    BackgroundColor = Color.FromHex("#31A836")
                };
                Grid.SetRow(currentBar, 1);
                currentBar.SetBinding(VisualElement.WidthRequestProperty, new Binding("CurrentWidth"));
                grid.Children.Add(currentBar);

                var currentLabel = new Label
                {
                    FontSize = 12,
                    VerticalTextAlignment = TextAlignment.End
                };
                Grid.SetRow(currentLabel, 2);
                currentLabel.SetBinding(Label.TextProperty, new Binding("CurrentValueTextShort"));
                // TranslationX moves the label right by CurrentPosition units without changing the
                // grid's layout.
                currentLabel.SetBinding(VisualElement.TranslationXProperty, new Binding("CurrentPosition"));
                grid.Children.Add(currentLabel);

                // Spacing 0 keeps the header, separator and grid flush against each other.
                return new StackLayout
                {
                    Spacing = 0,
                    Children = { yearLabel, separator, grid }
                };
            });
        }
    }
}
