// Stand-in for the PanCardView package (namespace PanCardView.Extensions): the project imports the
// namespace and uses nothing from it, so it holds only this marker.
namespace PanCardView.Extensions
{
    internal static class Namespace
    {
    }
}
