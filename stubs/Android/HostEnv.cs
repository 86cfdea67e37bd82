// Stand-in host settings (no Android counterpart): the data root, the app folder, the fixed
// tablet metrics and the settings read from environment variables.
using System;

namespace Android
{
    public static class HostEnv
    {
        public static string DataRoot = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "droid-data");
        public static string AppDir = AppContext.BaseDirectory;
        public static int ScreenWidth = 1280, ScreenHeight = 800;
        public static float Density = 1f;

        public static string Setting(string name)
        {
            string value = System.Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? null : value;
        }
    }
}
