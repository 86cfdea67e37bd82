// Stand-in for PortableStorage (StorageRoot, StorageEntry, StorageOptions): a folder of the host's data root.
using System.IO;
using System.Linq;

namespace PortableStorage
{
    public class StorageOptions
    {
    }

    public class StorageEntry
    {
        readonly FileInfo file;

        internal StorageEntry(FileInfo file)
        {
            this.file = file;
        }

        public bool IsStream
        {
            get { return true; }
        }

        public string Name
        {
            get { return file.Name; }
        }

        public long Size
        {
            get { return file.Length; }
        }

        public Stream OpenStreamRead()
        {
            return file.OpenRead();
        }
    }

    public class StorageRoot
    {
        readonly string folder;

        internal StorageRoot(string folder)
        {
            this.folder = folder;
        }

        public StorageEntry[] GetStreamEntries()
        {
            return new DirectoryInfo(folder).GetFiles().OrderBy(f => f.Name).Select(f => new StorageEntry(f)).ToArray();
        }
    }
}
