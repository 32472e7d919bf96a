/*
 * Keeps one static, process-wide import queue for a WPF view. Queued items and the chosen
 * destination bins are restored from a session XML element and written back to it. Each new or
 * restored file is probed by a media reader type loaded by reflection from a DLL next to the
 * executing assembly, and the results are applied on a dispatcher. Selection, keyboard navigation
 * and drag-and-drop reordering all edit the same static collection, selection list and anchor
 * item. A background loop, either sequential or running several long-running tasks in parallel,
 * copies or transcodes each pending item into an import directory, drops completed items from the
 * queue and hands per-bin shortcuts to a worker that fires them spaced apart.
 */
using Components.UI.Controls;
using Framework.UI;
using Modules.UI.Importing.ViewModels;
using Modules.UI.Properties;
using Processing.FileReader.Main.CLR;
using Processing.FileReader.Main.CLR.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Components.UI.FileBrowsers;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Xml.Linq;
using static Framework.UI.Admin.FileCopy;
using ContextMenu = System.Windows.Controls.ContextMenu;
using FileInfo = System.IO.FileInfo;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace Modules.UI.Importing
{
    /// <summary>
    /// Instances hold no state of their own: every property reads a static field, so all instances
    /// share the same queue, bins, selection and processing flags, and the instance methods only
    /// start or stop the shared background loop.
    /// </summary>
    public class ImportConfiguration : Components.UI.Controls.DynamicBindableObject
    {
        /// <summary>
        /// File name of the reader assembly, resolved against the directory of the executing
        /// assembly in both UpdateMediaInfoAsync and LoadContent before the MediaInfoReader type is
        /// looked up in it.
        /// </summary>
        public const string FileReaderDllName = "Processing.FileReader.Main.CLR.x64.dll";

        #region Variables
        /// <summary>
        /// Upper bound on concurrently running import tasks in FastProcessingThreadFunction.
        /// BeginProcessing sets it to 1, and BeginFastProcessing sets it to the processor count
        /// minus one with a floor of 1, so 8 logical processors give 7 slots and a single processor
        /// gives 1.
        /// </summary>
        private static int TotalParallelProcesses = 1;
        /// <summary>
        /// Set by the session's SaveForExit handler; the media-probe thread started in LoadContent
        /// reads it after each item and stops its passes early when it is true.
        /// </summary>
        private static bool IsExiting = false;
        /// <summary>
        /// Together with IsInitializing, makes Initialize return at once once it has already
        /// completed.
        /// </summary>
        private static bool IsInitialized = false;
        private static bool IsInitializing = false;
        /// <summary>
        /// Set while either processing loop runs; both thread functions return immediately when it
        /// is already true, so a second Begin call does not start a second loop.
        /// </summary>
        private static bool IsThreadProcessRunning = false;

        /// <summary>
        /// Serializes calls into ProcessShortcuts so that concurrent TriggerShortcut calls check
        /// and set IsShortcutTriggerRunning one at a time.
        /// </summary>
        private static object ShortcutSyncObject = new object();

        /// <summary>
        /// Fetched lazily by the processing loops before the first item is handled; the shortcut
        /// worker calls TriggerShortcut on it.
        /// </summary>
        private static Components.UI.Shortcuts.Shortcuts gShortcuts;
        /// <summary>
        /// Captured when the type initializer runs, so it is the dispatcher of whichever thread
        /// first touches this class; worker threads use it to read and remove queue items
        /// synchronously.
        /// </summary>
        private static Dispatcher g_Dispatcher = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// Lock object handed to WPF for the queue collection in the static constructor.
        /// </summary>
        private static object ImportSyncContext = new object();
        /// <summary>
        /// Taken around removals from the queue in DeleteSelections and RemoveItem.
        /// </summary>
        private static object RemovalSyncContext = new object();
        /// <summary>
        /// Serializes CreateAutoIncrementedFile, so parallel import tasks pick and reserve free
        /// destination names one at a time.
        /// </summary>
        private static object FileLockSyncContext = new object();

        /// <summary>
        /// Worker delegate built on the first pass of FastProcessingThreadFunction and then reused
        /// by every task of later runs as well.
        /// </summary>
        private static Action<ImportItem> ImportAction;

        /// <summary>
        /// Filled once in the static constructor from the switcher columns; each bin's IsSelected
        /// flag is restored by LoadContent and saved by SaveContent.
        /// </summary>
        private static List<ImportBin> _AvailableClipBins = new List<ImportBin>();
        private static List<ImportBin> _AvailableStillBins = new List<ImportBin>();
        private static List<ImportBin> _AvailableAudioBins = new List<ImportBin>();

        /// <summary>
        /// True between a Begin call and StopProcessing; the copy and transcode callbacks poll it
        /// to cancel work in flight, and both loops test it to decide whether to continue.
        /// </summary>
        private static bool _IsImporting = false;
        private static bool _IsFastProcessing = false;
        /// <summary>
        /// Cleared while AddItems probes files and set again when that batch ends, backing
        /// IsLoadingComplete.
        /// </summary>
        private static bool _IsLoadingCompleted = true;

        /// <summary>
        /// Anchor for shift-range selection and the reference point for keyboard navigation; it can
        /// be null when nothing is selected.
        /// </summary>
        private static ImportItem LastSelectedItem;
        /// <summary>
        /// Selected items in the order they were added, kept in step with each item's IsSelected
        /// flag by the selection helpers.
        /// </summary>
        private static ObservableCollection<ImportItem> _SelectedItems = new ObservableCollection<ImportItem>();
        private static ObservableCollection<ImportItem> _ImportItemCollection = new ObservableCollection<ImportItem>();
        #endregion


        #region EventHandlers
        /// <summary>
        /// Raised on the calling thread when processing starts or stops and when an AddItems batch
        /// begins or ends; the sender is the instance, or null from static callers.
        /// </summary>
        public static event EventHandler ImportStateChanged;
        #endregion


        #region Properties
        public bool IsProcessing
        { get { return _IsImporting; } }

        public bool IsLoadingComplete
        { get { return _IsLoadingCompleted; } }

        public bool IsFastProcessing
        { get { return _IsFastProcessing; } }

        /// <summary>
        /// When one of these is true, each item of that kind that finishes importing is pushed to
        /// every selected bin of the matching list through a named shortcut.
        /// </summary>
        public static bool AllowImportClipToLocations { get; set; } = false;
        public static bool AllowImportStillToLocations { get; set; } = false;
        public static bool AllowImportAudioToLocations { get; set; } = false;


        public ObservableCollection<ImportItem> ImportItemCollection
        { get { return _ImportItemCollection; } }

        /// <summary>
        /// AsReadOnly wraps the live list, so callers cannot add or remove bins but can still
        /// change IsSelected on the bins themselves, which SaveContent then persists.
        /// </summary>
        public static IReadOnlyList<ImportBin> AvailableClipBins
        { get { return _AvailableClipBins.AsReadOnly(); } }

        public static IReadOnlyList<ImportBin> AvailableStillBins
        { get { return _AvailableStillBins.AsReadOnly(); } }

        public static IReadOnlyList<ImportBin> AvailableAudioBins
        { get { return _AvailableAudioBins.AsReadOnly(); } }

        #endregion


        #region Initialize
        /// <summary>
        /// Builds the three bin lists from the user columns (IsUserDdr) and creates the retry list
        /// before any static member is used.
        /// </summary>
        static ImportConfiguration()
        {
            // Lets WPF bindings access the queue from threads other than its owner by taking
            // ImportSyncContext around each access.
            BindingOperations.EnableCollectionSynchronization(_ImportItemCollection, ImportSyncContext);
            foreach (var col in Components.UI.Switcher.ColumnList.GetColumnList().Where(item => item.IsUserDdr).ToList())
            {
                string name = col.Id;
                // A column goes into all three bin lists when its SourceUsage includes the ingest
                // flag and its Id does not start with "gfx" in any case; for example, an ingest
                // column with Id "GFX1" becomes a still bin only, as does any column without the
                // ingest flag.
                if ((col.SourceUsage & Components.UI.Services.Interfaces.Constants.SourceUsage.ingest) == Components.UI.Services.Interfaces.Constants.SourceUsage.ingest && !name.ToLower().StartsWith("gfx"))
                {
                    _AvailableClipBins.Add(new ImportBin(name, col.CustomShortName, false));
                    _AvailableStillBins.Add(new ImportBin(name, col.CustomShortName, false));
                    _AvailableAudioBins.Add(new ImportBin(name, col.CustomShortName, false));
                }
                else
                {
                    _AvailableStillBins.Add(new ImportBin(name, col.CustomShortName, false));
                }
            }
            // Holds the read-error retry state of AddItems; see the error branch there for the
            // meaning of each tuple.
            RetryImportItems = new List<(ImportItem, ImportItem, bool)>();
        }
        #endregion

        /// <summary>
        /// One token source is added per AddItems call; the exit handler disposes them all and sets
        /// the bag to null, and the next AddItems creates a new bag.
        /// </summary>
        private static ConcurrentBag<CancellationTokenSource> _TokenSource { get; set; }
        /// <summary>
        /// Entries move from (null, item, false) after the first read error, to (item, item, false)
        /// when the second attempt is scheduled, to (item, item, true) once the item has been
        /// marked Failed.
        /// </summary>
        private static List<(ImportItem importItem, ImportItem previousItem, bool hasFailed)> RetryImportItems { get; set; }

        public ImportConfiguration()
        {
        }


        #region Script Triggered Actions
        public void Save()
        {
            // Writes bins, flags and queue to the session element without touching processing
            // state.
            SaveContent();
        }

        /// <summary>
        /// Runs the same loop as BeginFastProcessing with one slot and lowest thread priority. If a
        /// loop is already running, the new thread returns at once, and the running loop uses the
        /// new TotalParallelProcesses the next time it fills slots.
        /// </summary>
        public void BeginProcessing()
        {
            _IsImporting = true;
            _IsFastProcessing = false;
            TotalParallelProcesses = 1;
            new Thread(() => FastProcessingThreadFunction()) { IsBackground = true, Priority = ThreadPriority.Lowest, Name = $"Importing: Processing" }.Start();
            if (ImportStateChanged != null)
                ImportStateChanged(this, EventArgs.Empty);
        }

        public void BeginFastProcessing()
        {
            _IsImporting = true;
            _IsFastProcessing = true;
            // For example, 12 logical processors give 11 parallel imports, leaving one processor
            // unused.
            TotalParallelProcesses = Math.Max(1, Environment.ProcessorCount - 1);
            new Thread(() => FastProcessingThreadFunction()) { IsBackground = true, Priority = ThreadPriority.AboveNormal, Name = $"Importing: Processing" }.Start();
            if (ImportStateChanged != null)
                ImportStateChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Clearing _IsImporting makes a running copy set its cancel flag on the next progress
        /// event, makes the transcoder stop, and lets both loops exit after their current wait;
        /// items interrupted this way end in the Cancelling state.
        /// </summary>
        public void StopProcessing()
        {
            if (!IsProcessing)
                return;
            _IsImporting = false;
            _IsFastProcessing = false;
            if (ImportStateChanged != null)
                ImportStateChanged(this, EventArgs.Empty);
        }
        #endregion
        /// <summary>
        /// Runs in this order: restore the queue, drop items already Completed, save the trimmed
        /// state, register the file notification service, hook the session exit, and resume the
        /// sequential loop on a pool thread if a processing run had already been started.
        /// </summary>
        public static void Initialize()
        {
            if (IsInitializing || IsInitialized)
                return;

            LoadContent();
            // Items saved as Completed are removed here, so only unfinished work comes back into
            // the queue after a restart.
            RemoveCompletedItems();
            SaveContent();

            IsInitialized = true;
            IsInitializing = false;

            // The notifier callback receives the service and adds watch folders for the two share
            // directories, creating each one if missing; a failure on one folder is swallowed so
            // the other can still be added.
            Components.UI.Services.Interfaces.Services.ServiceResolver.Register<Components.UI.Services.Interfaces.Services.IFileNotificationService>(new FileNotificationService());
            Components.UI.Services.Interfaces.Services.ServiceResolver.AddServiceNotifier<Components.UI.Services.Interfaces.Services.IFileNotificationService>(service =>
            {
                try
                {
                    List<string> DiskDirectories = new List<string>();
                    DiskDirectories.Add(Components.UI.Config.DirectoryProperties.GetShareDirectory(Components.UI.Config.DirectoryProperties.ShortcutType.ClipHome));
                    DiskDirectories.Add(Components.UI.Config.DirectoryProperties.GetShareDirectory(Components.UI.Config.DirectoryProperties.ShortcutType.EVSHome));
                    foreach (string path in DiskDirectories)
                    {
                        try
                        {
                            string tempPath = path;
                            if (!System.IO.Directory.Exists(tempPath))
                                System.IO.Directory.CreateDirectory(tempPath);
                            service.AddWatchFolder(tempPath);
                        }
                        catch { }
                    }
                }
                catch { }
            });

            Components.UI.Config.SessionHandler SessionHandler = Components.UI.Config.SessionHandler.GetSessionHandler();
            // On session exit, sets IsExiting so the LoadContent probe thread stops, saves the
            // queue, then disposes the AddItems token sources and clears the bag.
            SessionHandler.SaveForExit += new EventHandler((s, e) =>
            {
                IsExiting = true;
                SaveContent();
                if (_TokenSource != null)
                {
                    _TokenSource.ForEach(cts =>
                    {
                        cts.Dispose();
                    });
                    _TokenSource = null;
                }
            });

            // Only true here when a Begin call ran before Initialize, since nothing in LoadContent
            // sets _IsImporting.
            if (_IsImporting)
            {
                Task.Run(() =>
                {
                    ProcessingThreadFunction();
                }).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Probes the given items, at most ThrottleParallelMediaLoadingBy at a time, and copies the
        /// reader results onto them on the UI dispatcher; it does not add them to the queue itself.
        /// It marks loading as incomplete, raises ImportStateChanged, awaits all probes, then marks
        /// loading complete, raises the event again and saves.
        /// </summary>
        public static async void AddItems(IEnumerable<ImportItem> items, bool forceSelection = true)
        {
            Action StateChangeAction = new Action(() =>
            {
                if (ImportStateChanged != null)
                    ImportStateChanged(null, EventArgs.Empty);
            });
            // Copies reader results onto the item. It is queued on the UI dispatcher from the
            // ProcessCompleted handler, or invoked directly for audio after Process returns. A
            // null reader skips straight to the IsSHQ companion-file lookup.
            Action<ImportItem, BaseMediaInfoReader> mediaUpdateAction = new Action<ImportItem, BaseMediaInfoReader>((importItem, contentReader) =>
            {
                // Saved before any property is overwritten, because ClipDuration below is derived
                // from the trim range the item already had.
                double originalInpoint = importItem.Inpoint;
                double originalOutpoint = importItem.Outpoint;
                if (contentReader != null)
                {
                    importItem.IsClip = contentReader.IsClip;
                    importItem.IsProRes = contentReader.IsProRes;
                    importItem.HasAlpha = contentReader.HasAlpha;
                    importItem.IsAudio = contentReader.IsAudio;
                    importItem.IsMov = contentReader.IsMov;
                    importItem.IsSHQ = contentReader.IsSHQ;
                    importItem.Framerate = contentReader.Framerate;
                    importItem.FullDuration = contentReader.Duration;
                    importItem.FrameWidth = contentReader.Width;
                    importItem.FrameHeight = contentReader.Height;

                    importItem.ReaderHasError = contentReader.HasError;
                    // Read errors are retried twice before giving up. The first error records
                    // (null, item, false) and re-probes after 555 ms. The second finds that entry,
                    // replaces it with (item, item, false) and re-probes after 333 ms. The third
                    // finds (item, item, false), replaces it with (item, item, true), marks the
                    // item Failed and posts a high-priority notification. Later errors leave the
                    // item as it is.
                    if (importItem.ReaderHasError)
                    {
                        if (RetryImportItems.Any(imp => imp.importItem == importItem && imp.previousItem == importItem))
                        {
                            var thisItem = RetryImportItems.First(imp => imp.importItem == importItem && imp.previousItem == importItem);
                            if (!thisItem.hasFailed)
                            {
                                // The failed entry is added only when the old tuple was really
                                // removed, so the list holds one entry per item.
                                if (RetryImportItems.Remove(thisItem))
                                {
                                    RetryImportItems.Add((importItem, importItem, true));
                                    importItem.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed;
                                    Components.UI.Config.NotificationSystem.Instance.AddMessage($"{Framework.UI.Localization.Strings.ImportMediaUndreadable}: {importItem.FileLocation}", Components.UI.Config.PriorityLevel.High, false, false);
                                }
                                else
                                    System.Diagnostics.Debugger.Break();
                            }
                        }
                        else if (RetryImportItems.Any(imp => imp.importItem == null && imp.previousItem == importItem))
                        {
                            var thisItem = RetryImportItems.First(imp => imp.importItem == null && imp.previousItem == importItem);
                            if (RetryImportItems.Remove(thisItem))
                                RetryImportItems.Add((importItem, importItem, false));
                            // The retry goes back through AddItems on the application dispatcher
                            // at ContextIdle priority, so it runs after pending input and
                            // rendering work.
                            Task.Delay(333).ContinueWith((_) =>
                            {
                                return System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    AddItems(new List<ImportItem>() { importItem });
                                }), DispatcherPriority.ContextIdle);
                            });
                        }
                        else
                        {
                            RetryImportItems.Add((null, importItem, false));
                            Task.Delay(555).ContinueWith((_) =>
                            {
                                return System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    AddItems(new List<ImportItem>() { importItem });
                                }), DispatcherPriority.ContextIdle);
                            });
                        }
                    }

                    // Clears the in-edit and selected flags of the title and comment fields after
                    // each probe.
                    importItem.IsTitleFieldInEdit = importItem.IsTitleFieldSelected = false;
                    importItem.IsCommentFieldInEdit = importItem.IsCommentFieldSelected = false;
                    // A trimmed range wins for clips: Inpoint 2 and Outpoint 10 give a
                    // ClipDuration of 8, while an Outpoint of 0, or one below the Inpoint, falls
                    // back to the reader's full Duration.
                    if (contentReader.IsClip)
                        importItem.ClipDuration = (originalOutpoint >= originalInpoint && originalOutpoint > 0) ? (originalOutpoint - originalInpoint) : contentReader.Duration;
                }
                // For items flagged IsSHQ, files named "<source file name>.*" in the same
                // directory are appended to AdditionalFiles as companions, for example
                // "a.mov.preview" next to "a.mov"; the source path itself is removed from the list
                // if the pattern returned it.
                if (importItem.IsSHQ)
                {
                    string filename = System.IO.Path.GetFileName(importItem.FileLocation);
                    string path = System.IO.Path.GetDirectoryName(importItem.FileLocation);

                    List<string> AdditionalItems = System.IO.Directory.GetFiles(path, filename + ".*")?.ToList() ?? new List<string>();
                    if (AdditionalItems.Count > 0)
                    {
                        // Matches the source path ignoring case and removes only the last match.
                        int index = AdditionalItems.FindLastIndex(x => x.EqualsIgnoreCase(importItem.FileLocation));
                        if (index >= 0)
                            AdditionalItems.RemoveAt(index);
                        importItem.AdditionalFiles.AddRange(AdditionalItems);
                    }
                }
            });
            // Applies a thumbnail reader's image and frame size to the item on the UI dispatcher,
            // then releases the reader's resources whether or not an image was produced.
            Action<ImportItem, MediaContentReader> contentUpdateAction = new Action<ImportItem, MediaContentReader>((importItem, contentReader) =>
            {
                if (contentReader != null)
                {
                    if (contentReader.ThumbnailSource != null)
                    {
                        importItem.FrameHeight = contentReader.Height;
                        importItem.FrameWidth = contentReader.Width;
                        // The item receives a clone of the reader's image, made before the
                        // reader's resources are released on the next line.
                        importItem.Thumbnail = contentReader.ThumbnailSource.CloneCurrentValue();
                    }
                    contentReader.ReleaseResources();
                }
            });

            // Cleared before the batch starts, so IsLoadingComplete reports false while probes
            // run.
            _IsLoadingCompleted = false;
            ImportStateChanged(null, EventArgs.Empty);

            // A new source is added for every call; the one passed below is the first uncancelled
            // source the bag yields, which need not be the one just added.
            if (_TokenSource == null) _TokenSource = new ConcurrentBag<CancellationTokenSource>();
            _TokenSource.Add(new CancellationTokenSource());
            try
            {
                // Runs UpdateMediaInfoAsync for each item with at most
                // ThrottleParallelMediaLoadingBy probes running at once.
                await Components.UI.Controls.Utilities.ThrottleSemaphoreSlimTask.ForEachAsyncConcurrent(
                    items,
                    async item =>
                    {
                        await UpdateMediaInfoAsync(item, mediaUpdateAction, contentUpdateAction);
                    },
                    _TokenSource.FirstOrDefault(cts => !cts.IsCancellationRequested),
                    ThrottleParallelMediaLoadingBy
                );
            }
            catch (OperationCanceledException e)
            {
                // A cancelled batch is only traced; the code after the catch still marks loading
                // complete, raises the event and saves.
                System.Diagnostics.Trace.WriteLine("OperationCanceledException thrown with message: " + e.Message);
            }
            _IsLoadingCompleted = true;
            // Raises ImportStateChanged synchronously through the dispatcher of the thread that
            // resumes after the await.
            Dispatcher.CurrentDispatcher.Invoke(StateChangeAction);

            SaveContent();
        }
        /// <summary>
        /// Maximum number of files AddItems probes at the same time.
        /// </summary>
        const int ThrottleParallelMediaLoadingBy = 3;
        /// <summary>
        /// Gives the item a generated thumbnail, then loads the MediaInfoReader type by reflection
        /// and runs it on the file. Result updates are posted to the application dispatcher from
        /// ProcessCompleted. If the assembly or type cannot be loaded, the item keeps only the
        /// generated thumbnail.
        /// </summary>
        private static async Task UpdateMediaInfoAsync(ImportItem Item, Action<ImportItem, BaseMediaInfoReader> mediaUpdateAction, Action<ImportItem, MediaContentReader> contentUpdateAction)
        {
            var currentDispatcher = Dispatcher.CurrentDispatcher;

            // Generated before the reader is looked up, so the item still has an image when the
            // reader type is unavailable.
            Item.Thumbnail = await ThumbnailGenerator.GenerateThumbnail_DontUseMe_LegacyAsync(Item.FileLocation, 196);

            Type ContentReader_Type = null;
            try
            {
                // The corresponding assembly may not have been loaded yet at this point in time.
                Assembly ParentAssembly = Assembly.GetExecutingAssembly();
                // Loads into the same load context as this assembly, falling back to the default
                // context when it has none, so the reader's base type matches the
                // BaseMediaInfoReader referenced here.
                System.Runtime.Loader.AssemblyLoadContext loadContext = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(ParentAssembly) ?? System.Runtime.Loader.AssemblyLoadContext.Default;

                // Load the assembly using its full path
                string full_path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(ParentAssembly.Location), FileReaderDllName);
                Assembly AssemblyInstance = loadContext.LoadFromAssemblyPath(full_path);

                if (AssemblyInstance != null)
                    ContentReader_Type = AssemblyInstance.GetType("Processing.FileReader.Main.CLR.MediaInfoReader", false, true);
            }
            catch
            {
                // Type does not exist
                ContentReader_Type = null;
            }

            if (ContentReader_Type != null)
            {
                // The reader is built with the file path and true; if the created object is not a
                // BaseMediaInfoReader, the cast gives null and nothing further happens.
                BaseMediaInfoReader mediaReader = Activator.CreateInstance(ContentReader_Type, Item.FileLocation, true) as BaseMediaInfoReader;

                // The content updates need to happen on the UI thread
                if (mediaReader != null)
                {
                    // The handler captures Item; the sender must be a BaseMediaInfoReader for
                    // anything to be posted.
                    mediaReader.ProcessCompleted += (s, e) =>
                    {
                        ImportItem importItem = Item;
                        BaseMediaInfoReader contentReader = s as BaseMediaInfoReader;
                        if (contentReader != null)
                        {
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(mediaUpdateAction, DispatcherPriority.ContextIdle, importItem, contentReader);
                            // Clips that are not IsProRes also get a thumbnail from a
                            // MediaContentReader positioned at the item's Frameposition, posted to
                            // the UI dispatcher where contentUpdateAction releases that reader.
                            if (importItem.IsClip && !importItem.IsProRes)
                            {
                                var contentItem = importItem;

                                MediaContentReader thumbnailReader = new MediaContentReader(importItem.FileLocation);
                                thumbnailReader.UpdateCurrentFrame((float)importItem.Frameposition);
                                thumbnailReader.SetThumbnail(importItem.Frameposition);
                                System.Windows.Application.Current.Dispatcher.BeginInvoke(contentUpdateAction, DispatcherPriority.ContextIdle, contentItem, thumbnailReader);
                            }
                        }
                    };

                    mediaReader.Process();

                    // For audio the update is also applied right away on the calling thread, in
                    // addition to whatever the ProcessCompleted handler queued.
                    if (mediaReader.IsAudio)
                    {
                        mediaUpdateAction.Invoke(Item, mediaReader);
                    }
                }
            }

            await Task.Yield();
        }
        /// <summary>
        /// Clears bar highlights, empties the selection list, then clears IsSelected on every item
        /// in the queue rather than only on the listed ones, and drops the anchor.
        /// </summary>
        public static void ClearSelections()
        {
            ResetHighlights();

            List<ImportItem> OldList = new List<ImportItem>();
            // Works on a copy of the queue, so the flag changes below do not enumerate the live
            // collection.
            OldList.AddRange(_ImportItemCollection);

            _SelectedItems.Clear();
            OldList.ForEach(item =>
            {
                item.IsSelected = false;
            });

            LastSelectedItem = null;
        }

        /// <summary>
        /// Makes the item the only selection and the new anchor.
        /// </summary>
        public static void SelectItem(ImportItem item)
        {
            ClearSelections();
            _SelectedItems.Add(item);
            item.IsSelected = true;
            LastSelectedItem = item;
        }

        /// <summary>
        /// With nothing selected, selects the item. Otherwise Control alone toggles the item, Shift
        /// alone selects the range between the anchor and the item, and any other modifier state
        /// leaves the selection unchanged. Modifiers are compared for equality, so Control+Shift
        /// matches neither branch.
        /// </summary>
        public static void MultiselectItem(ImportItem item)
        {
            if (item == null)
                return;
            if (_SelectedItems.Count > 0)
            {
                // Add to existing selection
                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    if (item.IsSelected)
                        RemoveItemSelection(item);
                    else
                        ForceItemSelection(item);
                }
                // Enable range selection from last selected item
                else if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    int lastIndex = 0;
                    int currentIndex = 0;

                    // Without an anchor the range starts from the first row.
                    lastIndex = LastSelectedItem != null ? _ImportItemCollection.IndexOf(LastSelectedItem) : 0;
                    currentIndex = _ImportItemCollection.IndexOf(item);

                    ResetHighlights();
                    if (lastIndex != currentIndex)
                    {
                        int MinIndex = Math.Min(lastIndex, currentIndex);
                        int MaxIndex = Math.Max(lastIndex, currentIndex);

                        // Items before the range and after it are deselected; items inside the
                        // range are then reselected below.
                        for (int i = 0; i < MinIndex; i++)
                        {
                            RemoveItemSelection(_ImportItemCollection[i]);
                        }
                        for (int i = _ImportItemCollection.Count - 1; i > MaxIndex; i--)
                        {
                            RemoveItemSelection(_ImportItemCollection[i]);
                        }

                        // The list is rebuilt from the clicked item towards the anchor, so the
                        // anchor is always added last and stays unchanged. For example, anchor 5
                        // and click 2 add rows 2, 3, 4, 5, while anchor 2 and click 5 add rows 5,
                        // 4, 3, 2.
                        if (lastIndex > currentIndex)
                        {
                            _SelectedItems.Clear();
                            for (int i = currentIndex; i <= lastIndex; i++)
                            {
                                ImportItem it = _ImportItemCollection[i];
                                _SelectedItems.Add(it);
                                if (!it.IsSelected)
                                    it.IsSelected = true;
                            }
                        }
                        if (lastIndex < currentIndex)
                        {
                            _SelectedItems.Clear();
                            for (int i = currentIndex; i >= lastIndex; i--)
                            {
                                ImportItem it = _ImportItemCollection[i];
                                _SelectedItems.Add(it);
                                if (!it.IsSelected)
                                    it.IsSelected = true;
                            }
                        }
                    }
                }
            }
            else
            {
                SelectItem(item);
            }
        }

        /// <summary>
        /// Replaces the selection with the given items, skipping nulls; the last non-null item
        /// becomes the anchor.
        /// </summary>
        public static void ForceSelectedItems(IEnumerable<ImportItem> items)
        {
            ClearSelections();
            foreach (var item in items)
            {
                if (item == null)
                    continue;
                _SelectedItems.Add(item);
                item.IsSelected = true;
                LastSelectedItem = item;
            }
        }

        /// <summary>
        /// Shift extends the selection to the first row, no modifier selects only that row, and
        /// other modifier states do nothing; an empty queue does nothing.
        /// </summary>
        public static void SelectFirstItem()
        {
            var item = _ImportItemCollection.FirstOrDefault();
            if (item != null)
            {
                // Enable range selection from last selected item
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    MultiselectItem(item);
                }
                else if (Keyboard.Modifiers == ModifierKeys.None)
                {
                    SelectItem(item);
                }
            }
        }

        /// <summary>
        /// Without an anchor, selects the first row unless a selected row sits beyond index 1.
        /// Otherwise the step starts from the end of the selection opposite the anchor. For
        /// example, with rows 3 to 6 selected and anchored at 3, the step starts from 6, so Down
        /// selects 7 or, with Shift, extends to 7.
        /// </summary>
        public static void SelectNextItem()
        {
            if (LastSelectedItem == null)
            {
                if (GetLastSelectionIndex() > 1)
                    return;
                SelectFirstItem();
            }
            else
            {
                int firstSelectionIndex = GetFirstSelectionIndex();
                int lastSelectionIndex = GetLastSelectionIndex();

                int currentIndex = _ImportItemCollection.IndexOf(LastSelectedItem);
                if (currentIndex == firstSelectionIndex)
                {
                    currentIndex = lastSelectionIndex;
                }
                else
                {
                    currentIndex = firstSelectionIndex;
                }

                if (currentIndex < _ImportItemCollection.Count - 1)
                {
                    if (Keyboard.Modifiers == ModifierKeys.None)
                    {
                        SelectItem(_ImportItemCollection[currentIndex + 1]);
                    }
                    else if (Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        // When the next row is the anchor itself, the selection collapses to that
                        // row and the anchor is restored. For example, rows 3 and 4 anchored at 4
                        // start from 3, the next row is 4, so only row 4 stays selected.
                        if (currentIndex + 1 == _ImportItemCollection.IndexOf(LastSelectedItem))
                        {
                            var TempLastSelectedItem = LastSelectedItem;
                            ClearSelections();
                            MultiselectItem(_ImportItemCollection[currentIndex + 1]);
                            LastSelectedItem = TempLastSelectedItem;
                        }
                        else
                        {
                            MultiselectItem(_ImportItemCollection[currentIndex + 1]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of SelectNextItem: the step starts at the selection end opposite the anchor and
        /// moves up one row, with the same collapse when that row is the anchor. Nothing happens at
        /// index 0.
        /// </summary>
        public static void SelectPreviousItem()
        {
            if (LastSelectedItem == null)
            {
                if (GetLastSelectionIndex() > 1)
                    return;
                SelectFirstItem();
            }
            else
            {
                int firstSelectionIndex = GetFirstSelectionIndex();
                int lastSelectionIndex = GetLastSelectionIndex();

                int currentIndex = _ImportItemCollection.IndexOf(LastSelectedItem);
                if (currentIndex == firstSelectionIndex)
                {
                    currentIndex = lastSelectionIndex;
                }
                else
                {
                    currentIndex = firstSelectionIndex;
                }


                if (currentIndex >= 1)
                {
                    if (Keyboard.Modifiers == ModifierKeys.None)
                    {
                        SelectItem(_ImportItemCollection[currentIndex - 1]);
                    }
                    else if (Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        if (currentIndex - 1 == _ImportItemCollection.IndexOf(LastSelectedItem))
                        {
                            var TempLastSelectedItem = LastSelectedItem;
                            ClearSelections();
                            MultiselectItem(_ImportItemCollection[currentIndex - 1]);
                            LastSelectedItem = TempLastSelectedItem;
                        }
                        else
                        {
                            MultiselectItem(_ImportItemCollection[currentIndex - 1]);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the queue index of the last item with IsSelected, or 0 when none is selected,
        /// which callers cannot tell apart from the first row being selected.
        /// </summary>
        private static int GetLastSelectionIndex()
        {
            int idx = 0;

            ImportItem item = _ImportItemCollection.Where(item => item.IsSelected).LastOrDefault();
            if (item != null)
                idx = _ImportItemCollection.IndexOf(item);

            return idx;
        }
        /// <summary>
        /// Same as GetLastSelectionIndex but for the first selected item, with the same 0 result
        /// when nothing is selected.
        /// </summary>
        private static int GetFirstSelectionIndex()
        {
            int idx = 0;

            ImportItem item = _ImportItemCollection.Where(item => item.IsSelected).FirstOrDefault();
            if (item != null)
                idx = _ImportItemCollection.IndexOf(item);

            return idx;
        }

        public static void SelectLastItem()
        {
            var item = _ImportItemCollection.LastOrDefault();
            if (item != null)
            {
                // Enable range selection from last selected item
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    MultiselectItem(item);
                }
                else if (Keyboard.Modifiers == ModifierKeys.None)
                {
                    SelectItem(item);
                }
            }
        }

        public static ImportItem GetLastSelectedItem()
        {
            return LastSelectedItem;
        }

        /// <summary>
        /// Sets the anchor without changing any selection flags.
        /// </summary>
        public static void SetLastSelectedItem(ImportItem item)
        {
            LastSelectedItem = item;
        }

        /// <summary>
        /// The list is cleared before deselecting the copied items, so RemoveItemSelection finds it
        /// empty and resets the anchor to null.
        /// </summary>
        public static void RemoveSelections()
        {
            List<ImportItem> SelectionList = new List<ImportItem>();
            SelectionList.AddRange(_SelectedItems);

            _SelectedItems.Clear(); ;

            SelectionList.ForEach(item =>
            {
                RemoveItemSelection(item);
            });
        }

        /// <summary>
        /// Removes every selected item from the queue under RemovalSyncContext, resets selection
        /// and anchor, then saves so the deleted items stay gone after a restart.
        /// </summary>
        public static void DeleteSelections()
        {
            foreach (ImportItem item in _SelectedItems)
            {
                item.IsSelected = false;
                lock (RemovalSyncContext)
                    _ImportItemCollection.Remove(item);
            }
            _SelectedItems.Clear();
            LastSelectedItem = null;
            SaveContent();
        }

        /// <summary>
        /// Clears the top and bottom bar flags; DoDragDrop reads the top bar to decide whether a
        /// drop goes above or below the target.
        /// </summary>
        public static void ResetHighlights()
        {
            _ImportItemCollection.ForEach(item =>
            {
                if (item.IsTopbarVisible || item.IsBottombarVisible)
                    item.IsTopbarVisible = item.IsBottombarVisible = false;
            });
        }

        public static void AddCopiedItems()
        {
        }

        /// <summary>
        /// The target position is computed once, before any move, and dragged items are placed in
        /// reverse order just above the target. For example, with the target at 5 and dragged rows
        /// 7 and 8, row 8 moves to 5, then row 7 moves to 5, leaving 7, 8 and the target in that
        /// order. The queue is saved afterwards.
        /// </summary>
        public static void MoveCollectionAboveItem(IEnumerable<ImportItem> collection, ImportItem item)
        {
            int IndexOfMove = _ImportItemCollection.IndexOf(item) - 1;
            collection.Reverse().ForEach(cItem =>
            {
                int CollectionIndex = _ImportItemCollection.IndexOf(cItem);
                if (IndexOfMove != CollectionIndex)
                {
                    if (IndexOfMove < CollectionIndex)
                        _ImportItemCollection.Move(CollectionIndex, IndexOfMove + 1);
                    else if (IndexOfMove != CollectionIndex)
                        _ImportItemCollection.Move(CollectionIndex, IndexOfMove);
                }
            });
            SaveContent();
        }

        /// <summary>
        /// The target index is fixed before the loop. Rows after the target are moved to the slot
        /// after it, and rows before it are moved onto its index, since removing them shifts the
        /// target up by one. For example, with the target at 5 and dragged rows 1 and 2, the result
        /// is target, row 1, row 2 at indices 3 to 5. The loop stops at the first item sitting at
        /// the target index.
        /// </summary>
        public static void MoveCollectionBelowItem(IEnumerable<ImportItem> collection, ImportItem item)
        {
            int IndexOfMove = _ImportItemCollection.IndexOf(item);
            foreach (ImportItem cItem in collection)
            {
                int CurrentIndex = _ImportItemCollection.IndexOf(cItem);
                if (IndexOfMove < CurrentIndex)
                {
                    _ImportItemCollection.Move(CurrentIndex, IndexOfMove + 1);
                }
                else if (IndexOfMove != CurrentIndex)
                {
                    _ImportItemCollection.Move(CurrentIndex, IndexOfMove);
                }
                else
                {
                    break;
                }
            }
            SaveContent();
        }

        public static void CutSelections()
        {
        }

        public static void CopySelections()
        {
        }

        public static void DuplicateSelections()
        {
        }

        public static void PasteItemsAbove(ImportItem item)
        {
        }

        public static void PasteItemsBelow(ImportItem item)
        {
        }

        public static void ClearClipboard()
        {
        }

        /// <summary>
        /// Applies the same title to every selected item; SetComment does the same for comments.
        /// </summary>
        public static void SetTitle(string title)
        {
            _SelectedItems.ForEach(item => { item.Title = title; });
        }

        public static void SetComment(string comment)
        {
            _SelectedItems.ForEach(item => { item.Comment = comment; });
        }
        /// <summary>
        /// Starts a drag carrying a copy of the selection under the "ImportList" format, so the
        /// drop handler works on a stable list even if the selection changes; WPF's DoDragDrop
        /// blocks until the drag ends.
        /// </summary>
        public static void ConfigureDrag(UIElement itemControl)
        {
            if (_SelectedItems.Count > 0)
            {
                var dragData = new System.Windows.DataObject("ImportList", new List<ImportItem>(_SelectedItems));
                System.Windows.DragDrop.DoDragDrop(itemControl, dragData, DragDropEffects.Scroll | DragDropEffects.Move | DragDropEffects.Copy);
            }
        }
        /// <summary>
        /// Handles a drop on an item: reads the top-bar flag before ResetHighlights clears it,
        /// moves the dragged items above or below the target, reselects them and scrolls to the
        /// last one. Data without "ImportList" is ignored.
        /// </summary>
        public static void DoDragDrop(ImportItem item, IDataObject data)
        {
            if (item == null)
                return;
            var TopBarVisible = item.IsTopbarVisible;
            ResetHighlights();

            if (data.GetDataPresent("ImportList"))
            {
                List<ImportItem> collection = (List<ImportItem>)data.GetData("ImportList");
                ClearSelections();
                if (collection != null && collection.Count > 0)
                {
                    if (TopBarVisible)
                        MoveCollectionAboveItem(collection, item);
                    else
                        MoveCollectionBelowItem(collection, item);
                    ClearSelections();
                    ForceSelectedItems(collection);
                    Controls.ImportBinWindow.TriggerScrollViewerChange(collection.Last());
                }
            }
        }
        public static bool IsImportData(IDataObject data)
        {
            // The empty property pattern matches any non-null value, so a null data object returns
            // false.
            if (data is not { })
                return false;
            return (data.GetDataPresent("ImportList"));
        }

        /// <summary>
        /// Returns a copy, so callers can enumerate it while the selection changes.
        /// </summary>
        public static IEnumerable<ImportItem> GetSelectedItems()
        {
            List<ImportItem> OldList = new List<ImportItem>();
            OldList.AddRange(_SelectedItems);
            return OldList;
        }

        #region Private methods
        /// <summary>
        /// Restores flags, bin choices and queued items from the session element; items whose file
        /// no longer exists are dropped. If any items were present, it starts a background thread
        /// that probes them in order, then makes thumbnails for them, then saves. When the element
        /// has no child elements, its attributes are ignored as well.
        /// </summary>
        private static void LoadContent()
        {
            XElement ImportConfiguration = Components.UI.Config.SessionHandler.GetSessionHandler().GetXmlElement("ImportConfigurationItems");
            if (ImportConfiguration != null && ImportConfiguration.HasElements)
            {
                if (ImportConfiguration.HasAttribute("ImportClipsToLocations"))
                    AllowImportClipToLocations = ImportConfiguration.GetValueFromAttribute<bool>("ImportClipsToLocations");
                if (ImportConfiguration.HasAttribute("ImportStillsToLocations"))
                    AllowImportStillToLocations = ImportConfiguration.GetValueFromAttribute<bool>("ImportStillsToLocations");

                if (ImportConfiguration.HasElement("clipbins"))
                {
                    var bins = ImportConfiguration.Element("clipbins")?.Elements("bin");
                    if (bins != null)
                    {
                        foreach (var item in bins)
                        {
                            string location = "";
                            if (item.TryGetValueFromAttribute<string>("location", out location))
                                if (!string.IsNullOrEmpty(location))
                                {
                                    // Bins are matched by ID; locations that no longer match a
                                    // known bin are skipped.
                                    var bin = AvailableClipBins.FirstOrDefault(item => item.ID == location);
                                    if (bin != null)
                                        bin.IsSelected = true;
                                }
                        }
                    }
                }
                if (ImportConfiguration.HasElement("stillbins"))
                {
                    var bins = ImportConfiguration.Element("stillbins")?.Elements("bin");
                    if (bins != null)
                    {
                        foreach (var item in bins)
                        {
                            string location = "";
                            if (item.TryGetValueFromAttribute<string>("location", out location))
                                if (!string.IsNullOrEmpty(location))
                                {
                                    var bin = AvailableStillBins.FirstOrDefault(item => item.ID == location);
                                    if (bin != null)
                                        bin.IsSelected = true;
                                }
                        }
                    }
                }

                var items = ImportConfiguration.Elements("item").ToList();
                if (items.Any())
                {
                    foreach (var element in items)
                    {
                        if (element == null)
                            continue;
                        ImportItem loadedItem = ImportItem.Create(element);
                        // An item is kept only if it could be created, has a path and that file
                        // exists now.
                        if (loadedItem != null && !string.IsNullOrEmpty(loadedItem.FileLocation) && System.IO.File.Exists(loadedItem.FileLocation))
                            _ImportItemCollection.Add(loadedItem);
                    }

                    // Captured here so the background thread can apply updates synchronously on
                    // the thread that ran LoadContent.
                    var currentDispatcher = Dispatcher.CurrentDispatcher;
                    // Unlike the AddItems version, this update expects a non-null reader and
                    // computes ClipDuration with the same trim-range rule: Inpoint 2 and Outpoint
                    // 10 on a clip give 8, anything else gives the full Duration.
                    Action<ImportItem, BaseMediaInfoReader> mediaUpdateAction = new Action<ImportItem, BaseMediaInfoReader>((importItem, contentReader) =>
                    {
                        double originalInpoint = importItem.Inpoint;
                        double originalOutpoint = importItem.Outpoint;
                        importItem.IsClip = contentReader.IsClip;
                        importItem.Framerate = contentReader.Framerate;
                        importItem.IsProRes = contentReader.IsProRes;
                        importItem.IsSHQ = contentReader.IsSHQ;
                        importItem.HasAlpha = contentReader.HasAlpha;
                        importItem.FrameWidth = contentReader.Width;
                        importItem.FrameHeight = contentReader.Height;
                        importItem.FullDuration = contentReader.Duration;
                        importItem.IsTitleFieldInEdit = importItem.IsTitleFieldSelected = false;
                        importItem.IsCommentFieldInEdit = importItem.IsCommentFieldSelected = false;
                        importItem.ClipDuration = (contentReader.IsClip && originalOutpoint >= originalInpoint && originalOutpoint > 0) ? (originalOutpoint - originalInpoint) : contentReader.Duration;

                        if (importItem.IsSHQ)
                        {
                            string filename = System.IO.Path.GetFileName(importItem.FileLocation);
                            string path = System.IO.Path.GetDirectoryName(importItem.FileLocation);

                            List<string> AdditionalItems = System.IO.Directory.GetFiles(path, filename + ".*")?.ToList() ?? new List<string>();
                            if (AdditionalItems.Count > 0)
                            {
                                int index = AdditionalItems.FindLastIndex(x => x.EqualsIgnoreCase(importItem.FileLocation));
                                if (index >= 0)
                                    AdditionalItems.RemoveAt(index);
                                importItem.AdditionalFiles.AddRange(AdditionalItems);
                            }
                        }
                    });
                    // The image is copied and the reader released only when a thumbnail was
                    // produced.
                    Action<ImportItem, MediaContentReader> contentUpdateAction = new Action<ImportItem, MediaContentReader>((importItem, contentReader) =>
                    {
                        if (contentReader != null && contentReader.ThumbnailSource != null)
                        {
                            importItem.FrameHeight = contentReader.Height;
                            importItem.FrameWidth = contentReader.Width;
                            importItem.Thumbnail = contentReader.ThumbnailSource.CloneCurrentValue();
                            contentReader.ReleaseResources();
                        }
                    });
                    new Thread(async () =>
                    {
                        // Works on a snapshot, so items added or removed in the UI during probing
                        // do not disturb the loop.
                        List<ImportItem> items = new List<ImportItem>(_ImportItemCollection);

                        foreach (var item in items)
                        {
                            BaseMediaInfoReader mediaReader = null;
                            Type ContentReader_Type = null;
                            try
                            {
                                Assembly ParentAssembly = Assembly.GetExecutingAssembly();
                                System.Runtime.Loader.AssemblyLoadContext loadContext = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(ParentAssembly) ?? System.Runtime.Loader.AssemblyLoadContext.Default;

                                // Load the assembly using its full path
                                string full_path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(ParentAssembly.Location), FileReaderDllName);
                                Assembly AssemblyInstance = loadContext.LoadFromAssemblyPath(full_path);

                                if (AssemblyInstance != null)
                                    ContentReader_Type = AssemblyInstance.GetType("Processing.FileReader.Main.CLR.MediaInfoReader", false, true);
                            }
                            catch
                            {
                                // Type does not exist
                                ContentReader_Type = null;
                            }
                            
                            if (ContentReader_Type != null)
                            {
                                // Looks up the reader type again for every item, using the same
                                // load context and lookup as UpdateMediaInfoAsync.
                                mediaReader = Activator.CreateInstance(ContentReader_Type, item.FileLocation, true) as BaseMediaInfoReader;
                            }

                            if (mediaReader != null)
                            {
                                mediaReader.ProcessCompleted += (s, e) =>
                                {
                                    ImportItem importItem = item;
                                    BaseMediaInfoReader mediaInfoReader = s as BaseMediaInfoReader;
                                    if (mediaInfoReader != null)
                                    {
                                        // Invoke blocks this thread until the UI thread has
                                        // applied the reader results.
                                        currentDispatcher.Invoke(mediaUpdateAction, importItem, mediaInfoReader);
                                    }
                                };

                                mediaReader.Process();

                                if (mediaReader.IsAudio)
                                {
                                    // Audio items get a generated thumbnail and an immediate
                                    // update on this thread, in addition to any update made by the
                                    // handler.
                                    item.Thumbnail = await ThumbnailGenerator.GenerateThumbnail_DontUseMe_LegacyAsync(item.FileLocation, 196);
                                    mediaUpdateAction.Invoke(item, mediaReader);
                                }
                            }

                            // Stops the probe pass once the session is exiting.
                            if (IsExiting)
                                break;
                            else
                                mediaReader = null;
                        }
                        // Second pass over the same snapshot: every non-IsProRes item, stills and
                        // audio included, gets a thumbnail from its stored Frameposition, applied
                        // synchronously on the captured dispatcher.
                        foreach (var item in items)
                        {
                            if (!item.IsProRes)
                            {
                                MediaContentReader contentReader = new MediaContentReader(item.FileLocation);
                                contentReader.UpdateCurrentFrame((float)item.Frameposition);
                                contentReader.SetThumbnail(item.Frameposition);
                                currentDispatcher.Invoke(contentUpdateAction, item, contentReader);
                            }

                            if (IsExiting)
                                break;
                        }
                        // Saves once both passes finish, so the probed properties are persisted.
                        SaveContent();
                    })
                    { IsBackground = true }.Start();
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole session element on each call: both flags as lower-case "true" or
        /// "false", one element per non-empty bin list holding the IDs of its selected bins
        /// (possibly none), then each queued item serialized in queue order.
        /// </summary>
        private static void SaveContent()
        {
            XElement ImportConfigurationItems = new XElement("ImportConfigurationItems",
                                            new XAttribute("ImportClipsToLocations", AllowImportClipToLocations.ToString().ToLower()),
                                            new XAttribute("ImportStillsToLocations", AllowImportStillToLocations.ToString().ToLower())
                                            );

            if (_AvailableClipBins.Count > 0)
            {
                XElement BinsXml = new XElement("clipbins");
                foreach (ImportBin bin in _AvailableClipBins)
                {
                    if (bin.IsSelected)
                        BinsXml.Add(new XElement("bin", new XAttribute("location", bin.ID)));
                }
                ImportConfigurationItems.Add(BinsXml);
            }
            if (_AvailableStillBins.Count > 0)
            {
                XElement BinsXml = new XElement("stillbins");
                foreach (ImportBin bin in _AvailableStillBins)
                {
                    if (bin.IsSelected)
                        BinsXml.Add(new XElement("bin", new XAttribute("location", bin.ID)));
                }
                ImportConfigurationItems.Add(BinsXml);
            }
            if (_AvailableAudioBins.Count > 0)
            {
                XElement BinsXml = new XElement("audiobins");
                foreach (ImportBin bin in _AvailableAudioBins)
                {
                    if (bin.IsSelected)
                        BinsXml.Add(new XElement("bin", new XAttribute("location", bin.ID)));
                }
                ImportConfigurationItems.Add(BinsXml);
            }

            List<ImportItem> items = new List<ImportItem>();
            // Serializes a copy of the queue, so the collection is not enumerated while items are
            // serialized.
            items.AddRange(_ImportItemCollection);
            foreach (ImportItem item in items)
            {
                ImportConfigurationItems.Add(item.Serialize());
            }
            Components.UI.Config.SessionHandler.GetSessionHandler().SetXmlElement(ImportConfigurationItems, true);
        }

        /// <summary>
        /// If the removed item was the anchor, the most recently added remaining selection becomes
        /// the anchor, or null when none is left.
        /// </summary>
        private static void RemoveItemSelection(ImportItem item)
        {
            _SelectedItems.Remove(item);
            item.IsSelected = false;
            if (LastSelectedItem == item)
                LastSelectedItem = _SelectedItems.LastOrDefault();
        }
        /// <summary>
        /// Adds the item only if absent, so the list holds no duplicates; the anchor does not move.
        /// </summary>
        private static void ForceItemSelection(ImportItem item)
        {
            if (!_SelectedItems.Contains(item))
            {
                _SelectedItems.Add(item);
                item.IsSelected = true;
            }
        }
        /// <summary>
        /// Deselects the item, then removes it under RemovalSyncContext, returning whether it was
        /// in the queue.
        /// </summary>
        private static bool RemoveItem(ImportItem item)
        {
            bool returnValue = false;
            RemoveItemSelection(item);
            lock (RemovalSyncContext)
                returnValue = _ImportItemCollection.Remove(item);
            return returnValue;
        }
        /// <summary>
        /// Clears selection state of Completed items on the calling thread, then removes them and
        /// saves synchronously on g_Dispatcher. Worker threads call this after each item and wait
        /// until the UI thread has done it.
        /// </summary>
        private static void RemoveCompletedItems()
        {
            List<ImportItem> RemovalItems = new List<ImportItem>();
            RemovalItems.AddRange(_ImportItemCollection.Where(item => item.State == Components.UI.Services.Interfaces.Entities.ImportProcessingState.Completed));

            RemovalItems.ForEach(item =>
            {
                _SelectedItems.Remove(item);
                item.IsSelected = false;
                if (LastSelectedItem == item)
                    LastSelectedItem = _SelectedItems.LastOrDefault();
            });

            if (RemovalItems.Count > 0)
            {
                g_Dispatcher.Invoke(new Action(() =>
                {
                    foreach (ImportItem item in RemovalItems)
                    {
                        _ImportItemCollection.Remove(item);
                    }
                    SaveContent();
                }));
            }
        }
        #endregion

        #region Thread functions
        /// <summary>
        /// Imports one item per pass: it takes the first queued item that is not Completed, Failed
        /// or Working, imports it, prunes completed items and triggers bin shortcuts. Passes repeat
        /// while importing stays on and an item was found.
        /// </summary>
        private static void ProcessingThreadFunction()
        {
            if (IsThreadProcessRunning)
                return;

            if (gShortcuts == null)
            {
                gShortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
            }


            Stopwatch watch = new Stopwatch();
            long mFrequency = Stopwatch.Frequency;
            WriteToLog("Starting Sequential Importer", 0);
            watch.Start();

            IsThreadProcessRunning = true;
            ImportItem processItem = null;
            do
            {
                // The queue is read on its dispatcher so the query does not run while the UI
                // changes it.
                processItem = g_Dispatcher.Invoke(() => _ImportItemCollection.Where(item => item.State != Components.UI.Services.Interfaces.Entities.ImportProcessingState.Completed && item.State != Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed && item.State != Components.UI.Services.Interfaces.Entities.ImportProcessingState.Working).FirstOrDefault());
                if (processItem != null && _IsImporting)
                {

                    ImportItem item = processItem;
                    WriteToLog($"Starting item '{item.Title}'", (float)watch.ElapsedTicks / mFrequency);

                    // Audio, stills, and IsSHQ clips that are not ClipAsStill and have companion
                    // files are candidates for a plain copy. Here each candidate must also report
                    // both a preview stream and a video index stream, or it is not copied.
                    var supportedRecordingFile = item.IsAudio || !item.IsClip || (item.IsSHQ && !item.ClipAsStill && item.AdditionalFiles.Count > 0);
                    if (supportedRecordingFile)
                    {
                        using (Components.UI.DDR.QuickTimeStubs.RecordingFileInfo info = new Components.UI.DDR.QuickTimeStubs.RecordingFileInfo(item.FileLocation, false))
                        {
                            supportedRecordingFile = info.HasPreviewStream() && info.HasVideoIndexStream();
                        }
                    }

                    if (supportedRecordingFile)
                    {
                        try
                        {
                            // Audio goes to the audio import directory, stills to the clip import
                            // directory, and other clips to the remaining shortcut type.
                            Components.UI.Config.DirectoryProperties.ShortcutType shortcut = item.IsAudio ? Components.UI.Config.DirectoryProperties.ShortcutType.AudioImportHome : !item.IsClip ? Components.UI.Config.DirectoryProperties.ShortcutType.ClipImportHome : Components.UI.Config.DirectoryProperties.ShortcutType.EVSImportHome;
                            // Directory and file name are joined by plain concatenation, so the
                            // directory string has to end with a separator for the file to land
                            // inside it.
                            string ExportLocation = System.IO.Path.GetFullPath(string.Format("{0}{1}", Components.UI.Config.DirectoryProperties.GetImportDirectory(shortcut), System.IO.Path.GetFileName(item.FileLocation)));
                            // Returns a free name and creates an empty placeholder there;
                            // PerformFileCopy deletes that placeholder before copying.
                            ExportLocation = CreateAutoIncrementedFile(ExportLocation);
                            int AdditionalItemCount = item.AdditionalFiles.Count;
                            // IsSHQ items use the first half of the progress range for the main
                            // file and leave Completed to the companion loop below.
                            PerformFileCopy(item.FileLocation, ExportLocation, item, item.IsSHQ); // For each file, each file gets 0% to 50% for SHQ, and 0% to 100% for other sources
                            if (item.State != Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed)
                            {
                                string FileAndExt = System.IO.Path.GetFileName(item.FileLocation);
                                string FileAndExt2 = System.IO.Path.GetFileName(ExportLocation);

                                foreach (var FileItem in item.AdditionalFiles)
                                {
                                    double FileProgress = 0;
                                    int CurrentIndex = item.AdditionalFiles.IndexOf(FileItem);
                                    var CurrentFileAndExt = System.IO.Path.GetFileName(FileItem);

                                    // Rename sidecar files to adhere to the local naming convention
                                    if (FileAndExt != FileAndExt2 && CurrentFileAndExt.StartsWith(FileAndExt, StringComparison.OrdinalIgnoreCase))
                                        CurrentFileAndExt = FileAndExt2 + CurrentFileAndExt.Substring(FileAndExt.Length);

                                    // Copy file
                                    ExportLocation = System.IO.Path.GetFullPath(string.Format("{0}{1}", Components.UI.Config.DirectoryProperties.GetImportDirectory(shortcut), CurrentFileAndExt));
                                    PerformFileCopy(FileItem, ExportLocation, (progress) =>
                                    {
                                        FileProgress = progress;
                                        // Progress starts at 50 and adds each file's share. For
                                        // example, with 4 companion files, the file at index 0
                                        // reporting 40 gives 50 + 0 + 10 = 60.
                                        item.Progress = 50 + ((CurrentIndex * 100d / AdditionalItemCount) + (FileProgress / AdditionalItemCount));
                                        // The callback overload reports 0 only on cancellation or
                                        // an unsuccessful copy, and skips zero progress events, so
                                        // a 0 here means that file failed.
                                        if (FileProgress == 0)
                                            item.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed;
                                    });
                                    // The first failed companion stops the loop and the item stays
                                    // Failed.
                                    if (item.State == Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed)
                                        break;
                                }

                                item.IsProcessing = false;
                                if (item.State != Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed)
                                {
                                    item.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Completed;
                                }
                            }
                        }
                        catch
                        {
                            // Any exception during the copy marks the item Failed and ends its
                            // processing flag.
                            item.IsProcessing = false;
                            item.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed;
                        }
                    }
                    else if (item.ClipAsStill)
                    {
                        // ClipAsStill items that are not plain-copy candidates are transcoded to a
                        // .mov named after the source without its extension, in the clip import
                        // directory type.
                        string ExportLocation = System.IO.Path.GetFullPath(string.Format("{0}{1}.mov", Components.UI.Config.DirectoryProperties.GetImportDirectory(Components.UI.Config.DirectoryProperties.ShortcutType.EVSImportHome), System.IO.Path.GetFileNameWithoutExtension(item.FileLocation)));
                        ExportLocation = CreateAutoIncrementedFile(ExportLocation);
                        // The comparison ignores case; equal paths count as already imported with
                        // full progress.
                        if (item.FileLocation.ToLower() == ExportLocation.ToLower())
                        {
                            // Source and destination is the same file
                            item.Progress = 100;
                            item.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Completed;
                        }
                        else
                        {
                            PerformTranscoding(item.FileLocation, ExportLocation, item);
                        }
                    }
                    // Removes this and any other Completed items from the queue before shortcuts
                    // fire; the local reference keeps the item usable below.
                    RemoveCompletedItems();

                    WriteToLog($"Finished item '{item.Title}'", (float)watch.ElapsedTicks / mFrequency);

                    // The chain stops at the first match: clips with clip imports enabled go to
                    // clip bins; otherwise enabled still imports take the item; audio bins are
                    // used only when neither earlier condition held.
                    if (item.IsClip && AllowImportClipToLocations)
                    {
                        foreach (var bin in _AvailableClipBins)
                        {
                            if (bin.IsSelected)
                            {
                                // Every bin kind uses the shortcut name "<bin ID>_add_clips", with
                                // the item's import location as the argument.
                                string shortcutName = $"{bin.ID}_add_clips";
                                var eventArg = new Components.UI.Shortcuts.ShortcutEventArgs(shortcutName, item.ImportLocation);

                                TriggerShortcut(shortcutName, eventArg);
                            }
                        }
                    }
                    else if (AllowImportStillToLocations)
                    {
                        foreach (var bin in _AvailableStillBins)
                        {
                            if (bin.IsSelected)
                            {
                                string shortcutName = $"{bin.ID}_add_clips";
                                var eventArg = new Components.UI.Shortcuts.ShortcutEventArgs(shortcutName, item.ImportLocation);

                                TriggerShortcut(shortcutName, eventArg);
                            }
                        }
                    }
                    else if (AllowImportAudioToLocations)
                    {
                        foreach (var bin in _AvailableAudioBins)
                        {
                            if (bin.IsSelected)
                            {
                                string shortcutName = $"{bin.ID}_add_clips";
                                var eventArg = new Components.UI.Shortcuts.ShortcutEventArgs(shortcutName, item.ImportLocation);

                                TriggerShortcut(shortcutName, eventArg);
                            }
                        }
                    }
                }
            } while (_IsImporting && processItem != null);

            IsThreadProcessRunning = false;
            float seconds = (((float)watch.ElapsedTicks / mFrequency));
            WriteToLog($"Finished Sequential Processing in {seconds:0.00} seconds", seconds);
            watch.Stop();
        }

        /// <summary>
        /// Runs imports in parallel up to TotalParallelProcesses. Each pass snapshots the queue on
        /// its dispatcher, adds new pending items to FilteredItems, starts a long-running task per
        /// free slot, waits for any task to finish and prunes items no longer Working. The loop
        /// exits when no task is running or importing is switched off.
        /// </summary>
        private static void FastProcessingThreadFunction()
        {
            if (IsThreadProcessRunning)
                return;

            if (gShortcuts == null)
            {
                gShortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
            }


            Stopwatch timer = new Stopwatch();
            long freq = Stopwatch.Frequency;
            WriteToLog("Starting Parallel Importer", 0);
            timer.Start();

            IsThreadProcessRunning = true;
            List<Task> TaskList = new List<Task>();
            List<ImportItem> FilteredItems = new List<ImportItem>();
            List<KeyValuePair<ImportItem, Task>> ImportTaskList = new List<KeyValuePair<ImportItem, Task>>();
            do
            {
                int PreviousCount = FilteredItems.Count;
                List<ImportItem> CurrentItems = g_Dispatcher.Invoke(() => new List<ImportItem>(_ImportItemCollection));
                foreach (ImportItem item in CurrentItems)
                {
                    if (item.State != Components.UI.Services.Interfaces.Entities.ImportProcessingState.Completed && item.State != Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed && item.State != Components.UI.Services.Interfaces.Entities.ImportProcessingState.Working && !FilteredItems.Contains(item))
                    {
                        FilteredItems.Add(item);
                    }
                }
                // Logs how many items this pass added; for example, 5 known items before and 8
                // after log "Build Parallel 3 Tasks".
                WriteToLog($"Build Parallel {FilteredItems.Count - PreviousCount} Tasks", (float)timer.ElapsedTicks / freq);
                foreach (ImportItem processItem in FilteredItems)
                {
                    // With 3 slots and 3 running tasks, no further items start in this pass.
                    if (ImportTaskList.Count >= TotalParallelProcesses)
                        break;
                    if (processItem.State != Components.UI.Services.Interfaces.Entities.ImportProcessingState.Working)
                    {
                        // Marked Working on the loop thread before the task starts, so later
                        // passes and the pending-item query skip it.
                        processItem.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Working;
                        if (ImportAction == null)
                        {
                            // Built once and stored statically; the timer and frequency it logs
                            // with are those of the run that created it.
                            ImportAction = new Action<ImportItem>(item =>
                               {
                                   item.IsProcessing = true;
                                   WriteToLog($"Starting item '{item.Title}'", (float)timer.ElapsedTicks / freq);

                                   var supportedRecordingFile = item.IsAudio || !item.IsClip || (item.IsSHQ && !item.ClipAsStill && item.AdditionalFiles.Count > 0);
                                   // The stream check applies only to clips that are not audio, so
                                   // plain stills and audio go straight to copying.
                                   if (supportedRecordingFile && !item.IsAudio && item.IsClip)
                                   {
                                       using (Components.UI.DDR.QuickTimeStubs.RecordingFileInfo info = new Components.UI.DDR.QuickTimeStubs.RecordingFileInfo(item.FileLocation, false))
                                       {
                                           supportedRecordingFile = info.HasPreviewStream() && info.HasVideoIndexStream();
                                       }
                                   }

                                   if (supportedRecordingFile)
                                   {
                                       try
                                       {
                                           // Same destination and copy sequence as the sequential
                                           // loop, including the 50 percent split for IsSHQ
                                           // companions.
                                           Components.UI.Config.DirectoryProperties.ShortcutType shortcut = item.IsAudio ? Components.UI.Config.DirectoryProperties.ShortcutType.AudioImportHome : !item.IsClip ? Components.UI.Config.DirectoryProperties.ShortcutType.ClipImportHome : Components.UI.Config.DirectoryProperties.ShortcutType.EVSImportHome;
                                           string ExportLocation = System.IO.Path.GetFullPath(string.Format("{0}{1}", Components.UI.Config.DirectoryProperties.GetImportDirectory(shortcut), System.IO.Path.GetFileName(item.FileLocation)));
                                           ExportLocation = CreateAutoIncrementedFile(ExportLocation);
                                           int AdditionalItemCount = item.AdditionalFiles.Count;
                                           PerformFileCopy(item.FileLocation, ExportLocation, item, item.IsSHQ); // For each file, each file gets 0% to 50% for SHQ, and 0% to 100% for other sources
                                           if (item.State != Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed)
                                           {
                                               string FileAndExt = System.IO.Path.GetFileName(item.FileLocation);
                                               string FileAndExt2 = System.IO.Path.GetFileName(ExportLocation);

                                               foreach (var FileItem in item.AdditionalFiles)
                                               {
                                                   double FileProgress = 0;
                                                   int CurrentIndex = item.AdditionalFiles.IndexOf(FileItem);
                                                   var CurrentFileAndExt = System.IO.Path.GetFileName(FileItem);

                                                   // Rename sidecar files to adhere to the local naming convention
                                                   if (FileAndExt != FileAndExt2 && CurrentFileAndExt.StartsWith(FileAndExt, StringComparison.OrdinalIgnoreCase))
                                                       CurrentFileAndExt = FileAndExt2 + CurrentFileAndExt.Substring(FileAndExt.Length);

                                                   // Copy file
                                                   ExportLocation = System.IO.Path.GetFullPath(string.Format("{0}{1}", Components.UI.Config.DirectoryProperties.GetImportDirectory(shortcut), CurrentFileAndExt));
                                                   PerformFileCopy(FileItem, ExportLocation, (progress) =>
                                                   {
                                                       FileProgress = progress;
                                                       item.Progress = 50 + ((CurrentIndex * 100d / AdditionalItemCount) + (FileProgress / AdditionalItemCount));
                                                       if (FileProgress == 0)
                                                           item.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed;
                                                   });
                                                   if (item.State == Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed)
                                                       break;
                                               }

                                               item.IsProcessing = false;
                                               if (item.State != Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed)
                                               {
                                                   item.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Completed;
                                               }
                                           }
                                       }
                                       catch
                                       {
                                           item.IsProcessing = false;
                                           item.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed;
                                       }
                                       // Bins are triggered only for items that reached Completed:
                                       // non-audio clips go to clip bins, stills to still bins,
                                       // audio to audio bins, each when its flag is enabled.
                                       if (item.State == Components.UI.Services.Interfaces.Entities.ImportProcessingState.Completed)
                                       {
                                           if (item.IsClip && AllowImportClipToLocations && !item.IsAudio)
                                           {
                                               foreach (var bin in _AvailableClipBins)
                                               {
                                                   if (bin.IsSelected)
                                                   {
                                                       string shortcutName = $"{bin.ID}_add_clips";
                                                       var eventArg = new Components.UI.Shortcuts.ShortcutEventArgs(shortcutName, item.ImportLocation);

                                                       TriggerShortcut(shortcutName, eventArg);
                                                   }
                                               }
                                           }
                                           else if (!item.IsClip && AllowImportStillToLocations)
                                           {
                                               foreach (var bin in _AvailableStillBins)
                                               {
                                                   if (bin.IsSelected)
                                                   {
                                                       string shortcutName = $"{bin.ID}_add_clips";
                                                       var eventArg = new Components.UI.Shortcuts.ShortcutEventArgs(shortcutName, item.ImportLocation);

                                                       TriggerShortcut(shortcutName, eventArg);
                                                   }
                                               }
                                           }
                                           else if (item.IsAudio && AllowImportAudioToLocations)
                                           {
                                               foreach (var bin in _AvailableAudioBins)
                                               {
                                                   if (bin.IsSelected)
                                                   {
                                                       string shortcutName = $"{bin.ID}_add_clips";
                                                       var eventArg = new Components.UI.Shortcuts.ShortcutEventArgs(shortcutName, item.ImportLocation);

                                                       TriggerShortcut(shortcutName, eventArg);
                                                   }
                                               }
                                           }
                                       }
                                       RemoveCompletedItems();
                                       WriteToLog($"Finished item '{item.Title}'", (float)timer.ElapsedTicks / freq);

                                       // Ends the task for the copy path; the transcode path below
                                       // ends the same way.
                                       return;
                                   }
                                   else
                                   {
                                       // Unsure of type, transcode
                                       string extension = (!item.IsClip || item.ClipAsStill) ? "png" : "mov";
                                       string ExportLocation = System.IO.Path.GetFullPath(string.Format("{0}{1}.{2}", Components.UI.Config.DirectoryProperties.GetImportDirectory(item.IsClip ? (item.ClipAsStill ? Components.UI.Config.DirectoryProperties.ShortcutType.EVSImportHome : Components.UI.Config.DirectoryProperties.ShortcutType.EVSImportHome) : Components.UI.Config.DirectoryProperties.ShortcutType.ClipImportHome), System.IO.Path.GetFileNameWithoutExtension(item.FileLocation), extension));
                                       ExportLocation = CreateAutoIncrementedFile(ExportLocation);
                                       if (item.FileLocation.ToLower() == ExportLocation.ToLower())
                                       {
                                           // Source and destination is the same file
                                           item.Progress = 100;
                                           item.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Completed;
                                       }
                                       else
                                       {
                                           // A single slot transcodes below normal priority, while
                                           // parallel runs use above-normal priority.
                                           PerformTranscoding(item.FileLocation, ExportLocation, item, TotalParallelProcesses == 1 ? System.Diagnostics.ProcessPriorityClass.BelowNormal : System.Diagnostics.ProcessPriorityClass.AboveNormal);
                                       }
                                       if (item.State == Components.UI.Services.Interfaces.Entities.ImportProcessingState.Completed)
                                       {
                                           if (item.IsClip && AllowImportClipToLocations && !item.IsAudio)
                                           {
                                               foreach (var bin in _AvailableClipBins)
                                               {
                                                   if (bin.IsSelected)
                                                   {
                                                       string shortcutName = $"{bin.ID}_add_clips";
                                                       var eventArg = new Components.UI.Shortcuts.ShortcutEventArgs(shortcutName, item.ImportLocation);

                                                       TriggerShortcut(shortcutName, eventArg);
                                                   }
                                               }
                                           }
                                           else if (!item.IsClip && AllowImportStillToLocations)
                                           {
                                               foreach (var bin in _AvailableStillBins)
                                               {
                                                   if (bin.IsSelected)
                                                   {
                                                       string shortcutName = $"{bin.ID}_add_clips";
                                                       var eventArg = new Components.UI.Shortcuts.ShortcutEventArgs(shortcutName, item.ImportLocation);

                                                       TriggerShortcut(shortcutName, eventArg);
                                                   }
                                               }
                                           }
                                           else if (item.IsAudio && AllowImportAudioToLocations)
                                           {
                                               foreach (var bin in _AvailableAudioBins)
                                               {
                                                   if (bin.IsSelected)
                                                   {
                                                       string shortcutName = $"{bin.ID}_add_clips";
                                                       var eventArg = new Components.UI.Shortcuts.ShortcutEventArgs(shortcutName, item.ImportLocation);

                                                       TriggerShortcut(shortcutName, eventArg);
                                                   }
                                               }
                                           }
                                       }
                                       RemoveCompletedItems();
                                       WriteToLog($"Finshed item '{item.Title}'", (float)timer.ElapsedTicks / freq);
                                   }
                               });
                        }
                        // LongRunning asks the scheduler for a dedicated thread, since each import
                        // blocks while copying or transcoding; the task has no cancellation token
                        // and relies on _IsImporting instead.
                        Task widgetTask = Task.Factory.StartNew(() => ImportAction(processItem), CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
                        TaskList.Add(widgetTask);
                        ImportTaskList.Add(new KeyValuePair<ImportItem, Task>(processItem, widgetTask));
                    }
                }
                // With nothing running, the loop ends even if importing is still on, so items
                // queued later need another Begin call.
                if (TaskList.Count == 0)
                    break;
                // Returns as soon as any task finishes; the scan below prunes by item state rather
                // than by which task ended.
                Task.WaitAny(TaskList.ToArray());
                // Walks backwards so RemoveAt does not shift entries not yet visited; items no
                // longer Working free their slot and leave FilteredItems.
                for (int i = ImportTaskList.Count - 1; i >= 0; i--)
                {
                    ImportItem item = ImportTaskList[i].Key;
                    Task task = ImportTaskList[i].Value;
                    if (item.State != Components.UI.Services.Interfaces.Entities.ImportProcessingState.Working)
                    {
                        TaskList.Remove(task);
                        FilteredItems.Remove(item);
                        ImportTaskList.RemoveAt(i);
                    }
                }
            } while (_IsImporting);

            IsThreadProcessRunning = false;
            float seconds = (((float)timer.ElapsedTicks / freq));
            WriteToLog($"Finished Parallel Processing in {seconds:0.00} seconds", seconds);
            timer.Stop();
        }
        /// <summary>
        /// Copies one file, blocking until FileCopyCompleted fires. Progress is throttled to one
        /// report per 0.167 seconds with zero values skipped. Completion reports 100, or 0 if the
        /// copy failed or importing stopped.
        /// </summary>
        private static void PerformFileCopy(string inputFileLocation, string exportLocation, Action<double> ProgressUpdateCallback)
        {
            // An existing destination is deleted first; companion destinations are not
            // auto-incremented, so a file already at that name is replaced.
            if (System.IO.File.Exists(exportLocation))
                System.IO.File.Delete(exportLocation);
            ManualResetEvent resetEvent = new ManualResetEvent(false);

            Framework.UI.Admin.Robocopy fileCopy = new Framework.UI.Admin.Robocopy();
            Stopwatch timer = new Stopwatch();
            long freq = Stopwatch.Frequency;
            // Read from a stopped timer, so it starts at 0. A progress event at 0.1 s is dropped;
            // one at 0.2 s is reported and moves the mark to 0.2, so the next report needs 0.367 s
            // or later.
            float lastUpdate = timer.ElapsedTicks;
            fileCopy.CopyProgress += (sender, args) =>
            {
                // Setting pbCancel asks the copy to abort once importing has been switched off.
                if (!_IsImporting)
                    fileCopy.pbCancel = 1;
                else
                {
                    if ((((float)timer.ElapsedTicks / freq)) >= lastUpdate + 0.167)
                    {
                        if (args.percentage != 0)
                            ProgressUpdateCallback((double)args.percentage);
                        lastUpdate = ((float)timer.ElapsedTicks / freq);
                    }
                }
            };
            fileCopy.FileCopyCompleted += (sender, args) =>
            {
                if (!_IsImporting || !args.Successful)
                    ProgressUpdateCallback(0);
                else
                    ProgressUpdateCallback(100);
                resetEvent.Set();
            };

            timer.Start();
            fileCopy.CopyFile(inputFileLocation, exportLocation);
            resetEvent.WaitOne();
            timer.Stop();
        }

        /// <summary>
        /// Copies the item's file and writes progress and state straight onto the item, blocking
        /// until completion. With multipleSteps, progress is halved and Completed is left to the
        /// caller. On failure the item becomes Failed while importing, or Cancelling after a stop,
        /// in which case the partial destination is deleted.
        /// </summary>
        private static void PerformFileCopy(string inputFileLocation, string exportLocation, ImportItem importItem, bool multipleSteps = false)
        {
            ImportItem item = importItem;
            if (System.IO.File.Exists(exportLocation))
                System.IO.File.Delete(exportLocation);
            ManualResetEvent resetEvent = new ManualResetEvent(false);

            Framework.UI.Admin.Robocopy fileCopy = new Framework.UI.Admin.Robocopy();
            bool halfProgress = multipleSteps;
            Stopwatch timer = new Stopwatch();
            long freq = Stopwatch.Frequency;
            float lastUpdate = timer.ElapsedTicks;
            fileCopy.CopyProgress += (sender, args) =>
            {
                if (!_IsImporting)
                    fileCopy.pbCancel = 1;
                else
                {
                    if ((((float)timer.ElapsedTicks / freq)) >= lastUpdate + 0.167)
                    {
                        // Halved for multi-step copies: 60 percent reported becomes 30 on the
                        // item.
                        item.Progress = (float)args.percentage * (halfProgress ? 0.5f : 1f);
                        lastUpdate = ((float)timer.ElapsedTicks / freq);
                    }
                }
            };
            fileCopy.FileCopyCompleted += (sender, args) =>
            {
                if (!_IsImporting || !args.Successful)
                {
                    item.Progress = 0;
                    // Failed while importing is on, Cancelling when it was switched off; only the
                    // failure case posts a notification.
                    item.State = _IsImporting ? Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed : Components.UI.Services.Interfaces.Entities.ImportProcessingState.Cancelling;
                    // Command has finished, cancelled or some failure occurred.
                    if (item.State == Components.UI.Services.Interfaces.Entities.ImportProcessingState.Cancelling)
                    {
                        try
                        {
                            System.IO.File.Delete(exportLocation);
                        }
                        catch { }
                    }
                    else
                    {
                        Components.UI.Config.NotificationSystem.Instance.AddMessage("Unable to copy file to target location", Components.UI.Config.PriorityLevel.Medium, false, false);
                    }
                }
                else
                {
                    // On success a multi-step item shows 50 and keeps its state; ImportLocation is
                    // set in both cases so shortcuts receive the copied path.
                    item.Progress = 100 * (halfProgress ? 0.5f : 1f);
                    item.ImportLocation = exportLocation;

                    if (!halfProgress)
                    {
                        item.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Completed;
                        item.IsProcessing = false;
                    }
                }
                resetEvent.Set();
            };

            timer.Start();
            fileCopy.CopyFile(item.FileLocation, exportLocation);
            resetEvent.WaitOne();
            timer.Stop();
        }
        /// <summary>
        /// Transcodes the item's file to exportLocation, blocking in Start. Progress is throttled
        /// to one update per 0.167 seconds and Stop is requested once importing is off. A false
        /// result marks the item Failed or Cancelling, and Cancelling removes the output and its
        /// companion files; a true result marks it Completed.
        /// </summary>
        private static void PerformTranscoding(string inputFileLocation, string exportLocation, ImportItem importItem, System.Diagnostics.ProcessPriorityClass priority = System.Diagnostics.ProcessPriorityClass.BelowNormal)
        {
            ImportItem item = importItem;
            Transcoder transcoder = new Transcoder(item.IsProRes);

            // The input and output paths are quoted and separated by a space.
            string FFmpegArgs = string.Format("\"{0}\" \"{1}\"", item.FileLocation, exportLocation);

            item.IsProcessing = true;
            // Non-IsSHQ clips add "-pipe_reader" to the arguments.
            if (!importItem.IsSHQ && importItem.IsClip)
                FFmpegArgs += " -pipe_reader";
            Stopwatch timer = new Stopwatch();
            long freq = Stopwatch.Frequency;
            float lastUpdate = timer.ElapsedTicks;
            timer.Start();
            if (!transcoder.Start(FFmpegArgs, (progress) =>
            {
                if ((((float)timer.ElapsedTicks / freq)) >= lastUpdate + 0.167f)
                {
                    item.Progress = progress;
                    lastUpdate = ((float)timer.ElapsedTicks / freq);
                }
                if (!_IsImporting)
                    transcoder.Stop();
            }, priority))
            {
                item.Progress = 0;
                item.State = _IsImporting ? Components.UI.Services.Interfaces.Entities.ImportProcessingState.Failed : Components.UI.Services.Interfaces.Entities.ImportProcessingState.Cancelling;

                // Command has finished, cancelled or some failure occurred.
                if (item.State == Components.UI.Services.Interfaces.Entities.ImportProcessingState.Cancelling)
                {
                    // Tries each delete up to 5 times, sleeping 50 ms after an IOException, so a
                    // locked file waits about 250 ms in total; any other exception ends the
                    // attempts for that path.
                    Action<string> DeleteActionFunction = new Action<string>((path) =>
                    {
                        for (int i = 0; i < 5; i++)
                        {
                            try
                            {
                                System.IO.File.Delete(path);
                            }
                            catch (System.IO.IOException)
                            {
                                Thread.Sleep(50);
                                continue;
                            }
                            catch { }
                            break;
                        }
                    });
                    try
                    {
                        DeleteActionFunction(exportLocation);
                        string[] sidecarExtensions = { ".ndi", ".preview", ".Recording", ".preview.ndi", ".preview.Recording", ".nt-3p-info", ".WELLEDEX_Transcode", ".Thumbnail" };
                        // Companion files are those named "<output file name>.*" whose names end
                        // in one of the listed suffixes, compared ignoring case.
                        string[] sidecarFiles = System.IO.Directory.GetFiles(System.IO.Path.GetDirectoryName(exportLocation), System.IO.Path.GetFileName(exportLocation) + ".*").Where(file =>
                        {
                            return sidecarExtensions.Any(ext => file.EndsWith(ext, StringComparison.OrdinalIgnoreCase));
                        }).ToArray();

                        foreach (string sidecar in sidecarFiles)
                        {
                            DeleteActionFunction(sidecar);
                        }
                    }
                    catch { }
                }
            }
            else
            {
                item.Progress = 100;
                item.ImportLocation = exportLocation;
                item.State = Components.UI.Services.Interfaces.Entities.ImportProcessingState.Completed;
            }
            // Cleared on both outcomes, after the state has been set.
            item.IsProcessing = false;
            timer.Stop();
        }
        #endregion

        /// <summary>
        /// Picks a free destination name under FileLockSyncContext and reserves it with an empty
        /// file. It tries the base name, then "name (1).ext", "name (2).ext" and so on; for
        /// example, with "clip.mov" and "clip (1).mov" present, it returns "clip (2).mov". Missing
        /// directories are created first.
        /// </summary>
        private static string CreateAutoIncrementedFile(string baseFilename)
        {
            string outputFilename = baseFilename;
            lock (FileLockSyncContext)
            {
                string path = System.IO.Path.GetDirectoryName(baseFilename);
                if (!System.IO.Directory.Exists(path))
                    System.IO.Directory.CreateDirectory(path);

                bool found = false;
                int count = 0;
                try
                {
                    string[] files = null;
                    string name = System.IO.Path.GetFileNameWithoutExtension(baseFilename);
                    string ext = System.IO.Path.GetExtension(baseFilename);
                    string format = "{0} ({1}){2}";
                    do
                    {
                        if (count == 0)
                        {
                            // The first try looks for the base file name itself.
                            files = System.IO.Directory.GetFiles(path, System.IO.Path.GetFileName(baseFilename));
                        }
                        else
                        {
                            files = System.IO.Directory.GetFiles(path, string.Format(format, name, count, ext));
                        }
                        found = files.Length > 0;
                        if (!found)
                        {
                            if (count == 0)
                                outputFilename = baseFilename;
                            else
                                outputFilename = System.IO.Path.Combine(path, string.Format(format, name, count, ext));
                        }
                        count++;
                    } while (found);
                }
                catch
                {
                    // Any exception while probing names falls back to the base name.
                    outputFilename = baseFilename;
                }
                // Creating the empty file reserves the name, so the next parallel call under the
                // same lock moves on to the following number.
                if (!System.IO.File.Exists(outputFilename))
                    System.IO.File.Create(outputFilename).Dispose();
            }
            return outputFilename;
        }

        private static void WriteToLog(string message, float timeCode)
        {
        }

        /// <summary>
        /// Queues the shortcut, then under ShortcutSyncObject starts the draining worker if it is
        /// not already running.
        /// </summary>
        private static void TriggerShortcut(string shortcutName, Components.UI.Shortcuts.ShortcutEventArgs shortcutEvent)
        {
            _ShortcutTriggers.Add(new KeyValuePair<string, Components.UI.Shortcuts.ShortcutEventArgs>(shortcutName, shortcutEvent));
            lock (ShortcutSyncObject)
                ProcessShortcuts();
        }

        /// <summary>
        /// Starts one long-running worker that loops without end: it waits up to 150 ms at a time
        /// for a queued shortcut, fires each on a pool thread without awaiting it, and sleeps 200
        /// ms after each, so triggers are spaced at least 200 ms apart.
        /// </summary>
        private static void ProcessShortcuts()
        {
            if (IsShortcutTriggerRunning)
                return;
            IsShortcutTriggerRunning = true;

            Task.Factory.StartNew(() =>
            {
                KeyValuePair<string, Components.UI.Shortcuts.ShortcutEventArgs> ShortcutItem = new KeyValuePair<string, Components.UI.Shortcuts.ShortcutEventArgs>();
                while (true)
                {
                    if (_ShortcutTriggers.TryTake(out ShortcutItem, 150))
                    {
                        Task.Run(() =>
                        {
                            return gShortcuts.TriggerShortcut(ShortcutItem.Key, ShortcutItem.Value);
                        }).ConfigureAwait(false);
                        Thread.Sleep(200);
                    }
                }
            }, TaskCreationOptions.LongRunning).ConfigureAwait(false);
        }
        /// <summary>
        /// Set once the worker has started, so later calls only enqueue.
        /// </summary>
        private static bool IsShortcutTriggerRunning = false;
        /// <summary>
        /// Shared queue between TriggerShortcut, which adds entries from import tasks, and the
        /// single worker that takes them.
        /// </summary>
        private static BlockingCollection<KeyValuePair<string, Components.UI.Shortcuts.ShortcutEventArgs>> _ShortcutTriggers = new BlockingCollection<KeyValuePair<string, Components.UI.Shortcuts.ShortcutEventArgs>>();
    }
}
