// Stand-in for Xamarin.Essentials.Share, ShareFileRequest and ShareFile (Xamarin.Essentials): prints what it would share.
using System.Threading.Tasks;
using Android;

namespace Xamarin.Essentials
{
    public class ShareFile
    {
        internal string FullPath;

        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
        public System.Drawing.Rectangle PresentationSourceBounds { get; set; }
    }

    public static class Share
    {
        /// <summary>
        /// Prints only; Xamarin.Essentials opens the share sheet.
        /// </summary>
        public static Task RequestAsync(ShareFileRequest request)
        {
            Host.Print("[share] title=" + request.Title + " file=" + request.File.FullPath);
            return Task.CompletedTask;
        }
    }
}
