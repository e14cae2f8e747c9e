// Stand-in for Xamarin.Essentials' MainThread, Connectivity and DeviceDisplay, written from the app's callers.
using System;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
    }

    public enum NetworkAccess
    {
        None,
        Local,
        Internet,
    }

    public static class Connectivity
    {
        /// <summary>Internet when a network is up; otherwise only this machine (where the app's server stand-in runs).</summary>
        public static NetworkAccess NetworkAccess => NetworkInterface.GetIsNetworkAvailable() ? NetworkAccess.Internet : NetworkAccess.Local;
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        /// <summary>Width in pixels.</summary>
        public double Width { get; }

        /// <summary>Height in pixels.</summary>
        public double Height { get; }

        /// <summary>Pixels per device-independent unit.</summary>
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>The screen the Forms platform runs on.</summary>
        public static DisplayInfo MainDisplayInfo =>
            new DisplayInfo(Xamarin.Forms.Device.Info.PixelScreenSize.Width, Xamarin.Forms.Device.Info.PixelScreenSize.Height, Xamarin.Forms.Device.Info.ScalingFactor);
    }
}
