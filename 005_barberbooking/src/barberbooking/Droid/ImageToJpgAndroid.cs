using System;
using System.IO;
using Android.Graphics;
using barberbooking.Data;
using Xamarin.Forms;

[assembly: Dependency(typeof(barberbooking.Droid.ImageToJpgAndroid))]
namespace barberbooking.Droid
{
    /// <summary>
    /// Re-encodes an image as JPEG, scaled down so that its longer side is at most maxSize pixels.
    /// </summary>
    public class ImageToJpgAndroid : ImageToJpg
    {
        public Stream GetStream(Stream source, int quality, int maxSize)
        {
            Bitmap bitmap = BitmapFactory.DecodeStream(source) ?? throw new InvalidDataException("Not an image");
            float scala = Math.Min(1f, (float)maxSize / Math.Max(bitmap.Width, bitmap.Height));
            if (scala < 1f)
                bitmap = Bitmap.CreateScaledBitmap(bitmap, (int)(bitmap.Width * scala), (int)(bitmap.Height * scala), true);
            MemoryStream jpg = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, quality, jpg);
            return jpg;
        }
    }
}
