// Stand-in for AndroidX.Core.App.ActivityCompat (AndroidX.Core): every permission asked for is
// granted; the activity hears so on the UI thread.
namespace AndroidX.Core.App
{
    public class ActivityCompat : Java.Lang.Object
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            Android.Content.PM.Permission[] grantResults = new Android.Content.PM.Permission[permissions.Length];
            for (int i = 0; i < grantResults.Length; i++)
            {
                grantResults[i] = Android.Content.PM.Permission.Granted;
            }
            Android.Host.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, grantResults));
        }

        public interface IOnRequestPermissionsResultCallback
        {
            void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults);
        }
    }
}
