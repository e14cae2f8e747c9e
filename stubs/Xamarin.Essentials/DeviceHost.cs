// Stand-in for Xamarin.Essentials' link to the phone, written from the app's callers.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    /// <summary>
    /// What the device registers with DependencyService: Open shows what a URI names (a web page, a
    /// tel: number to dial, a geo: place on the map); PickPhoto lets the user pick an image from the
    /// gallery and gives its file's path, or null when they cancel.
    /// </summary>
    public interface IDeviceHost
    {
        void Open(string uri);
        Task<string> PickPhoto(string title);
    }

    static class DeviceLink
    {
        public static IDeviceHost Host => DependencyService.Get<IDeviceHost>();

        public static Task Open(string uri)
        {
            var host = Host;
            if (host != null)
                host.Open(uri);
            else
                Console.WriteLine("[open] " + uri);
            return Task.CompletedTask;
        }
    }
}
