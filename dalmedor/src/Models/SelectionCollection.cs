/*
 * Groups the option lists offered for choosing: sports, main and user workout types, equipment,
 * friends and routes, each a settable list that stays null until assigned.
 */
using dalmedor.Utils;
using System.Collections.Generic;

namespace dalmedor.Models
{
    public class SelectionCollection
    {
        public List<Sport> Sports { get; set; } // dalmedor.Models.Sport
        public List<WorkoutType> MainWorkoutTypes { get; set; } // dalmedor.Models.WorkoutType
        public List<WorkoutType> UserWorkoutTypes { get; set; } // dalmedor.Models.WorkoutType
        public List<Equipment> Equipment { get; set; } // dalmedor.Models.Equipment
        public List<DalmedorUser> Friends { get; set; } // dalmedor.Models.DalmedorUser
        public List<Route> Routes { get; set; }

    }
}
