/*
 * Registers a data template in the page's resources under the key "dataTemplate", built in code
 * rather than XAML. For each bound item the template builds a vertical stack: an organization
 * banner shown only when the item's IsNewOrg is true, a tappable two-row grid with the program
 * name, a detail line and a caret glyph, and a one-unit border line. Every view reads its content
 * through bindings to the item's properties. Taps are handled by ProgramTapped, which receives the
 * item's Id. LoadDataTemplate must run before anything looks up the key.
 */
using dalmedor.Services;
using dalmedor.ViewModels;
using Syncfusion.SfChart.XForms;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;

namespace dalmedor.Views
{
    public partial class TrainingPlans : ContentPage
    {
        /// <summary>
        /// Adds the template once, under a fixed key; a second call would try to add the same key
        /// to the page's Resources again.
        /// </summary>
        void LoadDataTemplate()
        {
            // The factory lambda runs once per rendered item, so each item gets its own views,
            // gesture recognizer and converter instances.
            Resources.Add(
                    "dataTemplate",
                    new DataTemplate(() =>
                    {
                        var logo = new Image()
                        {
                            HeightRequest = 50,
                            Margin = new Thickness(5),
                            Aspect = Aspect.AspectFit,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                        };
                        // The logo image comes from the item's LogoUrl and is scaled with
                        // AspectFit to fit a 50-unit height.
                        logo.SetBinding(Image.SourceProperty, new Binding("LogoUrl"));

                        var orgName = new Label()
                        {
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            FontSize = 12,
                            FontFamily = "Light",
                            Margin = new Thickness(0,0,0,10),
                        };
                        orgName.SetBinding(Label.TextProperty, new Binding("OrgName"));

                        var header = new StackLayout()
                        {
                            BackgroundColor = new Color(247f / 255, 247f / 255, 247f / 255),
                            Children =
                            {
                                new Label()
                                {
                                    Text = "Följande program presenteras i samarbete med",
                                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                                    FontFamily = "Light",
                                    FontSize = 14,
                                    Margin = new Thickness(0,10,0,0),

                                },
                                logo,
                                orgName,
                            }
                        };
                        // The whole banner (fixed intro text, logo and organization name) is
                        // hidden unless IsNewOrg is true, so items with a false value show no
                        // banner.
                        header.SetBinding(StackLayout.IsVisibleProperty, new Binding("IsNewOrg"));


                        // Two auto-height rows hold the name and the detail line. The star column
                        // takes the remaining width for text, and the fixed 36-unit column holds
                        // the caret.
                        var program = new Grid()
                        {
                            ColumnSpacing = 0,
                            RowSpacing = 2,
                            Padding = new Thickness(15,10),
                            RowDefinitions =
                            {
                                    new RowDefinition { Height=GridLength.Auto},
                                    new RowDefinition { Height=GridLength.Auto},
                            },
                            ColumnDefinitions =
                            {
                                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                                new ColumnDefinition { Width = new GridLength(36) },

                            }
                        };

                        var tap = new TapGestureRecognizer();
                        tap.Tapped += ProgramTapped;
                        // The item's Id is bound to CommandParameter, and the Tapped event passes
                        // it to ProgramTapped in the event args' Parameter, so the handler can
                        // tell which program was tapped.
                        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty,new Binding("Id"));
                        program.GestureRecognizers.Add(tap);


                        var name = new Label()
                        {
                            FontFamily = "Bold",
                            FontSize = 16,
                            VerticalTextAlignment = TextAlignment.Center,
                            VerticalOptions=LayoutOptions.CenterAndExpand,
                        };
                        name.SetBinding(Label.TextProperty, new Binding("Name"));
                        program.Children.Add(name, 0, 0);


                        var distance = new Label()
                        {
                            FontFamily = "Light",
                            FontSize = 14,
                        };
                        distance.SetBinding(Label.TextProperty, new Binding("DisplayDistance"));

                        var time = new Label()
                        {
                            FontFamily = "Light",
                            FontSize = 14,
                        };
                        // The format string prepends a fixed prefix to the value, so a DisplayTime
                        // of "45" is shown as " under 45". The leading space separates it from the
                        // distance text, because the detail stack uses a spacing of 1.
                        time.SetBinding(Label.TextProperty, new Binding("DisplayTime", stringFormat: " under {0}"));
                        // Hiding the label when DisplayTime is null or empty keeps the prefix from
                        // appearing alone. The duration label below follows the same pattern for
                        // DisplayDuration.
                        time.SetBinding(Label.IsVisibleProperty, new Binding("DisplayTime", converter: new IsNotNullOrEmptyConverter()));

                        var duration = new Label()
                        {
                            FontFamily = "Light",
                            FontSize = 14,
                        };
                        duration.SetBinding(Label.TextProperty, new Binding("DisplayDuration", stringFormat: " på {0}"));
                        duration.SetBinding(Label.IsVisibleProperty, new Binding("DisplayDuration", converter: new IsNotNullOrEmptyConverter()));

                        var details = new StackLayout()
                        {
                            Orientation = StackOrientation.Horizontal,
                            Spacing = 1,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                              Children =
                            {
                                distance,
                                time,
                                duration,
                            }
                        };
                        // When HasDistance is false, the whole detail line is hidden, leaving the
                        // grid's second auto row empty.
                        details.SetBinding(StackLayout.IsVisibleProperty, new Binding("HasDistance"));

                        var caret = new Label()
                        {
                            Text = "\uF105",
                            TextColor = (Color)App.Current.Resources["PrimaryNavBar"],
                            FontFamily = "Icons",
                            FontSize = 40,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.End,
                        };
                        program.Children.Add(caret, 1, 0);
                        // The converter returns "1" when HasDistance is false and "2" when it is
                        // true. With details present, the caret therefore spans both rows and
                        // stays centered beside the name and detail line. Without them, it sits in
                        // the first row only.
                        caret.SetBinding(Grid.RowSpanProperty, new Binding("HasDistance", converter: new BoolToObjectConverter() { FalseObject = "1", TrueObject = "2" }));

                         program.Children.Add(details,0,1);

                        // A 1-unit-high bar, colored from the app's "Border" resource, that
                        // separates one item from the next.
                        var border = new BoxView()
                        {
                            BackgroundColor = (Color)App.Current.Resources["Border"],
                            VerticalOptions = LayoutOptions.End,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            HeightRequest = 1,
                        };


                        // Spacing is zero so the banner, program grid and border line stack with
                        // no gaps between them.
                        var root = new StackLayout()
                        {
                            Spacing = 0,
                            Children =
                            {
                                header,
                                program,
                                border
                            }
                        };

                        return root;
                    })
                );
        }
    }
}
