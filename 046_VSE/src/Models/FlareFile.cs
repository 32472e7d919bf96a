using System;
using System.IO;

namespace VSE.Models
{
    /// <summary>
    /// A lens-flare description file (.flare) that a FlareLayer renders. FilePath is the path as
    /// given (the layer keeps it, relative to the flares folder or absolute); BaseName is the name
    /// shown in the flare menu. A name that is not a .flare, cannot be found, or holds nothing is
    /// refused with an exception.
    /// </summary>
    public class FlareFile
    {
        public string FilePath { get; private set; }

        public string BaseName { get; private set; }

        public FlareFile(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException("No lens flare file given.", "path");
            if (!string.Equals(Path.GetExtension(path), ".flare", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Not a lens flare file: " + path, "path");

            // A relative name is looked for under the flares folder, as the preview does.
            string fullPath = path;
            if (!File.Exists(fullPath) && !Path.IsPathRooted(path))
                fullPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content", "Lens Flares", path);
            if (!File.Exists(fullPath))
                throw new FileNotFoundException("Lens flare file not found.", path);
            if (new FileInfo(fullPath).Length == 0)
                throw new InvalidDataException("Empty lens flare file: " + path);

            FilePath = path;
            BaseName = Path.GetFileNameWithoutExtension(path);
        }
    }
}
