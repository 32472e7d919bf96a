// Replacement for the Windows shell's COM object model (Shell32), written from its callers: the COM reference is not built here.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Shell32
{
    /// <summary>
    /// The shell object that opens folders by path.
    /// </summary>
    public interface IShellDispatch6
    {
        /// <summary>
        /// The folder at the given path, or null when there is no such folder.
        /// </summary>
        Folder NameSpace(object dir);
    }

    public class ShellClass : IShellDispatch6
    {
        public Folder NameSpace(object dir)
        {
            string path = dir as string;
            return !string.IsNullOrEmpty(path) && Directory.Exists(path) ? new Folder(path) : null;
        }
    }

    public class Folder
    {
        public Folder(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// The item of the folder with the given file name, or null when there is none.
        /// </summary>
        public FolderItem ParseName(string name)
        {
            string file = System.IO.Path.Combine(Path, name);
            return File.Exists(file) || Directory.Exists(file) ? new FolderItem(file) : null;
        }
    }

    public class FolderItem
    {
        public FolderItem(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// The link the item holds. An internet shortcut (.url, an INI file) gives the URL= value of
        /// its [InternetShortcut] section; any other item is not a link this replacement reads, and
        /// throws as the shell does for a non-link.
        /// </summary>
        public object GetLink
        {
            get
            {
                if (!string.Equals(System.IO.Path.GetExtension(Path), ".url", StringComparison.OrdinalIgnoreCase))
                {
                    throw new COMException("The item is not a link that can be read here.");
                }
                return new ShellLinkObject(ReadInternetShortcutUrl(Path));
            }
        }

        /// <summary>
        /// The URL= line of the [InternetShortcut] section, or null when there is none.
        /// </summary>
        public static string ReadInternetShortcutUrl(string file)
        {
            bool inSection = false;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.StartsWith("[", StringComparison.Ordinal))
                {
                    inSection = string.Equals(line, "[InternetShortcut]", StringComparison.OrdinalIgnoreCase);
                }
                else if (inSection && line.StartsWith("URL=", StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(4).Trim();
                }
            }
            return null;
        }
    }

    public class ShellLinkObject
    {
        public ShellLinkObject(string path)
        {
            Path = path;
        }

        /// <summary>
        /// Where the link points.
        /// </summary>
        public string Path { get; set; }
    }
}
