/*
 * Wraps one interval enum value and exposes its Swedish name and its distance in meters from
 * IntervalUtils.
 */
using System;

namespace dalmedor.Models.Tracking
{
    public class IntervalSetting
    {
        public IntervalEnum Enum { get; set; }
        public string Name { get => IntervalUtils.GetName(Enum); }
        public double Distance { get => IntervalUtils.GetDistance(Enum); }
    }
}
