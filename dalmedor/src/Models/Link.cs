/*
 * Holds a named link belonging to an organization, with its text, target, description, and who
 * created it and when.
 */
using System;

namespace dalmedor.Models
{
    public class Link
    {
        public int OrganizationId { get; set; }
        public int CreatedById { get; set; }
        public DateTime CreatedAt { get; set; }
        public string Name { get; set; }
        public string LinkText { get; set; }
        public string LinkTarget { get; set; }
        public string Description { get; set; }
    }
}
