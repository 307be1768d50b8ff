/*
 * Builds and handles the rows of a workout list on the calendar page. The nested WorkoutTemplate
 * class builds each row in code, as a swipeable card whose views are bound to the item's
 * properties and whose swipe items and tap call back into the page's handlers through its root
 * reference. Every swipe item binds WorkoutId into its CommandParameter, and Delete and ToggleLike
 * read the id back from there before calling ApiService, then report the outcome with alerts or
 * ShowConfirmation. Static layout sizes for the day cells are computed once from the display
 * metrics and the main page's padding.
 */
using System;
using Xamarin.Forms;
using dalmedor.ViewModels;
using System.Threading.Tasks;
using dalmedor.Helpers;
using dalmedor.Services;
using dalmedor.Models;
using dalmedor.Converters;
using Xamarin.Essentials;

namespace dalmedor.Views
{
    public partial class CalendarPage : ContentPage
    {
        /// <summary>
        /// Static initializers run once, before the type is first used, so
        /// Application.Current.MainPage must already be set by then; if it is null the type fails
        /// to initialize.
        /// </summary>
        private static readonly double safeAreaHeight = Application.Current.MainPage.Padding.Top + Application.Current.MainPage.Padding.Bottom;

        /// <summary>
        /// Dividing the pixel width by the density gives device-independent units, and each cell
        /// gets one seventh of that; for example 1080 px at density 2.625 is about 411 units, so a
        /// cell is about 58.8 wide.
        /// </summary>
        private static readonly double dayCellWidth = App.DisplayWidth / App.DisplayDensity / 7;
        private static readonly double dayCellHeight = 50;
        /// <summary>
        /// Worked example: a 2000 px tall screen at density 2.5 is 800 units, and with 40 units of
        /// padding the offset is (800 - 40 - 505) / 2 = 127.5.
        /// </summary>
        private static readonly double dayCellYOffset = (((App.DisplayHeight / App.DisplayDensity) - safeAreaHeight - 505) / 2); // YOffset = (Screenheight - top and bottom calendar spaces - treshold) / 2

        /// <summary>
        /// Invoked handler of the delete swipe item; it asks for confirmation, deletes on the
        /// server, then fades out the row and empties it.
        /// </summary>
        private async void Delete(object sender, EventArgs e)
        {
            // Connectivity is checked before the prompt, so an offline user gets the no-connection
            // alert without ever being asked to confirm.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                if (await DisplayAlert("Vill du verkligen radera passet?", "Detta går inte att ångra", "Ja, radera", "Nej, avbryt"))
                {
                    // The spinner is shown before the blocking DeleteWorkout call, and each branch
                    // below hides it again before it shows its alert or confirmation.
                    SpinnerOverlay.IsVisible = true;
                    // CommandParameter was bound to WorkoutId in CreateSwipeItem; the unboxing
                    // cast throws if the bound value is not an int.
                    int workoutId = (int)(((SwipeItemView)sender).CommandParameter);
                    // Connectivity is tested a second time because the user may have gone offline
                    // while the dialog was open.
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        bool Deleted = ApiService.DeleteWorkout(workoutId);
                        if (Deleted)
                        {
                            // The cast assumes the swipe item sits two levels below its SwipeView,
                            // as LoadDataTemplate nests it; any other nesting throws
                            // InvalidCastException.
                            SwipeView workout = (SwipeView)((SwipeItemView)sender).Parent.Parent;
                            await workout.FadeTo(0, 500);
                            // Only the row's content is removed, not the list item, so the space
                            // the SwipeView takes now depends on its empty content rather than on
                            // the item's data.
                            workout.Content = null;
                            // Opacity is reset after the fade so that the SwipeView itself is not
                            // left fully transparent.
                            workout.Opacity = 1;
                            SpinnerOverlay.IsVisible = false;
                            ShowConfirmation("\uF2ED", Color.DarkGray, "Passet har raderats", 2);
                        }
                        else
                        {
                            SpinnerOverlay.IsVisible = false;
                            await DisplayAlert("Passet kunde inte raderas", null, "OK");
                        }
                    }
                    else
                    {
                        SpinnerOverlay.IsVisible = false;
                        await DisplayAlert("Passet kunde inte raderas", null, "OK");
                    }
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Ingen internetanslutning", "Det går inte att radera passet just nu. Försök igen om ett tag.", "OK");
            }
        }

