// Stand-in for Android.Graphics.Path (Xamarin.Android): hands on to SKPath.
using SkiaSharp;

namespace Android.Graphics
{
    public class Path : Java.Lang.Object
    {
        internal readonly SKPath Native = new SKPath();

        public void MoveTo(float x, float y)
        {
            Native.MoveTo(x, y);
        }

        public void LineTo(float x, float y)
        {
            Native.LineTo(x, y);
        }

        public void AddPath(Path src)
        {
            Native.AddPath(src.Native);
        }

        public void Close()
        {
            Native.Close();
        }

        public void Reset()
        {
            Native.Reset();
        }

        protected override void Dispose(bool disposing)
        {
            Native.Dispose();
        }
    }
}
