// Stand-in for Android.OS.StatFs (Xamarin.Android): free space of the host disk that holds the path.
namespace Android.OS
{
    /// <summary>
    /// Block size is fixed at 4096, unlike Android, which reports the file system's own block size.
    /// </summary>
    public class StatFs : Java.Lang.Object
    {
        private const int blockSize = 4096;
        private readonly long available;

        public StatFs(string path)
        {
            available = new System.IO.DriveInfo(System.IO.Path.GetFullPath(path)).AvailableFreeSpace;
        }

        public long BlockSizeLong
        {
            get { return blockSize; }
        }

        public long AvailableBlocksLong
        {
            get { return available / blockSize; }
        }

        public int BlockSize
        {
            get { return blockSize; }
        }

        public int AvailableBlocks
        {
            get { return (int)System.Math.Min(int.MaxValue, available / blockSize); }
        }
    }
}
