/*
 * Builds the visual tree for one forum thread row entirely in code, with no XAML. The row is a
 * two-column grid: the last post's creator avatar sits on the left, and the right holds a header
 * line, a tappable thread area and an optional image preview, with a one-unit separator row below.
 * Every binding uses a path relative to the row's BindingContext, so the returned view only shows
 * data once a thread item is assigned to it. Colours, converters and fonts come through
 * GetResource, which looks first in the page's resources and then in the application's.
 */
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace dalmedor.Views
{
    public partial class ForumPage : ContentPage
    {
        /// <summary>
        /// Each call creates a fresh, unshared set of views, which fits the Func&lt;object&gt;
        /// factory shape a DataTemplate constructor accepts. Taps are routed to the page's
        /// ShowUser, StarInfo and DisplayThread handlers.
        /// </summary>
        private object LoadThreadTemplate()
        {
            var container = new Grid
            {
                StyleId = "Container",
                Padding = new Thickness(0, 5, 0, 0),
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            // Row 0 sizes to the avatar and content, and row 1 is reserved for the separator line.
            container.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            // The 65-unit first column leaves room around the 50-unit avatar, and the star column
            // takes all remaining width.
            container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65) });
            container.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // No Grid.SetRow or SetColumn call is made for the avatar, so it takes the defaults of
            // row 0, column 0.
            var creatorAvatar = new AvatarView
            {
                TextColor = Color.White,
                FontFamily = "Light",
                Color = Color.FromRgb(153, 153, 153),
                Size = 50,
                Margin = new Thickness(0, 2, 0, 3),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center
            };
            // The image and the initials both come from the last post's creator, not from the
            // thread's starter.
            creatorAvatar.SetBinding(AvatarView.SourceProperty, "LastPost.CreatorUser.ImageSource");
            creatorAvatar.SetBinding(AvatarView.TextProperty, "LastPost.CreatorUser.Initials");
            var showUserTap = new TapGestureRecognizer();
            showUserTap.Tapped += ShowUser;
            // The bound CommandParameter reaches ShowUser through TappedEventArgs.Parameter, so
            // the handler receives that creator's Id.
            showUserTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "LastPost.CreatorUser.Id");
            creatorAvatar.GestureRecognizers.Add(showUserTap);
            container.Children.Add(creatorAvatar);

            var content = new StackLayout
            {
                Spacing = 4,
                Padding = new Thickness(0, 0, 10, 7)
            };
            // The content stack goes in column 1. Its right and bottom padding keep the text clear
            // of the edge and of the separator.
            Grid.SetColumn(content, 1);

            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 3
            };

            var star = new Image
            {
                Source = "star.png",
                Margin = new Thickness(-10, -2, 0, 0),
                HeightRequest = 20,
                WidthRequest = 20,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End
            };
            // The star is hidden unless the last post's creator is a star member.
            star.SetBinding(VisualElement.IsVisibleProperty, "LastPost.CreatorUser.IsStarMember");
            var starTap = new TapGestureRecognizer();
            // This recognizer has no CommandParameter, so StarInfo gets no per-row data through
            // it.
            starTap.Tapped += StarInfo;
            star.GestureRecognizers.Add(starTap);
            header.Children.Add(star);

            var creatorName = new Label
            {
                TextColor = (Color)GetResource("TextMedium"),
                FontFamily = "Regular",
                FontSize = 12,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Start
            };
            creatorName.SetBinding(Label.TextProperty, "LastPost.CreatorUser.Name");
            header.Children.Add(creatorName);

            var lastUpdated = new Label
            {
                TextColor = (Color)GetResource("TextMedium"),
                FontFamily = "Regular",
                FontSize = 12,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            // The raw LastUpdated value is turned into display text by the "commentTime" converter
            // resource.
            lastUpdated.SetBinding(Label.TextProperty, new Binding("LastUpdated", converter: (IValueConverter)GetResource("commentTime")));
            header.Children.Add(lastUpdated);

            var subscribedIcon = new Label
            {
                Text = "\uF004 ",
                TextColor = (Color)GetResource("Primary"),
                FontFamily = "Icons",
                FontSize = 13,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.NoWrap,
                LineHeight = 1,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.End
            };
            // The icon is shown only while SubscribedByQueryingUser is true.
            subscribedIcon.SetBinding(VisualElement.IsVisibleProperty, "SubscribedByQueryingUser");
            header.Children.Add(subscribedIcon);

            var postCountIcon = new Label
            {
                Text = "\uF27A ",
                TextColor = (Color)GetResource("TextMedium"),
                FontFamily = "Icons",
                FontSize = 13,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.NoWrap,
                LineHeight = 1,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.End
            };
            // This icon has no bindings, so it shows on every row next to the count.
            header.Children.Add(postCountIcon);

            var postCount = new Label
            {
                TextColor = (Color)GetResource("TextMedium"),
                FontSize = 13,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.NoWrap,
                LineHeight = 0.85,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.End
            };
            postCount.SetBinding(Label.TextProperty, "PostCount");
            header.Children.Add(postCount);

            content.Children.Add(header);

            var thread = new StackLayout();
            var threadTap = new TapGestureRecognizer();
            threadTap.Tapped += DisplayThread;
            // The "." path binds the whole thread item itself, so DisplayThread receives the row's
            // data object as the tap parameter.
            threadTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            // The tap target is the thread stack (title, category, last-post text and image), not
            // the header or the avatar.
            thread.GestureRecognizers.Add(threadTap);

            var title = new Label
            {
                FontSize = 14,
                LineHeight = 0.85,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The title, category and last-post text all pass through the "htmlToUnicode"
            // converter before display.
            title.SetBinding(Label.TextProperty, new Binding("Title", converter: (IValueConverter)GetResource("htmlToUnicode")));
            var unreadFont = new BoolToObjectConverter
            {
                TrueObject = "Bold",
                FalseObject = "Light"
            };
            // The font family follows the unread flag. For example, UnreadByQueryingUser = true
            // gives "Bold" and false gives "Light", so unread threads stand out.
            title.SetBinding(Label.FontFamilyProperty, new Binding("UnreadByQueryingUser", converter: unreadFont));
            thread.Children.Add(title);

            var categoryRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetColumn(categoryRow, 1);

            var category = new Label
            {
                FontFamily = "Light",
                FontSize = 12,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.TailTruncation,
                LineHeight = 0.85,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            category.SetBinding(Label.TextProperty, new Binding("CategoryName", converter: (IValueConverter)GetResource("htmlToUnicode")));
            categoryRow.Children.Add(category);
            thread.Children.Add(categoryRow);

            var lastPostText = new Label
            {
                TextColor = (Color)GetResource("TextMedium"),
                FontFamily = "Regular",
                FontSize = 13,
                MaxLines = 2,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            lastPostText.SetBinding(Label.TextProperty, new Binding("LastPostText", converter: (IValueConverter)GetResource("htmlToUnicode")));
            thread.Children.Add(lastPostText);

            // The AvatarView shows the fixed Text and the white fill until its Source has an image
            // to draw, giving a 140-unit box with 4-unit rounded corners.
            var lastPostImage = new AvatarView
            {
                Color = Color.White,
                BorderColor = (Color)GetResource("Border"),
                Text = "Bilden laddas...",
                TextColor = Color.FromRgb(215, 215, 215),
                FontSize = 24,
                FontFamily = "Light",
                CornerRadius = 4,
                Size = 140,
                Margin = new Thickness(0, 5, 0, 0)
            };
            lastPostImage.SetBinding(AvatarView.SourceProperty, "LastPostImageUrl");
            // Visibility depends on the "stringToBool" converter's result for LastPostImageUrl, so
            // a thread without an image URL can have no empty box.
            lastPostImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("LastPostImageUrl", converter: (IValueConverter)GetResource("stringToBool")));
            thread.Children.Add(lastPostImage);

            content.Children.Add(thread);
            container.Children.Add(content);

            var separator = new BoxView
            {
                BackgroundColor = (Color)GetResource("Border"),
                HeightRequest = 1,
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Placing the separator in row 1 and spanning both columns draws the line under the
            // avatar as well as the text.
            Grid.SetRow(separator, 1);
            Grid.SetColumnSpan(separator, 2);
            container.Children.Add(separator);

            // The grid is wrapped in a white ContentView so each row has a solid background.
            return new ContentView
            {
                BackgroundColor = Color.White,
                Content = container
            };
        }

        /// <summary>
        /// Looks up a resource by key, checking the page's dictionary before the application's, so
        /// a page entry overrides an application one with the same key.
        /// </summary>
        private object GetResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Falls back to application-wide resources when the page has none for the key.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // The callers cast results to Color and IValueConverter. Color is a struct, so a null
            // here makes the (Color) casts throw, which means every colour key used above must
            // resolve.
            return null;
        }
    }
}
