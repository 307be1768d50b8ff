/*
 * Links a person to a training plan with optional start, end and creation dates. It also carries
 * the entries to show for today, plus the height and heading text used to display them.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace dalmedor.Models.TrainingPlans
{
    public class PersonalTrainingPlan
    {
        public int Id { get; set; }
        public int PersonId { get; set; }
        public string EmailAddress { get; set; }
        public int TrainingPlanId { get; set; }
        public DateTime? FirstDay { get; set; }
        public DateTime? LastDay { get; set; }
        public DateTime? Created { get; set; }
        public TrainingPlan Plan { get; set; }
        public List<PersonalTrainingPlanEntity> TodaysTraining { get; set; }

        private List<PersonalTrainingPlanEntity> restDays
        {
            get
            {
                // Returns a new list of today's Rest and Note entries on each read, or an empty
                // list when TodaysTraining is null.
                return TodaysTraining == null ? new List<PersonalTrainingPlanEntity>() : TodaysTraining.FindAll(o => o.TrainingType == Enums.EntityTrainingType.Rest || o.TrainingType == Enums.EntityTrainingType.Note);
            }
        }

        public double TodaysTrainingHeight
        {
            get
            {
                // 75 per entry minus 11, e.g. 3 entries give 214; a null or empty list gives 0
                // rather than -11.
                return (TodaysTraining?.Count ?? 0) == 0? 0 : TodaysTraining.Count * 75 - 11;
            }
        }

        public string TodaysTrainingHeadingText { get; set; }        
    }
}
