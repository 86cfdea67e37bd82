// Stand-in for Android.Graphics.Point (Xamarin.Android): a class, so copies share and == compares identity.
namespace Android.Graphics
{
    public class Point : Java.Lang.Object
    {
        public Point()
        {
        }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public Point(Point src)
        {
            X = src.X;
            Y = src.Y;
        }

        public int X { get; set; }
        public int Y { get; set; }
    }
}
