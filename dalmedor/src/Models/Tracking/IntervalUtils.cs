/*
 * Maps interval enum values to distances in meters and to Swedish or English display names, for
 * use by autolap, speech and IntervalSetting.
 */
using System;

namespace dalmedor.Models.Tracking
{
    public class IntervalUtils
    {
        /// <summary>
        /// Mile is 1609.344 m and FiveMiles is 5 × 1609.344 = 8046.72 m; None is 0, and any
        /// unlisted value gives Double.MaxValue, which distance checks will not reach in practice.
        /// </summary>
        public static double GetDistance(IntervalEnum i)
        {
            switch (i)
            {
                case IntervalEnum.None:
                    return 0;
                case IntervalEnum.Hundred:
                    return 100;
                case IntervalEnum.FourHundred:
                    return 400;
                case IntervalEnum.FiveHunded:
                    return 500;
                case IntervalEnum.Kilometer:
                    return 1000;
                case IntervalEnum.Mile:
                    return 1609.344;
                case IntervalEnum.TwoPointFive:
                    return 2500;
                case IntervalEnum.FiveKm:
                    return 5000;
                case IntervalEnum.TenKm:
                    return 10000;
                case IntervalEnum.FiveMiles:
                    return 8046.72;
                default:
                    return Double.MaxValue;
            }
        }
        /// <summary>
        /// Names are Swedish unless lang is "en". Unknown values give an empty string, and only
        /// None has a separate English word.
        /// </summary>
        public static string GetName(IntervalEnum i, string lang = "sv")
        {
            string s;
            switch (i)
            {
                case IntervalEnum.None:
                    return lang == "en" ? "None" : "Ingen";
                case IntervalEnum.Hundred:
                    s = "100 meter";
                    break;
                case IntervalEnum.FourHundred:
                    s = "400 meter";
                    break;
                case IntervalEnum.FiveHunded:
                    s = "500 meter";
                    break;
                case IntervalEnum.Kilometer:
                    s = "1 kilometer";
                    break;
                case IntervalEnum.Mile:
                    s = "1 mile";
                    break;
                case IntervalEnum.TwoPointFive:
                    s = "2,5 kilometer";
                    break;
                case IntervalEnum.FiveKm:
                    s = "5 kilometer";
                    break;
                case IntervalEnum.TenKm:
                    s = "10 kilometer";
                    break;
                case IntervalEnum.FiveMiles:
                    s = "5 miles";
                    break;
                default:
                    return "";

            }
            // Adds a trailing s unless the name starts with "1 " or already ends in s. So "400
            // meter" becomes "400 meters", "1 mile" stays as it is, and "2,5 kilometer" becomes
            // "2,5 kilometers" with its comma kept.
            if(lang=="en")
                if(!s.StartsWith("1 ") && !s.EndsWith("s"))
                    s+="s";
            return s;
        }
    }
}