        /// <summary>
        /// Invoked handler of the like swipe item; it fetches the workout, checks whether the
        /// current user already likes it, and then toggles the like on the server.
        /// </summary>
        private async void ToggleLike(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                int workoutId = (int)(((SwipeItemView)sender).CommandParameter);

                bool userHasLiked = false;

                // Waits for the workout to be fetched without blocking the UI thread.
                Workout workout = await ApiService.GetWorkoutAsync(workoutId);
                // If the fetched workout carries a different id, the method ends without an alert
                // or a toggle.
                if(workout.WorkoutId == workoutId)
                {
                    // Linear scan for the current user's id; it stops at the first match, so a
                    // user listed twice still counts as one like.
                    foreach (DalmedorUser user in workout.Likes)
                    {
                        if (user.Id == this.DalmedorUserId)
                        {
                            userHasLiked = true;
                            break;
                        }
                    }
                    // Only removing a like asks for confirmation; adding a like goes straight to
                    // the server call.
                    if (userHasLiked)
                    {
                        bool really = await Application.Current.MainPage.DisplayAlert("Sluta gilla?", "Du gillar det här passet. Vill du ta bort din gillamarkering?", "Ja, ta bort", "Nej, behåll");
                        if (!really)
                        {
                            // Cancelling leaves the like unchanged and shows nothing.
                            return;
                        }
                    }
                    if (await ApiService.ToggleLikeAsync(workoutId, DalmedorUserId, 7))
                    {
                        // userHasLiked still holds the state from before the toggle, so true here
                        // means the like was just removed.
                        if (userHasLiked)
                        {
                            ShowConfirmation("\uF057", Color.DarkGray, "Gillamarkeringen har tagits bort", 2);
                        }
                        else
                        {
                            ShowConfirmation("\uF164", Color.Green, null, 2);
                        }
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Hoppsan!", "Det gick inte att ändra gilla-status just nu. Försök igen om ett tag.", "OK");
                    }
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Ingen internetanslutning", "Det går inte att ändra gilla-status just nu. Försök igen om ett tag.", "OK");
            }
        }

        /// <summary>
        /// Hides the confirmation overlay and returns false; as a Device.StartTimer callback, false
        /// makes the timer fire only once.
        /// </summary>
        private bool HideConfirmation()
        {
            ConfirmOverlay.IsVisible = false;
            return false;
        }

        private sealed partial class WorkoutTemplate
        {
            /// <summary>
            /// Must be set before LoadDataTemplate runs, because the event handlers and
            /// FindConverter all go through it.
            /// </summary>
            internal CalendarPage root;
            private static readonly Color SwipeBackground = Color.FromRgb(243, 243, 243);

            /// <summary>
            /// Returns object so that it fits the Func&lt;object&gt; a DataTemplate expects. Each
            /// call builds a new view tree of an outer Grid holding the swipe card and a
            /// transparent 45-unit spacer.
            /// </summary>
            internal object LoadDataTemplate()
            {
                SwipeView swipeView = new SwipeView();
                // The card's visibility depends on WorkoutId through IntToBoolConverter, and the
                // spacer below depends on the same value through ZeroToBoolConverter.
                swipeView.SetBinding(VisualElement.IsVisibleProperty, new Binding("WorkoutId", converter: new IntToBoolConverter()));

                SwipeItems leftItems = new SwipeItems();
                // Left items hold like and comment, right items hold delete and edit. Both sides
                // put their outer item first with zero padding and give the inner item a 10-unit
                // gap on the side facing the first.
                leftItems.Add(CreateSwipeItem("SwipeLike", root.ToggleLike, new Thickness(0), Color.Green, new Thickness(9, 7, 9, 0), "\uF164", 26, -2));
                leftItems.Add(CreateSwipeItem("SwipeComment", root.CommentWorkout, new Thickness(0, 0, 10, 0), Color.YellowGreen, new Thickness(0, 7, 0, 0), "\uF4AD", 28, 0));
                swipeView.LeftItems = leftItems;

                SwipeItems rightItems = new SwipeItems();
                rightItems.Add(CreateSwipeItem("SwipeDelete", root.Delete, new Thickness(0), Color.Red, new Thickness(9, 7, 9, 0), "\uF2ED", 26, 0));
                rightItems.Add(CreateSwipeItem("SwipeEdit", root.EditWorkout, new Thickness(10, 0, 0, 0), Color.Orange, new Thickness(0, 7, 0, 0), "\uF304", 24, 0));
                swipeView.RightItems = rightItems;

                // Layout: column 0 holds the marker strip, column 1 holds the date stack over rows
                // 0 to 2, and column 2 holds the title, stats and note in rows 0, 1 and 2. Row 3
                // holds only the divider line.
                Grid grid = new Grid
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
                // Binds the grid's opacity to an Opacity property on the row's item.
                grid.SetBinding(VisualElement.OpacityProperty, "Opacity");

