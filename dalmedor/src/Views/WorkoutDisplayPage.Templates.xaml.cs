/*
 * Builds this page's data templates for workout images, participants, user rows and user tiles.
 * Each template creates its views in code and binds them to properties of the item it is applied
 * to. Row and tile templates share one avatar builder, which sends taps to ShowUser with the
 * item's Id, while image frames send their Url to ShowImageClicked. Colors and converters are
 * looked up in the page's resources first, then in the application's, falling back to
 * Color.Default or null when neither holds the key.
 */
using dalmedor.Helpers;
using dalmedor.Services;
using dalmedor.Tags;
using dalmedor.ViewModels;
using PanCardView;
using SkiaSharp;
using Syncfusion.Licensing;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace dalmedor.Views
{
    public partial class WorkoutDisplayPage : ContentPage
    {
        /// <summary>
        /// The factory lambda runs once per rendered item, so each item gets its own frame, tap
        /// recognizer and image, and nothing is shared between items.
        /// </summary>
        private DataTemplate CreateWorkoutImageTemplate()
        {
            return new DataTemplate(() =>
            {
                var frame = new Frame
                {
                    BorderColor = FindBorderColor(),
                    Padding = new Thickness(0),
                    CornerRadius = 10f,
                    HasShadow = false,
                    IsClippedToBounds = true,
                    HeightRequest = 150
                };

                var tap = new TapGestureRecognizer();
                tap.Tapped += ShowImageClicked;
                // The Url path resolves against the item's binding context, so ShowImageClicked
                // receives that item's Url as the CommandParameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Url");
                frame.GestureRecognizers.Add(tap);

                var image = new Image
                {
                    Aspect = Aspect.AspectFill
                };
                image.SetBinding(Image.SourceProperty, "Url");

                // Because the frame clips to its bounds, the AspectFill image's overflow is cut
                // off and its corners follow the 10-unit corner radius.
                frame.Content = image;
                return frame;
            });
        }

        private DataTemplate CreateParticipantTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    RowSpacing = 0,
                    Margin = new Thickness(0, 5)
                };
                // Two 25-unit rows add up to 50, matching the avatar's Size of 50, which spans
                // both rows in column 0.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // The placeholder text is a single space drawn in the same gray as the fill, so no
                // lettering is visible behind the bound image.
                var avatar = new AvatarView
                {
                    Text = " ",
                    Color = Color.FromRgb(0.6, 0.6, 0.6),
                    TextColor = Color.FromRgb(0.6, 0.6, 0.6),
                    Size = 50
                };
                Grid.SetRowSpan(avatar, 2);
                avatar.SetBinding(AvatarView.SourceProperty, "ImageSource");
                grid.Children.Add(avatar);

                var nameLabel = new Label
                {
                    FontFamily = "Regular",
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(10, 0, 0, 0)
                };
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, "Name");
                grid.Children.Add(nameLabel);

                var distanceLabel = new Label
                {
                    FontFamily = "Icons",
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(10, 0, 0, 0)
                };
                Grid.SetRow(distanceLabel, 1);
                Grid.SetColumn(distanceLabel, 1);
                distanceLabel.SetBinding(Label.TextProperty, "DisplayDistance");
                grid.Children.Add(distanceLabel);

                return grid;
            });
        }

        private DataTemplate CreateUserRowTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    RowSpacing = 0,
                    Margin = new Thickness(0, 5)
                };
                // The double 50 converts implicitly to an absolute GridLength of 50 units,
                // matching the avatar size.
                grid.RowDefinitions.Add(new RowDefinition { Height = 50 });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // A new avatar is built for each item and left in row 0, column 0 by default.
                grid.Children.Add(CreateUserAvatar());

                var nameLabel = new Label
                {
                    FontFamily = "Regular",
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(10, 0, 0, 0)
                };
                Grid.SetColumn(nameLabel, 1);
                // If neither dictionary holds "htmlToUnicode", the converter is null and Name is
                // shown unconverted.
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name", converter: GetResourceConverter("htmlToUnicode")));
                grid.Children.Add(nameLabel);

                return grid;
            });
        }

        private DataTemplate CreateUserTileTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    RowSpacing = 0,
                    Margin = new Thickness(0)
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = 50 });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The single 50-unit column matches the avatar. The label's -5 side margins let
                // the first name use 60 units in all before NoWrap cuts it off.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });

                grid.Children.Add(CreateUserAvatar());

                var firstNameLabel = new Label
                {
                    FontFamily = "Regular",
                    FontSize = 12,
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.NoWrap,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(-5, 5, -5, 15)
                };
                Grid.SetRow(firstNameLabel, 1);
                firstNameLabel.SetBinding(Label.TextProperty, new Binding("FirstName", converter: GetResourceConverter("htmlToUnicode")));
                grid.Children.Add(firstNameLabel);

                return grid;
            });
        }

        /// <summary>
        /// Returns a new avatar on each call, because a view can belong to only one parent.
        /// </summary>
        private AvatarView CreateUserAvatar()
        {
            var avatar = new AvatarView
            {
                Color = Color.FromHex("#999999"),
                TextColor = Color.White,
                FontFamily = "Light",
                Size = 50
            };
            avatar.SetBinding(AvatarView.TextProperty, "Initials");
            avatar.SetBinding(AvatarView.SourceProperty, "ImageSource");

            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += ShowUser;
            // ShowUser receives the tapped item's Id as the CommandParameter.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");
            avatar.GestureRecognizers.Add(tapGesture);

            return avatar;
        }

        /// <summary>
        /// Page resources take priority over application resources for the same key. If the page
        /// holds the key but the value is not a converter, the `as` cast yields null and the
        /// application dictionary is never checked.
        /// </summary>
        private IValueConverter GetResourceConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IValueConverter;

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;

            return null;
        }

        private Color FindBorderColor()
        {
            // Uses the same lookup order as GetResourceConverter, except that a page entry that is
            // not a Color falls through to the application lookup instead of ending the search.
            if (Resources != null && Resources.TryGetValue("Border", out var value) && value is Color pageColor)
                return pageColor;

            if (Application.Current != null && Application.Current.Resources.TryGetValue("Border", out var appValue) && appValue is Color appColor)
                return appColor;

            // Color.Default leaves the frame border at the platform's default color.
            return Color.Default;
        }
    }
}
