/*
 * Provides the file browser's sub-folder and file enumeration, plus per-expander processing
 * bookkeeping. The expander's counter is lowered under its lock until it reaches zero, which marks
 * the expander as processed. GetSubDirectoriesAsync builds an ordered folder query on the thread
 * pool and yields at most one result. GetFilesInSubFoldersAsync yields one file sequence for each
 * folder it is given, in input order. ThumbnailRequest just carries a path, an image and a flag.
 */
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.WindowedControls;
using Framework.UI;
using Framework.UI.UnifiedDisplayManager;
using Framework.UI.Video;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using MessageBox = System.Windows.MessageBox;

namespace Components.UI.FileBrowsers;

public partial class FileBrowser : ModalWindow
{
        public partial class CatTVINameFilesPerExpander
        {
            /// <summary>
            /// Lowers the pending count by one. Once it reaches zero or less, the counter is
            /// cleared to null and ProcessedAlready is set, so later calls change nothing. For
            /// example, a count of 1 becomes 0, then null, with ProcessedAlready true.
            /// </summary>
            public void DecrementProcessingCounter()
            {
                if (CTFPErwLock != null)
                {
                    using (CTFPErwLock.Write())
                    {
                        // A null counter means there is no pending count or it has already
                        // finished, so there is nothing to lower.
                        if (_initProcessingComplete != null)
                        {
                            _initProcessingComplete--;
                        }
                    }

                    using (CTFPErwLock.Read())
                    {
                        if (_initProcessingComplete != null && _initProcessingComplete <= 0)
                        {
                            _initProcessingComplete = null;
                            ProcessedAlready = true;
                        }
                    }
                }
            }

            /// <summary>
            /// Disposes the lock, and nothing else, when one exists.
            /// </summary>
            public void DisposeResources()
            {
                if (CTFPErwLock != null)
                {
                    CTFPErwLock.Dispose();
                }
            }
        }

    public class ThumbnailRequest
    {
        private string _Path;
        private ImageSource _Bmp;
        private bool _ForceNormal;

        public string Path
        {
            get
            {
                return _Path;
            }
            set
            {
                _Path = value;
            }
        }

        public ImageSource Bmp
        {
            get
            {
                return _Bmp;
            }
            set
            {
                _Bmp = value;
            }
        }

        public bool ForceNormal
        {
            get
            {
                return _ForceNormal;
            }
            set
            {
                _ForceNormal = value;
            }
        }
    }

    /// <summary>
    /// Yields nothing when the folder does not exist; otherwise it yields one tuple carrying the
    /// helper's success flag and the sorted sequence.
    /// </summary>
    private async IAsyncEnumerable<(bool success, IEnumerable<DirectoryInfo> subDirectories)> GetSubDirectoriesAsync(DirectoryInfo directory, string searchPattern, SearchOption searchOption, [EnumeratorCancellation] CancellationToken token = default(CancellationToken))
    {

        // IgnoreInaccessible skips folders that cannot be accessed instead of stopping the
        // enumeration.
        EnumerationOptions options = new EnumerationOptions() { IgnoreInaccessible = true };

        if (searchOption == SearchOption.AllDirectories)
        {
            options.RecurseSubdirectories = true;
        }
        else
        {
            options.RecurseSubdirectories = false;
        }

        if (directory.Exists)
        {
            (bool success, IEnumerable<DirectoryInfo>? result) returnTask = await Task.Run(() => {
                IEnumerable<DirectoryInfo>? ienuFI = null;

                // Tuple elements are evaluated left to right, so ienuFI is read only after the
                // helper has run the lambda that assigns it.
                return (ControlsHelper.HandleEnumerateFilesDirectoriesTryCatch(() => {

                    token.ThrowIfCancellationRequested();

                    // OrderBy is deferred, so the listing and sort run when the caller iterates
                    // the sequence.
                    ienuFI = directory.EnumerateDirectories(searchPattern, options).OrderBy(d => d.Name);
                }), ienuFI);

            }, token);

            yield return (returnTask.success, returnTask.result!);
        }
    }

    /// <summary>
    /// Takes no cancellation token. With AllDirectories, each sequence also includes files from
    /// nested folders.
    /// </summary>
    private async IAsyncEnumerable<IEnumerable<FileInfo>> GetFilesInSubFoldersAsync(string searchPattern, SearchOption searchOption, IEnumerable<DirectoryInfo> directories)
    {
        EnumerationOptions options = new EnumerationOptions() { IgnoreInaccessible = true };

        if (searchOption == SearchOption.AllDirectories)
        {
            options.RecurseSubdirectories = true;
        }
        else
        {
            options.RecurseSubdirectories = false;
        }

        foreach (DirectoryInfo directory in directories)
        {
            IEnumerable<FileInfo> ienuFiles = await Task.Run(() => directory.EnumerateFiles(searchPattern, options));

            yield return ienuFiles;
        }
    }
}
