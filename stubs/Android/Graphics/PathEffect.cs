// Stand-in for Android.Graphics.PathEffect (Xamarin.Android): holds an SKPathEffect.
using SkiaSharp;

namespace Android.Graphics
{
    public class PathEffect : Java.Lang.Object
    {
        internal SKPathEffect Native;
    }
}
