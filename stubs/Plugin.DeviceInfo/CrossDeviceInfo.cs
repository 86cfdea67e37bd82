// Stand-in for Plugin.DeviceInfo.CrossDeviceInfo (Xam.Plugin.DeviceInfo): the device id is kept in a file under the host's data root.
using System;
using System.IO;

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static DeviceInfo Current { get; } = new DeviceInfo();
    }

    public class DeviceInfo
    {
        public string Id
        {
            get
            {
                if (string.IsNullOrEmpty(Android.HostEnv.DataRoot))
                    return "0000000000000000";

                string file = Path.Combine(Android.HostEnv.DataRoot, "device-id");
                // Here the id is random and kept in a file, while the plugin reads Android's
                // ANDROID_ID.
                if (!File.Exists(file))
                {
                    Directory.CreateDirectory(Android.HostEnv.DataRoot);
                    File.WriteAllText(file, Guid.NewGuid().ToString("N").Substring(0, 16));
                }
                return File.ReadAllText(file).Trim();
            }
        }
    }
}
