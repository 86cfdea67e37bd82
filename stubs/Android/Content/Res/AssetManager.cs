// Stand-in for Android.Content.Res.AssetManager (Xamarin.Android): opens files in the app's Assets/ folder.
using System.IO;

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName)
        {
            return File.OpenRead(Path.Combine(HostEnv.AppDir, "Assets", fileName));
        }
    }
}
