/*
 * Builds the visual tree for one news card in code and returns a new instance on each call. A
 * bordered Frame holds a two-row Grid: the top row is a colored header with an icon, a title and a
 * close glyph, and the bottom row is a ScrollView with the body text. All item data comes from
 * bindings on the inherited BindingContext, by property name: Color, IconUnicode, Title,
 * IsDismissable, Id and Text. Tapping the close glyph calls root.DeleteNews.
 */
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;

namespace dalmedor.Views
{
    public partial class StartPage : ContentPage
    {
        private sealed partial class NewsTemplate
        {
            internal object LoadDataTemplate()
            {
                var card = new Frame
                {
                    CornerRadius = 10f,
                    HeightRequest = 120d,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(10, 0)
                };
                // The border binds to the same Color as the header, so the card's edge matches its
                // header band.
                card.SetBinding(Frame.BorderColorProperty, "Color");

                var layout = new Grid
                {
                    RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*"),
                    RowSpacing = 0d
                };

                var header = new Grid
                {
                    ColumnDefinitions = (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("Auto,*,Auto"),
                    ColumnSpacing = 10d,
                    Padding = new Thickness(10, 5)
                };
                header.SetBinding(VisualElement.BackgroundColorProperty, "Color");

                var icon = new Label
                {
                    FontFamily = "Icons",
                    FontSize = 16,
                    TextColor = new Color(1d, 1d, 1d, 1d),
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Start,
                    Margin = new Thickness(0, 2, 0, 0)
                };
                Grid.SetColumn(icon, 0);
                icon.SetBinding(Label.TextProperty, "IconUnicode");
                // The icon is hidden when IconUnicode is null or empty, so items without an icon
                // show only the title and close glyph.
                icon.SetBinding(VisualElement.IsVisibleProperty, "IconUnicode", BindingMode.Default, new IsNotNullOrEmptyConverter());
                header.Children.Add(icon);

                var title = new Label
                {
                    FontFamily = "Bold",
                    FontSize = 16,
                    TextColor = new Color(1d, 1d, 1d, 1d),
                    VerticalTextAlignment = TextAlignment.Start,
                    MaxLines = 2,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(title, 1);
                title.SetBinding(Label.TextProperty, "Title");
                header.Children.Add(title);

                var close = new Label
                {
                    Text = "\uF057",
                    FontFamily = "Icons",
                    FontSize = 16,
                    TextColor = new Color(1d, 1d, 1d, 1d),
                    Padding = new Thickness(0d),
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 2, 0, 0)
                };
                Grid.SetColumn(close, 2);
                // The close glyph appears only when the bound IsDismissable value is true.
                close.SetBinding(VisualElement.IsVisibleProperty, "IsDismissable");
                var closeTap = new TapGestureRecognizer();
                closeTap.Tapped += root.DeleteNews;
                // The bound Id becomes the gesture's CommandParameter, which reaches the Tapped
                // handler as TappedEventArgs.Parameter. This tells DeleteNews which item was
                // tapped.
                closeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");
                close.GestureRecognizers.Add(closeTap);
                header.Children.Add(close);

                layout.Children.Add(header);

                var scroll = new ScrollView
                {
                    VerticalOptions = LayoutOptions.Start,
                    Padding = new Thickness(0d)
                };
                // Placing the ScrollView in row 1 lets long text scroll inside the fixed-height
                // card instead of stretching it.
                Grid.SetRow(scroll, 1);

                var text = new Label
                {
                    FontSize = 13,
                    Margin = new Thickness(10, 5),
                    LineHeight = 1.2d
                };
                text.SetBinding(Label.TextProperty, "Text");
                scroll.Content = text;

                layout.Children.Add(scroll);

                card.Content = layout;
                return card;
            }
        }
    }
}
