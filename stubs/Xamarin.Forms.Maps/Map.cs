// Stand-in for the Xamarin.Forms.Maps package (Map): keeps pins, elements and region, draws nothing.
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        public ObservableCollection<MapElement> MapElements { get; } = new ObservableCollection<MapElement>();

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public bool IsShowingUser { get; set; }

        public MapType MapType { get; set; }

        // The region last moved to (null before any move).
        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
        }
    }
}
