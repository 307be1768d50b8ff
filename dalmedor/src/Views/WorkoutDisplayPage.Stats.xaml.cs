/*
 * Builds, in code, the item template for a list of statistics. Each item stacks a light caption
 * bound to Label above a row holding a large single-line value bound to Value and a smaller unit
 * text bound to Unit. The unit's colour and visibility converter come from resources looked up
 * first on the page and then on the application.
 */
using dalmedor.Models;
using dalmedor.ViewModels;
using Syncfusion.SfChart.XForms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace dalmedor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkoutDisplayPage : ContentPage
    {
        private DataTemplate CreateStatTemplate()
        {
            // The factory runs each time an item is created, so the resource lookups below happen
            // per item rather than once.
            return new DataTemplate(() =>
            {
                var item = new StackLayout
                {
                    Spacing = 0,
                    Margin = new Thickness(0, 10)
                };

                var captionLabel = new Label
                {
                    FontFamily = "Light",
                    FontSize = 14,
                    VerticalTextAlignment = TextAlignment.End
                };
                captionLabel.SetBinding(Label.TextProperty, "Label");
                item.Children.Add(captionLabel);

                var valueRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 5
                };

                var valueLabel = new Label
                {
                    FontSize = 22,
                    FontFamily = "Bold",
                    VerticalTextAlignment = TextAlignment.End,
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.NoWrap
                };
                valueLabel.SetBinding(Label.TextProperty, "Value");
                valueRow.Children.Add(valueLabel);

                var unitLabel = new Label
                {
                    TextColor = (Color)FindResource("TextMedium"),
                    FontSize = 14,
                    Margin = new Thickness(0, 2),
                    VerticalTextAlignment = TextAlignment.End
                };
                unitLabel.SetBinding(Label.TextProperty, "Unit");
                // Visibility is bound to Unit through the stringToBool converter, so it is worked
                // out per item from its Unit string.
                unitLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Unit", converter: (IValueConverter)FindResource("stringToBool")));
                valueRow.Children.Add(unitLabel);

                item.Children.Add(valueRow);
                return item;
            });
        }

        /// <summary>
        /// Page resources win over application resources with the same key; null comes back when
        /// neither has it.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
