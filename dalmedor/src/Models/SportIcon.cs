/*
 * Picks the icon-font glyph string for a dalmedor sport id, the value Sport.GetDalmedorId
 * produces. Entity applies that lookup to the icon's own SportId on every read, so it follows any
 * change to SportId.
 */
namespace dalmedor.Models
{
    public class SportIcon
    {
        public int Id { get; set; }
        public int SportId { get; set; }
        public int Unicode { get; }
        public string Entity { get { return GetEntity(SportId); } }

        public static string GetEntity(int sportId)
        {
            switch (sportId)
            {
                case 1: return "\xf335";
                case 2: return "\xf10e";
                case 3: return "\xf7ca"; //fa-skiing-nordic
                case 4: return "\xf7ca"; //fa-skiing-nordic
                case 5: return "\xf84a"; //fa-biking-mountain
                case 6: return "\xf84a"; //fa-biking-mountain
                case 7: return "\xf84a"; //fa-biking-mountain
                case 8: return "\xf5c4"; //fa-swimmer
                case 9: return "\xf03a";
                case 10: return "\xf39b";
                case 11: return "\xf44b"; //fa-dumbbell
                case 12: return "\xf0c0"; //fa-users
                case 13: return "\xf438";
                // Id 15 returns two plain letters rather than a single escaped character.
                case 15: return "XF"; //Crossfit
                case 16: return "\xf554"; //fa-walking
                case 100: return "\xf236";
                // Unlisted ids, including 0, 14, 98 and 99, share this default glyph.
                default: return "\xf70c";                
            }
        }
    }
}
