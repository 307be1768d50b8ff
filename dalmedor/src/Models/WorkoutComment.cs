/*
 * Holds one comment on a workout: its author, when it was posted and an optional edit time.
 */
using System;

namespace dalmedor.Models
{
    public class WorkoutComment
    {
        public int CommentId { get; set; }
        public DalmedorUser User { get; set; }
        public DateTime DateTime { get; set; }
        public DateTime? EditedAt { get; set; }
        public string Comment { get; set; }

        /// <summary>
        /// Compares the author's id with the signed-in user's id. User must be set or reading this
        /// throws.
        /// </summary>
        public bool IsMine => User.Id == Models.Person.GetUserDalmedorId();
    }
}
