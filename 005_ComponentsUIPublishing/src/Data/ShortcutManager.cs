/*
 * Turns shortcut events into publishing-queue actions and tracks files that are still being
 * recorded. Initialize takes effect only once; it attaches handlers for "share_add" and
 * "toggle_publishing" and creates the recording timer. A "share_add" event builds a QueueItem from
 * its metadata dictionary on the UI dispatcher. Media details are read on a background thread
 * through a reader type loaded by reflection, and the item is then added to the queue and
 * OnShareShortcutTriggered is raised. PostProcess fills in the thumbnail and hands .mov files to
 * the recording list, which the timer polls until none of them is still recording.
 */
using Framework.Publishing;
using Framework.Publishing.Descriptors;
using Modules.UI.Importing;
using Processing.FileReader.Main.CLR.Base;
using Processing.QuickTime.CLR;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Components.UI.Publishing.Data
{
    public static class ShortcutManager
    {
        /// <summary>
        /// File name of the reader assembly, which is loaded from the directory of this assembly.
        /// </summary>
        public const string FileReaderDllName = "Processing.FileReader.Main.CLR.x64.dll";

        private static bool _IsInitialized = false;

        public static bool IsInitialized
        {
            get
            {
                bool result = false;
                lock (SyncContext)
                {
                    result = _IsInitialized;
                }
                return result;
            }
            private set
            {
                lock (SyncContext)
                {
                    _IsInitialized = value;
                }
            }
        }

        /// <summary>
        /// Links a queue item to a RecordingFileInfo for its source file. The RecordingFileInfo is
        /// created on the first Update and reused by later ones, and each Update copies the
        /// recording flag and the current duration onto the item.
        /// </summary>
        private sealed class RecordingItem : IDisposable
        {
            private RecordingFileInfo _RecordingFileInfo = null;

            public QueueItem QueueItem { get; private set; }

            public RecordingItem(QueueItem item)
            {
                QueueItem = item;
            }

            public void Update()
            {
                if (QueueItem != null)
                {
                    if (_RecordingFileInfo == null)
                    {
                        _RecordingFileInfo = new RecordingFileInfo(QueueItem.MediaInfo.SourceLocation);
                    }

                    if (_RecordingFileInfo != null)
                    {
                        QueueItem.IsRecording = _RecordingFileInfo.IsRecording();
                        QueueItem.MediaInfo.Duration = _RecordingFileInfo.Duration();
                    }
                }
            }

            public void Dispose()
            {
                _RecordingFileInfo.Dispose();
            }
        }

        public static event ShortcutTriggeredEvent OnShareShortcutTriggered;
        public static event ShortcutToggledEvent OnTogglePublishingTriggered;

        /// <summary>
        /// RecordingItemLock guards RecordingItems and the timer schedule changes made together
        /// with them.
        /// </summary>
        private static object RecordingItemLock = new object();
        private static Timer InfoRecordingTimer = null;
        private static object SyncContext = new object();
        private static List<RecordingItem> RecordingItems = new List<RecordingItem>();

        public static void Initialize()
        {
            if (IsInitialized)
            {
                return;
            }
            IsInitialized = true;

            // The timer is created with due time 0 and period Infinite, so it fires once at
            // start-up and then stays idle until AddRecordingItem gives it a schedule.
            InfoRecordingTimer = new Timer((s) =>
            {
                UpdateRecordingInfo();
            }, null, 0, Timeout.Infinite);

            // Failures while attaching the shortcut handlers are swallowed, and the manager still
            // counts as initialized.
            try
            {
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("share_add", OnAddShareShortcut);
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("toggle_publishing", OnTogglePublishingShortcut);
            }
            catch { }
        }

        /// <summary>
        /// Only dictionary values are handled. The QueueItem is created and filled synchronously on
        /// QueueManager.gDispatcher. The slow media reading moves to a background thread, which
        /// goes back to the dispatcher for its changes to the item.
        /// </summary>
        private static void OnAddShareShortcut(object sender, Components.UI.Shortcuts.ShortcutEventArgs args)
        {
            if (args.Value is Dictionary<string, object>)
            {
                // ensure queueitem is created/fill on ui thread
                Dispatcher dispatcher = QueueManager.gDispatcher;
                Action DoAction = delegate ()
                {
                    string clipid = string.Empty;
                    string title = string.Empty;
                    string comment = string.Empty;
                    string camera = string.Empty;
                    List<string> presetNames = new List<string>();
                    try
                    {
                        // GetMediaInfo fills the ref strings and the preset list from the
                        // dictionary. Keys that are absent or hold another type leave the empty
                        // defaults.
                        MediaInfo mediaInfo = GetMediaInfo(args, ref clipid, ref title, ref comment, ref camera, ref presetNames);
                        QueueItem queueItem = new QueueItem
                        {
                            ClipID = PublishBinWindow.FormatClipIdOrTitle(clipid),
                            CameraName = camera,
                            MediaInfo = mediaInfo,
                            Title = PublishBinWindow.FormatClipIdOrTitle(title, camera),
                            Comment = comment
                        };

                        Thread readMediaInfoThread = new Thread(() =>
                        {
                            // Applies the reader's results to the item on the dispatcher. It runs
                            // once right after the reader is created and again when
                            // ProcessCompleted fires, so accounts added on the first pass are
                            // subject to preset matching on the second.
                            Action<QueueItem, BaseMediaInfoReader> dispatcherAction = (item, contentReader) =>
                            {
                                double inpoint = item.MediaInfo.Inpoint;
                                double outpoint = item.MediaInfo.Outpoint;

                                item.MediaInfo.IsClip = contentReader.IsClip;
                                item.MediaInfo.Framerate = contentReader.Framerate;
                                item.MediaInfo.Duration = contentReader.Duration;
                                item.MediaInfo.HasError = contentReader.HasError;
                                // For a clip with a positive outpoint that is not before the
                                // inpoint, the clip duration is outpoint minus inpoint; otherwise
                                // it is the full duration minus inpoint. Example: inpoint 2 and
                                // outpoint 7 give 5, while outpoint 0 with duration 10 gives 8.
                                item.MediaInfo.ClipDuration = (contentReader.IsClip && (outpoint >= inpoint) && (outpoint > 0)) ? outpoint - inpoint : contentReader.Duration - inpoint;

                                // attempt to change account selection for every account that matches preset names that were in the meta data
                                if (presetNames.Count > 0)
                                {
                                    // This runs only when presets came with the metadata. Accounts
                                    // whose preset name is in the list are selected, and all
                                    // others are deselected.
                                    foreach (AccountInfo accInfo in item.Accounts)
                                    {
                                        if (presetNames.Contains(accInfo.PresetName))
                                        {
                                            accInfo.IsSelected = true;
                                        }
                                        else
                                        {
                                            accInfo.IsSelected = false;
                                        }
                                    }
                                }

                                List<Account> clipAccounts = AccountManager.GetClipAccounts();
                                List<Account> stillAccounts = AccountManager.GetStillAccounts();

                                List<Account> targetList = null;
                                // Clips published as clips use the clip accounts; stills, and
                                // clips marked to be published as stills, use the still accounts.
                                if (item.MediaInfo.IsClip && !item.MediaInfo.ClipAsStill)
                                {
                                    targetList = clipAccounts;
                                }
                                else
                                {
                                    targetList = stillAccounts;
                                }

                                if (targetList.Count > 0)
                                {
                                    foreach (Account account in targetList)
                                    {
                                        // Accounts already on the item, matched by ID, are not
                                        // added again. New ones start selected only if the account
                                        // is a default.
                                        if (item.Accounts.Where(x => x.ID == account.ID).FirstOrDefault() == null)
                                        {
                                            var p = new AccountInfo
                                            {
                                                ID = account.ID,
                                                PresetName = account.PresetName,
                                                IsSelected = account.IsDefault,
                                                SiteID = account.SiteID
                                            };
                                            item.Accounts.Add(p);
                                        }
                                    }
                                }
                                else if (item.Accounts.Where(x => x.IsReadOnly && x.PresetName == "Export Media File").FirstOrDefault() == null)
                                {
                                    // When there are no accounts of the needed kind, a single
                                    // read-only, selected "Export Media File" entry is added; the
                                    // check above stops it from being added twice.
                                    item.Accounts.Add(new AccountInfo
                                    {
                                        PresetName = "Export Media File",
                                        IsReadOnly = true,
                                        IsSelected = true,
                                    });
                                }

                                // The item is queued automatically when the auto-upload setting
                                // for its kind is on, using the same clip-or-still split as the
                                // account choice.
                                item.IsQueued = (QueueManager.AutoUploadClips && item.MediaInfo.IsClip && !item.MediaInfo.ClipAsStill) || (QueueManager.AutoUploadStills && (!item.MediaInfo.IsClip || item.MediaInfo.ClipAsStill));
                                if (item.IsQueued)
                                {
                                    item.State = ProcessingState.Queued;
                                }

                                PublishingServices.Save();
                            };

                            try
                            {
                                Type type = null;
                                // The reader assembly is loaded from this assembly's directory
                                // into this assembly's own load context, or into the default
                                // context when it has none. The type lookup ignores case and
                                // returns null instead of throwing.
                                AssemblyLoadContext assemblyLoadContext = AssemblyLoadContext.GetLoadContext(Assembly.GetExecutingAssembly()) ?? AssemblyLoadContext.Default;

                                string dllPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), FileReaderDllName);
                                Assembly assembly = assemblyLoadContext.LoadFromAssemblyPath(dllPath);
                                if (assembly != null)
                                {
                                    type = assembly.GetType("Processing.FileReader.Main.CLR.MediaInfoReader", false, true);
                                }

                                if (type != null)
                                {
                                    // The reader is built with the source path as its only
                                    // constructor argument. If the type does not derive from
                                    // BaseMediaInfoReader, the cast gives null.
                                    BaseMediaInfoReader contentReader = Activator.CreateInstance(type, new object[] { queueItem.MediaInfo.SourceLocation }) as BaseMediaInfoReader;
                                    dispatcher?.Invoke(dispatcherAction, queueItem, contentReader);
                                    if (contentReader != null)
                                    {
                                        contentReader.ProcessCompleted += (s, e) =>
                                        {
                                            QueueItem item = queueItem;
                                            BaseMediaInfoReader contentReader = s as BaseMediaInfoReader;
                                            if (contentReader != null)
                                            {
                                                dispatcher?.Invoke(dispatcherAction, item, contentReader);
                                                PostProcess(item);
                                            }
                                        };
                                        // Process starts the full read. The handler above applies
                                        // its results and runs PostProcess when it finishes.
                                        contentReader.Process();
                                    }
                                }
                            }
                            catch { }

                            // PostProcess runs here whatever happened above, including when the
                            // reader could not be loaded or threw, so a thumbnail and a recording
                            // check are still attempted. It may run a second time from
                            // ProcessCompleted.
                            PostProcess(queueItem);

                            dispatcher?.Invoke(() =>
                            {
                                // The item enters the queue on the UI thread, after the first pass
                                // of reading and PostProcess on this thread.
                                QueueManager.QueueItems.Add(queueItem);
                                // only trigger shortcut triggered event when the user drags and drops a clip into the
                                // publish bin triggered via the main window or hotkey
                                OnShareShortcutTriggered?.Invoke();
                            });
                        });

                        // As a background thread, it does not keep the process alive on exit.
                        readMediaInfoThread.IsBackground = true;
                        readMediaInfoThread.Start();
                    }
                    catch { }
                };

                // Runs inline when already on the dispatcher thread; otherwise Invoke blocks until
                // the item is set up and the reading thread has started.
                if (dispatcher.CheckAccess())
                {
                    DoAction();
                }
                else
                {
                    dispatcher.Invoke(DoAction);
                }
            }
        }

        /// <summary>
        /// Runs on the dispatcher. When the reader produced a thumbnail, the item gets a clone of
        /// its current value and is marked initialized, and the reader's resources are released.
        /// With no thumbnail, the item stays uninitialized.
        /// </summary>
        private static Action<QueueItem, MediaContentReader> UpdateThumbnailAction = (item, contentReader) =>
        {
            if ((contentReader != null) && (contentReader.ThumbnailSource != null))
            {
                item.MediaInfo.Thumbnail = contentReader.ThumbnailSource.CloneCurrentValue();
                item.IsInitialized = true;
                contentReader.ReleaseResources();
            }
        };

        /// <summary>
        /// Refreshes the account bindings on the UI thread. It then asks a MediaContentReader for
        /// the thumbnail at the item's frame position, applies it on the dispatcher and starts the
        /// recording check. Errors are swallowed, so a failed thumbnail also skips the recording
        /// check.
        /// </summary>
        private static void PostProcess(QueueItem qi)
        {
            Dispatcher dispatcher = QueueManager.gDispatcher;
            dispatcher?.Invoke(AccountManager.TriggerAccountsPropertyChanged);
            try
            {
                MediaContentReader contentReader = new MediaContentReader(qi.MediaInfo.SourceLocation);
                if (contentReader != null)
                {
                    contentReader.SetThumbnail(qi.MediaInfo.Frameposition);
                    dispatcher?.Invoke(UpdateThumbnailAction, qi, contentReader);

                    CheckForRecording(qi);
                }
            }
            catch { }
        }

        /// <summary>
        /// Forwards only bool values to OnTogglePublishingTriggered.
        /// </summary>
        private static void OnTogglePublishingShortcut(object sender, Components.UI.Shortcuts.ShortcutEventArgs args)
        {
            if (args.Value is bool)
            {
                OnTogglePublishingTriggered?.Invoke((bool)args.Value);
            }
        }

        /// <summary>
        /// Copies the known keys from the shortcut dictionary; the caller must already have checked
        /// that Value is a Dictionary&lt;string, object&gt;. Typed values go through as-casts, so a
        /// value of another type is ignored. For example, an inpoint stored as int 5 gives null
        /// from as double? and leaves Inpoint unset.
        /// </summary>
        private static MediaInfo GetMediaInfo(Components.UI.Shortcuts.ShortcutEventArgs args, ref string clipid, ref string title, ref string comment, ref string camera, ref List<string> presetNames)
        {
            MediaInfo info = new MediaInfo();

            var dispatcher = Dispatcher.CurrentDispatcher;
            var data = args.Value;
            var ditem = data as Dictionary<string, object>;
            object objPath = null;
            object objClipID = null;
            object objTitle = null;
            object objComment = null;
            object objCamera = null;
            object objInpoint = null;
            object objOutpoint = null;
            object objStill = null;
            object objHasKeyframes = null;
            object objPresetNames = null;

            if (ditem.ContainsKey("filename"))
                objPath = ditem["filename"];

            if (ditem.ContainsKey("clipid"))
                objClipID = ditem["clipid"];

            if (ditem.ContainsKey("title"))
                objTitle = ditem["title"];

            if (ditem.ContainsKey("comment"))
                objComment = ditem["comment"];

            if (ditem.ContainsKey("camera"))
                objCamera = ditem["camera"];

            if (ditem.ContainsKey("inpoint"))
                objInpoint = ditem["inpoint"] as double?;

            if (ditem.ContainsKey("outpoint"))
                objOutpoint = ditem["outpoint"] as double?;

            if (ditem.ContainsKey("asstill"))
                objStill = ditem["asstill"] as bool?;

            if (ditem.ContainsKey("haskeyframes"))
                objHasKeyframes = ditem["haskeyframes"] as bool?;

            if (ditem.ContainsKey("presets"))
                objPresetNames = ditem["presets"] as string;

            if (objPath != null && objPath is string)
                info.SourceLocation = objPath as string;

            if (objInpoint != null && objInpoint is double?)
                info.Inpoint = (double)objInpoint;

            if (objOutpoint != null && objOutpoint is double?)
                info.Outpoint = (double)objOutpoint;

            if (objStill != null && objStill is bool?)
                info.ClipAsStill = (bool)objStill;

            if (objHasKeyframes != null && objHasKeyframes is bool?)
                info.HasKeyframes = (bool)objHasKeyframes;

            if (objClipID != null && objClipID is string)
                clipid = objClipID as string;

            if (objTitle != null && objTitle is string)
                title = objTitle as string;

            if (objComment != null && objComment is string)
                comment = objComment as string;

            if (objCamera != null && objCamera is string)
                camera = objCamera as string;

            if (objPresetNames != null && objPresetNames is string)
            {
                // Presets arrive as one '|'-separated string, and empty entries are dropped, so
                // "a||b|" gives [a, b].
                presetNames.Clear();

                foreach (string pn in (objPresetNames as string).Split('|'))
                {
                    if (!string.IsNullOrEmpty(pn))
                    {
                        presetNames.Add(pn);
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// Timer callback. It works on a copy taken under the lock, so Update and
        /// RemoveRecordingItem, which takes the same lock itself, run without the lock held across
        /// the loop. Items that have stopped recording are removed.
        /// </summary>
        private static void UpdateRecordingInfo()
        {
            List<RecordingItem> clone = new List<RecordingItem>();
            lock (RecordingItemLock)
            {
                clone.AddRange(RecordingItems);
            }

            foreach (RecordingItem item in clone)
            {
                item.Update();

                if (!item.QueueItem.IsRecording)
                {
                    RemoveRecordingItem(item);
                }
            }
        }

        /// <summary>
        /// Runs on the thread pool and only for paths whose extension is exactly ".mov"; the
        /// comparison is case-sensitive, so ".MOV" is skipped. The item is tracked only if the
        /// first Update finds it still recording.
        /// </summary>
        private static void CheckForRecording(QueueItem item)
        {
            Task.Run(() =>
            {
                if (Path.GetExtension(item.MediaInfo.SourceLocation) == ".mov")
                {
                    RecordingItem recordingItem = new RecordingItem(item);
                    recordingItem.Update();
                    if (item.IsRecording)
                    {
                        AddRecordingItem(recordingItem);
                    }
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Every add resets the timer to fire after 1 second and then every 10 seconds.
        /// </summary>
        private static void AddRecordingItem(RecordingItem item)
        {
            lock (RecordingItemLock)
            {
                RecordingItems.Add(item);
                InfoRecordingTimer.Change(1000, 10000);
            }
        }

        /// <summary>
        /// When the last item is removed, the timer is set to due time 0 with no period. It fires
        /// once more at once, finds nothing, and then stays idle.
        /// </summary>
        private static void RemoveRecordingItem(RecordingItem item)
        {
            lock (RecordingItemLock)
            {
                RecordingItems.Remove(item);
                if (RecordingItems.Count == 0)
                {
                    InfoRecordingTimer.Change(0, Timeout.Infinite);
                }
            }
        }
    }
}
