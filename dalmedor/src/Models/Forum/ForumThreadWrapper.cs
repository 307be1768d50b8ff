namespace dalmedor.Models.Forum
{
    /// <summary>
    /// Carries a thread and a post together in one payload.
    /// </summary>
    public class ForumThreadWrapper
    {
        /// <summary>
        /// Get forum thread.
        /// </summary>
        public ForumThread Thread { get; set; }

        /// <summary>
        /// Create or edit forum post.
        /// </summary>
        public ForumPost Post { get; set; }
    }
}
