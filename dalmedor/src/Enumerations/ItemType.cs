/*
 * Content item kinds have fixed numeric codes. The codes 8 and 10 are skipped, so casting either
 * of those numbers yields an unnamed value.
 */
namespace dalmedor.Enumerations
{
    public enum ItemType 
    {
        Article = 1,
        ArticleComment = 2,
        BlogPost = 3,
        BlogPostComment = 4,
        ForumThread = 5,
        ForumPost = 6,
        Workout = 7,
        TranspirationFeedMessage = 9,
        CompetitionHeader = 11,
        CompetitionLogo = 12,
        Info = 13,
        Ad = 14
    }
}
