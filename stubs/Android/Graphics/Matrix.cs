// Stand-in for Android.Graphics.Matrix (Xamarin.Android): an SKMatrix, applied by
// Bitmap.CreateBitmap(source, x, y, width, height, matrix, filter).
using SkiaSharp;

namespace Android.Graphics
{
    public class Matrix : Java.Lang.Object
    {
        internal SKMatrix Native = SKMatrix.Identity;

        public bool PostRotate(float degrees)
        {
            Native = Native.PostConcat(SKMatrix.CreateRotationDegrees(degrees));
            return true;
        }
    }
}
