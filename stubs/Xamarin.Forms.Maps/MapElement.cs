// Stand-in for the Xamarin.Forms.Maps package (MapElement): what a map's MapElements hold.
namespace Xamarin.Forms.Maps
{
    public abstract class MapElement
    {
    }
}
