/*
 * Formats a distance in meters, rounded down, as whole meters below the threshold or as kilometers
 * with two decimals and a Swedish decimal comma.
 */
using System;
using System.Globalization;

namespace dalmedor.Utils
{
    public class DistanceUtils
    {
        public DistanceUtils()
        {
        }

        public static string MetersToKm(double meters, int threshold = 1000)
        {
            meters = Math.Floor(meters);
            if (meters < threshold)
            {
                return $"{meters} m";
            }

            CultureInfo ci = CultureInfo.CreateSpecificCulture("sv-SE");
            // For example, 2000 becomes "2,00 km" and the Replace trims it to "2 km", while 1234.9
            // becomes "1,23 km".
            return $"{(meters / 1000).ToString("F2", ci)} km".Replace(",00 ", " ");
        }
    }
}
