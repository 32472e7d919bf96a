// Replacement for Components.UI.Config's list of recently used paths, written from its callers (022's case display images, 011's tally watermark).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Components.UI.Config
{
    /// <summary>
    /// One entry of a recent-paths list: a path, the separator before the Browse entry, or the
    /// Browse entry itself.
    /// </summary>
    public class RecentPath
    {
        public string FullPath { get; set; }

        public bool IsSeparator { get; set; }

        public bool IsBrowse { get; set; }
    }

    /// <summary>
    /// The last paths chosen for one purpose, newest first, kept in the user's settings under the
    /// list's name. LastPaths lists them, then (when browsing is offered) a separator and a Browse
    /// entry. Choosing Browse asks for a file; the chosen file becomes the selected path and goes
    /// to the top of the list. Choosing a path selects it and moves it to the top.
    /// </summary>
    public class RecentPaths
    {
        public enum PathType
        {
            File,
            Folder
        }

        private readonly string m_Name;
        private readonly bool m_IncludeBrowse;
        private readonly PathType m_Type;
        private readonly int m_MaxCount;
        private readonly List<string> m_Paths = new List<string>();
        private RecentPath m_SelectedPath;

        public event EventHandler SelectedPathChanged;

        public event EventHandler LastPathsChanged;

        public RecentPaths(string name, bool includeBrowse, PathType type, int maxCount)
        {
            m_Name = name;
            m_IncludeBrowse = includeBrowse;
            m_Type = type;
            m_MaxCount = maxCount;

            XElement saved = UserHandler.GetUserHandler().GetXmlElement(m_Name);
            if (saved != null)
            {
                m_Paths.AddRange(saved.Elements("path").Select(p => (string)p.Attribute("value")).Where(p => !string.IsNullOrEmpty(p)).Take(m_MaxCount));
            }
            m_SelectedPath = m_Paths.Count > 0 ? new RecentPath { FullPath = m_Paths[0] } : new RecentPath();
        }

        public IEnumerable<RecentPath> LastPaths
        {
            get
            {
                foreach (string path in m_Paths)
                {
                    yield return new RecentPath { FullPath = path };
                }
                if (m_IncludeBrowse)
                {
                    yield return new RecentPath { IsSeparator = true };
                    yield return new RecentPath { IsBrowse = true };
                }
            }
        }

        public RecentPath SelectedPath
        {
            get { return m_SelectedPath; }
            set
            {
                if (value == null || value.IsSeparator)
                    return;

                string path = value.IsBrowse ? Browse() : value.FullPath;
                if (string.IsNullOrEmpty(path))
                    return;

                m_SelectedPath = new RecentPath { FullPath = path };
                AddToTop(path);
                SelectedPathChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private string Browse()
        {
            if (m_Type == PathType.File)
            {
                var dialog = new Microsoft.Win32.OpenFileDialog();
                return dialog.ShowDialog() == true ? dialog.FileName : null;
            }
            var folderDialog = new Microsoft.Win32.OpenFolderDialog();
            return folderDialog.ShowDialog() == true ? folderDialog.FolderName : null;
        }

        private void AddToTop(string path)
        {
            m_Paths.RemoveAll(p => string.Equals(Path.GetFullPath(p), Path.GetFullPath(path), StringComparison.OrdinalIgnoreCase));
            m_Paths.Insert(0, path);
            if (m_Paths.Count > m_MaxCount)
                m_Paths.RemoveRange(m_MaxCount, m_Paths.Count - m_MaxCount);

            UserHandler.GetUserHandler().SetXmlElement(new XElement(m_Name, m_Paths.Select(p => new XElement("path", new XAttribute("value", p)))), true);
            LastPathsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
