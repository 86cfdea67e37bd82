// Stand-in for Android.Graphics.Drawables.Drawable (Xamarin.Android): the base of backgrounds.
namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
    }
}
