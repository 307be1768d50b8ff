/*
 * Describes a promotional banner tied to an organisation and a race, and turns its SportColor
 * string into a Xamarin.Forms Color for the border.
 */
using Xamarin.Forms;

namespace dalmedor.Models
{
    public class Banner
    {
        public int OrgId { get; set; }
        public int RaceId { get; set; }
        public string SportColor { get; set; }
        public string ImageUrl { get; set; }
        public string LinkUrl { get; set; }
        public string LinkText { get; set; }
        public int LinkType { get; set; }
        /// <summary>
        /// Color.FromHex parses SportColor again on every read, so a change to SportColor shows up
        /// on the next read.
        /// </summary>
        public Color BorderColor => Color.FromHex(SportColor);
    }
}
