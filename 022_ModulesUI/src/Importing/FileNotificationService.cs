// The file notification service that 022's media import registers (IFileNotificationService).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;

namespace Modules.UI.Importing
{
    /// <summary>
    /// Watches folders (the clip and EVS homes that ImportConfiguration adds) for files that are
    /// created or renamed there, and keeps them as the recently changed files until the list is
    /// cleared: a picture counts as a still, anything else as a clip. Each new file raises
    /// RecentFilesChanged (the service is the sender).
    /// </summary>
    public class FileNotificationService : IFileNotificationService
    {
        private static readonly HashSet<string> StillExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tif", ".tiff", ".tga" };

        private readonly object m_lock = new object();
        private readonly Dictionary<string, FileSystemWatcher> m_watchers = new Dictionary<string, FileSystemWatcher>(StringComparer.OrdinalIgnoreCase);
        private readonly List<IRecentFile> m_recentFiles = new List<IRecentFile>();

        public event EventHandler RecentFilesChanged;
        public event FileNameChangedEventHandler FileNameChanged;

        public int RecentlyChangedFiles
        {
            get { lock (m_lock) { return m_recentFiles.Count; } }
        }

        public void AddWatchFolder(string folderLocation)
        {
            lock (m_lock)
            {
                if (string.IsNullOrEmpty(folderLocation) || m_watchers.ContainsKey(folderLocation) || !Directory.Exists(folderLocation))
                    return;
                var watcher = new FileSystemWatcher(folderLocation) { IncludeSubdirectories = false };
                watcher.Created += (s, e) => NotifyRecentlyChangedFile(e.FullPath, !StillExtensions.Contains(Path.GetExtension(e.FullPath)));
                watcher.Renamed += (s, e) =>
                {
                    FileNameChanged?.Invoke(this, new FileNameChangedEventArgs());
                    NotifyRecentlyChangedFile(e.FullPath, !StillExtensions.Contains(Path.GetExtension(e.FullPath)));
                };
                watcher.EnableRaisingEvents = true;
                m_watchers.Add(folderLocation, watcher);
            }
        }

        public bool ClearWatchFolder(string folderLocation)
        {
            lock (m_lock)
            {
                if (folderLocation == null || !m_watchers.TryGetValue(folderLocation, out FileSystemWatcher watcher))
                    return false;
                watcher.Dispose();
                m_watchers.Remove(folderLocation);
                return true;
            }
        }

        public void ClearRecentList()
        {
            lock (m_lock)
            {
                m_recentFiles.Clear();
            }
            RecentFilesChanged?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerable<IRecentFile> GetRecentlyChangedFiles()
        {
            lock (m_lock)
            {
                return m_recentFiles.ToList();
            }
        }

        /// <summary>
        /// Adds the file to the recent files (once) and tells the listeners; null for no file.
        /// </summary>
        public IRecentFile NotifyRecentlyChangedFile(string fileLocation, bool isClip = false)
        {
            if (string.IsNullOrEmpty(fileLocation))
                return null;
            IRecentFile recent;
            lock (m_lock)
            {
                recent = m_recentFiles.FirstOrDefault(file => string.Equals(file.FileLocation, fileLocation, StringComparison.OrdinalIgnoreCase));
                if (recent == null)
                {
                    recent = new RecentFile(fileLocation, isClip);
                    m_recentFiles.Add(recent);
                }
            }
            RecentFilesChanged?.Invoke(this, EventArgs.Empty);
            return recent;
        }

        private class RecentFile : IRecentFile
        {
            public RecentFile(string fileLocation, bool isClip)
            {
                FileLocation = fileLocation;
                FileName = Path.GetFileName(fileLocation);
                IsClip = isClip;
                DateCreated = DateTime.Now;
            }

            public string FileLocation { get; }
            public string FileName { get; }
            public bool IsClip { get; }
            public DateTime DateCreated { get; }
        }
    }
}
