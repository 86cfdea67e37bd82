// Stand-in for Android.Graphics.Rect (Xamarin.Android): a class with mutable edges.
namespace Android.Graphics
{
    /// <summary>
    /// Equals here compares identity, while Android's Rect equals any rect with the same edges.
    /// </summary>
    public sealed class Rect : Java.Lang.Object
    {
        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        public int Width()
        {
            return Right - Left;
        }

        public int Height()
        {
            return Bottom - Top;
        }
    }
}
