using Xamarin.Forms;

namespace barberbooking.CustomView
{
    /// <summary>
    /// A ContentView as tall as it is wide (the service tiles of ClientePrenota).
    /// </summary>
    public class SquareView : ContentView
    {
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width > 0 && HeightRequest != width)
                HeightRequest = width;
        }
    }
}
