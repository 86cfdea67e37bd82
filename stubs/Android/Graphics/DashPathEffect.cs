// Stand-in for Android.Graphics.DashPathEffect (Xamarin.Android): hands on to SKPathEffect.CreateDash.
using SkiaSharp;

namespace Android.Graphics
{
    public class DashPathEffect : PathEffect
    {
        public DashPathEffect(float[] intervals, float phase)
        {
            Native = SKPathEffect.CreateDash(intervals, phase);
        }
    }
}
