/*
 * Plain data holder for one carousel entry: an image, several texts, a link and a flag that marks
 * the entry as a video.
 */
namespace dalmedor.Models
{
    public class CarouselItem
    {
        public CarouselItem()
        {
        }

        public string ImageUrl { get; set; }
        public string Name { get; set; }
        public string Caption { get; set; }
        public string Text { get; set; }
        public string Link { get; set; }
        public bool IsVideo { get; set; }
    }
}
