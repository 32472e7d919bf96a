/*
 * Contract for watching folders and keeping a recent-files list: callers add or clear watch
 * folders, report changed files, read or clear the list, and subscribe to list and file-name
 * change events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Components.UI.Services.Interfaces.Entities;

#nullable enable
namespace Components.UI.Services.Interfaces.Services
{
    public delegate void FileNameChangedEventHandler(object sender, FileNameChangedEventArgs args);

    public interface IFileNotificationService
    {
        event EventHandler? RecentFilesChanged;
        event FileNameChangedEventHandler? FileNameChanged;

        int RecentlyChangedFiles { get; }

        void AddWatchFolder(string folderLocation);

        bool ClearWatchFolder(string folderLocation);

        void ClearRecentList();

        IEnumerable<IRecentFile> GetRecentlyChangedFiles();

        /// <summary>
        /// Returns the recorded entry, or null.
        /// </summary>
        IRecentFile? NotifyRecentlyChangedFile(string fileLocation, bool isClip = false);
    }
}
#nullable disable
