/*
 * Builds the row template for the goals list in code rather than XAML. CreateGoalItemTemplate
 * wraps CreateGoalItemView in a DataTemplate, and every control in a row binds to that row's goal
 * item. Each row stacks a year header, a separator line, and a tappable grid. The grid holds the
 * name, unit and target labels, three overlaid progress bars and a current-value label. Colors and
 * the converter come from FindResource, which checks the page's resources before the
 * application's.
 */
using dalmedor.Models;
using dalmedor.ViewModels;
using RestSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    public partial class GoalsPage : ContentPage
    {
        private DataTemplate CreateGoalItemTemplate()
        {
            // The factory overload runs CreateGoalItemView for each realized cell, so rows never
            // share control instances.
            return new DataTemplate(CreateGoalItemView);
        }

        private object CreateGoalItemView()
        {
            var container = new StackLayout
            {
                Spacing = 0
            };

            // The negative horizontal margin lets the grey header band reach 20 units past each
            // side of the row.
            var yearLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#DDDDDD"),
                HorizontalTextAlignment = TextAlignment.Center,
                Padding = new Thickness(0, 2),
                Margin = new Thickness(-20, 0)
            };
            // Only the year of DateTo is shown. IsYearVisible falls back to true, so the header
            // shows whenever that binding cannot resolve.
            yearLabel.SetBinding(Label.TextProperty, new Binding("DateTo", stringFormat: "{0:yyyy}"));
            yearLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsYearVisible") { FallbackValue = true });
            container.Children.Add(yearLabel);

            var separator = new BoxView
            {
                BackgroundColor = (Color)FindResource("InputBorderColor"),
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The separator's visibility follows SortOrder through the intToBool converter, which
            // is looked up once, when the row is built.
            separator.SetBinding(VisualElement.IsVisibleProperty, new Binding("SortOrder", converter: (IValueConverter)FindResource("intToBool")));
            container.Children.Add(separator);

            // Row 0 has no explicit row or column setting for its labels, so name, unit and target
            // all overlap in cell 0,0 and are kept apart only by their alignments. Row 1 holds the
            // bars and row 2 holds the current-value label.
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
            // Binding to "." passes the goal item itself as the parameter, which
            // GoalDetailsClicked receives with the tap.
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
            // The "#.##" format keeps at most two decimals and drops trailing zeros, so 3.456
            // shows "3.46" and 12.50 shows "12.5". A value of zero renders as an empty string.
            targetLabel.SetBinding(Label.TextProperty, new Binding("TargetValue", stringFormat: "{0:#.##}"));
            grid.Children.Add(targetLabel);

            var targetBar = new Frame
            {
                HeightRequest = 10,
                CornerRadius = 5,
                HorizontalOptions = LayoutOptions.Start,
                BackgroundColor = Color.FromHex("#E5E5E5")
            };
            // All three bars share row 1 and are added in the order target, pacer, current, so
            // each later bar draws over the earlier ones. With Start alignment, each bar's length
            // is simply its bound width.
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

            // Being 8 high with a 1-unit margin insets the current bar inside the 10-high bars,
            // leaving a thin rim around it.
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
            // CurrentPosition shifts the label sideways, so the text can sit along the bar.
            currentLabel.SetBinding(VisualElement.TranslationXProperty, new Binding("CurrentPosition"));
            grid.Children.Add(currentLabel);

            container.Children.Add(grid);
            return container;
        }

        /// <summary>
        /// Returns null when neither the page's nor the application's dictionary holds the key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
