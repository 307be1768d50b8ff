// Stand-in for Xamarin.CommunityToolkit.ObjectModel.ObservableRangeCollection<T> (Xamarin.CommunityToolkit 1.x).
using System.Collections.ObjectModel;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    /// <summary>An ObservableCollection (the app only creates it and uses the base members).</summary>
    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
    }
}
