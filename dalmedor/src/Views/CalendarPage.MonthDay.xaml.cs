/*
 * Builds, in code, the view for one day cell of the month calendar. The cell is a padded
 * ContentView around a two-row grid: the header row shows the day number and an icon glyph, and
 * the body row lists workouts with an overflow badge drawn over them. Every shown value comes from
 * bindings on the cell's BindingContext (Date, DateColor, BackgroundColor, Text, Workouts,
 * ItemOverflowCount, MonthDateTapped), so the method only assembles the tree and never reads data
 * itself. Workout rows come from WorkoutTemplate, with this page passed in as root.
 */
using System;
using dalmedor.Converters;
using dalmedor.ViewModels;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace dalmedor.Views
{
    public partial class CalendarPage : ContentPage
    {
        /// <summary>
        /// Each call creates a brand-new set of views and returns its outer ContentView, so no
        /// element is shared between the results of two calls.
        /// </summary>
        View LoadCalendarDayTemplate()
        {
            ContentView calendarDayView = new ContentView();
            Grid calendarDayGrid = new Grid();
            StackLayout stackLayout = new StackLayout();
            Label dateLabel = new Label();
            Label iconLabel = new Label();
            CollectionView collectionView = new CollectionView();
            Frame overflowFrame = new Frame();
            Label overflowLabel = new Label();

            calendarDayView.Padding = new Thickness(0.5, 0.5);
            calendarDayView.VerticalOptions = LayoutOptions.Start;
            {
                // These bindings have no Source, so they resolve against the cell's
                // BindingContext: the command comes from MonthDateTapped and its parameter is the
                // same context's Date.
                Binding binding = new Binding() { Path = "MonthDateTapped", Mode = BindingMode.Default };
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, binding);
                {
                    Binding parameterBinding = new Binding() { Path = "Date", Mode = BindingMode.Default };
                    tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, parameterBinding);
                }

                // The Tapped handler is attached in addition to the bound command, so one tap
                // reaches both OnMonthDateTapped and the command.
                tapGestureRecognizer.Tapped += OnMonthDateTapped;
                calendarDayView.GestureRecognizers.Add(tapGestureRecognizer);
            }

            calendarDayGrid.RowSpacing = 2;
            calendarDayGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
            calendarDayGrid.VerticalOptions = LayoutOptions.FillAndExpand;
            calendarDayGrid.MinimumHeightRequest = 60;
            calendarDayGrid.HeightRequest = 60;
            // "16,*" gives the header a fixed 16-unit row and the body the rest; with a 60-unit
            // height and 2 units of row spacing, the body gets 60 - 16 - 2 = 42 units.
            calendarDayGrid.RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("16,*");
            {
                // The fallback colour applies only when the BackgroundColor path can't be resolved
                // on the context.
                Binding binding = new Binding() { FallbackValue = "#fff", Path = "BackgroundColor", Mode = BindingMode.Default };
                calendarDayGrid.SetBinding(VisualElement.BackgroundColorProperty, binding);
            }

            stackLayout.SetValue(Grid.RowProperty, 0);
            stackLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
            {
                // The "dd" format pads the day of the month to two digits, so the 5th shows as
                // "05".
                Binding binding = new Binding() { StringFormat = "{0:dd}", Path = "Date", Mode = BindingMode.Default };
                dateLabel.SetBinding(Label.TextProperty, binding);
            }

            dateLabel.SetValue(Label.FontFamilyProperty, "Regular");
            dateLabel.SetValue(Label.FontSizeProperty, 12d);
            {
                Binding binding = new Binding() { FallbackValue = "#333", Path = "DateColor", Mode = BindingMode.Default };
                dateLabel.SetBinding(Label.TextColorProperty, binding);
            }

            dateLabel.SetValue(Label.HorizontalTextAlignmentProperty, new TextAlignmentConverter().ConvertFromInvariantString("Start"));
            dateLabel.SetValue(Label.VerticalTextAlignmentProperty, new TextAlignmentConverter().ConvertFromInvariantString("Start"));
            dateLabel.SetValue(View.MarginProperty, new Thickness(2, 2, 0, 0));
            stackLayout.Children.Add(dateLabel);

            object htmlToUnicode;
            // The converter is looked up in the page's resources first, then in the application's.
            // If neither has it, htmlToUnicode stays null, the cast gives no converter, and Text
            // is shown unconverted.
            if (!Resources.TryGetValue("htmlToUnicode", out htmlToUnicode))
                Application.Current.Resources.TryGetValue("htmlToUnicode", out htmlToUnicode);
            {
                Binding binding = new Binding() { Converter = htmlToUnicode as IValueConverter, Path = "Text" };
                iconLabel.SetBinding(Label.TextProperty, binding);
            }
            iconLabel.FontFamily = "Icons";
            iconLabel.FontSize = 12;
            iconLabel.HorizontalTextAlignment = TextAlignment.End;
            iconLabel.VerticalTextAlignment = TextAlignment.Center;
            // EndAndExpand takes up the spare width of the horizontal stack, which pushes the icon
            // to the right edge, away from the date.
            iconLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
            iconLabel.Margin = new Thickness(0, 3, 4, 0);
            iconLabel.CharacterSpacing = 1;
            stackLayout.Children.Add(iconLabel);
            calendarDayGrid.Children.Add(stackLayout);

            collectionView.SetValue(Grid.RowProperty, 1);
            {
                Binding binding = new Binding() { Path = "Workouts", Mode = BindingMode.Default };
                collectionView.SetBinding(ItemsView.ItemsSourceProperty, binding);
            }
            // Only the first workout item is measured, and every later row reuses that size.
            collectionView.ItemSizingStrategy = ItemSizingStrategy.MeasureFirstItem;
            collectionView.HorizontalOptions = LayoutOptions.Start;
            collectionView.VerticalOptions = LayoutOptions.Fill;
            collectionView.Margin = new Thickness(2, 1);
            collectionView.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 1, };
            // For each workout item, the DataTemplate calls WorkoutTemplate.LoadDataTemplate to
            // build that item's view.
            collectionView.ItemTemplate = new DataTemplate(new WorkoutTemplate { root = this }.LoadDataTemplate);
            calendarDayGrid.Children.Add(collectionView);

            // The frame shares row 1 with the list and is added after it, so it draws on top of
            // the list. End alignment plus a 10-unit shift right and down places it past the
            // cell's bottom-right corner.
            overflowFrame.SetValue(Grid.RowProperty, 1);
            // Each channel is about 0.93 and alpha is about 0.87, giving a light grey that lets
            // the list show through a little.
            overflowFrame.SetValue(VisualElement.BackgroundColorProperty, new Color(0.9333333373069763, 0.9333333373069763, 0.9333333373069763, 0.8666666746139526));
            overflowFrame.SetValue(Frame.CornerRadiusProperty, 12f);
            overflowFrame.SetValue(VisualElement.WidthRequestProperty, 40d);
            overflowFrame.SetValue(VisualElement.HeightRequestProperty, 26d);
            overflowFrame.SetValue(VisualElement.TranslationXProperty, 10d);
            overflowFrame.SetValue(VisualElement.TranslationYProperty, 10d);
            overflowFrame.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
            overflowFrame.SetValue(View.VerticalOptionsProperty, LayoutOptions.End);
            {
                // Visibility follows ItemOverflowCount through IntToBoolConverter. The "False"
                // fallback applies when that path can't be resolved.
                Binding binding = new Binding() { Converter = new IntToBoolConverter(), FallbackValue = "False", Path = "ItemOverflowCount" };
                overflowFrame.SetBinding(VisualElement.IsVisibleProperty, binding);
            }

            overflowLabel.SetValue(Grid.RowProperty, 1);
            {
                // A count of 3 displays as "+3"; if the path can't be resolved, only "+" is shown.
                Binding binding = new Binding() { FallbackValue = "+", StringFormat = "+{0}", Path = "ItemOverflowCount" };
                overflowLabel.SetBinding(Label.TextProperty, binding);
            }

            overflowLabel.SetValue(Label.FontSizeProperty, 12d);
            overflowLabel.SetValue(Label.FontFamilyProperty, "Bold");
            overflowLabel.SetValue(View.MarginProperty, new Thickness(0, 0, 10, 0));
            overflowLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
            overflowLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
            // The label becomes the frame's single child, so the frame's size and position carry
            // the label with it.
            overflowFrame.SetValue(ContentView.ContentProperty, overflowLabel);
            calendarDayGrid.Children.Add(overflowFrame);

            calendarDayView.Content = calendarDayGrid;
            return calendarDayView;
        }
    }
}
