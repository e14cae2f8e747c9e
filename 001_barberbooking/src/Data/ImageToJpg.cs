using System.IO;

namespace barberbooking.Data
{
    /// <summary>
    /// Platform service (DependencyService): re-encodes an image as JPEG at the given quality,
    /// scaled so that its longer side is at most maxSize pixels.
    /// </summary>
    public interface ImageToJpg
    {
        Stream GetStream(Stream source, int quality, int maxSize);
    }
}
