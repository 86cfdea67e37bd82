// Stand-in for Android.Content.Context (Xamarin.Android): folders under the host's data root, the app's
// assets and resources, permissions (held once asked for: each launch starts with none), broadcasts and activity starts printed by the host.
using System.IO;
using Android.Content.PM;
using Android.Content.Res;
using Android.Views;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";

        AssetManager assets;
        Resources resources;

        static Java.IO.File Folder(string name)
        {
            string path = Path.Combine(HostEnv.DataRoot, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public Java.IO.File FilesDir
        {
            get { return Folder("files"); }
        }

        public Java.IO.File CacheDir
        {
            get { return Folder("cache"); }
        }

        public AssetManager Assets
        {
            get { return assets ?? (assets = new AssetManager()); }
        }

        public Resources Resources
        {
            get { return resources ?? (resources = new Resources()); }
        }

        public ContentResolver ContentResolver
        {
            get { return new ContentResolver(); }
        }

        public Permission CheckSelfPermission(string permission)
        {
            lock (Host.Granted)
            {
                return Host.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
            }
        }

        /// <summary>
        /// The body is empty in this stub, while Android delivers the intent to the matching
        /// broadcast receivers.
        /// </summary>
        public void SendBroadcast(Intent intent)
        {
        }

        /// <summary>
        /// Any name other than the layout inflater gives null in this stub, while Android returns
        /// the matching system service.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            if (name == LayoutInflaterService)
            {
                return LayoutInflater.FromContext(this);
            }
            return null;
        }
    }
}
