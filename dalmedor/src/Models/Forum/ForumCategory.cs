/*
 * Forum category record with an id, name, active flag and short sort order.
 */
namespace dalmedor.Models.Forum
{
    public class ForumCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
        public short SortOrder { get; set; }
    }
}
