using dalmedor.Models;
using dalmedor.Services;
using dalmedor.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace dalmedor.ViewModels
{
    /// <summary>
    /// One user's workouts for the calendar page. Type 0 is the ISO week holding Date; type 1 is
    /// the month grid holding Date plus the workouts of Date itself (the day view).
    /// </summary>
    public class CalendarViewModel : BaseViewModel
    {
        private const int PageSize = 50;
        private static readonly CultureInfo sv = new CultureInfo("sv-SE");

        public int DalmedorUserId { get; set; }
        public DateTime Date { get; set; }
        public int CalendarType { get; set; }
        public string UserAvatar => $"{ApiService.DalmedorUrl}/Files/avatar_100/avatar_{Person.GetUserDalmedorId()}.jpg";

        public int WeekNumber { get; set; }
        public string WeekDates { get; set; }
        public List<WorkoutLight> WeekWorkouts { get; set; }

        public string MonthTitle { get; set; }
        public List<CalendarDay> MonthDays { get; set; }

        public string DayTitle { get; set; }
        public List<WorkoutLight> DayWorkouts { get; set; }

        public List<CalendarTotal> Totals { get; set; }

        public CalendarViewModel(int userId, DateTime date, int calendarType)
        {
            DalmedorUserId = userId;
            Date = date.Date;
            CalendarType = calendarType;

            DateTime from, to;
            if (calendarType == 1)
            {
                // Same grid start as CalendarPage.SetNewMonth: the Monday of the week holding the
                // last day of the previous month; the grid runs to the Sunday after the month's end.
                var monthStart = Date.AddDays(1 - Date.Day);
                var monthEnd = monthStart.AddMonths(1);
                from = monthStart.AddDays(-1);
                from = from.AddDays(-TimeUtils.IsoDayOfWeek(from));
                to = monthEnd.AddDays(-1);
                to = to.AddDays(7 - TimeUtils.IsoDayOfWeek(to));

                var workouts = GetWorkouts(from, to);
                workouts.Sort((a, b) => a.DateTime.CompareTo(b.DateTime));

                MonthTitle = sv.TextInfo.ToTitleCase(monthStart.ToString("MMMM yyyy", sv));
                MonthDays = new List<CalendarDay>();
                for (var d = from; d < to; d = d.AddDays(1))
                {
                    var day = d;
                    MonthDays.Add(new CalendarDay
                    {
                        Date = day,
                        IsCurrentMonth = day.Month == monthStart.Month,
                        IsToday = day == DateTime.Today,
                        Workouts = workouts.FindAll(w => w.DateTime.Date == day)
                    });
                }

                DayTitle = Date.ToString("dddd d MMMM", sv);
                DayWorkouts = workouts.FindAll(w => w.DateTime.Date == Date);
                Totals = GetTotals(workouts.FindAll(w => w.DateTime >= monthStart && w.DateTime < monthEnd));
            }
            else
            {
                from = Date.AddDays(-TimeUtils.IsoDayOfWeek(Date));
                to = from.AddDays(7);

                var workouts = GetWorkouts(from, to);
                // Newest first unless the user has flipped the order (CalendarPage).
                if (Preferences.Get("DateSortingDesc", true))
                    workouts.Sort((a, b) => b.DateTime.CompareTo(a.DateTime));
                else
                    workouts.Sort((a, b) => a.DateTime.CompareTo(b.DateTime));

                WeekNumber = TimeUtils.DateToIsoWeek(Date);
                WeekDates = TimeUtils.DateSpan(from, to.AddDays(-1));
                WeekWorkouts = workouts;
                Totals = GetTotals(workouts);
            }
        }

        /// <summary>
        /// The user's workouts from 'from' up to, not including, 'to'. GetUserWorkouts pages from
        /// the newest workout backwards, so paging stops at a short page or at a page that reaches
        /// back before the period.
        /// </summary>
        private List<WorkoutLight> GetWorkouts(DateTime from, DateTime to)
        {
            var result = new List<WorkoutLight>();
            for (var pos = 0; ; pos += PageSize)
            {
                var page = ApiService.GetUserWorkouts(DalmedorUserId, pos, PageSize);
                if (page == null || page.Count == 0)
                    break;
                result.AddRange(page.FindAll(w => w.DateTime >= from && w.DateTime < to));
                if (page.Count < PageSize || page[page.Count - 1].DateTime < from)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Sums per sport, first a row for all sports. Only done workouts count: planned ones in
        /// the future and missed plans (PlannedStatus above 99) are left out.
        /// </summary>
        private static List<CalendarTotal> GetTotals(List<WorkoutLight> workouts)
        {
            var done = workouts.FindAll(w => w.DateTime <= DateTime.Now && w.PlannedStatus <= 99);
            var totals = new List<CalendarTotal> { GetTotal("Totalt", done) };
            foreach (var sport in done.GroupBy(w => w.SportId))
            {
                var total = GetTotal(sport.First().SportName, sport.ToList());
                total.SportId = sport.Key;
                total.Color = Color.FromHex(sport.First().SportColor ?? "#fff");
                totals.Add(total);
            }
            return totals;
        }

        /// <summary>
        /// The heart rate is the mean of the workouts that have one.
        /// </summary>
        private static CalendarTotal GetTotal(string name, List<WorkoutLight> workouts)
        {
            var withHeartrate = workouts.FindAll(w => w.HeartrateMean > 0);
            return new CalendarTotal
            {
                SportName = name,
                Count = workouts.Count,
                Distance = workouts.Sum(w => w.Distance),
                Duration = workouts.Sum(w => w.Duration),
                Heartrate = withHeartrate.Count == 0 ? 0 : (int)withHeartrate.Average(w => w.HeartrateMean)
            };
        }
    }

    /// <summary>
    /// One cell of the month grid.
    /// </summary>
    public class CalendarDay
    {
        public DateTime Date { get; set; }
        public bool IsCurrentMonth { get; set; }
        public bool IsToday { get; set; }
        public List<WorkoutLight> Workouts { get; set; }
        public Color BackgroundColor => IsToday ? Color.FromHex("#ACDCAF") : Color.White;
        public Color DateColor => IsCurrentMonth ? Color.FromHex("#333") : Color.FromHex("#BBB");
    }

    /// <summary>
    /// Sums of one sport (or all: SportId -1, speed in km/h) for the totals panel. Distance in
    /// metres, duration in seconds.
    /// </summary>
    public class CalendarTotal
    {
        public string SportName { get; set; }
        public int SportId { get; set; } = -1;
        public Color Color { get; set; } = Color.White;
        public int Count { get; set; }
        public float Distance { get; set; }
        public float Duration { get; set; }
        public int Heartrate { get; set; }
        public string DistanceString => Distance == 0 ? "" : string.Format("{0:N1} km", Distance / 1000f);
        public string Speed => TimeUtils.DisplaySpeed(Distance, Duration, SportId);
    }
}
