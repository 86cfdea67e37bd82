// Stand-in for Android.Util.DisplayMetrics (Xamarin.Android): the host's fixed tablet metrics.
namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = HostEnv.ScreenWidth;
        public int HeightPixels { get; set; } = HostEnv.ScreenHeight;
        public float Density { get; set; } = HostEnv.Density;
    }
}
