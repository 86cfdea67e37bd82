// Stand-in for LicenseSpring.Configuration and ExtendedOptions (LicenseSpring SDK): holds the settings the wrapper builds.
namespace LicenseSpring
{
    public class Configuration
    {
        public Configuration(string apiKey, string sharedKey, string productCode, string appName, string appVersion, ExtendedOptions extendedOptions)
        {
            ExtendedOptions = extendedOptions;
        }

        public ExtendedOptions ExtendedOptions { get; private set; }
    }

    public class ExtendedOptions
    {
        public string LicenseFilePath { get; set; }
        public string HardwareID { get; set; }
        public bool CollectNetworkInfo { get; set; }
    }
}
