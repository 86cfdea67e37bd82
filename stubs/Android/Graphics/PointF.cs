// Stand-in for Android.Graphics.PointF (Xamarin.Android): a class with float X and Y.
namespace Android.Graphics
{
    public class PointF : Java.Lang.Object
    {
        public PointF()
        {
        }

        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public PointF(Point p)
        {
            X = p.X;
            Y = p.Y;
        }

        public float X { get; set; }
        public float Y { get; set; }
    }
}