                TapGestureRecognizer tap = new TapGestureRecognizer();
                tap.Tapped += root.DisplayWorkout;
                // With the id bound into CommandParameter, the tap gets its id from the same
                // source that the swipe handlers read.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "WorkoutId");
                grid.GestureRecognizers.Add(tap);

                // Negative margins pull the strip into the grid's padding so it reaches the left
                // and top edges; it spans all four rows.
                BoxView multiMarker = new BoxView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.FromHex("#FFF501"),
                    Margin = new Thickness(-2, -8, 0, 0)
                };
                Grid.SetRowSpan(multiMarker, 4);
                multiMarker.SetBinding(VisualElement.IsVisibleProperty, "IsMulti");
                grid.Children.Add(multiMarker);

                StackLayout dateStack = new StackLayout
                {
                    Spacing = 2,
                    Margin = new Thickness(-4, -1, 2, 2)
                };
                Grid.SetColumn(dateStack, 1);
                Grid.SetRowSpan(dateStack, 3);
                dateStack.Children.Add(CreateDateLabel("{0:ddd}", 14));
                // The % makes "d" a custom day-of-month specifier; a lone "d" would be read as the
                // standard short date pattern.
                dateStack.Children.Add(CreateDateLabel("{0:%d}", 22));
                // HH gives a 24-hour clock, and this label shows only when IsTimeOfDayVisible is
                // true.
                Label timeLabel = CreateDateLabel("{0:HH:mm}", 11);
                timeLabel.SetBinding(VisualElement.IsVisibleProperty, "IsTimeOfDayVisible");
                dateStack.Children.Add(timeLabel);
                grid.Children.Add(dateStack);

                StackLayout titleStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 5,
                    Margin = new Thickness(0, 0, 0, 3)
                };
                Grid.SetColumn(titleStack, 2);
                // Status icons come before the name, and each one is shown or hidden by its own
                // boolean path.
                titleStack.Children.Add(CreateIconLabel("\uF783", "IsPlanned"));
                titleStack.Children.Add(CreateIconLabel("\uF5A2", "IsRaceVisible"));
                titleStack.Children.Add(CreateIconLabel("\uF736", "IsPlannedRace"));
                titleStack.Children.Add(CreateIconLabel("\uF274", "WasPlannedOk"));
                titleStack.Children.Add(CreateIconLabel("\uF273", "WasPlannedMiss"));
                // The name is kept to one line and cut at the end, and FillAndExpand lets it take
                // the width the icons leave.
                Label nameLabel = new Label
                {
                    FontFamily = "Bold",
                    FontSize = 14,
                    LineHeight = 0.85,
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // The name goes through the htmlToUnicode converter before it is shown.
                nameLabel.SetBinding(Label.TextProperty, new Binding("DisplayName", converter: FindConverter("htmlToUnicode")));
                titleStack.Children.Add(nameLabel);
                grid.Children.Add(titleStack);

                StackLayout statsStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 10
                };
                Grid.SetRow(statsStack, 1);
                Grid.SetColumn(statsStack, 2);

                Label sportLabel = new Label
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
                // SportId sets both the icon glyph and the background colour through two
                // converters looked up by key.
                sportLabel.SetBinding(Label.TextProperty, new Binding("SportId", converter: FindConverter("sportIconFromId")));
                sportLabel.SetBinding(VisualElement.BackgroundColorProperty, new Binding("SportId", converter: FindConverter("colorFromDalmedorId")));
                statsStack.Children.Add(sportLabel);

                statsStack.Children.Add(CreateValueLabel(new Binding("DisplayDistance"), "Distance"));
                statsStack.Children.Add(CreateValueLabel(new Binding("Duration", converter: FindConverter("secondsToTimeString")), "Duration"));
                statsStack.Children.Add(CreateValueLabel(new Binding("DisplaySpeed"), "Distance"));
                // N0 rounds the mean heart rate to a whole number with group separators.
                statsStack.Children.Add(CreateValueLabel(new Binding("HeartrateMean", stringFormat: "{0:N0} bpm"), "HeartrateMean"));

                // A 16 by 16 label clipped by an ellipse of radius 8 centred at (8, 8) renders as
                // a circle; EndAndExpand pushes it to the right end of the stats row.
                Label borgLabel = new Label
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
                borgLabel.SetBinding(VisualElement.BackgroundColorProperty, new Binding("Borg", converter: FindConverter("colorFromBorgValue")));
                // The label is hidden through the intToBool converter, which decides from the Borg
                // value whether it shows.
                borgLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Borg", converter: FindConverter("intToBool")));
                statsStack.Children.Add(borgLabel);
                grid.Children.Add(statsStack);

