using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.WindowedControls;
using Framework.UI.Video;

namespace Components.UI.FileBrowsers
{
    /// <summary>
    /// The folder walk's own steps: the entries of the side bar (CatTVINameFilesPerExpander, one
    /// per location and category, an expander per folder that holds media) and the files and
    /// folders read for them.
    /// </summary>
    public partial class FileBrowser : ModalWindow
    {
        /// <summary>
        /// The entries already handed to the side bar (through BakGrndProgressChanged).
        /// </summary>
        private readonly HashSet<CatTVINameFilesPerExpander> _reportedCTFPEs = new HashSet<CatTVINameFilesPerExpander>();

        /// <summary>
        /// Finds the entry of the category for the side-bar location; with
        /// <paramref name="syncLookUps"/> the lookups are rebuilt from the mother list first.
        /// </summary>
        private bool GetPreviousCTFPEifExist(DirectoryProperties.ShortcutType cat, string sideBarItemPath, out CatTVINameFilesPerExpander ctfpe, bool syncLookUps)
        {
            ctfpe = null;
            if (syncLookUps)
            {
                SyncMotherListItemAndCategory();
            }
            if (LookUpMotherListBySideBarItemPath != null && LookUpMotherListBySideBarItemPath.Contains(sideBarItemPath))
            {
                ctfpe = LookUpMotherListBySideBarItemPath[sideBarItemPath].FirstOrDefault(c => c != null && c.TheCat == cat);
            }
            if (ctfpe == null)
            {
                ctfpe = TheMotherList.FirstOrDefault(c => c != null && c.TheCat == cat && ControlsHelper.FastEquals(c.SideBarItemPath, sideBarItemPath));
            }
            return ctfpe != null;
        }

        /// <summary>
        /// Reads the media files of one folder (those whose extension is one of
        /// <paramref name="Categories"/>) into the entry, under the folder's own expander, newest
        /// first. Without an entry a new one is made for the side-bar location
        /// <paramref name="TreeViewItemName"/> (else the folder itself), and it is handed to the
        /// side bar once it holds a file; the entry that the walk began with is handed on at once.
        /// With <paramref name="YeahProcessFiles"/> (the folder is the one on screen) the expander
        /// is shown. Gives the entry, or null when there was none and the folder holds no media.
        /// </summary>
        private async Task<CatTVINameFilesPerExpander> ProcessFilesAsync(DirectoryProperties.ShortcutType TheCat, string TreeViewItemName, List<string> Categories, bool YeahProcessFiles, CatTVINameFilesPerExpander CTNFPE, string dirTOPLevel, string dir, CancellationToken token)
        {
            if (AreWeClosingDownShop() || token.IsCancellationRequested)
            {
                return CTNFPE;
            }

            var files = new List<FileInfo>();
            await foreach ((bool handled, IEnumerable<FileInfo> fileinfos) in GetFilesAsync2(new DirectoryInfo(dir), "*", token, SearchOption.TopDirectoryOnly))
            {
                if (!handled || fileinfos == null)
                {
                    continue;
                }
                ControlsHelper.HandleEnumerateFilesDirectoriesTryCatch(() =>
                {
                    files.AddRange(fileinfos.Where(fi => Categories != null && Categories.Contains(fi.Extension.ToLowerInvariant())));
                });
            }

            bool isNew = CTNFPE == null;
            if (isNew)
            {
                if (files.Count == 0)
                {
                    return null;
                }
                CTNFPE = new CatTVINameFilesPerExpander
                {
                    TheCat = TheCat,
                    SideBarItemPath = TreeViewItemName.OrDefault(dir),
                    InitDir = dirTOPLevel
                };
            }
            else if (string.IsNullOrEmpty(CTNFPE.SideBarItemPath))
            {
                CTNFPE.SideBarItemPath = TreeViewItemName.OrDefault(dir);
            }

            if (files.Count > 0 || ControlsHelper.FastEquals(dir, dirTOPLevel))
            {
                CTNFPE.AddFilePath(dir);
                // A folder of the session's own entry feeds the Recent entry of its category: each
                // file added to its list is handed on by the Recordings or Grabs handler.
                if (ControlsHelper.FastEquals(CTNFPE.SideBarItemPath, SessionName))
                {
                    CTNFPE.SubscribeToTheWBUSListPerExpander(dir, TheCat == DirectoryProperties.ShortcutType.Clip ? RecordingsCollectionChanged : GrabsCollectionChanged);
                }
            }

            if (files.Count > 0 && CTNFPE.TheFilesPerExpander.TryGetValue(dir, out HashSet<string> paths) && CTNFPE.TheWBUSListPerExpander.TryGetValue(dir, out ThreadSafeObservableCollection<FileIconSource> icons))
            {
                foreach (FileInfo file in files.OrderByDescending(fi => fi.LastWriteTime))
                {
                    if (AreWeClosingDownShop() || token.IsCancellationRequested)
                    {
                        break;
                    }
                    bool added;
                    lock (paths)
                    {
                        added = paths.Add(file.FullName);
                    }
                    if (!added || icons.IsDisposed)
                    {
                        continue;
                    }
                    var icon = new FileIconSource(file);
                    CheckIfRecording(file.FullName, icon);
                    icons.Add(icon);
                }
            }

            ReportCTFPE(CTNFPE, isNew ? files.Count > 0 : true);

            if (YeahProcessFiles && files.Count > 0 && !AreWeClosingDownShop())
            {
                try
                {
                    var ctfpe = CTNFPE;
                    await Dispatcher.InvokeAsync(() =>
                    {
                        int index = ctfpe.TheWBUSListPerExpander.Keys.OrderBy(key => key).ToList().IndexOf(dir);
                        if (index >= 0)
                        {
                            ShowExpanderListBox(index, dir, ctfpe);
                        }
                    }, DispatcherPriority.Background, token);
                }
                catch (OperationCanceledException)
                {
                }
            }

            return CTNFPE;
        }

