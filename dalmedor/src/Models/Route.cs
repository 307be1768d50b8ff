/*
 * Holds a saved route: its name, creation time, start position, length in both kilometres and
 * metres, and its list of trackpoints.
 */
using dalmedor.Utils;
using System;
using System.Collections.Generic;

namespace dalmedor.Models
{
    public class Route
    {
        public int Id { get; set; }

        public DateTime CreatedAt { get; set; }
        public string Name { get; set; }
        public double Kilometers { get; set; }
        public double DistanceMeters { get; set; }
        public LatLong StartPosition { get; set; }
        public List<Trackpoint> Trackpoints { get; set; }
    }
}
