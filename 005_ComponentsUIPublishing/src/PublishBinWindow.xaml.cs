/*
 * Manages an export queue: users add media files, then duplicate, trim, remove and export queue
 * items to the accounts selected on them, and each exported name is built from a tag template such
 * as "<Clip ID> <Camera Name> ". Media loading runs in two background stages. UpdateThumbnails
 * extracts thumbnails, at most five items at a time, and applies each one on the dispatcher.
 * SetQueueItemLoaded then pushes the item onto a blocking collection that a dedicated thread
 * drains to read its media info, and both stages retry a failing item once after 333 ms. Queued
 * .mov files that are still being recorded are polled once a second by a static timer shared by
 * every window. The template is checked as it is typed, persisted under the current user's
 * registry hive and, during export, written into each item's Title, which is restored to
 * OriginalTitle when processing finishes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Shapes;
using FrameWork.Versions.CLR;
using Framework.Publishing;
using Framework.Publishing.Descriptors;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using Keys = System.Windows.Input.Key;
using System.Windows.Threading;
using System.Runtime.Loader;
using System.Reflection;
using Components.UI.Controls.Utilities;
using Components.UI.Config;
using Microsoft.Win32;
using Components.UI.Shortcuts;
using Components.UI.FileBrowsers.FileBrowserHelper;
using Components.UI.Publishing.Data;
using Modules.UI.Importing;
using System.Threading.Tasks;
using System.Security.AccessControl;
using Processing.QuickTime.CLR;
using Processing.FileReader.Main.CLR.Base;
using Components.UI.Controls;
using Framework.UI;

namespace Components.UI.Publishing;

public partial class PublishBinWindow : Window, INotifyPropertyChanged
{
    /// <summary>
    /// Assembly loaded by path from the directory of the executing assembly on every media-info
    /// read; the MediaInfoReader type is then looked up inside it by name.
    /// </summary>
    public const string FileReaderDllName = "Processing.FileReader.Main.CLR.x64.dll";
    /// <summary>
    /// Passed as the concurrency level to ForEachAsyncConcurrent in UpdateThumbnails, so at most
    /// five items have thumbnails extracted at the same time.
    /// </summary>
    private const int ThrottleParallelMediaLoadingBy = 5;

    /// <summary>
    /// Cursor saved when the mouse enters the window and put back when it leaves, while the window
    /// itself shows an arrow.
    /// </summary>
    private Cursor _originalCursor = null;
    /// <summary>
    /// Each UpdateThumbnails call adds a new source, and the first uncancelled source the bag
    /// yields is the one handed to the throttled loop. Removing the last queue item cancels one
    /// source; closing disposes them all and sets the bag to null, and the next UpdateThumbnails
    /// call recreates it.
    /// </summary>
    private ConcurrentBag<CancellationTokenSource> _TokenSource { get; set; }

    /// <summary>
    /// Items whose media-info read has already been retried once; on a second error the item is set
    /// to Error and a warning is posted instead of another retry. Cleared when the window is
    /// closed.
    /// </summary>
    private List<QueueItem> RetryQItems { get; set; }
    /// <summary>
    /// Items whose thumbnail extraction has failed once. MediaInfoRequest also uses membership here
    /// to accept items that never became initialized.
    /// </summary>
    private List<QueueItem> RetryThumbnails { get; set; }

    /// <summary>
    /// Tag texts whose positions must match the MENU_OPTION_ values 0 to 8, because
    /// ProcessMenuOption indexes this list by menu option; ValidateString and CreateExportFileName
    /// use the same list to recognise tags.
    /// </summary>
    private readonly List<string> _exportTextString = new List<string>();
    /// <summary>
    /// Set during export to the encoding group name of the last selected account matched by ID, or
    /// to empty when that account has no group selected.
    /// </summary>
    private string MediaType { get; set; }

    /// <summary>
    /// Characters stripped from the template; '&lt;' and '&gt;' are listed, but both callers skip
    /// them before consulting this list, so tag brackets are handled separately.
    /// </summary>
    private const string _invalidChars = "\\<>*?/\":|";

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// True while exactly one queue item is selected; set together with the enabled state of the
    /// template box in SelectedItems_CollectionChanged.
    /// </summary>
    public bool isEditingExportName;
    private bool _exportInProgress = false;
    /// <summary>
    /// Drives ApplyButtonStates, which turns Publish into a Cancel button and disables editing
    /// while true. The setter ignores an unchanged value and, unlike EnableUpdatedExportWindow,
    /// raises no PropertyChanged.
    /// </summary>
    public bool ExportInProgress
    {
        get
        {
            return _exportInProgress;
        }

        set
        {
            if (value == _exportInProgress)
            {
                return;
            }

            _exportInProgress = value;
        }
    }

    /// <summary>
    /// The ListBox's inner ScrollViewer, found lazily in ApplyButtonStates and used by
    /// OnScrollViewerScrollRequest to bring a requested item into view.
    /// </summary>
    protected ScrollViewer ListBoxScrollViewer
    {
        get { return (ScrollViewer)GetValue(ListBoxScrollViewerProperty); }
        private set { SetValue(ListBoxScrollViewerProperty, value); }
    }

    protected static readonly DependencyProperty ListBoxScrollViewerProperty = DependencyProperty.Register(nameof(ListBoxScrollViewer), typeof(ScrollViewer), typeof(PublishBinWindow), new PropertyMetadata());
    /// <summary>
    /// Returns the static queue collection owned by QueueManager, so every window instance shows
    /// and edits the same items.
    /// </summary>
    public ObservableCollection<QueueItem> QueueList { get { return Framework.Publishing.QueueManager.QueueItems; } }
    private string SessionName { get; set; } = string.Empty;
    /// <summary>
    /// Static copy of EnableUpdatedExportWindow, kept in step by its setter so it can be read
    /// without a window instance.
    /// </summary>
    public static bool UsingExtendedExportWindow { get; set; } = false;

    private bool _enableUpdatedExportWindow = false;
    /// <summary>
    /// Read once in the constructor from a feature setting; it chooses the window size, which XAML
    /// text blocks are used, how added files are titled and whether the template box is wired to
    /// validation and the saved template.
    /// </summary>
    public bool EnableUpdatedExportWindow
    {
        get
        {
            return _enableUpdatedExportWindow;
        }

        set
        {
            if (value == _enableUpdatedExportWindow)
            {
                return;
            }

            _enableUpdatedExportWindow = value;
            PublishBinWindow.UsingExtendedExportWindow = value;

            NotifyPropertyChanged(nameof(EnableUpdatedExportWindow));
        }
    }

    /// <summary>
    /// Only read from its feature setting in the extended layout; when true, FormatDate uses the
    /// culture's short date with separators replaced by dashes.
    /// </summary>
    private bool _useExportClipCustomDateFormat = false;

    #region UI_Elements
    /// <summary>
    /// These point at either the standard or the extended XAML text blocks, chosen in the
    /// constructor; CustomStringTextBlock is assigned only in the extended layout.
    /// </summary>
    private TextBlock TextBlockId;
    private TextBlock CustomStringTextBlock;
    private TextBlock tblDurationOrPreset;
    #endregion

    #region EXPORT_STRING_ID

    /// <summary>
    /// Values carried in the Tag of the export tags menu items. Values 0 to 8 insert a tag and also
    /// index _exportTextString; 9 and 10 are actions handled by ProcessMenuCustomOption.
    /// </summary>
    private const int MENU_OPTION_APP_NAME = 0;
    private const int MENU_OPTION_CAMERA_NAME = 1;
    private const int MENU_OPTION_CLIP_ID = 2;
    private const int MENU_OPTION_TITLE = 3;
    private const int MENU_OPTION_CUSTOM = 4;
    private const int MENU_OPTION_COMMENT = 5;
    private const int MENU_OPTION_DATE = 6;
    private const int MENU_OPTION_DURATION = 7;
    private const int MENU_OPTION_SESSION_NAME = 8;
    private const int MENU_OPTION_SAVE_AS_DEFAULT = 9;
    private const int MENU_OPTION_RESET = 10;

    #endregion

    /// <summary>
    /// Value substituted for the &lt;Application Name&gt; tag in GetValueFromTag.
    /// </summary>
    private const string APPLICATION_NAME = "3Play by Selroto";

    /// <summary>
    /// Initial capacity only; the builders that use it grow past it as needed.
    /// </summary>
    private const int SB_INITIAL_SIZE = 200;

    /// <summary>
    /// Set when the session saves for exit; the thumbnail thread's loop ends once its current
    /// blocking Take has returned.
    /// </summary>
    private bool _IsExiting = false;
    /// <summary>
    /// Dedicated consumer of _queueItemsWithUpdatesRequested; it is a background thread, so it does
    /// not keep the process alive.
    /// </summary>
    private Thread _thumbnailsThread;

    #region Recording Items
    /// <summary>
    /// Guards RecordingItems; the timer callback copies the list under this lock and updates the
    /// copies without holding it.
    /// </summary>
    private static object RecordingItemLock = new object();
    private static List<RecordingItem> RecordingItems = new List<RecordingItem>();
    /// <summary>
    /// Created with a due time of 0 and period -1, so it fires once immediately and then waits;
    /// AddRecordingItem switches it to a one-second period and RemoveRecordingItem stops it again
    /// when the list empties. It is static, so every window shares one timer.
    /// </summary>
    private static Timer InfoRecordingTimer = new Timer(delegate (object e)
    {
        UpdateRecordingInfo();
    }, null, 0, -1);
    /// <summary>
    /// Wraps a queue item whose .mov file is still being written; each Update copies the recording
    /// flag and current duration from a lazily created RecordingFileInfo onto the item.
    /// </summary>
    private sealed class RecordingItem : IDisposable
    {
        private RecordingFileInfo _RecordingFileInfo;

        public QueueItem QueueItem { get; private set; }

        public RecordingItem(QueueItem item)
        {
            QueueItem = item;
        }

        /// <summary>
        /// The first call creates the RecordingFileInfo from the source path, and every call
        /// refreshes IsRecording and Duration. It runs on a worker task from CheckForRecording and
        /// afterwards on the timer thread.
        /// </summary>
        public void Update()
        {
            if (QueueItem != null && QueueItem != null)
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

    #endregion

    /// <summary>
    /// Reads the feature flag before anything depends on it, hooks the session exit and the static
    /// list-update event, and starts the thumbnail thread before the window is loaded; the rest of
    /// the wiring happens in OnInitialized and OnLoaded.
    /// </summary>
    public PublishBinWindow()
    {
        // The setting must equal "true" exactly; any other value, including a different casing,
        // keeps the standard layout.
        EnableUpdatedExportWindow = FrameWork.Versions.CLR.Access.Setting("/features/enable_updated_export_window").Equals("true");
        SessionHandler.GetSessionHandler().SaveForExit += OnTCHDExit;

        // Static event raised by ForceThumbnailUpdate, so code elsewhere can make this instance
        // load thumbnails for newly added items.
        PublishBinWindow.QueueItemListUpdated += OnForcedQueueItemListUpdated;
        InitializeComponent();

        if (EnableUpdatedExportWindow)
        {
            // The extended layout is wider and taller, and the minimum sizes equal the initial
            // ones, so the user cannot shrink the window below them.
            Width = 1115;
            MinWidth = 1115;

            // TCHD-6108 support taller exports for the new UI to see all items available
            Height = 500;
            MinHeight = 500;

            // The custom date format is only considered in the extended layout; the standard
            // layout always formats dates as MM-dd-yyyy.
            _useExportClipCustomDateFormat = FrameWork.Versions.CLR.Access.Setting("/features/export_clips_custom_date_format").Equals("true");
        }
        else
        {
            Width = 816;
            MinWidth = 816;

            Height = 396;
            MinHeight = 396;
        }

        // In the standard layout the Publish button is moved from the close stack to the left
        // button stack.
        if (!EnableUpdatedExportWindow)
        {
            //TCHD - 5938 (re-)assign publish button to left
            MoveCloseButtonToLeftSide();
        }

        // The thread loops until session exit, blocking whenever no item is waiting for a
        // media-info read.
        _thumbnailsThread = new System.Threading.Thread(UpdateThumbnailsThreadProc);
        _thumbnailsThread.Name = "UI.PublishBinThumbnailsThread";
        _thumbnailsThread.IsBackground = true;
        _thumbnailsThread.Start();

        Loaded += PublishBinWindow_Loaded;

        RetryQItems = new List<QueueItem>();
        RetryThumbnails = new List<QueueItem>();

        Framework.Publishing.QueueManager.SelectedItems.CollectionChanged += SelectedItems_CollectionChanged;
        ExportTagsToggleButton.Unchecked += ExportTagsToggleButton_Unchecked;

        // Captured once here for the <Session Name> tag; a later change to the session name does
        // not reach the built file names.
        SessionName = SessionHandler.GetSessionHandler().GetSessionName();


        if (EnableUpdatedExportWindow)
        {
            TextBlockId = TextBlockId_Extended;
            CustomStringTextBlock = CustomStringTextBlock_Extended;
            tblDurationOrPreset = tblDurationOrPreset_Extended;
        }
        else
        {
            TextBlockId = TextBlockId_Standard;
            tblDurationOrPreset = tblDurationOrPreset_Standard;
        }

        // The order must match MENU_OPTION_APP_NAME through MENU_OPTION_SESSION_NAME, since
        // ProcessMenuOption indexes this list by those values.
        _exportTextString.Add("<Application Name>");
        _exportTextString.Add("<Camera Name>");
        _exportTextString.Add("<Clip ID>");
        _exportTextString.Add("<Title>");
        _exportTextString.Add("<Custom>");
        _exportTextString.Add("<Comment>");
        _exportTextString.Add("<Date>");
        _exportTextString.Add("<Duration>");
        _exportTextString.Add("<Session Name>");

        // While the mouse is over the window the cursor is forced to an arrow, and the saved
        // cursor is restored when it leaves.
        MouseEnter += PublishBinWindow_MouseEnter;
        MouseLeave += PublishBinWindow_MouseLeave;
    }

    /// <summary>
    /// Returns false as soon as any character that is not a letter, digit, whitespace, '&lt;' or
    /// '&gt;' appears in _invalidChars; for example "a/b" gives false, while "&lt;" and the empty
    /// string give true.
    /// </summary>
    private bool IsValidCharacter(string str)
    {
        foreach (char c in str)
        {
            if (!char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c) && c != '<' && c != '>')
            {
                foreach (char c2 in _invalidChars)
                {
                    if (c == c2)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Moves Publish_btn into StackButtons with a 6-unit left margin; each step is guarded by
    /// Contains, so a second call changes nothing.
    /// </summary>
    private void MoveCloseButtonToLeftSide()
    {
        if (StackButtonClose.Children.Contains(Publish_btn))
        {
            StackButtonClose.Children.Remove(Publish_btn);
            StackButtonClose.UpdateLayout();
        }

        if (!StackButtons.Children.Contains(Publish_btn))
        {
            Publish_btn.Margin = new Thickness(6, 0, 0, 0);
            StackButtons.Children.Add(Publish_btn);
            StackButtons.UpdateLayout();
        }
    }

    private void NotifyPropertyChanged(string property)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }

    private void PublishBinWindow_MouseLeave(object sender, MouseEventArgs e)
    {
        this.Cursor = _originalCursor;
    }

    void PublishBinWindow_MouseEnter(object sender, MouseEventArgs e)
    {
        _originalCursor = this.Cursor;
        this.Cursor = Cursors.Arrow;
    }

    /// <summary>
    /// When the tags popup toggle is unchecked, keyboard focus returns to the template box so
    /// typing can continue.
    /// </summary>
    private void ExportTagsToggleButton_Unchecked(object sender, RoutedEventArgs e)
    {
        ExportStringTextBox.Focus();
    }

    /// <summary>
    /// With exactly one selected item, the preview shows the name built from the current template;
    /// with none or several, the preview is cleared.
    /// </summary>
    public void SelectCurrentItem()
    {
        int iSelectedItems = Framework.Publishing.QueueManager.SelectedItems.Count;

        if (iSelectedItems == 1)
        {
            QueueItem oCurrentItem = Framework.Publishing.QueueManager.SelectedItems[0];

            if (oCurrentItem != null)
            {
                ExportStringPreviewTextBox.Text = CreateExportFileName(oCurrentItem);

                // The item's Title takes the built name only while it has no Title of its own.
                string stringTest = CreateExportFileName(oCurrentItem);
                oCurrentItem.Title = string.IsNullOrEmpty(oCurrentItem.Title) ? stringTest : oCurrentItem.Title;
            }
        }
        else if (iSelectedItems != 1)
        {
            ExportStringPreviewTextBox.Clear();
        }
    }

    /// <summary>
    /// A count of one enables the template box, turns editing on and focuses the box; any other
    /// count disables it. The preview is refreshed in either case. The sender must be an
    /// ICollection&lt;QueueItem&gt; for the count check to work.
    /// </summary>
    private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (sender == null)
        {
            return;
        }

        if ((sender as ICollection<QueueItem>).Count == 1)
        {
            this.Cursor = Cursors.Arrow;
            isEditingExportName = true;
            ExportStringTextBox.IsEnabled = true;

            QueueItem item = (sender as ObservableCollection<QueueItem>)[0];
            ExportStringTextBox.Focus();
        }
        else
        {
            isEditingExportName = false;
            ExportStringTextBox.IsEnabled = false;
        }

        SelectCurrentItem();
    }

    /// <summary>
    /// Centres the window on the primary display and selects the first queue item, so the preview
    /// has an item to build a name from.
    /// </summary>
    private void PublishBinWindow_Loaded(object sender, RoutedEventArgs e)
    {
        Framework.UI.UnifiedDisplayManager.DisplayManager.CenterWindowOnPrimaryDisplay(this);

        if (QueueManager.QueueItems.Count > 0)
        {
            QueueManager.SelectItem(QueueManager.QueueItems[0]);
        }
    }

    /// <summary>
    /// Producer-consumer queue: SetQueueItemLoaded adds items and the thumbnail thread blocks in
    /// Take until one arrives. Retries can add the same item again.
    /// </summary>
    private readonly BlockingCollection<QueueItem> _queueItemsWithUpdatesRequested = new BlockingCollection<QueueItem>();
    /// <summary>
    /// Items unloaded from the view while still waiting in the request queue; UpdateThumbnailsAsync
    /// removes one entry and skips that item's update.
    /// </summary>
    private readonly List<QueueItem> _queueItemsWithUpdatesCancelled = new List<QueueItem>();

    /// <summary>
    /// Queues an item for a media-info read on the thumbnail thread; it is called after a thumbnail
    /// has been applied and from the retry paths.
    /// </summary>
    public void SetQueueItemLoaded(QueueItem queueItem)
    {
        _queueItemsWithUpdatesRequested.Add(queueItem);
    }

    /// <summary>
    /// Marks a cancellation only when the item is still waiting in the request queue.
    /// </summary>
    public void SetQueueItemUnloaded(QueueItem queueItem)
    {
        if (_queueItemsWithUpdatesRequested.Contains(queueItem))
        {
            _queueItemsWithUpdatesCancelled.Add(queueItem);
        }
    }

    /// <summary>
    /// Runs on the session handler's SaveForExit event: it stops the thumbnail loop and saves a
    /// non-empty template to the registry.
    /// </summary>
    private void OnTCHDExit(object sender, EventArgs args)
    {
        _IsExiting = true;

        if (ExportStringTextBox.Text != string.Empty)
        {
            SaveGlobalExportStringText(ExportStringTextBox.Text);
        }
    }

    /// <summary>
    /// Each pass blocks until one item is queued and then reads its media info; the logging wrapper
    /// catches exceptions, so one failing item does not end the loop.
    /// </summary>
    private void UpdateThumbnailsThreadProc()
    {
        while (!_IsExiting)
        {
            ExceptionLogger.PerformActionAndLogExceptions(MediaInfoRequest);
        }
    }

    /// <summary>
    /// Only items whose thumbnail was applied (IsInitialized) or whose thumbnail extraction already
    /// failed once are read; any other taken item is dropped.
    /// </summary>
    private void MediaInfoRequest()
    {
        QueueItem item = _queueItemsWithUpdatesRequested.Take();
        if (item.IsInitialized || RetryThumbnails.Contains(item))
        {
            Processing.FileReader.Main.CLR.Base.BaseMediaInfoReader mediaInfoReader = null;

            Type mediaInfoReaderType = null;

            try
            {
                // The reader assembly is loaded into the same load context as this assembly, or
                // the default context when that lookup returns null, from the same directory.
                Assembly currentAssembly = Assembly.GetExecutingAssembly();
                AssemblyLoadContext currentContext = AssemblyLoadContext.GetLoadContext(currentAssembly) ?? AssemblyLoadContext.Default;
                string assemblyPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(currentAssembly.Location), FileReaderDllName);
                Assembly fileReaderDll = currentContext.LoadFromAssemblyPath(assemblyPath);

                if (fileReaderDll != null)
                {
                    // throwOnError is false and ignoreCase is true, so a missing type gives null
                    // instead of an exception.
                    mediaInfoReaderType = fileReaderDll.GetType("Processing.FileReader.Main.CLR.MediaInfoReader", false, true);
                }
            }
            catch
            {
                // Any load failure leaves the type null, and the item is then skipped without a
                // message.
                mediaInfoReaderType = null;
            }

            if (mediaInfoReaderType != null)
            {
                // The reader's constructor takes the source path; the as-cast yields null if the
                // created instance is not a BaseMediaInfoReader.
                mediaInfoReader = Activator.CreateInstance(mediaInfoReaderType, item.MediaInfo.SourceLocation) as Processing.FileReader.Main.CLR.Base.BaseMediaInfoReader;
            }

            if (mediaInfoReader != null)
            {
                // The handler captures the item and runs when the reader finishes, on whichever
                // thread the reader raises ProcessCompleted.
                mediaInfoReader.ProcessCompleted += (s, e) =>
                {
                    QueueItem qi = item;
                    BaseMediaInfoReader MediaInfoReader = s as Processing.FileReader.Main.CLR.Base.BaseMediaInfoReader;

                    if (MediaInfoReader != null)
                    {
                        // The in and out points are captured before the reader's values are
                        // copied, so a trimmed clip's length is measured from the user's points.
                        double originalInpoint = qi.MediaInfo.Inpoint;
                        double originalOutpoint = qi.MediaInfo.Outpoint;
                        qi.MediaInfo.IsClip = MediaInfoReader.IsClip;
                        qi.MediaInfo.Framerate = MediaInfoReader.Framerate;
                        qi.MediaInfo.Duration = MediaInfoReader.Duration;
                        qi.MediaInfo.HasError = MediaInfoReader.HasError;
                        qi.MediaInfo.MediaInfoAlreadyProcessed = MediaInfoReader.MediaInfoAlreadyProcessed;

                        // On the first error the item is remembered and the whole
                        // thumbnail-and-info path is rerun after 333 ms; on a second error the
                        // item is marked Error and a warning naming the source path is posted.
                        if (qi.MediaInfo.HasError)
                        {
                            if (RetryQItems.Contains(qi))
                            {
                                qi.State = ProcessingState.Error;
                                string errorMessage = Strings.ExportMediaUnreadable + ": " + qi.MediaInfo.SourceLocation;
                                NotificationSystem.Instance.AddMessage(errorMessage, PriorityLevel.Warning);
                            }
                            else
                            {
                                RetryQItems.Add(qi);
                                Task.Delay(333).ContinueWith(_ =>
                                {
                                    UpdateThumbnails(new List<QueueItem> { qi });
                                });

                            }
                        }

                        // For a clip with out >= in and out > 0 the trimmed length is used,
                        // otherwise the full duration; for example in 2.0 and out 7.5 give 5.5,
                        // while out 0 falls back to the reader's Duration.
                        qi.MediaInfo.ClipDuration = MediaInfoReader.IsClip && (originalOutpoint >= originalInpoint && originalOutpoint > 0) ? originalOutpoint - originalInpoint : MediaInfoReader.Duration;
                        // A zero duration requeues the item once, after 333 ms, for another
                        // media-info read; an item already in RetryQItems is not requeued.
                        if (qi.MediaInfo.ClipDuration == 0 && !RetryQItems.Contains(qi))
                        {
                            RetryQItems.Add(qi);
                            Task.Delay(333).ContinueWith(_ =>
                            {
                                SetQueueItemLoaded(qi);
                            });
                        }
                    }
                };
                mediaInfoReader.Process();
            }
        }
    }

    /// <summary>
    /// Every editing button is reset first. During export only Publish, acting as Cancel, stays
    /// usable; otherwise Remove and Duplicate need a selection, and Trim needs exactly one selected
    /// clip in an allowed state.
    /// </summary>
    private void ApplyButtonStates()
    {
        Add_btn.IsEnabled = !ExportInProgress;
        Remove_btn.IsEnabled = false;
        Duplicate_btn.IsEnabled = false;
        Trim_btn.IsEnabled = false;
        Publish_btn.Content = ExportInProgress ? Strings.Cancel : Strings.Export;
        // Publish stays enabled during export so it can cancel, and otherwise needs at least one
        // queued item.
        Publish_btn.IsEnabled = ExportInProgress || Framework.Publishing.QueueManager.QueueItems.Count > 0;
        ExportStringTextBox.IsEnabled = !ExportInProgress;
        ExportTagsToggleButton.IsEnabled = !ExportInProgress;

        // The ScrollViewer is looked up once, the first time it can be found inside the ListBox's
        // visual tree.
        if (ListBoxScrollViewer == null)
        {
            ListBoxScrollViewer = QueueList_lb.GetFirstDescendantBreadthFirst<ScrollViewer>();
        }

        // During export the selection-dependent enabling below is skipped, so the editing buttons
        // stay disabled.
        if (ExportInProgress)
        {
            return;
        }

        int iSelectedItems = Framework.Publishing.QueueManager.SelectedItems.Count;

        if (iSelectedItems > 0)
        {
            Remove_btn.IsEnabled = Duplicate_btn.IsEnabled = true;

            if (iSelectedItems == 1)
            {
                QueueItem selectedItem = Framework.Publishing.QueueManager.SelectedItems[0];

                if (selectedItem.MediaInfo.IsClip)
                {
                    if (selectedItem.State == ProcessingState.Online ||
                        selectedItem.State == ProcessingState.Pending ||
                        selectedItem.State == ProcessingState.Error ||
                        selectedItem.State == ProcessingState.Sent)
                    {
                        // With zero or several accounts selected Trim is enabled; exactly one
                        // account triggers the encoding-group check below.
                        var accountsSelected = selectedItem.Accounts.Where(account => account.IsSelected);
                        Trim_btn.IsEnabled = accountsSelected.Count() != 1;

                        // if we have one account selected and the profile selected is the same as the source profile 
                        // disable the Trim button.
                        if (accountsSelected.Count() == 1)
                        {
                            // With a single account, Trim is disabled only when its encoding group
                            // is named "same as source", compared without regard to case; a null
                            // group or an unknown account keeps the earlier value.
                            Account account = AccountManager.Find(accountsSelected.First().ID);
                            if (account != null)
                            {
                                Trim_btn.IsEnabled = account.SelectedEncodingGroup == null || String.Compare(account.SelectedEncodingGroup.Name, "same as source", true) != 0;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // With nothing selected, leftover highlight selections are cleared.
            QueueManager.ResetHighlightSelections();
        }
    }

    /// <summary>
    /// An empty sequence does nothing; otherwise the items are copied to a list and handed to the
    /// throttled thumbnail loader.
    /// </summary>
    private void InitializeClips(IEnumerable<QueueItem> items)
    {
        if (items.Count() == 0)
        {
            return;
        }

        UpdateThumbnails(items.ToList());
    }

    /// <summary>
    /// async void, so callers continue at once. The token passed on is the first uncancelled one in
    /// the bag, which need not be the one just added, and PostAction runs after every item finishes
    /// or after cancellation.
    /// </summary>
    public async void UpdateThumbnails(List<QueueItem> ListOfBaseMediaInfoReader, Action PostAction = null)
    {
        if (_TokenSource == null)
        {
            _TokenSource = new ConcurrentBag<CancellationTokenSource>();
        }

        _TokenSource.Add(new CancellationTokenSource());

        try
        {
            await ThrottleSemaphoreSlimTask.ForEachAsyncConcurrent(ListOfBaseMediaInfoReader,
                async item => await UpdateThumbnailsAsync(item),
                _TokenSource.FirstOrDefault(cts => !cts.IsCancellationRequested),
                concurrencyLevel: ThrottleParallelMediaLoadingBy //Clamp it down so that we limit the number of resources taken.
                );
        }
        catch (OperationCanceledException oe)
        {
            Trace.WriteLine("OperationCanceledException thrown with message: " + oe.Message);
        }
        PostAction?.Invoke();
    }

    /// <summary>
    /// Skips an item that was unloaded while waiting; otherwise it extracts a thumbnail at the
    /// item's frame position, retries once on failure, and on success applies the thumbnail on the
    /// UI thread and queues the media-info read.
    /// </summary>
    private async Task UpdateThumbnailsAsync(QueueItem queueItem)
    {
        if (_queueItemsWithUpdatesCancelled.Contains(queueItem))
        {
            _queueItemsWithUpdatesCancelled.Remove(queueItem);
            await Task.Yield();
            return;
        }

        // Runs on the UI thread. It clones the thumbnail so the item keeps its own copy after the
        // reader releases its resources, and setting IsInitialized lets MediaInfoRequest accept
        // the item. The accounts notification and cursor reset happen even without a thumbnail.
        Action<QueueItem, MediaContentReader> updateThumbnailAction =
            (QueueItem item, MediaContentReader contentReader) =>
            {
                if (contentReader != null && contentReader.ThumbnailSource != null)
                {
                    item.MediaInfo.Thumbnail = contentReader.ThumbnailSource.CloneCurrentValue();

                    item.IsInitialized = true;

                    contentReader.ReleaseResources();

                    SetQueueItemLoaded(item);
                }

                AccountManager.TriggerAccountsPropertyChanged();
                this.Cursor = Cursors.Arrow;
            };

        MediaContentReader mediaContentReader = new MediaContentReader(queueItem.MediaInfo.SourceLocation);

        // On a second failure the item is already in RetryThumbnails, so it is queued for its
        // media-info read anyway and then continues to the dispatcher call, which applies a
        // thumbnail only if the reader has a ThumbnailSource.
        if (!mediaContentReader.SetThumbnail(queueItem.MediaInfo.Frameposition))
        {
            if (RetryThumbnails.Contains(queueItem))
            {
                await Task.Delay(333).ContinueWith(_ =>
                {
                    SetQueueItemLoaded(queueItem);
                });
            }
            else
            {
                // On the first failure the item is remembered, the reader is released and the
                // whole update is rerun for this item after 333 ms.
                RetryThumbnails.Add(queueItem);

                mediaContentReader.ReleaseResources();
                await Task.Delay(333).ContinueWith(_ =>
                {
                    UpdateThumbnails(new List<QueueItem> { queueItem });
                });
                return;
            }
        }

        // ContextIdle priority defers applying the thumbnail until the dispatcher has handled more
        // urgent UI work.
        await Dispatcher.BeginInvoke(updateThumbnailAction, System.Windows.Threading.DispatcherPriority.ContextIdle, queueItem, mediaContentReader);

        await Task.Yield();
    }

    /// <summary>
    /// Converts the primary display mode to logical units and places the clipping popup at the
    /// display's centre minus half the window's size. For example, with PrimaryDpi 150 a mode width
    /// of 3840 becomes 2560. Nothing changes unless both a display mode and an Owner exist.
    /// </summary>
    private void SetClippingPosition(double width, double height)
    {
        DisplayMode displayMode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;

        if (displayMode != null && Owner != null)
        {
            float scalefactor = Display.PrimaryDpi / 100.0f;
            float left = displayMode.Left / scalefactor;
            float top = displayMode.Top / scalefactor;
            float pdmWidth = displayMode.Width / scalefactor;
            float pdmHeight = displayMode.Height / scalefactor;

            double x = ((left + pdmWidth) / 2) - (this.ActualWidth / 2);
            double y = ((top + pdmHeight) / 2) - (this.ActualHeight / 2);

            ClippingPanel_pu.PlacementRectangle = new Rect(x, y, width, height);
        }
    }

    /// <summary>
    /// True when the mouse position relative to the element lies within 0 and RenderSize on both
    /// axes, edges included.
    /// </summary>
    private bool IsMouseOverControl(UIElement element)
    {
        Point mousePos = System.Windows.Input.Mouse.GetPosition(element);
        if (mousePos.X < 0 || mousePos.X > element.RenderSize.Width)
        {
            return false;
        }

        if (mousePos.Y < 0 || mousePos.Y > element.RenderSize.Height)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Runs on the thread pool and is not awaited. Only an exact, case-sensitive ".mov" extension
    /// is checked, and the item joins the polled list only if it is still recording after its first
    /// update.
    /// </summary>
    private void CheckForRecording(QueueItem item)
    {
        Task.Run(() =>
        {
            if (System.IO.Path.GetExtension(item.MediaInfo.SourceLocation) == ".mov")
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
    /// Every addition resets the timer to a one-second due time and period.
    /// </summary>
    private static void AddRecordingItem(RecordingItem item)
    {
        lock (RecordingItemLock)
        {
            RecordingItems.Add(item);
            InfoRecordingTimer.Change(1000, 1000);
        }
    }

    /// <summary>
    /// When the last item leaves, the timer is set to fire once immediately and then stop.
    /// </summary>
    private static void RemoveRecordingItem(RecordingItem item)
    {
        lock (RecordingItemLock)
        {
            RecordingItems.Remove(item);
            if (RecordingItems.Count == 0)
            {
                InfoRecordingTimer.Change(0, -1);
            }
        }
    }

    /// <summary>
    /// The list is copied under the lock so the file checks run unlocked and RemoveRecordingItem
    /// can take the lock. An item stops being polled once IsRecording turns false, keeping its last
    /// duration.
    /// </summary>
    private static void UpdateRecordingInfo()
    {
        List<RecordingItem> recordingItems = new List<RecordingItem>();
        lock (RecordingItemLock)
        {
            recordingItems.AddRange(RecordingItems);
        }

        foreach (RecordingItem recordingItem in recordingItems)
        {
            recordingItem.Update();

            if (!recordingItem.QueueItem.IsRecording)
            {
                RemoveRecordingItem(recordingItem);
            }
        }
    }

    /// <summary>
    /// In the designer nothing is wired. At runtime it hooks the Loaded handler, the share and
    /// toggle-publishing shortcuts, account changes and selection changes before the base class
    /// raises Initialized.
    /// </summary>
    protected override void OnInitialized(EventArgs e)
    {
        if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
        {
            this.Loaded += OnLoaded;

            // The share shortcut replaces the selection with the last queue item and scrolls it
            // into view.
            ShortcutManager.OnShareShortcutTriggered += () =>
            {
                QueueManager.ClearSelections();
                QueueItem item = QueueManager.QueueItems.Last();
                QueueManager.SelectItem(item);

                TriggerScrollViewerScrollChange(item);
            };

            ShortcutManager.OnTogglePublishingTriggered += result =>
            {
                PublishingServices.IsProcessing = result;
            };

            Framework.Publishing.AccountManager.AccountsPropertyChanged += OnAccountsPropertyChanged;
            Framework.Publishing.QueueManager.SelectedItems.CollectionChanged += OnSelectedBinItemsChanged;
        }

        base.OnInitialized(e);
    }

    /// <summary>
    /// Unsubscribes itself first, so the control wiring below runs only for the first Loaded event.
    /// </summary>
    void OnLoaded(object sender, RoutedEventArgs e)
    {
        this.Loaded -= OnLoaded;

        // Absolute placement makes the rectangle from SetClippingPosition act as screen
        // coordinates; 500 by 400 matches the fallback size used by the Trim button.
        ClippingPanel_pu.Placement = PlacementMode.Absolute;
        SetClippingPosition(500, 400);

        Add_btn.Click += OnAddButtonClicked;
        Remove_btn.Click += OnRemoveButtonClicked;
        Close_btn.Click += OnCloseButtonClicked;
        Publish_btn.Click += OnPublishButtonClicked;
        Duplicate_btn.Click += OnDuplicateButtonClicked;
        Trim_btn.Click += OnTrimButtonClicked;

        // The drop handlers below accept only queue reorder data and mark other data with
        // DragDropEffects.None.
        QueueList_lb.AllowDrop = true;
        QueueList_lb.DragEnter += OnNullDragEnter;
        QueueList_lb.DragLeave += OnNullDragLeave;
        QueueList_lb.PreviewDragOver += OnNullDragOver;
        QueueList_lb.PreviewDrop += OnNullDragDrop;

        // Cut, Copy and Delete are always disabled. Paste is added third, at index 2, which
        // OnQueueListContextMenuOpening relies on when it enables Paste.
        ContextMenu hierarchyContextMenu = new ContextMenu();
        MenuItem pasteMenuItem = new MenuItem()
        {
            Header = LocalizedString.GetStringResource("Paste"),
            IsEnabled = true
        };

        pasteMenuItem.Click += (object obj, RoutedEventArgs args) =>
        {
            // A snapshot taken before pasting lets InitializeList load thumbnails only for the
            // pasted items, found by ID.
            if (QueueManager.ClipboardItems.Count > 0)
            {
                QueueManager.ClearSelections();
                List<QueueItem> oldItems = new List<QueueItem>(QueueManager.QueueItems);
                QueueManager.AddCopiedItems();
                InitializeList(oldItems);
            }
        };

        hierarchyContextMenu.Items.Add(new MenuItem()
        {
            Header = LocalizedString.GetStringResource("Cut"),
            IsEnabled = false
        });

        hierarchyContextMenu.Items.Add(new MenuItem()
        {
            Header = LocalizedString.GetStringResource("Copy"),
            IsEnabled = false
        });

        hierarchyContextMenu.Items.Add(pasteMenuItem);
        hierarchyContextMenu.Items.Add(new Separator());

        hierarchyContextMenu.Items.Add(new MenuItem()
        {
            Header = LocalizedString.GetStringResource("Delete"),
            IsEnabled = false
        });

        QueueList_lb.ContextMenu = hierarchyContextMenu;
        QueueList_lb.ContextMenuOpening += OnQueueListContextMenuOpening;

        PreviewKeyDown += OnPreviewKeyDown;
        // Thumbnails are requested for every item already queued when the window loads.
        this.InitializeClips(new List<QueueItem>(QueueManager.QueueItems));
        this.ApplyButtonStates();

        // Static event raised by TriggerScrollViewerScrollChange, so other code can ask this
        // window to scroll an item into view.
        PublishBinWindow.UpdateScrollViewer += OnScrollViewerScrollRequest;

        Publish_btn.IsChecked = PublishingServices.IsProcessing;
        PublishingServices.ProcessingStateChanged += OnQueueManagerProcessingStateChanged;
        PublishingServices.ProcessingItemsFinished += PublishingServices_ProcessingItemsFinished;

        // Template validation and the saved template are wired only in the extended layout.
        if (EnableUpdatedExportWindow)
        {
            ExportStringTextBox.TextChanged += ExportStringTextBox_TextChanged;
            ExportStringTextBox.LostFocus += ExportStringTextBox_LostFocus;

            string globalExportStringTags = ReadGlobalExportStringText();

            // Uses the saved template, or the default when nothing is saved or the registry read
            // fails and returns empty; the caret is placed at the end.
            ExportStringTextBox.Text = string.IsNullOrEmpty(globalExportStringTags) ? GetDefaultExportString() : globalExportStringTags;
            ExportStringTextBox.CaretIndex = ExportStringTextBox.Text.Length;
        }

        // A single queued item is selected through SelectAll; with more items the selection made
        // when the window loaded stays.
        if (QueueManager.QueueItems.Count == 1)
        {
            Framework.Publishing.QueueManager.SelectAll();
        }
    }

    /// <summary>
    /// The trailing space keeps a tag appended at the end separate from the camera name.
    /// </summary>
    private string GetDefaultExportString()
    {
        return "<Clip ID> <Camera Name> ";
    }

    /// <summary>
    /// Returns empty for null or empty input and "EXT" for any value starting with "**", whatever
    /// the camera; otherwise the camera is appended after a space, so "A12" with "Cam1" gives "A12
    /// Cam1".
    /// </summary>
    public static string FormatClipIdOrTitle(string original, string camera = null)
    {
        if (string.IsNullOrEmpty(original))
        {
            return string.Empty;
        }
        return original.StartsWith("**")
            ? "EXT"
            : string.IsNullOrEmpty(camera)
                ? original
                : $"{original} {camera}";
    }

    /// <summary>
    /// When the box loses focus, a non-empty template is cleaned by ValidateString.
    /// </summary>
    private void ExportStringTextBox_LostFocus(object sender, RoutedEventArgs e)
    {
        TextBox fileNameTextBox = sender as TextBox;

        if (fileNameTextBox == null || fileNameTextBox.Text.Length == 0)
        {
            return;
        }

        fileNameTextBox.Text = ValidateString(fileNameTextBox.Text.ToString());
    }

    /// <summary>
    /// Undoes the titles written from the template during export by restoring each item's
    /// OriginalTitle.
    /// </summary>
    private void RestoreTitleName()
    {
        foreach (var queueItem in QueueManager.QueueItems)
        {
            queueItem.Title = queueItem.OriginalTitle;
        }

        if (Framework.Publishing.QueueManager.SelectedItems.Count > 0 && EnableUpdatedExportWindow)
        {
            CreateExportFileName(Framework.Publishing.QueueManager.SelectedItems[0]);
        }
    }

    /// <summary>
    /// Waits 100 ms, then at ApplicationIdle clears the export flag, refreshes the buttons,
    /// restores titles and selects the first item again.
    /// </summary>
    private void PublishingServices_ProcessingItemsFinished(object sender, EventArgs e)
    {
        Task.Delay(100).ContinueWith(t =>
        {
            Dispatcher.Invoke(() =>
            {
                this.ExportInProgress = false;
                this.ApplyButtonStates();

                RestoreTitleName();

                if (QueueManager.QueueItems.Count > 0)
                {
                    QueueManager.SelectItem(QueueManager.QueueItems[0]);
                }
            }, DispatcherPriority.ApplicationIdle);
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// For each insertion only the first inserted character is checked. An invalid one is removed
    /// with this handler detached, so the removal does not re-enter it. The preview is refreshed
    /// when exactly one item is selected.
    /// </summary>
    private void ExportStringTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        TextBox fileNameTextBox = e.Source as TextBox;

        if (fileNameTextBox == null)
        {
            return;
        }

        foreach (var textChange in e.Changes)
        {
            if (textChange.AddedLength > 0)
            {
                int index = textChange.Offset;

                string s = fileNameTextBox.Text.Substring(index, 1);
                if (!IsValidCharacter(s))
                {
                    int caret = fileNameTextBox.CaretIndex;
                    fileNameTextBox.TextChanged -= this.ExportStringTextBox_TextChanged;
                    fileNameTextBox.Text = fileNameTextBox.Text.Remove(index, 1);
                    e.Handled = true;
                    // The caret is placed one position back so it stays where the removed
                    // character was, or at the end if it lay past the new text.
                    fileNameTextBox.CaretIndex = caret > fileNameTextBox.Text.Length ? fileNameTextBox.Text.Length : caret - 1;
                    fileNameTextBox.TextChanged += this.ExportStringTextBox_TextChanged;
                }
            }

            if (Framework.Publishing.QueueManager.SelectedItems.Count == 1)
            {
                ExportStringPreviewTextBox.Text = CreateExportFileName(Framework.Publishing.QueueManager.SelectedItems[0]);
            }
        }
    }

    /// <summary>
    /// The first pass removes invalid characters, and i-- keeps the following character from being
    /// skipped. The second pass keeps a '&lt;' only where a known tag starts, in any casing, and
    /// jumps past it; every other '&lt;' and any stray '&gt;' is removed. For example "&lt;Clip
    /// ID&gt; a&gt;b &lt;x" becomes "&lt;Clip ID&gt; ab x".
    /// </summary>
    private string ValidateString(string str)
    {
        bool found = false;
        StringBuilder sb = new StringBuilder(SB_INITIAL_SIZE);
        sb.Append(str);

        for (int i = 0; i < sb.Length; i++)
        {
            if (!char.IsLetterOrDigit(sb[i]) && !char.IsWhiteSpace(sb[i]) && sb[i] != '<' && sb[i] != '>')
            {
                foreach (char c in _invalidChars)
                {
                    if (sb[i] == c)
                    {
                        sb.Remove(i--, 1);
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < sb.Length; i++)
        {
            if (sb[i] == '<')
            {
                found = false;
                int lenght = 0;

                foreach (var exportString in _exportTextString)
                {
                    // Compares the tag's full length starting at i, ignoring case.
                    if (string.Compare(sb.ToString(), i, exportString, 0, exportString.Length, true) == 0)
                    {
                        found = true;
                        lenght = exportString.Length - 1;
                        break;
                    }
                }

                if (found)
                {
                    // Adding length minus one leaves i on the tag's closing '>', and the loop's
                    // i++ moves past it.
                    i = i + lenght;
                }
                else
                {
                    sb.Remove(i--, 1);
                }
            }
            else if (sb[i] == '>')
            {
                sb.Remove(i--, 1);
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Non-reorder data gets no effect and is marked handled; reorder data is left unhandled so the
    /// item-level handlers decide the effect.
    /// </summary>
    private void OnNullDragOver(object sender, DragEventArgs e)
    {
        if (!Data.QueueReorderManager.IsQueueItemData(e.Data))
        {
            e.Effects = DragDropEffects.None;
        }
        e.Handled = e.Effects == DragDropEffects.None;
    }

    private void OnDragEnter(object sender, DragEventArgs e)
    {
        if (!Data.QueueReorderManager.IsQueueItemData(e.Data))
        {
            e.Effects = DragDropEffects.None;
        }
        e.Handled = e.Effects == DragDropEffects.None;
    }

    /// <summary>
    /// Reorder data entering the empty list area resets the drag indicators and shows the last
    /// item's bottom bar as the drop target; other data is refused.
    /// </summary>
    private void OnNullDragEnter(object sender, DragEventArgs e)
    {
        if (Data.QueueReorderManager.IsQueueItemData(e.Data))
        {
            QueueItem lastQueueItem = Framework.Publishing.QueueManager.QueueItems.LastOrDefault();
            if (lastQueueItem != null && lastQueueItem.IsBottombarVisible == false)
            {
                Data.QueueReorderManager.ResetDragIndicators();
                lastQueueItem.IsBottombarVisible = true;
            }
        }
        else
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
    }

    private void OnNullDragLeave(object sender, DragEventArgs e)
    {
        Data.QueueReorderManager.ResetDragIndicators();
    }

    /// <summary>
    /// Drops onto the first item showing a top or bottom bar, or onto the last item when no bar is
    /// visible.
    /// </summary>
    private void OnNullDragDrop(object sender, DragEventArgs e)
    {
        QueueItem draggingToItem = Framework.Publishing.QueueManager.QueueItems.Where(item => item.IsTopbarVisible || item.IsBottombarVisible).FirstOrDefault();
        Data.QueueReorderManager.DoDragDrop(draggingToItem ?? Framework.Publishing.QueueManager.QueueItems.LastOrDefault(), e.Data);
        e.Handled = true;
    }

    private void OnQueueManagerProcessingStateChanged(object sender, EventArgs e)
    {
        Publish_btn.IsChecked = PublishingServices.IsProcessing;
    }

    /// <summary>
    /// Items built in FileBrowserFinished are selected, loaded and scrolled to only if that event
    /// has filled the list by the time OpenFileBrowser returns.
    /// </summary>
    private void OnAddButtonClicked(object sender, RoutedEventArgs e)
    {
        this.Cursor = Cursors.AppStarting;

        Window window = Application.Current.MainWindow;

        XDFileBrowserController fileBrowserController = new XDFileBrowserController();

        XDFileBrowserController.RequestClose += (s, o) =>
        {
            Application.Current.MainWindow.Focus();
        };

        List<QueueItem> items = new List<QueueItem>();
        fileBrowserController.FileBrowserFinished += (s, ee) =>
        {
            if (!string.IsNullOrEmpty(ee.Error))
            {
                NotificationSystem.Instance.AddMessage("Unhandled Filebrowser Exception: " + ee.Error, PriorityLevel.Error);
            }

            foreach (var file in ee.ListOfAssets.Select(file => file.Filename))
            {
                QueueItem item = new QueueItem() { MediaInfo = new MediaInfo() { SourceLocation = file } };
                string filenameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(file);
                // In the extended layout ClipID and Title are "EXT" and the file name goes into
                // Comment, where the <Comment> tag can use it; the standard layout uses the file
                // name as Title.
                if (EnableUpdatedExportWindow)
                {
                    item.ClipID = "EXT";
                    item.Title = "EXT";
                    item.Comment = filenameWithoutExtension;
                }
                else
                {
                    item.Title = filenameWithoutExtension;
                }
                // .mov files are checked in the background for an ongoing recording.
                if (System.IO.Path.GetExtension(file) == ".mov")
                {
                    CheckForRecording(item);
                }
                QueueManager.QueueItems.Add(item);
                // Used to set the last added item to selected status.
                items.Add(item);
            }
        };
        DirectoryProperties.ShortcutType shortcutType = DirectoryProperties.ShortcutType.ExportedFiles;

        fileBrowserController.OpenFileBrowser(Application.Current.MainWindow, SelectionMode.Multiple, shortcutType, shortcutType, new System.Drawing.Point(), -1);

        if (items.Count > 0)
        {
            QueueItem lastItem = items.Last();
            QueueManager.ForceSelectedItems(items);

            InitializeClips(items);

            TriggerScrollViewerScrollChange(lastItem);
        }

        ApplyButtonStates();
        this.Cursor = Cursors.Arrow;
    }

    /// <summary>
    /// After deletion, an emptied queue cancels one thumbnail token so pending loads stop;
    /// otherwise the first remaining item is selected.
    /// </summary>
    private void OnRemoveButtonClicked(object sender, RoutedEventArgs e)
    {
        QueueManager.DeleteSelections();
        ApplyButtonStates();

        if (QueueManager.QueueItems.Count == 0 && _TokenSource != null)
        {
            // The check looks at the last source in the bag, but the one cancelled is the first
            // uncancelled source the bag yields.
            if (_TokenSource.Count != 0 && !_TokenSource.Last().IsCancellationRequested)
            {
                _TokenSource.FirstOrDefault(cts => !cts.IsCancellationRequested).Cancel(false);
            }
        }

        if (QueueManager.QueueItems.Count > 0)
        {
            QueueManager.SelectItem(QueueManager.QueueItems[0]);
        }
    }

    private static event EventHandler QueueItemListUpdated;

    /// <summary>
    /// Completes any title or comment edit still in progress, disposes the thumbnail tokens, clears
    /// retry memory, saves the queue off the UI thread and hides the window so it can be shown
    /// again.
    /// </summary>
    private void OnCloseButtonClicked(object sender, RoutedEventArgs e)
    {
        QueueList.ForEach((item) =>
        {
            if (item.IsTitleEditing)
            {
                item.TriggerFinalizeInputText();
                item.IsTitleEditing = false;
            }
            else if (item.IsCommentEditing)
            {
                item.TriggerFinalizeInputText();
                item.IsCommentEditing = false;
            }
        });

        if (_TokenSource != null)
        {
            _TokenSource.ForEach(cts => cts.Dispose());
            _TokenSource = null;
        }

        RetryQItems.Clear();
        RetryThumbnails.Clear();

        Task.Run(() =>
        {
            PublishingServices.Save();
        }).ConfigureAwait(false);

        if (this.IsVisible)
        {
            Hide();
        }
    }

    /// <summary>
    /// A template left blank or whitespace-only is replaced by the saved template from the
    /// registry.
    /// </summary>
    private void OnExportFileNameLostFocus(object sender, RoutedEventArgs e)
    {
        if (ControlsHelper.IsNullEmptyEmptySpace(ExportStringTextBox.Text))
        {
            ExportStringTextBox.Text = ReadGlobalExportStringText();
        }
    }

    /// <summary>
    /// Applies the same blank-template restore as OnExportFileNameLostFocus.
    /// </summary>
    private void OnCloseClicked(object sender, MouseButtonEventArgs e)
    {
        if (ControlsHelper.IsNullEmptyEmptySpace(ExportStringTextBox.Text))
        {
            ExportStringTextBox.Text = ReadGlobalExportStringText();
        }
    }

    /// <summary>
    /// Disables the editing buttons and relabels Publish as Cancel at once, before
    /// ApplyButtonStates runs at the end of the click.
    /// </summary>
    private void DisableButtonsDuringExport()
    {
        Add_btn.IsEnabled = false;
        Remove_btn.IsEnabled = false;
        Duplicate_btn.IsEnabled = false;
        Trim_btn.IsEnabled = false;
        Publish_btn.Content = Strings.Cancel;
    }

    /// <summary>
    /// While an export runs, this click cancels processing. Otherwise it starts an export: it
    /// cleans the template, sets processing from the toggle state, records each selected account's
    /// media type and, in the extended layout, sets each item's Title to its built name.
    /// </summary>
    public void OnPublishButtonClicked(object sender, RoutedEventArgs e)
    {
        if (ExportInProgress)
        {
            PublishingServices.IsProcessingItems = false;
            PublishingServices.IsProcessing = false;
            return;
        }
        else
        {
            this.ExportInProgress = true;
            DisableButtonsDuringExport();
        }

        ExportStringTextBox.Text = ValidateString(ExportStringTextBox.Text);

        if (!PublishingServices.IsProcessing)
        {
            // AutoShutOff is only set when processing is not already running, and it is true when
            // the queue holds items.
            PublishingServices.AutoShutOff = QueueManager.QueueItems.Count > 0;
        }

        // The sender must be a ToggleButton; its checked state becomes the processing state.
        PublishingServices.IsProcessing = (sender as ToggleButton).IsChecked.Value;

        QueueItem item = null;
        for (int i = 0; i < QueueManager.QueueItems.Count; i++)
        {
            item = QueueManager.QueueItems[i];

            if (item.Accounts.Count > 0)
            {
                foreach (Framework.Publishing.Descriptors.AccountInfo account in item.Accounts)
                {
                    if (account.IsSelected)
                    {
                        if (Framework.Publishing.AccountManager.Accounts.Count > 0)
                        {
                            for (int j = 0; j < Framework.Publishing.AccountManager.Accounts.Count; j++)
                            {
                                // Accounts are matched by ID, so MediaType ends up holding the
                                // group name of the last matched account across all items.
                                if (Framework.Publishing.AccountManager.Accounts[j].ID == account.ID)
                                {
                                    // Get the EncodingGroup, which will tell us the MediaType
                                    MediaType = Framework.Publishing.AccountManager.Accounts[j].SelectedEncodingGroup != null
                                        ? Framework.Publishing.AccountManager.Accounts[j].SelectedEncodingGroup.Name
                                        : string.Empty;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (EnableUpdatedExportWindow)
                {
                    // The built name becomes the Title used for export; a <Title> tag in the
                    // template reads the item's current Title before it is overwritten.
                    item.Title = CreateExportFileName(item);
                }
            }
        }

        // Raises the toggle_publishing shortcut with the new processing state.
        Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("toggle_publishing", PublishingServices.IsProcessing);
        ExportStringTextBox.CaretIndex = 0;
        ApplyButtonStates();
    }

    internal void RefreshExportFileName(QueueItem qi)
    {
        ExportStringPreviewTextBox.Text = CreateExportFileName(qi);
    }

    internal void ForceFocusToExportStringTextBox()
    {
        ExportStringTextBox.Focus();
    }
    /// <summary>
    /// Lowercases the text inside each '&lt;' and '&gt;' pair so tags match in any casing, then
    /// replaces every occurrence of each lowercased tag with the item's value. For example
    /// "&lt;Clip ID&gt; &lt;Camera Name&gt; " with ClipID "A12" and camera "Cam1" becomes "A12 Cam1
    /// ". Text outside tags keeps its case.
    /// </summary>
    private string CreateExportFileName(QueueItem qi)
    {
        StringBuilder sb = new StringBuilder(SB_INITIAL_SIZE);
        sb.Append(ExportStringTextBox.Text);

        for (int i = 0; i < sb.Length; i++)
        {
            if (sb[i] == '<')
            {
                i++;

                // An unclosed '<' lowercases everything to the end of the text.
                while (i < sb.Length && sb[i] != '>')
                {
                    sb[i] = char.ToLower(sb[i]);
                    i++;
                }
            }
        }

        // Replace changes every occurrence of a tag at once, so later '<' positions usually find
        // nothing left to replace.
        for (int i = 0; i < sb.Length; i++)
        {
            if (sb[i] == '<')
            {
                foreach (string tag in _exportTextString)
                {
                    string lowerTag = tag.ToLower();
                    if (sb.ToString().Contains(lowerTag))
                    {
                        sb.Replace(lowerTag, GetValueFromTag(lowerTag, qi));
                    }
                }
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Each selected item is copied through Serialize and Reload, given a unique ID and reset to an
    /// unpublished pending state. The queue is then saved, and the copies are selected, scrolled to
    /// and given thumbnails.
    /// </summary>
    private void OnDuplicateButtonClicked(object sender, RoutedEventArgs e)
    {
        List<QueueItem> selectedItems = new List<QueueItem>(QueueManager.SelectedItems);

        if (selectedItems.Count > 0)
        {
            var duplicatedItems = new List<QueueItem>();
            foreach (var OriginalItem in selectedItems)
            {
                var duplicatedItem = new QueueItem();
                // The fresh item's ID is read before Reload overwrites its fields, and TryAddID
                // swaps it for another when that ID is already used.
                var ID = duplicatedItem.ID;

                duplicatedItem.Reload(OriginalItem.Serialize());

                // This method will try to set the ID, if the ID is already in the list it will get a new ID.
                QueueManager.TryAddID(ref ID);

                duplicatedItem.ID = ID;
                duplicatedItem.IsPublishing = false;
                duplicatedItem.State = ProcessingState.Pending;
                duplicatedItem.Progress = 0;

                Framework.Publishing.QueueManager.QueueItems.Add(duplicatedItem);
                duplicatedItems.Add(duplicatedItem);
            }

            PublishingServices.Save();

            QueueManager.ForceSelectedItems(duplicatedItems);
            QueueManager.ResetHighlightSelections();

            TriggerScrollViewerScrollChange(duplicatedItems.Last());

            InitializeClips(duplicatedItems);
        }
    }

    /// <summary>
    /// Does nothing while the popup is open. It uses the panel's rendered size, or 500 by 400
    /// before the first render, binds the panel to the first selected item's MediaInfo, and
    /// subscribes the Closed handler exactly once by removing it before adding it.
    /// </summary>
    private void OnTrimButtonClicked(object sender, RoutedEventArgs e)
    {
        if (ClippingPanel_pu.IsOpen)
        {
            return;
        }

        QueueItem clipItem = QueueManager.SelectedItems.FirstOrDefault();

        if (clipItem != null)
        {
            double width = this.MediaClippingPanel.RenderSize.Width != 0 ? this.MediaClippingPanel.RenderSize.Width : 500;
            double height = this.MediaClippingPanel.RenderSize.Height != 0 ? this.MediaClippingPanel.RenderSize.Height : 400;

            SetClippingPosition(width, height);
            MediaClippingPanel.DataContext = clipItem.MediaInfo;

            ClippingPanel_pu.IsOpen = true;

            ClippingPanel_pu.Closed -= ActivateMainWindowOnPopupClosed;
            ClippingPanel_pu.Closed += ActivateMainWindowOnPopupClosed;
        }
    }

    private void ActivateMainWindowOnPopupClosed(object sender, EventArgs e)
    {
        Application.Current.MainWindow.Activate();
    }

    /// <summary>
    /// The 100 ms delay and ApplicationIdle priority let account changes settle before the button
    /// states are recomputed on the UI thread.
    /// </summary>
    private void OnAccountsPropertyChanged(object sender, EventArgs e)
    {
        Task.Delay(100).ContinueWith(t =>
        {
            Dispatcher.Invoke(() =>
            {
                ApplyButtonStates();
            }, DispatcherPriority.ApplicationIdle);
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// The same delayed recompute as for account changes, triggered by selection changes.
    /// </summary>
    private void OnSelectedBinItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        Task.Delay(100).ContinueWith(t =>
        {
            Dispatcher.Invoke(() =>
            {
                ApplyButtonStates();
            }, DispatcherPriority.ApplicationIdle);
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// If the splitter holds keyboard focus it is made unfocusable and, about 10 ms later on the
    /// dispatcher, focusable again.
    /// </summary>
    private void OnGridsplitterMouseUp(object sender, MouseButtonEventArgs e)
    {
        if (sender is FrameworkElement)
        {
            IInputElement focusElement = System.Windows.Input.Keyboard.FocusedElement;
            if (focusElement == sender)
            {
                focusElement.Focusable = false;
            }

            Task.Run(() =>
            {
                Task.Delay(10).Wait();

                Dispatcher.Invoke(new Action(() =>
                {
                    focusElement.Focusable = true;
                }), DispatcherPriority.ApplicationIdle);
            }).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Treats the scroll offset and viewport height as item counts and scrolls only when the item
    /// lies outside them. For example, index 12 with offset 3 and viewport 8 is past 11, so the
    /// view scrolls to 4, putting the item on the bottom edge.
    /// </summary>
    private void OnScrollViewerScrollRequest(object sender, EventArgs e)
    {
        QueueItem item = sender as QueueItem;

        if (item != null)
        {
            int index = Framework.Publishing.QueueManager.QueueItems.IndexOf(item);
            double viewportHeight = ListBoxScrollViewer.ViewportHeight;
            double scrollPos = ListBoxScrollViewer.VerticalOffset;

            if (ListBoxScrollViewer.ActualHeight % 38 != 0)
            {
                viewportHeight--;
            }

            if (index >= 0)
            {
                if (index < scrollPos || index > scrollPos + viewportHeight)
                {
                    if (index < scrollPos)
                    {
                        ListBoxScrollViewer.ScrollToVerticalOffset(index);
                    }
                    else
                    {
                        ListBoxScrollViewer.ScrollToVerticalOffset(index - viewportHeight);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The sender carries the list snapshot taken before the change, which InitializeList compares
    /// against the current queue.
    /// </summary>
    private void OnForcedQueueItemListUpdated(object sender, EventArgs e)
    {
        if (sender is List<QueueItem>)
        {
            List<QueueItem> oldItems = sender as List<QueueItem>;
            InitializeList(oldItems);
        }
    }

    public static void TriggerScrollViewerScrollChange(QueueItem item)
    {
        UpdateScrollViewer?.Invoke(item, EventArgs.Empty);
    }

    private static event EventHandler UpdateScrollViewer;

    public static void ForceThumbnailUpdate(List<QueueItem> oldItems)
    {
        QueueItemListUpdated?.Invoke(oldItems, EventArgs.Empty);
    }

    /// <summary>
    /// Items whose ID is not in the snapshot count as new, and only they are handed to
    /// InitializeClips.
    /// </summary>
    public void InitializeList(List<QueueItem> oldItems)
    {
        List<QueueItem> newItems = new List<QueueItem>();

        foreach (QueueItem CurrentItem in QueueManager.GetQueueCollection())
        {
            if (oldItems.Where(oldItem => oldItem.ID.Equals(CurrentItem.ID)).FirstOrDefault() == null)
            {
                newItems.Add(CurrentItem);
            }
        }

        InitializeClips(newItems);
    }

    /// <summary>
    /// The menu item's Tag is converted to int. Values 0 to 8 insert a tag, 9 and 10 save or reset
    /// the template, and any other value does nothing; the popup is closed in every case.
    /// </summary>
    private void ExportTagsMenuItem_Click(object sender, RoutedEventArgs e)
    {
        switch (Convert.ToInt32((sender as MenuItem).Tag))
        {
            case MENU_OPTION_APP_NAME:
                ProcessMenuOption(MENU_OPTION_APP_NAME);
                break;

            case MENU_OPTION_CAMERA_NAME:
                ProcessMenuOption(MENU_OPTION_CAMERA_NAME);
                break;

            case MENU_OPTION_CLIP_ID:
                ProcessMenuOption(MENU_OPTION_CLIP_ID);
                break;

            case MENU_OPTION_TITLE:
                ProcessMenuOption(MENU_OPTION_TITLE);
                break;

            case MENU_OPTION_CUSTOM:
                ProcessMenuOption(MENU_OPTION_CUSTOM);
                break;

            case MENU_OPTION_COMMENT:
                ProcessMenuOption(MENU_OPTION_COMMENT);
                break;

            case MENU_OPTION_DATE:
                ProcessMenuOption(MENU_OPTION_DATE);
                break;

            case MENU_OPTION_DURATION:
                ProcessMenuOption(MENU_OPTION_DURATION);
                break;
                
            case MENU_OPTION_SESSION_NAME:
                ProcessMenuOption(MENU_OPTION_SESSION_NAME);
                break;

            case MENU_OPTION_SAVE_AS_DEFAULT:
                ProcessMenuCustomOption(MENU_OPTION_SAVE_AS_DEFAULT);
                break;

            case MENU_OPTION_RESET:
                ProcessMenuCustomOption(MENU_OPTION_RESET);
                break;
        }

        ExportTagsPopup.IsOpen = false;
    }

    /// <summary>
    /// Negative durations give zero and fractions are dropped, so 3725.9 seconds becomes
    /// "01.02.05". Dots separate the fields, since ':' is removed from templates as invalid.
    /// </summary>
    private string DurationSecondsToString(double duration)
    {
        int secondsTotal = duration < 0.0 ? 0 : Convert.ToInt32(Math.Floor(duration));

        int hours = secondsTotal / 3600;
        int minutes = (secondsTotal / 60) % 60;
        int seconds = secondsTotal % 60;

        return string.Format("{0,2:D2}.{1,2:D2}.{2,2:D2}", hours, minutes, seconds);
    }

    /// <summary>
    /// With the custom format, every character of the culture's short date that is neither a digit
    /// nor a letter becomes '-', so "." or "/" separators turn into dashes; otherwise the date is
    /// formatted as MM-dd-yyyy.
    /// </summary>
    private string FormatDate()
    {
        if (_useExportClipCustomDateFormat)
        {
            // We need to clean up the culture/locale current system date separators, which differ from country to country/region.
            // This is intented to replace dots ( . ) in "dd.mm.yyyy" with dashes ( - )
            StringBuilder stringBuilder = new StringBuilder(DateTime.Now.ToString("d"));

            for (int i = 0; i < stringBuilder.Length; i++)
            {
                if (!char.IsDigit(stringBuilder[i]) && !char.IsLetter(stringBuilder[i]))
                {
                    stringBuilder[i] = '-';
                }
            }

            return stringBuilder.ToString();
        }

        return DateTime.Now.ToString("MM-dd-yyyy");
    }

    /// <summary>
    /// Expects the lowercased tag text produced by CreateExportFileName; any unknown tag yields an
    /// empty string.
    /// </summary>
    private string GetValueFromTag(string tag, QueueItem qi)
    {
        switch (tag)
        {
            case "<application name>":
                return APPLICATION_NAME;

            case "<camera name>":
                return qi.CameraName;

            case "<clip id>":
                return qi.ClipID;

            case "<title>":
                return qi.Title;

            case "<custom>":
                return qi.Custom;

            case "<comment>":
                return qi.Comment;

            case "<date>":
                return FormatDate();

            case "<duration>":
                return DurationSecondsToString(qi.MediaInfo.ClipDuration);

            case "<session name>":
                return SessionName;

            default:
                break;
        }

        return string.Empty;
    }

    /// <summary>
    /// If the first bracket to the right of the caret is '&gt;', the caret is inside a tag and
    /// moves just past it; if '&lt;' comes first or no bracket follows, it stays. For example,
    /// caret 3 in "&lt;Title&gt; x" moves to 7.
    /// </summary>
    private int ValidateCaretIndex(StringBuilder sb, int caretIndex)
    {
        for (int i = caretIndex; i < sb.Length; i++)
        {
            if (sb[i] == '>')
            {
                return i + 1;
            }
            else if (sb[i] == '<')
            {
                break;
            }
        }
        return caretIndex;
    }

    /// <summary>
    /// Inserts the tag plus a space at the caret, moved out of any tag first, and leaves the caret
    /// after the space. For example, inserting "&lt;Title&gt;" at caret 10 of "&lt;Clip ID&gt; "
    /// gives a caret of 18.
    /// </summary>
    private void ProcessMenuOption(int menuOption)
    {
        string s = ExportStringTextBox.Text;
        int length = _exportTextString[menuOption].Length;
        int len = s.Length + length + 1;
        int index = this.ExportStringTextBox.CaretIndex;
        StringBuilder sb = new StringBuilder(len);

        sb.Append(s);
        index = ValidateCaretIndex(sb, index);
        sb.Insert(index, _exportTextString[menuOption] + " ");
        index += length + 1;
        ExportStringTextBox.Text = sb.ToString();
        ExportStringTextBox.CaretIndex = index;

        if (Framework.Publishing.QueueManager.SelectedItems.Count == 1)
        {
            ExportStringPreviewTextBox.Text = CreateExportFileName(Framework.Publishing.QueueManager.SelectedItems[0]);
        }
    }

    /// <summary>
    /// Stores the tags as the session attribute "export_media_tags".
    /// </summary>
    private void SaveExportMediaGlobalTags(string exportMediaTags)
    {
        SessionHandler.GetSessionHandler().SetAttribute("export_media_tags", exportMediaTags, true);
    }

    /// <summary>
    /// The first open only checks that the key exists; the second opens it for reading. A missing
    /// value gives the default template, while a missing key or any exception gives an empty
    /// string.
    /// </summary>
    private string ReadGlobalExportStringText()
    {
        string keyName = @"Software\Selroto\Session\GlobalExportString\";
        try
        {
            using (var oSubKey = Registry.CurrentUser.OpenSubKey(keyName))
            {
                if (oSubKey != null)
                {
                    RegistryKey rkAnotherSubKey = Registry.CurrentUser.OpenSubKey(keyName, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);
                    if (rkAnotherSubKey != default)
                    {
                        object result = rkAnotherSubKey.GetValue("ExportStringTags", GetDefaultExportString()); ;
                        rkAnotherSubKey.Close();

                        return result.ToString();
                    }
                }
            }
        }
        catch
        { }
        return string.Empty;
    }

    /// <summary>
    /// Creates the key when absent, then writes the template under ExportStringTags with write
    /// rights; any failure is swallowed, so nothing is saved and nothing is reported.
    /// </summary>
    private void SaveGlobalExportStringText(string value)
    {
        string keyName = @"Software\Selroto\Session\GlobalExportString\";
        try
        {
            using (var oSubKey = Registry.CurrentUser.OpenSubKey(keyName))
            {
                if (oSubKey == null)
                {
                    using (var rkSubKeyCreate = Registry.CurrentUser.CreateSubKey(keyName, true))
                    { }
                }
                RegistryKey rkAnotherSubKeyWriting = Registry.CurrentUser.OpenSubKey(keyName, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.WriteKey);
                if (rkAnotherSubKeyWriting != default)
                {
                    rkAnotherSubKeyWriting.SetValue("ExportStringTags", value);
                    rkAnotherSubKeyWriting.Close();
                }
            }
        }
        catch
        { }
    }

    /// <summary>
    /// Save-as-default writes the current template to the registry; reset restores the default
    /// template and puts the caret at its end.
    /// </summary>
    private void ProcessMenuCustomOption(int menuOption)
    {
        if (menuOption == MENU_OPTION_SAVE_AS_DEFAULT)
        {
            SaveGlobalExportStringText(ExportStringTextBox.Text);
        }
        else if (menuOption == MENU_OPTION_RESET)
        {
            ExportStringTextBox.Text = GetDefaultExportString();
            ExportStringTextBox.CaretIndex = ExportStringTextBox.Text.Length;
        }
    }

    /// <summary>
    /// Skipped during export. Otherwise Paste, at index 2 as built in OnLoaded, is enabled only
    /// when the clipboard holds queue items.
    /// </summary>
    private void OnQueueListContextMenuOpening(object sender, ContextMenuEventArgs e)
    {
        if (ExportInProgress)
            return;

        // Update paste context menu item based on clipboard
        var contextMenu = QueueList_lb.ContextMenu;
        var pasteItem = contextMenu.Items[2] as MenuItem;
        pasteItem.IsEnabled = QueueManager.ClipboardItems.Count > 0;
    }
}