        /// <summary>
        /// Hands the entry to the side bar once (on the window's thread, before the work already
        /// queued there).
        /// </summary>
        private void ReportCTFPE(CatTVINameFilesPerExpander ctfpe, bool report)
        {
            if (!report || AreWeClosingDownShop())
            {
                return;
            }
            lock (_reportedCTFPEs)
            {
                if (TheMotherList.Contains(ctfpe) || !_reportedCTFPEs.Add(ctfpe))
                {
                    return;
                }
            }
            Dispatcher.BeginInvoke(() => BakGrndProgressChanged(null, new ProgressChangedEventArgs(-1, ctfpe)), DispatcherPriority.Send);
        }

        /// <summary>
        /// A folder the walk leaves out: one that is gone, or a hidden or system folder (the
        /// recycle bin, "System Volume Information"...). A drive's root is never left out.
        /// </summary>
        private bool IsIgnorable(string dir)
        {
            try
            {
                if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
                {
                    return true;
                }
                if (ControlsHelper.FastEquals(Path.GetPathRoot(dir), dir))
                {
                    return false;
                }
                FileAttributes attributes = File.GetAttributes(dir);
                return (attributes & (FileAttributes.Hidden | FileAttributes.System)) != 0;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// The subfolders of the folder that the walk goes into, by name; false when the folder
        /// cannot be read.
        /// </summary>
        private async Task<(bool success, IEnumerable<DirectoryInfo> directories)> ProcessDirectoriesAsync(string dir, CancellationToken token)
        {
            var directories = new List<DirectoryInfo>();
            bool success = false;
            await foreach ((bool found, IEnumerable<DirectoryInfo> subDirectories) in GetSubDirectoriesAsync(new DirectoryInfo(dir), "*", SearchOption.TopDirectoryOnly, token))
            {
                if (found && subDirectories != null)
                {
                    success = ControlsHelper.HandleEnumerateFilesDirectoriesTryCatch(() =>
                    {
                        directories.AddRange(subDirectories.Where(sub => !IsIgnorable(sub.FullName)));
                    });
                }
            }
            return (success, directories);
        }
    }
}
