// Stand-in for Android.Graphics.Bitmap (Xamarin.Android): wraps an SKBitmap; Compress encodes
// with SkiaSharp.
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        internal SKBitmap Native;

        internal Bitmap(SKBitmap bitmap)
        {
            Native = bitmap;
        }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            SKBitmap bitmap = new SKBitmap(width, height, SKColorType.Rgb565, SKAlphaType.Opaque);
            bitmap.Erase(SKColors.Black);
            return new Bitmap(bitmap);
        }

        public int Width
        {
            get { return Native.Width; }
        }

        public int Height
        {
            get { return Native.Height; }
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (SKImage image = SKImage.FromBitmap(Native))
            using (SKData data = image.Encode(format == CompressFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, quality))
            {
                if (data == null)
                {
                    return false;
                }
                data.SaveTo(stream);
                return true;
            }
        }

        public void Recycle()
        {
        }

        public enum Config
        {
            Rgb565
        }

        public enum CompressFormat
        {
            Jpeg,
            Png
        }
    }
}
