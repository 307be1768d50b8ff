/*
 * Holds one person's entry in a race, with start details and race dates, and exposes its numeric
 * status as a RegistrationStatus.
 */
using dalmedor.Enumerations;
using System;
using System.Collections.Generic;

namespace dalmedor.Models
{
    public class Registration
    {
        public Registration()
        {
        }

        /// <summary>
        /// A new registration starts with sport id 1 until another value is assigned.
        /// </summary>
        public int SportId { get; set; } = 1;

        public int Id { get; set; }
        public int StatusId { get; set; }
        public int RaceId { get; set; }
        public string ExternalRaceId { get; set; }
        public string RaceName { get; set; }
        public int PersonId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int OriginalPersonId { get; set; }
        public string ExternalId { get; set; }
        public string ExternalOrderReferenceNumber { get; set; }
        public bool Anonymous { get; set; }
        public int CategoryId { get; set; }
        public int DistanceMeters { get; set; }
        public string ClubName { get; set; }
        public int TeamId { get; set; }
        public int StartNumber { get; set; }
        public string ForwardedTo { get; set; }
        public List<DateTime> RaceDates { get; set; }
        public string FirstNameLastName { get { return FirstName + " " + LastName; } }

        /// <summary>
        /// Backed by StatusId through plain casts, so any integer, including one with no named
        /// RegistrationStatus, round-trips unchanged.
        /// </summary>
        public RegistrationStatus Status
        {
            get
            {
                return (RegistrationStatus)StatusId;
            }
            set
            {
                StatusId = (int)value;
            }
        }
    }
}
