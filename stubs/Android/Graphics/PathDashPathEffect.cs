// Stand-in for Android.Graphics.PathDashPathEffect (Xamarin.Android): stamps a shape along the
// path; hands on to SKPathEffect.Create1DPath.
using SkiaSharp;

namespace Android.Graphics
{
    public class PathDashPathEffect : PathEffect
    {
        public PathDashPathEffect(Path shape, float advance, float phase, Style style)
        {
            Native = SKPathEffect.Create1DPath(shape.Native, advance, phase, SKPath1DPathEffectStyle.Rotate);
        }

        public enum Style
        {
            Rotate
        }
    }
}
