// Stand-in for Android.Graphics.Drawables.Drawable (Xamarin.Android): the base of backgrounds.
namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        // Draws the drawable over a view of this size.
        internal abstract void Draw(SkiaSharp.SKCanvas canvas, float width, float height);
    }
}
