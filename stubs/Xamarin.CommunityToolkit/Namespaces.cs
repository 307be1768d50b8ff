// Stand-in for the Xamarin.CommunityToolkit package (1.x): the XAML namespace mapping and the
// namespaces that the app imports without using anything from them.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Converters")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Extensions")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]

namespace Xamarin.CommunityToolkit
{
    // Keeps the imported namespace in existence.
    internal static class NamespacePlaceholder { }
}

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    // Keeps the imported namespace in existence.
    internal static class NamespacePlaceholder { }
}
