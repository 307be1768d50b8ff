/*
 * Describes a race, real or virtual, and formats its dates for display. RaceDates prefers the
 * virtual window when both of its ends are set and otherwise falls back to Date.
 */
using Newtonsoft.Json;
using System;
using Xamarin.Essentials;

namespace dalmedor.Models
{
    public class Race
    {
        public int Id { get; set; }
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public float DistanceKm { get; set; }
        public string Text { get; set; }
        public DateTime DateTime { get; set; }
        public Sport Sport { get; set; }
        public bool Promoted { get; set; }
        public Image Image { get; set; }
        public string InfoUrl { get; set; }
        public string Organizer { get; set; }
        public bool TimeRace { get; set; }
        public bool IsRelay { get; set; }
        public int CountryId { get; set; }
        public int RegionId { get; set; }
        public int CityId { get; set; }
        public int RaceGroupId { get; set; }
        public int OrganizationId { get; set; }
        public string ExternalId { get; set; }
        public int DalmedorId { get; set; }
        public DateTime? Date { get; set; }
        public bool Virtual { get; set; }
        public DateTime? VirtualStartAt { get; set; }
        public DateTime? VirtualEndAt { get; set; }
        public DateTime? AppStartAt { get; set; }
        public DateTime? AppEndAt { get; set; }
        public int DistanceMeters { get; set; }
        public int SportId { get; set; }
        public int RegistrationId { get; set; }

        public string VirtualRaceDates
        {
            get
            {
                return RaceDates();
            }
        }

        protected string RaceDates()
        {
            if (VirtualStartAt != null && VirtualEndAt != null)
            {
                // Starts with the start day number; month names below follow the current culture.
                var txt = new System.Text.StringBuilder($"{VirtualStartAt.Value:%d}");
                // On one calendar day, the start time is added when the hours part of the span is
                // below 23, and an end time when that hours part is above 0: 10:00 to 14:00 on the
                // 5th gives 5, the month name, then "kl. 10:00–14:00".
                if (VirtualStartAt.Value.Date == VirtualEndAt.Value.Date)
                {
                    txt.Append($" {VirtualStartAt.Value:MMMM}");
                    if ((VirtualEndAt.Value - VirtualStartAt.Value).Hours < 23)
                    {
                        txt.Append($" kl. {VirtualStartAt.Value:HH:mm}");
                        if ((VirtualEndAt.Value - VirtualStartAt.Value).Hours > 0)
                            txt.Append($"–{VirtualEndAt.Value:HH:mm}");
                    }
                    return txt.ToString();
                }
                
                // Across days, the start month is printed only when it differs from the end month,
                // so 5 to 7 June with no times gives "5 – 7 June" and 30 June to 2 July gives "30
                // June – 2 July".
                if(VirtualStartAt.Value.Month != VirtualEndAt.Value.Month)
                    txt.Append($" {VirtualStartAt.Value:MMMM}");

                // Times are shown on both ends unless the window runs from hour 0 of the first day
                // to hour 23 of the last.
                if (VirtualStartAt.Value.Hour > 0 || VirtualEndAt.Value.Hour < 23)
                    txt.Append($" kl. {VirtualStartAt.Value:HH:mm}");
                
                txt.Append($" – {VirtualEndAt.Value:%d MMMM}");
                if (VirtualStartAt.Value.Hour > 0 || VirtualEndAt.Value.Hour < 23)
                    txt.Append($" kl. {VirtualEndAt.Value:HH:mm}");

                return txt.ToString();
            }
            if (Date != null)
            {
                // Without a virtual window, Date is shown as day and month, with the time added
                // only when the hour is not 0; with neither, the result is empty.
                return Date.Value.ToString("d MMMM " + (Date.Value.Hour != 0 ? "HH:mm" : ""));
            }

            return "";
        }
    }
}
