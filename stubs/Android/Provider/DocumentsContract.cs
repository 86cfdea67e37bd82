// Stand-in for Android.Provider.DocumentsContract (Xamarin.Android): builds and reads
// content://AUTHORITY/tree/ID and .../document/ID URIs.
namespace Android.Provider
{
    /// <summary>
    /// Builds tree and document URIs as plain text, and reads the tree id back by splitting the
    /// text on '/'.
    /// </summary>
    public static class DocumentsContract
    {
        public const string ExtraInitialUri = "android.provider.extra.INITIAL_URI";

        public static Android.Net.Uri BuildDocumentUri(string authority, string documentId)
        {
            return new Android.Net.Uri("content://" + authority + "/document/" + System.Uri.EscapeDataString(documentId));
        }

        public static Android.Net.Uri BuildDocumentUriUsingTree(Android.Net.Uri treeUri, string documentId)
        {
            string tree = treeUri.ToString();
            int end = tree.IndexOf('/', tree.IndexOf("/tree/") + 6);
            if (end >= 0)
            {
                tree = tree.Substring(0, end);
            }
            return new Android.Net.Uri(tree + "/document/" + System.Uri.EscapeDataString(documentId));
        }

        public static string GetTreeDocumentId(Android.Net.Uri documentUri)
        {
            string[] parts = documentUri.ToString().Split('/');
            int i = System.Array.IndexOf(parts, "tree");
            return System.Uri.UnescapeDataString(parts[i + 1]);
        }
    }
}
