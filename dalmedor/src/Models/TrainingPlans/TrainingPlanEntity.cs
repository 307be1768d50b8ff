/*
 * Describes one item of a training plan: its place by day and sort order, its workout and training
 * type, and its parameters. Each parameter, such as distance, duration, pace, heart rate, effort,
 * power, cadence, weight, repetitions or rest, is a from/to range paired with a descriptor type.
 * Items nest through SubEntities and carry images, videos and links. The computed properties
 * derive an icon, a color, visibility flags, a display label and a layout height from these fields
 * on each read, and raise no change notifications.
 */
using dalmedor.Models.TrainingPlans.Enums;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace dalmedor.Models.TrainingPlans
{
    public class TrainingPlanEntity
    {
        public int Id { get; set; }
        public int OrganizationId { get; set; }
        public int CreatedById { get; set; }
        public DateTime CreatedAt { get; set; }
        public int LastEditedById { get; set; }
        public DateTime? LastEditedAt { get; set; }

        // Relations
        public int TrainingPlanId { get; set; }
        public int ParentId { get; set; }

        // Ordering
        public int DayIndex { get; set; }
        public int SortOrder { get; set; }

        // Main properties
        public TrainingPlanEntityType EntityType { get; set; }
        public EntityWorkoutType WorkoutType { get; set; }
        public EntityTrainingType TrainingType { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }

        // Training parameters
        public EntityDescriptorType DistanceType { get; set; }
        /// <summary>
        /// Only the From values feed HasDistanceAndDuration and HasDistanceOrDuration; a To value
        /// alone does not count.
        /// </summary>
        public double DistanceFrom { get; set; }
        public double DistanceTo { get; set; }
        public EntityDescriptorType DurationType { get; set; }
        public double DurationFrom { get; set; }
        public double DurationTo { get; set; }
        public EntityDescriptorType PaceType { get; set; }
        public double PaceFrom { get; set; }
        public double PaceTo { get; set; }
        public EntityDescriptorType HeartrateType { get; set; }
        public int HeartrateFrom { get; set; }
        public int HeartrateTo { get; set; }
        public EntityDescriptorType EffortType { get; set; }
        public int EffortFrom { get; set; }
        public int EffortTo { get; set; }
        /// <summary>
        /// EffortUnitRange.GetRange maps this unit to lower and upper bounds.
        /// </summary>
        public EffortUnit EffortUnit { get; set; }

        // Power
        public EntityDescriptorType PowerType { get; set; }
        public double PowerFrom { get; set; }
        public double PowerTo { get; set; }
        public PowerUnit PowerUnit { get; set; }

        // Cadence
        public EntityDescriptorType CadenceType { get; set; }
        public double CadenceFrom { get; set; }
        public double CadenceTo { get; set; }

        // Weight
        public EntityDescriptorType WeightType { get; set; }
        public double WeightFrom { get; set; }
        public double WeightTo { get; set; }

        public int RepetitionCount { get; set; }
        public int RepsCountFrom { get; set; }
        public int RepsCountTo { get; set; }

        public RestType RepsRestType { get; set; }
        public RestUnit RepsRestUnit { get; set; }
        public EntityDescriptorType RepsRestValueType { get; set; }
        public double RepsRestValueFrom { get; set; }
        public double RepsRestValueTo { get; set; }
        public EntityDescriptorType RepsRestPaceType { get; set; }
        public double RepsRestPaceFrom { get; set; }
        public double RepsRestPaceTo { get; set; }
        public bool IncludeRest { get; set; }
        public bool IsRest { get; set; }

        // Nested structure & media
        public List<TrainingPlanEntity> SubEntities { get; set; }
        public List<Image> Images { get; set; }
        public List<Video> Videos { get; set; }
        public List<Link> Links { get; set; }

        // UI-related properties
        public string IconUnicode
        {
            get
            {
                // Maps TrainingType through Sport.GetDalmedorId before looking up the icon, so the
                // enum value is not used as the id directly.
                int id = Sport.GetDalmedorId((int)TrainingType);
                return SportIcon.GetEntity(id);
            }
        }

        /// <summary>
        /// Uses the same mapped id as IconUnicode, so the icon and the color come from one sport
        /// id.
        /// </summary>
        public Color IconColor
        {
            get
            {
                int id = Sport.GetDalmedorId((int)TrainingType);
                return Sport.GetColorFromDalmedorId(id);
            }
        }

        public bool HasDistanceAndDuration
        {
            get
            {
                // Both lower bounds must be positive; a zero or negative value counts as unset.
                return DistanceFrom > 0 && DurationFrom > 0;
            }
        }

        public bool HasDistanceOrDuration
        {
            get
            {
                return DistanceFrom > 0 || DurationFrom > 0;
            }
        }

        public bool IsGpsEnabled
        {
            get
            {
                // GPS follows HasDistance, so only the distance-based training types enable it.
                return TrainingPlans.Enums.WorkoutProperties.HasDistance(this.TrainingType);
            }
        }

        /// <summary>
        /// SubEntities may be null; three sub-entities give 3 × 75 − 11 = 214, while null or empty
        /// gives 0 rather than −11.
        /// </summary>
        public double TodaysTrainingHeight
        {
            get
            {
                // return the height needed for the subentities
                return (SubEntities?.Count ?? 0) == 0 ? 0: SubEntities.Count  * 75 - 11;
 
            }
        }

        public string TodaysTrainingHeadingText { get; set; }
        public bool IsToday { get; set; }

        public bool IsDone { get; set; }
        public bool IsMoreMenuVisible { get; set; }

        public bool HasRepetitions
        {
            get
            {
                // Any positive repetition count or reps bound counts as having repetitions.
                return RepetitionCount > 0 || RepsCountFrom > 0 || RepsCountTo > 0;
            }
        }
        /// <summary>
        /// Returns Id unchanged, exposing the same value under a second name.
        /// </summary>
        public int TrainingPlanEntityId
        {
            get
            {
                return Id;
                
            }
        }

        /// <summary>
        /// Swedish label for each listed rest type; any unlisted value shows the generic rest
        /// label.
        /// </summary>
        public string RestTypeDisplay
        {
            get
            {

                switch(RepsRestType)
                {
                    case RestType.Stand:
                        return "Ståvila";
                    case RestType.Walk:
                        return "Gång";
                    case RestType.Dalmedor:
                        return "Joggvila";
                    case RestType.Run:
                        return "Löpning";
                    default:    
                        return "Vila";
                }

            }
        }


        public bool IsRestDurationVisible
        {
            get
            {
                // Visible only with repetitions, a nonzero rest lower bound and a Duration rest
                // unit; a negative value also counts as nonzero.
                return HasRepetitions && (RepsRestValueFrom != 0 && RepsRestUnit == RestUnit.Duration);

            }
        }

        public bool IsRestDistanceVisible
        {
            get
            {
                // Same rule as the duration flag, but for a Distance rest unit.
                return HasRepetitions && (RepsRestValueFrom != 0 && RepsRestUnit == RestUnit.Distance);

            }
        }



    } // class
}
