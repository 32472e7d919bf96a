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
        public static bool PathIsUNC(this string path)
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

        /// <summary>
        /// As CopyDirectory; between files the token is checked, and a cancel stops the copy with
        /// an OperationCanceledException.
        /// </summary>
        public static void CopyDirectory(string sourceDirectory, string destinationDirectory, bool overwrite, System.Threading.CancellationToken cancellation)
        {
            Directory.CreateDirectory(destinationDirectory);
            foreach (string file in Directory.GetFiles(sourceDirectory))
            {
                cancellation.ThrowIfCancellationRequested();
                string target = Path.Combine(destinationDirectory, Path.GetFileName(file));
                if (overwrite || !File.Exists(target))
                {
                    File.Copy(file, target, overwrite);
                }
            }
            foreach (string directory in Directory.GetDirectories(sourceDirectory))
            {
                CopyDirectory(directory, Path.Combine(destinationDirectory, Path.GetFileName(directory)), overwrite, cancellation);
            }
        }

        /// <summary>
        /// Moves a folder; to another drive it is copied and the original deleted.
        /// </summary>
        public static void MoveDirectory(string sourceDirectory, string destinationDirectory)
        {
            if (string.Equals(Path.GetPathRoot(Path.GetFullPath(sourceDirectory)), Path.GetPathRoot(Path.GetFullPath(destinationDirectory)), StringComparison.OrdinalIgnoreCase))
            {
                Directory.Move(sourceDirectory, destinationDirectory);
                return;
            }
            CopyDirectory(sourceDirectory, destinationDirectory, true);
            Directory.Delete(sourceDirectory, true);
        }

        /// <summary>
        /// A launcher path with its symbols resolved: %SessionDir% is the session's folder and
        /// %Name% symbols are the environment's (%ProgramData%...).
        /// </summary>
        public static string ReplaceDirectorySymbols(string path, string sessionPath)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            return Environment.ExpandEnvironmentVariables(path.Replace("%SessionDir%", sessionPath));
        }

        /// <summary>
        /// The path itself when the file exists; otherwise the same path under the root of the
        /// first other ready drive that holds the file; null when none does, or for an empty or
        /// relative path.
        /// </summary>
        public static string FindFilePathAmongDrives(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            if (File.Exists(path))
            {
                return path;
            }
            string root = Path.GetPathRoot(path);
            if (string.IsNullOrEmpty(root))
            {
                return null;
            }
            string relativePath = path.Substring(root.Length);
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (!drive.IsReady)
                {
                    continue;
                }
                string candidate = Path.Combine(drive.RootDirectory.FullName, relativePath);
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }

        /// <summary>Compares two file paths as the file system does on Windows (full paths, case ignored); 0 when they name the same file.</summary>
        public static int ComparePaths(string path, string other)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(other))
                return string.Compare(path, other, System.StringComparison.OrdinalIgnoreCase);
            string Normalize(string p)
            {
                try { return System.IO.Path.GetFullPath(p).TrimEnd('\\', '/'); }
                catch (System.Exception) { return p.TrimEnd('\\', '/'); }
            }
            return string.Compare(Normalize(path), Normalize(other), System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether the drive that holds the path is formatted NTFS (so a file can carry named
        /// streams); whenUnknown is the answer when the drive cannot be read.
        /// </summary>
        public static bool DriveIsNTFS(string path, bool whenUnknown)
        {
            try
            {
                return string.Equals(new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))).DriveFormat, "NTFS", StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return whenUnknown;
            }
        }
    }
}
