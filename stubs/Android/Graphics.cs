// Stand-in for Android.Graphics: colours, and bitmaps decoded, scaled and compressed with SkiaSharp.
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }
    }

    public class Bitmap
    {
        internal SKBitmap Skia;

        public int Width => Skia.Width;
        public int Height => Skia.Height;

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) =>
            new Bitmap { Skia = src.Skia.Resize(new SKImageInfo(dstWidth, dstHeight), filter ? SKFilterQuality.High : SKFilterQuality.None) };

        /// <summary>
        /// Always returns true here, whatever the encoder produced, while Android's Compress
        /// returns false when the bitmap could not be compressed.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (SKData data = SKImage.FromBitmap(Skia).Encode(format == CompressFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, quality))
                data.SaveTo(stream);
            return true;
        }

        public sealed class CompressFormat
        {
            public static readonly CompressFormat Jpeg = new CompressFormat();
            public static readonly CompressFormat Png = new CompressFormat();
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Null when the stream holds no image Android can read.</summary>
        public static Bitmap DecodeStream(Stream stream) => SKBitmap.Decode(stream) is SKBitmap bitmap ? new Bitmap { Skia = bitmap } : null;
    }
}
