// Stand-in for the Android.Content.PM enums (Xamarin.Android) the code names.
using System;

namespace Android.Content.PM
{
    public enum Permission
    {
        Granted = 0,
        Denied = -1
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum ScreenOrientation
    {
        SensorLandscape = 6
    }
}
