/*
 * Builds, in code, the item templates for the calendar page's training list. The outer template
 * from CreateTodaysTrainingTemplate renders one day's block: a heading coloured by IsToday above a
 * CollectionView of that day's SubEntities. Each of those rows comes from CreateSubEntityTemplate.
 * A row shows a status avatar, a title, optional distance and duration ranges, a done badge and a
 * more-options button, all bound to fields of the row's item. Taps on the row and clicks on its
 * button go to the page's TrainingPlanDetailsClicked and TrainingPlanMenuClicked handlers, and the
 * sender's bound CommandParameter carries the row's identity.
 */
namespace dalmedor.Views
{
    using dalmedor.Models;
    using Week = dalmedor.Models.TrainingPlans.PersonalTrainingPlanEntity;
    using BoolToObjectConverter = Xamarin.CommunityToolkit.Converters.BoolToObjectConverter;
    using dalmedor.ViewModels;
    using Xamarin.CommunityToolkit.UI.Views;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarPage : ContentPage
    {
        /// <summary>
        /// Resource keys in this template are read from the page's own Resources dictionary, not
        /// through FindStaticResource, so a key defined only at application level is not found by
        /// these lookups.
        /// </summary>
        DataTemplate CreateSubEntityTemplate()
        {
            // InitializeComponent must run first: it loads the page resources that the template
            // looks up by key ("metersToKm", "secondsToTimeString", "intToBool",
            // "InputBorderColor").
            // The template builds a fresh control tree for every row it realises; each row is a
            // stack of the separator line above the content grid.
            return new DataTemplate(() =>
            {
                // One 50-unit row with a star column for the content and a fixed 30-unit column
                // for the menu button. Children added without Grid.SetColumn land in column 0, row
                // 0, so the content stack and the badge below overlap there.
                Grid grid = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 10,
                    Margin = new Thickness(10, 5),
                };

                // Define the Row & column format and heights
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("30") });
                grid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("50") });

                //The Column & Row content --- Start ---
                StackLayout stackLayoutMain = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 10,
                };

                var gesture = new TapGestureRecognizer();
                gesture.Tapped += this.TrainingPlanDetailsClicked;
                // The tap's CommandParameter carries only the plan entity id, whereas the menu
                // button below passes the whole item.
                gesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(Week.TrainingPlanEntityId)));

                stackLayoutMain.GestureRecognizers.Add(gesture);

                AvatarView avatarCurrentWeekStatus = new AvatarView()
                {
                    TextColor = new Color(1, 1, 1, 1),
                    FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("24"),
                    FontFamily = "Icons",
                    Size = 50,
                    HeightRequest = 50,
                    MinimumHeightRequest = 50,
                    MinimumWidthRequest = 50,
                };

                avatarCurrentWeekStatus.SetBinding(AvatarView.TextProperty, new Binding(nameof(Week.IconUnicode)));
                avatarCurrentWeekStatus.SetBinding(AvatarView.ColorProperty, new Binding(nameof(Week.IconColor)));

                StackLayout stackLayoutDescription = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center
                };

                Label labelWeekTitle = new Label
                {
                    FontFamily = "Bold"
                };
                labelWeekTitle.SetBinding(Label.TextProperty, new Binding(nameof(Week.Title)));

                stackLayoutDescription.Children.Add(labelWeekTitle);

                // distance/duration section
                var stackDistanceDurartion = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Center
                };
                stackDistanceDurartion.SetBinding(StackLayout.IsVisibleProperty, new Binding(nameof(Week.HasDistanceOrDuration)));

                Label lblWeekDistanceFrom = new Label();
                // The 'as IValueConverter' cast yields null when the resource is not a converter,
                // and the binding then has no converter.
                lblWeekDistanceFrom.SetBinding(Label.TextProperty, new Binding(nameof(Week.DistanceFrom), converter: (Resources["metersToKm"] as IValueConverter)));
                lblWeekDistanceFrom.SetBinding(Label.IsVisibleProperty, new Binding(nameof(Week.DistanceFrom)));
                stackDistanceDurartion.Children.Add(lblWeekDistanceFrom);

                Label lblWeekDistanceTo = new Label();
                // The dash prefix in the format joins the pair into a range. For example, if the
                // converter yields "5" and "8", the labels read "5" and "–8", shown side by side
                // as 5–8 because the stack's Spacing is 0.
                lblWeekDistanceTo.SetBinding(Label.TextProperty, new Binding(nameof(Week.DistanceTo), converter: (Resources["metersToKm"] as IValueConverter), stringFormat: "–{0}"));
                lblWeekDistanceTo.SetBinding(Label.IsVisibleProperty, new Binding(nameof(Week.DistanceTo)));
                stackDistanceDurartion.Children.Add(lblWeekDistanceTo);

                var separator = new Label
                {
                    Text = " / ",
                };
                // Shown only when both halves exist, so " / " never trails a lone distance or
                // duration. The whole stack is hidden through HasDistanceOrDuration when neither
                // exists.
                separator.SetBinding(Label.IsVisibleProperty, new Binding(nameof(Week.HasDistanceAndDuration)));
                stackDistanceDurartion.Children.Add(separator);

                Label lblWeekDurationFrom = new Label();
                lblWeekDurationFrom.SetBinding(Label.TextProperty, new Binding(nameof(Week.DurationFrom), converter: (Resources["secondsToTimeString"] as IValueConverter)));
                lblWeekDurationFrom.SetBinding(Label.IsVisibleProperty, new Binding(nameof(Week.DurationFrom)));
                stackDistanceDurartion.Children.Add(lblWeekDurationFrom);

                Label lblWeekDurationTo = new Label();
                lblWeekDurationTo.SetBinding(Label.TextProperty, new Binding(nameof(Week.DurationTo), converter: (Resources["secondsToTimeString"] as IValueConverter), stringFormat: "–{0}"));
                lblWeekDurationTo.SetBinding(Label.IsVisibleProperty, new Binding(nameof(Week.DurationTo)));
                stackDistanceDurartion.Children.Add(lblWeekDurationTo);

                stackLayoutDescription.Children.Add(stackDistanceDurartion);

                stackLayoutMain.Children.Add(avatarCurrentWeekStatus);
                stackLayoutMain.Children.Add(stackLayoutDescription);

                //add the stacklayout to the grid col0 row0
                grid.Children.Add(stackLayoutMain);

                // Button for the display of more option menu
                Button buttontrainingPlanMenu = new Button
                {
                    TextColor = (Color)Application.Current.Resources["Primary"],
                    Text = "\uF141",
                    FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("28"),
                    FontFamily = "Icons",
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    CornerRadius = 0
                };

                // Column 1 is the fixed 30-unit column, and the button fills it for the row's full
                // 50-unit height.
                Grid.SetColumn(buttontrainingPlanMenu, 1);
                buttontrainingPlanMenu.SetBinding(Button.IsVisibleProperty, new Binding(nameof(Week.IsMoreMenuVisible)));
                buttontrainingPlanMenu.Clicked += this.TrainingPlanMenuClicked;
                // Binding to "." passes the row's whole item to the click handler, not just an id.
                buttontrainingPlanMenu.SetBinding(Button.CommandParameterProperty, new Binding("."));
                grid.Children.Add(buttontrainingPlanMenu);

                // Define the badge layout 
                AvatarView avatarView = new AvatarView()
                {
                    Text = "\uF058",
                    FontFamily = "Icons",
                    FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("18"),
                    Color = new Color(1, 1, 1, 1),
                    Size = 20,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(35, 0, 0, 0),
                };

                // The badge sits in column 0 with Start alignment and a 35-unit left margin, so
                // its 20-unit circle spans x 35–55 at the top and overlaps the right edge of the
                // 50-unit status avatar. Its glyph takes the item's IconColor while its fill stays
                // white, the reverse of the status avatar, and it shows only when IsDone.
                avatarView.SetBinding(AvatarView.TextColorProperty, new Binding(nameof(Week.IconColor)));
                avatarView.SetBinding(AvatarView.IsVisibleProperty, new Binding(nameof(Week.IsDone)));
                grid.Children.Add(avatarView);

                // Create a separator line shown depending on the sort order
                BoxView tag = new BoxView
                {
                    BackgroundColor = (Color)Resources["InputBorderColor"],
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0, 7)
                };

                // Whether a line appears above the row depends on how the intToBool converter maps
                // SortOrder. The line is a sibling of the grid, so hiding it also drops its height
                // and its 7-unit vertical margins from the layout.
                tag.SetBinding(BoxView.IsVisibleProperty, new Binding(nameof(Week.SortOrder), converter: (Resources["intToBool"] as IValueConverter)));

                var parentStackLayout = new StackLayout
                {
                    Spacing = 0
                };

                // Add separator and grid to the parent stacklayout
                parentStackLayout.Children.Add(tag);
                parentStackLayout.Children.Add(grid);

                return parentStackLayout;
            });
        }

        /// <summary>
        /// Resolves a key from the page dictionary first and falls back to the application
        /// dictionary. The application indexer throws when the key is in neither dictionary. The
        /// null check keeps the page lookup from failing when the page has no dictionary.
        /// </summary>
        object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Returns the template for one day's block. Its binding paths (IsToday,
        /// TodaysTrainingHeadingText, SubEntities, TodaysTrainingHeight) resolve against that
        /// block's data item.
        /// </summary>
        DataTemplate CreateTodaysTrainingTemplate()
        {
            return new DataTemplate(() =>
            {
                var container = new ContentView
                {
                    Margin = new Thickness(0)
                };

                var stack = new StackLayout
                {
                    Spacing = 0
                };
                // The block background switches between two fixed colour strings by IsToday, and
                // the heading below uses a second pair keyed on the same flag.
                stack.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("IsToday", converter: new BoolToObjectConverter { TrueObject = "#fcfcff", FalseObject = "#f0f0f0" }));

                var heading = new Label();
                heading.SetBinding(Label.TextProperty, "TodaysTrainingHeadingText");
                // The TextColor set on the element overrides any text colour in the ProgramHeading
                // style, since local values take precedence over style setters.
                heading.Style = (Style)FindStaticResource("ProgramHeading");
                heading.TextColor = Color.White;
                heading.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("IsToday", converter: new BoolToObjectConverter { TrueObject = "#666", FalseObject = "#999" }));
                heading.Padding = new Thickness(0, 3, 0, 5);
                // Negative margins on the left, top and right extend the heading 1 unit past the
                // stack's edges. The 2-unit bottom margin separates it from the list.
                heading.Margin = new Thickness(-1, -1, -1, 2);
                stack.Children.Add(heading);

                var subEntities = new CollectionView();
                subEntities.SetBinding(ItemsView.ItemsSourceProperty, "SubEntities");
                // The list's height comes from the bound TodaysTrainingHeight value rather than
                // from measuring its rows.
                subEntities.SetBinding(VisualElement.HeightRequestProperty, "TodaysTrainingHeight");
                subEntities.Margin = new Thickness(0, 5);
                // CreateSubEntityTemplate is called inside this factory, so each realised day
                // block builds its own row template rather than sharing one.
                subEntities.ItemTemplate = CreateSubEntityTemplate();
                stack.Children.Add(subEntities);

                container.Content = stack;
                return container;
            });
        }
    }
}
