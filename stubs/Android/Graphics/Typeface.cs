// Stand-in for Android.Graphics.Typeface (Xamarin.Android): only passed as null.
namespace Android.Graphics
{
    public class Typeface : Java.Lang.Object
    {
    }
}
