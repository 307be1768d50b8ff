/*
 * Partial page code that reacts to a swipe on the calendar control. It moves the selected date and
 * rebuilds the view model's workout list from the calendar model's entries. Each workout is given
 * the user's sport name for its type, then the date-dependent view model state, the sports chart
 * and the sports bar chart are refreshed. The constructor creates the view model and reading
 * service that the handler relies on.
 */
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
            // The XAML bindings use the same view model instance that the swipe handler later
            // changes, so those changes reach the page.
            BindingContext = viewModel;
            colorConverter = new UIColorConverter();
            readingService = new ReadingService();
        }

        private void CalendarControl_FingerMoved(object sender, CalendarControl.CalendarFingerMovedEventArgs e)
        {
            // If SwipedToDate has no value, the first .Value read throws, and the catch leaves
            // everything unchanged.
            try
            {
                // The label is set from the date that was swiped to.
                FingerMovedLbl.Text = e.SwipedToDate.Value.ToStandardString("dd MMM yyyy");
                SelectedView.SelectedDate = e.SwipedToDate.Value;
                // The calendar model copies the date from SelectedView, so both hold the same date
                // before TodaysEntities is read.
                calendarModel.SelectedDate = SelectedView.SelectedDate;
                // Clearing first stops workouts from the previously selected day from mixing with
                // the new ones.
                viewModel.Workouts.Clear();
                List<ManualReading> Entities = calendarModel.TodaysEntities;
                foreach (var entry in Entities)
                {
                    var entity = entry.ToEntity();
                    // Entities of any other type keep the Sport that ToEntity gave them, but they
                    // are still added.
                    switch (entity)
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
                    viewModel.AddWorkouts(entity);
                }
                
                
                viewModel.OnSelectedDateChanged();
                viewModel.UpdateSportsItems(ChartView);

                SportBarCharts.AddSportsBarChart(sportsMapView, calendarModel);
            }
            catch (Exception ex)
            {
                // Failures are only written to debug output. The page keeps whatever state it had
                // reached when the error happened.
                Debug.WriteLine("Calendar page changing day evn tbroke with msg: " + ex.Message);
            }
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
                // The binding path "." passes the whole item to the colorFromDalmedorId converter,
                // and the colour it returns fills the 9-unit bar.
                colorBar.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding(".", converter: (IValueConverter)FindStaticResource("colorFromDalmedorId")));
                return colorBar;
            });
        }
    }
}
