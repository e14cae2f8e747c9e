// Stand-in for Xamarin.Essentials' MediaPicker, written from the app's callers.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public class FileResult
    {
        public FileResult(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class MediaPicker
    {
        /// <summary>The photo the user picks from the device's gallery; null when they cancel.</summary>
        public static async Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null)
        {
            var host = DeviceLink.Host;
            if (host == null)
            {
                Console.WriteLine("[gallery] " + options?.Title + ": no photo");
                return null;
            }
            string path = await host.PickPhoto(options?.Title);
            return path == null ? null : new FileResult(path);
        }
    }
}
