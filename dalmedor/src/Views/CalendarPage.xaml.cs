/*
 * Code-behind for a calendar page with three tabs chosen by CalendarType: 0 is a week list, 1 is a
 * month grid with a zoomable day panel, and 2 is a training-plan week. Each navigation step (date
 * picker, week or month arrows, day swipes, tab taps) changes CurrentDate or CalendarType and then
 * assigns a fresh view model to BindingContext; the tab views have no other reload path.
 * Connectivity state is kept in NoInternetAvailable, which decides which tab views are shown, and
 * a return of the connection reloads the current tab. MonthCalendarStartDate must stay in step
 * with CurrentDate, because the day panel's open and close animations compute grid positions from
 * it.
 */
using dalmedor.Models;
using dalmedor.Models.TrainingPlans;
using dalmedor.Services;
using dalmedor.Utils;
using dalmedor.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace dalmedor.Views
{
  [QueryProperty("DalmedorUserId", "dalmedorUserId")]
  public partial class CalendarPage : ContentPage
  {
    public int DalmedorUserId { get; set; }
    public int CalendarType { get; set; }
    public DateTime CurrentDate { get; set; }
    /// <summary>
    /// Start offset of the day panel, computed from the tapped cell and reused when the panel
    /// shrinks back.
    /// </summary>
    private double startPosX;
    private double startPosY;

    public DateTime MonthCalendarStartDate { get; set; }

    public CalendarPage()
    {
      // The stored "User" value is a JSON Person; without one the page only swaps the app to the
      // login page and skips InitializeComponent.
      String j = Preferences.Get("User", "");
      if (string.IsNullOrEmpty(j))
      {
        Application.Current.MainPage = new LoginPage();
      }
      else
      {

          Person user = JsonConvert.DeserializeObject<Person>(j);
          DalmedorUserId = user.DalmedorId;
          CurrentDate = System.DateTime.Today;
          CalendarType = 0;
          SetNewMonth();

          // The binding context is assigned before InitializeComponent, so the first bindings
          // already see the week data.
          this.BindingContext = new CalendarViewModel(DalmedorUserId, CurrentDate, 0);
          InitializeComponent();
          WeekCalendar.ItemTemplate = DayCalendar.ItemTemplate = new DataTemplate(new WorkoutTemplate { root = this }.LoadDataTemplate);
          MonthCalendar.ItemTemplate = new DataTemplate(LoadCalendarDayTemplate);
          PlanCalendar.ItemTemplate = CreateTodaysTrainingTemplate();
          BindableLayout.SetItemTemplate(TotalsList, LoadDataTemplate());
          if (VersionTracking.IsFirstLaunchEver) ShowSwipeHint();

          NoInternetAvailable = (Connectivity.NetworkAccess != NetworkAccess.Internet);
          SetInternetVisibilty(NoInternetAvailable);
      }
    }

    private void Connectivity_ConnectivityChanged(System.Object sender, ConnectivityChangedEventArgs e)
    {
        NoInternetAvailable = (e.NetworkAccess != NetworkAccess.Internet);
        SetInternetVisibilty(NoInternetAvailable);
        if (!NoInternetAvailable)
        {
            ReloadData();
        }
    }

    // Reloads the shown tab: the plan week on the plans tab, else the calendar.
    private async void ReloadData()
    {
        if (CalendarType != 2)
        {
            this.BindingContext = new CalendarViewModel(DalmedorUserId, CurrentDate, CalendarType);
            return;
        }
        int progId = await FindCurrentPlanId();
        // A plan id of 0 is passed through when no current plan is found.
        if (CalendarType == 2) this.BindingContext = new PersonalTrainingPlanWeekViewModel(progId, 0);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        NoInternetAvailable = (Connectivity.NetworkAccess != NetworkAccess.Internet);

        // The flag is cleared before reloading so it triggers one reload only. The year check
        // skips pages built on the login path, where CurrentDate is still the default DateTime
        // with year 1.
        if (Preferences.Get("RefreshCalendar", false) && DalmedorUserId != 0 && CurrentDate.Year > 1900)
        {
            Preferences.Set("RefreshCalendar", false);
            ReloadData();
        }
        SetInternetVisibilty(NoInternetAvailable);
        
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Unsubscribing here matches the subscription in OnAppearing, so repeated appearances
        // never stack up handlers.
        Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
    }

    private bool NoInternetAvailable { get; set; }

    private void SetInternetVisibilty(bool unvailable)
    {
      NoInternetInfoBox.IsVisible = unvailable;
      NoInternetNoCalendar.IsVisible = unvailable;

      WeekView.IsVisible = !unvailable && CalendarType == 0;
      MonthView.IsVisible = !unvailable && CalendarType == 1;
      PlansView.IsVisible = !unvailable && CalendarType == 2;

      // The totals panel belongs to the week and month tabs only, never to the plans tab.
      TotalsFrame.IsVisible = !unvailable && CalendarType < 2;

    }

    public async void GlobalSettingsClicked(object sender, EventArgs e)
    {
      await App.GlobalSettingsClicked();
    }

    public void WeekTapped(object sender, EventArgs e)
    {
      SetSlider(0);
    }

    public void MonthTapped(object sender, EventArgs e)
    {
      SetSlider(1);
    }

    public void PlansTapped(object sender, EventArgs e)
    {
      SetSlider(2);
    }

    
    /// <summary>
    /// Returns at once for the tab already shown. Inside the UI block CalendarType still holds the
    /// old tab, so the first switch hides the old view; it is updated last. The slider moves 75
    /// units per tab, e.g. to 150 for the plans tab.
    /// </summary>
    public async void SetSlider(int pos)
    {
      if (pos == this.CalendarType)
      {
        return;
      }

      MainThread.BeginInvokeOnMainThread(async () =>
      {
          
          await Slider.TranslateTo(75 * pos, 0, 150, Easing.CubicInOut);
          WeekLabel.FontFamily = pos == 0 ? "Bold" : "Regular";
          MonthLabel.FontFamily = pos == 1 ? "Bold" : "Regular";
          PlansLabel.FontFamily = pos == 2 ? "Bold" : "Regular";

          switch (CalendarType)
          {
            case 0:
              WeekView.IsVisible = false;
              DateSortingSelector.IsVisible = false;
              break;
            case 1:
              MonthView.IsVisible = false;
              break;
            case 2:
              PlansView.IsVisible = false;
              break;
          }

          switch (pos)
          {
            case 0:
              WeekView.IsVisible = !this.NoInternetAvailable;
              DateSortingSelector.IsVisible = true;
              break;
            case 1:
              MonthView.IsVisible = !this.NoInternetAvailable;
              break;
            case 2:
              PlansView.IsVisible = !this.NoInternetAvailable;
              break;
          }

          ShowTotals(false);
          TotalsFrame.IsVisible = !this.NoInternetAvailable && pos != 2;
          // An open day panel is closed with force, skipping its shrink animation.
          if (DayFrame.IsVisible) CloseDayView(true);
          CalendarType = pos;
        });

        // The binding context uses pos directly, because CalendarType may not be updated yet while
        // the animation is still running.
        if (pos != 2)
        {
            this.BindingContext = new CalendarViewModel(DalmedorUserId, CurrentDate, pos);
        }
        else
        {
            this.BindingContext = new PersonalTrainingPlanWeekViewModel(await FindCurrentPlanId(), 0);
        }

    }

    /// <summary>
    /// Returns the id of the last plan in the list that starts no later than seven days from today
    /// and ends no earlier than 28 days ago; a plan that ended 10 days ago still counts. Offline,
    /// or when no plan matches, it returns 0.
    /// </summary>
    private async Task<int> FindCurrentPlanId()
    {
        int progId = 0;
        List<PersonalTrainingPlan> myProgs;
        if (NoInternetAvailable)
        {
            myProgs = new List<PersonalTrainingPlan>();
        }
        else
        {
            myProgs = await ApiService.GetMyTrainingPlansAsync();
        }

        foreach (PersonalTrainingPlan ptp in myProgs)
        {
            if (ptp.FirstDay != null && ptp.FirstDay.Value.Date <= DateTime.Today.AddDays(7))
            {
                if (ptp.LastDay != null && ptp.LastDay.Value.Date >= DateTime.Today.AddDays(-28))
                {
                    progId = ptp.Id;
                }
            }
        }

        return progId;
    }

    public void OnTotalsToggle(object sender, EventArgs e)
    {
      // A visible opener means the panel is closed, so a tap opens it, and the reverse.
      ShowTotals(TotalsOpener.IsVisible);
    }

    public void OnTotalsUp(object sender, EventArgs e)
    {
      ShowTotals(true);
    }

    public void OnTotalsDown(object sender, EventArgs e)
    {
      ShowTotals(false);
    }

    private async void ShowTotals(bool b)
    {
      // The slide is not awaited, so it runs alongside the title scaling: open sits at Y 25,
      // closed at Y 380 with the title scaled to 0.75.
      TotalsFrame.TranslateTo(0, b ? 25 : 380, 300, Easing.SinInOut);
      TotalsTitle.FontFamily = b ? "Aleo" : "Light";
      await TotalsTitle.ScaleTo(b ? 1 : .75, 250);
      TotalsCloser.IsVisible = b;
      TotalsOpener.IsVisible = !b;
    }

    private void OnDateSortingToggleClicked(object sender, EventArgs e)
    {
      // The stored value defaults to true, so the first toggle stores false.
      bool descending = !Preferences.Get("DateSortingDesc", true);
      Preferences.Set("DateSortingDesc", descending);

      this.BindingContext = new CalendarViewModel(DalmedorUserId, CurrentDate, 0);

    }

    /// <summary>
    /// Reloads only when the change crosses into another ISO week (week tab) or another month
    /// (month tab). The year is compared too, because the same week number or month can recur in
    /// another year.
    /// </summary>
    private async void DateSelected(object sender, DateChangedEventArgs e)
    {
      if (CurrentDate == e.NewDate)
      {
        return;
      }

      CurrentDate = e.NewDate;
      if (CalendarType == 0 && (TimeUtils.DateToIsoWeek(e.OldDate) != TimeUtils.DateToIsoWeek(e.NewDate) || e.OldDate.Year != e.NewDate.Year))
      {
        // The calendar fade is not awaited, so it runs together with the header fade; the spinner
        // is shown while the view model is swapped.
        WeekCalendar.FadeTo(0, 150);
        await WeekHeader.FadeTo(0, 150);
        await WeekActivity.FadeTo(1, 10);
        this.BindingContext = new CalendarViewModel(DalmedorUserId, CurrentDate, 0);
        await WeekActivity.FadeTo(0, 10);
        WeekCalendar.FadeTo(1, 150);
        await WeekHeader.FadeTo(1, 150);
      }

      if (CalendarType == 1 && (e.OldDate.Month != e.NewDate.Month || e.OldDate.Year != e.NewDate.Year))
      {
        SetNewMonth();
        MonthCalendar.FadeTo(0, 150);
        await MonthHeader.FadeTo(0, 150);
        await MonthActivity.FadeTo(1, 10);
        this.BindingContext = new CalendarViewModel(DalmedorUserId, e.NewDate, 1);
        await MonthActivity.FadeTo(0, 10);
        MonthCalendar.FadeTo(1, 150);
        await MonthHeader.FadeTo(1, 150);
      }
    }
    private void SetNewMonth()
    {
      // Subtracting the day number lands on the last day of the previous month, e.g. day 15 minus
      // 15 days. The second step then moves back by that day's TimeUtils.IsoDayOfWeek value to
      // reach the first cell of the grid.
      MonthCalendarStartDate = CurrentDate.AddDays(-CurrentDate.Day);
      MonthCalendarStartDate = MonthCalendarStartDate.AddDays(-TimeUtils.IsoDayOfWeek(MonthCalendarStartDate));
    }

    private async void OnWeekPlus(object sender, EventArgs e)
    {
      WeekPlusMinus(1);
    }
    private async void OnWeekMinus(object sender, EventArgs e)
    {
      WeekPlusMinus(-1);
    }
    /// <summary>
    /// The old week slides 500 units per week in the swipe direction before the date moves by 7
    /// days per week. Translations are then reset so the new content appears in place.
    /// </summary>
    private async void WeekPlusMinus(int weeks)
    {
      WeekCalendar.TranslateTo(-500 * weeks, 0, 250);
      await WeekHeader.TranslateTo(-500 * weeks, 0, 250);


      await WeekActivity.FadeTo(1, 10);

      CurrentDate = CurrentDate.AddDays(7 * weeks);
      StartDatePicker.Date = CurrentDate;
      this.BindingContext = new CalendarViewModel(DalmedorUserId, CurrentDate, 0);
      await WeekActivity.FadeTo(0, 10);

      WeekHeader.TranslationX = 0;
      WeekCalendar.TranslationX = 0;

    }

    private async void OnMonthPlus(object sender, EventArgs e)
    {
      MonthPlusMinus(1);
    }
    private async void OnMonthMinus(object sender, EventArgs e)
    {
      MonthPlusMinus(-1);
    }

    private async void MonthPlusMinus(int months)
    {
      MonthCalendar.TranslateTo(-500 * months, 0, 250);
      await MonthHeader.TranslateTo(-500 * months, 0, 250);
      await MonthActivity.FadeTo(1, 10);
      // Scrolls the grid back to its first item without animation, so the new month starts at the
      // top.
      MonthCalendar.ScrollTo(0, -1, ScrollToPosition.Start, false);

      // AddMonths keeps the day where it can and otherwise clamps it, e.g. the 31st plus one month
      // in a 30-day month gives the 30th.
      CurrentDate = CurrentDate.AddMonths(months);
      StartDatePicker.Date = CurrentDate;
      SetNewMonth();

      this.BindingContext = new CalendarViewModel(DalmedorUserId, CurrentDate, 1);
      await MonthActivity.FadeTo(0, 10);

      MonthHeader.TranslationX = 0;
      MonthCalendar.TranslationX = 0;
    }

    private async void OnDaySwipeLeft(object sender, SwipedEventArgs e)
    {

      // Swiping stays within the current month: on the last day, tomorrow is day 1, so the header
      // only bounces and nothing reloads.
      if (CurrentDate.AddDays(1).Day == 1)
      {
        await DayHeader.TranslateTo(-150, 0, 250);
        DayHeader.TranslateTo(0, 0, 250, Easing.BounceOut);
        return;
      }

      DayCalendar.TranslateTo(-500, 0, 250);
      await DayHeader.TranslateTo(-500, 0, 250);
      await DayActivity.FadeTo(1, 10);
      CurrentDate = CurrentDate.AddDays(1);
      StartDatePicker.Date = CurrentDate;
      this.BindingContext = new CalendarViewModel(DalmedorUserId, CurrentDate, 1);
      await DayActivity.FadeTo(0, 10);

      DayHeader.TranslationX = 0;
      DayCalendar.TranslationX = 0;
    }

    private async void OnDaySwipeRight(object sender, SwipedEventArgs e)
    {

      // On day 1 swiping back is refused with the same bounce, mirroring the check for the last
      // day.
      if (CurrentDate.Day == 1)
      {
        await DayHeader.TranslateTo(150, 0, 250);
        DayHeader.TranslateTo(0, 0, 250, Easing.BounceOut);
        return;
      }

      DayCalendar.TranslateTo(500, 0, 250);
      await DayHeader.TranslateTo(500, 0, 250);
      await DayActivity.FadeTo(1, 10);
      CurrentDate = CurrentDate.AddDays(-1);
      StartDatePicker.Date = CurrentDate;
      this.BindingContext = new CalendarViewModel(DalmedorUserId, CurrentDate, 1);
      await DayActivity.FadeTo(0, 10);

      DayHeader.TranslationX = 0;
      DayCalendar.TranslationX = 0;
    }

    private async void OnMonthDateTapped(object sender, EventArgs e)
    {
      this.CurrentDate = (DateTime)((TappedEventArgs)e).Parameter;
      StartDatePicker.Date = CurrentDate;

      // Puts the panel over the tapped cell: the column comes from the ISO weekday relative to 3,
      // and the row is the whole weeks since MonthCalendarStartDate. A difference of 17 days gives
      // row 2.
      startPosX = dayCellWidth * (TimeUtils.IsoDayOfWeek(this.CurrentDate) - 3);
      startPosY = dayCellHeight * ((CurrentDate.DayOfYear - MonthCalendarStartDate.DayOfYear) / 7) - 50 - dayCellYOffset;
      DayFrame.TranslationX = startPosX;
      DayFrame.TranslationY = startPosY;
      DayHeader.Opacity = 0;
      DayActivity.FadeTo(1, 10);
      DayFrame.IsVisible = true;
      DayFrame.ScaleTo(1, 250);
      await DayFrame.TranslateTo(0, 0, 250);

      // The day's data is loaded only after the grow animation finishes; the header and list fade
      // in afterwards.
      this.BindingContext = new CalendarViewModel(DalmedorUserId, CurrentDate, 1);
      DayActivity.FadeTo(0, 10);
      DayHeader.FadeTo(1, 100);
      DayCalendar.FadeTo(1, 100);
      SortAndDate.IsVisible = false;
    }

    private void OnMonthDayCloseTapped(object sender, EventArgs e)
    {
      CloseDayView();
    }

    private async void CloseDayView(bool force = false)
    {
      if (!force)
      {
        // Recomputes the cell position from CurrentDate, which swipes may have changed since
        // opening, so the panel shrinks toward the day now shown.
        startPosX = dayCellWidth * (TimeUtils.IsoDayOfWeek(this.CurrentDate) - 3);
        startPosY = dayCellHeight * ((CurrentDate.DayOfYear - MonthCalendarStartDate.DayOfYear) / 7) - 50 - dayCellYOffset;
        DayFrame.TranslateTo(startPosX, startPosY, 250);
        await DayFrame.ScaleTo(.15, 250);
      }

      DayFrame.IsVisible = false;
      // Opacity is reset to 0 so the next opening fades the list in again.
      DayCalendar.Opacity = 0;
      SortAndDate.IsVisible = true;
    }


    private async void EditWorkout(object sender, EventArgs e)
    {
      // The swipe item carries the workout id as its command parameter, which is passed to the
      // edit page as the workoutId query value.
      int workoutId = (int)((SwipeItemView)sender).CommandParameter;
      await Shell.Current.GoToAsync($"{nameof(WorkoutEditPage)}?workoutId={workoutId}");
    }

    
    private async void CommentWorkout(object sender, EventArgs e)
    {
      int workoutId = (int)((SwipeItemView)sender).CommandParameter;
    }

    private async void DisplayWorkout(object sender, EventArgs e)
    {
      // The tap gesture's parameter holds the workout id shown on the display page.
      int workoutId = (int)((TappedEventArgs)e).Parameter;
      await Shell.Current.GoToAsync($"{nameof(WorkoutDisplayPage)}?workoutId={workoutId}");
    }
  }

}
