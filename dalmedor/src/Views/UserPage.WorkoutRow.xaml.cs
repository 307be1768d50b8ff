/*
 * Builds in code the view for one workout entry. At the top is a month/year header that appears
 * when the entry starts a new month. Below it is a SwipeView whose left items like or comment and
 * whose right items delete or edit, laid over a grid with a date column, a title line with status
 * icons, a stats line, a public note and a separator. Every shown value comes from a binding on
 * the item's BindingContext, converters are fetched by key through GetConverter, and swipe and tap
 * events reach the page's handlers with the WorkoutId as parameter.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using Xamarin.CommunityToolkit.Effects;
using SkiaSharp;
using dalmedor.Views;
using dalmedor.Models;
using dalmedor.Resources;
using PanCardView.Extensions;
using Xamarin.Essentials;

namespace dalmedor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserPage : ContentPage
    {
        /// <summary>
        /// Looks in the page's own Resources first and falls back to the application dictionary, so
        /// a page-level converter overrides an app-wide one with the same key. The cast assumes the
        /// entry is an IValueConverter; any other type throws InvalidCastException.
        /// </summary>
        private IValueConverter GetConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (IValueConverter)value;
            return (IValueConverter)Application.Current.Resources[key];
        }

        /// <summary>
        /// A 50 by 50 frame with corner radius 25, half its side, and clipping to bounds renders as
        /// a circle. translationY moves only the glyph inside it and defaults to no shift.
        /// </summary>
        private static Frame CreateSwipeIcon(string glyph, Color color, Thickness margin, double fontSize, double translationY = 0)
        {
            return new Frame
            {
                WidthRequest = 50,
                HeightRequest = 50,
                MinimumHeightRequest = 50,
                BackgroundColor = color,
                Padding = new Thickness(0),
                Margin = margin,
                VerticalOptions = LayoutOptions.Start,
                CornerRadius = 25,
                IsClippedToBounds = true,
                HasShadow = false,
                Content = new Label
                {
                    Text = glyph,
                    TextColor = Color.White,
                    FontFamily = "Icons",
                    FontSize = fontSize,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TranslationY = translationY
                }
            };
        }

        /// <summary>
        /// The label shows only while the bound path is true, so several status icons can share one
        /// line and appear independently.
        /// </summary>
        private static Label CreateStatusIcon(string glyph, string visibilityPath)
        {
            var label = new Label { Text = glyph, FontFamily = "Icons" };
            label.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
            return label;
        }

        /// <summary>
        /// Creates a new element tree on every call. Its bindings stay unresolved until the
        /// returned layout receives a BindingContext.
        /// </summary>
        private View CreateWorkoutItemView()
        {
            var itemLayout = new StackLayout();

            // Month / year header
            var monthHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 1, 0, 3),
                BackgroundColor = Color.FromHex("#DDDDDD")
            };
            // The header shows only for entries flagged NewMonth.
            monthHeader.SetBinding(VisualElement.IsVisibleProperty, "NewMonth");

            var monthLabel = new Label();
            // The custom format MMMM gives the full month name in the current culture, such as
            // March for any day in March.
            monthLabel.SetBinding(Label.TextProperty, "DateTime", stringFormat: "{0:MMMM}");
            monthHeader.Children.Add(monthLabel);

            var yearLabel = new Label();
            yearLabel.SetBinding(Label.TextProperty, "DateTime", stringFormat: "{0:yyyy}");
            // The year shows only when NewYear is set; otherwise the header shows the month name
            // alone.
            yearLabel.SetBinding(VisualElement.IsVisibleProperty, "NewYear");
            monthHeader.Children.Add(yearLabel);

            itemLayout.Children.Add(monthHeader);

            // Swipe actions
            var swipeLike = new SwipeItemView
            {
                BackgroundColor = Color.FromHex("#F3F3F3"),
                Content = CreateSwipeIcon("\uF164", Color.Green, new Thickness(9, 7, 9, 0), 26, -2)
            };
            swipeLike.Invoked += LikeWorkout_Invoked;
            // Each swipe item passes the WorkoutId as its command parameter to its Invoked
            // handler.
            swipeLike.SetBinding(SwipeItemView.CommandParameterProperty, "WorkoutId");

            var swipeComment = new SwipeItemView
            {
                BackgroundColor = Color.FromHex("#F3F3F3"),
                Padding = new Thickness(0, 0, 10, 0),
                Content = CreateSwipeIcon("\uF4AD", Color.YellowGreen, new Thickness(0, 7, 0, 0), 28)
            };
            swipeComment.Invoked += CommentWorkout;
            // The comment handler receives a formatted string instead of the raw id: a WorkoutId
            // of 42 arrives as 7|42.
            swipeComment.SetBinding(SwipeItemView.CommandParameterProperty, "WorkoutId", stringFormat: "7|{0}");

            var swipeDelete = new SwipeItemView
            {
                BackgroundColor = Color.FromHex("#F3F3F3"),
                Content = CreateSwipeIcon("\uF2ED", Color.Red, new Thickness(9, 7, 9, 0), 26)
            };
            swipeDelete.Invoked += DeleteWorkout_Invoked;
            swipeDelete.SetBinding(SwipeItemView.CommandParameterProperty, "WorkoutId");
            // Delete and edit show only for entries whose IsMine is true.
            swipeDelete.SetBinding(VisualElement.IsVisibleProperty, "IsMine");

            var swipeEdit = new SwipeItemView
            {
                BackgroundColor = Color.FromHex("#F3F3F3"),
                Padding = new Thickness(10, 0, 0, 0),
                Content = CreateSwipeIcon("\uF304", Color.Orange, new Thickness(0, 7, 0, 0), 24)
            };
            swipeEdit.Invoked += EditWorkout;
            swipeEdit.SetBinding(SwipeItemView.CommandParameterProperty, "WorkoutId");
            swipeEdit.SetBinding(VisualElement.IsVisibleProperty, "IsMine");

            // Workout row
            var grid = new Grid
            {
                Padding = new Thickness(2, 5, 2, 0),
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = 22 },
                    new RowDefinition { Height = 22 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 5 }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 4 },
                    new ColumnDefinition { Width = 40 },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            // The grid has two 22-unit rows for title and stats, an auto row for the note and a
            // 5-unit separator row. Its columns are a 4-unit marker strip, a 40-unit date column
            // and a star column that takes the rest of the width. The whole row's opacity follows
            // the item's Opacity.
            grid.SetBinding(VisualElement.OpacityProperty, "Opacity");

            var tap = new TapGestureRecognizer();
            tap.Tapped += DisplayWorkout;
            // Tapping anywhere on the row grid calls DisplayWorkout with the WorkoutId as
            // parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "WorkoutId");
            grid.GestureRecognizers.Add(tap);

            var multiMarker = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#FFF501"),
                Margin = new Thickness(-2, -8, 0, 0)
            };
            // The marker spans all four rows in the 4-unit first column. Its negative left and top
            // margins pull it past the grid's 2-unit left and 5-unit top padding, and it shows
            // only when IsMulti is true.
            Grid.SetRowSpan(multiMarker, 4);
            multiMarker.SetBinding(VisualElement.IsVisibleProperty, "IsMulti");
            grid.Children.Add(multiMarker);

            // Date column
            var dateLayout = new StackLayout
            {
                Spacing = 2,
                Margin = new Thickness(-4, -1, 2, 2)
            };
            Grid.SetColumn(dateLayout, 1);
            // The date stack sits in the 40-unit column over the first three rows, leaving the
            // separator row free.
            Grid.SetRowSpan(dateLayout, 3);

            var dayNameLabel = new Label { FontFamily = "AleoLight", FontSize = 14, HorizontalTextAlignment = TextAlignment.Center };
            dayNameLabel.SetBinding(Label.TextProperty, "DateTime", stringFormat: "{0:ddd}");
            dateLayout.Children.Add(dayNameLabel);

            var dayLabel = new Label { FontFamily = "AleoLight", FontSize = 22, HorizontalTextAlignment = TextAlignment.Center };
            // The % prefix makes the single d a custom day-of-month specifier instead of the
            // standard short-date pattern, so the 5th of a month renders as 5, with no leading
            // zero.
            dayLabel.SetBinding(Label.TextProperty, "DateTime", stringFormat: "{0:%d}");
            dateLayout.Children.Add(dayLabel);

            var timeLabel = new Label { FontFamily = "AleoLight", FontSize = 11, HorizontalTextAlignment = TextAlignment.Center };
            // HH:mm gives 24-hour time, for example 18:05. The label shows only when
            // IsTimeOfDayVisible is set.
            timeLabel.SetBinding(Label.TextProperty, "DateTime", stringFormat: "{0:HH:mm}");
            timeLabel.SetBinding(VisualElement.IsVisibleProperty, "IsTimeOfDayVisible");
            dateLayout.Children.Add(timeLabel);

            grid.Children.Add(dateLayout);

            // Title line
            var titleLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                Margin = new Thickness(0, 0, 0, 3)
            };
            Grid.SetColumn(titleLayout, 2);

            // Five status icons, each switched by its own boolean property, come before the name,
            // so the visible ones push the name to the right.
            titleLayout.Children.Add(CreateStatusIcon("\uF783", "IsPlanned"));
            titleLayout.Children.Add(CreateStatusIcon("\uF5A2", "IsRaceVisible"));
            titleLayout.Children.Add(CreateStatusIcon("\uF736", "IsPlannedRace"));
            titleLayout.Children.Add(CreateStatusIcon("\uF274", "WasPlannedOk"));
            titleLayout.Children.Add(CreateStatusIcon("\uF273", "WasPlannedMiss"));

            var nameLabel = new Label
            {
                FontFamily = "Bold",
                FontSize = 14,
                LineHeight = 0.85,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The name goes through the htmlToUnicode converter and is cut to one line with a
            // trailing ellipsis. FillAndExpand lets it take whatever width the visible icons
            // leave.
            nameLabel.SetBinding(Label.TextProperty, "DisplayName", converter: GetConverter("htmlToUnicode"));
            titleLayout.Children.Add(nameLabel);

            grid.Children.Add(titleLayout);

            // Stats line
            var statsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };
            Grid.SetRow(statsLayout, 1);
            // The stats sit in the second 22-unit row, in the star column.
            Grid.SetColumn(statsLayout, 2);

            var sportLabel = new Label
            {
                FontFamily = "Icons",
                FontSize = 16,
                TextColor = Color.White,
                WidthRequest = 24,
                HeightRequest = 22,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TranslationY = -3
            };
            // One SportId drives both the glyph and the background colour, through two separate
            // converters.
            sportLabel.SetBinding(Label.TextProperty, "SportId", converter: GetConverter("sportIconFromId"));
            sportLabel.SetBinding(VisualElement.BackgroundColorProperty, "SportId", converter: GetConverter("colorFromDalmedorId"));
            statsLayout.Children.Add(sportLabel);

            var distanceLabel = new Label { FontFamily = "Regular", FontSize = 12 };
            distanceLabel.SetBinding(Label.TextProperty, "DisplayDistance");
            distanceLabel.SetBinding(VisualElement.IsVisibleProperty, "Distance");
            statsLayout.Children.Add(distanceLabel);

            var durationLabel = new Label { FontFamily = "Regular", FontSize = 12 };
            durationLabel.SetBinding(Label.TextProperty, "Duration", converter: GetConverter("secondsToTimeString"));
            durationLabel.SetBinding(VisualElement.IsVisibleProperty, "Duration");
            statsLayout.Children.Add(durationLabel);

            var speedLabel = new Label { FontFamily = "Regular", FontSize = 12 };
            speedLabel.SetBinding(Label.TextProperty, "DisplaySpeed");
            speedLabel.SetBinding(VisualElement.IsVisibleProperty, "Distance");
            statsLayout.Children.Add(speedLabel);

            var heartrateLabel = new Label { FontFamily = "Regular", FontSize = 12 };
            // N0 rounds to a whole number with group separators, so a mean of 142.6 shows as 143
            // bpm.
            heartrateLabel.SetBinding(Label.TextProperty, "HeartrateMean", stringFormat: "{0:N0} bpm");
            heartrateLabel.SetBinding(VisualElement.IsVisibleProperty, "HeartrateMean");
            statsLayout.Children.Add(heartrateLabel);

            // A 16 by 16 label clipped by an ellipse centred at (8, 8) with radius 8 becomes a
            // round badge. EndAndExpand pushes it to the right end of the stats line.
            var borgLabel = new Label
            {
                FontFamily = "Black",
                FontSize = 11,
                TextColor = Color.Black,
                LineHeight = 0.9,
                Margin = new Thickness(2, -2, 6, 6),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 16,
                HeightRequest = 16,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Clip = new Xamarin.Forms.Shapes.EllipseGeometry
                {
                    Center = new Point(8, 8),
                    RadiusX = 8,
                    RadiusY = 8
                }
            };
            borgLabel.SetBinding(Label.TextProperty, "Borg");
            borgLabel.SetBinding(VisualElement.BackgroundColorProperty, "Borg", converter: GetConverter("colorFromBorgValue"));
            // Visibility goes through the intToBool converter, while the colour comes from
            // colorFromBorgValue on the same Borg value.
            borgLabel.SetBinding(VisualElement.IsVisibleProperty, "Borg", converter: GetConverter("intToBool"));
            statsLayout.Children.Add(borgLabel);

            grid.Children.Add(statsLayout);

            // Public note
            var noteLabel = new Label
            {
                FontFamily = "Light",
                FontSize = 12,
                MaxLines = 2,
                LineBreakMode = LineBreakMode.TailTruncation,
                Margin = new Thickness(0, 0, 10, 3)
            };
            Grid.SetRow(noteLabel, 2);
            // The note fills the auto-height third row, so its height follows its text, up to two
            // lines.
            Grid.SetColumn(noteLabel, 2);
            noteLabel.SetBinding(Label.TextProperty, "NotePublic", converter: GetConverter("htmlToUnicode"));
            grid.Children.Add(noteLabel);

            // Separator
            var separator = new BoxView
            {
                HeightRequest = 1,
                Margin = new Thickness(-120, 0),
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The separator lies bottom-aligned in the 5-unit last row across all three columns.
            // The -120 horizontal margin widens it beyond the columns, and the dynamic resource
            // makes its colour follow later changes to Border.
            Grid.SetRow(separator, 3);
            Grid.SetColumnSpan(separator, 3);
            separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "Border");
            grid.Children.Add(separator);

            // Like and comment are revealed from the left, and delete and edit from the right. The
            // ContentView gives the row content a white background.
            var swipeView = new SwipeView
            {
                LeftItems = new SwipeItems { swipeLike, swipeComment },
                RightItems = new SwipeItems { swipeDelete, swipeEdit },
                Content = new ContentView
                {
                    BackgroundColor = Color.White,
                    Content = grid
                }
            };
            itemLayout.Children.Add(swipeView);

            Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope();
            // The name scope is attached to the returned layout, and each swipe item is registered
            // under a name that matches its StyleId, so code holding this layout can look the
            // swipe items up by name.
            Xamarin.Forms.Internals.NameScope.SetNameScope(itemLayout, nameScope);
            nameScope.RegisterName("SwipeLike", swipeLike);
            swipeLike.StyleId = "SwipeLike";
            nameScope.RegisterName("SwipeComment", swipeComment);
            swipeComment.StyleId = "SwipeComment";
            nameScope.RegisterName("SwipeDelete", swipeDelete);
            swipeDelete.StyleId = "SwipeDelete";
            nameScope.RegisterName("SwipeEdit", swipeEdit);
            swipeEdit.StyleId = "SwipeEdit";

            return itemLayout;
        }
    }
}
