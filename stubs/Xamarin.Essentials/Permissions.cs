// Stands in for the phone's permission requests (Xamarin.Essentials Permissions). The app only
// imports the class (ChartViewModel: `using static Xamarin.Essentials.Permissions`) and asks for
// nothing through it, so it holds nothing.
namespace Xamarin.Essentials
{
    public static class Permissions
    {
    }
}
