/*
 * Builds the row template for a list of per-sport totals, where each row is a framed grid of
 * labels for name, count, distance, duration, speed and heart rate. Every label reads a property
 * of the bound item, and the frame's background comes from the item's Color through a page
 * converter. Text styles come from the application-level WeekSum style.
 */
using dalmedor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    public partial class CalendarPage : ContentPage
    {
        /// <summary>
        /// Returns the template only; the layout inside it is not created until a list asks for a
        /// row.
        /// </summary>
        private DataTemplate LoadDataTemplate()
        {
            // The factory runs once for each row created, so every row gets its own controls. The
            // resource lookups inside it also happen then, not when this method is called.
            DataTemplate dataTemplate = new DataTemplate(() =>
            {
                Grid mainGrid = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    RowSpacing = 3,
                    ColumnSpacing = 0
                };
                // The white border outlines each row's frame.
                Frame frame = new Frame
                {
                    Padding = new Thickness(0),
                    BorderColor = Color.White,
                    HasShadow = false,
                    CornerRadius = 0
                };
                // Resources here is the page's own dictionary, unlike the WeekSum style taken from
                // Application.Current, so the page must define fadedColor.
                frame.SetBinding(BackgroundColorProperty, new Binding(path: "Color",
                    converter: Resources["fadedColor"] as IValueConverter));
                // A single row, 36 units high.
                mainGrid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("36") });

                // The star column gets whatever width is left after the fixed columns take
                // 20+65+65+75+40 = 265 units. On a narrow screen the sport name is the column that
                // shrinks.
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("20") });
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("65") });
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("65") });
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("75") });
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("40") });

                Label nameLabel = new Label { Style = Application.Current.Resources["WeekSum"] as Style, Margin = new Thickness(10, 0, 0, 0) };
                Grid.SetColumn(nameLabel, 0);
                nameLabel.SetBinding(Label.TextProperty, new Binding("SportName"));
                nameLabel.FontFamily = "Bold";
                nameLabel.HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Start");
                // Because the name column is the one that shrinks, long names stay on one line and
                // end in an ellipsis.
                nameLabel.MaxLines = 1;
                nameLabel.LineBreakMode = LineBreakMode.TailTruncation;

                Label countLabel = new Label { Style = Application.Current.Resources["WeekSum"] as Style };
                Grid.SetColumn(countLabel, 1);
                // N0 prints no decimals, with group separators from the current culture, so 1234
                // shows as 1,234 under en-US.
                countLabel.SetBinding(Label.TextProperty, new Binding("Count", stringFormat: "{0:N0}"));

                Label distanceLabel = new Label { Style = Application.Current.Resources["WeekSum"] as Style };
                Grid.SetColumn(distanceLabel, 2);
                distanceLabel.SetBinding(Label.TextProperty, new Binding("DistanceString"));
                // The text comes from the preformatted DistanceString, but visibility is bound to
                // the raw Distance value.
                distanceLabel.SetBinding(IsVisibleProperty, new Binding("Distance"));

                Label durationLabel = new Label { Style = Application.Current.Resources["WeekSum"] as Style };
                Grid.SetColumn(durationLabel, 3);
                // Duration is turned into display text by the page's secondsToTimeString
                // converter.
                durationLabel.SetBinding(Label.TextProperty, new Binding("Duration", converter: Resources["secondsToTimeString"] as IValueConverter));
                durationLabel.SetBinding(IsVisibleProperty, new Binding("Duration"));

                Label speedLabel = new Label { Style = Application.Current.Resources["WeekSum"] as Style };
                Grid.SetColumn(speedLabel, 4);
                speedLabel.SetBinding(Label.TextProperty, new Binding("Speed"));
                // Speed's visibility follows Distance, not Speed.
                speedLabel.SetBinding(IsVisibleProperty, new Binding("Distance"));

                Label heartRateLabel = new Label { Style = Application.Current.Resources["WeekSum"] as Style };
                Grid.SetColumn(heartRateLabel, 5);
                heartRateLabel.SetBinding(Label.TextProperty, new Binding("Heartrate", stringFormat: "{0:N0}"));
                heartRateLabel.SetBinding(IsVisibleProperty, new Binding("Heartrate"));
                // This right margin of 10 mirrors the left margin of 10 on the name label.
                heartRateLabel.Margin = new Thickness(0, 0, 10, 0);


                // Columns were already assigned with Grid.SetColumn, so the order these are added
                // in does not change their placement.
                mainGrid.Children.Add(nameLabel);
                mainGrid.Children.Add(countLabel);
                mainGrid.Children.Add(distanceLabel);
                mainGrid.Children.Add(durationLabel);
                mainGrid.Children.Add(speedLabel);
                mainGrid.Children.Add(heartRateLabel);
                frame.Content = mainGrid;

                // The frame, not the grid, is the root view of each row.
                return frame;
            });

            return dataTemplate;
        }
    }
}
