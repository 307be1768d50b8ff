/*
 * Declares an empty view model for a forum category page.
 */
namespace dalmedor.ViewModels
{
    public class ForumCategoryViewModel : BaseViewModel
    {
        public ForumCategoryViewModel()
        {
        }
    }
}
