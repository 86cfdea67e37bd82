// Stand-in for MonoCross.Utilities.MXDevice (MonoCross): the app's data folder and plain file operations.
using System.IO;

namespace MonoCross.Utilities
{
    public static class MXDevice
    {
        public static string DataPath { get; set; }

        public static MXFile File { get; } = new MXFile();
    }

    public class MXFile
    {
        /// <summary>
        /// Full paths of the files directly in the folder.
        /// </summary>
        public string[] GetFileNames(string directoryName)
        {
            return Directory.GetFiles(directoryName);
        }

        public void CreateDirectory(string directoryName)
        {
            Directory.CreateDirectory(directoryName);
        }

        public void Copy(string sourceFile, string destinationFile)
        {
            System.IO.File.Copy(sourceFile, destinationFile, true);
        }

        public void CopyDirectory(string sourceDirectory, string destinationDirectory, bool overwriteExisting)
        {
            Directory.CreateDirectory(destinationDirectory);
            foreach (string file in Directory.GetFiles(sourceDirectory))
                System.IO.File.Copy(file, Path.Combine(destinationDirectory, Path.GetFileName(file)), overwriteExisting);
            foreach (string dir in Directory.GetDirectories(sourceDirectory))
                CopyDirectory(dir, Path.Combine(destinationDirectory, Path.GetFileName(dir)), overwriteExisting);
        }
    }
}
