// Stand-in for Android.OS.Looper (Xamarin.Android): the host's one UI thread.
namespace Android.OS
{
    public class Looper : Java.Lang.Object
    {
        static readonly Looper main = new Looper();

        Looper()
        {
        }

        public static Looper MainLooper
        {
            get { return main; }
        }
    }
}
