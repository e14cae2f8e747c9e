using System;
using Xamarin.Forms;

namespace barberbooking.CustomView
{
    /// <summary>
    /// A Frame rounded into a circle: its corner radius follows half of its shorter side.
    /// </summary>
    public class FrameRoundedView : Frame
    {
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width > 0 && height > 0)
                CornerRadius = (float)(Math.Min(width, height) / 2);
        }
    }
}
