// Stand-in for Android.Graphics.Canvas (Xamarin.Android): draws through SkiaSharp.
using SkiaSharp;

namespace Android.Graphics
{
    public class Canvas : Java.Lang.Object
    {
        internal readonly SKCanvas Native;

        public Canvas(Bitmap bitmap)
        {
            // There is no mutability check here, while Android throws IllegalStateException when
            // given an immutable bitmap, such as one from BitmapFactory.
            Native = new SKCanvas(bitmap.Native);
        }

        public void DrawPath(Path path, Paint paint)
        {
            Native.DrawPath(path.Native, paint.Native);
        }

        public void DrawRect(Rect r, Paint paint)
        {
            Native.DrawRect(SKRect.Create(r.Left, r.Top, r.Width(), r.Height()), paint.Native);
        }

        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
        {
            Native.DrawRect(new SKRect(left, top, right, bottom), paint.Native);
        }

        public void DrawCircle(float cx, float cy, float radius, Paint paint)
        {
            Native.DrawCircle(cx, cy, radius, paint.Native);
        }

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
        {
            Native.DrawLine(startX, startY, stopX, stopY, paint.Native);
        }

        public void DrawText(string text, float x, float y, Paint paint)
        {
            Native.DrawText(text, x, y, SKTextAlign.Left, paint.Font, paint.Native);
        }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            Native.DrawBitmap(bitmap.Native, left, top, paint?.Native);
        }

        protected override void Dispose(bool disposing)
        {
            Native.Dispose();
        }
    }
}
