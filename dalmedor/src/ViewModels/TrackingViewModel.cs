/*
 * Fills hour, minute and second pickers for a pace target and preselects them from pacerSeconds.
 * Minutes and seconds get 60 two-digit strings from "00" to "59", hours 24 unpadded strings from
 * "0" to "23". pacerSeconds holds 0 here, so the preselection is "0", "00", "00".
 */
using dalmedor.Models;
using System;
using System.Collections.Generic;

namespace dalmedor.ViewModels
{
    public class TrackingViewModel : BaseViewModel
    {
        public Person User { get; set; }

        private int pacerSeconds;
        public List<string> SelectorHours { get; set; }
        public List<string> SelectorMinutes { get; set; }
        public List<string> SelectorSeconds { get; set; }
        public string SelectedHour { get; set; }
        public string SelectedMinute { get; set; }
        public string SelectedSecond { get; set; }
        public double PacerSeconds { get; set; }

        public TrackingViewModel(Models.Person user, int peId = 0)
        {
            User = user;

            // The "mm" and "ss" formats give two-digit minutes and seconds, while Hours is taken
            // as an unpadded number to match the hour list.
            var timeSpan = TimeSpan.FromSeconds(pacerSeconds);
            SelectorSeconds = new List<string>();
            SelectorMinutes = new List<string>();
            SelectorHours = new List<string>();
            for (var s = 0; s < 60; s++)
            {
                SelectorSeconds.Add(s.ToString().PadLeft(2, '0'));
                SelectorMinutes.Add(s.ToString().PadLeft(2, '0'));
                if (s < 24)
                {
                    SelectorHours.Add(s.ToString());
                }
            }
            SelectedHour = timeSpan.Hours.ToString();
            SelectedMinute = timeSpan.ToString("mm");
            SelectedSecond = timeSpan.ToString("ss");
        }
    }
}
