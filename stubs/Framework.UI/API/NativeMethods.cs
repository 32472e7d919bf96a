// Replacement for the product's API.NativeMethods file streams, written from its callers.
using System.IO;

namespace API
{
    /// <summary>
    /// Opens a file or one of its NTFS streams ("file:stream") for the clip side data.
    /// </summary>
    public static class NativeMethods
    {
        public static FileStream CreateFileStream(string path, FileAccess access, FileMode mode, FileShare share)
        {
            return new FileStream(path, mode, access, share);
        }
    }
}
