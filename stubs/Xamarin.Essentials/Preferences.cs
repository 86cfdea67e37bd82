// Stand-in for Xamarin.Essentials.Preferences (Xamarin.Essentials): string values kept in a JSON file under the host's data root.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Android;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly object sync = new object();

        static string FilePath
        {
            get { return Path.Combine(HostEnv.DataRoot, "shared_prefs", "xamarin.essentials.json"); }
        }

        static Dictionary<string, string> Load()
        {
            if (!File.Exists(FilePath))
                return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath));
        }

        public static string Get(string key, string defaultValue)
        {
            lock (sync)
            {
                string value;
                return Load().TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void Set(string key, string value)
        {
            lock (sync)
            {
                Dictionary<string, string> values = Load();
                values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }
        }
    }
}
