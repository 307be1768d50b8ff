/*
 * Race result record linking a race, a registration and a person to a start time, total distance
 * and time, a place, an optional tracked Activity and a result list URL.
 */
using dalmedor.ViewModels;
using System;

namespace dalmedor.Models.Tracking
{
    public class Result
    {
        public int Id { get; set; }
        public int RaceId { get; set; }
        public string RaceName { get; set; }
        public int RegistrationId { get; set; }
        public int PersonId { get; set; }
        public DateTime StartTime { get; set; }

        public double TotalMeters { get; set; }
        public double TotalSeconds { get; set; }
        public DateTime CreatedAt { get; set; }
        public int Place { get; set; }
        public int ActivityId { get; set; }
        public Activity Activity { get; set; }
        public string ResultListUrl { get; set; }
    }
}
