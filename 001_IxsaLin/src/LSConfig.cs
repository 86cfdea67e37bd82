/*
 * Builds the LicenseSpring Configuration from fixed product credentials and the executing
 * assembly's name and version.
 */
using System;
using System.Reflection;
using LicenseSpring;

/// <summary>
/// Builds the LicenseSpring configuration used by MelneLin.InitializeLicenseSpring, which
/// overwrites HardwareID before initializing.
/// </summary>
internal static class LSConfig
{
    static readonly string ApiKey = "YOUR_API_KEY";
    static readonly string SharedKey = "YOUR_SHARED_KEY";
    static readonly string ProductCode = "YOUR_PRODUCT_CODE";

    public static Configuration CreateConfiguration()
    {
        var assembly = Assembly.GetExecutingAssembly();

        // The application name and version sent to LicenseSpring come from the executing
        // assembly's metadata.
        var configuration = new Configuration(ApiKey, SharedKey, ProductCode, assembly.GetName().Name.ToString(), assembly.GetName().Version.ToString(), CreateExtendedOptions());

        return configuration;
    }

    private static ExtendedOptions CreateExtendedOptions()
    {
        // HardwareID starts empty and network information collection is switched on. MelneLin
        // replaces HardwareID before it initializes the manager.
        var extendedOptions = new ExtendedOptions
        {
            LicenseFilePath = null,
            HardwareID = "",
            CollectNetworkInfo = true,
        };
        return extendedOptions;
    }
}
