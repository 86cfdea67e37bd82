// Stand-in for Android.Content.Res.Configuration and Orientation (Xamarin.Android): the host's fixed landscape tablet.
namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation
        {
            get { return HostEnv.ScreenWidth >= HostEnv.ScreenHeight ? Orientation.Landscape : Orientation.Portrait; }
        }
    }

    public enum Orientation
    {
        Portrait = 1,
        Landscape = 2
    }
}
