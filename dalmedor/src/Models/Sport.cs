/*
 * Describes a sport and holds the static tables that turn a sport index into a dalmedor sport id,
 * and that id into a color and a display name. Callers such as Workout.GetNew and
 * PersonalTrainingPlanEntity first pass a stored index or enum value through GetDalmedorId. They
 * then hand the result to GetColorFromDalmedorId, GetNameFromDalmedorId or SportIcon.GetEntity.
 * The instance Color property instead reads the sport's own hex string.
 */
using Xamarin.Forms;

namespace dalmedor.Models
{
    public class Sport
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int SortOrder { get; set; }
        public SportIcon Icon { get; set; }
        public string SportColor { get; set; }

        public Color Color
        {
            // An empty or null SportColor falls back to the fixed green; any other value goes to
            // Color.FromHex unchanged.
            get { return Color.FromHex(string.IsNullOrEmpty(SportColor)? "33a737" : SportColor); }
        }

        public static int MAX_SPORT_ID = 16;

        public Sport()
        {
        }

        /// <summary>
        /// Several indexes share one id: 10, 11, 12 and 98 all give 1, and 13 and 99 give 2. Index
        /// 1 and any unlisted index both give 0.
        /// </summary>
        public static int GetDalmedorId(int id)
        {
            switch (id)
            {
                // Index 0 gives 100, which SportIcon.GetEntity has its own glyph for. The color
                // and name tables below have no case for 100, so it gets their default grey and
                // default name.
                case 0: return 100;
                case 1: return 0;
                case 2: return 5;
                case 3: return 8;
                case 4: return 3;
                case 5: return 16;
                case 6: return 11;
                case 7: return 13;
                case 8: return 12;
                case 9: return 15;
                case 10:
                case 11:
                case 12:
                case 98: return 1;
                case 13:
                case 99: return 2;
            }
            return 0;
        }

        public static Color GetColorFromDalmedorId(int dalmedorId)
        {
            switch (dalmedorId)
            {
                case -1: return Color.FromHex("ffffff");
                case 0: return Color.FromHex("2a8f2e");
                case 1: return Color.FromHex("666666");
                case 2: return Color.FromHex("aaaaaa");
                case 3: return Color.FromHex("3e87a4");
                case 4: return Color.FromHex("0c6385");
                case 5: return Color.FromHex("ad3279");
                case 6: return Color.FromHex("7232ad");
                case 7: return Color.FromHex("9653a0");
                case 8: return Color.FromHex("3dbcac");
                case 9: return Color.FromHex("fff501");
                case 10: return Color.FromHex("c5360e");
                case 11: return Color.FromHex("d49705");
                case 12: return Color.FromHex("b07530");
                case 13: return Color.FromHex("fb465f");
                case 14: return Color.FromHex("2a8f2e");
                case 15: return Color.FromHex("f8413c");
                case 16: return Color.FromHex("adbc49"); //gång
                default: return Color.FromHex("a7a7a7");
                case 98:
                case 99:
                    return Color.FromHex("2a8f2e");
            }
        }

        public static string GetNameFromDalmedorId(int dalmedorId)
        {
            switch (dalmedorId)
            {
                case -1: return "Totalt";
                case 0: return "Löpning";
                case 1: return "Övrigt";
                case 2: return "Anteckning";
                case 3: return "Längdskidor";
                case 4: return "Rullskidor";
                case 5: return "Cykling";
                case 6: return "Mountainbike";
                case 7: return "Trainer/Spinnng";
                case 8: return "Simning";
                case 9: return "Multipass";
                case 10: return "Triathlon";
                case 11: return "Styrketräning";
                case 12: return "Gruppträning";
                case 13: return "Kampsport";
                case 15: return "Crossfit";
                case 16: return "Gång";
                case 99: return "Alla";
                default: return "Okänt";
            }
        }
    }

    public class SportVersion
    {

    }
}
