/*
 * Builds, in code, the visual tree for one goal row on the start page. Every element gets its
 * content through bindings to the row's data item: a tap target, a separator whose visibility
 * follows SortOrder, three overlaid bars driven by width properties, and labels for name, unit,
 * target and current value. Colours and converters are looked up by key, page resources first and
 * then application resources, so those keys must exist in one of them.
 */
namespace dalmedor.Views
{
    using Xamarin.Forms;

    public partial class StartPage
    {
        private sealed partial class GoalTemplate
        {
            internal object LoadDataTemplate()
            {
                // Zero spacing leaves the separator's own 7-unit vertical margin as the only gap
                // above the grid.
                var container = new StackLayout { Spacing = 0.0 };

                // The tap sits on the whole row, so a tap anywhere in it reaches the handler.
                var tap = new TapGestureRecognizer();
                tap.Tapped += root.GoalDetailsClicked;
                // Binding the parameter to "." hands the row's own data item to the handler
                // through the tap event's arguments.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                container.GestureRecognizers.Add(tap);

                var separator = new BoxView
                {
                    BackgroundColor = (Color)FindResource("InputBorderColor"),
                    HeightRequest = 1.0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 7)
                };
                // Visibility depends on SortOrder as converted by the "intToBool" resource.
                separator.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("SortOrder", converter: (IValueConverter)FindResource("intToBool")));
                container.Children.Add(separator);

                // Rows are 30, 10 and 16 high with 1 between them, so the grid is 58 tall.
                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(30) },
                        new RowDefinition { Height = new GridLength(10) },
                        new RowDefinition { Height = new GridLength(16) }
                    },
                    RowSpacing = 1.0
                };

                // The name, unit and target labels all sit in row 0 and overlap, kept apart only
                // by their alignments: name centred, unit at bottom left, target at bottom right.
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
                    FontSize = 12.0,
                    VerticalTextAlignment = TextAlignment.End,
                    Margin = new Thickness(2, 0, 0, 2)
                };
                unitLabel.SetBinding(Label.TextProperty, new Binding("TargetUnit"));
                grid.Children.Add(unitLabel);

                var targetValueLabel = new Label
                {
                    FontSize = 12.0,
                    VerticalTextAlignment = TextAlignment.End,
                    HorizontalTextAlignment = TextAlignment.End,
                    Margin = new Thickness(0, 0, 5, 2)
                };
                // With "#.##", 3.456 shows as "3.46" and 0.5 as ".5", and zero yields an empty
                // string.
                targetValueLabel.SetBinding(Label.TextProperty, new Binding("TargetValue", stringFormat: "{0:#.##}"));
                grid.Children.Add(targetValueLabel);

                // All three bars share row 1 and start at the left edge. Later children draw on
                // top, so the current bar covers the pacer bar, which covers the target bar, and
                // their bound widths are compared from one origin.
                var targetBar = new Frame
                {
                    HeightRequest = 10.0,
                    CornerRadius = 5f,
                    HorizontalOptions = LayoutOptions.Start,
                    BackgroundColor = new Color(0.8980392217636108, 0.8980392217636108, 0.8980392217636108, 1.0)
                };
                Grid.SetRow(targetBar, 1);
                targetBar.SetBinding(VisualElement.WidthRequestProperty, new Binding("TargetWidth"));
                grid.Children.Add(targetBar);

                var pacerBar = new Frame
                {
                    HeightRequest = 10.0,
                    CornerRadius = 5f,
                    HorizontalOptions = LayoutOptions.Start,
                    BackgroundColor = new Color(0.9921568632125854, 0.6117647290229797, 0.0, 1.0)
                };
                Grid.SetRow(pacerBar, 1);
                pacerBar.SetBinding(VisualElement.WidthRequestProperty, new Binding("PacerWidth"));
                grid.Children.Add(pacerBar);

                // At 8 high with a 1-unit margin it sits centred inside the 10-high bars.
                var currentBar = new Frame
                {
                    HeightRequest = 8.0,
                    CornerRadius = 4f,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(1.0),
                    BackgroundColor = new Color(0.1921568661928177, 0.658823549747467, 0.21176470816135406, 1.0)
                };
                Grid.SetRow(currentBar, 1);
                currentBar.SetBinding(VisualElement.WidthRequestProperty, new Binding("CurrentWidth"));
                grid.Children.Add(currentBar);

                var currentValueLabel = new Label
                {
                    FontSize = 12.0,
                    VerticalTextAlignment = TextAlignment.End
                };
                Grid.SetRow(currentValueLabel, 2);
                currentValueLabel.SetBinding(Label.TextProperty, new Binding("CurrentValueTextShort"));
                // The current value is shifted sideways by CurrentPosition so it can follow the
                // current bar's end.
                currentValueLabel.SetBinding(VisualElement.TranslationXProperty, new Binding("CurrentPosition"));
                grid.Children.Add(currentValueLabel);

                container.Children.Add(grid);
                return container;
            }

            /// <summary>
            /// Returns the page's resource when present. Otherwise it falls back to the application
            /// indexer, and a key missing from both is not caught here.
            /// </summary>
            private object FindResource(string key)
            {
                if (root.Resources != null && root.Resources.TryGetValue(key, out var value))
                    return value;
                return Application.Current.Resources[key];
            }
        }
    }
}
