// Stand-in for Android.OS.BuildVersionCodes (Xamarin.Android): API levels.
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Tiramisu = 33
    }
}
