// Stand-in for the Xamarin.Forms.Maps package (MapType).
namespace Xamarin.Forms.Maps
{
    public enum MapType
    {
        Street
    }
}
