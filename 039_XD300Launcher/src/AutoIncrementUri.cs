using System;
using System.IO;

namespace XD300_Launcher
{
    /// <summary>
    /// A file path that names no existing file: the path given when it is free, else the same
    /// name with "_" and a number of at least the given digits before the extension, counting
    /// from 1 ("clip.mov" becomes "clip_0001.mov", then "clip_0002.mov"...).
    /// </summary>
    public class AutoIncrementUri
    {
        public AutoIncrementUri(Uri uri, int digits)
        {
            string path = uri.LocalPath;
            string folder = Path.GetDirectoryName(path) ?? string.Empty;
            string name = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);
            for (int number = 1; File.Exists(path) || Directory.Exists(path); number++)
            {
                path = Path.Combine(folder, name + "_" + number.ToString().PadLeft(digits, '0') + extension);
            }
            LocalPath = path;
        }

        /// <summary>The free path.</summary>
        public string LocalPath { get; private set; }
    }
}
