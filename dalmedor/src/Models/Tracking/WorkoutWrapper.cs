/*
 * Settable property bag describing one workout: owner and time, sport, version and type, route and
 * race ids, and summary figures such as distance, duration, heart rate, cadence, effort and
 * elevation. It also holds public and private notes, source, device, companions, equipment and,
 * optionally, the full tracked Activity.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace dalmedor.Models.Tracking {
    public class WorkoutWrapper {
        public int WorkoutId { get; set; }
        public int UserId { get; set; }
        public string Name { get; set; }
        public DateTime DateTime { get; set; }
        public Sport Sport { get; set; }
        public SportVersion SportVersion { get; set; }
        public WorkoutType WorkoutType { get; set; }
        public int RouteId { get; set; }
        public int RaceId { get; set; }
        public double Distance { get; set; }
        public int HeartrateMax { get; set; }
        public int HeartrateMean { get; set; }
        public int CadenceMean { get; set; }               
        public int EffectMean { get; set; }
        public int ElevationGain { get; set; }
        public string NotePublic { get; set; }
        public string NotePrivate { get; set; }
        public string ExternalLink { get; set; }
        public double Duration { get; set; }
        public int BorgValue { get; set; }
        public string Source { get; set; }
        public string Device { get; set; }
        /// <summary>
        /// The lists are not created here and stay null unless assigned.
        /// </summary>
        public List<int> Friends { get; set; }
        public List<Equipment> Equipment { get; set; }
        public Activity Activity { get; set; }
    }
}
