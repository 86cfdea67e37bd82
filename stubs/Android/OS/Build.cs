// Stand-in for Android.OS.Build (Xamarin.Android): the device the host plays, an Android 13 tablet.
namespace Android.OS
{
    public static class Build
    {
        public static string Manufacturer = "Host";
        public static string Model = "Console Tablet";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt = BuildVersionCodes.Tiramisu;
            public static string Release = "13";
        }
    }
}
