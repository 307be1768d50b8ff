// Stand-in for the Xamarin.Forms.Maps package (Polyline): a line through positions, not drawn.
using System.Collections.Generic;

namespace Xamarin.Forms.Maps
{
    public class Polyline : MapElement
    {
        public IList<Position> Geopath { get; } = new List<Position>();

        public Color StrokeColor { get; set; }

        public float StrokeWidth { get; set; }
    }
}
