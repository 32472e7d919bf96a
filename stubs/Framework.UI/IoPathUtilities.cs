// Replacement for Framework.UI's path and folder helpers (IoPathUtilities), written from their callers.
using System;
using System.IO;

namespace Framework.UI
{
    public static class IoPathUtilities
    {
        /// <summary>
        /// Whether the path is a network (UNC) path such as \\server\share\file.
        /// </summary>
        public static bool PathIsUNC(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            return (path.StartsWith(@"\\", StringComparison.Ordinal) || path.StartsWith("//", StringComparison.Ordinal))
                && !path.StartsWith(@"\\?\", StringComparison.Ordinal) && !path.StartsWith(@"\\.\", StringComparison.Ordinal);
        }

        /// <summary>
        /// Copies the folder with its files and sub-folders into the destination, which is created
        /// when missing; existing files are replaced only when overwrite is set.
        /// </summary>
        public static void CopyDirectory(string sourceDirectory, string destinationDirectory, bool overwrite)
        {
            Directory.CreateDirectory(destinationDirectory);
            foreach (string file in Directory.GetFiles(sourceDirectory))
            {
                string target = Path.Combine(destinationDirectory, Path.GetFileName(file));
                if (overwrite || !File.Exists(target))
                {
                    File.Copy(file, target, overwrite);
                }
            }
            foreach (string directory in Directory.GetDirectories(sourceDirectory))
            {
                CopyDirectory(directory, Path.Combine(destinationDirectory, Path.GetFileName(directory)), overwrite);
            }
        }
    }
}
