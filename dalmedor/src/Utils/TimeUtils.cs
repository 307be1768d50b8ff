/*
 * Formats times, dates and speeds for display, partly with fixed Swedish wording. The
 * float-seconds formatter is the base for the double overload and for the pace strings in
 * DisplaySpeed. DisplaySpeed picks pace per km, pace per 100 m or km/h from an activity id.
 * DisplaySpeedBySportId first maps a sport id to that id through Sport. The other helpers give
 * relative comment times, ISO week and weekday numbers, and a compact date range.
 */
using System;
using System.Globalization;
using dalmedor.Models;
using Xamarin.CommunityToolkit.Helpers;

namespace dalmedor.Utils
{
    public class TimeUtils
    {
        public TimeUtils()
        {
        }

        public static string SecondsToTimeString(float value, bool noSeconds = false)
        {
            int sec = (int)value;
            int h = sec / 3600;
            int m = (sec % 3600) / 60;
            sec %= 60;

            // The fraction is shown as hundredths, rounded half up by the +0.5 before truncation.
            float remainder = value % 1;

            return (h>0 ? h.ToString()+":" : "") + (h>0 ? m.ToString("D2") : m.ToString()) + (noSeconds ? "" : $":{sec:D2}" + (remainder > 0 ? "," + ((int)((remainder * 100) + 0.5)).ToString("D2") : ""));
        }

        public static string SecondsToTimeString(double value, bool noSeconds = false)
        {
            return SecondsToTimeString((float)value, noSeconds);
        }

        public static string CommentTime(DateTime date)
        {
            var now = DateTime.Now;
            TimeSpan span = now - date;
            double minutes = Math.Floor(span.TotalMinutes);
            double hours = Math.Floor(span.TotalHours);

            // The checks run in order, so each later rule applies only to spans the earlier ones
            // let through.
            if (span.TotalSeconds < 60) return "alldeles nyss";
            if (span.TotalMinutes < 60) return $"för {minutes} {(minutes == 1 ? "minut" : "minuter")} sen";
            if (span.TotalHours < 4) return $"för {hours} {(hours == 1 ? "timme" : "timmar")} sen";
            // Yesterday is matched by calendar date, after the 4-hour rule. A comment 5 hours old
            // posted before midnight reads as "igår", while one 5 hours old on the same day falls
            // through to the next line.
            if (now.AddDays(-1).ToShortDateString().Equals(date.ToShortDateString())) return $"igår kl {date:HH:mm}";
            if (hours < 24) return $"för {hours} timmar sen";
            if (now.AddDays(-2).ToShortDateString().Equals(date.ToShortDateString())) return $"i förrgår kl {date:HH:mm}";
            // Within a week, the Swedish weekday name plus "s" gives forms like "i måndags kl
            // 14:05".
            if (span.TotalDays < 7) return $"i {date.ToString("dddd", new CultureInfo("sv-SE"))}s kl {date:HH:mm}";
            // The year is appended only when it differs from the current year.
            var year = (date.Year == now.Year ? "" : date.ToString("yyyy"));
            return $"den {date:d MMMM} {year}";
        }

        /// <summary>
        /// Moving Monday to Wednesday forward three days lands on Thursday or later in the same ISO
        /// week. There, GetWeekOfYear with FirstFourDayWeek and Monday start agrees with ISO
        /// numbering, including weeks that cross a year boundary.
        /// </summary>
        public static int DateToIsoWeek(DateTime date)
        {
            DayOfWeek day = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(date);
            if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
            {
                date = date.AddDays(3);
            }

            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        public static int IsoDayOfWeek(DateTime date)
        {
            // Shifts .NET's Sunday=0 numbering to Monday=0 through Sunday=6; for example, Sunday
            // gives (0+6)%7 = 6.
            return ((int)date.DayOfWeek + 6) % 7;
        }

        public static string DisplaySpeed(float distance, float duration, int dalmedorId, bool withUnit = true)
        {
            // A zero guard keeps the pace and speed divisions from dividing by zero.
            if (distance == 0 || duration == 0)
                return String.Empty;

            switch(dalmedorId)
            {
                case 0: // Löpning/springa/jogga
                case 3: // Längdskidåkning/skidor
                case 4: // Skid-träning/skidor
                case 16: // Pulka/skidor
                    // Pace is seconds per 1000 distance units, rounded up to whole seconds. For
                    // example, 5000 m in 1500 s gives 300, shown as "5:00/km".
                    return $"{SecondsToTimeString((float)Math.Ceiling(duration / distance * 1000), noSeconds: false)}{(withUnit ? "/km" : "")}";
                case 8: // Simning
                    return $"{SecondsToTimeString((float)Math.Ceiling(duration / distance * 100), noSeconds: false)}{(withUnit ? "/100 m" : "")}";
            }

            // distance/duration·3.6 converts meters per second to km/h, so 10000 m in 1800 s gives
            // about "20.0 km/h" in the current culture's format.
            return $"{distance / duration * 3.6f:N1}{(withUnit ? " km/h" : "")}"; // Cykel, Handcykel
        }
        public static string DisplaySpeedBySportId(float distance, float duration, int sportId, bool withUnit = true)
        {
            return DisplaySpeed(distance, duration, Sport.GetDalmedorId(sportId), withUnit);
        }
        /// <summary>
        /// These cases mirror DisplaySpeed's switch and must be kept in step with it; note that
        /// this km/h unit has no leading space.
        /// </summary>
        public static string SpeedUnitBySport(int dalmedorId)
        {
            switch(dalmedorId)
            {
                case 0: // Löpning/springa/jogga
                case 3: // Längdskidåkning/skidor
                case 4: // Skid-träning/skidor
                case 16: // Pulka/skidor
                    return "/km";
                case 8: // Simning
                    return "/100 m";
            }

            return "km/h"; // Cykel, Handcykel
        }

        public static string DateSpan(DateTime fromDate, DateTime toDate)
        {
            // The start shows only its day when both dates share a month and year, adds the month
            // when the months differ, and adds its year when the years differ. "%d" forces the
            // custom day format rather than the short-date pattern.
            var s  = $"{fromDate:%d}" + (fromDate.Year == toDate.Year && fromDate.Month == toDate.Month ? "" : $" {fromDate:MMM}") + (fromDate.Year == toDate.Year ? "" : $" {fromDate.Year}") + $"–{toDate:d MMM yyyy}";

            return LocalizationResourceManager.Current.CurrentCulture.TwoLetterISOLanguageName.ToLower() == "sv" ? s.ToLower() : s;
        }
    }
}
