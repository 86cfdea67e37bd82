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
            if (config == Config.Argb8888)
            {
                SKBitmap clear = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Premul);
                clear.Erase(SKColors.Transparent);
                return new Bitmap(clear);
            }
            SKBitmap bitmap = new SKBitmap(width, height, SKColorType.Rgb565, SKAlphaType.Opaque);
            bitmap.Erase(SKColors.Black);
            return new Bitmap(bitmap);
        }

        // The source's (x, y, width, height) part through the matrix, moved to the origin.
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            // The filter argument is ignored here, while Android uses it to pick bilinear sampling
            // when the matrix scales or rotates.
            SKMatrix matrix = m != null ? m.Native : SKMatrix.Identity;
            SKRect bounds = matrix.MapRect(new SKRect(0, 0, width, height));
            SKBitmap bitmap = new SKBitmap((int)System.Math.Round(bounds.Width), (int)System.Math.Round(bounds.Height), source.Native.ColorType, source.Native.AlphaType);
            bitmap.Erase(SKColors.Transparent);
            using (SKCanvas canvas = new SKCanvas(bitmap))
            {
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.Concat(matrix);
                canvas.ClipRect(new SKRect(0, 0, width, height));
                canvas.DrawBitmap(source.Native, -x, -y);
            }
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

        /// <summary>
        /// Does nothing in this stub, while Android frees the pixels and makes later use of the
        /// bitmap throw.
        /// </summary>
        public void Recycle()
        {
        }

        public enum Config
        {
            Rgb565,
            Argb8888
        }

        public enum CompressFormat
        {
            Jpeg,
            Png
        }
    }
}
