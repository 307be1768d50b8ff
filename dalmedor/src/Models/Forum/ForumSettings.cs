/*
 * Five boolean forum display preferences, covering what to hide and how to sort.
 */
namespace dalmedor.Models.Forum
{
    public class ForumSettings
    {
        public bool HideBuyAndSell { get; set; }
        public bool HideReadThreads { get; set; }
        public bool HideLastThreads { get; set; }
        public bool SortDescending { get; set; }
        public bool SortHierarchical { get; set; }
    }
}
