// Stand-in for Mapsui.UI.Forms' Pin, written from the app's callers.
using Mapsui.UI.Forms;

namespace Mapsui.UI.Objects
{
    public enum PinType
    {
        Pin,
    }

    /// <summary>A marker at a place on a MapView, with a label and an address.</summary>
    public class Pin
    {
        public Pin(MapView mapView) => MapView = mapView;

        public MapView MapView { get; }

        public Position Position { get; set; }

        public PinType Type { get; set; }

        public string Label { get; set; }

        public string Address { get; set; }
    }
}
