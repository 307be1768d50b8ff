using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace dalmedor.Views
{
    public partial class ForumCategoryPage : ContentPage
    {
        private sealed partial class ThreadTemplate
        {
            /// <summary>
            /// Builds one thread row in code. The DataTemplate calls this once per row, so each row
            /// gets its own controls, name scope and gesture recognizers. All bindings resolve
            /// against that row's ForumThread.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Page resources win over application resources. A key missing from both makes the
                // application lookup throw, and the casts at each use throw if the resource has
                // the wrong type.
                object Resource(string key) =>
                    root.Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];

                var view = new ContentView { BackgroundColor = Color.White };

                var container = new Grid
                {
                    Padding = new Thickness(0, 5, 10, 0),
                    RowSpacing = 0,
                    ColumnSpacing = 0
                };
                // Each row gets its own name scope, so registering "Container" in every row does
                // not clash.
                INameScope nameScope = new NameScope();
                NameScope.SetNameScope(view, nameScope);
                nameScope.RegisterName("Container", container);
                if (container.StyleId == null)
                    container.StyleId = "Container";
                // The whole row's opacity follows the item's Opacity value.
                container.SetBinding(VisualElement.OpacityProperty, "Opacity");
                // The layout has two rows and two columns. Row 0 holds an auto-height avatar and
                // content. Row 1 is a 4-unit separator row. The columns are 65 units for the
                // avatar and the rest for the text.
                container.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4) });
                container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65) });
                container.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var userAvatar = new AvatarView
                {
                    TextColor = Color.White,
                    FontFamily = "Light",
                    Color = new Color(0.6, 0.6, 0.6, 1),
                    Size = 50,
                    Margin = new Thickness(0, 2, 0, 3),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Center
                };
                userAvatar.SetBinding(AvatarView.SourceProperty, "LastPost.CreatorUser.ImageSource");
                userAvatar.SetBinding(AvatarView.TextProperty, "LastPost.CreatorUser.Initials");
                var userTap = new TapGestureRecognizer();
                userTap.Tapped += root.ShowUser;
                // ShowUser reads the last poster's id from GestureRecognizers[0], so this
                // recognizer must stay the first on the avatar.
                userTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "LastPost.CreatorUser.Id");
                userAvatar.GestureRecognizers.Add(userTap);
                container.Children.Add(userAvatar);

                var content = new StackLayout
                {
                    Spacing = 4,
                    Padding = new Thickness(0, 0, 5, 5)
                };
                // The content sits in column 1, to the right of the avatar column.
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
                // The star shows only for star members of the last poster. Tapping it opens
                // StarInfo.
                star.SetBinding(VisualElement.IsVisibleProperty, "LastPost.CreatorUser.IsStarMember");
                var starTap = new TapGestureRecognizer();
                starTap.Tapped += root.StarInfo;
                star.GestureRecognizers.Add(starTap);
                header.Children.Add(star);

                var userName = new Label
                {
                    TextColor = (Color)Resource("TextMedium"),
                    FontFamily = "Regular",
                    FontSize = 12,
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalTextAlignment = TextAlignment.Start
                };
                userName.SetBinding(Label.TextProperty, "LastPost.CreatorUser.Name");
                header.Children.Add(userName);

                var lastUpdated = new Label
                {
                    TextColor = (Color)Resource("TextMedium"),
                    FontFamily = "Regular",
                    FontSize = 12,
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                lastUpdated.SetBinding(Label.TextProperty, "LastUpdated", converter: (IValueConverter)Resource("commentTime"));
                header.Children.Add(lastUpdated);

                var subscribed = new Label
                {
                    Text = "\uF004 ",
                    TextColor = (Color)Resource("Primary"),
                    FontFamily = "Icons",
                    FontSize = 13,
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.NoWrap,
                    LineHeight = 1,
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalOptions = LayoutOptions.End
                };
                // The icon shows only when the querying user subscribes to the thread.
                subscribed.SetBinding(VisualElement.IsVisibleProperty, "SubscribedByQueryingUser");
                header.Children.Add(subscribed);

                var commentIcon = new Label
                {
                    Text = "\uF27A ",
                    TextColor = (Color)Resource("TextMedium"),
                    FontFamily = "Icons",
                    FontSize = 13,
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.NoWrap,
                    LineHeight = 1,
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalOptions = LayoutOptions.End
                };
                header.Children.Add(commentIcon);

                var postCount = new Label
                {
                    TextColor = (Color)Resource("TextMedium"),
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

                // Tapping anywhere in this stack opens the thread: the title, category, last post
                // text or image. The avatar and star in the header are outside it and keep their
                // own taps.
                var thread = new StackLayout();
                var threadTap = new TapGestureRecognizer();
                threadTap.Tapped += root.DisplayThread;
                // Binding "." passes the row's whole ForumThread, which DisplayThread reads back
                // from GestureRecognizers[0]. This must stay the first recognizer on this
                // StackLayout.
                threadTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                thread.GestureRecognizers.Add(threadTap);

                var fontByUnread = new BoolToObjectConverter
                {
                    TrueObject = "Bold",
                    FalseObject = "Light"
                };
                var title = new Label
                {
                    FontSize = 14,
                    LineHeight = 0.85,
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                title.SetBinding(Label.TextProperty, "Title", converter: (IValueConverter)Resource("htmlToUnicode"));
                // Unread threads get a bold title and read threads a light one.
                title.SetBinding(Label.FontFamilyProperty, "UnreadByQueryingUser", converter: fontByUnread);
                thread.Children.Add(title);

                var categoryRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 5,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumn(categoryRow, 1);

                var categoryName = new Label
                {
                    FontFamily = "Light",
                    FontSize = 12,
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    LineHeight = 0.85,
                    VerticalTextAlignment = TextAlignment.Start,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                categoryName.SetBinding(Label.TextProperty, "CategoryName", converter: (IValueConverter)Resource("htmlToUnicode"));
                categoryRow.Children.Add(categoryName);
                thread.Children.Add(categoryRow);

                var lastPostText = new Label
                {
                    TextColor = (Color)Resource("TextMedium"),
                    FontFamily = "Regular",
                    FontSize = 13,
                    MaxLines = 2,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                lastPostText.SetBinding(Label.TextProperty, "LastPostText", converter: (IValueConverter)Resource("htmlToUnicode"));
                thread.Children.Add(lastPostText);

                var lastPostImage = new AvatarView
                {
                    Color = new Color(1, 1, 1, 1),
                    BorderColor = (Color)Resource("Border"),
                    Text = "Bilden laddas...",
                    TextColor = new Color(0.843137264251709, 0.843137264251709, 0.843137264251709, 1),
                    FontSize = 24,
                    FontFamily = "Light",
                    CornerRadius = 4,
                    Size = 140,
                    Margin = new Thickness(0, 5, 0, 0)
                };
                lastPostImage.SetBinding(AvatarView.SourceProperty, "LastPostImageUrl");
                // The preview is hidden or shown by stringToBool applied to the same URL. The
                // placeholder text shows until the image loads.
                lastPostImage.SetBinding(VisualElement.IsVisibleProperty, "LastPostImageUrl", converter: (IValueConverter)Resource("stringToBool"));
                thread.Children.Add(lastPostImage);

                content.Children.Add(thread);
                container.Children.Add(content);

                var separator = new BoxView
                {
                    BackgroundColor = (Color)Resource("Border"),
                    HeightRequest = 1,
                    Margin = new Thickness(0, 2, 0, 1),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // The separator spans both columns in row 1, so it also runs under the avatar.
                Grid.SetRow(separator, 1);
                Grid.SetColumnSpan(separator, 2);
                container.Children.Add(separator);

                view.Content = container;
                return view;
            }
        }
    }
}
