/*
 * Describes a workout type within a sport. Workout.GetNew picks one from the cached main and user
 * lists, either by matching SportId with SortOrder below 2 or by Id.
 */
namespace dalmedor.Models
{
    public class WorkoutType
    {
        public int Id { get; set; }
        public int SportId { get; set; }
        public int SportTypeId { get; set; }
        public string Name { get; set; }
        public int SortOrder { get; set; }
        public string Key { get; set; }
        public SpeedType SpeedType { get; set; }
        public EquipmentType EquipmentType { get; set; }
        public bool DistanceEnabled { get; set; }
        public bool RouteEnabled { get; set; }
        public bool UserGenerated { get; set; }
    }
}
