/*
 * Hosts the recording configuration panel and registers itself as the record service. It builds
 * one RecordRow per network output recorder and one per switcher column with HasNDIOutput, hooks
 * each row's recorder events, and persists row settings into the session XML. Recording starts and
 * stops through the dashboard methods and shortcut handlers, and GetLimitedRecordRowsWithWarning
 * caps the active set using the order in which rows were checked. Instant replay queues chop-out
 * timecodes on a row's ChopState; Recorder_TimecodeUpdated later consumes them and adds the clip
 * to the replay DDR through shortcuts. Deserialize must run before CreateRecorders so saved rows
 * can be matched, and Serialize stays inert until CreateRecorders sets _can_serialize.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xaml;
using System.Xml.Linq;
using API;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.DDR;
using Components.UI.Macros;
using Components.UI.Record.Models;
using Components.UI.Record.Transcoding;
using Components.UI.Record.Drives;
using Components.UI.Record.Interfaces;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.VideoControls;
using Components.UI.VideoControls.PresetDock;
using Framework.UI;
using FrameWork.Communication4.CLR;
using FrameWork.Data.Network.Output;
using Framework.UI.Video.Network.Output;
using Framework.UI.Video.WebServer;
using FrameWork.Debug.CLR;
using FrameWork.Versions.CLR;
using Google.ProtocolBuffers;
using Processing.QuickTime.CLR;

namespace Components.UI.Record
{
    using Application = System.Windows.Application;
    using Path = System.IO.Path;
    using Shortcuts = Components.UI.Shortcuts.Shortcuts;

    /// <summary>
    /// Interaction logic for RecordConfiguration.xaml
    /// </summary>
    public partial class RecordConfiguration : UserControl, Services.Interfaces.Services.IRecordService, INotifyPropertyChanged
    {
        public static DependencyProperty StorageGaugeProperty = DependencyProperty.Register("StorageGauge", typeof(double), typeof(RecordConfiguration));
        /// <summary>
        /// Both ShowReplayPanel and Comment route their changes through DP_Changed. Changing either
        /// one therefore re-runs Serialize, which does nothing until the recorder rows exist.
        /// </summary>
        public static DependencyProperty ShowReplayPanelProperty = DependencyProperty.Register("ShowReplayPanel", typeof(bool), typeof(RecordConfiguration), new PropertyMetadata(true, DP_Changed));
        public static DependencyProperty CommentProperty = DependencyProperty.Register("Comment", typeof(string), typeof(RecordConfiguration), new PropertyMetadata("", DP_Changed));
        /// <summary>
        /// Set from the newest running recorder's timecode in Recorder_TimecodeUpdated and reset to
        /// 0 by StartDashboardRecording. ChopShortcutHandler treats 0 as "no timecode yet" and
        /// refuses to chop.
        /// </summary>
        public static DependencyProperty RecordTimeCodeProperty = DependencyProperty.Register("RecordTimeCode", typeof(double), typeof(RecordConfiguration));
        /// <summary>
        /// Holds this default only until the first timecode update. That update replaces it with
        /// the first row's recorder framerate, or with the newest recorder's framerate when the
        /// first is 0.
        /// </summary>
        public static DependencyProperty FramerateProperty = DependencyProperty.Register("Framerate", typeof(double), typeof(RecordConfiguration), new PropertyMetadata(29.97002997002997));
        /// <summary>
        /// Written every 50 ms by Vutimer_Tick. It holds the highest gain-scaled peak among checked
        /// rows that the mixer has a meter for.
        /// </summary>
        public static DependencyProperty VULevelProperty = DependencyProperty.Register("VULevel", typeof(double), typeof(RecordConfiguration));

        public TeeManager TeeManager { get; set; }

        public SwitcherTeeSettings SwitcherTeeSettings { get; set; }

        /// <summary>
        /// Read-only view of a cached flag. Only UpdateIsRecording changes it, so it can lag behind
        /// the recorders between events.
        /// </summary>
        public bool IsRecording
        {
            get { return _isRecording; }
        }

        /// <summary>
        /// Publishes a state snapshot to pgDic at most once per Start. The timer is created lazily
        /// on the first call and reused afterwards. Its tick stops the timer and then builds the
        /// XML, so a burst of calls inside the three-second window does not queue extra publishes.
        /// </summary>
        void UpdatePage()
        {
            if (_UpdatePageTimer == null)
            {
                _UpdatePageTimer = new DispatcherTimer();
                _UpdatePageTimer.Interval = TimeSpan.FromMilliseconds(3000);
                _UpdatePageTimer.Tick += (send, args) =>
                {
                    // Stopping first makes the tick one-shot. A later UpdatePage call has to start
                    // it again.
                    _UpdatePageTimer.Stop();

                    // is_recording is computed from the live recorder states, but the recorder
                    // children are added only when the cached IsRecording flag is set. Right after
                    // a state change the two can briefly disagree. Each child carries a row's
                    // source name (empty without a source), path, timecode, frame count, framerate
                    // and start timecode.
                    var data = new XElement("state", new XAttribute("is_recording", AllRecordRows.Any(x => x.Recorder != null && x.Recorder.IsRecording)),
                                           !IsRecording ? null : AllRecordRows.
                                                              Where(x => x.Recorder != null && x.Recorder.IsRecording).
                                                              Select(row => new XElement("recorder",
                                                                                         new XAttribute("name", row.Source == null ? string.Empty : row.Source.Name),
                                                                                         new XAttribute("path", row.Recorder.RecordPath),
                                                                                         new XAttribute("timecode", row.Recorder.Timecode),
                                                                                         new XAttribute("no_frames", row.Recorder.NumFramesWritten),
                                                                                         new XAttribute("frame_rate", row.Recorder.Framerate),
                                                                                         new XAttribute("start_timecode_100ns", row.Recorder.StartTimecode))));

                    // Published under the fixed key "record_configuration" as the XML text of the
                    // state element.
                    pgDic.UpdatePage("record_configuration", data.ToString());
                };
            }

            _UpdatePageTimer.Start();
        }

        public const int UpdateTimeCodeInterval = 1000;
        public event EventHandler IsRecordingChanged;
        public event EventHandler ReachedToWarningLevel;
        public event EventHandler StoppedRecording;
        public event PropertyChangedEventHandler PropertyChanged;
        private ObjectDataProvider _columnListSource = new ObjectDataProvider() { ObjectType = typeof(ColumnListSource) };
        private Components.UI.VideoControls.DataLinkDataProvider _dataProvider;
        /// <summary>
        /// Tracks, per lower-cased drive prefix such as "e:", whether the low-space warning has
        /// already been shown in the current recording run. UpdateIsRecording clears it when
        /// recording stops, so the warning can appear again next time.
        /// </summary>
        private Dictionary<string, bool> _recordingDrivesWarningSent = new Dictionary<string, bool>();
        /// <summary>
        /// Holds the saved recorder elements. Deserialize reads them from the session and Serialize
        /// refreshes them. CreateRecorders matches each new row against them by type and local
        /// index. Null means nothing was saved, which enables the default first-row selection.
        /// </summary>
        private XElement[] _recordRowsSerialization;
        private Services.Interfaces.Entities.IConfiguresAudioOutputs _audioMixer;
        /// <summary>
        /// Defaults used until Deserialize or a shortcut overrides them. Speed is stored as
        /// clip_speed and the destination DDR as replay_ddr.
        /// </summary>
        private double _replaySpeed = 100;
        private double _replayDuration = 5;
        private string _ReplayDdr = "ddr1";
        /// <summary>
        /// Stays false until CreateRecorders finishes. Until then, property setters fired during
        /// Deserialize cannot overwrite the session element with an empty or half-built row list.
        /// Serialize(true) bypasses this guard.
        /// </summary>
        private bool _can_serialize;
        /// <summary>
        /// Holds the Index values of checked, recordable, non-ISO rows in the order they were
        /// checked. When more rows are checked than NumberOfNDIRecordings allows, the earliest
        /// entries win. It is persisted as the comma-separated set_order attribute.
        /// </summary>
        private List<int> _recorderOrder = new List<int>();
        public PageDictionary pgDic = new PageDictionary();
        public static char[] InvalidChars = Path.GetInvalidFileNameChars().Union(Path.GetInvalidPathChars()).ToArray();
        /// <summary>
        /// Loaded can fire again when the control re-enters the visual tree. This flag keeps the
        /// one-time initialization from running twice.
        /// </summary>
        private bool bRecordConfigAlreadyLoaded = false;
        private bool _isRecording = false;
        private DispatcherTimer _updateDrivesTimer;
        private DispatcherTimer _vutimer;
        private bool _addToExport = false;
        private DispatcherTimer _UpdatePageTimer;
        ObservableCollection<RecordRow> _allRecordRows = new ObservableCollection<RecordRow>();
        /// <summary>
        /// CreateRecorders needs both network recorder lists before it can build rows. The two
        /// setters below call it as each list arrives.
        /// </summary>
        System.Collections.IList _NetworkOutputRecorders;
        System.Collections.IList _NetworkInputRecorders;
        /// <summary>
        /// Caches, per filename, whether the file existed when a clip was added during recording,
        /// so repeated replays of the same file skip the disk check. Entries are written only while
        /// recording. StopDashboardRecording clears the cache.
        /// </summary>
        SortedDictionary<string, bool> _fileExistsDic = new SortedDictionary<string, bool>();
        /// <summary>
        /// Capability limits read once from settings by the static constructor. The Has* flags
        /// below are derived from these counts.
        /// </summary>
        static public readonly int NumberOfISORecordings;
        static public readonly int NumberOfMP4Recordings;
        static public readonly int NumberOfMP3Recordings;
        static public readonly int NumberOfGPURecordings;
        static public readonly int NumberOfNDIRecordings;
        static public readonly int NumberOfReplayButtons;

        static public readonly bool SupportsHEVC;
        static public readonly bool Supports8CHAudio;

        static public readonly bool HasISORecording;
        static public readonly bool HasMP4Recording;
        static public readonly bool HasMP3Recording;
        static public readonly bool HasGPURecording;
        static public readonly bool HasNDIRecording;
        static public readonly bool HasMP4_OR_GPURecording;
        static public readonly bool HasNonISORecording;
        public static DependencyProperty HasMP4RecordingProperty = DependencyProperty.Register("HasMP4Recording", typeof(bool), typeof(RecordConfiguration), new UIPropertyMetadata(true));
        // angle info
        object _stop_output_recording_lock = new object();
        /// <summary>
        /// Guarded by _stop_output_recording_lock. It is true while the background loop in
        /// StopDashboardRecording is disabling networked recorders, so a second stop request does
        /// not start another loop.
        /// </summary>
        bool _stop_output_recording;

        /// <summary>
        /// Guards _angle_list, _creatingAnglesInfo, _angle_paths and _last_angle_check, which are
        /// shared between recorder event threads and the background angle writer.
        /// </summary>
        object _creatingAnglesInfoLock = new object();

        bool _creatingAnglesInfo;

        /// <summary>
        /// Queue of rows whose angle info still has to be written. It is drained by the single
        /// worker task that CreateAngles starts.
        /// </summary>
        List<RecordRow> _angle_list = new List<RecordRow>();
        /// <summary>
        /// Record paths of the checked rows as last seen by CreateAngles. When the list differs
        /// from the current one, every file's angle info is rewritten.
        /// </summary>
        string[] _angle_paths;
        DateTime _last_angle_check;

        /// <summary>
        /// Runs once per process, before first use, and reads every recording limit from settings.
        /// Because int.Parse is used, a non-numeric count throws and fails type initialization. For
        /// ISO: if number_of_iso_recordings is set, it is parsed; otherwise iso_recording equal to
        /// "true" (case-insensitive) gives 4, and anything else gives 0.
        /// </summary>
        static RecordConfiguration()
        {
            NumberOfISORecordings = String.IsNullOrEmpty(Access.Setting("/recording/number_of_iso_recordings")) ?
                                        !String.IsNullOrEmpty(Access.Setting("/recording/iso_recording")) && String.Compare(Access.Setting("/recording/iso_recording"), "true", true) == 0 ? 4 : 0 :
                                        int.Parse(Access.Setting("/recording/number_of_iso_recordings"));

            // The MP4 and MP3 counts follow the same pattern. An explicit number wins; otherwise a
            // "true" boolean flag gives 1 and anything else gives 0.
            NumberOfMP4Recordings = !String.IsNullOrEmpty(Access.Setting("/recording/number_of_mp4_recordings")) ? int.Parse(Access.Setting("/recording/number_of_mp4_recordings")) : !String.IsNullOrEmpty(Access.Setting("/recording/mpeg")) && String.Compare(Access.Setting("/recording/mpeg"), "true", true) == 0 ? 1 : 0;

            NumberOfMP3Recordings = !String.IsNullOrEmpty(Access.Setting("/recording/number_of_mp3_recordings")) ? int.Parse(Access.Setting("/recording/number_of_mp3_recordings")) : !String.IsNullOrEmpty(Access.Setting("/recording/mp3")) && String.Compare(Access.Setting("/recording/mp3"), "true", true) == 0 ? 1 : 0;

            NumberOfGPURecordings = String.IsNullOrEmpty(Access.Setting("/recording/number_of_gpu_recordings")) ? 0 : int.Parse(Access.Setting("/recording/number_of_gpu_recordings"));

            // unlimited_ndi_recordings set to "true" makes the cap int.MaxValue, so
            // GetLimitedRecordRowsWithWarning never trims. Otherwise an empty value gives 0, and
            // with a cap of 0 no dashboard recording can start.
            NumberOfNDIRecordings = String.Compare(Access.Setting("/recording/unlimited_ndi_recordings"), "true", true) == 0 ? int.MaxValue : String.IsNullOrEmpty(Access.Setting("/recording/number_of_ndi_recordings")) ? 0 : int.Parse(Access.Setting("/recording/number_of_ndi_recordings"));

            // Defaults to 4 replay buttons when the setting is empty.
            NumberOfReplayButtons = String.IsNullOrEmpty(Access.Setting("/recording/number_of_replay_buttons")) ? 4 : int.Parse(Access.Setting("/recording/number_of_replay_buttons"));

            SupportsHEVC = !String.IsNullOrEmpty(Access.Setting("/recording/hevc")) && String.Compare(Access.Setting("/recording/hevc"), "true", true) == 0;

            Supports8CHAudio = !String.IsNullOrEmpty(Access.Setting("/recording/audio_8ch")) && String.Compare(Access.Setting("/recording/audio_8ch"), "true", true) == 0;

            HasISORecording = NumberOfISORecordings > 0;
            HasMP4Recording = NumberOfMP4Recordings > 0;
            HasMP3Recording = NumberOfMP3Recordings > 0;
            HasGPURecording = NumberOfGPURecordings > 0;
            HasNDIRecording = NumberOfNDIRecordings > 0;
            // Example: 0 MP4 and 2 GPU recordings gives HasMP4_OR_GPURecording true. The ISO count
            // is excluded from HasNonISORecording by design of the sum below.
            HasMP4_OR_GPURecording = NumberOfMP4Recordings + NumberOfGPURecordings > 0;
            HasNonISORecording = NumberOfMP4Recordings + NumberOfMP3Recordings + NumberOfGPURecordings > 0;

            // True only when more than one user DDR column has an audio channel (AudioNum >= 0).
            // When it is false, the Loaded initialization hides the add-to-playlist combo box.
            MultiplePlaylist = Components.UI.Switcher.ColumnList.GetColumnList().Where((Column x) => x.IsUserDdr && x.AudioNum >= 0).Count() > 1;
            try
            {
                // Clear the cache. This will usually be empty as we delete the thumbnails on clear
                string path = Path.Combine(SessionHandler.GetSessionHandler().GetDirectory(), "presets\\cache\\thumbnails");
                // AddChop renders thumbnails into this same folder. Deleting it here removes
                // leftovers, and any failure is ignored so startup continues.
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
            }
            catch
            {

            }

            // Initialized once here so transcoding is ready before any instance is created.
            TranscodingServices.Initialize();
        }

        public static void SetRecordPanel(UIElement element, RecordConfiguration value)
        {
        }

        public static RecordConfiguration GetRecordPanel(UIElement element)
        {
            return null;
        }

        public static bool MultiplePlaylist { get; private set; }

        public double StorageGauge
        {
            get { return (double)GetValue(StorageGaugeProperty); }
            set { SetValue(StorageGaugeProperty, value); }
        }

        public double RecordTimeCode
        {
            get { return (double)GetValue(RecordTimeCodeProperty); }
            set { SetValue(RecordTimeCodeProperty, value); }
        }

        public double Framerate
        {
            get { return (double)GetValue(FramerateProperty); }
            set { SetValue(FramerateProperty, value); }
        }

        public double VULevel
        {
            get { return (double)GetValue(VULevelProperty); }
            set { SetValue(VULevelProperty, value); }
        }

        /// <summary>
        /// The equality check stops echo loops when a macro or shortcut sets the current value
        /// back. Each real change notifies bindings, persists, and is forwarded to macro recording
        /// as replay_clip_speed.
        /// </summary>
        public double ReplaySpeed
        {
            get { return _replaySpeed; }
            set
            {
                if (_replaySpeed == value)
                    return;

                _replaySpeed = value;
                OnPropertyChanged("ReplaySpeed");
                Serialize();

                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro("replay_clip_speed", value);
            }
        }

        public double ReplayDuration
        {
            get { return _replayDuration; }
            set
            {
                if (_replayDuration == value)
                    return;

                _replayDuration = value;
                OnPropertyChanged("ReplayDuration");
                Serialize();

                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro("replay_clip_duration", value);
            }
        }

        public bool AddToExport
        {
            get { return _addToExport; }
            set
            {
                if (_addToExport == value)
                    return;

                _addToExport = value;
                OnPropertyChanged("AddToExport");
                Serialize();

                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro("record_add_export", value);
            }
        }

        /// <summary>
        /// Never returns empty: a null or empty backing field reads as "ddr1". The raw field can
        /// still hold empty, which is what the setter's change check compares against.
        /// </summary>
        public string ReplayDdr
        {
            get
            {
                if (!String.IsNullOrEmpty(_ReplayDdr))
                    return _ReplayDdr;
                else
                    return "ddr1";
            }
            set
            {
                if (_ReplayDdr == value)
                    return;

                _ReplayDdr = value;
                OnPropertyChanged("ReplayDdr");
                Serialize();
                // Publishes the destination as shortcut state, with the same "ddr1" fallback, so
                // state-driven controls reflect it. The raw value goes to the macro recorder.
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("replay_clip_destination", String.IsNullOrEmpty(_ReplayDdr) ? "ddr1" : _ReplayDdr);
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro("replay_clip_destination", value);
            }
        }

        protected void OnReachedToWarningLevel()
        {
            if (ReachedToWarningLevel != null)
                ReachedToWarningLevel(this, null);
        }

        protected void OnStoppedRecording()
        {
            if (StoppedRecording != null)
                StoppedRecording(this, null);
        }


        /// <summary>
        /// Rows are built only when both network lists are known. This setter triggers
        /// CreateRecorders only if the input list is already set, while the input setter always
        /// tries. CreateRecorders itself returns until both are non-null, so the two lists can
        /// arrive in either order.
        /// </summary>
        public System.Collections.IList NetworkOutputRecorders
        {
            get { return _NetworkOutputRecorders; }
            set
            {
                if (value == _NetworkOutputRecorders)
                    return;

                _NetworkOutputRecorders = value;

                if (_NetworkInputRecorders != null)
                    CreateRecorders();
            }
        }

        public System.Collections.IList NetworkInputRecorders
        {
            get { return _NetworkInputRecorders; }
            set
            {
                if (value == _NetworkInputRecorders)
                    return;

                _NetworkInputRecorders = value;
                CreateRecorders();
            }
        }

        public object OutputRecordViewModel { get; set; }

        public ObservableCollection<RecordRow> AllRecordRows
        {
            get { return _allRecordRows; }
        }

        public RecordRow[] ISORecordRows { get; private set; }
        public RecordRow[] MP4RecordRows { get; private set; }
        public RecordRow[] MP3RecordRows { get; private set; }
        public RecordRow[] GPURecordRows { get; private set; }
        public RecordRow[] NDIRecordRows { get; private set; }
        public RecordRow[] NDIOutputRecordRows { get; private set; }
        public RecordRow[] NDIInputRecordRows { get; private set; }
        public RecordRow[] ReplayRecordRows { get; private set; }

        /// <summary>
        /// Returns null instead of throwing for an out-of-range index. Valid indices follow
        /// NetworkOutputRecorders order.
        /// </summary>
        public Services.Interfaces.Services.IRecordRow GetOutputRecorder(int index)
        {
            if (index < 0 || index >= NDIOutputRecordRows.Length)
                return null;

            return NDIOutputRecordRows[index];
        }

        /// <summary>
        /// Returns recorder row based on options passed and ColumnId
        /// </summary>
        /// <param name="colId">ColumnId to search row for</param>
        /// <param name="type">Specifies which type of recorder we looking for - network input, output or both</param>
        /// <param name="must_be_enabled">Indicates that row must be checked and ColumId in it is replayable for being retrived</param>
        /// <returns></returns>
        public Services.Interfaces.Services.IRecordRow GetRecorderByColumnId(string colId, Services.Interfaces.Services.GetRecorderTypeEnum type = Services.Interfaces.Services.GetRecorderTypeEnum.Both,
                                                                             bool must_be_enabled = false)
        {
            // Input rows are searched before output rows, so a column name present in both lists
            // resolves to the input row. Names compare case-insensitively. With must_be_enabled, a
            // row is skipped unless it is both checked and CanReplay.
            if (type != Services.Interfaces.Services.GetRecorderTypeEnum.Output)
            {
                var row = NDIInputRecordRows.FirstOrDefault(x =>
                {
                    if (x.Source != null)
                    {
                        if ((!must_be_enabled || (x.IsChecked && x.CanReplay)) && string.Compare(x.Source.Name, colId, true) == 0)
                            return true;
                    }

                    return false;
                });

                if (row != null)
                    return row;
            }

            if (type != Services.Interfaces.Services.GetRecorderTypeEnum.Input)
            {
                var row = NDIOutputRecordRows.FirstOrDefault(x =>
                {
                    if (x.Source != null)
                    {
                        if ((!must_be_enabled || (x.IsChecked && x.CanReplay)) && string.Compare(x.Source.Name, colId, true) == 0)
                            return true;
                    }

                    return false;
                });

                if (row != null)
                    return row;

                // No row matched by source name. The column is then mapped to an output position
                // through OutputConfigPanel, e.g. column "out2" mapped to index 1 returns
                // NDIOutputRecordRows[1]. The must_be_enabled check is not applied on this path.
                if (OutputConfigPanel == null)
                    return null;

                int? index = OutputConfigPanel.GetOutputIndexByColumnId(colId);
                if (index != null && index >= 0 && index < NDIOutputRecordRows.Length)
                    return NDIOutputRecordRows[index.Value];
            }

            return null;
        }

        /// <summary>
        /// Returns the live array, not a copy. It is replaced wholesale each time CreateRecorders
        /// runs.
        /// </summary>
        public Services.Interfaces.Services.IRecordRow[] GetOutputRecorders()
        {
            Services.Interfaces.Services.IRecordRow[] result = NDIOutputRecordRows;
            return result;
        }

        public IConfiguresAudioOutputs AudioMixer
        {
            get { return _audioMixer; }
            set { _audioMixer = value; }
        }
        public IOutputConfigPanel OutputConfigPanel { get; set; }
        public IInputConfigPanel InputConfigPanel { get; set; }

        public RecordConfiguration()
        {
            // Registered before InitializeComponent, so anything resolving IRecordService during
            // XAML construction already gets this instance.
            Services.Interfaces.Services.ServiceResolver.Register<Services.Interfaces.Services.IRecordService>(this);
            InitializeComponent();

            // In the designer the constructor stops here, so no shortcut state is set and no page
            // timer is created.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // Starts with the toggle state at 0 (not recording). UpdateIsRecording switches it
            // between 1 and 0 afterwards.
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("record_toggle", 0);
            UpdatePage();

        }

        private void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Writes the whole configuration into the session as one element. Unless forced, it
        /// returns while the control is uninitialized or before CreateRecorders has run. Any
        /// exception is swallowed, which leaves the previously stored element in place.
        /// </summary>
        internal void Serialize(bool forced = false)
        {

            if (!forced)
            {
                if (!this.IsInitialized || !_can_serialize)
                    return;
            }

            try
            {
                // The element name is the class namespace plus ".RecordConfig". Deserialize and
                // the Loaded handler read the same key.
                XElement root = new XElement(typeof(RecordConfiguration).Namespace + ".RecordConfig",
                    new XAttribute("add_to_share", AddToExport),
                    new XAttribute("replay_ddr", ReplayDdr ?? string.Empty),
                    new XAttribute("clip_duration", FixedConvert.ToString(AddClipDurationSlider.Seconds)),
                    new XAttribute("clip_speed", ReplaySpeed));

                XElement recorders = new XElement("recorders");

                if (_recorderOrder != null)
                {
                    // Example: an order of [3, 0, 5] is written as "3,0,5". An empty list omits
                    // the attribute, and Deserialize then leaves its current order untouched.
                    string orderStr = String.Join<int>(",", _recorderOrder);
                    if (!string.IsNullOrEmpty(orderStr))
                        recorders.Add(new XAttribute("set_order", orderStr));
                }

                // Keep track of session path in recording directory case we load it in different session later
                string session_cut = SessionHandler.GetSessionHandler().GetDirectory().ToLower();
                // Folders under the session directory are stored relative to it, so a session
                // moved to another place or drive still finds its recordings. Example: session
                // "D:\Sessions\Show1\" becomes "\sessions\show1", after dropping everything
                // through the colon, lower-casing and trimming the trailing backslash.
                int pos = session_cut.IndexOf(":");
                if (pos >= 0)
                    session_cut = session_cut.Remove(0, pos + 1);

                session_cut = session_cut.TrimEnd('\\');

                for (int i = 0; i < _allRecordRows.Count; i++)
                {
                    RecordRow rr = _allRecordRows[i];

                    string folder = rr.Folder ?? String.Empty;
                    // The match is case-insensitive because both sides are lower-cased, but the
                    // replacement edits the original folder text. Example:
                    // "E:\Sessions\Show1\Capture" matches at position 2 and becomes
                    // "E:%session%\Capture"; the drive letter is kept.
                    int pos2 = folder.ToLower().IndexOf(session_cut);
                    if (pos2 >= 0)
                    {
                        folder = folder.Remove(pos2, session_cut.Length);
                        folder = folder.Insert(pos2, "%session%");
                    }

                    // type together with index (the row's LocalIndex) is the key CreateRecorders
                    // uses to restore a row. Gain is written as a linear ratio under "gain2";
                    // CreateRecorders falls back to the older "gain" attribute when "gain2" is
                    // missing.
                    XElement recordRowItem = new XElement("recorder",
                                                     new XAttribute("type", rr.RecordType),
                                                     new XAttribute("index", rr.LocalIndex),
                                                     new XAttribute("source_index", rr.SourceIndex),
                                                     new XAttribute("checked", rr.IsChecked),
                                                     new XAttribute("folder", folder),
                                                     new XAttribute("base_name", rr.BaseName ?? String.Empty),
                                                     new XAttribute("comment", rr.Comment ?? String.Empty),
                                                     new XAttribute("replay", rr.InstantReplay),
                                                     new XAttribute("gain2", rr.Gain),
                                                     new XAttribute("agc", rr.AGC));

                    // Recorder-specific options are stored as a nested element only when the
                    // recorder supplies some.
                    IEnumerable<XObject> xmlOptions = rr.Recorder == null ? null : rr.Recorder.XML;
                    if (xmlOptions != null)
                        recordRowItem.Add(new XElement("options", xmlOptions));

                    recorders.Add(recordRowItem);

                }

                root.Add(recorders);

                // Refreshes the cache so that rebuilding the rows later restores exactly what was
                // just saved.
                _recordRowsSerialization = recorders.Elements("recorder").ToArray();

                SessionHandler.GetSessionHandler().SetXmlElement(root);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads the panel-level settings and caches the saved recorder elements for
        /// CreateRecorders. The setters used here call Serialize, which returns early while
        /// _can_serialize is still false. Any exception aborts the remaining steps silently; for
        /// example, an add_to_share value that is not a valid boolean throws on the bool cast.
        /// </summary>
        private void Deserialize()
        {
            try
            {
                var root = SessionHandler.GetSessionHandler().GetXmlElement(typeof(RecordConfiguration).Namespace + ".RecordConfig");
                // Without a saved element, only the default destination is published as shortcut
                // state, and every other field keeps its initial value.
                if (root == null)
                {
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("replay_clip_destination", String.IsNullOrEmpty(_ReplayDdr) ? "ddr1" : _ReplayDdr);
                    return;
                }

                if (root.Attribute("add_to_share") != null && (bool)root.Attribute("add_to_share"))
                    AddToExport = true;

                if (root.Attribute("clip_duration") != null)
                {
                    double v = 0;
                    // If parsing fails, the value is 0, so a corrupt attribute sets the duration
                    // to 0 rather than keeping the default.
                    FixedConvert.ToDoubleTry(root.Attribute("clip_duration").Value, ref v);
                    ReplayDuration = v;
                }

                if (root.Attribute("clip_speed") != null)
                {
                    double v = 0;
                    FixedConvert.ToDoubleTry(root.Attribute("clip_speed").Value, ref v);
                    // The speed is truncated to an integer, so a stored "87.6" restores as 87.
                    ReplaySpeed = (int)v;
                }

                if (root.Attribute("replay_ddr") != null)
                    ReplayDdr = (string)root.Attribute("replay_ddr");

                // Published again after the replay_ddr attribute is read, because the setter skips
                // everything when the value is unchanged.
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("replay_clip_destination", String.IsNullOrEmpty(_ReplayDdr) ? "ddr1" : _ReplayDdr);
                OnPropertyChanged("ReplayDdr");

                var recorders = root.Element("recorders");

                if (recorders != null)
                {
                    // An attribute that is present replaces the in-memory order. Entries that do
                    // not parse as integers are dropped, so "3,x,5" becomes [3, 5].
                    if (recorders.HasAttribute("set_order"))
                    {
                        _recorderOrder.Clear();
                        string orderStr = recorders.Attribute("set_order").Value;

                        if (!string.IsNullOrEmpty(orderStr))
                        {
                            var parts = orderStr.Split(',');
                            parts.ForEach((string rec) =>
                                {
                                    int v;
                                    if (int.TryParse(rec, out v))
                                        _recorderOrder.Add(v);
                                });
                        }
                    }

                    // Kept for CreateRecorders, which must run after this method for saved rows to
                    // be matched.
                    _recordRowsSerialization = recorders.Elements("recorder").ToArray();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Keeps _recorderOrder consistent with each row's checked state. A checked row is appended
        /// only if it can actually record (it has a recorder, is not ISO, and has a source with
        /// CanRecord) and is not listed yet. Unchecking removes it, and later entries move up in
        /// priority.
        /// </summary>
        void UpdateRecorderSetOrder(RecordRow row)
        {
            if (row.IsChecked)
            {
                if (!_recorderOrder.Contains(row.Index) && row.Recorder != null &&
                    row.RecordType != RecordTypeEnum.ISO && row.Source != null && row.Source.CanRecord)
                    _recorderOrder.Add(row.Index);
            }
            else
            {
                if (!row.IsChecked)
                    _recorderOrder.Remove(row.Index);
            }
        }

        /// <summary>
        /// Static callback shared by several dependency properties. It reserializes whichever
        /// instance changed.
        /// </summary>
        private static void DP_Changed(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (d is RecordConfiguration)
                (d as RecordConfiguration).Serialize();
        }

        /// <summary>
        /// Builds a default capture folder. It takes the first configured record directory (the
        /// audio list when audio is true) or falls back to a Media path built from the session
        /// name. It then keeps only the part after the first colon, strips leading slashes, and
        /// joins it to the upper-cased drive.
        /// </summary>
        private string GenerateRecordFilePath(bool audio, string drive = "c:")
        {
            var session = SessionHandler.GetSessionHandler().GetSessionName();
            // create directory if it doesn't exist
            String outputDir = (audio ? DirectoryProperties.GetAllRecordDirectoriesForAudio(true) : DirectoryProperties.GetAllRecordDirectories(true)).FirstOrDefault();

            if (string.IsNullOrEmpty(outputDir))
                outputDir = String.Format("c:\\Media\\{0}\\{1}\\Capture", (audio ? "Sound and Music" : "Clips"), session);

            // set recordpath to media folder
            int pos = outputDir.IndexOf(":");
            // An empty drive, or a path without a colon, keeps the directory unchanged.
            if (pos >= 0 && !string.IsNullOrEmpty(drive))
                outputDir = System.IO.Path.Combine(drive.ToUpper(), outputDir.Remove(0, pos + 1).TrimStart('\\', '/'));
            return outputDir;
        }

        /// <summary>
        /// Runs every 50 ms. For each row whose recorder's AudioName has a meter in the mixer's
        /// VuLookup, the louder of the two values is converted from dB to a ratio. That raw peak is
        /// shown on the row, and the gain-scaled peak feeds the panel level.
        /// </summary>
        private void Vutimer_Tick(object sender, EventArgs e)
        {
            double dailyGainValue = 0;

            double? maxLevel = null;

            if (AudioMixer != null && AllRecordRows != null)
            {
                // Iterates over a snapshot because CreateRecorders can clear and refill the
                // collection while the timer runs.
                foreach (var item in AllRecordRows.ToArray())
                {
                    if (item.Recorder != null)
                    {
                        var audioName = item.Recorder.AudioName ?? string.Empty;
                        if (AudioMixer.VuLookup.ContainsKey(audioName))
                        {
                            double peakLevel = AudioUtilities.DBToRatio(Math.Max(AudioMixer.VuLookup[audioName].Item1, AudioMixer.VuLookup[audioName].Item2));
                            item.VULevel = peakLevel;

                            // The panel level reflects what will be written, so the row gain
                            // scales it. Example: peak ratio 0.5 with gain 0.1 contributes 0.05.
                            peakLevel *= item.Gain;

                            // The row with Index 0 supplies a fallback level, used when no checked
                            // row has a meter.
                            if (item.Index == 0)
                                dailyGainValue = peakLevel;
                            if (item.IsChecked && (maxLevel == null || peakLevel > maxLevel))
                                maxLevel = peakLevel;
                        }
                    }
                }
            }

            // The result is the largest gained peak among checked rows, otherwise the first row's
            // gained peak, otherwise 0.
            VULevel = maxLevel ?? dailyGainValue;
        }

        /// <summary>
        /// Adds a finished chop to the share and the replay DDR, but only if the file can be found.
        /// A cached answer is acted on immediately under the lock. Otherwise a background task
        /// checks the disk, which may be a remote share, and marshals the add back to the UI
        /// thread.
        /// </summary>
        private void AddClipToDDR(RecordRow replayItem, string base_name, string filename, string row_comment, double clipIn, double? chopOut, bool recording, string thumbnailPath, bool replay = false, bool preview = false)
        {
            // For NDI-type rows the message adds a hint about the remote system, since the path
            // then refers to that system's media.
            string errorString = string.Format("REPLAY : Could not open path!{0}", replayItem.RecordType == RecordTypeEnum.NDI ? " Please enable 'Share Media Folders' on the remote system." : string.Empty);

            // A cached "missing" answer posts the error without touching the disk again. The cache
            // only fills while recording, so a stopped session always rechecks.
            lock (_fileExistsDic)
            {
                if (_fileExistsDic.ContainsKey(filename))
                {
                    if (_fileExistsDic[filename])
                        AddClipToDDRInternal(replayItem, base_name, filename, row_comment, clipIn, chopOut, recording, thumbnailPath, replay, preview);
                    else
                    {
                        NotificationSystem.Instance.AddMessage(errorString,
                                                                    PriorityLevel.High,
                                                                    false,
                                                                    false);
                    }

                    return;
                }
            }

            Task t = new Task(() =>
            {
                try
                {
                    bool fileExists = new FileInfo(filename).Exists;
                    // Only caches while recording, because StopDashboardRecording clears the
                    // cache. An existing entry is never overwritten, so the first answer for a
                    // file sticks for the rest of the run.
                    if (IsRecording)
                    {
                        lock (_fileExistsDic)
                        {
                            if (!_fileExistsDic.ContainsKey(filename))
                                _fileExistsDic[filename] = fileExists;
                        }
                    }

                    if (fileExists)
                    {
                        // The clip add touches shortcuts and UI services, so it runs on the
                        // dispatcher thread.
                        Framework.UI.NetUtilities.InvokeIfNecessary(() => AddClipToDDRInternal(replayItem, base_name, filename, row_comment, clipIn, chopOut, recording, thumbnailPath, replay, preview));
                    }
                    else
                    {
                        NotificationSystem.Instance.AddMessage(errorString,
                                                                PriorityLevel.High,
                                                                false,
                                                                false);
                    }
                }
                catch
                {
                }
            });

            t.Start();
        }

        /// <summary>
        /// Sends the clip to its destinations through shortcuts. The comment and the base name are
        /// expanded through the data provider. The title uses the expanded base name only when it
        /// contains "%"; otherwise it is the file name without extension, e.g. "Cam 1 0003" for
        /// "...\Cam 1 0003.mov".
        /// </summary>
        private void AddClipToDDRInternal(RecordRow replayItem, string base_name, string filename, string row_comment, double clipIn, double? chopOut, bool recording, string thumbnailPath, bool replay = false, bool preview = false)
        {
            string comment = !string.IsNullOrEmpty(row_comment) ? _dataProvider.GetFinalString(row_comment) : string.Empty;
            string title = !string.IsNullOrEmpty(base_name) && base_name.Contains("%") ? _dataProvider.GetFinalString(base_name) : Path.GetFileNameWithoutExtension(filename);

            Shortcuts shortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();

            ShortcutEventArgs args = new ShortcutEventArgs();
            args.SetValue("filename", filename);
            args.SetValue("inpoint", clipIn);

            if (chopOut != null)
                args.SetValue("outpoint", chopOut.Value);

            if (!string.IsNullOrEmpty(title))
                args.SetValue("title", title);

            if (!string.IsNullOrEmpty(comment))
                args.SetValue("comment", comment);

            // add the new clip to the share
            if (AddToExport)
            {
                shortcuts.TriggerShortcut("share_add", args);
            }

            // add the new clip to the DDR
            if (!string.IsNullOrEmpty(ReplayDdr))
            {
                // The destination id prefixes the shortcut name, so "ddr2" targets
                // "ddr2_add_to_playlist".
                var columnNum = ReplayDdr;

                ShortcutEventArgs evArgs = new ShortcutEventArgs();
                evArgs.ShortcutName = columnNum + "_add_to_playlist";

                evArgs.SetValue("filename", filename);
                evArgs.SetValue("select", true);

                // An alias is sent only when the row has a base name; it is the title computed
                // above.
                if (!String.IsNullOrEmpty(base_name))
                    evArgs.SetValue("alias", title);
                if (!String.IsNullOrEmpty(comment))
                    evArgs.SetValue("comment", comment);
                // The chop values are read from the row's ChopState at the moment of the call,
                // which is after Recorder_TimecodeUpdated has called Reset on it.
                if (replayItem.ChopState.chop != null)
                    evArgs.SetValue("chop", replayItem.ChopState.chop.Value);

                evArgs.SetValue("chop_index", replayItem.ChopState.chop_index);

                evArgs.SetValue("select", true);
                if (recording)
                {
                    evArgs.SetValue("recording", true);
                    // recorder_index is the row's position in ReplayRecordRows, or -1 when the row
                    // is not in that array.
                    evArgs.SetValue("recorder_index", ReplayRecordRows.ToList().IndexOf(replayItem));
                }
                evArgs.SetValue("current", true);
                evArgs.SetValue("inpoint", clipIn);

                if (chopOut != null)
                    evArgs.SetValue("outpoint", chopOut.Value);

                if (!String.IsNullOrEmpty(thumbnailPath))
                    evArgs.SetValue("thumbnail_path", thumbnailPath);

                evArgs.SetValue("speed", ReplaySpeed);

                if (replay)
                    evArgs.SetValue("replay", true);
                
                shortcuts.TriggerShortcut(evArgs.ShortcutName, evArgs);

                // Only non-replay adds can set the replay DDR as row B of the first switcher pane,
                // and only when preview is requested.
                if (!replay)
                {
                    if (preview)
                        Components.UI.Services.Interfaces.Services.ServiceResolver.ResolveService<Components.UI.Services.Interfaces.Services.ISwitcherPanesCollection>()[0].SetRowB(ReplayDdr);
                }
            }
        }

        /// <summary>
        /// Renders a thumbnail for the chop and adds the clip to the DDR. The thumbnail goes into
        /// the session cache folder under a new GUID name, so concurrent chops never share a file.
        /// Rendering runs in a background task and only when a replay DDR is set.
        /// </summary>
        private void AddChop(RecordRow replayItem, string filename, string row_comment, double chopIn, double? chopOut, bool replay = false)
        {
            if (replayItem == null)
                return;

            // Create a thumbnail for it
            string path = Path.Combine(SessionHandler.GetSessionHandler().GetDirectory(), "presets\\cache\\thumbnails");
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            string thumbnailPath = Path.Combine(path, String.Format("{0}.png", Guid.NewGuid()));
            // Captured before the task starts, because a following Chop increments chop_index and
            // the thumbnail must be tied to this chop.
            int chopIndex = replayItem.ChopState.chop_index;

            // set thumbnail on DDR
            if (!String.IsNullOrEmpty(ReplayDdr))
            {
                Task.Run(() =>
                {
                    try
                    {
                        using (RecordingFileInfo rfh = new RecordingFileInfo(filename))
                        {
                            // Frames per unit of duration are used to convert the in point to a
                            // frame. Example: 3000 frames over a duration of 100 gives 30; an in
                            // point of 12.5 selects frame 375, capped at the last frame count.
                            double fps = (double)rfh.NumberOfFrames() / (double)rfh.Duration();
                            rfh.RenderIcon(thumbnailPath, (int)Math.Min(rfh.NumberOfFrames(), chopIn * fps));

                            var ddr = ReplayDdr;
                            var script = ddr + "_set_clip_thumbnail";
                            ShortcutEventArgs ev = new ShortcutEventArgs();
                            ev.ShortcutName = script;

                            ev.SetValue("record_filename", filename);
                            ev.SetValue("thumbnail_filename", thumbnailPath);
                            // The DDR pairs the thumbnail with its clip by record_filename and
                            // chop_index, since the clip is added separately below without a
                            // thumbnail.
                            ev.SetValue("chop_index", chopIndex);

                            Shortcuts.GetShortcuts().TriggerShortcut(script, ev);

                            // schedule the thumbnail image for deletion
                            if (thumbnailPath != null)
                                Components.UI.DDR.ThumbnailGenerator.Instance.DeferedDeleteThumbnail(thumbnailPath);
                        }
                    }
                    catch
                    {
                    }
                });
            }

            // Added with recording set to true and no thumbnail, so the clip appears without
            // waiting for the render.
            AddClipToDDR(replayItem, replayItem != null ? replayItem.BaseName : null, filename, row_comment, chopIn, chopOut, true, null, replay);
        }

        /// <summary>
        /// One-time setup once the control is in the tree. The initialize action creates the data
        /// provider, loads the session, builds the rows, attaches the replay shortcuts and starts
        /// the VU meter. It runs immediately, or is deferred until the live service has processed
        /// its configuration.
        /// </summary>
        private void RecordConfig_Loaded(object sender, RoutedEventArgs e)
        {
            // Skipped on any later Loaded and in the designer.
            if (bRecordConfigAlreadyLoaded || DesignerProperties.GetIsInDesignMode(this))
                return;

            bRecordConfigAlreadyLoaded = true;

            ContentControl content = Components.UI.Controls.ControlsHelper.FindChild<ContentControl>(Application.Current.MainWindow, "LowerTabContentControl");
            UserControl tabPane = content == null ? null : (UserControl)content.Template.FindName("LowerTabPane", content);
            UserControl DDR1 = tabPane == null ? null : tabPane.FindName("DDR1") as UserControl;
            PresetDock presetDock1 = DDR1 == null ? null : (PresetDock)DDR1.FindName("Preset_Dock");

            UserControl DDR2 = tabPane == null ? null : tabPane.FindName("DDR2") as UserControl;
            PresetDock presetDock2 = DDR2 == null ? null : (PresetDock)DDR2.FindName("Preset_Dock");

            List<string> _SelectedItems = new List<string>();
            List<string> _SelectedStillItems = new List<string>();

            Action initialize = () =>
            {
                _dataProvider = new DataLinkDataProvider();
                Comment_TextBox.DataProvider = _dataProvider;
                SwitcherTeeSettings = SwitcherTeeSettings.Instance;

                if (!RecordConfiguration.MultiplePlaylist)
                {
                    ObjectDataProvider clsource = (ObjectDataProvider)FindResource("TheColumnListSource");
                    addToPlaylistComboBox.Visibility = System.Windows.Visibility.Collapsed;
                }

                // Must precede CreateRecorders so the saved recorder elements are cached when rows
                // are created.
                Deserialize();

                // CreateRecorders is called on the instance registered as the record service. It
                // still returns early unless both network recorder lists are set.
                var record_service = Components.UI.Services.Interfaces.Services.ServiceResolver.ResolveService<Components.UI.Services.Interfaces.Services.IRecordService>() as RecordConfiguration;
                if (record_service != null)
                    record_service.CreateRecorders();

                // These handlers receive changes from macros or external controls. The property
                // setters they call forward changes back to macro recording, and the setters'
                // equality checks stop the loop.
                Shortcuts.GetShortcuts().AttachToShortcut("record_chop_source", ChopSourceHandler);
                Shortcuts.GetShortcuts().AttachToShortcut("replay_clip_duration", ClipDurationHandler);
                Shortcuts.GetShortcuts().AttachToShortcut("replay_clip_speed", ClipSpeedHandler);
                Shortcuts.GetShortcuts().AttachToShortcut("replay_clip_destination", ClipDestinationHandler);
                Shortcuts.GetShortcuts().AttachToShortcut("record_add_export", RecordAddToExportHandler);

                // start the VU
                _vutimer = new DispatcherTimer();
                // The 50 ms interval gives the meter roughly twenty updates per second on the
                // dispatcher thread.
                _vutimer.Interval = TimeSpan.FromMilliseconds(50);
                _vutimer.Tick += Vutimer_Tick;
                _vutimer.Start();

                // The same session element is read again to pick up the share flag and the plugin
                // ids of the selected media sites.
                XElement data = SessionHandler.GetSessionHandler().GetXmlElement(typeof(RecordConfiguration).Namespace + ".RecordConfig");
                if (data != null)
                {
                    if (data.Attribute("add_to_share") != null && (bool)data.Attribute("add_to_share"))
                        AddToExport = true;

                    if (data.Element("media_sites") != null && data.Element("media_sites").Elements("site") != null)
                    {
                        data.Element("media_sites").Elements("site").ForEach(item =>
                        {
                            if (item.Attribute("plugin_id") != null)
                                _SelectedItems.Add(item.Attribute("plugin_id").Value);
                        });
                    }

                    if (data.Element("still_media_sites") != null && data.Element("still_media_sites").Elements("site") != null)
                    {
                        data.Element("still_media_sites").Elements("site").ForEach(item =>
                        {
                            if (item.Attribute("plugin_id") != null)
                                _SelectedStillItems.Add(item.Attribute("plugin_id").Value);
                        });
                    }
                }
            };

            // If the live service exists but has not yet reported DDRIndeciesForReplay,
            // initialization waits for its ConfigProcessed event. Without the service, it runs at
            // once.
            Components.UI.Services.Interfaces.Services.ITCHDLiveService TchdLiveService = Components.UI.Services.Interfaces.Services.ServiceResolver.ResolveService<Components.UI.Services.Interfaces.Services.ITCHDLiveService>();
            if (TchdLiveService == null || TchdLiveService.DDRIndeciesForReplay != null)
                initialize();
            else
                TchdLiveService.ConfigProcessed += (object d, EventArgs ev) => initialize();
        }

        private void Record_Continue_Click(object sender, RoutedEventArgs e)
        {
            // Closes the hosting popup by walking up from the clicked button.
            ControlsHelper.FindSpecificParentAndDoAction<Popup>(sender as Button, (Popup pop) => pop.IsOpen = false);
        }

        /// <summary>
        /// Queues a chop-out point and lets Recorder_TimecodeUpdated emit the clip once recording
        /// passes it. Without an in point: chopOut = max(duration + 1, RecordedTimecode) and chopIn
        /// = chopOut - duration. Example: ReplayDuration 5, dur_factor 1, RecordedTimecode 42 gives
        /// out 42 and in 37; at RecordedTimecode 3 it gives out 6 and in 1.
        /// </summary>
        public void Chop(RecordRow replayItem, bool ignoreIn, bool replay = false, double dur_factor = 1.0)
        {
            if (replayItem.Recorder == null)
                return;

            double duration = ReplayDuration * dur_factor;

            // Numbers every chop. The DDR uses the number to match the later thumbnail to its
            // clip.
            replayItem.ChopState.chop_index++;
            if (ignoreIn)
                replayItem.ChopState.hasChopIn = false;

            // Locked because Recorder_TimecodeUpdated reads and removes chopOuts under the same
            // lock from recorder event threads.
            lock (replayItem.ChopState.chopOuts)
            {
                // With an in point set by record_reset, the out point is one unit ahead of the
                // current timecode and the stored chopIn is kept. Example: in point 30, timecode
                // 42 gives a clip from 30 to 43.
                double chopOut = replayItem.ChopState.hasChopIn ? replayItem.Recorder.RecordedTimecode + 1 : Math.Max(duration + 1, replayItem.Recorder.RecordedTimecode);
                if (!replayItem.ChopState.hasChopIn)
                    replayItem.ChopState.chopIn = chopOut - duration;

                replayItem.ChopState.chopOuts.Add(chopOut);
            }

            // The in point is consumed by this chop, so the next chop falls back to the duration
            // rule unless record_reset runs again.
            replayItem.ChopState.hasChopIn = false;
            replayItem.ChopState.replay = replay;

            replayItem.Recorder.StartRecording();
        }

        /// <summary>
        /// Decides by the cached IsRecording flag, not by querying the recorders.
        /// </summary>
        public void ToggleRecord()
        {
           if (IsRecording)
            {
                StopDashboardRecording();
            }
            else
            {
                StartDashboardRecording();
            }
        }

        /// <summary>
        /// An optional override changes ReplayDdr first. The current destination is then pushed to
        /// the timewarp_delegate and shatner_delegate shortcuts, and everything is persisted.
        /// </summary>
        public void SetWhichDDR(string forceDDR = null)
        {
            if (!string.IsNullOrEmpty(forceDDR))
                ReplayDdr = forceDDR;

            // tell TimeWarp and Shatner
            ShortcutEventArgs args = new ShortcutEventArgs("timewarp_delegate", ReplayDdr);
            Shortcuts.GetShortcuts().TriggerShortcut("timewarp_delegate", args, ShortcutProcessing.Auto);

            args = new ShortcutEventArgs("shatner_delegate", ReplayDdr);
            Shortcuts.GetShortcuts().TriggerShortcut("shatner_delegate", args, ShortcutProcessing.Auto);

            Serialize();
        }

        /// <summary>
        /// Posts Message to the notification system only when bNotificationSystem is set; otherwise
        /// it does nothing.
        /// </summary>
        private void ShowWarning(bool bShowRecConfigWarning, string Message, bool bNotificationSystem, PriorityLevel errLvl)
        {

            if (bNotificationSystem)
            {
                NotificationSystem.Instance.AddMessage(Message, errLvl, false, false);
            }
        }

        /// <summary>
        /// Must be called by the owner to enable the recording shortcuts; the constructor does not
        /// attach them. record_chop and record_chop_noreplay share one handler that checks the name
        /// suffix.
        /// </summary>
        public void AttachHandlersToShortcuts()
        {
            Shortcuts shortcuts = Shortcuts.GetShortcuts();
            shortcuts.AttachToShortcut("record_toggle", OnRecordToggleShortcut);
            shortcuts.AttachToShortcut("record_start", OnRecordStartShortcut);
            shortcuts.AttachToShortcut("record_start_and_chop", OnRecordStartAndChopShortcut);
            shortcuts.AttachToShortcut("record_start_and_chop_by_name", OnRecordStartAndChopByNameShortcut);
            shortcuts.AttachToShortcut("record_replay", OnRecordStartAndReplayShortcut);
            shortcuts.AttachToShortcut("record_replay_cs", OnRecordStartAndReplayCSShortcut);
            shortcuts.AttachToShortcut("record_stop", OnRecordStopShortcut);
            shortcuts.AttachToShortcut("record_stop_index", OnRecordStopIndexShortcut);
            shortcuts.AttachToShortcut("record_reset", OnRecordResetShortcut);
            shortcuts.AttachToShortcut("record_chop", OnRecordChopShortcut);
            shortcuts.AttachToShortcut("record_chop_noreplay", OnRecordChopShortcut);
            shortcuts.AttachToShortcut("record_setting", OnRecordSettingShortcut);
            shortcuts.AttachToShortcut("record_filename", BaseFilename_firstrow_ShortcutHandler);
            shortcuts.AttachToShortcut("record_set_filename", BaseFilename_ShortcutHandler);
            shortcuts.AttachToShortcut("replayddr_show_on_switcher", OnReplayDdrShowOnShortcut);
        }
        /// <summary>
        /// Forwards the request to the current replay DDR. The arguments are cloned and renamed to
        /// "&lt;ddr&gt;_show_on_switcher", marked as delegated and kept out of the log. Nothing is
        /// sent when no destination is set.
        /// </summary>
        private void OnReplayDdrShowOnShortcut(object sender, ShortcutEventArgs e)
        {
            if (String.IsNullOrEmpty(ReplayDdr))
                return;

            var args = e.Clone();

            args.ShortcutName = ReplayDdr + "_show_on_switcher";
            args.Delegated = true;
            args.IsLogged = false;

            Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
        }
        /// <summary>
        /// Integer value 1 means start, any other integer means stop, and a missing or non-integer
        /// value toggles. A start while already recording does not restart; it re-publishes the
        /// toggle state as 1 and then 3.
        /// </summary>
        private void OnRecordToggleShortcut(object sender, ShortcutEventArgs e)
        {
            if (e.Value != null && e.Value.GetType() == typeof(int))
            {
                if ((int?)e.Value == 1)
                {
                    if (IsRecording)
                    {
                        Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("record_toggle", 1);
                        Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("record_toggle", 3);
                    }
                    else
                        StartDashboardRecording();
                }
                else
                    StopDashboardRecording();
            }
            else
                ToggleRecord(); 
        }

        private void OnRecordStartShortcut(object sender, ShortcutEventArgs e)
        {
            StartDashboardRecording();
        }

        /// <summary>
        /// The value is converted to a row index in ReplayRecordRows. Conversion failures and
        /// handler errors are swallowed.
        /// </summary>
        private void OnRecordStartAndChopShortcut(object sender, ShortcutEventArgs e)
        {
            try
            {
                ChopShortcutHandler(true, false, Convert.ToInt32(e.Value));
            }
            catch
            {
            }
        }

        private void OnRecordStartAndChopByNameShortcut(object sender, ShortcutEventArgs e)
        {
            try
            {
                const bool start = true;
                const bool ignoreIn = false;

                string row_name = (string)(e.Value);
                // replay is read only when present; a missing value means false. A value that is
                // not a bool throws and is swallowed, so nothing happens.
                bool replay = e.HasValue("replay") ? (bool)(e.GetValue("replay")) : false;

                ChopShortcutHandler(start, ignoreIn, null, row_name, replay);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Every parameter is optional. Inside ChopShortcutHandler a row_name takes precedence over
        /// row_index, and dur_factor scales ReplayDuration.
        /// </summary>
        private void OnRecordStartAndReplayShortcut(object sender, ShortcutEventArgs e)
        {
            try
            {
                const bool start = true;
                const bool ignoreIn = false;

                ChopShortcutHandler(start, ignoreIn, 
                                    e.HasValue("row_index") ? (int?)Convert.ToInt32(e.GetValue("row_index")) : (int?)null,
                                    e.HasValue("row_name") ? (string)(e.GetValue("row_name")) : null,
                                    e.HasValue("replay") ? (bool)(e.GetValue("replay")) : false,
                                    e.HasValue("dur_factor") ? Convert.ToDouble(e.GetValue("dur_factor")) : 1.0);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Accepts one pipe-separated string of key:value pairs. For example
        /// "name:Cam1|replay:true|dur_factor:1.5" chops the row for column Cam1 with 1.5 times the
        /// clip duration. Unknown keys and items without a colon are ignored. Nothing happens
        /// without a name.
        /// </summary>
        private void OnRecordStartAndReplayCSShortcut(object sender, ShortcutEventArgs e)
        {
            try
            {
                var value = e.Value as string;
                if (string.IsNullOrEmpty(value))
                    return;

                string row_name = null;
                bool replay = false;
                float dur_factor = 1.0f;

                var args = value.Split('|');

                foreach(string arg in args)
                {
                    if (!string.IsNullOrEmpty(arg))
                    {
                        // Only the text before the second colon is used as the value, so a value
                        // containing ':' is cut at it.
                        var parts = arg.Split(':');
                        if (parts == null || parts.Length < 2)
                            continue;

                        switch(parts[0])
                        {
                            case "name":
                                row_name = parts[1];
                                break;
                            case "replay":
                                bool.TryParse(parts[1], out replay);
                                break;
                            case "dur_factor":
                                // A failed parse makes TryParse write 0, so an invalid dur_factor
                                // produces a zero-length clip rather than keeping 1.0. Parsing
                                // follows the current culture.
                                float.TryParse(parts[1], out dur_factor);
                                break;
                            default:break;
                        }
                    }
                }

                if (string.IsNullOrEmpty(row_name))
                    return;

                const bool start = true;
                const bool ignoreIn = false;

                ChopShortcutHandler(start, ignoreIn, null, row_name, replay, dur_factor);
            }
            catch
            {
            }
        }
        /// <summary>
        /// The index counts only the checked ReplayRecordRows that have a recorder. Example: rows A
        /// (checked), B (unchecked), C (checked) with index 1 chops C. A named "index" int wins
        /// over the plain value, and an out-of-range index does nothing.
        /// </summary>
        private void OnRecordChopShortcut(object sender, ShortcutEventArgs e)
        {
            bool ignoreIn = false;
            int index = 0;
            try
            {
                if (e.HasValue("index") && e.GetValue("index") is int)
                {
                    index = (int)e.GetValue("index");
                }
                else if (e.Value is int)
                {
                    index = Convert.ToInt32(e.Value);
                }

                ignoreIn = e.HasValue("ignore_inpoint") && e.GetValue("ignore_inpoint") is bool ? (bool)e.GetValue("ignore_inpoint") : false;
            }
            catch
            {
            }

            // Shortcut names ending in "_noreplay", compared case-insensitively, queue the chop
            // with replay false.
            RecordRow[] thoseWhoDRecord = ReplayRecordRows.Where(r => r.Recorder != null && r.IsChecked).ToArray();
            if (index >= 0 && index < thoseWhoDRecord.Length)
                Chop(thoseWhoDRecord[index], ignoreIn, !e.ShortcutName.ToLower().EndsWith("_noreplay"));
        }

        /// <summary>
        /// Resolves a row by column name (checked and replayable rows only) or by index into
        /// ReplayRecordRows, then chops it. A chop is refused when RecordTimeCode is still 0, when
        /// the row has no recorder, or when its RecordedTimecode is at or above 60000000000. A
        /// refused chop posts a warning and sets IgnoreChopForInvalid.
        /// </summary>
        private void ChopShortcutHandler(bool start, bool ignoreIn, int? row_index = null, string row_name = null, bool replay = false, double dur_factor = 1.0)
        {
            var rows = ReplayRecordRows;
            if (rows.Length < 1)
            {
                if (start)
                {
                    var first = ReplayRecordRows.FirstOrDefault(r => !RecordSource.IsEmpty(r.Source));
                    if (first != null)
                        first.IsChecked = true;

                    rows = new RecordRow[] { first };
                }
            }

            if (rows.Length < 1)
                return;

            RecordRow row = null;

            if (!string.IsNullOrEmpty(row_name))
            {
                row = GetRecorderByColumnId(row_name, Services.Interfaces.Services.GetRecorderTypeEnum.Both, true) as RecordRow;
            }
            else if (row_index != null && row_index >= 0 && row_index < rows.Length)
            {
                row = rows[row_index.Value];
            }

            if (row != null)
            {
                // RecordTimeCode is reset to 0 on start and only becomes non-zero after the first
                // timecode update, so a chop immediately after starting lands in the warning
                // branch.
                if (RecordTimeCode != 0 && row.Recorder != null && row.Recorder.RecordedTimecode < 60000000000L)
                {
                    // If the dashboard is idle and the row is checked, a start request begins
                    // recording before chopping; otherwise the handler stops here.
                    if (!IsRecording && row.IsChecked)
                    {
                        if (start)
                            StartDashboardRecording();
                        else
                            return;
                    }

                    // Only rows with InstantReplay enabled whose recorder is running are chopped.
                    // Other rows pass the guard but do nothing.
                    if (row.InstantReplay && row.Recorder != null && row.Recorder.IsRecording)
                        Chop(row, ignoreIn, replay, dur_factor);
                    return;
                }
                else
                {
                    NotificationSystem.Instance.AddMessage("Avoid premature recording!",
                                                            PriorityLevel.High,
                                                            false,
                                                            false);

                    // Makes the next Recorder_StoppedRecording skip its add-to-playlist-finished
                    // notification once.
                    IgnoreChopForInvalid = true;
                }
            }
        }

        /// <summary>
        /// Consumed and reset by the first Recorder_StoppedRecording after it is set.
        /// </summary>
        public bool IgnoreChopForInvalid { get; set; }

        private void OnRecordStopShortcut(object sender, ShortcutEventArgs e)
        {
            StopDashboardRecording();
        }

        /// <summary>
        /// Stops a single row of ReplayRecordRows by index. A bad index, a null recorder or a
        /// conversion failure throws and is swallowed.
        /// </summary>
        private void OnRecordStopIndexShortcut(object sender, ShortcutEventArgs e)
        {
            try
            {
                int index = Convert.ToInt32(e.Value);
                var rows = ReplayRecordRows;

                rows[index].Recorder.StopRecording(true);
            }
            catch
            {
            }
        }

        private void OnRecordResetShortcut(object sender, ShortcutEventArgs e)
        {
            // ensure we're recording first
            var rows = ReplayRecordRows;
            // if we're not recording, start recording
            if (rows.Length < 1) return;
            if (!IsRecording)
                StartDashboardRecording();

            // now set in at the current position, 
            // if we're not checked, we'll get no recording placement
            foreach (RecordRow row in rows)
            {
                // Only running recorders receive the in point. Chop later uses it as the clip
                // start instead of counting back by ReplayDuration.
                if (row.Recorder != null && row.Recorder.IsRecording)
                {
                    row.ChopState.hasChopIn = true;
                    row.ChopState.chopIn = row.Recorder.RecordedTimecode;
                }
            }
        }

        private void ChopSourceHandler(object sender, ShortcutEventArgs e)
        {
            // The shortcut value is 1-based, so 2 selects ReplayRecordRows[1]. Values below 1 or
            // beyond the array select nothing.
            int ChopIndex = (int)e.Value - 1;
            RecordRow option = ChopIndex >= 0 && ChopIndex < ReplayRecordRows.Length ? ReplayRecordRows[ChopIndex] : null;

            // Only respect Chop Source if the source button is highlighted
            if (option == null || !option.IsChecked || option.Recorder == null)
                return;

            // only respect Chop Source if we're recording
            if (option.Recorder.IsRecording)
                Chop(option, true, true);
        }

        /// <summary>
        /// Accepts only double, float or decimal values. An integer duration is ignored here.
        /// </summary>
        private void ClipDurationHandler(object sender, ShortcutEventArgs e)
        {
            if (e.Value is double || e.Value is float || e.Value is decimal)
            {
                double value = Convert.ToDouble(e.Value);
                ReplayDuration = value;
            }
        }

        /// <summary>
        /// Accepts only an int value. Any other type leaves the speed unchanged.
        /// </summary>
        private void ClipSpeedHandler(object sender, ShortcutEventArgs e)
        {
            if (e.Value is int)
                ReplaySpeed = (int)e.Value;
        }

        /// <summary>
        /// Lower-cased so "DDR2" and "ddr2" name the same destination. A null value throws and is
        /// swallowed.
        /// </summary>
        private void ClipDestinationHandler(object sender, ShortcutEventArgs e)
        {
            try
            {
                ReplayDdr = e.Value.ToString().ToLower();
            }
            catch
            {
            }
        }

        private void RecordAddToExportHandler(object sender, ShortcutEventArgs e)
        {
            try
            {
                AddToExport = (bool)e.Value;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Forces a save even before CreateRecorders has enabled serialization.
        /// </summary>
        private void BaseFilename_firstrow_ShortcutHandler(object sender, ShortcutEventArgs e)
        {
            try
            {
                Serialize(true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets the base name of an ISO row. row_index defaults to 0 and indexes ISORecordRows, not
        /// AllRecordRows. The save is forced past the serialization guard.
        /// </summary>
        private void BaseFilename_ShortcutHandler(object sender, ShortcutEventArgs e)
        {
            try
            {
                if (!e.HasValue("filename"))
                    return;

                int row_index = 0;
                if (e.HasValue("row_index"))
                    row_index = int.Parse(e.GetValue("row_index").ToString());

                if (row_index >= 0 && row_index < ISORecordRows.Length)
                {
                    // set the base name and store it
                    ISORecordRows[row_index].BaseName = e.GetValue("filename").ToString();
                    Serialize(true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Applies one row setting from a macro. The format matches what RecordRowPropertyChanged
        /// emits, so recorded macros replay the same edits. Settings are ignored while recording,
        /// and both "setting" and "value" must be non-empty strings.
        /// </summary>
        private void OnRecordSettingShortcut(object sender, ShortcutEventArgs e)
        {
            if (IsRecording)
                return;

            try
            {
                if (!e.HasValue("setting") ||
                    !(e.GetValue("setting") is string) || string.IsNullOrEmpty(e.GetValue("setting") as string) ||
                    !e.HasValue("value") || !(e.GetValue("value") is string) || string.IsNullOrEmpty(e.GetValue("value") as string)
                    )
                    return;

                var setting = e.GetValue("setting") as string;
                var value = e.GetValue("value") as string;

                if (!string.IsNullOrEmpty(setting) && setting.StartsWith("row_"))
                {
                    // Finds the separator after the row number. Example: "row_12_folder" gives i =
                    // 6, number "12" and sub "folder"; the number is 1-based, so it addresses
                    // AllRecordRows[11].
                    int i = setting.IndexOf('_', 4);
                    if (i < 0)
                        return;

                    int index;
                    if (!int.TryParse(setting.Substring(4, i - 4), out index) || index < 1 || index > AllRecordRows.Count)
                        return;

                    index--;
                    string sub = setting.Substring(i + 1).ToLower();
                    if (string.IsNullOrEmpty(sub))
                        return;

                    var row = AllRecordRows[index];

                    // Sub-setting names are compared lower-cased. Unknown names fall to the
                    // default branch, where only "options_..." keys are acted on.
                    switch (sub)
                    {
                        case "ischecked":
                            bool val;
                            if (bool.TryParse(value, out val))
                            {
                                row.IsChecked = val;
                                UpdateRecorderSetOrder(row);
                            }
                            break;
                        case "source":
                            if (row.Recorder == null)
                                return;

                            // The source is matched by name, case-insensitively, within the
                            // recorder's own source list, and the row stores its position in that
                            // list.
                            var srcObj = row.Recorder.Sources.FirstOrDefault(s => string.Compare(value, s.Name, true) == 0);
                            if (srcObj == null)
                                return;

                            row.SourceIndex = row.Recorder.Sources.IndexOf(srcObj);
                            break;
                        case "folder":
                            row.Folder = value;
                            break;
                        case "basename":
                            row.BaseName = value;
                            break;
                        case "agc":
                            {
                                bool v;
                                if (bool.TryParse(value, out v))
                                    row.AGC = v;
                            }
                            break;
                        // The value is in dB and stored as a ratio. Example: "row_3_gain" with
                        // "-6" sets AllRecordRows[2].Gain to DBToRatio(-6).
                        case "gain":
                            {
                                double v;
                                if (double.TryParse(value, out v))
                                    row.Gain = AudioUtilities.DBToRatio(v);
                            }
                            break;
                        case "gain_delta":
                            {
                                double v;
                                if (double.TryParse(value, out v))
                                {
                                    // Adds the delta in dB and rejects results outside -60..20 dB.
                                    // Example: -20 dB plus 5 gives -15 and is applied; -58 minus 5
                                    // gives -63 and is ignored.
                                    var db = AudioUtilities.RatioToDB(row.Gain) + v;
                                    if (db < -60 || db > 20)
                                        return;

                                    row.Gain = AudioUtilities.DBToRatio(db);
                                }
                            }
                            break;

                        case "instantreplay":
                            {
                                bool v;
                                if (bool.TryParse(value, out v))
                                    row.InstantReplay = v;
                            }
                            break;
                        default:
                            // Recorder options arrive as "options_<key>" with a lower-cased value,
                            // mirroring what ShowRecordOptionsClicked records.
                            if (sub.StartsWith("options_") && row.Recorder != null && value != null)
                            {
                                var opt = sub.Substring("options_".Length);
                                    row.Recorder.ApplyMacorCommand(opt, value.ToLower());
                            }
                            break;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Lets the user pick a row's recording folder. The row comes from the clicked element's
        /// DataContext.
        /// </summary>
        private void RecordRowBrowseFolderClicked(object sender, EventArgs e)
        {
            if (!(sender is FrameworkElement))
                return;

            var row = (sender as FrameworkElement).DataContext as RecordRow;
            if (row == null)
                return;

            var dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.Description = "Select the directory that you want to use for recording.";
            dlg.RootFolder = Environment.SpecialFolder.MyComputer;

            // The folder is created first so the dialog can preselect it. Creation errors are
            // ignored and the path is still offered.
            if (row.Recorder != null && !string.IsNullOrEmpty(row.Folder))
            {
                try
                {
                    if (!System.IO.Directory.Exists(row.Folder))
                        System.IO.Directory.CreateDirectory(row.Folder);
                }
                catch { }

                dlg.SelectedPath = row.Folder;
            }

            // While the modal folder dialog is open, the hosting popup is kept open; otherwise
            // losing focus to the dialog would close it.
            var popup = Components.UI.Controls.ControlsHelper.FindSpecificParent<Popup>(this);
            if (popup != null)
            {
                popup.StaysOpen = true;
            }

            var ret = dlg.ShowDialog();

            if (popup != null)
            {
                popup.StaysOpen = false;
            }

            if (ret == System.Windows.Forms.DialogResult.OK)
            {
                row.Folder = dlg.SelectedPath;
            }
        }

        private void GainValueChanged(object sender, EventArgs e)
        {
            Serialize();
        }

        /// <summary>
        /// Adds a recorded file to the session's session_recordings list, unless its folder is one
        /// of the standard record directories or the file is already listed. Both checks ignore
        /// case. The element is created on first use and written back to the session.
        /// </summary>
        static internal void AddRecordPathToSession(string value)
        {
            if (string.IsNullOrEmpty(value))
                return;

            // The directory is lower-cased here, while the configured directories are lower-cased
            // in the comparison. Example: "E:\Rec\a.mov" is compared as "e:\rec".
            string recordFolder = System.IO.Path.GetDirectoryName(value);
            if (recordFolder != null)
            {
                recordFolder = recordFolder.ToLower();
            }

            if (Components.UI.Config.DirectoryProperties.GetAllRecordDirectories(true).Any((string dir) => dir.ToLower() == recordFolder))
                return;

            var element = SessionHandler.GetSessionHandler().GetXmlElement("session_recordings");
            if (element == null)
                element = new XElement("session_recordings");

            if (element.Elements("file").Any(file => file.Attribute("path") != null && file.Attribute("path").Value.ToLower() == value.ToLower()))
                return;

            element.Add(new XElement("file", new XAttribute("path", value)));
            SessionHandler.GetSessionHandler().SetXmlElement(element, true);
        }

        /// <summary>
        /// Opens the recorder's options dialog next to the clicked button. On OK it persists the
        /// options and records one record_setting macro per changed option, in the
        /// "row_&lt;n&gt;_options_&lt;key&gt;" form that OnRecordSettingShortcut understands.
        /// </summary>
        private void ShowRecordOptionsClicked(object sender, EventArgs e)
        {
            var button = sender as FrameworkElement;
            if (button == null)
                return;

            var row = button.DataContext as RecordRow;
            if (row == null || row.Recorder == null || !row.Recorder.HasOptions)
                return;

            var dlgModel = row.Recorder.Options;
            if (dlgModel == null)
                return;

            // Popup doesn't get rely well on top of other windows
            // So we don't allow to close recordConfigure while
            // Options dialog is open
            // It's much easier to control this flag than to make dialog window
            // be part of the same Window hierarchy

            var popup = Components.UI.Controls.ControlsHelper.FindSpecificParent<Popup>(this);
            if (popup != null)
                popup.StaysOpen = true;

            Point p = button.PointToScreen(new System.Windows.Point(button.ActualWidth, button.ActualHeight));
            // A copy of the options taken before the dialog opens is what
            // GetChangesForMacroRecording compares against to find the edits.
            DialogModel comparer = dlgModel.Clone() as DialogModel;

            row.Recorder.Options = DialogModel.OpenDialog(dlgModel, Application.Current.MainWindow, ClickAwayMode.Left, p, true);

            if (dlgModel.DialogResult == true)
            {
                Serialize();
                var comparison = row.Recorder.GetChangesForMacroRecording(comparer, row.Recorder.Options);

                if (comparison != null)
                {
                    foreach (var pair in comparison)
                    {
                        if (!string.IsNullOrEmpty(pair.Key))
                        {
                            ShortcutEventArgs e2 = new ShortcutEventArgs();
                            e2.ShortcutName = "record_setting";

                            // Uses the 1-based row number, e.g. Index 0 with key "bitrate" becomes
                            // "row_1_options_bitrate". A null value is sent as an empty string.
                            e2.SetValue("setting", string.Format("row_{0}_options_{1}", row.Index + 1, pair.Key));
                            e2.SetValue("value", pair.Value ?? string.Empty);

                            Shortcuts.GetShortcuts().SendShortcutToMacro(e2.ShortcutName, e2);
                        }
                    }
                }
            }

            if (popup != null)
            {
                // The popup is released after 50 ms on the dispatcher rather than immediately, so
                // the click that closed the dialog does not also dismiss the popup.
                Task.Run(() =>
                {
                    Thread.Sleep(50);
                    Dispatcher.BeginInvoke(new System.Action(() => { popup.StaysOpen = false; }));
                });
            }
        }

        /// <summary>
        /// Runs on the drive timer while recording. With no recorder running, it stops the timer.
        /// Otherwise it collects the drive prefixes of local record paths, skipping UNC paths and
        /// paths without "X:", and asks DriveManager for the worst restriction among those drives.
        /// </summary>
        void UpdateDrivesHandler(object sender, EventArgs e)
        {
            var recorders = (from r in AllRecordRows where r.Recorder != null && r.Recorder.IsRecording select r.Recorder).ToArray();
            if (recorders.Length < 1 && _updateDrivesTimer != null)
            {
                lock (_updateDrivesTimer)
                {
                    _updateDrivesTimer.Stop();
                }
                return;
            }

            var driveList = (from rec in recorders where !string.IsNullOrEmpty(rec.RecordPath) && !IoPathUtilities.PathIsUNC(rec.RecordPath) && rec.RecordPath.Length > 1 && rec.RecordPath[1] == ':' select rec.RecordPath.Substring(0, 2)).ToArray();

            string driveId = null;
            DriveRestriction restriction = DriveManager.Singleton.GetDrviesRestriction(driveList, out driveId);

            if (driveId != null)
                driveId = driveId.ToLower();

            // PreFatal only warns. NotReady and Fatal stop every recorder whose path is on the
            // reported drive. Warning is shown once per drive until recording stops.
            switch (restriction)
            {
                case DriveRestriction.PreFatal:
                    ShowWarning(true, string.Format(Framework.UI.Localization.Strings.DrivePreFatalMessage, driveId), true, PriorityLevel.Critical);
                    break;
                case DriveRestriction.NotReady:
                case DriveRestriction.Fatal:
                    var proList = new List<int>();

                    // The positions reported are 1-based within the running recorders array.
                    // Example: recorders 0 and 2 on the failing drive are listed as "1,3".
                    for (int i = 0; i < recorders.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(recorders[i].RecordPath) && recorders[i].RecordPath.ToLower().StartsWith(driveId))
                        {
                            proList.Add(i);
                            recorders[i].StopRecording(false);
                        }
                    }

                    if (proList.Count > 0 && driveId != null)
                        ShowWarning(true, string.Format((restriction == DriveRestriction.NotReady ? Framework.UI.Localization.Strings.DriveNotReadyMessage : Framework.UI.Localization.Strings.DriveFatalErrorMessage), driveId.ToUpper(), proList.Aggregate<int, string>("", (r, v) => r + (r.Length > 0 ? "," : "") + (v + 1).ToString())), true, PriorityLevel.Critical);
                    break;
                // The per-drive flag prevents the space warning from repeating every 20 seconds.
                case DriveRestriction.Warning:
                    lock (_recordingDrivesWarningSent)
                    {
                        if (!_recordingDrivesWarningSent.ContainsKey(driveId) || _recordingDrivesWarningSent[driveId] == false)
                        {
                            ShowWarning(true, string.Format(Framework.UI.Localization.Strings.DriveSpaceWarning, driveId), true, PriorityLevel.High);
                            _recordingDrivesWarningSent[driveId] = true;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the rows that may record now: checked, with a recorder, not ISO, and with a
        /// source that CanRecord. Over the cap, a warning is posted and only rows whose Index is
        /// among the first NumberOfNDIRecordings entries of _recorderOrder are kept. Example: cap
        /// 2, order [5, 1, 3] with rows 1, 3 and 5 eligible keeps rows 1 and 5, returned in
        /// AllRecordRows order.
        /// </summary>
        RecordRow[] GetLimitedRecordRowsWithWarning(bool start)
        {
            var eligibleRows = AllRecordRows.Where(row => row.IsChecked && row.Recorder != null && row.RecordType != RecordTypeEnum.ISO && row.Source != null && row.Source.CanRecord).ToArray();

            if (eligibleRows.Length > NumberOfNDIRecordings)
            {
                NotificationSystem system = NotificationSystem.Instance;

                system.AddMessage($"Maximum number of recordings is {NumberOfNDIRecordings}. Excess recordings {(start ? "have not been" : "will not be")} initiated.", PriorityLevel.Critical, false, false);

                var capped_recorder_order = _recorderOrder.Take(NumberOfNDIRecordings);

                eligibleRows = AllRecordRows.Where(row => row.IsChecked && row.Recorder != null && row.RecordType != RecordTypeEnum.ISO && row.Source != null && row.Source.CanRecord && capped_recorder_order.Contains(row.Index)).ToArray();

                return eligibleRows.ToArray();
            }
            else
                return eligibleRows.Take(NumberOfNDIRecordings).ToArray();
        }

        /// <summary>
        /// Reacts to edits on any row. It keeps the check order, saves the settings that are
        /// persisted, starts or stops a row's recorder when it is checked or unchecked
        /// mid-recording, and records the change as a record_setting macro. Property names are
        /// lower-cased so they match the OnRecordSettingShortcut cases.
        /// </summary>
        private void RecordRowPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string prop = e.PropertyName.ToLower();
            var row = sender as RecordRow;

            if (row == null)
                return;

            if (prop == "ischecked")
            {
                UpdateRecorderSetOrder(row);
            }

            if (prop == "ischecked" || prop == "sourceindex" || prop == "basename" || prop == "folder" || prop == "agc" || prop == "instantreplay" || prop == "comment")
                Serialize();

            object value = null;

            switch (prop)
            {
                case "source":
                    value = RecordSource.IsEmpty(row.Source) ? null : row.Source.Name;
                    break;
                case "ischecked":
                    value = row.IsChecked.ToString();

                    if (IsRecording)
                    {
                        if (row.IsChecked)
                        {
                            var eligibleRows = AllRecordRows.Where(r => r.IsChecked && r.Recorder != null && r.RecordType != RecordTypeEnum.ISO && r.Source != null && r.Source.CanRecord).ToArray();

                            // A newly checked row starts only if the total number of eligible rows
                            // is still within the cap. Otherwise it stays idle, and the call below
                            // posts the over-limit warning.
                            if (eligibleRows.Length <= NumberOfNDIRecordings && eligibleRows.Contains(row))
                                row.Recorder.StartRecording();
                        }
                        else
                        {
                            row.Recorder.StopRecording(false);
                        }

                        UpdateIsRecording();
                    }

                    GetLimitedRecordRowsWithWarning(false);
                    break;
                case "basename":
                    value = row.BaseName;
                    break;
                case "folder":
                    value = row.Folder;
                    break;
                case "agc":
                    value = row.AGC.ToString();
                    break;
                case "gain":
                    // Gain is sent in dB to match the "gain" setting, which converts it back to a
                    // ratio. Example: ratio 1 is sent as "0".
                    value = AudioUtilities.RatioToDB(row.Gain).ToString();
                    break;
                case "instantreplay":
                    value = row.InstantReplay;
                    break;
                case "comment":
                    value = row.Comment;
                    break;
            }

            // Properties without a case above leave value null and are not recorded as macros.
            if (value != null)
            {
                ShortcutEventArgs args = new ShortcutEventArgs();
                args.ShortcutName = "record_setting";
                args.SetValue("setting", String.Format("row_{0}_{1}", row.Index + 1, prop));
                args.SetValue("value", value);

                Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
            }

            if (((ISORecordRows != null && ISORecordRows.Contains(sender)) ||
                 (NDIRecordRows != null && NDIRecordRows.Contains(sender)))
                && prop == "canreplay" || prop == "instantreplay")
            {
                OnPropertyChanged("ReplayRecordRows");
            }
        }

        /// <summary>
        /// The column parameter is optional because only NDIInput rows are tied to a switcher
        /// column.
        /// </summary>
        private delegate RecordRow CreateRecorderDel(RecordTypeEnum rtype, int localIndex, Column column = null);

        /// <summary>
        /// Builds all record rows once both network lists are set. It first gives network recorders
        /// without a path a default one, then clears the old rows and creates one NDIOutput row per
        /// output recorder and one NDIInput row per switcher column with HasNDIOutput. It then
        /// rebuilds the typed arrays, notifies bindings, and finally enables serialization.
        /// </summary>
        void CreateRecorders()
        {
            int index = 0;

            if (_NetworkInputRecorders == null || _NetworkOutputRecorders == null || AllRecordRows == null)
                return;

            // Once both network lists and the row collection are non-empty, later calls return
            // without rebuilding.
            if (_NetworkInputRecorders.Count > 0 && _NetworkOutputRecorders.Count > 0 && AllRecordRows.Count > 0)
                return; // have already been called


            // The factory shares the outer index counter, so Index runs globally across all rows
            // while localIndex counts within a type. Example: 2 outputs and 3 NDI columns give
            // output rows Index 0–1 (local 0–1) and input rows Index 2–4 (local 0–2).
            CreateRecorderDel crCreateRecordRow = (rtype, localIndex, column) =>
            {
                var row = new RecordRow(this, rtype, index, localIndex);

                IRecorder recorder = null;

                // Starting headroom and gain depend on the type: ISO, MP4, MP3 and GPU rows start
                // at -20 dB, NDI-type rows at 0 dB. A saved gain overrides these below.
                switch (rtype)
                {
                    case RecordTypeEnum.NDIOutput:
                        row.Headroom = 0;
                        row.Gain = AudioUtilities.DBToRatio(0);

                        recorder = new NDIStandaloneRecorder(this, _dataProvider, row, localIndex);
                        break;
                    case RecordTypeEnum.NDIInput:
                        row.Headroom = 0;
                        row.Gain = AudioUtilities.DBToRatio(0);

                        recorder = new NDIStandaloneRecorder(this, _dataProvider, row, localIndex, column);
                        break;
                    case RecordTypeEnum.ISO:
                        row.Headroom = -20;
                        row.Gain = AudioUtilities.DBToRatio(-20);

                        recorder = new ISORecorder(this, _dataProvider, row);
                        break;
                    case RecordTypeEnum.MP4:
                    case RecordTypeEnum.MP3:
                        row.Headroom = -20;
                        row.Gain = AudioUtilities.DBToRatio(-20);

                        recorder = new TeeRecorder(this, _dataProvider, this.AudioMixer, row);
                        break;
                    case RecordTypeEnum.GPU:
                        row.Headroom = -20;
                        row.Gain = AudioUtilities.DBToRatio(-20);

                        recorder = new GPURecorder(this, _dataProvider, this.AudioMixer, row);
                        break;
                    case RecordTypeEnum.NDI:
                        row.Headroom = 0;
                        row.Gain = AudioUtilities.DBToRatio(0);

                        recorder = new NDIRecorder(this, _dataProvider, row);
                        break;
                }

                // Recorder events drive the recording flag, chop processing and angle info. A row
                // without a recorder keeps a null Recorder.
                if (recorder != null)
                {
                    recorder.StartedRecording += Recorder_StartedRecording;
                    recorder.StoppedRecording += Recorder_StoppedRecording;
                    recorder.TimecodeUpdated += Recorder_TimecodeUpdated;
                    recorder.PropertyChanged += Recorder_PropertyChanged;
                }

                row.Recorder = recorder;
                _allRecordRows.Add(row);

                // Only when nothing was saved: a first row of ISO type starts checked and enters
                // the check order.
                if (_recordRowsSerialization == null)
                    if (index == 0 && rtype == RecordTypeEnum.ISO)
                    {
                        row.IsChecked = true;
                        UpdateRecorderSetOrder(row);
                    }

                IEnumerable<XObject> xmlOptions = null;
                XElement xmlRow = null;

                try
                {
                    if (_recordRowsSerialization != null)
                    {
                        // A saved element matches on the type (enum parsed case-insensitively) and
                        // on its index equal to localIndex. A non-numeric index, or any other bad
                        // attribute, throws into the catch below. That skips the rest of this
                        // row's restore, including options and the default folder, and only logs
                        // the message.
                        xmlRow = _recordRowsSerialization.FirstOrDefault(elm =>
                            elm.Attribute("type") != null &&
                            elm.Attribute("index") != null &&
                            Enum.TryParse(elm.Attribute("type").Value, true, out RecordTypeEnum rtof) &&
                            rtype == rtof &&
                            (localIndex == (int)elm.Attribute("index")));

                        if (xmlRow != null)
                        {
                            if (xmlRow.Attribute("source_index") != null)
                                row.SourceIndex = (int)xmlRow.Attribute("source_index");
                            if (xmlRow.Attribute("checked") != null)
                            {
                                row.IsChecked = (bool)xmlRow.Attribute("checked");
                                UpdateRecorderSetOrder(row);
                            }
                            // "gain2" holds the current linear gain. The older "gain" attribute is
                            // read only when "gain2" is absent.
                            if (xmlRow.Attribute("gain2") != null)
                                row.Gain = (double)xmlRow.Attribute("gain2");
                            else
                                if (xmlRow.Attribute("gain") != null)
                                row.Gain = (double)xmlRow.Attribute("gain");

                            if (xmlRow.Attribute("agc") != null)
                                row.AGC = (bool)xmlRow.Attribute("agc");
                            if (xmlRow.Attribute("comment") != null)
                                row.Comment = xmlRow.Attribute("comment").Value;
                            // InstantReplay is restored only for rows that SupportInstantReplay,
                            // so a stale saved flag cannot enable replay elsewhere.
                            if (xmlRow.Attribute("replay") != null && row.SupportInstantReplay)
                                row.InstantReplay = (bool)xmlRow.Attribute("replay");
                            if (xmlRow.Attribute("folder") != null)
                            {
                                string folder = xmlRow.Attribute("folder").Value;

                                // Reverses the %session% substitution made by Serialize, using the
                                // current session path without its drive. Example:
                                // "E:%session%\Capture" with session "F:\Shows\Next" becomes
                                // "E:\Shows\Next\Capture".
                                if (!String.IsNullOrEmpty(folder) && folder.Contains("%session%"))
                                {
                                    string session_cut = SessionHandler.GetSessionHandler().GetDirectory();
                                    int x = session_cut.IndexOf(":");
                                    if (x >= 0)
                                        session_cut = session_cut.Remove(0, x + 1);

                                    session_cut = session_cut.TrimEnd('\\');

                                    folder = folder.Replace("%session%", session_cut);
                                }

                                row.Folder = folder;
                            }
                            if (xmlRow.Attribute("base_name") != null)
                                row.BaseName = xmlRow.Attribute("base_name").Value;
                            // Options attributes and child elements are passed to the recorder
                            // together as one sequence.
                            XElement opts = xmlRow.Element("options");
                            if (opts != null)
                                xmlOptions = opts.Attributes().Cast<XObject>().Concat(opts.Elements().Cast<XObject>()).ToArray();

                        }
                    }

                    // Assigned even when null, so a recorder without saved options receives null.
                    if (recorder != null)
                        recorder.XML = xmlOptions;

                    // Rows without a folder get a default capture path. The drive is chosen
                    // round-robin by global Index; with two drives, rows alternate between them.
                    if (string.IsNullOrEmpty(row.Folder))
                    {
                        int driveIndex = index % DriveManager.Drives.Count;
                        row.Folder = GenerateRecordFilePath((row.RecordType == RecordTypeEnum.MP3), DriveManager.Drives[driveIndex].Drive);
                    }
                }
                catch (Exception ex)
                {
                    DebugOut.FrameworkDebugOutput(ex.Message, "record_ui");
                }

                // Attached only after the saved values are applied, so restoring a row neither
                // re-serializes nor emits record_setting macros.
                row.PropertyChanged += RecordRowPropertyChanged;
                index++;

                return row;
            };

            // create recorder rows
            if (NetworkOutputRecorders != null)
            {
                // Before rows are created, every network recorder (outputs, then inputs) with an
                // empty Path receives a generated clip path.
                foreach (Framework.UI.Video.Network.Output.Recorder orec in NetworkOutputRecorders.Cast<Framework.UI.Video.Network.Output.Recorder>().Concat(NetworkInputRecorders.Cast<Framework.UI.Video.Network.Output.Recorder>()).ToArray())
                {
                    if (string.IsNullOrEmpty(orec.Path))
                    {
                        int driveIndex = index % DriveManager.Drives.Count;
                        orec.Path = GenerateRecordFilePath(false, DriveManager.Drives[driveIndex].Drive);
                    }
                }
            }

            // Reset so the first created row gets Index 0.
            index = 0;

            // Old rows are unsubscribed before clearing, so they stop triggering serialization and
            // macros.
            _allRecordRows.ForEach(r => r.PropertyChanged -= RecordRowPropertyChanged);
            _allRecordRows.Clear();

            // create recorder rows
            if (NetworkOutputRecorders != null)
            {
                // Output rows come first, one per network output recorder in list order.
                for (var i = 0; i < NetworkOutputRecorders.Count; i++)
                {
                    var newRow = crCreateRecordRow(RecordTypeEnum.NDIOutput, i);
                    newRow.SourceIndex = 0;
                }
            }

            // model for NDI input rows
            Components.UI.Switcher.Column[] arrNDIColumns = Components.UI.Switcher.ColumnList.GetColumnList().Where((Column x) => x.HasNDIOutput).ToArray();

            // Input rows follow the order of the switcher columns filtered by HasNDIOutput. Local
            // index i is the position in that filtered array, not in the full column list.
            for (var i = 0; i < arrNDIColumns.Length; i++)
            {
                var newRow = crCreateRecordRow(RecordTypeEnum.NDIInput, i, arrNDIColumns[i]);
                newRow.SourceIndex = 0;
            }

            // Create all used rows
            ISORecordRows = _allRecordRows.Where(r => r.RecordType == RecordTypeEnum.ISO).ToArray();
            // The typed arrays are snapshots of the freshly built collection and are replaced on
            // each rebuild.
            MP4RecordRows = _allRecordRows.Where(r => r.RecordType == RecordTypeEnum.MP4).ToArray();
            MP3RecordRows = _allRecordRows.Where(r => r.RecordType == RecordTypeEnum.MP3).ToArray();
            GPURecordRows = _allRecordRows.Where(r => r.RecordType == RecordTypeEnum.GPU).ToArray();
            NDIRecordRows = _allRecordRows.Where(r => r.RecordType == RecordTypeEnum.NDIOutput || r.RecordType == RecordTypeEnum.NDIInput).ToArray();
            NDIOutputRecordRows = _allRecordRows.Where(r => r.RecordType == RecordTypeEnum.NDIOutput).ToArray();
            NDIInputRecordRows = _allRecordRows.Where(r => r.RecordType == RecordTypeEnum.NDIInput).ToArray();
            // ReplayRecordRows is the same array as NDIRecordRows: outputs first, then inputs.
            // Every index-based chop or stop shortcut counts in that order.
            ReplayRecordRows = NDIRecordRows;

            // Bindings to the arrays refresh only through these notifications, because the arrays
            // are replaced rather than modified.
            OnPropertyChanged("ISORecordRows");
            OnPropertyChanged("MP4RecordRows");
            OnPropertyChanged("MP3RecordRows");
            OnPropertyChanged("GPURecordRows");
            OnPropertyChanged("NDIRecordRows");

            OnPropertyChanged("NDIOutputRecordRows");
            OnPropertyChanged("NDIInputRecordRows");

            OnPropertyChanged("ReplayRecordRows");

            // From here on Serialize writes to the session; before this point it returned early.
            _can_serialize = true;
        }

        /// <summary>
        /// Starts recording on the capped set of eligible rows. If no row is checked, the first ISO
        /// row with SourceIndex 0 is checked as a default; if there is none, an error is posted and
        /// nothing starts. Resetting RecordTimeCode to 0 blocks chops until the first timecode
        /// update arrives.
        /// </summary>
        public void StartDashboardRecording()
        {
            string error_message = "Recording failed - no sources are configured for capture.";

            if (!_allRecordRows.Any(x => x.IsChecked))
            {
                // If no indexes are selected on the dashboard, select the first one along the lines of V6
                var first = _allRecordRows.Where(x => x != null && x.RecordType == RecordTypeEnum.ISO && x.SourceIndex == 0).FirstOrDefault();
                if (first != null)
                {
                    first.IsChecked = true;
                    UpdateRecorderSetOrder(first);
                }
                else
                {
                    NotificationSystem.Instance.AddMessage(error_message, PriorityLevel.High, false, false);
                    return;
                }
            }

            // The same cap and check order as GetLimitedRecordRowsWithWarning apply here. An empty
            // result means no checked row can record and triggers the error message.
            var any_recording = GetLimitedRecordRowsWithWarning(true);

            if (any_recording.Length > 0)
            {
                foreach (var row in any_recording)
                {
                    row.Recorder.StartRecording();
                }
            }
            else
            {
                NotificationSystem.Instance.AddMessage(error_message, PriorityLevel.High, false, false);
            }

            RecordTimeCode = 0;

            UpdateIsRecording();
        }

        /// <summary>
        /// Stops every row's recorder, then makes sure enabled entries in the networked record
        /// configuration are switched off. That happens in a background loop started at most once
        /// at a time. Afterwards the recording flag is refreshed and the file-existence cache is
        /// cleared.
        /// </summary>
        public void StopDashboardRecording()
        {
            // Iterates over a snapshot, because stop events can change row state during the loop.
            foreach (var row in AllRecordRows.Where(x => x.Recorder != null).ToArray())
            {
                row.Recorder.StopRecording(false);
            }

            lock (_stop_output_recording_lock)
            {
                if (!_stop_output_recording)
                {
                    _stop_output_recording = true;

                    Task t = new Task(() =>
                    {
                        DateTime start = DateTime.Now;

                        ntrecord.Builder rb = ntrecord.CreateBuilder();
                        using (StateDataNonblocking<ntrecord.Builder> timer = new StateDataNonblocking<ntrecord.Builder>("Network.Output.Record.configuration", rb))
                        {
                            // Each pass syncs the shared state when needed, clears Enabled on
                            // every recorder entry in the builder, and leaves once ChangedAndSync
                            // reports true or four seconds have passed.
                            do
                            {
                                if (timer.SyncNeeded())
                                    timer.Sync();

                                for (int i = 0; i < rb.RecordersList.Count; i++)
                                {
                                    ntrecord.Types.recorder_type recorderType = rb.GetRecorders(i);
                                    if (recorderType.Enabled)
                                    {
                                        ntrecord.Types.recorder_type.Builder rtb = recorderType.ToBuilder();
                                        rtb.Enabled = false;
                                        rb.SetRecorders(i, rtb.Build());
                                    }
                                }

                                if (timer.ChangedAndSync())
                                    break;

                                TimeSpan span = DateTime.Now - start;
                                // Brute force - this really should rather listen to socket connection
                                if (span.TotalSeconds >= 4)
                                    break;
                            } while (true);
                        }

                        // Released under the lock so a later stop can start a new loop. The
                        // recording flag is then refreshed on the UI thread, since remote
                        // recorders may have changed state.
                        lock (_stop_output_recording_lock)
                        {
                            _stop_output_recording = false;
                        }

                        Framework.UI.NetUtilities.InvokeIfNecessary(new System.Action(UpdateIsRecording));
                    });

                    t.Start();
                }
            }

            UpdateIsRecording();

            // Cleared so the next recording run rechecks file existence from disk.
            lock (_fileExistsDic)
                _fileExistsDic.Clear();
        }

        /// <summary>
        /// Called as a recorder's timecode advances. It emits due chops for that recorder's row,
        /// updates the panel's timecode and framerate from the recorders, and refreshes angle info.
        /// </summary>
        void Recorder_TimecodeUpdated(object sender, EventArgs e)
        {
            var recorder = sender as IRecorder;
            if (recorder == null || !recorder.IsRecording)
                return;

            UpdatePage();

            RecordRow replayItem = recorder.Row;
            if (replayItem != null)
            {
                // Chop checks are throttled per row to one every 50 ms. lastTimecodeUpdate is
                // stamped in finally, so even a failed check waits the full interval.
                if ((DateTime.Now - replayItem.ChopState.lastTimecodeUpdate).TotalMilliseconds >= 50)
                {
                    try
                    {
                        bool isChop = false;
                        double chopIn = 0;
                        bool replay = false;
                        double? chopOut = null;
                        lock (replayItem.ChopState.chopOuts)
                        {
                            // Only the earliest queued out point is compared. Example: chopOuts
                            // [42, 50] at RecordedTimecode 42.3 pops 42; 50 waits for a later
                            // update, so two due chops are handled at least 50 ms apart.
                            isChop = replayItem.ChopState.chopOuts != null && replayItem.ChopState.chopOuts.Count > 0 && recorder.RecordedTimecode >= replayItem.ChopState.chopOuts[0];
                            if (isChop)
                            {
                                chopIn = replayItem.ChopState.chopIn;
                                chopOut = replayItem.ChopState.chopOuts[0];
                                replayItem.ChopState.chopOuts.RemoveAt(0);
                            }
                        }

                        replay = replayItem.ChopState.replay;

                        if (isChop)
                        {
                            // The chop state is reset before the clip is added, because chopIn,
                            // chopOut and replay have already been copied into locals.
                            replayItem.ChopState.Reset();
                            Framework.UI.NetUtilities.InvokeIfNecessary(new System.Action(() => AddChop(replayItem, recorder.RecordPath, recorder.Row.Comment, chopIn, chopOut, replay)));
                        }
                    }
                    finally
                    {
                        replayItem.ChopState.lastTimecodeUpdate = DateTime.Now;
                    }
                }
            }

            IEnumerable<RecordRow> all = AllRecordRows;
            // Among running, checked rows, the one with the largest Timecode supplies the panel
            // timecode. The framerate comes from the first row's recorder unless that is 0.
            var check = (all != null ? all : new RecordRow[0]).Where(r => r.Recorder != null && r.Recorder.IsRecording && r.IsChecked).OrderBy(r => r.Recorder.Timecode).ToList();
            double framerate = AllRecordRows.Count > 0 && AllRecordRows[0].Recorder != null ? AllRecordRows[0].Recorder.Framerate : 0;
            double timecode = 0;

            if (check.Count() > 0)
            {
                RecordRow awe = check.Last();
                if (framerate == 0)
                    framerate = awe.Recorder.Framerate;
                timecode = awe.Recorder.Timecode;
            }

            // Posted asynchronously so a recorder event thread never blocks on the UI thread.
            Framework.UI.NetUtilities.BeginInvokeIfNecessary(() =>
            {
                Framerate = framerate;
                RecordTimeCode = timecode;
            });

            // adding thhe angle info every time recorder's timecode is updated
            // it will skip making additional calls unless angle destinations change
            if (recorder.IsRecording && recorder.Timecode > 0.5)
                CreateAngles(replayItem);
        }

        /// <summary>
        /// Writes, next to a recording file, an XML list of every checked row's recording path and
        /// title, so a player can offer the other angles. Path changes are checked at most every
        /// 500 ms, and a change forces a rewrite. Writing happens on one background worker that
        /// drains a shared queue.
        /// </summary>
        void CreateAngles(RecordRow angle_row, bool force = false)
        {
            // Only recorders that implement IAnglesSupporter carry angle info.
            if (angle_row == null || angle_row.Recorder == null || !(angle_row.Recorder is IAnglesSupporter))
                return;

            //  make sure we are up to date with angle paths
            RecordRow[] angleRows = ((IEnumerable<RecordRow>)AllRecordRows ?? new RecordRow[0]).Where(r => r.Recorder != null && r.IsChecked).ToArray();

            lock (_creatingAnglesInfoLock)
            {
                // Paths are compared at most every 500 ms. Example: three checked rows where one
                // recorder switches to a new file makes the paths differ, so the cache is
                // refreshed and the write is forced.
                if ((DateTime.Now - _last_angle_check).TotalMilliseconds > 500)
                {
                    bool recalculate = false;
                    //  checking if recalculating IDs is really needed
                    if (_angle_paths == null || _angle_paths.Length != angleRows.Length)
                        recalculate = true;
                    else
                    {
                        for (var i = 0; i < _angle_paths.Length; i++)
                        {
                            if (angleRows[i] != null && angleRows[i].Recorder != null && _angle_paths[i] != angleRows[i].Recorder.RecordPath)
                            {
                                recalculate = true;
                                break;
                            }
                        }
                    }

                    if (recalculate)
                    {
                        _angle_paths = angleRows.Select(x => x == null || x.Recorder == null ? String.Empty : x.Recorder.RecordPath).ToArray();
                        force = true;
                    }

                    _last_angle_check = DateTime.Now;
                }
            }

            // Without a forced rewrite, a recorder whose InfoCreated is already set is skipped.
            if (!force && (angle_row.Recorder as IAnglesSupporter).InfoCreated)
                return;

            // Needs at least one other checked row, a record path and a source; a single angle
            // produces no list.
            if (angleRows.Where((RecordRow x) => x != angle_row).Count() <= 0 || string.IsNullOrEmpty(angle_row.Recorder.RecordPath) || angle_row.Source == null)
                return;

            lock (_creatingAnglesInfoLock)
            {
                if (!_angle_list.Contains(angle_row))
                    _angle_list.Add(angle_row);

                // If a worker is already running, the row is only queued. The flag is set under
                // the same lock that the worker clears it under, so a queued row is never left
                // behind.
                if (_creatingAnglesInfo)
                    return;
                _creatingAnglesInfo = true;
            }

            Task.Run(() =>
            {
                // Drains the queue. The exit clears the flag under the lock, so a row queued
                // concurrently either is picked up by this loop or starts a new worker.
                while (true)
                {
                    RecordRow row = null;
                    lock (_creatingAnglesInfoLock)
                    {
                        if (_angle_list.Count > 0)
                        {
                            row = _angle_list[0];
                            _angle_list.RemoveAt(0);
                        }

                        if (row == null)
                        {
                            _creatingAnglesInfo = false;
                            break;
                        }
                    }

                    // Rows whose file does not exist yet are dropped without retry. The next
                    // forced call queues them again.
                    if (File.Exists(row.Recorder.RecordPath))
                    {
                        var tree = new XElement("angles", angleRows.Where(x => !string.IsNullOrEmpty(x.Recorder.RecordPath))
                                                        .Select(x =>
                                                        {
                                                            // The title defaults to the source title. When the
                                                            // row has a base name, the recorded file name
                                                            // without extension is used instead.
                                                            string angle_title = x.Source.Title;

                                                            if (!String.IsNullOrEmpty(x.BaseName))
                                                            {
                                                                try
                                                                {
                                                                    angle_title = System.IO.Path.GetFileNameWithoutExtension(x.Recorder.RecordPath);
                                                                }
                                                                catch
                                                                {
                                                                }
                                                            }

                                                            // index is the row's position in AllRecordRows, not
                                                            // its Index property.
                                                            return new XElement("angle",
                                                                                new XAttribute("index", AllRecordRows.IndexOf(x)),
                                                                                new XAttribute("filename", x.Recorder.RecordPath),
                                                                                new XAttribute("title", angle_title)
                                                                                );
                                                        }));
                        string formatted_filename = row.Recorder.RecordPath;
                        var t1 = DateTime.Now;

                        try
                        {
                            bool created = false;
                            try
                            {
                                // The "path:name" form writes into an alternate data stream on the
                                // recording file itself. If that fails, a separate ".Angles"
                                // sidecar file is tried.
                                using (FileStream fs = NativeMethods.CreateFileStream(formatted_filename + ":WELLEDEX_RecordedAngles", FileAccess.Write, FileMode.Create, FileShare.None))
                                {
                                    byte[] dataToWrite = System.Text.Encoding.UTF8.GetBytes(tree.ToString());
                                    fs.Write(dataToWrite, 0, dataToWrite.Length);
                                    created = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                DebugOut.FrameworkDebugOutput(ex.Message, "record_ui:instant_replay");
                            }

                            if (!created)
                            {
                                // use our custom sidecar format
                                try
                                {
                                    using (FileStream fs = NativeMethods.CreateFileStream(formatted_filename + ".Angles", FileAccess.Write, FileMode.Create, FileShare.None))
                                    {
                                        byte[] dataToWrite = System.Text.Encoding.UTF8.GetBytes(tree.ToString());
                                        fs.Write(dataToWrite, 0, dataToWrite.Length);
                                        created = true;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    DebugOut.FrameworkDebugOutput(ex.Message, "record_ui:instant_replay");
                                }
                            }

                            // InfoCreated records whether either write succeeded, so a failed
                            // write is retried on the next timecode update.
                            if (row.Recorder is IAnglesSupporter)
                                (row.Recorder as IAnglesSupporter).InfoCreated = created;
                        }
                        catch
                        {
                            // On an unexpected error the row is marked done, so updates stop
                            // retrying it.
                            if (row.Recorder is IAnglesSupporter)
                                (row.Recorder as IAnglesSupporter).InfoCreated = true;
                        }
                        finally
                        {
                            // we want to wait for a bit to see whatever file label updates are done or are far enough along
                            // if it is true, let us not make calls above, otherwise - somehow we are in a rush
                            if ((DateTime.Now - t1).TotalMilliseconds > 200)
                            {
                                // A write that took over 200 ms is marked done regardless of the
                                // result.
                                if (row.Recorder is IAnglesSupporter)
                                    (row.Recorder as IAnglesSupporter).InfoCreated = true;
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Each angle file lists every other path, so a path change on any recorder forces a
        /// rewrite for all running rows.
        /// </summary>
        void Recorder_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // updating angle property
            if (e.PropertyName == "RecordPath")
            {
                foreach (var r in AllRecordRows)
                {
                    if (r.Recorder != null && r.Recorder.IsRecording)
                        CreateAngles(r, true);
                }
            }
        }

        /// <summary>
        /// Refreshes the recording flag and forces a fresh angle write, since starting can begin a
        /// new file.
        /// </summary>
        void Recorder_StartedRecording(object sender, EventArgs e)
        {
            UpdateIsRecording();

            if (sender is IRecorder)
            {
                // restarting angle for recording started event
                CreateAngles((sender as IRecorder).Row, true);
            }
        }

        /// <summary>
        /// When a recording ends, the replay DDR gets "&lt;ddr&gt;_add_to_playlist_finished" with
        /// the recorded path, unless a rejected chop set IgnoreChopForInvalid, which is consumed
        /// here. The row's chop state is then cleared and the angle info rewritten.
        /// </summary>
        void Recorder_StoppedRecording(object sender, EventArgs e)
        {
            var recorder = sender as IRecorder;
            if (recorder == null)
                return;

            if (!String.IsNullOrEmpty(ReplayDdr))
            {
                if (IgnoreChopForInvalid)
                {
                    IgnoreChopForInvalid = false;
                }
                else
                {
                    var columnNum = ReplayDdr;

                    ShortcutEventArgs args = new ShortcutEventArgs();
                    args.ShortcutName = columnNum + "_add_to_playlist_finished";
                    args.SetValue("filename", recorder.RecordPath);

                    Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
                }
            }

            var item = recorder.Row;
            if (item == null)
                return;

            // Pending chop-outs that were never reached are discarded when the recorder stops.
            item.ChopState.Reset();

            UpdateIsRecording();

            // restarting angle for recording stopped event
            CreateAngles(item, true);
        }

        /// <summary>
        /// Recomputes the recording flag from the recorders and acts only when it changes. A
        /// recorder that supports remote recording counts only if it was started locally, so
        /// remotely started recordings do not mark the panel as recording.
        /// </summary>
        private void UpdateIsRecording()
        {
            bool wasRecording = AllRecordRows.Any(x => x.Recorder != null && x.Recorder.IsRecording &&
                                                       (!(x.Recorder is IRemoteRecordSupporter) || (x.Recorder as IRemoteRecordSupporter).LocalyStarted));

            if (_isRecording != wasRecording)
            {
                _isRecording = wasRecording;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsRecording"));

                UpdatePage();

                if (IsRecordingChanged != null)
                {
                    // The event is raised on the UI thread, because this method also runs from
                    // recorder event threads.
                    Framework.UI.NetUtilities.InvokeIfNecessary(() => IsRecordingChanged?.Invoke(this, new EventArgs()));
                }

                // Starting sets the toggle state to 1 and starts the drive check (every 20 s at
                // background priority), creating the timer once. Stopping sets the state to 0,
                // stops the timer and clears the per-drive warnings.
                if (wasRecording)
                {
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("record_toggle", 1);

                    if (_updateDrivesTimer == null)
                    {
                        _updateDrivesTimer = new DispatcherTimer(TimeSpan.FromSeconds(20), DispatcherPriority.Background, UpdateDrivesHandler, base.Dispatcher);
                    }

                    lock (_updateDrivesTimer)
                    {
                        _updateDrivesTimer.Start();
                    }
                }
                else
                {
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("record_toggle", 0);

                    if (_updateDrivesTimer != null)
                    {
                        lock (_updateDrivesTimer)
                        {
                            _updateDrivesTimer.Stop();
                        }
                    }

                    // clean up pre-warning hints
                    lock (_recordingDrivesWarningSent)
                        _recordingDrivesWarningSent.Clear();
                }
            }
        }
    }
}
