/*
 * Builds the item template for a carousel on the training plan details page. Each item is a
 * two-row grid: a 120-high media row and an auto-sized text row below it. The bound item's IsVideo
 * flag decides whether a tappable image or a still image with a play button is shown. Converters
 * for the bindings are looked up by key, first in the page's resources and then in the
 * application's.
 */
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    public partial class TrainingPlanDetails : ContentPage
    {
        private DataTemplate CreateImageTemplate()
        {
            // The lambda runs once for each item view the carousel creates, so every control,
            // event handler and converter lookup below happens per item.
            return new DataTemplate(() =>
            {
                // Controls without a Grid.SetRow call stay in row 0 and are layered over each
                // other there.
                var root = new Grid
                {
                    RowSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(120) },
                        new RowDefinition { Height = GridLength.Auto },
                    },
                };

                var imageButton = new ImageButton
                {
                    HeightRequest = 120,
                    CornerRadius = 0,
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(10, 0),
                };
                imageButton.SetBinding(ImageButton.SourceProperty, new Binding("ImageUrl"));
                // This binding and the one on the plain image below both use IsVideo, so only one
                // of the two appears. Picture items get the tappable button; video items get a
                // black-backed still with the play button on top.
                imageButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVideo", converter: FindConverter("notBool")));
                imageButton.Clicked += OnImageClicked;
                // The click handler receives the item's ImageUrl through CommandParameter.
                imageButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("ImageUrl"));
                root.Children.Add(imageButton);

                var image = new Image
                {
                    HeightRequest = 120,
                    Aspect = Aspect.AspectFit,
                    BackgroundColor = Color.Black,
                };
                image.SetBinding(Image.SourceProperty, new Binding("ImageUrl"));
                image.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVideo"));
                root.Children.Add(image);

                // End alignment on both axes pins the caption to the bottom-right corner of the
                // media row.
                var caption = new Label
                {
                    TextColor = new Color(1, 1, 1, 1),
                    BackgroundColor = new Color(0.6, 0.6, 0.6, 0.2),
                    FontSize = 10,
                    Padding = new Thickness(5, 0, 5, 2),
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.End,
                };
                caption.SetBinding(Label.TextProperty, new Binding("Caption"));
                caption.SetValue(ShadowEffect.ColorProperty, new Color(0, 0, 0, 1));
                caption.SetValue(ShadowEffect.RadiusProperty, 2d);
                caption.SetValue(ShadowEffect.OpacityProperty, 1d);
                // Visibility depends on whatever converter is stored under "stringToBool". If none
                // is found, the binding is created with no converter.
                caption.SetBinding(VisualElement.IsVisibleProperty, new Binding("Caption", converter: FindConverter("stringToBool")));
                root.Children.Add(caption);

                var text = new Label
                {
                    FontSize = 12,
                    Margin = new Thickness(20, 5),
                };
                // This is the only control placed in row 1.
                Grid.SetRow(text, 1);
                text.SetBinding(Label.TextProperty, new Binding("Text"));
                text.SetDynamicResource(Label.TextColorProperty, "TextMedium");
                text.SetBinding(VisualElement.IsVisibleProperty, new Binding("Text", converter: FindConverter("stringToBool")));
                root.Children.Add(text);

                var playButton = new Button
                {
                    ImageSource = ImageSource.FromFile("play_white.png"),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                };
                playButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVideo"));
                playButton.Clicked += PlayVideo;
                // PlayVideo receives the item's Link through CommandParameter.
                playButton.SetBinding(Button.CommandParameterProperty, new Binding("Link"));
                root.Children.Add(playButton);

                return root;
            });
        }

        /// <summary>
        /// Page resources are searched before application resources, so a page entry wins over an
        /// app entry with the same key. Returns null when the key is absent or its value is not an
        /// IValueConverter.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IValueConverter;
            // The null check on Application.Current skips the fallback when no application
            // instance exists.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }
    }
}
