/*
 * Holds an organization's id, name and whether it is active.
 */
namespace dalmedor.Models
{
    public class Organization
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
    }
}
