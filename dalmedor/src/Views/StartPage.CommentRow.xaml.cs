/*
 * Builds in code the row template that a comment list on the start page uses, in place of markup.
 * CreateCommentTemplate wraps CreateCommentView, which lays out an avatar, the comment text and a
 * footer with author, date and time, all bound to each item's User, Comment and DateTime
 * properties. GetResource supplies converters and colours, checking the page's resources before
 * the application's.
 */
using dalmedor.ViewModels;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    public partial class StartPage : ContentPage
    {
        #region [ Templates ]
        private DataTemplate CreateCommentTemplate()
        {
            // The template calls CreateCommentView each time it needs a view, so every row gets
            // its own control tree and binds to its own item.
            return new DataTemplate(CreateCommentView);
        }

        /// <summary>
        /// Two auto-height rows and two columns: column 0 takes the avatar's width and column 1
        /// takes the rest.
        /// </summary>
        private View CreateCommentView()
        {
            var grid = new Grid
            {
                RowSpacing = 0,
                Margin = new Thickness(0, 10)
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var avatar = new AvatarView
            {
                Color = Color.FromHex("#999999"),
                TextColor = Color.White,
                FontFamily = "Light",
                Size = 33.33,
                VerticalOptions = LayoutOptions.Start
            };
            // The avatar spans both rows in column 0, so the footer in row 1 starts below the
            // comment rather than below the avatar.
            Grid.SetRowSpan(avatar, 2);
            // Binding paths resolve against the row's item, so each item must expose User with
            // Initials, ImageSource and Name.
            avatar.SetBinding(AvatarView.TextProperty, "User.Initials");
            avatar.SetBinding(AvatarView.SourceProperty, "User.ImageSource");
            grid.Children.Add(avatar);

            var commentLabel = new Label();
            Grid.SetColumn(commentLabel, 1);
            // The cast fails at template build time if the htmlToUnicode resource is not an
            // IValueConverter.
            commentLabel.SetBinding(Label.TextProperty, new Binding("Comment", converter: (IValueConverter)GetResource("htmlToUnicode")));
            commentLabel.TextColor = (Color)GetResource("TextMedium");
            commentLabel.FontFamily = "Regular";
            commentLabel.FontSize = 12.5;
            commentLabel.VerticalTextAlignment = TextAlignment.Start;
            commentLabel.Margin = new Thickness(5, 0, 0, 0);
            grid.Children.Add(commentLabel);

            var infoLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0, 5, 10, 0)
            };
            // Placing the footer in row 1 across both columns lets EndAndExpand push it to the
            // row's right edge.
            Grid.SetRow(infoLayout, 1);
            Grid.SetColumnSpan(infoLayout, 2);

            var nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, new Binding("User.Name", converter: (IValueConverter)GetResource("htmlToUnicode")));
            nameLabel.TextColor = Color.FromHex("#666666");
            nameLabel.FontFamily = "Italic";
            nameLabel.FontSize = 12;
            nameLabel.MaxLines = 1;
            nameLabel.LineBreakMode = LineBreakMode.NoWrap;
            nameLabel.Padding = new Thickness(0, 0, 1, 0);
            nameLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
            nameLabel.HorizontalTextAlignment = TextAlignment.End;
            infoLayout.Children.Add(nameLabel);

            var separatorLabel = new Label
            {
                Text = " | ",
                TextColor = Color.FromHex("#333333"),
                FontFamily = "Light",
                FontSize = 12
            };
            infoLayout.Children.Add(separatorLabel);

            var dateLabel = new Label
            {
                TextColor = Color.FromHex("#666666"),
                FontFamily = "Italic",
                FontSize = 12,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.NoWrap
            };
            // The format gives the day without a leading zero, a short month name and a four-digit
            // year, followed by a trailing space before the separator.
            dateLabel.SetBinding(Label.TextProperty, new Binding("DateTime", stringFormat: "{0:d MMM yyyy }"));
            infoLayout.Children.Add(dateLabel);

            var dateTimeSeparatorLabel = new Label
            {
                TextColor = Color.FromHex("#666666"),
                FontFamily = "Italic",
                FontSize = 12
            };
            // The indexer path looks up DateTimeSeparator in the localization manager rather than
            // the row item, so the text follows the manager's change notifications.
            dateTimeSeparatorLabel.SetBinding(Label.TextProperty, new Binding
            {
                Mode = BindingMode.OneWay,
                Path = "[DateTimeSeparator]",
                Source = LocalizationResourceManager.Current
            });
            infoLayout.Children.Add(dateTimeSeparatorLabel);

            var timeLabel = new Label
            {
                TextColor = Color.FromHex("#666666"),
                FontFamily = "Italic",
                FontSize = 12,
                MaxLines = 1,
                LineBreakMode = LineBreakMode.NoWrap
            };
            // The leading space in the format and the trailing space in the date keep the
            // separator apart from the text on either side; HH gives 24-hour time.
            timeLabel.SetBinding(Label.TextProperty, new Binding("DateTime", stringFormat: "{0: HH:mm}"));
            infoLayout.Children.Add(timeLabel);

            grid.Children.Add(infoLayout);
            return grid;
        }

        private object GetResource(string key)
        {
            // Page resources take precedence; if neither dictionary holds the key, the application
            // dictionary's indexer throws.
            return Resources.TryGetValue(key, out var value) ? value : Application.Current.Resources[key];
        }
        #endregion
    }
}
