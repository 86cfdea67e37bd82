// Stand-in for PortableStorage.Droid.SafStorgeProvider (PortableStorage.Droid): maps a document-tree URI to its folder.
// A document id "primary:PATH" is PATH under the external storage folder; a file URI is its own path.
using System;
using Android.Content;

namespace PortableStorage.Droid
{
    public static class SafStorgeProvider
    {
        public static StorageRoot CreateStorage(Context context, Uri uri, StorageOptions options = null)
        {
            if (uri.IsFile)
                return new StorageRoot(uri.LocalPath);
            string path = Uri.UnescapeDataString(uri.AbsolutePath);
            int doc = path.LastIndexOf("/document/");
            if (doc >= 0)
                path = path.Substring(doc + "/document/".Length);
            path = path.Substring(path.IndexOf(':') + 1).TrimStart('/');
            return new StorageRoot(System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, path));
        }
    }
}
