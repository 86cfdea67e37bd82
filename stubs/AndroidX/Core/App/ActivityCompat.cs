// Stand-in for AndroidX.Core.App.ActivityCompat (AndroidX.Core): hands the request on to the
// activity, which grants every permission asked for.
namespace AndroidX.Core.App
{
    public class ActivityCompat : Java.Lang.Object
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            activity.RequestPermissions(permissions, requestCode);
        }

        public interface IOnRequestPermissionsResultCallback
        {
        }
    }
}
