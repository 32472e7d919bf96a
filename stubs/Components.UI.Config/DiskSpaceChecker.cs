// Replacement for Components.UI.Config's free-space check (DiskSpaceChecker), written from its callers.
using System.IO;

namespace Components.UI.Config
{
    public static class DiskSpaceChecker
    {
        /// <summary>
        /// The bytes that the current user can still write on the drive that holds the path.
        /// </summary>
        public static ulong BytesOnDriveForPath(string path)
        {
            return (ulong)new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))).AvailableFreeSpace;
        }

        /// <summary>
        /// The same, in whole megabytes.
        /// </summary>
        public static ulong MegabytesOnDriveForPath(string path)
        {
            return BytesOnDriveForPath(path) / (1024 * 1024);
        }
    }
}
