// Stand-in for Mapsui.UI.Forms' Position, written from the app's callers.
namespace Mapsui.UI.Forms
{
    /// <summary>A place in degrees (WGS84).</summary>
    public readonly struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }
}
