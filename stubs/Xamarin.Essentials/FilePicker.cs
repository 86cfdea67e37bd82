// Stand-in for Xamarin.Essentials.FilePicker and its types (Xamarin.Essentials): returns the file the host was told to pick.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android;

namespace Xamarin.Essentials
{
    public class DevicePlatform
    {
        public static readonly DevicePlatform Android = new DevicePlatform();
    }

    public class FilePickerFileType
    {
        /// <summary>
        /// The types are dropped here, so picking filters nothing, while Xamarin.Essentials offers
        /// only files of these types.
        /// </summary>
        public FilePickerFileType(IDictionary<DevicePlatform, IEnumerable<string>> fileTypes)
        {
        }
    }

    public class PickOptions
    {
        public string PickerTitle { get; set; }
        public FilePickerFileType FileTypes { get; set; }
    }

    public class FileResult
    {
        readonly string fullPath;

        internal FileResult(string fullPath)
        {
            this.fullPath = fullPath;
        }

        public string FileName
        {
            get { return Path.GetFileName(fullPath); }
        }

        public Task<Stream> OpenReadAsync()
        {
            return Task.FromResult<Stream>(File.OpenRead(fullPath));
        }
    }

    public static class FilePicker
    {
        public static Task<FileResult> PickAsync(PickOptions options)
        {
            // the host's PickFile names the file beforehand; none means the user cancels
            string path = Host.NextPickedFile;
            Host.NextPickedFile = null;
            Host.Print("[pick] " + options.PickerTitle + " -> " + (path ?? "cancelled"));
            return Task.FromResult(path == null ? null : new FileResult(path));
        }
    }
}
