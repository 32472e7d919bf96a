/*
 * Declares the state that the DDR tab control keeps, and the type-wide setup that runs once for
 * all tabs. Static fields hold data shared by every DDR instance: a pending clip set, a pending
 * preset update, drag flags, locks, a queue for LCD shortcut events and the thread that serves it.
 * Instance fields track scrubbing, mouse, tap, drag-drop and LCD text for one tab. The static
 * constructor skips its work in the designer. Otherwise it turns on Gemini LCD handling when a
 * matching surface is already connected, and subscribes to surface changes so the same setup
 * repeats on each later connect.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Components.UI.VideoControls;
using Components.UI.VideoControls.PresetDock;
using Components.UI.DDR.Interfaces;
using Components.UI.DDR.Models;
using Components.UI.Shortcuts;
using Components.UI.Switcher;

namespace Components.UI.DDR
{
    /// <summary>
    /// This is the main GUI control for the DDR.  This control is hosted for each DDR tab.  This will host the preset dock as well as
    /// coordinate communication with the server's Playlist and MediaPlayer, which manages the server expression.
    /// </summary>
    public partial class DDR : UserControl, 
        IHasDeck, 
        INotifyPropertyChanged, 
        I_TabWithPresets,
        IDDRSwitchedOnOffMain
    {
        #region Member Variables

        /// <summary>
        /// Static, so one set of clips is held for the whole process rather than per tab, and any
        /// DDR instance can read it.
        /// </summary>
        private static ClipModel[] _itemsToCut;
        /// <summary>
        /// Nullable pair of the owning DDR and a preset; it stays null until something assigns it.
        /// </summary>
        private static KeyValuePair<DDR, Preset>? _presetToUpdate;
        private static DDR _ddrToCut;

        // names of our provided datastore metadata types
        public const string clip_id_and_name = "clip_id_and_name";
        /// <summary>
        /// Fixed key strings for the metadata types this control supplies to the datastore; code
        /// that looks them up must use the same spelling.
        /// </summary>
        public const string clip_playback_speed = "clip_playback_speed";
        public const string clip_audio_level = "clip_audio_level";
        public const string clip_preset = "clip_preset";
        public const string clip_timecode = "clip_timecode";
        public const string clip_count_down_timer = "clip_count_down_timer";
        public const string clip_comment = "clip_comment";

        public const int PROGRESS_FRAMES_SKIPPED_AT_END = 3;

        private int _ddrIndex;
        private bool _onLeftSide;
        private bool _movingScrubbar;
        private DateTime _moveScrubEnded;
        private bool _playingBeforeScrubbing;
        private ClipModel _selectingItemOnMouseUp;
        private bool _mouseDown;
        private Point _mouseDownPos;
        /// <summary>
        /// Static, so every DDR instance sees the same object.
        /// </summary>
        private static object ServiceContext = new object();
        private static bool _dropOnDDR;
        internal static bool _isDragging;
        private static SharedPlaylistFinderReceiver sharedPlaylistReceiver = new SharedPlaylistFinderReceiver();
        private ScrollViewer _scrollViewer;

        private ClipPanel[] _draggingItems;

        internal int? _dropIndex;

        private string _shortcutsPrefix;

        private bool m_Loaded = false;
        /// <summary>
        /// Shared by all instances because it is static; any code that locks on it serialises work
        /// across every DDR tab, not just this one.
        /// </summary>
        private static volatile object m_ddrLock = new object();

        // Scrubbing state
        private bool scrubButtonMouseDown;
        private DateTime scrubButtonMouseDownTime;

        // hit detection for double tap gesture
        private Point? _lastTapLocation;
        /// <summary>
        /// Paired with _lastTapLocation, which is null until a first tap is recorded.
        /// </summary>
        private int _lastTapTimestamp;

        private bool _userDraggingScrollbar;


        /// <summary>
        /// Two fixed hit widths, readonly per instance; _presetDockHitWidth is mutable and is kept
        /// separately from them.
        /// </summary>
        private readonly int SkinnyPresetDockMouseHitWidth = 30;
        private readonly int WidePresetDockMouseHitWidth = 80;
        private int _presetDockHitWidth;

        private FrameworkElement _bgPanel;
        private ClipPanel _bgPanelClip;

        private MenuItem addToPublishMenuItem;
        private MenuItem addToBuffersMenuItem;

        private string _contentTypes;

        bool _canSetPresetBinThumbnail;

        private bool _sendSelectionToMacroDisabled;

        private ClipModel[] _cachedItems;

        /// <summary>
        /// Thread-safe producer/consumer queue whose items are whole string arrays, so a batch of
        /// entries is queued and taken as one item.
        /// </summary>
        private BlockingCollection<string[]> _addFilesQueue;
        private object _lookForSimilarThumbnailReferenceCount;

        DateTime _lastOffMainHandled;

        private DDRModel _Model;

        #endregion

        #region Depend Properties

        /// <summary>
        /// The three time properties each have their own change callback, so a change to one does
        /// not run the handlers of the others.
        /// </summary>
        public static readonly DependencyProperty ClipCurrentTimeProperty = DependencyProperty.Register("ClipCurrentTime", typeof(double), typeof(DDR), new PropertyMetadata(DP_ClipCurrentTimeChanged));
        public static readonly DependencyProperty PlaylistCurrentTimeProperty = DependencyProperty.Register("PlaylistCurrentTime", typeof(double), typeof(DDR), new PropertyMetadata(DP_PlaylistCurrentTimeChanged));
        public static readonly DependencyProperty ClipCurrentEmbeddedTimeProperty = DependencyProperty.Register("ClipCurrentEmbeddedTime", typeof(double), typeof(DDR), new PropertyMetadata(DP_ClipCurrentEmbeddedTimeChanged));

        /// <summary>
        /// Clip in and clip out share one callback, so that handler runs for a change to either end
        /// of the range.
        /// </summary>
        public static readonly DependencyProperty ClipClipInProperty = DependencyProperty.Register("ClipClipIn", typeof(double), typeof(DDR), new PropertyMetadata(DP_ClipInOutChanged));
        public static readonly DependencyProperty ClipClipOutProperty = DependencyProperty.Register("ClipClipOut", typeof(double), typeof(DDR), new PropertyMetadata(DP_ClipInOutChanged));

        /// <summary>
        /// These three flags default to true, so a DDR reports the feature as available until a
        /// binding or setter sets it false.
        /// </summary>
        public static readonly DependencyProperty SupportsAutoPlayFeatureProperty = DependencyProperty.Register("SupportsAutoPlayFeature", typeof(bool), typeof(DDR), new PropertyMetadata(true));
        public static readonly DependencyProperty HasAutoplayProperty = DependencyProperty.Register("HasAutoplay", typeof(bool), typeof(DDR), new PropertyMetadata(true));
        public static readonly DependencyProperty SkipTransitionEnabledProperty = DependencyProperty.Register("SkipTransitionEnabled", typeof(bool), typeof(DDR), new PropertyMetadata(true));

        /// <summary>
        /// No metadata is given here, so the default is null for SelectedItems and false for
        /// MultiSelect, and no change callback runs.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(IEnumerable<ClipModel>), typeof(DDR));
        public static readonly DependencyProperty ShowEmbeddedTimecodeProperty = DependencyProperty.Register("ShowEmbeddedTimecode", typeof(bool), typeof(DDR), new PropertyMetadata(true));
        /// <summary>
        /// Defaults to false, and its callback runs only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty Is4x2TransitionListProperty = DependencyProperty.Register("Is4x2TransitionList", typeof(bool), typeof(DDR), new PropertyMetadata(false, DP_TransitionsLayoutChanged));

        public static readonly DependencyProperty MultiSelectProperty = DependencyProperty.Register("MultiSelect", typeof(bool), typeof(DDR));

        #endregion

        #region Network Locking

        /// <summary>
        /// Static lock object shared by every DDR instance.
        /// </summary>
        private static object m_transcodingLock = new object();

        #endregion

        #region Auto Player

        private ClipModel _autoPlayClip;
        #endregion

        #region Rubber Band Select

        private KeyValuePair<ClipPanel, Rect>[] _itemsBounds;
        private DateTime _lastAutoScrollTime;
        #endregion Rubber Band Select

        #region events

        /// <summary>
        /// PropertyChanged below implements INotifyPropertyChanged; NearEndOfPlaylist is a separate
        /// event with its own argument type.
        /// </summary>
        public event EventHandler<NearEndPlaylistEventArgs> NearEndOfPlaylist;

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region LCD Display

        /// <summary>
        /// Static field initializers run before the static constructor body, so this lookup happens
        /// even in design mode, where the constructor returns early.
        /// </summary>
        private static Shortcuts.Shortcuts surface_lcd_shortcuts = Shortcuts.Shortcuts.GetShortcuts();
        private SurfaceDisplay _surfacePlayaFlag = SurfaceDisplay.Terminal;

        /// <summary>
        /// The setter stores and logs only when the value differs from the current one. Assigning
        /// the same value again writes nothing and logs nothing. The log entry is colon-separated:
        /// the model name (or a placeholder while the model is null), the property name, the new
        /// value and an empty field.
        /// </summary>
        private SurfaceDisplay SurfacePlayaFlag
        {
            get
            {
                return _surfacePlayaFlag;
            }
            set
            {
                if (this._surfacePlayaFlag != value)
                {
                    this._surfacePlayaFlag = value;
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(
                        string.Format("{0}:{1}:{2}:{3}",
                            Model != null ? Model.Name : "DDR(ModelNotReady)",
                            nameof(SurfacePlayaFlag),
                            _surfacePlayaFlag.ToString(),
                            string.Empty),
                        "DDR.Surface.Lcd");
                }
            }
        }

        /// <summary>
        /// Wraps the public field _flexDualConnected and logs each real change. Code that writes
        /// the field directly changes the value without logging.
        /// </summary>
        private static bool FlexDualConnected
        {
            get
            {
                return _flexDualConnected;
            }
            set
            {
                if (_flexDualConnected != value)
                {
                    _flexDualConnected = value;
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(
                        string.Format("{0}:{1}:{2}:{3}",
                            "DDR.static",
                            nameof(_flexDualConnected),
                            _flexDualConnected.ToString(),
                            string.Empty),
                        "DDR.Surface.Lcd");
                }
            }
        }

        public static bool GeminiConnected = false;
        public static bool _flexDualConnected = false;
        public static bool showMe = true;
        static bool m_IsExiting = false;

        /// <summary>
        /// Runs once, before the first use of the DDR type. The design-mode check exits before any
        /// surface detection, thread start or event subscription.
        /// </summary>
        static DDR()
        {
            if (DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
            {
                return;
            }
            #region Shortcut Gemini LCD Display
            // Kept in a local delegate so that the startup path and the connect handler run the
            // same steps. For each key it reads the stored state; an int is written back as an
            // int, otherwise a long is written back as a long. A value of any other type, or null,
            // is left unwritten.
            Action setShortcutExpr = () =>
            {
                object flags_value = Shortcuts.Shortcuts.GetShortcuts().GetState("media_delegate_flags");
                if (flags_value is int)
                {
                    int value = (int)flags_value;
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(
                        string.Format("{0}:{1}:{2}:{3}", "DDR.static.ctor", "media_delegate_flags", value.ToString(), string.Empty),
                        "DDR.Surface.Lcd");
                    // Writes the value just read back under the same key, keeping its numeric
                    // type.
                    Shortcuts.Shortcuts.GetShortcuts().SetState("media_delegate_flags", value, string.Empty, true);
                }
                else
                {
                    flags_value = Shortcuts.Shortcuts.GetShortcuts().GetState("media_delegate_flags");
                    if (flags_value is long)
                    {
                        long value = (long)flags_value;
                        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(
                            string.Format("{0}:{1}:{2}:{3}", "DDR.static.ctor", "media_delegate_flags", value.ToString(), string.Empty),
                            "DDR.Surface.Lcd");
                        Shortcuts.Shortcuts.GetShortcuts().SetState("media_delegate_flags", value, string.Empty, true);
                    }
                }
                // The media2 value is read here and written back under the media2_delegate_flags
                // key.
                flags_value = Shortcuts.Shortcuts.GetShortcuts().GetState("media2_delegate_flags");
                if (flags_value is int)
                {
                    int value = (int)flags_value;
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(
                        string.Format("{0}:{1}:{2}:{3}", "DDR.static.ctor", "media2_delegate_flags", value.ToString(), string.Empty),
                        "DDR.Surface.Lcd");
                    Shortcuts.Shortcuts.GetShortcuts().SetState("media2_delegate_flags", value, string.Empty, true);
                }
                else
                {
                    flags_value = Shortcuts.Shortcuts.GetShortcuts().GetState("media2_delegate_flags");
                    if (flags_value is long)
                    {
                        long value = (long)flags_value;
                        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(
                            string.Format("{0}:{1}:{2}:{3}", "DDR.static.ctor", "media2_delegate_flags", value.ToString(), string.Empty),
                            "DDR.Surface.Lcd");
                        Shortcuts.Shortcuts.GetShortcuts().SetState("media2_delegate_flags", value, string.Empty, true);
                    }
                }
            };

            // Case-sensitive substring test on each surface name: "gemini2" matches, while
            // "Gemini" does not.
            if (Switcher.Switcher.SurfacesConnected.Any(surf => surf.Contains("gemini")))
            {
                GeminiConnected = true;
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(
                    string.Format("{0}:{1}:{2}:{3}", "DDR", "Static", nameof(GeminiConnected), string.Empty),
                    "DDR.Surface.Lcd");
                // The display thread is started before the flag states are written back.
                StartGeminiFlexMediaDisplayThread();
                setShortcutExpr();
            }

            // A static event subscription made once per process, so the handler serves every DDR
            // tab. It runs on whichever thread raises GeminiChanged.
            Switcher.Switcher.GeminiChanged += (s, e) =>
            {
                // A connect event repeats the startup work: it sets the flag, calls
                // StartGeminiFlexMediaDisplayThread and runs setShortcutExpr. It does this on
                // every connect event, not just the first.
                if (e.GeminiConnected == GeminiEventArgs.Geminis.Connected)
                {
                    GeminiConnected = true;
                    System.Diagnostics.Trace.WriteLine("Global Gemini Disconnected");
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(
                        string.Format("{0}:{1}:{2}:{3}", "DDR.static.ctor", nameof(GeminiConnected), GeminiConnected.ToString(), string.Empty),
                        "DDR.Surface.Lcd");
                    StartGeminiFlexMediaDisplayThread();
                    setShortcutExpr();
                }
                else
                {
                    // Any other event state only clears the flag; it does not stop the display
                    // thread.
                    if (GeminiConnected)
                    {
                        GeminiConnected = false;
                    }
                }
            };
            #endregion Shortcut Gemini LCD Display
        }

        /// <summary>
        /// One selected-DDR string per Gemini LCD, shared by all instances and starting empty.
        /// </summary>
        static string _geminiLcd1SelSurfDdr = string.Empty, _geminiLcd2SelSurfDdr = string.Empty;
        /// <summary>
        /// Static queue shared by every DDR, so shortcut events from all tabs are added to one
        /// collection.
        /// </summary>
        private static BlockingCollection<ShortcutEventArgs> _lcdDisplayBlkColl = new BlockingCollection<ShortcutEventArgs>();
        private ShortcutEventArgs _shortcutGemini1;
        private ShortcutEventArgs _shortcutGemini2;

        /// <summary>
        /// Null until a thread is assigned; StartGeminiFlexMediaDisplayThread is called both at
        /// type start-up and on each connect event.
        /// </summary>
        private static Thread _threadhGeminiFlexMediaDisplay = null;
        /// <summary>
        /// Static and mutable, so a change made through any instance applies to all of them.
        /// </summary>
        private static int _interval = 135;


        static string _flexDualSelectedDDR = string.Empty;
        private ShortcutEventArgs _shortcutFlexDualMediaLcdInfo;


        /// <summary>
        /// Public static and mutable, so every DDR instance and outside code share one value, which
        /// starts at zero.
        /// </summary>
        public static double DefaultStillDuration = 0d;

        /// <summary>
        /// A DispatcherTimer raises Tick on the dispatcher thread, so its handler can touch UI
        /// elements directly.
        /// </summary>
        private DispatcherTimer _lcdTimer;
        /// <summary>
        /// Per-instance builders for LCD text, which can be cleared and reused instead of
        /// allocating a new string each time.
        /// </summary>
        private StringBuilder _sbLcdTimer;
        private StringBuilder _sbTimeCode1;
        private StringBuilder _sbTimeCode2;
        private StringBuilder _sbClipName;
        private StringBuilder _sbClipComment;
        #endregion
    }
}
