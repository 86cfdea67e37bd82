// Stand-in for Xamarin.Essentials.Launcher, OpenFileRequest and ReadOnlyFile (Xamarin.Essentials): prints the file or link it would open.
using System.IO;
using System.Threading.Tasks;
using Android;

namespace Xamarin.Essentials
{
    public class ReadOnlyFile
    {
        internal string FullPath;

        public ReadOnlyFile(string file)
        {
            FullPath = file;
        }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        /// <summary>
        /// Prints only; Xamarin.Essentials hands the link or file to another app.
        /// </summary>
        public static Task OpenAsync(string uri)
        {
            Host.Print("[open] " + uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(OpenFileRequest request)
        {
            string type;
            switch (Path.GetExtension(request.File.FullPath).ToLowerInvariant())
            {
                case ".pdf":
                    type = "application/pdf";
                    break;
                case ".mp4":
                    type = "video/mp4";
                    break;
                default:
                    type = "application/octet-stream";
                    break;
            }
            Host.Print("[open] " + request.File.FullPath + " " + type);
            return Task.CompletedTask;
        }
    }
}
