/*
 * Checks storage permission at once, or requests it asynchronously with a bool result.
 */
using System.Threading.Tasks;

namespace ProLandscapeCompanion.Droid
{
    public interface IStoragePermission
    {
        bool HasStoragePermission();
        Task<bool> RequestStoragePermission();
    }
}
