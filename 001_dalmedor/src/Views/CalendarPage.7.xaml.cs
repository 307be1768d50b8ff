using System;
using Xamarin.Forms;
using dalmedor.Converters;
using dalmedor.Models.UI;
using dalmedor.Views.Controls;
using dalmedor.ViewModels;
using System.Collections.Generic;
using dalmedor.Utils;
using dalmedor.Models.Training;
using Dalmedor.Services;
using System.Diagnostics;
using BoolToObjectConverter = Xamarin.CommunityToolkit.Converters.BoolToObjectConverter;

namespace dalmedor.Views
{
    [QueryProperty(nameof(DalmedorUserId), "dalmedorUserId")]
    public partial class CalendarPage : ContentPage
    {
        UIColorConverter colorConverter;
        CalendarViewModel viewModel;
        ReadingService readingService;
        public CalendarPage()
        {
            InitializeComponent();
            viewModel = new CalendarViewModel();
            BindingContext = viewModel;
            colorConverter = new UIColorConverter();
            readingService = new ReadingService();
        }

        private void CalendarControl_FingerMoved(object sender, CalendarControl.CalendarFingerMovedEventArgs e)
        {
            try
            {
                // The label is set from the date that was selected before the swipe, since it is
                // read before SelectedDate is updated on the next line.
                FingerMovedLbl.Text = SelectedView.SelectedDate.ToStandardString("dd MMM yyyy");
                SelectedView.SelectedDate = e.SwipedToDate.Value;
                calendarModel.SelectedDate = SelectedView.SelectedDate;
                // Clearing first keeps workouts from the previous day from mixing with the ones
                // added below.
                viewModel.Workouts.Clear();
                // TodaysEntities is read only after calendarModel.SelectedDate is set, so it holds
                // the entries for the new day rather than the previous one.
                List<ManualReading> Entities = calendarModel.TodaysEntities;
                foreach (var entry in Entities)
                {
                    // Only running, strength and cross training entities get a sport name from the
                    // user; any other kind is added with its Sport unchanged.
                    switch (entry.ToEntity())
                    {
                        case Running runSession:
                            runSession.Sport = readingService.dalmedorUser.RunningSportName;
                            break;
                        case StrengthTraining strengthSession:
                            strengthSession.Sport = readingService.dalmedorUser.StrengthTrainingSportName;
                            break;
                        case CrossTraining crossSession:
                            crossSession.Sport = readingService.dalmedorUser.CrossTrainingSportName;
                            break;
                        default:
                            break;
                    }
                    viewModel.AddWorkouts(entry);
                }
                
                
                // The view model is refreshed only after every entry for the new day has been
                // added.
                viewModel.OnSelectedDateChanged();
                viewModel.UpdateSportsItems(ChartView);

                SportBarCharts.AddSportsBarChart(sportsMapView, calendarModel);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Calendar page changing day evn tbroke with msg: " + ex.Message);
            }
        }

        object FindStaticResource(string key)
        {
            // A key defined on this page wins over one of the same name in the application
            // resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // If the application resources lack the key, this indexer throws instead of returning
            // null.
            return Application.Current.Resources[key];
        }

        DataTemplate CreateSportColorBarTemplate()
        {
            return new DataTemplate(() =>
            {
                var colorBar = new BoxView
                {
                    HeightRequest = 9,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Fill
                };
                colorBar.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding(".", converter: (IValueConverter)FindStaticResource("colorFromDalmedorId")));
                return colorBar;
            });
        }

        DataTemplate CreateTodaysTrainingTemplate()
        {
            return new DataTemplate(() =>
            {
                var container = new ContentView
                {
                    Margin = new Thickness(0)
                };

                var stack = new StackLayout
                {
                    Spacing = 0
                };
                stack.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("IsToday", converter: new BoolToObjectConverter { TrueObject = "#fcfcff", FalseObject = "#f0f0f0" }));

                var heading = new Label();
                heading.SetBinding(Label.TextProperty, "TodaysTrainingHeadingText");
                heading.Style = (Style)FindStaticResource("ProgramHeading");
                heading.TextColor = Color.White;
                heading.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("IsToday", converter: new BoolToObjectConverter { TrueObject = "#666", FalseObject = "#999" }));
                heading.Padding = new Thickness(0, 3, 0, 5);
                // Negative margins let the heading overlap the stack edges by one unit on the
                // sides and top.
                heading.Margin = new Thickness(-1, -1, -1, 2);
                stack.Children.Add(heading);

                var subEntities = new CollectionView();
                subEntities.SetBinding(ItemsView.ItemsSourceProperty, "SubEntities");
                // The list height comes from the item, so each card sizes to its own sub-entries.
                subEntities.SetBinding(VisualElement.HeightRequestProperty, "TodaysTrainingHeight");
                subEntities.Margin = new Thickness(0, 5);
                subEntities.ItemTemplate = CreateSubEntityTemplate();
                stack.Children.Add(subEntities);

                container.Content = stack;
                return container;
            });
        }
    }
}
