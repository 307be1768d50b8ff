// Stands in for Android.Widget (Mono.Android): PopupServiceAndroid imports the namespace and uses
// nothing from it; a namespace exists only through a type in it.
namespace Android.Widget
{
    static class NamespaceMarker
    {
    }
}
