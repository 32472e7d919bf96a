// Replacement for Components.UI.Config's file browser settings (FileBrowserHandler), written from its callers.
using System.Collections.Generic;
using System.Xml.Linq;

namespace Components.UI.Config
{
    /// <summary>
    /// The file types that the media browser knows, read from the product's file browser file:
    /// &lt;filebrowser&gt;&lt;filetype suffix=".liveset" directoryname="#basename#_files"
    /// pngicon="true"/&gt;... (the file's layout is this build's own).
    /// </summary>
    public class FileBrowserHandler
    {
        private static readonly FileBrowserHandler ms_instance = new FileBrowserHandler();

        private readonly object m_lock = new object();
        private List<FileType> m_fileTypes = new List<FileType>();

        public static FileBrowserHandler GetFileBrowserHandler()
        {
            return ms_instance;
        }

        /// <summary>
        /// Reads the file; its file types replace those read before. A suffix is kept lower case.
        /// </summary>
        public void ParseExtensionsXML(string path)
        {
            var fileTypes = new List<FileType>();
            foreach (XElement fileType in XElement.Load(path).Elements("filetype"))
            {
                string suffix = ((string)fileType.Attribute("suffix") ?? "").ToLowerInvariant();
                if (suffix.Length > 0)
                {
                    fileTypes.Add(new FileType(suffix, (string)fileType.Attribute("directoryname") ?? "", (bool?)fileType.Attribute("pngicon") ?? false));
                }
            }
            lock (m_lock)
            {
                m_fileTypes = fileTypes;
            }
        }

        /// <summary>
        /// The file types read, in the file's order (empty before a file is read).
        /// </summary>
        public List<FileType> FileTypes()
        {
            lock (m_lock)
            {
                return new List<FileType>(m_fileTypes);
            }
        }
    }
}
