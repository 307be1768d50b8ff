/*
 * Pairs one forum category with a list of forum threads.
 */
using System.Collections.Generic;

namespace dalmedor.Models.Forum
{
    public class ForumCategoryThreadWrapper
    {
        public ForumCategory Category { get; set; }
        public List<ForumThread> Threads { get; set; }
    }
}
