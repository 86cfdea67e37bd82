// Stand-in for Xamarin.Essentials.Platform and ExperimentalFeatures (Xamarin.Essentials): nothing to wire up in the console host.
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }

    public static class ExperimentalFeatures
    {
        public const string EmailAttachments_Experimental = "EmailAttachments_Experimental";
        public const string ShareFileRequest_Experimental = "ShareFileRequest_Experimental";

        public static void Enable(params string[] featureNames)
        {
        }
    }
}
