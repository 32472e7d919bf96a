// Replacement for Components.UI.Config's recent paths list (RecentPaths), written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Components.UI.Config
{
    /// <summary>
    /// The files (or folders) last chosen for one purpose, newest first, at most a given number; with
    /// persist they are kept in the user's settings (section "RecentPaths", attribute = the list's
    /// name, the paths joined by '|'). The selected path starts as the newest one kept, or an empty
    /// path when there is none.
    /// </summary>
    public class RecentPaths
    {
        public enum PathType
        {
            File,
            Folder
        }

        private const string Section = "RecentPaths";

        private readonly string m_name;
        private readonly bool m_persist;
        private readonly int m_maxCount;
        private readonly List<RecentPath> m_paths;
        private RecentPath m_selected;

        public RecentPaths(string name, bool persist, PathType type, int maxCount)
        {
            m_name = name;
            m_persist = persist;
            Type = type;
            m_maxCount = Math.Max(1, maxCount);
            string saved = persist ? UserHandler.GetUserHandler().GetAttribute(name, Section) : "";
            m_paths = saved.Split('|', StringSplitOptions.RemoveEmptyEntries).Take(m_maxCount).Select(p => new RecentPath(p)).ToList();
            m_selected = m_paths.FirstOrDefault() ?? new RecentPath(string.Empty);
        }

        public PathType Type { get; }

        public event EventHandler SelectedPathChanged;

        /// <summary>
        /// The paths kept, newest first.
        /// </summary>
        public IReadOnlyList<RecentPath> LastPaths => m_paths;

        /// <summary>
        /// Choosing a path puts it first in the list (dropping the oldest past the limit), keeps the
        /// list and tells the listeners.
        /// </summary>
        public RecentPath SelectedPath
        {
            get => m_selected;
            set
            {
                if (value == null || string.IsNullOrEmpty(value.FullPath))
                    return;
                m_paths.RemoveAll(p => string.Equals(p.FullPath, value.FullPath, StringComparison.OrdinalIgnoreCase));
                m_paths.Insert(0, value);
                if (m_paths.Count > m_maxCount)
                    m_paths.RemoveRange(m_maxCount, m_paths.Count - m_maxCount);
                m_selected = value;
                if (m_persist)
                    UserHandler.GetUserHandler().SetAttribute(m_name, string.Join("|", m_paths.Select(p => p.FullPath)), Section, true);
                SelectedPathChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// One path of a RecentPaths list.
    /// </summary>
    public class RecentPath
    {
        public RecentPath(string fullPath)
        {
            FullPath = fullPath ?? string.Empty;
        }

        public string FullPath { get; }
    }
}
