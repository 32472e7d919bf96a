/*
 * Models one playback channel: its list of presets (playlists), which preset is shown and which
 * holds the playhead, and the transport actions (play, pause, seek, skip, jump, shuttle). Each
 * action becomes an XML command sent to the destination in _nle_dest_name, or, when IsHlcPlayback
 * is set, a command queued for a framework player that a single worker task drains. Status
 * messages are queued and merged by the nested NLEServer, read on a background thread, and applied
 * on the dispatcher thread; that step moves the playing clip, sets times, fires clip macros and
 * sends timecode reports. The show-on-switcher logic drives a switcher pane's T-bar to take the
 * channel on and off air, polling the T-bar position on pool threads. Files still being recorded
 * are watched by shared, reference-counted readers that refresh clip durations, while shortcut
 * handlers add clips and update recordings; cross-thread state is guarded by lock(this), dedicated
 * lock objects and dispatcher marshalling.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.DDR.Interfaces;
using Components.UI.DDR.QuickTimeStubs;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.VideoControls;
using Framework.UI;
using Framework.UI.Video;
using Framework.UI.Video.DataLink;
using FrameWork.Communication3.CLR;
using FrameWork.Versions.CLR;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using AutoplayTransitionTypeEnum = FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.autoplay_transition_type_enum;
using ShortcutType = Components.UI.Config.DirectoryProperties.ShortcutType;
using VideoSourceType = Framework.UI.Video.Switcher.Thumbnail.Thumbnail.VideoSourceType;

namespace Components.UI.DDR.Models
{
    public partial class DDRModel : ViewModel
    {
        #region Fields

        /// <summary>
        /// Every message NLESend builds is sent to this destination name through Xml.Send; status
        /// replies arrive on the separate Server that NLEServer creates.
        /// </summary>
        private string _nle_dest_name = "playback:command";
        /// <summary>
        /// Format for the name of the Server that receives status replies; NLEServer fills {0} with
        /// DDRIndex, so index 1 gives "UI|preview|1:command".
        /// </summary>
        private static string _nle_global_response_name = "UI|preview|{0}:command";

        /// <summary>
        /// -1 until assigned; the DDRIndex setter rebuilds the NLE server and the playback player
        /// whenever the value changes.
        /// </summary>
        private int _ddrIndex = -1;
        private string _shortcutPrefix;

        /// <summary>
        /// -1 until the SelectedPresetIndex setter runs; that setter always stores a value clamped
        /// to at least 0.
        /// </summary>
        private int _selectedPresetIndex = -1;
        /// <summary>
        /// Whether playback should continue after a seek or a clip change. Play sets it from its
        /// pause argument (or from IsPlaying when pause is null), Pause clears it, and Shuttle(0)
        /// uses it to choose between resuming and pausing.
        /// </summary>
        private bool _playPressed;
        /// <summary>
        /// Scratch builder reused for every sidecar path checked in NLESendList; its Length is set
        /// back to 0 after each extension so paths never run together.
        /// </summary>
        private StringBuilder _fullPathToEmptyFile = new StringBuilder(255 + 300);
        /// <summary>
        /// Set by ResetRecordUpdateTimer; UpdateRecordingPlayItemStatus changes the playing clip's
        /// duration only when forced or once 10 seconds have passed since this time.
        /// </summary>
        private DateTime _recordingFileLastUpdatedTime;

        /// <summary>
        /// Cache for ColumnIndex; -1 means it has not yet been read from Column. Once a value is
        /// cached it is returned without checking Column again.
        /// </summary>
        private int _columnIndex = -1;

        private bool _autoPlayOutActivated;
        private bool _autoPlayInActivated;
        /// <summary>
        /// Transition index the show-on switcher pane had before a Custom show-on transition
        /// replaced it; null means there is nothing to restore. AutoPlayIn, AutoPlayOut and the
        /// AutoPlayInActivated setter restore it.
        /// </summary>
        private int? _currentBackgroundTransitionIndex;

        private IDdrTimecodeServer _timecodeServer;
        private ThreadSafeObservableCollection<PresetModel> _presets;

        /// <summary>
        /// The preset shown and edited in the UI; it can differ from the preset that owns the
        /// playhead (_playingPreset).
        /// </summary>
        private PresetModel _currentPreset;
        /// <summary>
        /// The preset whose clips are loaded on the output; all transport commands act on it, and
        /// the PlayingPreset setter keeps exactly one handler subscribed to it.
        /// </summary>
        private PresetModel _playingPreset;

        /// <summary>
        /// Created on demand by EditTitle and replaced whenever ShortcutsPrefix changes, so it
        /// always carries the current prefix.
        /// </summary>
        private TitleEditor _titleEditor;
        /// <summary>
        /// Set by AutoPlayIn from the main pane's program row; IsCurrentlyOnOutput ORs it with a
        /// live check of the same pane.
        /// </summary>
        private bool _isOnOutput;
        /// <summary>
        /// Backing field for IsPerformingExtendedPlay; in single-clip mode it makes NLESendList
        /// play to the clip's full duration instead of its out point.
        /// </summary>
        private bool _IsPerformingExtendedPlay;
        /// <summary>
        /// The last clip a seek was sent for and when that happened; CanUseShowOn uses the pair to
        /// hold show-on back until the output reports that clip playing. Both are read and written
        /// under lock(this).
        /// </summary>
        private ClipModel _RequestedPlayingClip;
        private DateTime _RequestedPlayingClipTime;

        private bool _isAutoPlaying;
        /// <summary>
        /// Callbacks bundled by AttachToShortcut. WaitAsync runs first on the worker thread;
        /// Command runs on the UI thread once no preset is loading; Check is then polled every 20
        /// ms until it returns true or CheckTimeoutMS passes. GetState captures a value before
        /// Command, which is then passed to Check.
        /// </summary>
        private class CommandItem
        {
            public Action<ShortcutEventArgs> WaitAsync;
            public EventHandler<ShortcutEventArgs> Command;
            public Func<object, bool> Check;
            public Func<object> GetState;
            public int CheckTimeoutMS = 500;
        }

        /// <summary>
        /// Readers for files still being recorded, keyed by lowercased path. Every clip with that
        /// path is registered as a holder of the same counter, and the entry removes itself through
        /// the reader's Done event.
        /// </summary>
        private Dictionary<string, ReferenceCounter<InfoReader>> _infoReaders = new Dictionary<string, ReferenceCounter<InfoReader>>();

        /// <summary>
        /// Lowercased paths reported as still recording by the _add_to_playlist_updated shortcut;
        /// ClearRecordingItems removes a path when its finished shortcut arrives.
        /// </summary>
        private ThreadSafeList<string> _currentlyRecordingPaths = new ThreadSafeList<string>();

        /// <summary>
        /// Stamped by UpdateCanUseShowOn; CanUseShowOn stays false for 100 ms after this time.
        /// </summary>
        private DateTime _canUseShowOn;

        /// <summary>
        /// When false, NLEResume returns without sending anything, so no resume or speed change
        /// reaches the output.
        /// </summary>
        private bool _hasPlayback = true;

        /// <summary>
        /// Flags built by UpdateContentTypes; an exact value of Audio disables transitions and an
        /// exact value of Stills makes IsStillPlayer true.
        /// </summary>
        private ShortcutType _contentTypes;


        /// <summary>
        /// True while ToggleAutoPlay has registered MainTBarStatusChanged and is waiting for a
        /// moving T-bar to reach the top before it retries.
        /// </summary>
        private bool watchingTBar = false;
        /// <summary>
        /// Set under lock(this) while a background task retries show-on, so a second ToggleAutoPlay
        /// returns instead of starting another retry task.
        /// </summary>
        private bool _togglingAutoplay;

        /// <summary>
        /// Merges bursts of UpdatePlaylistXml calls into one send after a 10 ms delay.
        /// </summary>
        private bool _waiting_to_update_playlist_xml;

        /// <summary>
        /// Dirty flag consumed by GetChanges; Changed leaves it alone while _suppress_changes is
        /// above zero, as it is during SetXML.
        /// </summary>
        private bool _changed;
        private int _suppress_changes;

        /// <summary>
        /// Replaced by SetupNLE each time DDRIndex changes; NLESend does nothing while it is null.
        /// </summary>
        private NLEServer _nle_server;

        /// <summary>
        /// Guards the HLC command queue, the worker's running flag and _hlc_playing_clip, which the
        /// worker thread and HlcUpdateNLE both read.
        /// </summary>
        private object _hlc_command_lock = new object();
        /// <summary>
        /// Guards m_headEvents. AddHeadChangeEvent adds waiters and the status handler signals and
        /// clears them when the reported file id changes.
        /// </summary>
        private object m_headEventLock = new object();
        private List<AutoResetEvent> m_headEvents = new List<AutoResetEvent>();

        /// <summary>
        /// ME columns sorted by ColumnIndex, captured once when the model is built;
        /// ActiveSwitcherPane treats the column at position k in this list as fed by switcher pane
        /// k + 1.
        /// </summary>
        private List<Components.UI.Switcher.Column> MEColumns = ColumnList.GetColumnList(ColumnType.MEColumn).OrderBy(x => x.ColumnIndex).ToList();

        /// <summary>
        /// Passed to the clip-info loads in AddToPlaylistHandler, SelectAngle and the recording
        /// handlers; AddFile's own load does not pass it.
        /// </summary>
        public double DefaultStillDuration;

        /// <summary>
        /// Read once when the type is initialised: true when either feature setting equals "true",
        /// ignoring case.
        /// </summary>
        private static readonly bool _supportsPsdConversion = Access.Setting("/features/psd_conversion").Equals("true", StringComparison.OrdinalIgnoreCase) || Access.Setting("/features/animated_titles").Equals("true", StringComparison.OrdinalIgnoreCase);

        #endregion

        #region Constructors

        public DDRModel(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
            // Both collections are handed to the base class; ProcessCollectionChanged below reacts
            // when the sender is Presets.
            RegisterList(Presets);
            RegisterList(TransitionPresets);

            // A change to Presets also re-runs AssignCurrentPreset through this direct
            // subscription, so the current preset follows the index after inserts and removals.
            Presets.CollectionChanged += Presets_CollectionChanged;

            // Runs when the switcher pane collection becomes available. An empty collection is
            // ignored, and MainSwitcherPane stays null until at least one pane exists;
            // TransitionSpeed and IsCurrentlyOnOutput have fallbacks for that case.
            ServiceResolver.AddServiceNotifier<ISwitcherPanesCollection>((service) =>
            {
                if (service.Count < 1) return;
                MainSwitcherPane = service[0];
            });
        }

        void Presets_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The index is not clamped again here; AssignCurrentPreset sets CurrentPreset to null
            // when the stored index no longer fits the list.
            AssignCurrentPreset(SelectedPresetIndex);
        }

        #endregion

        #region Events

        public event EventHandler<ClipThumbnailEventArgs> ThumbnailChanged;
        public event EventHandler PlayinPresetChanged;
        public event EventHandler DDRSwitchedOffMainRequested;

        public event EventHandler<ClipsAddStartEventArgs> ClipsAddStarted;
        public event EventHandler<ClipsAddedEventArgs> ClipsAdded;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public event EventHandler PlayingClipChanging;

        #endregion

        #region Initializer

        public override void Init()
        {
            
            // Switched on before base.Init, so the periodic 10-second duration updates for a
            // recording clip that is playing are active from the start.
            UpdateRecordingItemsEnabled = true;

            base.Init();

            // On a fresh model the stored index is -1, so this sets CurrentPreset to null unless
            // SetXML or the setter has already chosen a preset.
            AssignCurrentPreset(SelectedPresetIndex);
            // Returns at once while ShortcutsPrefix is still empty; the prefix setter calls it
            // again later.
            UpdateCSStates();
            // Transcoder reports start and stop through this handler, which starts or stops the
            // 200 ms progress poll.
            Transcoder.Instance.IsTranscodingChanged += new EventHandler(IsTranscodingChanged);
        }

        #endregion

        #region Properties

        [VmBinding("PresetsList")]
        public ThreadSafeObservableCollection<PresetModel> Presets { get; set; } = new ThreadSafeObservableCollection<PresetModel>();

        [VmBinding("TransitionPresetsList")]
        public ThreadSafeObservableCollection<string> TransitionPresets { get; set; } = new ThreadSafeObservableCollection<string>();


        [VmBinding("SelectedPreset")]
        public int SelectedPresetIndex
        {
            get { return _selectedPresetIndex; }
            set
            {
                // Clamps into [0, Count-1]: with 3 presets, 7 becomes 2 and -5 becomes 0. With no
                // presets Min gives -1 and Max gives 0, so 0 is stored and AssignCurrentPreset
                // then sets CurrentPreset to null.
                value = Math.Max(0, Math.Min(value, Presets.Count - 1));
                if (value == _selectedPresetIndex) return;

                _selectedPresetIndex = value;
                NotifyPropertyChanged("SelectedPresetIndex", true);

                // Failures while switching presets are swallowed, so the new index stays stored
                // and notified even if the assignment throws part way through.
                try
                {
                    AssignCurrentPreset(value);
                }
                catch { }
            }
        }

        /// <summary>
        /// Set by PreviewTransition and cleared by EndPreviewTransition. While true, NLESendList
        /// sends only the two-segment transition preview and NLEResume sends loop="0".
        /// </summary>
        public bool PreviewingTransition { get; private set; }
        /// <summary>
        /// Number of clips a single-clip-mode skip should move, set by NLESkip; NLESendList reads
        /// it to build a two-clip list, and the status handler clears it once the target clip is
        /// reported playing.
        /// </summary>
        public int? SkippingInSingleMode { get; private set; }
        /// <summary>
        /// Target of the pending single-mode skip, or null when the skip ran past either end of the
        /// list.
        /// </summary>
        public ClipModel SkippingInSingleModeClip { get; private set; }
        public DdrRunLog DdrRunLog { get; set; }

        public bool IsCurrentlyOnOutput 
        {
            get
            {
                // True when AutoPlayIn recorded it, or when the main pane's program row currently
                // shows this channel's column.
                return _isOnOutput || (MainSwitcherPane != null && MainSwitcherPane.ColumnIndexOnProgramRow == this.ColumnIndex);
            }
            set
            {
                _isOnOutput = value;
            }
        }

        public bool IsOnShowOnSwitcher
        {
            get
            {
                ISwitcherPane onPGMPane;
                // Checks the pane that show-on drives (see GetShowOnSwitcherPane), not necessarily
                // the main pane; false when that pane cannot be resolved.
                var switcherPane = GetShowOnSwitcherPane(out onPGMPane);
                if (switcherPane == null) return false;
                if (ColumnIndex == switcherPane.ColumnIndexOnProgramRow) return true;
                return false;
            }
        }

        public PresetModel CurrentPreset
        {
            get { return _currentPreset; }

            set
            {
                // Reference comparison: setting the same preset again neither notifies nor
                // republishes the playlist XML.
                if (value == _currentPreset) return;

                _currentPreset = value;

                NotifyPropertyChanged("CurrentPreset");

                // Published after the notification, so the debounced XML sent by UpdatePlaylistXml
                // already reflects the new preset.
                UpdatePlaylistXml();
            }
        }

        public PresetModel PlayingPreset
        {
            get { return _playingPreset; }

            set
            {
                // null falls back to CurrentPreset, so clearing PlayingPreset moves the playhead
                // to the displayed preset; it ends up null only when CurrentPreset is null too.
                if (value == null) value = CurrentPreset;
                if (value == _playingPreset) return;

                var prev = _playingPreset;

                // The handler is moved from the old preset to the new one, so only the playing
                // preset can turn IsAutoPlaying off.
                if (prev != null) prev.PropertyChanged -= PlayingPreset_PropertyChanged;

                _playingPreset = value;

                NotifyPropertyChanged("PlayingPreset");

                // The old preset gives up its playing clip after the change notification, so at
                // most one preset reports a PlayingClip.
                if (prev != null) prev.PlayingClip = null;

                // Resends the playlist for the new preset once its clip info is loaded (or it is
                // empty), then raises PlayinPresetChanged.
                OnPlayingPresetChanged();

                UpdateCSStates();

                if (value != null) value.PropertyChanged += PlayingPreset_PropertyChanged;
            }
        }

        public bool HasPlayback
        {
            get { return _hasPlayback; }
            set
            {
                if (value == _hasPlayback) return;
                _hasPlayback = value;
                NotifyPropertyChanged("HasPlayback");
            }
        }

        void PlayingPreset_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Turning AutoPlayEnabled off on the playing preset ends any auto-play run; turning it
            // on does not start one.
            if (e.PropertyName == "AutoPlayEnabled" && !(sender as PresetModel).AutoPlayEnabled)
                IsAutoPlaying = false;
        }

        public double BoostNonNativeClipsDb
        {
            get
            {
                // 0 dB when the service cannot be resolved; AddFile turns this value into the
                // starting audio level of each new non-transition clip.
                ITCHDLiveService service = ServiceResolver.ResolveService<ITCHDLiveService>();
                if (service != null)
                    return service.BoostNonNativeClipsDb;
                return 0.0;
            }
        }

        public bool IsPerformingExtendedPlay
        {
            get { return _IsPerformingExtendedPlay; }
            set
            {
                if (value == _IsPerformingExtendedPlay) return;
                // Extended play cannot be switched on while show-on is active; switching it off is
                // always accepted.
                if (value && AutoPlayInActivated) return;

                _IsPerformingExtendedPlay = value;

                // In single-clip mode the list is resent because NLESendList uses the full
                // duration minus half a transition as the out point while extended play is on.
                if (PlayingPreset != null && PlayingPreset != null && PlayingPreset.SingleClipEnabled)
                {
                    PlayingPreset.UpdatePlaylist();
                }
            }
        }

        public ClipModel RequestedPlayingClip
        {
            get { lock (this) return _RequestedPlayingClip; }
            internal set
            {
                // The equality check runs outside the lock. Setting a different clip, including
                // null, updates the clip and its timestamp together under lock(this).
                if (this._RequestedPlayingClip == value) return;

                lock (this)
                {
                    _RequestedPlayingClip = value;
                    _RequestedPlayingClipTime = DateTime.Now;
                }
            }
        }

        public DateTime RequestedPlayingClipTime
        {
            get { lock (this) return _RequestedPlayingClipTime; }
        }

        public ISwitcherPane MainSwitcherPane { get; private set; }
        public ISwitcherPane ActiveSwitcherPane
        {
            get
            {
                // With ME auto-play disabled, or with the service not set, the main pane is always
                // the answer.
                if (AllDDRs.TCHDService != null && !AllDDRs.TCHDService.IsAutoPlayEnabledForMEs) return MainSwitcherPane;
                var ColumnIndex = this.ColumnIndex;
                int index = 0;
                int maxCount = 0;
                var res = MainSwitcherPane;
                // Walks down the ME chain: if pane res shows this column on program it is
                // returned; otherwise the ME column on its program row at position k in MEColumns
                // leads to pane k + 1. For example, main program on the first ME column moves to
                // pane 1, which is returned once its program row shows this column.
                do
                {
                    if (res.ColumnIndexOnProgramRow == ColumnIndex) return res;
                    var col = MEColumns.FirstOrDefault(x => x.ColumnIndex == res.ColumnIndexOnProgramRow);
                    // The program row shows something that is not an ME column, so the chain ends
                    // at the current pane.
                    if (col == null) return res;
                    var indexOfCol = MEColumns.IndexOf(col);
                    var switcherPanes = ServiceResolver.ResolveService<ISwitcherPanesCollection>();
                    // The pane this step would lead to does not exist, so the last pane reached is
                    // returned; the loop never runs more times than there are panes.
                    if (switcherPanes == null || indexOfCol + 1 >= switcherPanes.Count) return res;
                    maxCount = switcherPanes.Count;
                    res = switcherPanes[indexOfCol + 1];
                } while (++index < maxCount);
                return res;
            }
        }

        public double TransitionSpeed
        {
            get
            {
                // 1 is the fallback when no main pane has been found yet.
                if (MainSwitcherPane == null) return 1;
                // 0 when this column is on both the preview and program rows, where a transition
                // would change nothing.
                if (ColumnIndex == MainSwitcherPane.ColumnIndexOnPreviewRow && ColumnIndex == MainSwitcherPane.ColumnIndexOnProgramRow) return 0;
                var normalTransitionSpeed = MainSwitcherPane.BackgroundTransitionSpeed;
                if (MainSwitcherPane.ColumnIndexOnProgramRow == ColumnIndex) return normalTransitionSpeed;
                // The ME pane's own speed applies only when that pane has this column on program;
                // otherwise the main pane's speed is used.
                if (ActiveSwitcherPane == null || ActiveSwitcherPane.ColumnIndexOnProgramRow != ColumnIndex) return normalTransitionSpeed;
                return ActiveSwitcherPane.BackgroundTransitionSpeed;
            }
        }

        public double ShowONTransitionSpeed
        {
            get
            {
                if (PlayingPreset == null) return 1;
                // A Cut out-transition is reported as speed 0.
                if (PlayingPreset.AutoPlayOutTransitionType == AutoplayTransitionTypeEnum.Cut) return 0;
                double defaultSpeed = 0;
                // Switcher index 0 uses the main-pane logic of TransitionSpeed; any other index
                // uses the show-on pane's own background speed.
                if (PlayingPreset.AutoPlaySwitcherIndex == 0)
                    defaultSpeed = TransitionSpeed;
                else
                {
                    ISwitcherPane onPGMPane;
                    var switcherPane = GetShowOnSwitcherPane(out onPGMPane);
                    if (switcherPane == null) return 1;
                    if (ColumnIndex == switcherPane.ColumnIndexOnPreviewRow && ColumnIndex == switcherPane.ColumnIndexOnProgramRow) return 0;
                    defaultSpeed = switcherPane.BackgroundTransitionSpeed;
                }

                if (PlayingClip != null)
                {
                    // Reports 0 when the clip is shorter than twice the transition scaled by
                    // preset, replay and clip speed. Example: speed 1.0 s, preset speed 100,
                    // ShowOnReplaySpeed 50 while show-on is active, clip speed 100 gives 1.0 × 2 ×
                    // 1 × 0.5 × 1 = 1.0 s, so a 0.8 s clip gets 0.
                    if (PlayingClip.CalculatedDuration < defaultSpeed * 2 * (PlayingPreset.Speed / 100.0) * (AutoPlayInActivated ? PlayingPreset.ShowOnReplaySpeed / 100.0 : 1.0) * (PlayingClip.Speed / 100.0))
                        return 0;
                }
                return defaultSpeed;
            }
        }

        public string Name { get; set; }

        public string ShortcutPrefix
        {
            get { return _shortcutPrefix; }
            set
            {
                // AttachShortcuts stores the new prefix in both fields and registers every handler
                // under it; the data link is then refreshed if a server exists.
                if (_shortcutPrefix == value) return;
                AttachShortcuts(value);
                if (_nle_server != null) _nle_server.InitializeDataLink();
            }
        }

        public bool IsPlaying
        {
            // Playing means the playing preset has a playing clip whose last status reported a
            // non-zero speed.
            get { return PlayingPreset != null && PlayingPreset.PlayingClip != null && !PlayingPreset.PlayingClip.IsPaused; }
        }

        public ClipModel PlayingClip
        {
            get
            {
                if (PlayingPreset != null) return PlayingPreset.PlayingClip;
                return null;
            }
        }

        public bool IsAutoPlaying
        {
            get { return _isAutoPlaying; }
            internal set
            {
                if (_isAutoPlaying == value) return;
                _isAutoPlaying = value;
            }
        }

        public bool AutoPlayInActivated
        {
            get { return _autoPlayInActivated; }
            internal set
            {
                if (_autoPlayInActivated == value) return;

                if (!value)
                {
                    // When show-on ends, the background transition saved by AutoPlayIn is put back
                    // and the manual T-bar handler is removed from the same pane.
                    if (_currentBackgroundTransitionIndex != null)
                    {
                        var curTransIndex = _currentBackgroundTransitionIndex.Value;
                        _currentBackgroundTransitionIndex = null;
                        ISwitcherPane onPGMPane;
                        var switcherPane = GetShowOnSwitcherPane(out onPGMPane);
                        if (switcherPane != null)
                        {
                            switcherPane.SetAutoPlayTransition(curTransIndex);
                            switcherPane.PropertyChanged -= switcherPane_PropertyChanged;
                        }
                    }

                    // A pause is sent every time show-on is switched off.
                    NLEPause();
                    // In playlist mode the full list is resent, because AutoPlayIn loaded only the
                    // playing clip through NLESendList's forceSingle flag.
                    if (!PlayingPreset.SingleClipEnabled) UpdatePlaylist(PlayingPreset);
                }

                _autoPlayInActivated = value;
                NotifyPropertyChanged("AutoPlayInActivated");
                // Keeps the _show_on_switcher shortcut state in step for both on and off.
                Shortcuts.Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_show_on_switcher", value);
            }
        }

        public bool AutoPlayOutActivated
        {
            get { return _autoPlayOutActivated; }
            internal set
            {
                if (_autoPlayOutActivated == value) return;

                // Turning show-out off also ends auto-play and show-on, in that order, before the
                // flag itself is cleared.
                if (!value)
                {
                    IsAutoPlaying = false;
                    AutoPlayInActivated = false;
                }

                _autoPlayOutActivated = value;
                NotifyPropertyChanged("AutoPlayInActivated");
            }
        }

        public bool SkipTransitionEnabled { get; set; }

        internal void UpdateCanUseShowOn()
        {
            // Stamped under the same lock CanUseShowOn reads, so show-on is refused for the next
            // 100 ms.
            lock (this) _canUseShowOn = DateTime.Now;
            NotifyPropertyChanged("CanUseShowOn");
        }

        internal bool CanUseShowOn
        {
            get
            {
                lock (this)
                {
                    // Refused for 100 ms after UpdateCanUseShowOn.
                    if ((DateTime.Now - _canUseShowOn).TotalMilliseconds < 100) return false;
                    // Within 4 seconds of a seek request, show-on is allowed only once the output
                    // reports the requested clip as the playing clip; older requests are ignored.
                    // Re-entering lock(this) through RequestedPlayingClip is allowed because
                    // Monitor locks are reentrant.
                    if (RequestedPlayingClip != null && (DateTime.Now - RequestedPlayingClipTime).TotalSeconds < 4)
                        return RequestedPlayingClip == PlayingClip;
                    return true;
                }
            }
        }

        public ShortcutType ContentTypes
        {
            get { return _contentTypes; }
            set
            {
                // Assigned even when unchanged, and the current preset's clip info is reloaded
                // each time so clips are checked against the new types.
                _contentTypes = value;
                if (CurrentPreset != null) CurrentPreset.LoadClipsInfo();
                NotifyPropertyChanged("ContentTypes");
                // IsStillPlayer is derived from ContentTypes, so it is notified as well.
                NotifyPropertyChanged("IsStillPlayer");
            }
        }

        public IDdrTimecodeServer TimecodeServer
        {
            get
            {
                // Resolved on first use; while the service is missing, or its server is not an
                // IDdrTimecodeServer, null is returned and the lookup is tried again on the next
                // read.
                if (_timecodeServer == null)
                {
                    var service = ServiceResolver.ResolveService<ITCHDLiveService>();
                    if (service == null) return null;
                    _timecodeServer = service.TimecodeServer as IDdrTimecodeServer;
                }
                return _timecodeServer;
            }
        }

        public AllDDRsModel AllDDRs
        {
            get { return Parent as AllDDRsModel; }
        }

        public bool SupportsTransiton
        {
            // HLC playback and an audio-only channel both play without transitions, which turns
            // off the transition paths in NLESendList, DoTransport and the skip logic.
            get { return !IsHlcPlayback && ContentTypes != ShortcutType.Audio; }
        }

        public void SyncSelection(object caller, IEnumerable<ClipModel> clips)
        {
            if (SelectionChanged == null) return;
            // Callers that are not UI elements always propagate; a UI element propagates only
            // while it holds keyboard focus, so only the focused view can push its selection to
            // the others.
            if (!(caller is FrameworkElement) || (caller as FrameworkElement).IsKeyboardFocusWithin)
                SelectionChanged(this, new SelectionChangedEventArgs(caller, clips));
        }

        public DDR MainDDR { get; internal set; }

        public int DDRIndex
        {
            get { return _ddrIndex; }
            set
            {
                if (_ddrIndex == value) return;
                _ddrIndex = value;

                // DDR columns are ordered by ColumnIndex and DDRIndex picks the nth one; an
                // out-of-range index leaves Column null and ColumnIndex -1.
                var columns = ColumnList.GetColumnList(ColumnType.DDRColumn).OrderBy(x => x.ColumnIndex).ToArray();
                Column = DDRIndex >= 0 && DDRIndex < columns.Length ? columns[DDRIndex] : null;
                NotifyPropertyChanged("Column");

                // SetupNLE disposes the previous server and creates one whose reply name uses the
                // new index; the HLC player is then chosen by the same index.
                SetupNLE();
                SetupPlayback();
                UpdateCSStates();
            }
        }

        public int ColumnIndex
        {
            get
            {
                // The first non-negative value is cached; a later change of Column does not update
                // it.
                if (_columnIndex >= 0) return _columnIndex;
                if (Column == null) return -1;
                _columnIndex = Column.ColumnIndex;
                return _columnIndex;
            }
        }

        public Components.UI.Switcher.Column Column { get; private set; }

        public bool OnProgram
        {
            get { return _onProgram; }
            set
            {
                if (value == _onProgram) return;

                // The on-program start and end times bound every run-log entry made by LogDdr.
                if (value)
                {
                    _onProgramStartTime = DateTime.Now;
                    _onProgramEndTime = null;
                }
                else
                {
                    _onProgramEndTime = DateTime.Now;
                    if (PlayingClip != null)
                    {
                        // Going off program logs the playing clip, then restarts its selected time
                        // (and its playing time if it was already playing), so the next entry
                        // starts from this moment.
                        LogDdr(PlayingClip);
                        PlayingClip._timeSelectedStarted = DateTime.Now;
                        if (!PlayingClip.IsPaused && PlayingClip._timePlayingStarted != null)
                            PlayingClip._timePlayingStarted = DateTime.Now;
                    }
                }

                _onProgram = value;
                NotifyPropertyChanged("OnProgram");
            }
        }

        public bool OnPreview
        {
            get { return _onPreview; }
            set
            {
                if (value == _onPreview) return;
                _onPreview = value;
                NotifyPropertyChanged("OnPreview");
            }
        }

        public ClipModel AddFile(PresetModel preset, string path, int? index, bool convertPath, bool ignoreLoadThumbnail = false, bool load = false, bool retain_selection = false)
        {
            // A null or empty path adds nothing and returns null, so the later IsNullOrEmpty
            // checks never see an empty path.
            if (string.IsNullOrEmpty(path)) return null;
            bool isTransition = !string.IsNullOrEmpty(path) && ClipModel.IsFileTransition(path);
            ClipModel clip = null;

            if (load && ClipsAddStarted != null)
                ClipsAddStarted(this, new ClipsAddStartEventArgs() { CacheSelection = retain_selection });

            // An index in range inserts; a null, negative or too-large index appends. With 3
            // clips, index 1 inserts at position 1 and index 3 appends.
            if (index.HasValue && index.Value >= 0 && index.Value < preset.Clips.Count)
            {
                if (isTransition)
                {
                    clip = preset.InsertDefaultTransition(index.Value, preset.Clips);
                }
                else
                {
                    clip = preset.InsertDefaultClip(index.Value, preset.Clips);
                }

                // The preset can refuse the insert, and then nothing is added.
                if (clip == null) return null;
            }
            else
            {
                if (isTransition)
                    clip = preset.AddDefaultTransition(preset.Clips);
                else
                    clip = preset.AddDefaultClip(preset.Clips);

                if (clip == null) return null;
            }

            if (clip == null) return null;

            clip.IgnoreThumbnailOnLoad = ignoreLoadThumbnail;
            // The literal path "fade" is given the alias "Fade" and never goes through the
            // file-name rules.
            if (path == "fade") clip.Alias = "Fade";
            else if (!string.IsNullOrEmpty(path))
            {
                var ext = Path.GetExtension(path);
                // For cgxml2 titles the alias comes from the file name of the title's target file,
                // and stays unset when that lookup returns nothing.
                if (!string.IsNullOrEmpty(ext) && ext.ToLower().Contains("cgxml2"))
                {
                    var title = TitleEditor.GetCgxmlTargetFile(path);
                    if (!string.IsNullOrEmpty(title)) clip.Alias = Path.GetFileNameWithoutExtension(title);
                }
                else
                    clip.Alias = path.GetFileNameWithoutExtension();
            }

            if (convertPath)
            {
                // Only the first converted path is used; an empty result leaves the path the
                // preset gave the default clip.
                var result = ConvertPath(preset, path, null);
                if (result.Length > 0) { clip.Path = result[0].Path; }
            }
            else clip.Path = path;

            if (!isTransition && !clip.RecordedAudioLevel.HasValue)
            {
               
                // Non-transition clips with no recorded level start at the boost level, converted
                // from dB to a ratio.
                clip.AudioLevel = AudioUtilities.DBToRatio(BoostNonNativeClipsDb);
                // Once the clip's info is loaded, the level is also announced to macros, naming
                // the clip by tag or, when it has none, by its index in the preset.
                if (clip.InfoLoaded)
                {
                    var targetShortcut = new ShortcutEventArgs();
                    targetShortcut.ShortcutName = clip.Preset.DDR.ShortcutsPrefix + "_set_audio_level";
                    if (string.IsNullOrEmpty(clip.Tag)) targetShortcut.SetValue("clip_index", clip.Preset.Clips.IndexOf(clip));
                    else targetShortcut.SetValue("clip_tag", clip.Tag);
                    targetShortcut.SetValue("level", AudioUtilities.RatioToDB(clip.AudioLevel));
                    Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(targetShortcut.ShortcutName, targetShortcut);
                }
            }
            
            // With retain_selection the clip keeps its default SelectOnAdd, so the load callback
            // still selects it but ClipsAdded asks the view to restore its old selection.
            if (!retain_selection) clip.SelectOnAdd = true;

            if (load)
            {
                // After info is loaded, display indices are rebuilt and the clip is selected on
                // the UI thread. If it is already selected, OnSelectClip is called directly
                // instead of assigning the same clip again.
                preset.LoadClipsInfo(new[] { clip }, (c) => NetUtilities.InvokeIfNecessary(() =>
                {
                    preset.UpdateDisplayIndices(false);
                    if (clip.SelectOnAdd)
                    {
                        clip.SelectOnAdd = false;
                        if (preset.SelectedClip == clip) preset.OnSelectClip(clip); else preset.SelectedClip = clip;
                    }
                    else
                    {
                        preset.SelectedClip = clip;
                    }
                    clip.NotifyAllProperties();
                    // ClipsAdded is raised only for the preset on screen.
                    if (preset == CurrentPreset && ClipsAdded != null)
                        ClipsAdded(this, new ClipsAddedEventArgs() { Clips = new[] { clip }, RetrieveSelection = retain_selection });
                }));
            }
            return clip;
        }

        public void SetThumbnailToClip()
        {
            // Runs only when the displayed preset is the playing one and the selected clip is the
            // clip on output, so the snapshot shows the clip it is stored for.
            if (PlayingPreset == null || PlayingPreset.PlayingClip == null || CurrentPreset == null || CurrentPreset != PlayingPreset || CurrentPreset.SelectedClip != PlayingPreset.PlayingClip) return;

            // User DDR columns sorted by ColumnIndex are matched to this channel by DDRIndex; no
            // matching column means no snapshot.
            var col = Switcher.ColumnList.GetColumnList().Where(col2 => col2.IsUserDdr).OrderBy(x => x.ColumnIndex).ToArray();
            if (col == null || col.Length <= DDRIndex) return;

            var usercol = col[DDRIndex];
            if (usercol == null) return;

            // No snapshot is taken while the column's active source is Player B.
            if (usercol.DdrActiveSource == Switcher.Column.ActiveSource.Player_B) return;

            var itemPath = PlayingPreset.PlayingClip.Path;
            // Snapshots are written under the session's presets\<Name>\thumbnails folder with a
            // new GUID file name, so requests never overwrite each other.
            var sessionDir = Path.Combine(SessionHandler.GetSessionHandler().GetDirectory(), string.Format("presets\\{0}\\thumbnails", Name));
            if (!Directory.Exists(sessionDir)) Directory.CreateDirectory(sessionDir);
            var destFile = Path.Combine(sessionDir, string.Format("{0}.png", Guid.NewGuid()));

            if (usercol.SwitcherInputNumber != null)
            {
                // The switcher input of this channel is captured at 200 pixels wide; the callback
                // ignores the result when an error is reported.
                TeeManager.SingletonInstance.TakeSnapshot(VideoSourceType.VideoInput3G, (int)usercol.SwitcherInputNumber, destFile, width: 200, continuous: true, callback: (path, warning, error, data) =>
                {
                    if (!string.IsNullOrEmpty(error)) return;

                    if (!string.IsNullOrEmpty(itemPath) && File.Exists(itemPath))
                    {
                        bool success = false;
                        try
                        {

                            // The image is first stored in a named alternate stream on the clip's
                            // own file (the ':' suffix); any failure there falls through to a
                            // separate ".Thumbnail" file beside the clip.
                            using (var fs = API.NativeMethods.CreateFileStream(itemPath + ":WELLEDEX_Thumbnail", FileAccess.Write, FileMode.Create, FileShare.Read))

                            {
                                var bytes = File.ReadAllBytes(path);
                                fs.Write(bytes, 0, bytes.Length);
                                success = true;
                            }
                        }
                        catch 
                        { 
                        }
                        if (!success)
                        {
                            try
                            {
                                using (var fs = API.NativeMethods.CreateFileStream(itemPath + ".Thumbnail", FileAccess.Write, FileMode.Create, FileShare.Read))
                                {
                                    var bytes = File.ReadAllBytes(path);
                                    fs.Write(bytes, 0, bytes.Length);
                                }
                            }
                            catch 
                            { 
                            }
                        }

                    }

                    // The image is applied on the UI thread to whichever clip is playing when the
                    // callback runs, and the temporary file is then deleted; errors are ignored.
                    if (path.IsFilePathValid() && File.Exists(path))
                    {
                        NetUtilities.InvokeIfNecessary(() =>
                        {
                            try { PlayingPreset.PlayingClip.SetThumbnail(path, true); File.Delete(path); }
                            catch { }
                        });
                    }
                }, data: null);
            }
        }

        #endregion

        #region TC File Manager

        public void ReloadThumbnail(ClipModel clip, bool reload)
        {
            // Raised synchronously on the calling thread; NotReload is the inverse of reload.
            if (ThumbnailChanged != null) ThumbnailChanged(this, new ClipThumbnailEventArgs() { Clip = clip, NotReload = !reload });
        }

        #endregion

        #region Transport handler

        private void AttachShortcuts(string prefix)
        {
            // The plain field is set here rather than in the ShortcutPrefix setter, so the
            // setter's equality check compares against the last prefix that was attached.
            _shortcutPrefix = prefix;

            ShortcutsPrefix = prefix;

            // The check passes once the playing (or current) preset has finished loading, and is
            // polled for up to 1000 ms after the handler runs.
            AttachToShortcut(prefix + "_add_to_playlist", AddToPlaylistHandler, (state) => !(PlayingPreset ?? CurrentPreset).Loading, null, timeoutms: 1000);
            AttachToShortcut(prefix + "_add_to_playlist_updated", AddToPlaylistUpdatedHandler, timeoutms: 500);
            AttachToShortcut(prefix + "_add_to_playlist_finished", AddToPlaylistFinishedHandler, timeoutms: 500);
            AttachToShortcut(prefix + "_set_clip_thumbnail", SetClipThumbnail, timeoutms: 500);
            // Before the snapshot, waits on the worker thread up to 60 × 20 ms = 1.2 s for the
            // selected clip to be the playing clip and on output; after that the snapshot is
            // attempted anyway and SetThumbnailToClip checks again.
            AttachToShortcut(prefix + "_set_currentframe_as_thumbnail", (o, e) => SetThumbnailToClip(), timeoutms: 500, wait_async: (args) =>
            {
                int timeout = 0;
                while ((CurrentPreset.SelectedClip == null || PlayingClip == null || CurrentPreset.SelectedClip != PlayingClip || !PlayingClip.OnOutput) && timeout++ < 60) Thread.Sleep(20);
            });
            AttachToShortcut(prefix + "_request_timecode_update", OnTimecodeUpdateRequested, timeoutms: 500);

            // A value that cannot be converted to an integer is ignored and the speed stays as it
            // was.
            AttachToShortcut(prefix + "_playspeed", (s, args) => { try { (PlayingPreset ?? CurrentPreset).Speed = Convert.ToInt32(args.Value); } catch { } }, timeoutms: 500);

            // States are sent again under the new prefix.
            UpdateCSStates();
        }

        private void AddToPlaylistHandler(object sender, ShortcutEventArgs e)
        {
            // Only a non-null string "filename" is accepted; anything else ends the handler
            // without adding a clip.
            if (!e.HasValue("filename") || !(e.GetValue("filename") is string)) return;

            string filename = (string)e.GetValue("filename");

            if (string.IsNullOrEmpty(filename)) return;

            bool replay = e.HasValue("replay") && (bool)e.GetValue("replay");

            // A replay of a file that is another angle of the clip on air during show-on switches
            // angle in place instead of adding a clip.
            if (replay && AutoPlayInActivated && PlayingClip != null)
            {
                if (string.Compare(PlayingClip.Path, filename, true) != 0 && GetAngles(PlayingClip).Any(ang => string.Compare(ang.Path, filename, true) == 0))
                {
                    SelectAngle(PlayingClip, filename);
                    CheckForRecording(PlayingClip);
                    var rs = ServiceResolver.ResolveService<IRecordService>();
                    // The out point is extended to at least the current time plus the replay
                    // length, 5 s when no record service exists. Example: CurrentTime 12.0 and
                    // ReplayDuration 8 make ClipOut max(old, 20.0).
                    PlayingClip.ClipOut = Math.Max(PlayingClip.ClipOut, PlayingPreset.CurrentTime + (rs == null ? 5.0 : rs.ReplayDuration));
                    return;
                }
            }

            bool recording = e.HasValue("recording") && e.GetValue("recording") is bool && (bool)e.GetValue("recording");
            string comment = e.HasValue("comment") ? e.GetValue("comment").ToString() : "";
            string alias = e.HasValue("alias") ? e.GetValue("alias").ToString() : "";
            string tag = e.HasValue("clip_tag") ? e.GetValue("clip_tag").ToString() : "";
            // "playlists" lists preset indices such as "0,2", giving Presets[0] and Presets[2];
            // out-of-range indices are dropped, and a non-numeric entry makes int.Parse throw,
            // which ends the handler.
            var playlists = (e.HasValue("playlists") && e.GetValue("playlists") is string)
                ? ((string)e.GetValue("playlists")).Split(',').Select(x => int.Parse(x)).Where(x => x >= 0 && x < Presets.Count).Select(x => Presets[x]).ToArray()
                : new PresetModel[0];

            if (e.HasValue("current") && e.GetValue("current") is bool && (bool)e.GetValue("current"))
            {
                if (!playlists.Contains(CurrentPreset))
                    playlists = playlists.Union(new[] { CurrentPreset }).ToArray();
            }

            // With no valid playlist named, the clip goes to the current preset.
            if (playlists.Length < 1)
                playlists = playlists.Union(new[] { CurrentPreset }).ToArray();

            var recordedClips = new ThreadSafeList<ClipModel>();
            foreach (var preset in playlists)
            {
                // Loading blocks every NLE command for the preset until the info callback clears
                // it; a refused add clears it at once.
                preset.Loading = true;
                // Selecting the new clip is only honoured for the preset on screen.
                bool selectOnAdd = preset == CurrentPreset && e.HasValue("select") && Convert.ToBoolean(e.GetValue("select"));

                if (preset == CurrentPreset && ClipsAddStarted != null)
                    ClipsAddStarted(this, new ClipsAddStartEventArgs() { CacheSelection = !selectOnAdd });

                // A replay into the playing preset plays the new clip and then toggles show-on
                // once the clip's info has loaded.
                bool creplay = replay && PlayingPreset == preset;

                // If the playing preset was empty, the first clip added becomes the cued playing
                // clip.
                bool movePlayhead = !creplay && PlayingPreset == preset && preset.Clips.Count < 1;

                // Arguments: the path is converted, thumbnail loading is skipped for recordings,
                // no load inside AddFile (it happens below), and the selection is kept unless
                // "select" asked for the new clip.
                var clip = AddFile(preset, filename, e.HasValue("index") ? Convert.ToInt32(e.GetValue("index")) : (int?)null, true, recording, false, !selectOnAdd);
                if (clip == null) preset.Loading = false;

                if (clip != null)
                {
                    clip.IsRecording = recording;
                    clip.Tag = tag;
                    clip.Comment = comment;
                    if (!String.IsNullOrEmpty(alias)) clip.Alias = alias;

                    // Optional values are applied only when they have the exact type; "speed" is
                    // cast directly and throws if it is not a double.
                    if (e.HasValue("chop_index") && e.GetValue("chop_index") is int) clip.ChopIndex = (int)e.GetValue("chop_index");

                    if (e.HasValue("timecode") && e.GetValue("timecode") is double) clip.Duration = (double)e.GetValue("timecode");
                    if (e.HasValue("inpoint") && e.GetValue("inpoint") is double) clip.ClipIn = (double)e.GetValue("inpoint");
                    if (e.HasValue("outpoint") && e.GetValue("outpoint") is double) clip.ClipOut = (double)e.GetValue("outpoint");

                    if (e.HasValue("speed")) clip.Speed = (double)e.GetValue("speed");

                    clip.JustAdded = true;

                    recordedClips.Add(clip);

                    // Info loading is asynchronous; the callback clears Loading before anything
                    // else so the Play call inside it is not dropped by the Loading checks.
                    preset.LoadClipsInfo(new[] { clip }, c => NetUtilities.InvokeIfNecessary(() =>
                    {
                        preset.Loading = false;
                        preset.UpdateDisplayIndices(false);
                        if (selectOnAdd) preset.SelectedClip = clip;
                        clip.NotifyAllProperties();
                        if (preset == CurrentPreset && ClipsAdded != null) ClipsAdded(this, new ClipsAddedEventArgs() { Clips = new[] { clip }, RetrieveSelection = !selectOnAdd });

                        // The clip is cued paused; for a replay ToggleAutoPlay then starts
                        // show-on, which plays it.
                        if (movePlayhead || creplay) Play(clip, true);
                        if (creplay)
                        {
                            ToggleAutoPlay();
                        }
                    }), DefaultStillDuration);
                }
            }

            if (recording)
            {
                var thumbnailpath = e.HasValue("thumbnail_path") ? e.GetValue("thumbnail_path").ToString() : null;
                // All clips added by a recording share one deferred thumbnail request, using the
                // optional thumbnail_path.
                ThumbnailGenerator.Instance.AddDeferedThumbnail(recordedClips.ToArray(), thumbnailpath);
            }
        }

        private void MainTBarStatusChanged(object sender, PropertyChangedEventArgs e)
        {
            // Fires only while ToggleAutoPlay is waiting on a moving T-bar.
            if (!watchingTBar) return;
            NetUtilities.InvokeIfNecessary(() =>
            {
                var preset = CurrentPreset;
                if (preset == null) return;
                var swIndex = preset.AutoPlaySwitcherIndex;
                var switcherPanes = ServiceResolver.ResolveService<ISwitcherPanesCollection>();
                if (switcherPanes == null || switcherPanes.Count <= swIndex) return;
                // Watches the pane given by the current preset's AutoPlaySwitcherIndex, which is
                // the pane ToggleAutoPlay registered on unless OnPGMAutoPlay is set or the preset
                // changed.
                var onPGMPane = (swIndex >= 0 && swIndex < switcherPanes.Count) ? switcherPanes[swIndex] : null;
                if (onPGMPane == null) return;
                if (onPGMPane.IsMainTBarAtTop)
                {
                    watchingTBar = false;
                    onPGMPane.RemoveMainTBarStatusWatcher(MainTBarStatusChanged);

                    Timer t = null;
                    // One-shot timer: 300 ms after the T-bar reaches the top, show-on is retried
                    // on the UI thread and the timer disposes itself.
                    t = new Timer((c) => NetUtilities.InvokeIfNecessary(() => { t.Dispose(); ToggleAutoPlay(); }), null, 300, -1);
                }
            });
        }

        public void ToggleAutoPlay()
        {
            if ((PlayingPreset ?? CurrentPreset) == null) return;

            ISwitcherPane onPGMPane;
            var switcherPane = GetShowOnSwitcherPane(out onPGMPane);
            if (switcherPane == null) return;
            // Show-on works only when the pane is in mix mode.
            if (!switcherPane.MixMode) return;
            // While the T-bar is moving, a show-off request is dropped, but a show-on request
            // waits for the T-bar to reach the top and retries through MainTBarStatusChanged.
            if (AutoPlayInActivated && switcherPane.IsMainTBarMoving) return;
            else if (!AutoPlayInActivated && switcherPane.IsMainTBarMoving)
            {
                if (!watchingTBar)
                {
                    watchingTBar = true;
                    switcherPane.AddMainTBarStatusWatcher(MainTBarStatusChanged);
                }
                return;
            }

            // The move has finished, so any pending watcher is removed before acting now.
            if (watchingTBar)
            {
                watchingTBar = false;
                switcherPane.RemoveMainTBarStatusWatcher(MainTBarStatusChanged);
            }

            if (AutoPlayInActivated)
                AutoPlayOut();
            else
            {
                lock (this)
                {
                    // A retry task is already polling, so this request is dropped.
                    if (_togglingAutoplay) return;
                    // If nothing is playing, the selected clip is cued paused; a selected bound
                    // transition (or no selection) instead selects the playing clip, which is null
                    // here.
                    if (PlayingClip == null)
                    {
                        var clip = (PlayingPreset ?? CurrentPreset).SelectedClip;
                        if (clip == null || clip.IsBoundTransition)
                            (PlayingPreset ?? CurrentPreset).SelectedClip = this.PlayingClip;
                        else if (PlayingClip != clip) this.Play(clip, true);
                    }

                    // When show-on is allowed right away it starts inside the lock; otherwise
                    // _togglingAutoplay is set and the wait moves to a task.
                    if (CanUseShowOn)
                    {
                        if (PlayingClip == null) return;
                        AutoPlayIn();
                        return;
                    }
                    else _togglingAutoplay = true;
                }
                // Polls CanUseShowOn every 100 ms for up to 41 checks (about 4 s); success starts
                // show-on on the UI thread, and a timeout shows a high-priority notification.
                int tries = 0;
                var task = new Task(() =>
                {
                    var show = true;

                    do
                    {
                        if (CanUseShowOn) { NetUtilities.InvokeIfNecessary(() => { show = false; AutoPlayIn(); }); break; }
                        Thread.Sleep(100);
                    } while (tries++ < 40);

                    // Cleared under the same lock that set it, before any notification, so a new
                    // request can start immediately.
                    lock (this) _togglingAutoplay = false;

                    if (show)
                        Config.NotificationSystem.Instance.AddMessage("Could not perform \"Show ON PGM\" due to timeout! please try again", Config.PriorityLevel.High);
                });
                task.Start();
            }
        }

        public ISwitcherPane GetShowOnSwitcherPane(out ISwitcherPane onPGMPane)
        {
            onPGMPane = null;
            var preset = (PlayingPreset ?? CurrentPreset);
            if (preset == null) return null;
            // With OnPGMAutoPlay and a switcher index above 0, the transition runs on pane 0 while
            // onPGMPane is the indexed pane. Example: index 2 returns pane 0 with onPGMPane pane
            // 2; without OnPGMAutoPlay, index 2 returns pane 2 with onPGMPane null.
            bool usesOnPgmSwitcher = preset.OnPGMAutoPlay && preset.AutoPlaySwitcherIndex > 0;
            var switcherPaneIndex = usesOnPgmSwitcher ? 0 : preset.AutoPlaySwitcherIndex;
            var switcherPanes = ServiceResolver.ResolveService<ISwitcherPanesCollection>();
            // Returns null, leaving onPGMPane null, when panes are unavailable or the index is out
            // of range.
            if (switcherPanes == null || switcherPanes.Count <= switcherPaneIndex) return null;

            if (usesOnPgmSwitcher)
            {
                var switchOnPGMPaneIndex = preset.AutoPlaySwitcherIndex;
                onPGMPane = (switchOnPGMPaneIndex >= 0 && switchOnPGMPaneIndex < switcherPanes.Count) ? switcherPanes[switchOnPGMPaneIndex] : null;
            }

            if (switcherPaneIndex < 0 || switcherPaneIndex >= switcherPanes.Count) return null;
            return switcherPanes[switcherPaneIndex];
        }

        public void AutoPlayIn(bool forcePlay = false)
        {
            // Records whether this column is already on the main program row; IsCurrentlyOnOutput
            // keeps reporting true through this flag.
            if (MainSwitcherPane != null) IsCurrentlyOnOutput = ColumnIndex == MainSwitcherPane.ColumnIndexOnProgramRow;

            ISwitcherPane onPGMPane;
            var switcherPane = GetShowOnSwitcherPane(out onPGMPane);
            if (switcherPane == null) return;
            // The ME pane has its row A set to this channel's prefix before any transition runs.
            if (onPGMPane != null) onPGMPane.SetRowA(ShortcutPrefix);

            if (switcherPane == null) return;
            var preset = PlayingPreset ?? CurrentPreset;

            // goOnAir: with a Custom out-transition the current transition is saved once and the
            // out-transition is loaded ready for show-off; otherwise any saved transition is put
            // back. It then subscribes to the pane so the next manual T-bar move triggers
            // AutoPlayOut.
            Action goOnAir = () =>
            {
                if (preset.AutoPlayOutTransitionType == AutoplayTransitionTypeEnum.Custom)
                {
                    if (_currentBackgroundTransitionIndex == null) _currentBackgroundTransitionIndex = switcherPane.SelectedTransitionIndex;
                    switcherPane.SetAutoPlayTransition(PlayingPreset.AutoPlayOutSelectedTransitionIndex);
                }
                else if (_currentBackgroundTransitionIndex != null)
                {
                    var curTransIndex = _currentBackgroundTransitionIndex.Value;
                    _currentBackgroundTransitionIndex = null;
                    switcherPane.SetAutoPlayTransition(curTransIndex);
                }

                switcherPane.PropertyChanged += switcherPane_PropertyChanged;
            };

            // goTransportPlay: cancels extended play, loads only the playing clip in playlist
            // mode, then starts playback with show-on active so NLEResume applies
            // ShowOnReplaySpeed.
            Action goTransportPlay = () =>
            {
                IsPerformingExtendedPlay = false;

                if (!preset.SingleClipEnabled) NLESendList(preset, preset.PlayingClip, true);

                if (forcePlay)
                {
                    // With forcePlay the flag is set after Play, because Play clears
                    // AutoPlayInActivated whenever it starts a different clip.
                    Play(preset.PlayingClip, false);
                    AutoPlayInActivated = true;
                }
                else
                {
                    // The flag is set first here; TransportPlay resumes the same clip, which
                    // returns from Play before the flag is cleared.
                    AutoPlayInActivated = true;
                    TransportPlay();
                }
            };

            if (onPGMPane == null)
            {
                // The column is found by name, "DDR" plus DDRIndex + 1, so index 0 looks for
                // "DDR1".
                var colDDR = ColumnList.GetColumnList().GetColumnByName("DDR" + (this.DDRIndex + 1));
                // Already on the program row of the target pane: no transition is needed, so the
                // channel goes on air and plays at once.
                if (colDDR != null && colDDR.ColumnIndex == switcherPane.ColumnIndexOnProgramRow)
                {
                    goOnAir();
                    goTransportPlay();
                    return;
                }
            }
            else if (onPGMPane.SwitcherPaneColumnIndex == switcherPane.ColumnIndexOnProgramRow)
            {
                goOnAir();
                goTransportPlay();
                return;
            }

            if (preset.AutoPlayInTransitionType == AutoplayTransitionTypeEnum.Custom)
            {
                // A Custom in-transition saves the pane's current transition so goOnAir or
                // show-off can restore it later.
                _currentBackgroundTransitionIndex = switcherPane.SelectedTransitionIndex;
                switcherPane.SetAutoPlayTransition(PlayingPreset.AutoPlayInSelectedTransitionIndex);
            }
            else _currentBackgroundTransitionIndex = null;

            // Cut when asked for, or when the clip is shorter than twice the transition at current
            // speeds. Example: transition 2.0 s, all speeds 100, gives a 4.0 s threshold, so a 3.0
            // s clip cuts. From ToggleAutoPlay, AutoPlayInActivated is still false here, so the
            // replay factor is 1.0.
            var cut = preset.AutoPlayInTransitionType == AutoplayTransitionTypeEnum.Cut ||
                PlayingClip != null && PlayingClip.CalculatedDuration < switcherPane.BackgroundTransitionSpeed * 2 * (PlayingPreset.Speed / 100.0) * (AutoPlayInActivated ? PlayingPreset.ShowOnReplaySpeed / 100.0 : 1.0) * (PlayingClip.Speed / 100.0);

            if (cut && preset.AutoPlayInTransitionType != AutoplayTransitionTypeEnum.Cut)
                Config.NotificationSystem.Instance.AddMessage("Transition was skipped because it was too long for SHOW ON.", Config.PriorityLevel.High);

            // Unsubscribed before the automatic T-bar move, so that move cannot be taken as a
            // manual show-off.
            switcherPane.PropertyChanged -= switcherPane_PropertyChanged;
            // With an ME pane the source is named "V" plus the switcher index, otherwise this
            // channel's prefix. Only a non-cut transition gets the completion callback that polls
            // the T-bar.
            switcherPane.DoAutoPlay(onPGMPane != null ? "V" + preset.AutoPlaySwitcherIndex : ShortcutsPrefix, cut, cut ? null : () => Task.Run(() =>
            {
                var initialVal = switcherPane.TBarPosition; Thread.Sleep(100);
                int tillCount = 0;
                var lastVal = initialVal;
                bool start = false;
                // Polls every 100 ms and stops when the position returns to 0 after leaving it,
                // after more than 10 polls in a row equal to the first reading (about 1 s), or
                // when show-on is cancelled.
                while (AutoPlayInActivated)
                {
                    initialVal = switcherPane.TBarPosition;
                    if (!start) start = initialVal != 0;
                    else if (initialVal == 0) break;
                    if (lastVal == initialVal)
                    {
                        if (++tillCount > 10) break;
                    }
                    else
                    {
                        tillCount = 0;
                    }

                    if (!AutoPlayInActivated) break;
                    Thread.Sleep(100);
                }
                // A transition that ended at 0 brings the channel on air; any other ending cancels
                // show-on. Both happen on the UI thread.
                NetUtilities.InvokeIfNecessary(() => { if (AutoPlayInActivated && (initialVal == 0)) goOnAir(); else if (AutoPlayInActivated) AutoPlayInActivated = false; });
            }));

            // Playback starts immediately and runs while the transition is still moving.
            goTransportPlay();
            
        }

        void switcherPane_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A one-shot handler: the first TBarPosition change removes it and is treated as a
            // manual T-bar show-off.
            if (e.PropertyName != "TBarPosition") return;
            (sender as ISwitcherPane).PropertyChanged -= switcherPane_PropertyChanged;
            AutoPlayOut(true);
        }

        public void AutoPlayOut(bool manual_tbar = false)
        {
            ISwitcherPane onPGMPane;
            var switcherPane = GetShowOnSwitcherPane(out onPGMPane);
            if (switcherPane == null) return;
            // Removed first so the T-bar moves this method starts cannot call it again.
            switcherPane.PropertyChanged -= switcherPane_PropertyChanged;
            if ((PlayingPreset ?? CurrentPreset) == null) return;
            // Nothing to take off air unless show-on is active.
            if (!AutoPlayInActivated) return;

            // Set before the T-bar moves, so the finished-playing branch of the status handler can
            // tell show-off is in progress.
            AutoPlayOutActivated = true;

            // This column is on both rows, so no transition can take it off; only the switch-off
            // request is raised, and only while playing.
            if (ColumnIndex == switcherPane.ColumnIndexOnProgramRow && 
                ColumnIndex == switcherPane.ColumnIndexOnPreviewRow)
            {
                if (IsPlaying && DDRSwitchedOffMainRequested != null)
                    DDRSwitchedOffMainRequested(this, new EventArgs());

                return;
            }

            // A Custom out-transition saves the pane's transition only if nothing is saved yet,
            // then loads the out-transition.
            if (PlayingPreset.AutoPlayOutTransitionType == AutoplayTransitionTypeEnum.Custom)
            {
                if (_currentBackgroundTransitionIndex == null)
                    _currentBackgroundTransitionIndex = switcherPane.SelectedTransitionIndex;
                switcherPane.SetAutoPlayTransition(PlayingPreset.AutoPlayOutSelectedTransitionIndex);
            }

            bool movedOffAir = false;
            if (!manual_tbar)
            {
                // Off air at once when the T-bar is not at the top, the selected transition is 0,
                // a Cut is set, or the clip is shorter than twice the transition at current speeds
                // (same rule as AutoPlayIn).
                movedOffAir = !switcherPane.IsMainTBarAtTop || switcherPane.SelectedTransitionIndex == 0 || PlayingPreset.AutoPlayOutTransitionType == AutoplayTransitionTypeEnum.Cut || 
                PlayingClip != null && PlayingClip.CalculatedDuration < switcherPane.BackgroundTransitionSpeed * 2 * (PlayingPreset.Speed / 100.0) * (AutoPlayInActivated ? PlayingPreset.ShowOnReplaySpeed / 100.0 : 1.0) * (PlayingClip.Speed / 100.0);
                switcherPane.DoAutoPlay("", movedOffAir);
            }

            // An immediate switch clears both flags now; a manual T-bar or a running transition is
            // finished by the polling task below.
            if (movedOffAir && !manual_tbar)
            {
                if (IsPlaying && DDRSwitchedOffMainRequested != null)
                    DDRSwitchedOffMainRequested(this, null);
                AutoPlayInActivated = false;
                AutoPlayOutActivated = false;
                return;
            }

            Task.Run(() =>
            {
                var initialVal = switcherPane.TBarPosition; Thread.Sleep(100);
                int tillCount = 0;
                var lastVal = initialVal;
                bool start = false;
                // Unlike the show-on poll, lastVal follows the last change, so the loop ends when
                // the position returns to 0 after moving or after 11 identical readings in a row
                // (about 1.1 s).
                while (true)
                {
                   initialVal = switcherPane.TBarPosition;
                    if (!start) start = initialVal != 0;
                    else if (initialVal == 0) break;
                    if (lastVal == initialVal)
                    {
                        if (++tillCount > 10) break;
                    }
                    else
                    {
                        lastVal = initialVal;
                        tillCount = 0;
                    }

                    Thread.Sleep(100);
                }

                // The switch-off request is raised and both flags are cleared on the UI thread,
                // whatever the T-bar ended at.
                NetUtilities.InvokeIfNecessary(() =>
                {
                    if (DDRSwitchedOffMainRequested != null)
                        DDRSwitchedOffMainRequested(this, null);

                    AutoPlayInActivated = false;
                    AutoPlayOutActivated = false;
                });
            });
        }

        public void TransportPlay()
        {
            // A selected bound transition is previewed when nothing is playing or the playhead is
            // paused.
            if (CurrentPreset != null && CurrentPreset.SelectedClip != null && CurrentPreset.SelectedClip.IsBoundTransition)
            {
                if (PlayingClip == null || PlayingClip.IsPaused)
                {
                    PreviewTransition(CurrentPreset.SelectedClip);
                    return;
                }
            }

            if (PlayingClip == null)
            {
                var preset = PlayingPreset ?? CurrentPreset;
                var selClip = preset.SelectedClip;
                // With no selection, the first clip that is not a bound transition is played; an
                // empty preset leaves the method.
                if (selClip == null) selClip = preset.Clips.FirstOrDefault(x => !x.IsBoundTransition);
                var clip = selClip;
                if (clip != null)
                {
                    preset.PlayingClip = clip;

                    // In single-clip mode the one-clip playlist must be loaded before the seek can
                    // name this clip.
                    if (preset.SingleClipEnabled) preset.UpdatePlaylist(clip);

                    Seek(preset, preset.PlayingClip.ClipIn, true);
                }
                else return;
            }
            else
            {
                // Selection follows the playhead when the playing preset is on screen.
                if (PlayingPreset == CurrentPreset)
                    CurrentPreset.SelectedClip = PlayingPreset.PlayingClip;
                // Paused within 0.1 s of the out point (e.g. SafeClipOut 30.0 with CurrentTime
                // 29.95) and not in show-on: playback restarts from the first clip in playlist
                // mode, or from the clip's in point in single mode.
                if (PlayingPreset != null && PlayingPreset.PlayingClip != null && PlayingPreset.PlayingClip.IsPaused && PlayingPreset.CurrentTime >= PlayingPreset.PlayingClip.SafeClipOut - 0.1 && !AutoPlayInActivated)
                {
                    if (!PlayingPreset.SingleClipEnabled && PlayingPreset.PlayingClip != PlayingPreset.Clips[0])
                    {
                        PlayingPreset.PlayingClip = PlayingPreset.Clips[0];
                    }

                    Seek(PlayingPreset, PlayingPreset.PlayingClip.ClipIn, true);
                }
            }

            if (PlayingPreset != null && PlayingPreset.PlayingClip != null)
                Play(PlayingPreset.PlayingClip, false);
        }

        public void DoTransport(int seed)
        {
            // Shorthand: no forced pause and no transition skip.
            DoTransport(seed, false, false);
        }

        public void DoTransport(int seed, bool forcePause = false, bool transition = false, ClipModel index_clip = null)
        {
            if (this == null ||
                PlayingPreset == null ||
                PlayingPreset.Clips.Count <= 0) return;

            // Going back (-1) more than 3 s into a clip restarts it instead: ClipIn 5.0 with
            // CurrentTime 9.0 seeks to 5.0.
            if (PlayingClip != null && seed == -1 && PlayingPreset.CurrentTime > PlayingClip.ClipIn + 3)
            {
                // Restart current clip rather than going to previous

                bool ispaused = !forcePause && !PlayingClip.IsPaused;

                // The seek is muted, and playback resumes afterwards only if the clip was playing
                // and no pause was forced.
                NLESeek(PlayingClip, PlayingClip.ClipIn, true);

                if (ispaused) NLEResume(PlayingPreset.Speed, PlayingPreset.LoopEnabled);
                return;
            }

            // With transitions supported, a transition skip goes through Skip and the output's own
            // skip command; if Skip finds no target the index step below runs.
            if (SupportsTransiton && transition && Skip(seed)) return;

            int index;
            // The starting index is 0 with no playing clip or one that is no longer in the list;
            // index_clip, when present in the list, overrides the playing clip.
            if (PlayingPreset.PlayingClip == null)
            {
                index = 0;
            }
            else if (index_clip != null && PlayingPreset.Clips.Contains(index_clip))
            {
                index = PlayingPreset.Clips.IndexOf(index_clip);
            }
            else if (!PlayingPreset.Clips.Contains(PlayingPreset.PlayingClip))
            {
                index = 0;
            }
            else
            {
                index = PlayingPreset.Clips.IndexOf(PlayingPreset.PlayingClip);
            }

            ClipModel clip = null;
            bool minLooped = false;
            int ind = index;
            do
            {
                index += seed;
                // Wraps once below zero: from 0 with seed -1 the index becomes Min(Count - 1,
                // Count + 2) = Count - 1, the last clip; a second underflow stops the search.
                if (index < 0)
                {
                    if (minLooped) break;
                    minLooped = true;
                    index = Math.Min(PlayingPreset.Clips.Count - 1, PlayingPreset.Clips.Count - index + 1);
                }
                // Wraps forward: with 4 clips, index 3 + 1 becomes 0. Invalid clips are passed
                // over until a valid one is found or the search returns to the starting index.
                index %= PlayingPreset.Clips.Count;
                clip = PlayingPreset.Clips[index];
            } while (!clip.IsValid && index != ind);

            if (clip == null) return;

            var playing = IsPlaying;
            // A clip that is already selected is cued and re-seeked here; otherwise the selection
            // change alone is made before Play.
            if (PlayingPreset.SelectedClip == clip)
            {
                if (PlayingPreset.PlayingClip != clip)
                    Play(clip, true);
                Seek(PlayingPreset, clip.ClipIn, true);
            }
            else
            {
                PlayingPreset.SelectedClip = clip;
            }

            // Stays paused when a pause is forced, when nothing was playing before, or when the
            // preset had no playing clip.
            Play(clip, forcePause || PlayingPreset.PlayingClip == null || !playing);
        }

        public List<Angle> GetAngles(ClipModel clip)
        {
            var angles = new List<Angle>();
            // No path or no file on disk returns an empty list, so callers can always enumerate
            // the result.
            if (clip == null || string.IsNullOrEmpty(clip.Path) || !clip.FileExists) return angles;

            try
            {
                // Angles are read from a named stream on the clip file, falling back to a
                // ".Angles" file beside it.
                var anglesPath = AlternateStreams.GetWelledexStreamPath(clip.Path, "WELLEDEX_RecordedAngles");
                if (string.IsNullOrEmpty(anglesPath) && File.Exists(clip.Path + ".Angles")) anglesPath = clip.Path + ".Angles";

                if (!string.IsNullOrEmpty(anglesPath))
                {
                    try
                    {
                        using (var fs = API.NativeMethods.CreateFileStream(anglesPath, FileAccess.Read, FileMode.Open, FileShare.Read))
                        {
                            var bytes = new byte[fs.Length];
                            fs.Read(bytes, 0, bytes.Length);
                            var root = XElement.Parse(Encoding.UTF8.GetString(bytes));
                            // Any root element other than "angles" yields no angles.
                            if (root.Name != "angles") return angles;

                            var ordered = root.Elements("angle").OrderBy(ang =>
                            {
                                int angleIndex = 0;
                                // Angles without a parsable index attribute get 1000, so they are
                                // listed after indexed ones.
                                if (!ControlsHelper.TryGetValueFromAttribute<int>(ang, "index", out angleIndex)) return 1000;
                                return angleIndex;
                            });

                            foreach (var angle in ordered)
                            {
                                try
                                {
                                    // Missing title or filename attributes become empty strings;
                                    // an angle that throws is skipped without affecting the
                                    // others.
                                    angles.Add(new Angle(
                                        angle.Attribute("title") != null ? angle.Attribute("title").Value : "",
                                        angle.Attribute("filename") != null ? angle.Attribute("filename").Value : ""));
                                }
                                catch { }
                            }
                        }
                    }
                    catch { }
                }
            }
            catch { }

            return angles;
        }

        public void SelectAngle(ClipModel clip, string path)
        {
            // Position is kept only for the clip on output; for any other clip time stays null and
            // the callback only finishes the reload.
            double? time = PlayingClip != clip ? (double?)null : PlayingPreset.CurrentTime;
            double startTime = clip != null && PlayingClip == clip ? PlayingClip.StartTime : 0;
            bool playing = IsPlaying;

            clip.InfoLoaded = false;
            // Clearing InfoLoaded before switching the path makes the loader read the new file's
            // info, and NLESendList leaves the clip out until that completes.
            clip.Path = path;

            ClipInfoLoader.Instance.Add(new[] { clip }, () => NetUtilities.InvokeIfNecessary(() =>
            {
                if (!time.HasValue) return;

                UpdatePlaylist(PlayingPreset);
                if (startTime > 0 && PlayingPreset.PlayingClip != null && PlayingPreset.PlayingClip.StartTime > 0)
                    time = Math.Max(0, startTime - PlayingPreset.PlayingClip.StartTime + time.Value);

                Seek(PlayingPreset, time.Value, true);
                // Playback resumes only if it was running before the switch.
                if (playing) Play();
            }), DefaultStillDuration);
        }

        public void Play()
        {
            if (PlayingPreset == null || PlayingPreset.PlayingClip == null) return;

            Play(PlayingPreset.PlayingClip, false);
        }

        public void Play(ClipModel clip, bool? pause = null, bool ignoreIfPlaying = false, bool sameClipDrag = false, bool wasPlayingBeforeDragAndDrop = false)
        {
            var preset = PlayingPreset;
            // pause = null keeps the current play state; true and false force pause or play.
            this._playPressed = pause != null ? !pause.Value : IsPlaying;

            if (clip != null && !clip.IsBoundTransition)
            {
                // Non-transition clips must be valid, belong to the playing preset, and not be
                // interrupted when ignoreIfPlaying is set.
                if (!clip.IsValid || clip.IsTransition) return;
                if (clip.Preset != PlayingPreset) return;
                if (ignoreIfPlaying && PlayingClip != null && !PlayingClip.IsPaused) return;

                if (preset.PlayingClip == clip)
                {
                    if (this._playPressed)
                    {
                        // With looping on and show-on off, the resume is sent with the loop flag.
                        bool extendedPlay = !AutoPlayInActivated && preset.LoopEnabled;
                        if (!extendedPlay)
                        {
                            // Without the loop flag, a clip at or past its end is rewound first;
                            // ClipOut 0 means the full duration is the end.
                            if (clip.Preset.CurrentTime >= (clip.ClipOut == 0 ? clip.Duration : clip.ClipOut))
                            {
                                NLESeek(clip, true);
                            }
                        }

                        clip.ShouldPlay = true;

                        NLEResume(preset.Speed, extendedPlay);
                    }

                    // For the clip already on output only the resume is sent, unless a same-clip
                    // drag asks for the full re-cue below.
                    if (!sameClipDrag)
                    {
                        return;
                    }
                }
            }

            // Starting another clip ends auto-play and show-on; the AutoPlayInActivated setter
            // pauses and restores the switcher transition if show-on was active.
            IsAutoPlaying = false;
            AutoPlayInActivated = false;

            if (IsPlaying)
            {
                // HLC keeps playing through a clip change unless a pause was asked for; NLE always
                // pauses first.
                if (!IsHlcPlayback || pause == true)
                {
                    NLEPause();
                }
            }

            ClipModel nextClip = null;

            if (preset != null)
            {
                if (preset.Clips != null)
                {
                    var ind = preset.Clips.IndexOf(clip);
                    // A bound transition is played by cueing the clip before it; nextClip keeps
                    // the transition to compute the pre-roll point.
                    if (clip != null && ind > 0 && ind - 1 < preset.Clips.Count)
                    {
                        if (clip.IsBoundTransition)
                        {
                            nextClip = clip;
                            clip = preset.Clips[ind - 1];
                        }
                    }
                }
            }

            if (clip != null)
            {
                // Single-clip mode loads a one-clip list first, so the seek below names a clip
                // present in what was just sent.
                if (clip.Preset.SingleClipEnabled) NLESendList(preset, clip);

                if (nextClip != null)
                {
                    // Pre-roll before the transition: SafeClipOut 20.0 and a 2.0 s transition seek
                    // to 20 − 1 − 1 = 18.0.
                    NLESeek(clip, clip.SafeClipOut - nextClip.TransitionCalculatedDuration / 2.0 - 1.0, true);
                }
                else
                {
                    // After a drag that was playing, the current position is kept; otherwise
                    // playback starts at the in point.
                    NLESeek(clip, wasPlayingBeforeDragAndDrop ? PlayingPreset.CurrentTime : clip.ClipIn, true);
                }

                if (this._playPressed)
                {
                    NLEResume(preset.Speed, preset.LoopEnabled);
                }
            }
        }

        public void PreviewTransition(ClipModel item)
        {
            if (item == null || !item.IsBoundTransition) return;

            var index = CurrentPreset.Clips.IndexOf(item);
            // A transition at index 0 has no clip before it and cannot be previewed.
            if (index < 1) return;

            var hasItemAfter = false;
            for (var i = index + 1; i < CurrentPreset.Clips.Count; i++)
            {
                if (CurrentPreset.Clips[i].IsValid && !CurrentPreset.Clips[i].IsTransition)
                {
                    hasItemAfter = true;
                    break;
                }
            }
            // Without a playable clip after the transition, the clip before it is played instead.
            if (!hasItemAfter)
            {
                this.Play(CurrentPreset.Clips[index - 1], false);
                return;
            }

            NLEPause();

            var clip = CurrentPreset.Clips[index - 1];

            // Single and loop modes load a dedicated two-segment preview list; playlist mode seeks
            // into the normal list just before the transition.
            if (CurrentPreset.SingleClipEnabled || CurrentPreset.LoopEnabled)
            {
                PreviewingTransition = true;
                NLESendList(item.Preset, item);
                NLESeek(clip, true);
            }
            else
            {
                NLESeek(clip, clip.SafeClipOut - item.TransitionCalculatedDuration / 2.0 - 1.0, true);
            }

            // Always resumes at 100%; while PreviewingTransition is set, NLEResume sends loop="0"
            // whatever the preset says.
            NLEResume(100, CurrentPreset.LoopEnabled);
        }

        public void EndPreviewTransition()
        {
            // Called when a preview finishes; restores the normal list and cues the playing or
            // selected clip, paused.
            NLEPause();

            PreviewingTransition = false;

            if (PlayingPreset == null) PlayingPreset = CurrentPreset;
            UpdatePlaylist(PlayingPreset);
            Play(PlayingPreset.PlayingClip ?? PlayingPreset.SelectedClip, true);
        }

        public void UpdatePlaylistSettings(PresetModel preset)
        {
            // Settings for presets that are not playing are applied when they become the playing
            // preset.
            if (preset != this.PlayingPreset)
                return;

            // Speed 0 (a pause) is sent when there is no playing clip or it is paused and not
            // marked ShouldPlay; otherwise the preset's speed, with its loop flag.
            this.NLEResume(preset.PlayingClip == null || (preset.PlayingClip.IsPaused && !preset.PlayingClip.ShouldPlay) ? 0 : preset.Speed, preset.LoopEnabled);
        }

        public void UpdatePlaylist(PresetModel preset, IEnumerable<ClipModel> clips)
        {
            if (preset != this.PlayingPreset || preset == null)
                return;

            // The clips argument is not used; the whole list is sent with no focus clip.
            NLESendList(preset, null);
        }

        public void UpdatePlaylist(PresetModel preset)
        {
            if (preset != this.PlayingPreset || preset == null)
                return;

            // The focus clip is the requested clip when one is pending, otherwise the playing
            // clip.
            NLESendList(preset, preset.RequestedPlayingClip ?? preset.PlayingClip);
        }

        public void Seek(PresetModel preset, double time, bool mute)
        {
            // Seeks only within the playing preset and only when it has a playing clip.
            if (preset != PlayingPreset || preset == null || preset.PlayingClip == null) return;

            // A seek always ends extended play.
            IsPerformingExtendedPlay = false;

            NLESeek(preset.PlayingClip, time, mute);
        }

        public void Pause()
        {
            _playPressed = false;
            IsPerformingExtendedPlay = false;

            NLEPause();
        }

        public void Jump(double seconds, bool noclipped = false)
        {
            // If playback is backwards and will exceed negative time when performed, jump to 0 instead of using the seconds param
            if (noclipped && PlayingPreset != null && seconds < 0 && PlayingPreset.CurrentTime + seconds < 0)
            {
                // Backward jumps with noclipped are limited at zero: CurrentTime 3.0 with seconds
                // -5 becomes -3.0; at time 0 nothing is sent.
                if (PlayingPreset.CurrentTime > 0)
                    seconds = -PlayingPreset.CurrentTime;
                else
                    return;
            }

            NLEJump(seconds, noclipped);
            // Macros receive the jump amount that was actually sent.
            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(this.ShortcutsPrefix + "_scrub_to_time_from_beginning", seconds);
        }

        public void Shuttle(double speed)
        {
            if (PlayingPreset == null || PlayingPreset.PlayingClip == null) return;

            // A non-zero speed is sent as given (NLEResume truncates it and snaps 95–105 to 100);
            // speed 0 resumes normal play if play was pressed, otherwise pauses.
            if (speed != 0)
                NLEResume(speed, PlayingPreset.LoopEnabled);
            else if (_playPressed)
                NLEResume(PlayingPreset.Speed, PlayingPreset.LoopEnabled);
            else
                NLEPause();
        }

        internal void SendBlack()
        {
            if (IsHlcPlayback)
            {
                // HLC clears the player's file; NLE sends the black playlist described below.
                SendHlcCommand(HlcCommandType.SetClip, (ClipModel)null);
            }
            else
            {
                RequestedPlayingClip = null;
                // The segment id 99999999 is one the status handler never matches to a clip, so
                // the playing clip becomes null once black is reported.
                NLESend("<playlist id=\"99999999\" output_idx=\"" + this.DDRIndex + "\"><segment id=\"99999999\" path=\"black\" in=\"0\" out=\"0.001\" /></playlist>"); // Forces HLC to black
            }
        }

        public bool Skip(int seed)
        {
            if (PlayingPreset == null || PlayingClip == null) return false;

            int curIndex = PlayingPreset.Clips.IndexOf(PlayingClip);
            // The target is the playing clip's display index plus seed, and direction is +1 or -1.
            int desIndex = PlayingClip.DisplayIndex + seed;
            int direction = Math.Abs(seed) / seed;

            int ind = 0;
            // Counts valid clips, passing over bound transitions, until the target display index
            // is reached. Example: display index 2 and seed 2 target 4; passing a transition, then
            // clips with display indices 3 and 4, gives 2 steps.
            while (true)
            {
                curIndex += direction;
                if (curIndex < 0 || curIndex >= PlayingPreset.Clips.Count) break;
                if (PlayingPreset.Clips[curIndex].IsBoundTransition || !PlayingPreset.Clips[curIndex].IsValid) continue;
                ind++;
                if (PlayingPreset.Clips[curIndex].DisplayIndex == desIndex) break;
            }

            // The first step left the list, so false tells DoTransport to fall back to its own
            // stepping.
            if (ind <= 0) return false;

            // If the end of the list is reached before the target, the skip moves by the number of
            // valid clips found.
            NLESkip(ind * direction);

            return true;
        }

        public void NLEUpdateDatalink()
        {
            if (_nle_server != null) _nle_server.UpdateDataLink_CurrentlyPlaying();
        }

        private void NLESendList(PresetModel preset, ClipModel clip = null, bool forceSingle = false)
        {
            // Adds one segment for a clip that is valid, loaded and present on disk; times are
            // offset by the file's StartTime and volumes are sent in dB.
            void addItemToPlaylist(XElement playlistElement, ClipModel item, ClipModel transition, double clipin, double clipout)
            {
                if (item == null || !item.IsValid || !item.InfoLoaded || !item.FileExists) return;

                // For idle clip files, zero-length sidecar files with these extensions are deleted
                // before the segment is built; delete failures are ignored.
                if (item.Type == ShortcutType.Clips && !String.IsNullOrEmpty(item.Path) && !item.IsPlaying && !item.IsRecording && !item.IsTranscoding)
                {
                    foreach (var extension in new string [] { ".preview", ":VideoIndex2", ".VideoIndex2", ":ndi", ".ndi"})
                    {
                        try
                        {
                            _fullPathToEmptyFile.Append(item.Path).Append(extension);
                            if (File.Exists(_fullPathToEmptyFile.ToString()) && new FileInfo(_fullPathToEmptyFile.ToString()).Length == 0)
                            {
                                File.Delete(_fullPathToEmptyFile.ToString());
                            }
                        }
                        catch { }
                        _fullPathToEmptyFile.Length = 0;
                    }
                }

                // Offsets: StartTime 3600, clipin 2 and clipout 10 give in 3602 and out 3610. The
                // level is the clip level plus any recorded level, both in dB, and is sent as
                // front and rear volume.
                var segment = new XElement("segment",
                    new XAttribute("id", item.Id),
                    new XAttribute("path", item.Path ?? ""),
                    new XAttribute("spd_percent", item.Speed),
                    new XAttribute("trans_dur", transition == null || String.IsNullOrEmpty(transition.Path) ? 0.0 : transition.TransitionCalculatedDuration),
                    new XAttribute("trans_path", transition == null || String.IsNullOrEmpty(transition.Path) ? "" : transition.Path),
                    new XAttribute("audfx", transition == null || String.IsNullOrEmpty(transition.TransitionAudioPath) ? "" : transition.TransitionAudioPath),
                    new XAttribute("rev_audfx", transition == null || String.IsNullOrEmpty(transition.TransitionRevAudioPath) ? "" : transition.TransitionRevAudioPath),
                    new XAttribute("audfx_vol", transition == null ? 0 : AudioUtilities.RatioToDB(transition.AudioLevel)),
                    new XAttribute("front_volume", AudioUtilities.RatioToDB(item.AudioLevel) + (item.RecordedAudioLevel.HasValue ? AudioUtilities.RatioToDB(item.RecordedAudioLevel.Value) : 0)),
                    new XAttribute("rear_volume", AudioUtilities.RatioToDB(item.AudioLevel) + (item.RecordedAudioLevel.HasValue ? AudioUtilities.RatioToDB(item.RecordedAudioLevel.Value) : 0)),
                    new XAttribute("in", item.StartTime + clipin),
                    new XAttribute("out", item.StartTime + (clipout)),
                    new XAttribute("render_start", 0)
                );

                // Pan, tilt and zoom keyframes become a ptz child with one keyframe per entry.
                if (item.HasKeyframes)
                {
                    var ptz_keys = new XElement("ptz");
                    item.Keyframes.ForEach((k) => {
                        var ptz_keyframe = new XElement("keyframe",
                                    new XAttribute("pan", k.Pan),
                                    new XAttribute("zoom", k.Zoom),
                                    new XAttribute("tilt", k.Tilt),
                                    new XAttribute("time", (k.RealTimecode))
                                 );
                        ptz_keys.Add(ptz_keyframe);
                    });

                    segment.Add(ptz_keys);
                }

                playlistElement.Add(segment);
            }

            // A preset still loading is never sent; the info callback triggers the resend.
            if (preset == null || preset.Loading) return;

            if (IsHlcPlayback)
            {
                if (clip == null) clip = (preset ?? PlayingPreset ?? CurrentPreset).SelectedClip;
                // HLC plays only the given or selected clip; a clip not in this preset clears the
                // player.
                if (clip != null && !preset.Clips.Contains(clip)) clip = null;
                SendHlcCommand(HlcCommandType.SetClip, clip);
                return; // Note: We always only play the current clip
            }

            // Cleared first; only the single-clip branch at the end sets it again.
            preset.RequestedPlayingClip = null;

            if (SupportsTransiton && PreviewingTransition)
            {
                if (clip != null && clip.IsBoundTransition)
                {
                    // The preview covers the end of the previous clip through the transition:
                    // SafeClipOut 20.0 and a 2.0 s transition send 18.0–20.0, then the next clip
                    // from ClipIn for half the transition. A transition with no duration sends
                    // nothing.
                    if (clip.Duration <= 0) return;

                    var index = preset.Clips.IndexOf(clip);
                    if (index < 1) return;

                    var root = new XElement("playlist_update",
                        new XAttribute("id", (DDRIndex + 1)),
                        new XAttribute("output_idx", DDRIndex)
                    );

                    var clip1 = preset.Clips[index - 1];
                    addItemToPlaylist(root, clip1, clip, Math.Max(0, clip1.SafeClipOut - clip.TransitionCalculatedDuration / 2.0 - 1.0), clip1.SafeClipOut);
                    // The next clip is the following entry or, in playlist mode, the first clip
                    // (wrap). Single mode, or a transition right after the first clip, stops at
                    // the end: with [A, T], previewing T sends nothing.
                    int? ind = index + 1 < preset.Clips.Count ? (int?)(index + 1) : (preset.SingleClipEnabled || index - 1 <= 0) ? (int?)null : 0;
                    if (ind != null)
                    {
                        var clip2 = preset.Clips[ind.Value];
                        addItemToPlaylist(root, clip2, null, clip2.ClipIn, clip2.ClipIn + clip.TransitionCalculatedDuration / 2.0);
                    }
                    else return;
                    NLESend(root.ToString());
                }
                return;
            }

            if (SupportsTransiton)
            {
                if (SkippingInSingleMode != null)
                {
                    var skipCount = SkippingInSingleMode.Value;
                    // Walks Abs(skipCount) non-transition entries from the current clip. Example:
                    // [A, T1, B, T2, C] with B current and +1 passes T2 and stops at C.
                    var ind = clip == null ? -1 : preset.Clips.IndexOf(clip);
                    var ind2 = ind;
                    int counter = 0;
                    do
                    {
                        ind2 += skipCount > 0 ? 1 : -1;
                        if (ind2 < 0 || ind2 >= preset.Clips.Count) break;
                        if (!preset.Clips[ind2].IsTransition) ++counter;
                    } while (counter < Math.Abs(skipCount));

                    // Running off either end leaves the target null; the pending skip is then
                    // dropped without sending anything.
                    SkippingInSingleModeClip = counter >= Math.Abs(skipCount) ? preset.Clips[ind2] : null;

                    if (SkippingInSingleModeClip != null)
                    {
                        // The transition is the one next to the current clip in the skip
                        // direction, else the one next to the target.
                        ClipModel transition = skipCount > 0 ? ((ind + 1 < preset.Clips.Count) && preset.Clips[ind + 1].IsTransition ? preset.Clips[ind + 1] : ((ind2 > 0 && ind2 <= preset.Clips.Count) && preset.Clips[ind2 - 1].IsTransition ? preset.Clips[ind2 - 1] : null)) : ((ind > 0 && ind <= preset.Clips.Count) && preset.Clips[ind - 1].IsTransition ? preset.Clips[ind - 1] : ((ind2 + 1 < preset.Clips.Count) && preset.Clips[ind2 + 1].IsTransition ? preset.Clips[ind2 + 1] : null));

                        var root = new XElement("playlist_update",
                            new XAttribute("id", (DDRIndex + 1)),
                            new XAttribute("output_idx", DDRIndex)
                        );

                        // Segments are sent in play order: a backward skip puts the target first,
                        // a forward skip puts it after the current clip.
                        if (skipCount < 0) addItemToPlaylist(root, SkippingInSingleModeClip, transition, SkippingInSingleModeClip.ClipIn, SkippingInSingleModeClip.SafeClipOut);
                        if (clip != null) addItemToPlaylist(root, clip, transition, clip.ClipIn, clip.SafeClipOut);
                        if (skipCount > 0) addItemToPlaylist(root, SkippingInSingleModeClip, null, SkippingInSingleModeClip.ClipIn, SkippingInSingleModeClip.SafeClipOut);

                        // Marks the list so the transition applies on every skip.
                        root.Add(new XAttribute("fx_every_skip", true));

                        NLESend(root.ToString());
                        return;
                    }
                    else
                    {
                        SkippingInSingleMode = null;
                        return;
                    }
                }
            }

            // Single or forceSingle sends only the given clip (or the selection) if it belongs to
            // the preset, or nothing; playlist mode sends every clip.
            var clips = forceSingle || preset.SingleClipEnabled ? ((clip ?? preset.SelectedClip) != null && preset.Clips.Contains(clip ?? preset.SelectedClip) ? new[] { clip ?? preset.SelectedClip } : new ClipModel[0]) : (IEnumerable<ClipModel>)preset.Clips;
            var clips2 = clips.ToArray();

            if (clips2.Length > 0)
            {
                ClipModel lastClip = null;

                // In playlist mode without looping, the last valid clip plays to its full out
                // point, since no transition follows it.
                if (!forceSingle && !preset.SingleClipEnabled && !preset.LoopEnabled)
                {
                    for (int i = clips2.Length - 1; i >= 0; i--)
                    {
                        if (!clips2[i].IsTransition && clips2[i].IsValid)
                        {
                            lastClip = clips2[i];
                            break;
                        }
                    }
                }

                ClipModel prevClip = null;

                var root = new XElement("playlist_update",
                    new XAttribute("id", (DDRIndex + 1)),
                    new XAttribute("output_idx", DDRIndex)
                );

                for (int i = 0; i < clips2.Length; i++)
                {
                    var item = clips2[i];
                    if (!item.IsValid || !item.InfoLoaded) continue;

                    // A transition entry directly after a clip cross-fades it: with a 2.0 s
                    // transition, a clip of duration 30 ends at min(SafeClipOut, 29.0), and the
                    // clip after the transition starts at max(ClipIn, 1.0).
                    var transition = SupportsTransiton && (i + 1 < clips2.Length) && clips2[i + 1].Type == ShortcutType.Transitions ? clips2[i + 1] : null;
                    var clipin = prevClip == null ? item.ClipIn : Math.Max(item.ClipIn, prevClip.TransitionCalculatedDuration / 2.0);
                    var clipout = transition == null || item == lastClip ? item.SafeClipOut : Math.Min(item.SafeClipOut, item.Duration - transition.TransitionCalculatedDuration / 2.0);

                    // In extended single play the out point is the full duration minus half of any
                    // transition.
                    if (preset.SingleClipEnabled && IsPerformingExtendedPlay)
                    {
                        clipout = item.Duration - (transition == null ? 0.0 : transition.TransitionCalculatedDuration / 2.0);
                    }

                    addItemToPlaylist(root, item, transition, clipin, clipout);

                    // prevClip holds the transition chosen on the last processed entry, which sets
                    // the in point of the next entry.
                    prevClip = transition;
                }

                if (SkipTransitionEnabled) // If we are only playing one clip, or skipping due to playback scrubbing then these transitions will be ignored by playback so don't add the attribute.
                    root.Add(new XAttribute("fx_every_skip", true));

                // In single mode the clip becomes RequestedPlayingClip unless it already plays;
                // the status handler clears it when the output reports it.
                if (preset.SingleClipEnabled)
                {
                    if (PlayingClip == null || clip != PlayingClip)
                        preset.RequestedPlayingClip = clip;
                }
                
                NLESend(root.ToString());
            }
            else
            {
                if (IsHlcPlayback)
                {
                    SendHlcCommand(HlcCommandType.SetClip, (ClipModel)null);
                    return;
                }
                else
                {
                    RequestedPlayingClip = null;
                    // The black segment id is ignored by the status handler, so the output reports
                    // no playing clip afterwards.
                    NLESend("<playlist id=\"99999999\" output_idx=\"" + this.DDRIndex + "\"><segment id=\"99999999\" path=\"black\" in=\"0\" out=\"0.001\" /></playlist>"); // Forces HLC to black
                }

                preset.PlayingClip = null;
                // All preset times are zeroed so the displays show nothing is loaded.
                preset.CurrentTime = preset.CurrentEmbeddedTime = preset.ProjectTime = preset.ProjectDuration = 0;
            }
        }

        public void NLESendVideoDelay(double video_delay)
        {
            if (IsHlcPlayback) return;
            // The setter stores the delay and sends a delay message; HLC ignores delays.
            VideoDelay = video_delay;
        }

        public void NLESendAudioDelay(double audio_delay)
        {
            if (IsHlcPlayback) return;
            AudioDelay = audio_delay;
        }

        private void NLESeek(ClipModel clip, bool mute)
        {
            // Seeks to the clip's in point.
            NLESeek(clip, clip.ClipIn, mute);
        }

        private void NLESeek(ClipModel clip, double time, bool mute)
        {
            if (IsHlcPlayback)
            {
                if (_player == null) return;
                // HLC can only re-cue to the start: any non-zero time is ignored and time 0
                // re-cues.
                if (time != 0) return;

                SendHlcCommand(HlcCommandType.Recue);
                return;
            }

            if (clip == null) return;
            if (clip.Preset.Loading) return;

            // Seek time is the file position: StartTime 3600 and time 5 send local_seek_time 3605
            // for the clip's Id.
            var command = string.Format("<playback_update local_playback=\"0\" local_seek_id=\"{1}\" is_muted=\"{3}\" local_seek_time=\"{2}\" output_idx=\"{0}\" />", this.DDRIndex, clip.Id, clip.StartTime + time, mute ? 1 : 0);

            // Recorded so show-on can wait until the output reports this clip.
            RequestedPlayingClip = clip;

            NLESend(command);

            // The current clip's end macro is suppressed, since a seek is not a natural end.
            if (_nle_server != null) _nle_server.SkipEndMacroTrigger();
        }

        private void NLESkip(int seed)
        {
            if (IsHlcPlayback) return; // HLC does not support skipping forward / backward

            if (seed == 0) return;

            // In single-clip mode the skip is done by loading a two-clip list and skipping once:
            // seed 3 stores 3 for NLESendList and sends skip 1.
            if (PlayingPreset != null && PlayingPreset.SingleClipEnabled)
            {
                SkippingInSingleMode = seed;

                NLESendList(PlayingPreset, PlayingClip);

                seed = seed > 0 ? 1 : -1;
            }

            RequestedPlayingClip = null;

            NLESend(string.Format("<playback_update skip=\"{1}\" output_idx=\"{0}\" />", this.DDRIndex, seed));

            _nle_server.SkipEndMacroTrigger();
        }

        public void NLEJump(double seconds, bool noclipped)
        {
            if (IsHlcPlayback) return; // HLC does not support skipping forward / backward

            if (PlayingPreset == null || PlayingPreset.Loading) return;

            // A jump sends speed 0, so the output stays paused afterwards; local_playback carries
            // noclipped.
            NLESend(string.Format("<playback_update local_playback=\"{2}\" speed_factor_num=\"0\" speed_factor_den=\"1\" output_idx=\"{0}\" jump_delta=\"{1}\"/>", this.DDRIndex, seconds, noclipped ? 1 : 0));
        }

        public void NLEPause()
        {
            NLEPause(false);
        }

        private void NLEPause(bool shuttle)
        {
            if (IsHlcPlayback)
            {
                SendHlcCommand(HlcCommandType.Pause);
                return;
            }

            if (PlayingPreset == null || PlayingPreset.Loading) return;

            // Sent with cancel_timer false so a pause does not dispose the title timer, whose
            // callback itself calls NLEPause.
            NLESend(string.Format("<playback_update local_playback=\"{1}\" speed_factor_num=\"0\" speed_factor_den=\"1\" output_idx=\"{0}\" />", this.DDRIndex, shuttle ? 1 : 0), false);
        }

        private void NLEResume(double speed, bool loop)
        {
            NLEResume(speed, loop, false);
        }

        private void NLEResume(double speed, bool loop, bool shuttle)
        {
            if (!HasPlayback) return;

            if (IsHlcPlayback)
            {
                // HLC sets looping only when recording file info is available, then resumes for
                // any non-zero speed and pauses for 0.
                if (RecordingFileInfo.Available)
                {
                    SendHlcCommand(HlcCommandType.Loop, loop);
                }

                if (speed != 0) { SendHlcCommand(HlcCommandType.Resume); }
                else SendHlcCommand(HlcCommandType.Pause);

                return;
            }

            if (PlayingPreset == null || PlayingPreset.Loading)
                return;

            // Truncated to a whole percentage: 97.6 becomes 97.
            speed = (int)speed;

            if (speed == 0)
            {
                NLESend(string.Format("<playback_update local_playback=\"{1}\" speed_factor_num=\"0\" speed_factor_den=\"1\" output_idx=\"{0}\" />", this.DDRIndex, shuttle ? 1 : 0));
                return;
            }

            // Show-on scales playback: speed 100 with ShowOnReplaySpeed 50 becomes 50.
            if (PlayingPreset != null && AutoPlayInActivated)
                speed *= (PlayingPreset.ShowOnReplaySpeed / 100.0);

            // Speeds from 95 to 105 are snapped to normal speed, so 97 is sent as 100.
            if (speed >= 95 && speed <= 105 )
                speed = 100;

            // Sent as the fraction speed/100; loop is 0 when looping is off or a transition is
            // being previewed.
            var command = string.Format("<playback_update local_playback=\"{4}\" speed_factor_num=\"{1}\" speed_factor_den=\"{2}\" output_idx=\"{0}\" loop=\"{3}\"/>", this.DDRIndex, (int)speed, 100, !loop || this.PreviewingTransition ? 0 : 1, shuttle ? 1 : 0);
            NLESend(command);
        }

        private void NLESend(string xml, bool cancel_timer = true)
        {
            // Messages are dropped, not queued, while LockNLE is held or no server exists.
            if (_lockCount > 0 || _nle_server == null) return;
            // Any message except a pause cancels the title timer, so a running title timer stops
            // on the next transport command.
            if (cancel_timer) _nle_server.CancelTitleTimer();
            new Xml(xml).Send(_nle_dest_name);
        }

        #region Send

        private void SetupNLE()
        {
            // Disposing the old server waits for its queue thread to exit before the new one
            // starts.
            _nle_server?.Dispose();
            // A reply server is created only for NLE playback; HLC status reaches the new instance
            // through HlcUpdateNLE.
            _nle_server = new NLEServer(this, !IsHlcPlayback);
        }

        public void UpdateTitleKeys()
        {
            if (_nle_server == null) return;
            _nle_server.UpdateTitleKeys();
        }

        /// <summary>
        /// Receives playback status, queues it, and applies it on the UI thread to the model:
        /// playing clip, times, macro on/off events, data link values, timecode reports, and a
        /// title timer that re-sends pause when data link keys used by a playing title change.
        /// </summary>
        private class NLEServer : CommunicationsServerInterface
        {
            #region Data members

            private Server m_server;
            private DDRModel _model;
            /// <summary>
            /// The clip last reported on output; SendTimecodeUpdate and SkipEndMacroTrigger work
            /// from it.
            /// </summary>
            private ClipModel _lastPlayingClip;
            private bool _dataLinkInitialized;
            /// <summary>
            /// _startEventFired and _endEventClip pair start and end macros: the end macro for
            /// _endEventClip is deferred until a different clip has played 0.5 s.
            /// </summary>
            private bool _startEventFired;
            private ClipModel _endEventClip;
            /// <summary>
            /// Id of a clip whose end macro must not fire because the playhead left it through a
            /// seek or skip.
            /// </summary>
            private int? _skipEndMacroTriggerClipId;

            /// <summary>
            /// Last play state sent to the Stop/Play shortcut states; a change triggers an update.
            /// </summary>
            private bool _playing;

            /// <summary>
            /// File id of the previous status message; head-change waiters are signalled only when
            /// it changes.
            /// </summary>
            private int _lastPlayheadId = -1;

            private const int MAX_QUEUE_SIZE = 10;

            /// <summary>
            /// FIFO of parsed status messages; ProcessXml merges entries before the queue thread
            /// reads them.
            /// </summary>
            private List<XElement> _processXml = new List<XElement>();
            private AutoResetEvent _queueEvent = new AutoResetEvent(false);
            private Thread _processXmlThread;
            private bool _exited;
            private string _last_speed_num;

            private Timer _updateTitleTimer;
            /// <summary>
            /// Boxed value used as the lock for the title timer, its keys and _titleHasUpdated.
            /// </summary>
            private object _titleTimerLock = 1;
            private List<string> _titleKeys;
            private bool _titleHasUpdated;

            #endregion

            #region Constructors

            public NLEServer(DDRModel model, bool nle_server)
            {
                _model = model;

                if (nle_server)
                    m_server = new Server(String.Format(_nle_global_response_name, model.DDRIndex), this);

                // A data link change flags a title update when its key matches one of the playing
                // title's keys, ignoring case.
                DataLinkStateData.GetDataLinkStateData().AttachToDataLinkAllKeysChange((sender, e) =>
                {
                    // Update title if it has keys
                    lock (_titleTimerLock)
                    {
                        if (_titleKeys == null || _titleKeys.Count < 1) return;
                        if (_titleKeys.Any(key => String.Compare(e.Key, key, true) == 0))
                        {
                            _titleHasUpdated = true;
                        }
                    }
                });

                // When the dispatcher shuts down, the queue thread is woken so it sees _exited and
                // ends.
                Application.Current.Dispatcher.ShutdownFinished += (c, d) =>
                {
                    _exited = true;
                    _queueEvent.Set();
                };

                _processXmlThread = new Thread(ProcessThread);
                // Below-normal priority; the thread only dequeues, while the work is posted to the
                // UI thread.
                _processXmlThread.Priority = ThreadPriority.BelowNormal;
                _processXmlThread.Start();
            }

            #endregion

            #region Data destructor

            protected override void Dispose(bool disposing)
            {
                lock (_processXml)
                {
                    // The "exit" element is queued behind existing messages, so earlier status is
                    // still processed before the thread stops.
                    _processXml.Add(new XElement("exit"));
                }
                _queueEvent.Set();
                // Blocks until the queue thread has returned.
                _processXmlThread.Join();

                base.Dispose(disposing);
            }

            #endregion

            #region Functions

            public void UpdateTitleKeys()
            {
                // Refreshes the key list only while a title is playing.
                if (_model.PlayingPreset.PlayingClip == null || !_model.PlayingPreset.PlayingClip.IsTitle) return;
                lock (_titleTimerLock)
                {
                    _titleKeys = DDRModel.RetrieveTitleKeys(_model.PlayingPreset.PlayingClip.Path);
                }
            }

            public override void ProcessXml(Xml p_msg)
            {
                // Replies from the Server are parsed here and passed to the queueing overload.
                var xml = XElement.Parse(p_msg.GetDataString());
                ProcessXml(xml);
            }

            private void ProcessThread()
            {
                // The thread runs with en-US culture, so numbers formatted on it use '.' as
                // decimal separator.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US", false);
                while (!_exited)
                {
                    try
                    {
                        XElement xml = null;
                        lock (_processXml)
                        {
                            if (_processXml.Count > 0)
                            {
                                xml = _processXml[0];
                                _processXml.RemoveAt(0);
                            }
                        }

                        // An empty queue blocks on the event; the message handler, Dispose and
                        // dispatcher shutdown set it.
                        if (xml == null)
                        {
                            _queueEvent.WaitOne();
                            continue;
                        }
                        if (xml.Name == "exit") break;
                        // Each message is posted to the UI thread; errors are logged and the loop
                        // continues.
                        ReallyProcessXml(xml);
                    }
                    catch(OperationCanceledException)
                    {
                        // ignore
                    }
                    catch (Exception e)
                    {
                        ExceptionLogger.LogException(e);
                    }
                }
            }

            public void ReallyProcessXml(XElement xml)
            {
                // Posted asynchronously, so posts run in queue order but after this thread has
                // moved on.
                NetUtilities.BeginInvokeIfNecessary(() =>
                {
                    // Status is ignored while no preset is playing.
                    if (_model.PlayingPreset == null) return;

                    ClipModel newplatingClip = null;
                    bool wasPaused = true;

                    var prevPlayingClip = _lastPlayingClip;

                    AutoResetEvent[] eventsToSet;
                    // Head-change waiters are taken under the lock and cleared only when they are
                    // signalled. They are signalled only when the playhead's file id differs from
                    // the previous message's, so each waiter fires at most once per registration.
                    lock (_model.m_headEventLock)
                    {
                        eventsToSet = _model.m_headEvents.ToArray();
                        if (xml.Attribute("file_id") != null && _lastPlayheadId != (int)xml.Attribute("file_id"))
                            _model.m_headEvents.Clear();
                    }

                    if (xml.Attribute("file_id") != null)
                    {
                        var fileId = (int)xml.Attribute("file_id");
                        if (_lastPlayheadId != fileId)
                        {
                            foreach (var ev in eventsToSet) ev.Set();
                        }
                        _lastPlayheadId = fileId;

                        if (fileId != 99999999 && fileId != 99999998 /* 99999999 is "HLC is Clipping" from HLC for a Still image file*/)
                        {
                            // The current playing clip is kept if it has used this id; otherwise
                            // the clip with that Id is looked up, and an unknown id gives no
                            // playing clip.
                            newplatingClip = _model.PlayingPreset.PlayingClip;
                            if (newplatingClip == null || !newplatingClip.UsedIds.Any(x => x == fileId))
                                newplatingClip = _model.PlayingPreset.Clips.FirstOrDefault(clip => clip.Id == fileId);

                            _model.PlayingPreset.PlayingClip = newplatingClip;

                            if (newplatingClip != null)
                            {
                                wasPaused = newplatingClip.IsPaused;

                                // Paused when speed_num is missing or zero.
                                newplatingClip.IsPaused = xml.Attribute("speed_num") == null || FixedConvert.ToDouble(xml.Attribute("speed_num").Value) == 0;
                            }
                        }
                    }

                    // Handles a change of playhead: ends auto-play, fires the previous clip's end
                    // macro if it was playing and within 0.2 s of its out point, then updates data
                    // link, events, playlist XML and the run log.
                    if (prevPlayingClip != (newplatingClip))
                    {
                        _model.IsAutoPlaying = false;

                        if (prevPlayingClip != null)
                        {
                            bool wasPausedBeforeChange = prevPlayingClip.IsPaused;
                            prevPlayingClip.IsPlaying = false;
                            prevPlayingClip.IsPaused = true;
                            if (!wasPausedBeforeChange)
                            {
                                if (_model.PlayingPreset.CurrentTime > prevPlayingClip.SafeClipOut - 0.2f)
                                {
                                    FireMacroEvent(prevPlayingClip, true);
                                    _startEventFired = false;
                                    _endEventClip = null;
                                }
                            }
                        }

                        // The requested clip is satisfied once the output reports it.
                        if (_model.PlayingPreset != null && _model.PlayingPreset.RequestedPlayingClip == newplatingClip)
                            _model.PlayingPreset.RequestedPlayingClip = null;

                        UpdateDataLink_CurrentlyPlaying();
                        // A clip change means any show-off in progress is over.
                        _model.AutoPlayOutActivated = false;

                        _model.OnPlayingClipChanging();
                        _model.UpdatePlaylistXml();
                        _model.LogDdr(prevPlayingClip);

                        // A single-mode skip reaching its target reloads a normal one-clip list
                        // for that clip.
                        if (_model.SupportsTransiton && _model.SkippingInSingleModeClip != null && _model.SkippingInSingleModeClip == newplatingClip)
                        {
                            _model.SkippingInSingleMode = null;
                            _model.NLESendList(_model.PlayingPreset, _model.SkippingInSingleModeClip);
                            _model.SkippingInSingleModeClip = null;
                        }
                    }

                    lock (_titleTimerLock)
                    {
                        // Starts a 250 ms one-shot title timer when a title plays outside show-on
                        // and no timer exists.
                        if (_updateTitleTimer == null && _model.PlayingPreset.PlayingClip != null && _model.PlayingPreset.PlayingClip.IsTitle && !_model.AutoPlayInActivated)
                        {
                            _titleKeys = DDRModel.RetrieveTitleKeys(_model.PlayingPreset.PlayingClip.Path);
                            if (_titleKeys == null)
                            {
                                CancelTitleTimer();
                            }
                            else
                            {
                                // Each tick stops the timer, checks on the UI thread that a title
                                // still plays outside show-on (else disposes it), and re-sends
                                // pause if data link keys changed while paused; finally it re-arms
                                // for 250 ms.
                                _updateTitleTimer = new Timer((c) =>
                                {
                                    if (_updateTitleTimer != null) _updateTitleTimer.Change(-1, -1);
                                    try
                                    {
                                        NetUtilities.BeginInvokeIfNecessary(() =>
                                        {
                                            if (_model.PlayingPreset == null ||
                                                _model.PlayingPreset.PlayingClip == null ||
                                                !_model.PlayingPreset.PlayingClip.IsTitle ||
                                                _model.AutoPlayInActivated)
                                            {
                                                lock (_titleTimerLock)
                                                {
                                                    if (_updateTitleTimer != null)
                                                    {
                                                        _updateTitleTimer.Dispose();
                                                        _updateTitleTimer = null;
                                                        _titleKeys.Clear();
                                                        _titleKeys = null;
                                                    }
                                                }
                                                return;
                                            }

                                            bool doPause;
                                            lock (_titleTimerLock) { doPause = _titleHasUpdated; _titleHasUpdated = false; }
                                            if (doPause && _model.PlayingPreset != null && _model.PlayingPreset.PlayingClip != null && _model.PlayingPreset.PlayingClip.IsPaused && !_model.AutoPlayInActivated)
                                            {
                                                _model.NLEPause();
                                            }
                                        });
                                    }
                                    finally
                                    {
                                        lock (_titleTimerLock)
                                        {
                                            if (_updateTitleTimer != null)
                                            {
                                                _updateTitleTimer.Change(250, -1);
                                            }
                                        }
                                    }
                                }, null, 250, -1);
                            }
                        }
                    }

                    // OnOutput passes from the previous clip to the new one, so at most one clip
                    // has it set.
                    if (_lastPlayingClip != newplatingClip && _lastPlayingClip != null) _lastPlayingClip.OnOutput = false;
                    _lastPlayingClip = newplatingClip;
                    if (newplatingClip != null) newplatingClip.OnOutput = true;

                    double fileCurrTime = 0;
                    // An empty playlist zeroes all times.
                    if (_model.PlayingPreset.Clips.Count < 1)
                        _model.PlayingPreset.CurrentTime = _model.PlayingPreset.CurrentEmbeddedTime = _model.PlayingPreset.ProjectTime = _model.PlayingPreset.ProjectDuration = 0;
                    else
                    {
                        // Raw values are divided by 10000000: a project_time of 50000000 gives 5.0
                        // s.
                        _model.PlayingPreset.ProjectDuration = xml.Attribute("project_len") == null ? 0 : FixedConvert.ToDouble(xml.Attribute("project_len").Value) / 10000000.0;
                        _model.PlayingPreset.ProjectTime = xml.Attribute("project_time") == null ? 0 : FixedConvert.ToDouble(xml.Attribute("project_time").Value) / 10000000.0;
                        // Clip position is file time minus the file's StartTime: file_tc
                        // 36050000000 gives 3605 s, minus 3600, so 5.0.
                        fileCurrTime = xml.Attribute("file_tc") == null ? 0 : FixedConvert.ToDouble(xml.Attribute("file_tc").Value) / 10000000.0 - (newplatingClip != null ? newplatingClip.StartTime : 0);
                        // The embedded time is the raw file position, without the StartTime
                        // offset.
                        _model.PlayingPreset.CurrentEmbeddedTime = xml.Attribute("file_tc") == null ? 0 : FixedConvert.ToDouble(xml.Attribute("file_tc").Value) / 10000000.0;
                        // A pending end event is dropped when leaving a clip whose end macro was
                        // suppressed; the suppression ends on a clip change or when time does not
                        // advance.
                        if (newplatingClip != prevPlayingClip && _skipEndMacroTriggerClipId != null && prevPlayingClip != null && _skipEndMacroTriggerClipId == prevPlayingClip.Id)
                            _endEventClip = null;
                        if (newplatingClip != prevPlayingClip || fileCurrTime <= _model.PlayingPreset.CurrentTime)
                            _skipEndMacroTriggerClipId = null;

                        // The first position reported after a frame step asked for while playing
                        // is passed over.
                        if (_model.IgnoreNextPosition) _model.IgnoreNextPosition = false;
                        else if (newplatingClip != null && Math.Round(fileCurrTime, 2) == newplatingClip.ClipIn) _model.PlayingPreset.CurrentTime = Math.Round(fileCurrTime, 2);
                        else _model.PlayingPreset.CurrentTime = fileCurrTime;
                        // End macro when playback just paused within 0.5 s of the out point; start
                        // macro when it just started within 0.1 s of the in point; a deferred end
                        // macro fires once another clip has played 0.5 s.
                        if (newplatingClip != null && !wasPaused && newplatingClip.IsPaused && fileCurrTime >= newplatingClip.SafeClipOut - 0.5)
                        {
                            _startEventFired = false;
                            _endEventClip = null;
                            FireMacroEvent(newplatingClip, true);
                        }
                        else if (newplatingClip != null && !newplatingClip.IsPaused && wasPaused && fileCurrTime < newplatingClip.ClipIn + 0.1)
                        {
                            FireMacroEvent(newplatingClip, false);
                            _startEventFired = true;
                        }
                        else if (_startEventFired && _endEventClip != null && _endEventClip != newplatingClip && newplatingClip != null && !newplatingClip.IsPaused && fileCurrTime >= newplatingClip.ClipIn + 0.5)
                        {
                            _startEventFired = false;
                            var clip = _endEventClip; _endEventClip = null;
                            FireMacroEvent(clip, true);
                        }
                    }

                    // Every status message produces a timecode report.
                    SendTimecodeUpdate(fileCurrTime);

                    // Warns when looping is off and this is single mode or the last clip.
                    _model.PlayingPreset.IsWarningOn = _model.PlayingPreset.Clips.Count > 0 && !_model.PlayingPreset.LoopEnabled && (_model.PlayingPreset.SingleClipEnabled || newplatingClip == _model.PlayingPreset.Clips.Last());

                    // Playback stopped on its own: all macro tracking is reset and the clip is
                    // marked paused.
                    if (newplatingClip != null && !wasPaused && xml.Attribute("speed_num") != null && (double)xml.Attribute("speed_num") == 0)
                    {
                        #region ''Finished playing'

                        _startEventFired = false;
                        _endEventClip = null;
                        _skipEndMacroTriggerClipId = null;

                        newplatingClip.IsPaused = true;

                        var stopPlay = false;

                        // During show-off the channel asks to be switched off main; otherwise,
                        // with switcher 0 or no show-on, stopPlay hands over to SwitchOffAutoplay.
                        if (!_model.IsAutoPlaying && _model.AutoPlayInActivated && _model.AutoPlayOutActivated && _model.DDRSwitchedOffMainRequested != null)
                            _model.DDRSwitchedOffMainRequested(this, null);
                        else if (_model.PlayingPreset.AutoPlaySwitcherIndex == 0 || (!_model.AutoPlayInActivated && !_model.AutoPlayOutActivated))
                            stopPlay = true;

                        if (_model.PreviewingTransition)
                            _model.EndPreviewTransition();

                        if (stopPlay)
                            _model.SwitchOffAutoplay(false);

                        #endregion
                    }
                    else if (newplatingClip != null && _endEventClip == null)
                    {
                        _endEventClip = newplatingClip;
                    }

                    // Only a change in play state updates the Stop/Play shortcut states.
                    var curIsPlaying = xml.Attribute("speed_num") != null && (double)xml.Attribute("speed_num") != 0;
                    if (curIsPlaying != _playing)
                    {
                        _playing = curIsPlaying;
                        if (_model.PlayingPreset != null)
                            _model.UpdateCSStates(_model.PlayingPreset, "Stop/Play");
                    }
                }
                );
            }

            internal void ProcessXml(XElement xml)
            {
                var fileId = xml.Attribute("file_id")?.Value;
                var speed = xml.Attribute("speed_num")?.Value;
                var tc = xml.Attribute("file_tc")?.Value;
                if (speed != null) _last_speed_num = speed;
                // Only heads_up_display messages with a time or speed are queued.
                if (xml.Name == "heads_up_display")
                {
                    if (!String.IsNullOrEmpty(tc) || !String.IsNullOrEmpty(speed))
                    {
                        int replacedCount = 0;
                        lock (_processXml)
                        {
                            if (_processXml.Count > 0)
                            {
                                var lastEl = _processXml[_processXml.Count - 1];
                                var lFileId = lastEl.Attribute("file_id")?.Value;
                                var lSpeed = lastEl.Attribute("speed_num")?.Value;
                                // The last queued entry is replaced when file id and speed both
                                // match, so only the newest position is kept. Example: last {id 5,
                                // speed 100, tc 1.00} is replaced by {id 5, speed 100, tc 1.04}; a
                                // speed of 0 would be appended.
                                if (lFileId != fileId) replacedCount = 2;
                                if (lSpeed != speed) replacedCount = 1;
                                if (replacedCount == 0) _processXml.RemoveAt(_processXml.Count - 1);
                            }
                            _processXml.Add(xml);
                        }
                        _queueEvent.Set();
                    }
                }
            }

            public void SendTimecodeUpdate(double currentTime)
            {
                if (_model.TimecodeServer == null) return;

                var clip = _lastPlayingClip;
                // Frame rate used for thresholds is the clip's, but never below 10 fps.
                double framerate = 10;
                if (clip != null && clip.Framerate > 10) framerate = clip.Framerate;

                // Times are rounded to 6 decimals; speed is reported as a fraction, so 100%
                // becomes 1.0.
                var tcUpdate = new DdrTcUpdate()
                {
                    DdrName = _model.ShortcutsPrefix,
                    ClipSecondsElapsed = clip == null ? 0 : Math.Round(currentTime - clip.ClipIn, 6),
                    ClipSecondsRemaining = clip == null ? 0 : Math.Round(clip.SafeClipOut - currentTime, 6),
                    ClipEmbeddedTimecode = _model.PlayingPreset.CurrentEmbeddedTime,
                    ClipIn = clip == null ? 0 : Math.Round(clip.ClipIn, 6),
                    ClipOut = clip == null ? 0 : Math.Round(clip.SafeClipOut, 6),
                    FileDurationInSeconds = clip == null ? 0 : Math.Round(clip.Duration, 6),
                    PlaySpeed = Math.Round(_model.PlayingPreset.Speed, 6) / 100.0,
                    ClipFrameRate = clip == null ? Config.SwitcherProperties.Framerate : clip.Framerate,
                    PlaylistSecondsElapsed = Math.Round(_model.PlayingPreset.ProjectTime, 6),
                    PlaylistSecondsRemaining = Math.Round(_model.PlayingPreset.ProjectDuration - _model.PlayingPreset.ProjectTime, 6),
                    DdrIndex = _model.DDRIndex,
                    ClipIndex = _model.PlayingClip == null ? -1 : _model.PlayingPreset.Clips.IndexOf(_model.PlayingClip),
                    NumClips = _model.PlayingPreset == null ? 0 : _model.PlayingPreset.Clips.Count,
                    PresetIndex = _model.Presets.IndexOf(_model.PlayingPreset)
                };

                // Within one frame of the in or out point the report is mandatory and tiny values
                // are zeroed: at 25 fps, 0.03 s remaining becomes 0. With no clip both distances
                // are 0, so the report is always mandatory.
                if ((clip == null ? 0 : Math.Abs(currentTime - clip.ClipIn)) < 1.0 / framerate || (clip == null ? 0 : Math.Abs(currentTime - clip.ClipOut)) < 1.0 / framerate)
                {
                    tcUpdate.IsMandatory = true;

                    if (tcUpdate.ClipSecondsElapsed < 1.0 / framerate)
                        tcUpdate.ClipSecondsElapsed = 0;
                    if (tcUpdate.ClipSecondsRemaining < 1.0 / framerate)
                        tcUpdate.ClipSecondsRemaining = 0;
                    if (tcUpdate.PlaylistSecondsElapsed < 1.0 / framerate)
                        tcUpdate.PlaylistSecondsElapsed = 0;
                    if (tcUpdate.PlaylistSecondsRemaining < 1.0 / framerate)
                        tcUpdate.PlaylistSecondsRemaining = 0;
                }

                if(_model.TimecodeServer != null)
                    _model.TimecodeServer.UpdateTimecode(tcUpdate);
            }

            private void FireMacroEvent(ClipModel clip, bool end)
            {
                // true fires the clip's macro-off event, false its macro-on event.
                if (end) clip.TriggerMacroOffEvent();
                else clip.TriggerMacroOnEvent();
            }

            public void InitializeDataLink()
            {
                // Sends the data link values only on the first call; later updates come from clip
                // changes.
                if (!_dataLinkInitialized)
                    UpdateDataLink_CurrentlyPlaying();
            }

            public void UpdateDataLink_CurrentlyPlaying()
            {
                if (String.IsNullOrEmpty(_model.ShortcutPrefix) || _model == null || _model.PlayingPreset == null)
                    return;

                var comment = "";
                var alias = "";

                if (_model.PlayingPreset.PlayingClip != null)
                {
                    alias = _model.PlayingPreset.PlayingClip.Alias ?? "";
                    comment = _model.PlayingPreset.PlayingClip.Comment ?? "";
                }

                // Keys are built from the uppercased prefix, e.g. "a" gives "A Clip Alias" and "A
                // Clip Comment".
                string currentlyPlayingCommentKey = string.Format("{0} Clip Comment", _model.ShortcutPrefix.ToUpper()); // key = "A Clip Comment", etc..
                string currentlyPlayingAliasKey = string.Format("{0} Clip Alias", _model.ShortcutPrefix.ToUpper());

                ShortcutEventArgs aliasShortcutEvent = new ShortcutEventArgs();

                aliasShortcutEvent.IsLogged = false;
                aliasShortcutEvent.ShortcutName = "set_datalink";
                aliasShortcutEvent.SetValue("datalink_key", currentlyPlayingAliasKey);
                aliasShortcutEvent.SetValue("datalink_value", alias);

                // Sent as unlogged set_datalink shortcuts; empty strings clear values when no clip
                // plays.
                Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(aliasShortcutEvent.ShortcutName, aliasShortcutEvent);


                ShortcutEventArgs commentShortcutEvent = new ShortcutEventArgs();

                commentShortcutEvent.IsLogged = false;
                commentShortcutEvent.ShortcutName = "set_datalink";
                commentShortcutEvent.SetValue("datalink_key", currentlyPlayingCommentKey);
                commentShortcutEvent.SetValue("datalink_value", comment);
                
                Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(commentShortcutEvent.ShortcutName, commentShortcutEvent);

                _dataLinkInitialized = true;
            }

            public void SkipEndMacroTrigger()
            {
                // Suppresses the end macro for the clip on output and cancels any pending
                // start/end pairing.
                _skipEndMacroTriggerClipId = _lastPlayingClip == null ? (int?)null : _lastPlayingClip.Id;
                _startEventFired = false;
                _endEventClip = null;
            }

            public void CancelTitleTimer()
            {
                // Disposes the timer and clears its keys under the lock; the key list is cleared
                // only while a timer exists.
                lock (_titleTimerLock)
                {
                    if (_updateTitleTimer != null)
                    {
                        _updateTitleTimer.Dispose();
                        _updateTitleTimer = null;
                        _titleKeys.Clear();
                        _titleKeys = null;
                    }
                }
            }

            #endregion
        }

        #endregion

        #region HLC Playback

        /// <summary>
        /// Shared by every instance: one playback configuration and one extra information player,
        /// built once under _playbackLock.
        /// </summary>
        static object _playbackLock = new object();
        static Framework.UI.Video.Playback.Configuration _playbackConfig;
        internal static Framework.UI.Video.Playback.Player _info_player;

        /// <summary>
        /// This channel's player, chosen by DDRIndex from the shared configuration.
        /// </summary>
        Framework.UI.Video.Playback.Player _player;

        /// <summary>
        /// Clip the HLC worker last loaded; HlcUpdateNLE reports its Id as the file id.
        /// </summary>
        ClipModel _hlc_playing_clip;
        /// <summary>
        /// Program start and end times; LogDdr clips every log entry to this window.
        /// </summary>
        DateTime? _onProgramStartTime;
        DateTime? _onProgramEndTime;
        bool _onProgram;
        bool _onPreview;

        internal void LogDdr(ClipModel clip)
        {
            // Logging needs the run log on, a selected time, a program start, and no playing start
            // after the program end.
            if (clip == null ||
                !EnableRunLog ||
                clip._timeSelectedStarted == null ||
                _onProgramStartTime == null ||
                (_onProgramEndTime != null && clip._timePlayingStarted > _onProgramEndTime)
                ) return;

            var ddrOnPgmStartTime = _onProgramStartTime.Value;
            var ddrOnPgmEndTime = _onProgramEndTime == null ? DateTime.Now : _onProgramEndTime.Value;

            var selectedClipSinceTime = clip._timeSelectedStarted.Value;
            // Selection time is clipped to the program window: on program 10:00–10:05 and selected
            // 09:59–10:02 gives 10:00–10:02.
            if (selectedClipSinceTime < ddrOnPgmStartTime) selectedClipSinceTime = ddrOnPgmStartTime;
            var selectedClipUntilTime = clip._timeSelectedEnded == null ? DateTime.Now : clip._timeSelectedEnded.Value;
            if (selectedClipUntilTime > ddrOnPgmEndTime) selectedClipUntilTime = ddrOnPgmEndTime;

            if (selectedClipUntilTime <= selectedClipSinceTime) return;

            // Playing time is clipped to the selection window and never ends before it starts;
            // playing from 10:01 clipped to 10:02 gives 60000 ms.
            var playingClipSinceTime = clip._timePlayingStarted;
            if (playingClipSinceTime != null && playingClipSinceTime < selectedClipSinceTime)
            {
                playingClipSinceTime = selectedClipSinceTime;
            }

            var playingClipUntilTime = clip._timePlayingEnded == null ? (playingClipSinceTime == null ? null : (DateTime?)DateTime.Now) : clip._timePlayingEnded;
            if (playingClipUntilTime != null && playingClipUntilTime > selectedClipUntilTime)
            {
                playingClipUntilTime = selectedClipUntilTime;
            }

            if (playingClipUntilTime != null && playingClipSinceTime != null && playingClipUntilTime < playingClipSinceTime)
            {
                playingClipUntilTime = playingClipSinceTime;
            }

            try
            {
                var length = playingClipSinceTime != null && playingClipUntilTime != null ? (playingClipUntilTime.Value - playingClipSinceTime.Value).TotalMilliseconds : 0;
                var title = string.IsNullOrEmpty(clip.Alias) ? Path.GetFileNameWithoutExtension(clip.Path) : clip.Alias;
                // Prefix right-aligned in 5 characters and title left-aligned in 12; the alias is
                // used, or else the file name.
                var line = $@"{ShortcutsPrefix,5}|{title,-12}|Started: {selectedClipSinceTime:HH:mm:ss.fff}|Finished: {selectedClipUntilTime:HH:mm:ss.fff}|Duration: {length} ms";
                // Written only when something played or the selection lasted over a second.
                if (length > 0 || (selectedClipUntilTime - selectedClipSinceTime).TotalSeconds > 1)
                {
                    DdrRunLog?.WriteLineToLog(line);
                }
            }
            catch (Exception)
            {
                DdrRunLog?.WriteLineToLog("Minor: DDR Logging Failed due to unknown exception.");
            }
        }

        private void SetupPlayback()
        {
            // NLE playback has no framework player.
            if (!IsHlcPlayback) return;

            lock (_playbackLock)
            {
                if (_playbackConfig == null)
                {
                    _playbackConfig = new Framework.UI.Video.Playback.Configuration("Playback.configuration");

                    // One player per user DDR column, ordered by switcher input; a player is added
                    // when the configuration has too few.
                    var columns = ColumnList.GetColumnList().Where(col => col.IsUserDdr).OrderBy(x => x.SwitcherInputNumber).ToArray();
                    if (columns == null) return;

                    using (var changeBlock = new Framework.UI.Video.RootViewModel.ChangeBlock(_playbackConfig))
                    {
                        do
                        {
                            int playerIndex = 0;
                            foreach (var column in columns)
                            {
                                Framework.UI.Video.Playback.Player player;
                                if (_playbackConfig.Players.Count() <= playerIndex)
                                    player = _playbackConfig.AddDefaultItemToList("Players", null) as Framework.UI.Video.Playback.Player;
                                else
                                    player = _playbackConfig.Players[playerIndex];
                                playerIndex++;

                                if (player == null) return;

                                // Simulated columns use their first DDR source as video input.
                                int? videoInput = column.IsSimulated ? column.DdrSourceA : column.SwitcherInputNumber;
                                int? audioInput = column.AudioNum;
                                // Destinations follow "kind|input|N:frame": input 5 gives
                                // "switcher|input|5:frame"; the tee uses the lowercased column id
                                // and audio uses the mixer input.
                                var switcherDestination = string.Format("switcher|input|{0}:frame", videoInput);
                                var teeDestination = string.Format("tee|input|{0}:frame", column.Id.ToLower());
                                var mixerDestination = string.Format("mixer|input|{0}:frame", audioInput);

                                // Destinations are added only when missing, so repeated setup does
                                // not duplicate them.
                                if (!player.VideoDestinations.Contains(switcherDestination)) player.VideoDestinations.Add(switcherDestination);
                                if (!player.VideoDestinations.Contains(teeDestination)) player.VideoDestinations.Add(teeDestination);
                                if (!player.AudioDestinations.Contains(mixerDestination)) player.AudioDestinations.Add(mixerDestination);
                            }

                            // The player after the user columns becomes the shared information
                            // player.
                            if (_playbackConfig.Players.Count() <= playerIndex)
                                _info_player = _playbackConfig.AddDefaultItemToList("Players", null) as Framework.UI.Video.Playback.Player;
                            else
                                _info_player = _playbackConfig.Players[playerIndex];
                            playerIndex++;
                        } while (!_playbackConfig.ChangedAndSync(changeBlock));
                    }
                }

                // Channels beyond the configured players keep no player, and every HLC command
                // returns early.
                if (DDRIndex >= _playbackConfig.Players.Count) return;

                _player = _playbackConfig.Players[DDRIndex];
                _player.State.PropertyChanged += (s, e) =>
                {
                    // Only duration, timecode, start timecode, playing state and position changes
                    // become status updates.
                    if (e.PropertyName != "Duration" && e.PropertyName != "Timecode" && e.PropertyName != "StartTimecode" && e.PropertyName != "IsPlaying" && e.PropertyName != "Position") return;
                    HlcUpdateNLE();
                };
            }
        }

        #region Commands (Client Code)

        bool _hlc_command_thread_running = false;
        List<KeyValuePair<HlcCommandType, object[]>> _hlc_command_queue;

        private enum HlcCommandType
        {
            SetClip = 0,
            Resume = 1,
            Pause = 2,
            Recue = 3,
            Loop = 4
        }

        /// <summary>
        /// Commands run in order on one worker task; queuing is under a lock and the worker starts
        /// only when none is running.
        /// </summary>
        void SendHlcCommand(HlcCommandType f_command, params object[] f_values)
        {
            if (_player == null) return;

            lock (_hlc_command_lock)
            {
                if (_hlc_command_queue == null)
                    _hlc_command_queue = new List<KeyValuePair<HlcCommandType, object[]>>();
                _hlc_command_queue.Add(new KeyValuePair<HlcCommandType, object[]>(f_command, f_values));

                if (!_hlc_command_thread_running)
                {
                    _hlc_command_thread_running = true;

                    Task.Run(() =>
                    {
                        Thread.CurrentThread.Name = "HLC Command Thread";

                        KeyValuePair<HlcCommandType, object[]>[] cmds = null;
                        // The worker takes the whole queue in batches and stops after finding it
                        // empty.
                        do
                        {
                            lock (_hlc_command_lock)
                            {
                                cmds = _hlc_command_queue.ToArray();
                                _hlc_command_queue.Clear();
                            }

                            foreach (var f in cmds)
                            {
                                switch (f.Key)
                                {
                                    case HlcCommandType.SetClip:
                                        {
                                            var setClip = f.Value[0] as ClipModel;
                                            var new_file = setClip == null ? String.Empty : setClip.Path;
                                            // Same file but another clip re-cues instead of
                                            // reloading; the flag is pulsed every 10 ms, up to
                                            // about 50 times, until the player clears it.
                                            if (_player.State.FileName == new_file && setClip != _hlc_playing_clip)
                                            {
                                                _player.Recue = true;
                                                int i = 0;
                                                do
                                                {
                                                    Thread.Sleep(10);
                                                    if (!_player.Recue) break;
                                                    _player.Recue = false;
                                                    _player.Recue = true;
                                                    if (NetUtilities.ApplicationExited) break;
                                                } while (i++ < 50);
                                            }
                                            else
                                            {
                                                // A new file is loaded and waited for in steps of up
                                                // to 50 ms, at most 100 steps; about every 10 steps
                                                // after the first second the file name is cleared
                                                // and set again.
                                                AutoResetEvent evt = new AutoResetEvent(false);
                                                _player.State.AddWaitEvent(evt);
                                                _player.FileName = new_file;
                                                var i = 0;
                                                do
                                                {
                                                    var t = evt.WaitOne(50); if (_player.State.FileName == new_file) break; if (t) { evt.Reset(); _player.State.AddWaitEvent(evt); }
                                                    if (i++ > 9 && i % 10 == 0) { _player.FileName = String.Empty; _player.FileName = new_file; }
                                                } while (i <= 100 && !NetUtilities.ApplicationExited);
                                            }

                                            lock (_hlc_command_lock)
                                                _hlc_playing_clip = setClip;
                                        }

                                        // A status update is pushed after every SetClip, so the
                                        // model sees the new file id.
                                        HlcUpdateNLE();
                                        break;
                                    case HlcCommandType.Resume:
                                        {
                                            // Resume, Pause and Recue are skipped when the player
                                            // is already in the target state; otherwise the flag
                                            // is pulsed like Recue until the player clears it.
                                            if (_player.State.IsPlaying)
                                                break;

                                            _player.Play = true;

                                            int i = 0;
                                            do
                                            {
                                                Thread.Sleep(10);
                                                if (!_player.Play) break;
                                                _player.Play = false;
                                                _player.Play = true;
                                                if (NetUtilities.ApplicationExited) break;
                                            } while (i++ < 50);
                                        }
                                        break;
                                    case HlcCommandType.Pause:
                                        {
                                            if (!_player.State.IsPlaying)
                                                break;
                                            _player.Stop = true;

                                            int i = 0;
                                            do
                                            {
                                                Thread.Sleep(10);
                                                if (!_player.Stop) break;
                                                _player.Stop = false;
                                                _player.Stop = true;
                                                if (NetUtilities.ApplicationExited) break;
                                            } while (i++ < 50);
                                        }
                                        break;
                                    case HlcCommandType.Recue:
                                        {
                                            if (_player.State.IsPlaying)
                                                break;

                                            _player.Recue = true;

                                            int i = 0;
                                            do
                                            {
                                                Thread.Sleep(10);
                                                if (!_player.Recue) break;
                                                _player.Recue = false;
                                                _player.Recue = true;
                                                if (NetUtilities.ApplicationExited) break;
                                            } while (i++ < 50);
                                        }
                                        break;
                                    case HlcCommandType.Loop:
                                        var loop = (bool)f.Value[0];
                                        // Loop is written only when it changes, then read back
                                        // every 10 ms for up to about 50 checks.
                                        if (_player.Loop != loop)
                                        {
                                            _player.Loop = loop;

                                            int i = 0;
                                            do
                                            {
                                                Thread.Sleep(10);
                                                if (_player.Loop == loop || NetUtilities.ApplicationExited) break;
                                            } while (i++ < 50);
                                        }
                                        break;
                                }
                            }

                        } while (cmds.Length > 0);

                        // Cleared under the same lock used for queuing, so the next SendHlcCommand
                        // starts a new worker.
                        lock (_hlc_command_lock)
                            _hlc_command_thread_running = false;
                    });
                }
            }
        }

        void HlcUpdateNLE()
        {
            // Needs both the server and a player with state.
            if (_nle_server == null || _player == null || _player.State == null) return;

            var hlc_state = _player.State;
            if (hlc_state == null) return;
            XElement elm = null;
            lock (_hlc_command_lock)
            {
                // The player state is reported as a heads_up_display message; no clip uses id
                // 99999999, which the handler ignores, and play state becomes speed_num 1 or 0.
                elm = new XElement("heads_up_display",
                    new XAttribute("file_id", _hlc_playing_clip == null ? 99999999 : _hlc_playing_clip.Id),
                    new XAttribute("project_len", hlc_state.Duration),
                    new XAttribute("project_time", hlc_state.Position),
                    new XAttribute("file_tc", hlc_state.Position),
                    new XAttribute("speed_num", hlc_state.IsPlaying ? 1 : 0)
                );
            }
            // Enters the same merging queue as NLE replies.
            _nle_server.ProcessXml(elm);
        }

        #endregion

        #endregion

        #region Lock

        int _lockCount;

        internal void LockNLE()
        {
            // Locks nest: NLESend drops messages until every LockNLE has been matched.
            _lockCount++;
        }

        internal void UnlockNLE()
        {
            // Never goes below zero, so extra unlocks have no effect.
            _lockCount = Math.Max(0, _lockCount - 1);
        }

        #endregion

        double _videoDelay;
        double _audioDelay;

        public double VideoDelay
        {
            get
            {
                return _videoDelay;
            }

            set
            {
                // Sends the delay message every time, even when the value is unchanged; it is
                // dropped while locked or without a server.
                _videoDelay = value;

                string nle_string = string.Format("<delay output_idx=\"{0}\" video=\"{1}\" />", DDRIndex, _videoDelay);
                NLESend(nle_string);
            }
        }

        public double AudioDelay
        {
            get
            {
                return _audioDelay;
            }

            set
            {
                _audioDelay = value;

                string nle_string = string.Format("<delay output_idx=\"{0}\" audio=\"{1}\" />", DDRIndex, _audioDelay);
                NLESend(nle_string);
            }
        }

        protected void OnPlayingClipChanging()
        {
            if (PlayingClipChanging != null)
                PlayingClipChanging(this, new EventArgs());
        }

        protected override void ProcessShortcutsPrefixChanged(string newValue, string oldValue)
        {
            base.ProcessShortcutsPrefixChanged(newValue, oldValue);

            if (_nle_server != null)
            {
                // A zero-time report is sent under the new prefix so the timecode server knows the
                // renamed channel.
                _nle_server.SendTimecodeUpdate(0);
            }
        }

        public void AddHeadChangeEvent(AutoResetEvent ev)
        {
            lock (m_headEventLock)
            {
                m_headEvents.Add(ev);
                // Reset when added, so the caller's wait blocks until the next head change; the
                // handler signals it once and removes it.
                ev.Reset();
            }
        }

        #region Title

        public void EditTitle(PresetModel preset, ClipModel clip)
        {
            // Created on first use, then reused.
            if (_titleEditor == null) _titleEditor = new TitleEditor(this, ShortcutsPrefix);
            _titleEditor.Edit(preset, clip);
        }

        #endregion

        #region DDR Logging

        /// <summary>
        /// Read once; only the exact lowercase "true" enables the run log.
        /// </summary>
        public static bool EnableRunLog { get; } = String.Compare(Access.Setting("/features/ddr_run_log"), "true") == 0;

        #endregion

        public override string ShortcutsPrefix
        {
            get
            {
                return base.ShortcutsPrefix;
            }

            set
            {
                // Changing the prefix republishes the playlist XML and replaces the title editor.
                if (base.ShortcutsPrefix == value) return;
                base.ShortcutsPrefix = value;
                UpdatePlaylistXml();

                _titleEditor = new TitleEditor(this, ShortcutsPrefix);
            }
        }

        #endregion

        #region TC

        internal Framework.UI.Video.Tally TallyObject { get; set; }

        #endregion

        #region List Events

        protected override void ProcessCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.ProcessCollectionChanged(sender, e);
            // Only changes in Presets reselect the current preset.
            if (sender == Presets) AssignCurrentPreset(SelectedPresetIndex);
        }

        private void AssignCurrentPreset(int index)
        {
            // An index out of range or a null entry leaves no current preset.
            if (index < 0 || Presets == null || index >= Presets.Count || Presets[index] == null)
            {
                CurrentPreset = null;
                return;
            }

            // The old preset's selection is saved and restored after switching, so changing
            // presets does not clear it.
            var oldPreset = CurrentPreset;
            var oldClip = oldPreset == null ? null : CurrentPreset.SelectedClip;

            if (Presets == null || index < 0 || index >= Presets.Count) return;

            CurrentPreset = Presets[index];
            CurrentPreset.Enabled = true;

            if (oldPreset != null) oldPreset.SelectedClip = oldClip;

            if (CurrentPreset == null) return;

            if (CurrentPreset.Clips != null)
            {
                // A preset with no selection selects its first clip.
                if (CurrentPreset.SelectedClip == null)
                {
                    if (CurrentPreset.Clips.Count > 0)
                    {
                        CurrentPreset.SelectedClip = CurrentPreset.Clips[0];
                    }
                }
            }

            if (CurrentPreset != PlayingPreset)
            {
                // When nothing plays or playback is paused, the playhead moves to the new preset
                // and its selected clip is cued paused; otherwise the new preset's playing clip is
                // cleared and playback continues.
                if (PlayingPreset == null || PlayingPreset.PlayingClip == null || PlayingPreset.PlayingClip.IsPaused)
                {
                    if (PlayingPreset != null) PlayingPreset.PlayingClip = null;
                    PlayingPreset = CurrentPreset;
                    Play(CurrentPreset.SelectedClip, true);
                }
                else CurrentPreset.PlayingClip = null;

            }

            // Loads clip info for the new current preset every time.
            CurrentPreset.LoadClipsInfo();
        }

        #endregion

        #region ListXml

        private void OnTimecodeUpdateRequested(object sender, ShortcutEventArgs e)
        {
            // Reports the playing preset's current time on demand.
            _nle_server.SendTimecodeUpdate(PlayingPreset.CurrentTime);
        }

        private void AddToPlaylistUpdatedHandler(object sender, ShortcutEventArgs e)
        {
            if (!e.HasValue("filename") || !(e.GetValue("filename") is string)) return;
            
            string filename = (string)e.GetValue("filename");
            // The path is registered as recording, which also drops any old reader for it.
            AddCurrentlyRecordingItem(filename);

            foreach (var preset in Presets)
            {
                // Clips are matched by path in every preset, ignoring case; a timecode sets the
                // duration of all of them.
                var clips = preset.Clips.Where(x => string.Compare(x.Path, filename, true) == 0).ToArray();
                if (e.HasValue("timecode") && e.GetValue("timecode") is double)
                {
                    var tc = (double)e.GetValue("timecode");
                    foreach (var clip in clips)
                    {
                        clip.Duration = tc;
                    }
                }

                if (e.HasValue("chop_index") && e.GetValue("chop_index") is int)
                {
                    var ind = (int)e.GetValue("chop_index");
                    // A chop index selects one clip for in and out updates; an out beyond the
                    // duration extends it: duration 10 with out 12 gives 12 for both.
                    var clip = clips.FirstOrDefault(x => x.ChopIndex == ind);
                    if (clip != null)
                    {
                        if (e.HasValue("in") && e.GetValue("in") is double)
                        {
                            clip.ClipIn = (double)e.GetValue("in");
                        }
                        if (e.HasValue("out") && e.GetValue("out") is double)
                        {
                            var val = (double)e.GetValue("out");
                            if (clip.Duration < val) clip.Duration = val;
                            clip.ClipOut = val;
                        }
                    }
                }
            }
        }

        private void AddToPlaylistFinishedHandler(object sender, ShortcutEventArgs e)
        {
            var path = e.HasValue("filename") ? e.GetValue("filename") as string : null;
            if (string.IsNullOrEmpty(path)) return;

            // Ends recording state for the file in every preset.
            ClearRecordingItems(path);
        }

        private void SetClipThumbnail(object sender, ShortcutEventArgs e)
        {
            if (CurrentPreset == null || !e.HasValue("record_filename") || !e.HasValue("thumbnail_filename") || !e.HasValue("chop_index")) return;

            var record_filename = e.GetValue("record_filename") as string;
            var thumbnail_filename = e.GetValue("thumbnail_filename") as string;
            // chop_index is cast directly and throws if it is not an int; paths are compared
            // case-sensitively here.
            var chopIndex = (int)e.GetValue("chop_index");

            var clip = CurrentPreset.Clips.FirstOrDefault(x => x.Path == record_filename && x.ChopIndex == chopIndex);
            if (clip != null) clip.SetThumbnail(thumbnail_filename, true);
        }

        public static string CopyTitleToSession(PresetModel preset, string path, Action showDialog = null)
        {
            if (string.IsNullOrEmpty(path)) return path;
            var ext = Framework.UI.ExtensionMethods.GetFileExtension(path);
            // Only .cgxml and .cgxml2 files that exist are copied; any other path is returned
            // unchanged.
            if (string.Compare(ext, ".cgxml", true) != 0 && string.Compare(ext, ".cgxml2", true) != 0) return path;
            if (!File.Exists(path)) return path;

            if (showDialog != null) showDialog.Invoke();
            var dir = preset.Directory;
            if (!string.IsNullOrEmpty(dir))
            {
                // Named from the current time with 12-hour "hh"; a clash adds "-0002", then
                // "-0003" and so on.
                var file = dir + "\\" + DateTime.Now.ToString("yyMMddhhmm") + ".cgxml2";
                for (long i = 2; File.Exists(file); i++)
                {
                    var count = i.ToString().PadLeft(4, '0');
                    file = dir + "\\" + DateTime.Now.ToString("yyMMddhhmm-") + count + ".cgxml2";
                }
                // The folder is created before the copy, and the copy's path is returned.
                Directory.CreateDirectory(dir);
                TitleEditor.CopyTitleToSession(path, file);
                return file;
            }

            return path;
        }

        internal virtual void OnThumbnailChanged(ClipModel clip)
        {
            // Clips marked to ignore thumbnails and clips being transcoded raise no event.
            if (clip == null || clip.IgnoreThumbnailOnLoad || clip.IsTranscoding) return;
            OnThumbnailChanged(clip, true);
        }

        internal virtual void OnThumbnailChanged(ClipModel clip, bool reload)
        {
            if (clip == null || clip.IgnoreThumbnailOnLoad || clip.IsTranscoding) return;
            // Raised asynchronously on the UI thread.
            if (ThumbnailChanged != null) NetUtilities.BeginInvokeIfNecessary(() => ThumbnailChanged(this, new ClipThumbnailEventArgs()
            {
                Clip = clip, NotReload = !reload
            }));
        }

        #endregion

        #region Monitoring State and Thumbnail changes / Metadata

        /// <summary>
        /// Polls one file still being recorded every 10 s with a one-shot timer re-armed while it
        /// records; when the file is finished it pushes final info to its clips and disposes
        /// itself, raising Done once.
        /// </summary>
        private class InfoReader : IDisposable
        {
            public const int Interval = 10000;
            public const int MinLatancy = 300;
            #region Constructor/Destructor

            RecordingFileInfo _infoReader;
            ReferenceCounter<InfoReader> _rc;
            Timer _updateTimer;
            bool _disposed;
            DDRModel _ddr;

            public InfoReader(DDRModel ddr, String path)
            {
                _ddr = ddr;
                _infoReader = new RecordingFileInfo(path, false);
            }

            #endregion

            #region Update

            DateTime _lastUpdate;

            public bool CheckRecording()
            {
                // Final info is pushed once the file stops recording.
                IsRecording = _infoReader.IsRecording();

                if (!IsRecording) UpdateUI(true); // Since file is finished, the new info can now be retrieved, send final info before removing from updater
                return IsRecording;
            }

            public void Update()
            {
                // Reads are skipped within 300 ms of the last one.
                if ((DateTime.Now - _lastUpdate).TotalMilliseconds < MinLatancy) return;

                _lastUpdate = DateTime.Now;
                IsRecording = _infoReader.IsRecording();
                Duration = _infoReader.Duration();
            }

            public void UpdateUI(bool forceUpdate)
            {
                Update();

                // Holder clips are updated on the UI thread: the playing clip through the
                // 10-second rule, other clips get the duration directly, and the playing clip's
                // playlist is resent.
                if (_rc != null && _rc.Holders != null)
                {
                    var holders = _rc.Holders.ToArray();
                    NetUtilities.InvokeIfNecessary(() =>
                    {
                        foreach (ClipModel item in holders)
                        {
                            item.IsRecording = IsRecording;
                            try
                            {
                                if (!_ddr.UpdateRecordingPlayItemStatus(item, Duration, forceUpdate))
                                    item.Duration = Duration;

                                if (item == _ddr.PlayingClip) _ddr.PlayingPreset.UpdatePlaylist(item, true);
                            }
                            catch { }
                        }
                    });
                }
                // Re-armed while recording; a finished file disposes the reader.
                if (IsRecording)
                {
                    if (_updateTimer != null)
                    {
                        _updateTimer.Change(Interval, -1);
                    }
                }
                else
                {
                    Dispose();
                }
            }


            public bool IsRecording { get; set; }

            public double Duration { get; set; }

            #endregion

            #region Dispose functionality

            public event EventHandler Done;

            /// <summary>
            /// Each resource is detached before disposal, so repeated calls do nothing; Done fires
            /// only on the first call.
            /// </summary>
            public void Dispose()
            {
                if (_infoReader != null)
                {
                    var temp = _infoReader;
                    _infoReader = null;
                    temp.Dispose();
                }

                if (_rc != null)
                {
                    var temp = _rc;
                    _rc = null;
                    temp.Dispose();
                }

                if (_updateTimer != null)
                {
                    var temp = _updateTimer;
                    _updateTimer = null;
                    temp.Dispose();
                }

                if (!_disposed)
                {
                    if (Done != null) Done(this, null);
                    _disposed = true;
                }

                _ddr = null;
            }

            #endregion

            public void SetRC(ReferenceCounter<InfoReader> rc)
            {
                _rc = rc;
                // The counter is attached and the first poll armed for 10 s.
                _updateTimer = new Timer(UpdateHandler, null, Interval, -1);
            }

            void UpdateHandler(object state)
            {
                UpdateUI(false);
            }

            public void ResetTimer()
            {
                // Pushes the next poll 10 s away.
                if (_updateTimer != null)
                {
                    _updateTimer.Change(Interval, -1);
                }
            }
        }

        /// <summary>
        /// Keeps holders for a shared value; removing the last holder disposes the value. Each
        /// implicit conversion wraps the value in a new counter, with null giving null.
        /// </summary>
        private class ReferenceCounter<T> : IDisposable where T : class, IDisposable
        {
            #region Holders

            ThreadSafeList<Object> _holders = new ThreadSafeList<Object>();

            public void Add(object holder)
            {
                _holders.Add(holder);
            }

            public void Remove(object holder)
            {
                if (_holders.Contains(holder)) _holders.Remove(holder);
                // Removing the last holder disposes the counter and its value, which raises the
                // reader's Done event and removes it from the cache.
                if (_holders.Count < 1) Dispose();
            }

            #endregion

            #region Behaveoir

            public T Value { get; set; }

            public static implicit operator T(ReferenceCounter<T> refrence)
            {
                return refrence == null ? null : refrence.Value;
            }

            public static implicit operator ReferenceCounter<T>(T value)
            {
                return value == null ? null : new ReferenceCounter<T>() { Value = value };
            }

            public Object[] Holders
            {
                get { return _holders.ToArray(); }
            }

            #endregion

            #region Dispose

            public void Dispose()
            {
                // The holder list is cleared and set to null, so Holders throws on a disposed
                // counter.
                if (_holders != null)
                {
                    var temp = _holders;
                    _holders = null;
                    temp.Clear();
                }

                if (Value != null)
                {
                    var temp = Value;
                    Value = null;
                    temp.Dispose();
                }
            }

            #endregion
        }

        public void ResetRecordUpdateTimer()
        {
            // Delays the playing clip's 10-second duration update and its reader's next poll.
            _recordingFileLastUpdatedTime = DateTime.Now;
            if (PlayingClip != null && _infoReaders != null)
            {
                var path = PlayingClip.Path;
                if (_infoReaders.ContainsKey(path) && _infoReaders[path].Value != null)
                {
                    _infoReaders[path].Value.ResetTimer();
                }
            }
        }

        private void ClearRecordingItems(string path)
        {
            if (string.IsNullOrEmpty(path)) return;

            foreach (var preset in Presets)
            {
                NetUtilities.InvokeIfNecessary(() =>
                {
                    var items = preset.Clips.Where(x => string.Compare(x.Path, path, true) == 0).ToArray();
                    // Matching clips are marked finished; clips still invalid get duration 0.
                    foreach (ClipModel item in items.Where(x => x.IsRecording).ToArray())
                    {
                        item.IsRecording = false;
                        if (!item.IsValid)
                            item.Duration = 0;
                    }

                    var invalidItems = items.Where(x => !x.IsValid).ToArray();
                    if (invalidItems.Length != 0)
                    {
                        // Invalid clips are retried on a pool thread: the file is opened up to 11
                        // times with 50 ms pauses, then their info, playlist and thumbnails are
                        // reloaded.
                        Task.Run(() =>
                        {
                            int attempts = 0;
                            do
                            {
                                bool success = true;
                                foreach (var invItem in invalidItems)
                                {
                                    try
                                    {
                                        var s = File.OpenRead(invItem.Path);
                                        s.Close();
                                        s.Dispose();
                                    }
                                    catch
                                    {
                                        success = false;
                                        Thread.Sleep(50);
                                        break;
                                    }
                                }
                                if (success) break;
                            } while (attempts++ < 10);
                            foreach (var invItem in invalidItems) invItem.InfoLoaded = false;
                            NetUtilities.InvokeIfNecessary(() => ClipInfoLoader.Instance.Add(invalidItems, () => NetUtilities.InvokeIfNecessary(() => preset.UpdatePlaylist()), DefaultStillDuration));
                            foreach (var invItem in invalidItems) OnThumbnailChanged(invItem, true);

                        });
                    }

                });

                // Paths in the recording list are lowercased.
                path = path.ToLower();

                if (_currentlyRecordingPaths.Contains(path))
                    _currentlyRecordingPaths.Remove(path);

                Timer t = null;
                // 200 ms later, recording clips whose path is no longer recording and whose reader
                // is missing or finished are reloaded and marked finished.
                t = new Timer(c =>
                {
                    NetUtilities.BeginInvokeIfNecessary(() =>
                    {
                        var items = preset.Clips.Where(item => item.IsRecording && !_currentlyRecordingPaths.Contains(path) && (!_infoReaders.ContainsKey(path) || !_infoReaders[path].Value.CheckRecording())).ToArray();
                        ClipInfoLoader.Instance.Add(items, null, DefaultStillDuration);
                        foreach (var item in items)
                        {
                            item.IsRecording = false;
                            OnThumbnailChanged(item, false);
                        }
                    });

                    t.Dispose();
                }, null, 200, -1);
            }
        }

        private void AddCurrentlyRecordingItem(string path)
        {
            if (string.IsNullOrEmpty(path)) return;

            path = path.ToLower();

            // .mov files are not tracked as recordings.
            if (string.Compare(Framework.UI.ExtensionMethods.GetFileExtension(path), ".mov", true) == 0) return;

            lock (_currentlyRecordingPaths)
            {
                if (!_currentlyRecordingPaths.Contains(path))
                    _currentlyRecordingPaths.Add(path);
            }

            ReferenceCounter<InfoReader> infoReaderRef = null;
            lock (_infoReaders)
            {
                if (_infoReaders.ContainsKey(path))
                {
                    infoReaderRef = _infoReaders[path];
                }
            }

            // An existing reader is dropped and its clips lose IsExternalRecording.
            if (infoReaderRef != null)
            {
                if (infoReaderRef.Holders != null)
                {
                    foreach(var holder in infoReaderRef.Holders.ToArray())
                    {
                        ((ClipModel)holder).IsExternalRecording = false;
                    }
                }
                infoReaderRef.Dispose(); // Dispose of old one, because we are about to add a new ref to the cache
            }
        }

        private void ProcessCheckForRecording(ClipModel item, string path)
        {
            using (var foreignRecordInfo = new RecordingFileInfo(path, true))
            {
                // Files that cannot be played while recording are marked recording and invalid
                // until finished; no reader is created.
                if (!foreignRecordInfo.CanPlayWhileRecording())
                {
                    var recording = foreignRecordInfo.IsRecording();
                    item.IsRecording = recording;
                    if (recording)
                    {
                        item.IsValid = false;
                        OnThumbnailChanged(item);
                    }

                    //No further processing needed, we won't know its length until it is finished recording, but it will still update upon completion of the recording
                    return;
                }
            }

            // Paths listed as recording are marked and loaded once; no reader is needed.
            if (_currentlyRecordingPaths.Contains(path))
            {
                if (!item.IsRecording)
                {
                    item.IsRecording = true;
                    ClipInfoLoader.Instance.Add(item);
                    OnThumbnailChanged(item);
                }
                return; // Cache is already updated from this behavior. We don't need to update it.
            }

            ReferenceCounter<InfoReader> infoReaderRef = null;

            if (_infoReaders.ContainsKey(path))
                infoReaderRef = _infoReaders[path];
            else
            {
                // A reader is cached only when the file is recording; Done removes it from the
                // cache.
                var v = new InfoReader(this, path); v.Update();
                if (v.IsRecording)
                {
                    v.Done += (c, d) =>
                    {
                        infoReaderRef.Dispose();
                        _infoReaders.Remove(path);
                    };
                    infoReaderRef = v; v.SetRC(infoReaderRef);
                    _infoReaders.Add(path, infoReaderRef);
                }
                else v.Dispose();
            }

            if (infoReaderRef != null)
            {
                // The clip becomes a holder and is marked as an external recording.
                item.IsRecording = infoReaderRef.Value.IsRecording;
                item.IsExternalRecording = true;
                infoReaderRef.Add(item);
            }
        }

        private void CheckForRecording(ClipModel item)
        {
            // Transcoded files are not checked.
            if (item.IsTranscoding) { return; } // Transcode file always seems to think it's still being recorded... (maybe it is due to size not being right)

            if (string.IsNullOrEmpty(item.Path)) return;

            // The lowercased path is the cache key.
            var path = item.Path.ToLower(); // When a filter dictionary is in use, we want to catch strings using case insensitive paths to find a match, however -- file system may be case sensitive
            if (!item.IsRecording)
            {
                // UNC paths are checked on a pool thread, local paths inline.
                if (path.PathIsUNC())
                {
                    Task.Run(() =>
                    {
                        ProcessCheckForRecording(item, path);
                    }
                    );
                }
                else ProcessCheckForRecording(item, path);
            }
        }

        private void RemoveRecordCheck(ClipModel item)
        {
            if (string.IsNullOrEmpty(item.Path)) return;

            var path = item.Path.ToLower();

            if (!_infoReaders.ContainsKey(path)) return;
            // Removing the last holder disposes the reader, which removes itself from the cache.
            _infoReaders[path].Remove(item);
        }

        private void ResetRecordCheck()
        {
            // Every reader is disposed and the cache is cleared.
            foreach (var infoReader in _infoReaders.Values.ToArray())
            {
                infoReader.Dispose();
            }
            _infoReaders.Clear();
        }

        internal void UpdateRecordingItems(PresetModel preset, NotifyCollectionChangedEventArgs e)
        {
            // Added clips are checked, removed clips stop being tracked, and a reset disposes all
            // readers.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                        foreach (ClipModel clip in e.NewItems)
                            CheckForRecording(clip);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                        foreach (ClipModel clip in e.OldItems)
                            RemoveRecordCheck(clip);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    if (e.NewItems != null)
                        foreach (ClipModel clip in e.NewItems)
                            CheckForRecording(clip);
                    if (e.OldItems != null)
                        foreach (ClipModel clip in e.OldItems)
                            RemoveRecordCheck(clip);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    ResetRecordCheck();
                    break;
            }
        }

        private bool UpdateRecordingPlayItemStatus(ClipModel item, double duration, bool forceUpdate)
        {
            // True for the playing clip, whose duration changes only when forced or after 10 s
            // since ResetRecordUpdateTimer; false tells the caller to set the duration itself.
            if (item == PlayingClip)
            {
                var ru_enabled = UpdateRecordingItemsEnabled;
                
                if (forceUpdate || (ru_enabled && (DateTime.Now - _recordingFileLastUpdatedTime).TotalSeconds >= 10))
                {
                    PlayingClip.Duration = duration;
                }
                return true;
            }
            return false;
        }

        internal void UpdateSelectedClip(PresetModel preset)
        {
            if (preset == null) return;
            var selectedClip = preset.SelectedClip;
            if (selectedClip != null && selectedClip.IsRecording && !String.IsNullOrEmpty(selectedClip.Path))
            {
                var path = selectedClip.Path.ToLower();
                if (_infoReaders.ContainsKey(path))
                {
                    // A recording selected clip gets an immediate forced update from its reader.
                    _infoReaders[path].Value.UpdateUI(true);
                }
            }
        }

        public bool UpdateRecordingItemsEnabled { get; set; }

        #endregion

        #region Observables

        public class ConvertStruct
        {
            public string Path;
            public string Comment;
        }

        public class ClipsAddedEventArgs : EventArgs
        {
            public ClipModel[] Clips { get; set; }
            public bool RetrieveSelection { get; set; }
        }

        public class ClipsAddStartEventArgs : EventArgs
        {
            public bool CacheSelection { get; set; }
        }

        public class ClipThumbnailEventArgs : EventArgs
        {
            public ClipModel Clip { get; set; }
            public bool NotReload { get; set; }
        }

        public class SelectionChangedEventArgs : EventArgs
        {
            public SelectionChangedEventArgs(object caller, IEnumerable<ClipModel> clips)
            {
                Caller = caller;
                Clips = clips;
            }
            public object Caller { get; private set; }
            public IEnumerable<ClipModel> Clips { get; private set; }
        }

        #endregion

        #region Players

        protected void OnPlayingPresetChanged()
        {
            // The list is sent only when clip info is loaded or the preset is empty; an empty list
            // sends black.
            if (PlayingPreset != null && PlayingPreset.Clips != null && (PlayingPreset.ClipsInfoLoaded || PlayingPreset.Clips.Count < 1))
            {
                UpdatePlaylist(PlayingPreset);
            }

            if (PlayinPresetChanged != null) PlayinPresetChanged(this, new EventArgs());
        }

        #endregion

        #region Updates

        internal void UpdatePlaylistXml()
        {
            var preset = this.PlayingPreset ?? CurrentPreset;
            // Skipped while loading, while the owner is changing, without a timecode server or
            // without a prefix.
            if (preset == null || preset.Loading || this.Owner.Changing || TimecodeServer == null || String.IsNullOrEmpty(ShortcutsPrefix)) return;

            if (!_waiting_to_update_playlist_xml)
            {
                // Calls within 10 ms share one send; the continuation runs on a pool thread and
                // reads state then.
                _waiting_to_update_playlist_xml = true;
                Task.Delay(10).ContinueWith(_ =>
                {
                    _waiting_to_update_playlist_xml = false;
                    var elm = GetListXml();
                    TimecodeServer.UpdatePlaylistXml(elm);
                });
            }
        }

        private XElement GetListXml()
        {
            // The prefix becomes the root element's name.
            if (String.IsNullOrEmpty(ShortcutsPrefix)) return null;
            var selected = PlayingPreset == CurrentPreset;
            var xml = new XElement(ShortcutsPrefix);
            var column = ColumnList.GetColumnList().Where(c => string.Equals(c.Id, ShortcutsPrefix, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (column != null)
            {
                xml.SetAttributeValue("custom_short_name", column.CustomShortName);
                xml.SetAttributeValue("custom_long_name", column.CustomLongName);
            }
            try
            {
                // The playing preset is listed with contains_playhead; a different current preset
                // gets a second entry marked selected.
                if (this.PlayingPreset != null)
                {
                    var playlist = new XElement("playlist",
                        new XAttribute("contains_playhead", true),
                        new XAttribute("is_selected", selected),
                        new XAttribute("preset_index", Presets.IndexOf(this.PlayingPreset)),
                        new XAttribute("current_clip", PlayingClip == null ? -1 : PlayingPreset.Clips.IndexOf(PlayingClip)),
                        this.PlayingPreset.Clips.Select(x => x.GetStatusXml())
                    );
                    xml.Add(playlist);
                }

                if (!selected)
                {
                    var curPreset = CurrentPreset ?? PlayingPreset;
                    if (curPreset != null)
                    {
                        var playlist = new XElement("playlist",
                            new XAttribute("contains_playhead", false),
                            new XAttribute("preset_index", SelectedPresetIndex),
                            new XAttribute("is_selected", true),
                            curPreset.Clips.Select(x => x.GetStatusXml())
                        );
                        xml.Add(playlist);
                    }
                }
            }
            catch
            {
            }

            return new XElement("playlist_update", xml);
        }

        internal void UpdateCSStates(PresetModel preset = null, string property = null)
        {
            // Only the playing preset is reported; a property name limits which states are sent,
            // and none sends all.
            if (String.IsNullOrEmpty(ShortcutsPrefix) || (preset != null && preset != PlayingPreset)) return;
            preset = PlayingPreset;
            if (String.IsNullOrEmpty(property) || property == "AutoPlayEnabled")
                Shortcuts.Shortcuts.GetShortcuts().SetAndSendState(ShortcutsPrefix + "_autoplay_mode_toggle", preset.AutoPlayEnabled);
            if (String.IsNullOrEmpty(property) || property == "LoopEnabled")
                Shortcuts.Shortcuts.GetShortcuts().SetAndSendState(ShortcutsPrefix + "_loop_mode_toggle", preset.LoopEnabled);
            if (String.IsNullOrEmpty(property) || property == "SingleClipEnabled")
            {
                Shortcuts.Shortcuts.GetShortcuts().SetAndSendState(ShortcutsPrefix + "_single_mode_toggle", preset.SingleClipEnabled);
                Shortcuts.Shortcuts.GetShortcuts().SetAndSendState(ShortcutsPrefix + "_playlist_mode_toggle", !preset.SingleClipEnabled);
            }
            if (String.IsNullOrEmpty(property) || property == "Stop/Play")
            {
                Shortcuts.Shortcuts.GetShortcuts().SetAndSendState(ShortcutsPrefix + "_play", IsPlaying);
                Shortcuts.Shortcuts.GetShortcuts().SetAndSendState(ShortcutsPrefix + "_stop", !IsPlaying);
            }
        }

        #endregion

        public override bool GetXML(XElement elm)
        {
            if (elm == null) return false;

            // Each preset is written as a preset element, followed by the selected index.
            elm.Add(Presets.Select(x =>
            {
                var e = new XElement("preset");
                x.GetXML(e);
                return e;
            }));

            elm.Add(new XAttribute("selected_preset", SelectedPresetIndex));

            return true;
        }

        public override void SetXML(XElement elm)
        {
            if (elm == null) return;

            // Changes are suppressed while loading, so loading does not mark the model dirty.
            SuppressChanges();

            try
            {
                int added = 0;
                int current = Presets.Count;
                int total = 0;
                // Existing presets are reused in order and extra ones are added or removed: 3
                // existing and 2 in the XML update the first two and remove the third.
                foreach (var e in elm.Elements("preset"))
                {
                    total++;
                    if (added < current)
                    {
                        Presets[added++].SetXML(e);
                    }
                    else
                    {
                        var p = new PresetModel(this.Owner, this);
                        p.SetXML(e);
                        Presets.Add(p);
                    }
                }

                while (Presets.Count > total) Presets.RemoveAt(total);

                if (elm.Attribute("selected_preset") != null)
                {
                    // The selection is restored only if it is in range.
                    var i = (int)elm.Attribute("selected_preset");
                    if (i >= 0 && i < Presets.Count)
                        SelectedPresetIndex = i;
                }
            }
            finally
            {
                UnsuppressChanges();
            }
        }

        private object _xmlPageLock = 1;

        private object _changeLock = new object();

        protected override void Changed()
        {
            lock (_changeLock)
            {
                // Changes are recorded only while not suppressed.
                if (_suppress_changes <= 0) _changed = true;
            }
        }

        public bool GetChanges(XElement elm)
        {
            lock (_changeLock)
            {
                // Returns the XML only when dirty, and clears the flag.
                if (!_changed) return false;
                _changed = false;
                return GetXML(elm);
            }
        }

        public void SuppressChanges()
        {
            lock (_changeLock)
            {
                _suppress_changes++;
            }
        }

        public void UnsuppressChanges()
        {
            lock (_changeLock)
            {
                // Never goes below zero.
                _suppress_changes = Math.Max(0, _suppress_changes - 1);
            }
        }

        #region Send

        internal void AttachToShortcut(string shortcut, EventHandler<ShortcutEventArgs> run, Func<object, bool> check = null, Func<object> get_state = null, int timeoutms = 500, Action<ShortcutEventArgs> wait_async = null)
        {
            if (String.IsNullOrEmpty(shortcut) || run == null) return;

            // The callbacks are bundled so the handler below can run them in order.
            var command = new CommandItem() { Command = run, Check = check, CheckTimeoutMS = timeoutms, GetState = get_state, WaitAsync = wait_async };

            Action<object, ShortcutEventArgs> del = (sender, args) =>
            {
                object state = null;
                bool finished = check == null;
                // The wait runs first on the worker thread.
                if (command.WaitAsync != null) command.WaitAsync(args);

                bool loading = true;
                // Polls every 20 ms until no preset is loading, then runs the command on the UI
                // thread.
                while (loading)
                {
                    NetUtilities.InvokeIfNecessary(() =>
                    {
                        loading = (CurrentPreset.Loading || (PlayingPreset != null && PlayingPreset.Loading));
                        if (loading) return;
                        if (command.GetState != null) state = command.GetState();
                        command.Command(sender, args);
                        if (command.Check != null) finished = command.Check(state);
                    });

                    if (loading) Thread.Sleep(20);
                }

                var start = DateTime.Now;

                // Polls the check every 20 ms until it passes or the timeout ends.
                while (!finished && (DateTime.Now - start).TotalMilliseconds < command.CheckTimeoutMS)
                {
                    NetUtilities.InvokeIfNecessary(() => finished = command.Check(state));
                    if (!finished) Thread.Sleep(20);
                }
            };

            Components.UI.Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(shortcut, async (o, e) =>
             {
                 // Handlers raised on the UI thread run on a pool thread, so waits do not block
                 // the UI; others run inline.
                 if (Application.Current.Dispatcher.CheckAccess())
                 {
                     await Task.Run(() => { del(o, e); });
                 }
                 else
                 {
                     del(o, e);
                 }
             });
        }

        #endregion

        #region Retrieve Title Keys

        internal static List<string> RetrieveTitleKeys(string path)
        {
            List<string> keyList = new List<string>();

            // Missing files and files that are not .cgxml2 give no keys.
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return keyList;
            if (!Path.GetExtension(path).ToLower().Contains("cgxml2")) return keyList;

            try
            {
                // Keys are read from line text and image file names under "data"; parse errors
                // return the keys found so far.
                XElement root = XElement.Load(path);
                if (root != null)
                {
                    if (root.HasElement("data"))
                    {
                        XElement data = root.Element("data");
                        if (data != null)
                        {
                            //Iterate over any lines
                            foreach (XElement child in data.Elements("line"))
                            {
                                if (child.HasAttribute("text"))
                                {
                                    GetDatalinkKeys(child.Attribute("text").Value, ref keyList);
                                }
                            }

                            //Iterate over any images (for AT Placards)
                            foreach (XElement child in data.Elements("image"))
                            {
                                if (child.HasAttribute("filename"))
                                {
                                    GetDatalinkKeys(child.Attribute("filename").Value, ref keyList);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return keyList;
        }

        internal static void GetDatalinkKeys(string srcString, ref List<string> keyList)
        {
            // Text without '%' has no keys.
            if (string.IsNullOrEmpty(srcString) || !srcString.Contains('%')) return;

            bool foundStart = false;
            StringBuilder buffer = new StringBuilder();

            foreach (char i in srcString)
            {
                // Text between pairs of '%' is a key, and "{A, B}" holds several: "Hi %Name%, %{A,
                // B}%" gives Name, A and B. An unclosed '%' and "%%" add nothing, and duplicates
                // are skipped.
                if (i == '%')
                {
                    if (!foundStart)
                    {
                        foundStart = true;
                        buffer.Clear();
                    }
                    else
                    {
                        foundStart = false;
                        if (buffer.Length != 0)
                        {
                            var buf = buffer.ToString();

                            if (buf.StartsWith("{") && buf.EndsWith("}"))
                            {
                                buf = buf.TrimStart('{').TrimEnd('}');
                                foreach (var key in buf.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                                {
                                    var kt = key.Trim();
                                    if (!string.IsNullOrEmpty(kt) && !keyList.Contains(kt))
                                    {
                                        keyList.Add(kt);
                                    }
                                }
                            }
                            else if (!keyList.Contains(buf))
                            {
                                keyList.Add(buf);
                            }
                        }
                        buffer.Clear();
                    }
                }
                else if (foundStart)
                {
                    buffer.Append(i);
                }
            }
        }

        #endregion

        #region Convert Function

        internal bool SwitchOffAutoplay(bool only_listmode)
        {
            // Acts only when off output, not in show-on, paused within 0.2 s of the project end
            // with auto-play on: ProjectDuration 60.0 and ProjectTime 59.9 leave 0.1, so it
            // proceeds.
            if (IsCurrentlyOnOutput || AutoPlayInActivated || PlayingPreset == null || (only_listmode && PlayingPreset.SingleClipEnabled) || PlayingClip == null || !PlayingClip.IsPaused || !PlayingPreset.AutoPlayEnabled || (PlayingPreset.ProjectDuration - PlayingPreset.ProjectTime) >= 0.2) return false;

            // Single mode rewinds the clip, extended single mode moves to the next clip, and
            // playlist mode cues the first valid clip.
            if (!IsPerformingExtendedPlay && PlayingPreset.SingleClipEnabled)
                Seek(PlayingPreset, PlayingPreset.PlayingClip.ClipIn, true);
            else if (IsPerformingExtendedPlay && PlayingPreset.SingleClipEnabled)
                DoTransport(1);
            else if (!IsPerformingExtendedPlay && !PlayingPreset.SingleClipEnabled)
            {
                var clip = PlayingPreset.Clips.FirstOrDefault(x => x.IsValid && !x.IsBoundTransition);
                if(clip == PlayingClip)
                    Seek(PlayingPreset, PlayingClip.ClipIn, true);
                else
                    Play(clip, true);

            }
            // true tells the caller auto-play has moved the playhead.
            return true;
        }

        internal void UpdateContentTypes(string contentTypesString)
        {
            if (contentTypesString == null) return;
            // Matched by substring, ignoring case: "Clips,Stills" gives Clips | Stills, and an
            // empty string gives None.
            contentTypesString = contentTypesString.ToLower();
            ShortcutType updateContentType = ShortcutType.None;

            if (contentTypesString.Contains(@"clips")) updateContentType |= ShortcutType.Clips;
            if (contentTypesString.Contains(@"audio")) updateContentType |= ShortcutType.Audio;
            if (contentTypesString.Contains(@"stills")) updateContentType |= ShortcutType.Stills;
            if (contentTypesString.Contains(@"titles")) updateContentType |= ShortcutType.Titles;
            if (contentTypesString.Contains(@"animationstores")) updateContentType |= ShortcutType.AnimationStores;

            ContentTypes = updateContentType;
        }


        private object m_transcodingProgressLock = new object();
        private DispatcherTimer m_transcodingProgressTimer;

        internal void IsTranscodingChanged(object sender, EventArgs e)
        {
            // Polled once first, which can set IsTranscoding back to true.
            if (!IsTranscoding) UpdateTranscodingProgress(null, null);

            lock (m_transcodingProgressLock)
            {
                // Transcoding starts a 200 ms progress poll on the dispatcher; ending stops it and
                // clears the flag.
                if (this.IsTranscoding)
                {
                    if (m_transcodingProgressTimer == null)
                    {
                        m_transcodingProgressTimer = new DispatcherTimer(DispatcherPriority.Input);
                        m_transcodingProgressTimer.Interval = TimeSpan.FromMilliseconds(200);
                        m_transcodingProgressTimer.Tick += UpdateTranscodingProgress;
                    }

                    m_transcodingProgressTimer.Start();

                    UpdatePlaylistXml();
                }
                else
                {
                    if (m_transcodingProgressTimer != null)
                        m_transcodingProgressTimer.Stop();

                    this.IsTranscoding = false;
                    NotifyPropertyChanged("IsTranscoding");
                    UpdatePlaylistXml();
                }
            }
        }

        void UpdateTranscodingProgress(object sender, EventArgs e)
        {
            bool currentlyTranscoding;
            // Progress and state come from the transcoder for this channel's index.
            double progress = Transcoder.Instance.GetProgressByDDR(DDRIndex, out currentlyTranscoding);

            if (this.IsTranscoding != currentlyTranscoding)
            {
                this.IsTranscoding = currentlyTranscoding;
                NotifyPropertyChanged("IsTranscoding");
            }

            if (progress != TranscodeProgress)
            {
                TranscodeProgress = progress;
                NotifyPropertyChanged("TranscodeProgress");
            }
        }

        public bool IsTranscoding { get; set; }

        public double TranscodeProgress { get; set; }

        #endregion

        #region HlcPlayback Property

        /// <summary>
        /// Read by SetupNLE and SetupPlayback when DDRIndex changes, so it must be set before
        /// DDRIndex to take effect.
        /// </summary>
        public bool IsHlcPlayback { get; set; }

        public bool IsStillPlayer
        {
            get
            {
                // True only when the types are exactly Stills.
                return this.ContentTypes == ShortcutType.Stills;
            }
        }

        #endregion
    }
}
