/*
 * Builds, in code, the view for one forum category: a tappable grey header with the category name
 * and an icon, the category's threads stacked below, then a one-unit white separator. The root
 * field ties the template to its page, whose DisplayCategory handler receives header taps, whose
 * resources supply colours and whose LoadThreadTemplate builds each thread row. root must be set
 * before LoadDataTemplate runs, because hooking up the tap handler dereferences it.
 */
namespace dalmedor.Views {
    using Xamarin.Forms;
    
    
    public partial class ForumPage : global::Xamarin.Forms.ContentPage {
        
        private sealed partial class CategoryTemplate {
            internal ForumPage root;

            internal object LoadDataTemplate() {
                var container = new StackLayout {
                    Spacing = 0.0
                };

                var header = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = Color.FromHex("#DDDDDD"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(15.0, 10.0)
                };

                var headerTap = new TapGestureRecognizer();
                headerTap.Tapped += root.DisplayCategory;
                // The parameter binds to the row's Category, so the tap handler is given the
                // category itself rather than the whole row item.
                headerTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Category");
                header.GestureRecognizers.Add(headerTap);

                var nameLabel = new Label {
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                nameLabel.SetBinding(Label.TextProperty, "Category.Name");
                header.Children.Add(nameLabel);

                var arrowLabel = new Label {
                    Text = "\uf105",
                    TextColor = (Color)FindResource("TextMedium"),
                    FontFamily = "Icons",
                    FontSize = 24.0,
                    HorizontalOptions = LayoutOptions.End
                };
                header.Children.Add(arrowLabel);

                container.Children.Add(header);

                var threads = new StackLayout {
                    VerticalOptions = LayoutOptions.Start,
                    Spacing = 0.0
                };
                // Each element of the bound item's Threads becomes one child row, built through
                // the template set just below.
                threads.SetBinding(BindableLayout.ItemsSourceProperty, "Threads");
                var threadTemplate = new ThreadTemplate {
                    root = root
                };
                // The nested template shares root, so every thread row comes from the page's own
                // LoadThreadTemplate.
                BindableLayout.SetItemTemplate(threads, new DataTemplate(threadTemplate.LoadDataTemplate));
                container.Children.Add(threads);

                var separator = new BoxView {
                    BackgroundColor = Color.White,
                    HeightRequest = 1.0,
                    Margin = new Thickness(0.0),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                container.Children.Add(separator);

                return container;
            }

            /// <summary>
            /// A key in the page's resources wins over the same key at application level; if
            /// neither has it, the application dictionary's indexer throws KeyNotFoundException.
            /// </summary>
            private object FindResource(string key) {
                if (root.Resources.TryGetValue(key, out var value)) {
                    return value;
                }
                return Application.Current.Resources[key];
            }

            internal sealed partial class ThreadTemplate {
                internal ForumPage root;
                internal object LoadDataTemplate() => root.LoadThreadTemplate();
            }
        }
    }
}
