// Stand-in for the Xamarin.Forms.Maps package (Pin, PinType).
namespace Xamarin.Forms.Maps
{
    public class Pin
    {
        public string Label { get; set; }

        public Position Position { get; set; }

        public PinType Type { get; set; }
    }

    public enum PinType
    {
        Generic,
        Place,
        SearchResult
    }
}
