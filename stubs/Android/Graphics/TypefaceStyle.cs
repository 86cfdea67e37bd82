// Stand-in for Android.Graphics.TypefaceStyle (Xamarin.Android).
namespace Android.Graphics
{
    public enum TypefaceStyle
    {
        Bold = 1
    }
}
