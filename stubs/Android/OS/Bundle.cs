// Stand-in for Android.OS.Bundle (Xamarin.Android): the saved-state parameter of lifecycle calls.
namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
    }
}
