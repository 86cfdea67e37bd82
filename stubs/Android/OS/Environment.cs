// Stand-in for Android.OS.Environment (Xamarin.Android): external storage is the folder
// "sdcard" under the host's data root.
namespace Android.OS
{
    public static class Environment
    {
        public const string DirectoryDocuments = "Documents";
        public const string DirectoryDcim = "DCIM";

        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                string path = System.IO.Path.Combine(HostEnv.DataRoot, "sdcard");
                System.IO.Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }
        }

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(new Java.IO.File(ExternalStorageDirectory.Path), type);
        }
    }
}
