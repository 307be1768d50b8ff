/*
 * Holds a geographic position as a latitude and longitude pair.
 */
namespace dalmedor.Models
{
    public class LatLong
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
