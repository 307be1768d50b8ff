/*
 * Builds the visual tree for a single forum post row entirely in code and returns it for use as a
 * data template. The outer grid puts the avatar and post body side by side, a footer of actions
 * below them, and a thin rule at the bottom. Nearly every visible value and state is bound to
 * properties of the row's binding context. Taps on the avatar, star, reply reference, image and
 * reply button are routed to handlers on root, while flag and like run commands taken from the
 * post itself. Styling comes from FindResource, which checks root's resources before the
 * application's.
 */
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace dalmedor.Views
{
    public partial class ForumThreadPage : ContentPage
    {
        private sealed partial class PostTemplate
        {
            /// <summary>
            /// Returns object so the caller can hand it to a data template; a new tree is built on
            /// every call, so rows never share controls. The container grid has three rows:
            /// header/body, footer, and a fixed 4-unit strip for the bottom rule. It has two
            /// columns: 65 units for the avatar and the rest for the body.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var view = new ContentView();
                var container = new Grid();

                // Gives the row its own name scope so the grid can be found by the name
                // "Container" inside this row without clashing with other rows built from the same
                // template.
                var nameScope = new NameScope();
                NameScope.SetNameScope(view, nameScope);
                ((INameScope)nameScope).RegisterName("Container", container);
                // A freshly created Grid has no StyleId, so in practice this always sets it to the
                // registered name.
                if (container.StyleId == null)
                {
                    container.StyleId = "Container";
                }

                view.BackgroundColor = Color.White;
                // The 8-unit top padding is offset later by the unread marker's -8 top margin, so
                // that bar reaches the row's top edge.
                container.Padding = new Thickness(2, 8, 2, 0);
                container.RowSpacing = 0;
                container.ColumnSpacing = 0;
                container.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                container.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                container.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4) });
                container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65) });
                container.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // Author avatar
                var avatar = new AvatarView();
                // The avatar has no row or column set, so it sits in row 0, column 0; at size 50
                // it is centred in the 65-unit column. The initials binding supplies the text
                // shown on the grey circle.
                avatar.SetBinding(AvatarView.SourceProperty, new Binding("CreatorUser.Avatar.Url"));
                avatar.SetBinding(AvatarView.TextProperty, new Binding("CreatorUser.Initials"));
                avatar.TextColor = Color.White;
                avatar.FontFamily = "Light";
                avatar.Color = Color.FromHex("#999999");
                avatar.Size = 50;
                avatar.Margin = new Thickness(0, 2, 0, 3);
                avatar.VerticalOptions = LayoutOptions.Start;
                avatar.HorizontalOptions = LayoutOptions.Center;
                var avatarTap = new TapGestureRecognizer();
                avatarTap.Tapped += root.ShowUser;
                // The creator's Id travels as the gesture's CommandParameter, so root.ShowUser can
                // tell which user was tapped.
                avatarTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("CreatorUser.Id"));
                avatar.GestureRecognizers.Add(avatarTap);
                container.Children.Add(avatar);

                // Post body
                var body = new StackLayout
                {
                    Spacing = 4,
                    Padding = new Thickness(0, 0, 10, 5),
                };
                // The body sits in column 1 of row 0 and stacks, from top to bottom: the header,
                // the edited line, the reply reference, a separator, the message with its optional
                // image, and a closing separator.
                Grid.SetColumn(body, 1);

                var header = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 2,
                };

                // The negative left margin of 10 pulls the star toward the avatar column. It is
                // shown only when the creator's IsStarMember binding is true.
                var star = new Image
                {
                    Source = "star.png",
                    Margin = new Thickness(-10, -2, 0, 0),
                    HeightRequest = 20,
                    WidthRequest = 20,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.End,
                };
                star.SetBinding(VisualElement.IsVisibleProperty, new Binding("CreatorUser.IsStarMember"));
                var starTap = new TapGestureRecognizer();
                // The star's gesture binds no CommandParameter, so root.StarInfo gets no post or
                // user value from this row.
                starTap.Tapped += root.StarInfo;
                star.GestureRecognizers.Add(starTap);
                header.Children.Add(star);

                var nameLabel = new Label();
                // The name is passed through the htmlToUnicode resource converter and truncated to
                // one line with an ellipsis, so long names do not push the time label out of the
                // header.
                nameLabel.SetBinding(Label.TextProperty, new Binding("CreatorUser.Name", converter: (IValueConverter)FindResource("htmlToUnicode")));
                nameLabel.TextColor = (Color)FindResource("TextMedium");
                nameLabel.FontSize = 12;
                nameLabel.MaxLines = 1;
                nameLabel.LineBreakMode = LineBreakMode.TailTruncation;
                header.Children.Add(nameLabel);

                var timeLabel = new Label();
                timeLabel.SetBinding(Label.TextProperty, new Binding("CreatedAt", converter: (IValueConverter)FindResource("commentTime")));
                timeLabel.TextColor = (Color)FindResource("TextMedium");
                timeLabel.FontSize = 12;
                timeLabel.MaxLines = 1;
                timeLabel.LineBreakMode = LineBreakMode.NoWrap;
                header.Children.Add(timeLabel);
                body.Children.Add(header);

                var editedLabel = new Label();
                // The converter runs first and stringFormat wraps its result. The line is hidden
                // unless the post's Edited flag is true, regardless of whether EditedAt has a
                // value.
                editedLabel.SetBinding(Label.TextProperty, new Binding("EditedAt", converter: (IValueConverter)FindResource("commentTime"), stringFormat: "Redigerad {0}"));
                editedLabel.TextColor = (Color)FindResource("TextLight");
                editedLabel.FontSize = 12;
                editedLabel.MaxLines = 1;
                editedLabel.LineBreakMode = LineBreakMode.NoWrap;
                editedLabel.Margin = new Thickness(0, -2, 0, 0);
                editedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Edited"));
                body.Children.Add(editedLabel);

                // Reply reference
                var replyInfo = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 6,
                };
                // Visibility of the whole reply reference depends on InReplyToForumPostId passed
                // through IntToBoolConverter.
                replyInfo.SetBinding(VisualElement.IsVisibleProperty, new Binding("InReplyToForumPostId", converter: new Converters.IntToBoolConverter()));
                var replyTap = new TapGestureRecognizer();
                replyTap.Tapped += root.OnScrollToPostClicked;
                // Binding "." passes the whole post object as the parameter, so
                // root.OnScrollToPostClicked receives the post rather than only its reply id.
                replyTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                replyInfo.GestureRecognizers.Add(replyTap);

                var replyLabel = new Label();
                // Shows the raw referenced post id inside the format string, with no converter.
                replyLabel.SetBinding(Label.TextProperty, new Binding("InReplyToForumPostId", stringFormat: "Svar på inlägg # {0}"));
                replyLabel.TextColor = (Color)FindResource("TextLight");
                replyLabel.FontFamily = "Italic";
                replyLabel.FontSize = 12;
                replyLabel.MaxLines = 1;
                replyLabel.LineBreakMode = LineBreakMode.NoWrap;
                replyLabel.Margin = new Thickness(0, -2, 0, 0);
                replyInfo.Children.Add(replyLabel);

                // The glyph is drawn with the "Icons" font family. The -3 top and -6 bottom
                // margins, together with a height of 20, keep the icon from making the one-line
                // reply row taller.
                var replyIcon = new Label
                {
                    Text = "\uF138",
                };
                replyIcon.TextColor = (Color)FindResource("TextLight");
                replyIcon.FontFamily = "Icons";
                replyIcon.FontSize = 16;
                replyIcon.HorizontalOptions = LayoutOptions.Start;
                replyIcon.Margin = new Thickness(0, -3, 0, -6);
                replyIcon.HeightRequest = 20;
                replyInfo.Children.Add(replyIcon);
                body.Children.Add(replyInfo);

                var headerSeparator = new BoxView
                {
                    BackgroundColor = Color.FromHex("#EEEEEE"),
                    HeightRequest = 1,
                    Margin = new Thickness(0, 2, 0, 1),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                body.Children.Add(headerSeparator);

                // Message and picture
                var message = new StackLayout();

                var messageLabel = new Label();
                // The message is bound to FormattedText, not Text, through the linkify resource
                // converter.
                messageLabel.SetBinding(Label.FormattedTextProperty, new Binding("MessageText", converter: (IValueConverter)FindResource("linkify")));
                messageLabel.FontSize = 13;
                message.Children.Add(messageLabel);

                var imageFrame = new Frame();
                imageFrame.BorderColor = (Color)FindResource("Border");
                imageFrame.Padding = new Thickness(0);
                imageFrame.Margin = new Thickness(0, 5, 0, 0);
                imageFrame.CornerRadius = 5;
                imageFrame.HasShadow = false;
                imageFrame.IsClippedToBounds = true;
                imageFrame.HeightRequest = 140;
                // The frame is visible only when PostImage.Url is not null or empty, so posts
                // without a picture take no vertical space.
                imageFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("PostImage.Url", converter: new IsNotNullOrEmptyConverter()));
                var imageTap = new TapGestureRecognizer();
                imageTap.Tapped += root.ShowImageClicked;
                // The image URL itself is the tap parameter for root.ShowImageClicked.
                imageTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("PostImage.Url"));
                imageFrame.GestureRecognizers.Add(imageTap);

                // An AvatarView with corner radius 0 shows the post picture as a square 140 by
                // 140, matching the frame's height request. Its Text acts as the placeholder label
                // on a white background.
                var postImage = new AvatarView();
                postImage.SetBinding(AvatarView.SourceProperty, new Binding("PostImage.Url"));
                postImage.CornerRadius = 0;
                postImage.Color = Color.White;
                postImage.Text = "Bilden laddas...";
                postImage.TextColor = Color.FromHex("#D7D7D7");
                postImage.FontSize = 24;
                postImage.FontFamily = "Light";
                postImage.Size = 140;
                imageFrame.Content = postImage;
                message.Children.Add(imageFrame);
                body.Children.Add(message);

                var bodySeparator = new BoxView
                {
                    BackgroundColor = Color.FromHex("#EEEEEE"),
                    HeightRequest = 1,
                    Margin = new Thickness(0, 5, 0, 1),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                body.Children.Add(bodySeparator);
                // The body is added to the container only after all its children are built. Its
                // column was already set to 1.
                container.Children.Add(body);

                // Footer with post number and actions
                var footer = new Grid
                {
                    ColumnSpacing = 5,
                    Margin = new Thickness(0, 0, 17, 5),
                };
                // The footer occupies row 1 across both columns, so its first 65-unit column lines
                // up under the avatar column. The remaining columns are: a star column for the
                // flag button, then two auto columns for the like area and the reply button.
                Grid.SetRow(footer, 1);
                Grid.SetColumnSpan(footer, 2);
                footer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(24) });
                footer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(65) });
                footer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                footer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                footer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var idLabel = new Label();
                // The post id uses stringFormat only and sits in footer column 0, centred under
                // the avatar.
                idLabel.SetBinding(Label.TextProperty, new Binding("Id", stringFormat: "# {0}"));
                idLabel.TextColor = (Color)FindResource("TextLight");
                idLabel.FontSize = 10;
                idLabel.MaxLines = 1;
                idLabel.LineBreakMode = LineBreakMode.NoWrap;
                idLabel.HorizontalOptions = LayoutOptions.Center;
                idLabel.VerticalOptions = LayoutOptions.Center;
                footer.Children.Add(idLabel);

                var flagButton = new Button
                {
                    Text = "\uF024",
                };
                Grid.SetColumn(flagButton, 1);
                // When FlaggedByQueryingUser is true the glyph uses "Red", otherwise the TextLight
                // resource. The border below switches between "Pink" and "#ccc" the same way.
                var flagTextColor = new BoolToObjectConverter
                {
                    TrueObject = "Red",
                    FalseObject = FindResource("TextLight"),
                };
                flagButton.SetBinding(Button.TextColorProperty, new Binding("FlaggedByQueryingUser", converter: flagTextColor));
                flagButton.FontFamily = "Icons";
                flagButton.FontSize = 11;
                flagButton.BackgroundColor = Color.White;
                var flagBorderColor = new BoolToObjectConverter
                {
                    TrueObject = "Pink",
                    FalseObject = "#ccc",
                };
                flagButton.SetBinding(Button.BorderColorProperty, new Binding("FlaggedByQueryingUser", converter: flagBorderColor));
                flagButton.BorderWidth = 1;
                flagButton.CornerRadius = 12;
                flagButton.Padding = new Thickness(1, 0, 0, 0);
                flagButton.WidthRequest = 24;
                flagButton.HorizontalOptions = LayoutOptions.Start;
                // The flag and like buttons run commands bound from the post itself and pass the
                // post as their parameter, unlike the tap handlers on root.
                flagButton.SetBinding(Button.CommandProperty, new Binding("FlagCommand"));
                flagButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                footer.Children.Add(flagButton);

                // The like button and its count badge share one grid cell so the badge can overlap
                // the button. CenterAndExpand centres the area in its column.
                var likeArea = new Grid
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                };
                Grid.SetColumn(likeArea, 2);

                var likeButton = new Button
                {
                    Text = "\uF164",
                };
                var likeTextColor = new BoolToObjectConverter
                {
                    TrueObject = FindResource("Primary"),
                    FalseObject = FindResource("TextDark"),
                };
                likeButton.SetBinding(Button.TextColorProperty, new Binding("LikedByQueryingUser", converter: likeTextColor));
                likeButton.FontFamily = "Icons";
                likeButton.FontSize = 12;
                likeButton.BackgroundColor = Color.White;
                var likeBorderColor = new BoolToObjectConverter
                {
                    TrueObject = FindResource("Primary"),
                    FalseObject = "#aaa",
                };
                likeButton.SetBinding(Button.BorderColorProperty, new Binding("LikedByQueryingUser", converter: likeBorderColor));
                likeButton.BorderWidth = 0.75;
                likeButton.Padding = new Thickness(3, 2, 2, 3);
                likeButton.CornerRadius = 12;
                likeButton.Margin = new Thickness(0);
                likeButton.HeightRequest = 24;
                likeButton.WidthRequest = 24;
                likeButton.HorizontalOptions = LayoutOptions.End;
                // A liked post tilts the like button by -15 degrees; otherwise it stays at 0. The
                // like button's text and border colours switch between the Primary resource and
                // dark or grey values on the same flag.
                var likeRotation = new BoolToObjectConverter
                {
                    TrueObject = "-15",
                    FalseObject = "0",
                };
                likeButton.SetBinding(VisualElement.RotationProperty, new Binding("LikedByQueryingUser", converter: likeRotation));
                likeButton.SetBinding(Button.CommandProperty, new Binding("LikeCommand"));
                likeButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                likeArea.Children.Add(likeButton);

                var likeBadge = new Frame
                {
                    Padding = new Thickness(4, 0),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    HeightRequest = 14,
                    MinimumWidthRequest = 10,
                    CornerRadius = 7,
                    Margin = new Thickness(18, -4, -18, 4),
                    BackgroundColor = Color.FromHex("#808080"),
                    HasShadow = false,
                    IsClippedToBounds = true,
                };
                // The badge is shown or hidden by LikeCount passed through the intToBool resource
                // converter, while the label inside shows the raw LikeCount.
                likeBadge.SetBinding(VisualElement.IsVisibleProperty, new Binding("LikeCount", converter: (IValueConverter)FindResource("intToBool")));

                var likeCountLabel = new Label();
                likeCountLabel.SetBinding(Label.TextProperty, new Binding("LikeCount"));
                likeCountLabel.TextColor = Color.White;
                likeCountLabel.FontFamily = "Bold";
                likeCountLabel.FontSize = 11;
                likeCountLabel.VerticalTextAlignment = TextAlignment.Center;
                likeCountLabel.HorizontalTextAlignment = TextAlignment.Center;
                likeCountLabel.MaxLines = 1;
                likeCountLabel.LineBreakMode = LineBreakMode.NoWrap;
                likeBadge.Content = likeCountLabel;
                likeArea.Children.Add(likeBadge);
                footer.Children.Add(likeArea);

                var replyButton = new Button
                {
                    Text = "\uF3E5",
                };
                Grid.SetColumn(replyButton, 3);
                replyButton.TextColor = (Color)FindResource("TextDark");
                replyButton.FontFamily = "Icons";
                replyButton.FontSize = 12;
                replyButton.Padding = new Thickness(0, 2, 0, 3);
                replyButton.Margin = new Thickness(16, 0, 0, 0);
                replyButton.HeightRequest = 24;
                replyButton.WidthRequest = 24;
                replyButton.BackgroundColor = Color.White;
                replyButton.BorderColor = Color.FromHex("#AAAAAA");
                replyButton.BorderWidth = 0.75;
                replyButton.CornerRadius = 12;
                replyButton.HorizontalOptions = LayoutOptions.Center;
                // Uses the Clicked event instead of a command. The post bound as CommandParameter
                // is still reachable from the sending button inside root.OnNewForumPostTapped.
                replyButton.Clicked += root.OnNewForumPostTapped;
                replyButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                footer.Children.Add(replyButton);
                container.Children.Add(footer);

                // Unread marker
                var unreadMarker = new BoxView();
                // The 2-unit Primary bar spans all three rows in column 0 and is visible only
                // while IsUnread is true. It is added after the avatar, so it draws above it where
                // they overlap at the left edge.
                Grid.SetRowSpan(unreadMarker, 3);
                unreadMarker.BackgroundColor = (Color)FindResource("Primary");
                unreadMarker.WidthRequest = 2;
                unreadMarker.HorizontalOptions = LayoutOptions.Start;
                unreadMarker.Margin = new Thickness(0, -8, 0, 3);
                unreadMarker.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUnread"));
                container.Children.Add(unreadMarker);

                var bottomLine = new BoxView
                {
                    BackgroundColor = Color.FromHex("#CCCCCC"),
                    HeightRequest = 1,
                    Margin = new Thickness(3, 2, 5, 1),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                // The bottom rule fills the fixed 4-unit third row across both columns and
                // separates this row from the next one in the list.
                Grid.SetRow(bottomLine, 2);
                Grid.SetColumnSpan(bottomLine, 2);
                container.Children.Add(bottomLine);

                // The container becomes the content only after all children are added; the
                // ContentView, which owns the name scope and the white background, is what gets
                // returned.
                view.Content = container;
                return view;
            }

            /// <summary>
            /// Looks up a key in root's own Resources first, so page-level values take priority
            /// over application-wide ones. Otherwise it falls back to the application's dictionary
            /// indexer, which throws for a key found in neither. Callers cast the result directly,
            /// so a resource of the wrong type, such as a non-Color under TextMedium, fails at the
            /// cast while the template is being built.
            /// </summary>
            private object FindResource(string key)
            {
                if (root.Resources != null && root.Resources.TryGetValue(key, out var value))
                {
                    return value;
                }
                return Application.Current.Resources[key];
            }
        }
    }
}
