// Stand-in for Mapsui.UI.Forms' MapView, written from the app's callers.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Mapsui.Layers;
using Mapsui.Projections;
using Mapsui.UI.Objects;
using Xamarin.Forms;

namespace Mapsui.UI.Forms
{
    public class PinClickedEventArgs : EventArgs
    {
        public PinClickedEventArgs(Pin pin) => Pin = pin;

        public Pin Pin { get; }
    }

    /// <summary>
    /// A view showing a Mapsui map with pins on it. The pins are drawn as points of a "Pins" layer on
    /// the map; the device raises PinClicked through SendPinClicked when one is tapped. Navigation asked
    /// of the map waits until the view has a size.
    /// </summary>
    public class MapView : View
    {
        readonly MemoryLayer pinLayer = new MemoryLayer("Pins");
        Map map;

        public MapView()
        {
            Pins.CollectionChanged += (s, e) =>
            {
                pinLayer.Features = Pins.Select(ToFeature).ToList();
                pinLayer.DataHasChanged();
            };
        }

        public Map Map
        {
            get => map;
            set
            {
                map?.Layers.Remove(pinLayer);
                map = value;
                map?.Layers.Add(pinLayer);
                if (map != null && Width > 0 && Height > 0)
                    map.Navigator.SetSize(Width, Height);
                OnPropertyChanged();
            }
        }

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public bool IsMyLocationButtonVisible { get; set; } = true;

        public bool IsZoomButtonVisible { get; set; } = true;

        public bool IsNorthingButtonVisible { get; set; } = true;

        public event EventHandler<PinClickedEventArgs> PinClicked;

        /// <summary>Raises PinClicked for a pin of this view that the user tapped.</summary>
        public void SendPinClicked(Pin pin) => PinClicked?.Invoke(this, new PinClickedEventArgs(pin));

        /// <summary>The map's viewport takes the view's size, which starts the navigation asked for before.</summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            map?.Navigator.SetSize(width, height);
        }

        static IFeature ToFeature(Pin pin)
        {
            var (x, y) = SphericalMercator.FromLonLat(pin.Position.Longitude, pin.Position.Latitude);
            var feature = new PointFeature(x, y);
            feature["Label"] = pin.Label;
            feature["Address"] = pin.Address;
            return feature;
        }
    }
}
