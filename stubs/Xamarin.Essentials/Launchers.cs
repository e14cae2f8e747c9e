// Stand-in for Xamarin.Essentials' Browser, Launcher and PhoneDialer, written from the app's callers.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External,
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode) => DeviceLink.Open(uri);
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri) => DeviceLink.Open(uri);

        public static Task OpenAsync(Uri uri) => DeviceLink.Open(uri.ToString());
    }

    public static class PhoneDialer
    {
        /// <summary>Opens the dialer with the number typed in, for the user to call.</summary>
        public static void Open(string number) => DeviceLink.Open("tel:" + number);
    }
}
