/*
 * Represents one entry of a person's training plan: a workout, rest or note with distance,
 * duration, pace, heart rate and repetition ranges, optional nested sub-entries and media. The
 * read-only properties derive display values from these fields. The icon and color take the
 * integer value of TrainingType through Sport.GetDalmedorId, then through SportIcon.GetEntity or
 * Sport.GetColorFromDalmedorId.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace dalmedor.Models.TrainingPlans
{
    public class PersonalTrainingPlanEntity
    {
        public int Id { get; set; }
        public int PersonalTrainingPlanId { get; set; }
        public int TrainingPlanEntityId { get; set; }
        public int ParentId { get; set; }
        public int DayIndex { get; set; }
        public string Comment { get; set; }
        public bool IsDone { get; set; }
        public int WorkoutIdDalmedor { get; set; }
        public int WorkoutIdT3 { get; set; }
        public TrainingPlanEntity PlanEntity { get; set; }
        public List<PersonalTrainingPlanEntity> SubEntities { get; set; }
        public string Description { get; set; }
        public int SortOrder { get; set; }
        public Enums.TrainingPlanEntityType EntityType { get; set; }
        public Enums.EntityWorkoutType WorkoutType { get; set; }
        public Enums.EntityTrainingType TrainingType { get; set; }
        public string Title { get; set; }
        public Enums.EntityDescriptorType DistanceType { get; set; }
        public double DistanceFrom { get; set; }
        public double DistanceTo { get; set; }
        public Enums.EntityDescriptorType DurationType { get; set; }
        public double DurationFrom { get; set; }
        public double DurationTo { get; set; }
        public Enums.EntityDescriptorType PaceType { get; set; }
        public double PaceFrom { get; set; }
        public double PaceTo { get; set; }
        public Enums.EntityDescriptorType HeartrateType { get; set; }
        public int HeartrateFrom { get; set; }
        public int HeartrateTo { get; set; }
        public int RepetitionCount { get; set; }
        public int RepsCountFrom { get; set; }
        public int RepsCountTo { get; set; }
        public Enums.RestType RepsRestType { get; set; }
        public Enums.RestUnit RepsRestUnit { get; set; }
        public Enums.EntityDescriptorType RepsRestValueType { get; set; }
        public double RepsRestValueFrom { get; set; }
        public double RepsRestValueTo { get; set; }
        public Enums.EntityDescriptorType RepsRestPaceType { get; set; }
        public double RepsRestPaceFrom { get; set; }
        public double RepsRestPaceTo { get; set; }
        public bool IncludeRest { get; set; }
        public bool IsRest { get; set; }       
        public List<Image> Images { get; set; } 
        public List<Video> Videos { get; set; }
        public List<Link> Links { get; set; }
        public int WeekNumber { get; set; }

        public string IconUnicode
        {
            get
            {
                // The enum value is used as a sport index. For example, a TrainingType of 8 maps
                // to dalmedor id 12 and the glyph for case 12 in GetEntity. Values without a case
                // map to 0 and then to the default glyph.
                return SportIcon.GetEntity(Sport.GetDalmedorId((int)TrainingType));
            }
        }

        public Xamarin.Forms.Color IconColor
        {
            get
            {
                // Uses the same mapping, so an index of 0 becomes id 100 and gets the default grey
                // of the color table.
                return Sport.GetColorFromDalmedorId(Sport.GetDalmedorId((int)TrainingType));
            }
        }

        public bool HasDistanceAndDuration
        {
            get
            {
                // Only the lower bounds are checked, so a range with a To value but a From of 0
                // counts as absent.
                return (DistanceFrom > 0 && DurationFrom > 0);
            }
        }

        public bool HasDistanceOrDuration
        {
            get
            {
                return (DistanceFrom > 0 || DurationFrom > 0);
            }
        }

        public bool IsGpsEnabled
        {
            get
            {
                return Enums.WorkoutProperties.HasDistance(TrainingType);
            }
        }

        public double TodaysTrainingHeight
        {
            get
            {
                // Same sizing rule as PersonalTrainingPlan.TodaysTrainingHeight, applied to
                // SubEntities: 75 per sub-entry minus 11, or 0 when there are none or the list is
                // null.
                return (SubEntities?.Count ?? 0) == 0 ? 0 : SubEntities.Count * 75 - 11;
            }
        }

        public string TodaysTrainingHeadingText { get; set; }

        public bool IsToday { get; set; }

        public bool IsMoreMenuVisible { get; set; }

        public bool HasRepetitions
        {
            get
            {
                // True when any repetition count is positive, whether the total count or either
                // end of the reps range.
                return (RepetitionCount > 0 || RepsCountFrom > 0 || RepsCountTo > 0);
            }
        }

        public string RestTypeDisplay
        {
            get {
                // Any rest type without its own case shows the generic rest label.
                switch (RepsRestType)
                {
                    case Enums.RestType.Stand:
                        return "Ståvila";
                    case Enums.RestType.Walk:
                        return "Gång";
                    case Enums.RestType.Dalmedor:
                        return "Joggvila";
                    case Enums.RestType.Run:
                        return "Löpning";
                    default:
                        return "Vila";
                }
            }
        }
    }
}
