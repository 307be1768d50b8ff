/*
 * Builds a placeholder race registration (Id -1, RaceId 0) named by its distance, e.g. 5000 m
 * gives 5.0 km.
 */
namespace dalmedor.Models
{
    public class TestRaceRegistration : Registration
    {
        public TestRaceRegistration(int distanceMeters)
        {
            Id = -1;
            RaceId = 0;
            DistanceMeters = distanceMeters;
            RaceName = "Testlopp " + (distanceMeters / 1000.0).ToString("0.0") + " km";
        }
    }
}