                Label noteLabel = new Label
                {
                    FontFamily = "Light",
                    FontSize = 12,
                    MaxLines = 2,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Margin = new Thickness(0, 0, 10, 3)
                };
                Grid.SetRow(noteLabel, 2);
                Grid.SetColumn(noteLabel, 2);
                // The public note goes through the same htmlToUnicode converter as the name and is
                // cut after two lines.
                noteLabel.SetBinding(Label.TextProperty, new Binding("NotePublic", converter: FindConverter("htmlToUnicode")));
                grid.Children.Add(noteLabel);

                // The -120 horizontal margin stretches the divider past both sides of the grid,
                // and it spans all three columns in the last row.
                BoxView border = new BoxView
                {
                    HeightRequest = 1,
                    Margin = new Thickness(-120, 0),
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(border, 3);
                Grid.SetColumnSpan(border, 3);
                // A dynamic resource is used, so the line follows any later change to the "Border"
                // resource.
                border.SetDynamicResource(VisualElement.BackgroundColorProperty, "Border");
                grid.Children.Add(border);

                // The white ContentView gives the card an opaque background that covers the grey
                // swipe items until the card is swiped.
                swipeView.Content = new ContentView
                {
                    BackgroundColor = Color.White,
                    Content = grid
                };

                BoxView spacer = new BoxView
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 45
                };
                spacer.SetBinding(VisualElement.IsVisibleProperty, new Binding("WorkoutId", converter: new ZeroToBoolConverter()));

                Grid cell = new Grid();
                cell.Children.Add(swipeView);
                cell.Children.Add(spacer);
                return cell;
            }

            /// <summary>
            /// Looks in the page's resources first and then in the application's. A key missing
            /// from both makes the application indexer throw, and a value that is not an
            /// IValueConverter comes back as null.
            /// </summary>
            private IValueConverter FindConverter(string key)
            {
                if (root.Resources.TryGetValue(key, out object value))
                {
                    return value as IValueConverter;
                }
                return Application.Current.Resources[key] as IValueConverter;
            }

            /// <summary>
            /// Builds one swipe action as a 50 by 50 frame with corner radius 25, which gives a
            /// round button with the icon centred. StyleId holds the given name.
            /// </summary>
            private static SwipeItemView CreateSwipeItem(string name, EventHandler<EventArgs> invoked, Thickness padding, Color frameColor, Thickness frameMargin, string icon, double iconSize, double iconTranslationY)
            {
                Label iconLabel = new Label
                {
                    Text = icon,
                    TextColor = Color.White,
                    FontFamily = "Icons",
                    FontSize = iconSize,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TranslationY = iconTranslationY
                };

                SwipeItemView item = new SwipeItemView
                {
                    StyleId = name,
                    BackgroundColor = SwipeBackground,
                    Padding = padding,
                    Content = new Frame
                    {
                        WidthRequest = 50,
                        HeightRequest = 50,
                        MinimumHeightRequest = 50,
                        BackgroundColor = frameColor,
                        Padding = new Thickness(0),
                        Margin = frameMargin,
                        VerticalOptions = LayoutOptions.Start,
                        CornerRadius = 25,
                        IsClippedToBounds = true,
                        HasShadow = false,
                        Content = iconLabel
                    }
                };
                // The handler receives this SwipeItemView as sender, which is why Delete and
                // ToggleLike can cast the sender and read its CommandParameter.
                item.Invoked += invoked;
                item.SetBinding(SwipeItemView.CommandParameterProperty, "WorkoutId");
                return item;
            }

            /// <summary>
            /// Every date label binds to the same DateTime property and changes only its format and
            /// font size.
            /// </summary>
            private static Label CreateDateLabel(string format, double fontSize)
            {
                Label label = new Label
                {
                    FontFamily = "AleoLight",
                    FontSize = fontSize,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                label.SetBinding(Label.TextProperty, new Binding("DateTime", stringFormat: format));
                return label;
            }

            private static Label CreateIconLabel(string icon, string visiblePath)
            {
                Label label = new Label
                {
                    Text = icon,
                    FontFamily = "Icons"
                };
                label.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
                return label;
            }

            /// <summary>
            /// The text binding is passed in whole so that callers can add a converter or a format
            /// string. Visibility is bound directly to visiblePath with no converter.
            /// </summary>
            private static Label CreateValueLabel(Binding textBinding, string visiblePath)
            {
                Label label = new Label
                {
                    FontFamily = "Regular",
                    FontSize = 12
                };
                label.SetBinding(Label.TextProperty, textBinding);
                label.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
                return label;
            }
        }
    }
}
