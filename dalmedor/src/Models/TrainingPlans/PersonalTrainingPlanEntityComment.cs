/*
 * Holds a free-text comment tied to one personal training plan entry by its id.
 */
namespace dalmedor.Models.TrainingPlans
{
    public class PersonalTrainingPlanEntityComment
    {
        public int Id { get; set; }
        public int PersonalTrainingPlanEntityId { get; set; }
        public string Comment { get; set; }
    }
}
