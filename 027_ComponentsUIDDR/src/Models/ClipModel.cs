using Components.UI.Config;
using Framework.UI;
using Framework.UI.Video.Events;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace Components.UI.DDR.Models
{
    /// <summary>
    /// One item of a DDR playlist: a media file (or a transition) with its in and out points,
    /// speed and audio level, what the clip info loader learned about the file, and the play
    /// state the engine reports. Times are in seconds of the file; Speed is in percent. For a
    /// transition Duration is the percentage of the transition file's own length.
    /// </summary>
    public class ClipModel : ViewModel
    {
        private static int _lastId;

        private readonly List<int> _usedIds = new List<int>();
        private readonly DDREventTrigger _onEventTrigger = new DDREventTrigger { Name = "OnEvent", IsEnabled = true };
        private readonly DDREventTrigger _offEventTrigger = new DDREventTrigger { Name = "OffEvent", IsEnabled = true };
        private int _id;
        private string _path;
        private string _alias;
        private string _comment;
        private string _tag;
        private string _thumbnailPath;
        private string _startMacroName;
        private string _stopMacroName;
        private double _duration;
        private double _clipIn;
        private double _clipOut;
        private double _speed = 100;
        private double _audioLevel = 1.0;
        private double _framerate;
        private double _startTime;
        private double _progressWidth;
        private double _transcodeProgress;
        private DirectoryProperties.ShortcutType _type;
        private bool _isValid = true;
        private bool _infoLoaded;
        private bool _fileExists;
        private bool _hasAudio;
        private bool _isPaused = true;
        private bool _isPlaying;
        private bool _onOutput;
        private bool _isRecording;
        private bool _isTranscoding;
        private bool _shouldTranscode;
        private bool _isTransition;
        private bool _isBoundTransition;
        private int _displayIndex;
        private List<PtzValue> _keyframes = new List<PtzValue>();

        // Run log times: selected is the time as playing clip, playing the time it ran unpaused.
        internal DateTime? _timeSelectedStarted;
        internal DateTime? _timeSelectedEnded;
        internal DateTime? _timePlayingStarted;
        internal DateTime? _timePlayingEnded;

        public ClipModel(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
            Id = Interlocked.Increment(ref _lastId);
        }

        #region Identity

        public PresetModel Preset { get { return Parent as PresetModel; } }

        /// <summary>
        /// The id the clip is sent to the engine with; the engine reports the playhead by it.
        /// A clip keeps answering to every id it had (UsedIds).
        /// </summary>
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                lock (_usedIds)
                    if (!_usedIds.Contains(value)) _usedIds.Add(value);
            }
        }

        public IEnumerable<int> UsedIds
        {
            get { lock (_usedIds) return _usedIds.ToArray(); }
        }

        public string Path
        {
            get { return _path; }
            set
            {
                if (value == _path) return;
                if (OriginalPath == null) OriginalPath = value;
                _path = value;
                NotifyPropertyChanged("Path", true);
                ClipInfoLoader.DoesFileExist(value, exists => FileExists = exists);
            }
        }

        /// <summary>
        /// The path the clip was first given, before it was converted or replaced (an angle, a
        /// transcoded file).
        /// </summary>
        public string OriginalPath { get; set; }

        public string Alias
        {
            get { return _alias; }
            set { if (value == _alias) return; _alias = value; NotifyPropertyChanged("Alias", true); }
        }

        public string Comment
        {
            get { return _comment; }
            set { if (value == _comment) return; _comment = value; NotifyPropertyChanged("Comment", true); }
        }

        public string Tag
        {
            get { return _tag; }
            set { if (value == _tag) return; _tag = value; NotifyPropertyChanged("Tag", true); }
        }

        public bool FileExists
        {
            get { return _fileExists; }
            set { if (value == _fileExists) return; _fileExists = value; NotifyPropertyChanged("FileExists"); }
        }

        #endregion

        #region Timing

        public double Duration
        {
            get { return _duration; }
            set
            {
                if (value == _duration) return;
                _duration = value;
                NotifyPropertyChanged("Duration", true);
                NotifyPropertyChanged("SafeClipOut");
                NotifyPropertyChanged("CalculatedDuration");
            }
        }

        public double ClipIn
        {
            get { return _clipIn; }
            set
            {
                if (value == _clipIn) return;
                _clipIn = value;
                NotifyPropertyChanged("ClipIn", true);
                NotifyPropertyChanged("CalculatedDuration");
            }
        }

        /// <summary>
        /// 0 plays to the end of the file.
        /// </summary>
        public double ClipOut
        {
            get { return _clipOut; }
            set
            {
                if (value == _clipOut) return;
                _clipOut = value;
                NotifyPropertyChanged("ClipOut", true);
                NotifyPropertyChanged("SafeClipOut");
                NotifyPropertyChanged("CalculatedDuration");
            }
        }

        /// <summary>
        /// The out point that can be played: ClipOut when it lies inside the file, else the end.
        /// </summary>
        public double SafeClipOut
        {
            get { return _clipOut > 0 && (_duration <= 0 || _clipOut < _duration) ? _clipOut : _duration; }
        }

        /// <summary>
        /// Seconds of the file between the in and out points.
        /// </summary>
        public double CalculatedDuration
        {
            get { return Math.Max(0, SafeClipOut - _clipIn); }
        }

        /// <summary>
        /// The transition file's length scaled by the transition's Duration percentage.
        /// </summary>
        public double TransitionCalculatedDuration
        {
            get { return TransitionDuration * (_duration > 0 ? _duration : 100) / 100.0; }
        }

        public double Speed
        {
            get { return _speed; }
            set { if (value == _speed) return; _speed = value; NotifyPropertyChanged("Speed", true); }
        }

        public double Framerate
        {
            get { return _framerate; }
            set { if (value == _framerate) return; _framerate = value; NotifyPropertyChanged("Framerate"); }
        }

        /// <summary>
        /// The file's embedded start timecode in seconds.
        /// </summary>
        public double StartTime
        {
            get { return _startTime; }
            set { if (value == _startTime) return; _startTime = value; NotifyPropertyChanged("StartTime"); }
        }

        /// <summary>
        /// Seconds in a duration given in frames of the session format.
        /// </summary>
        public static double EffectiveDurationInSec(double frames)
        {
            double fps = SwitcherProperties.Framerate;
            return fps > 0 ? frames / fps : frames;
        }

        #endregion

        #region Media

        public DirectoryProperties.ShortcutType Type
        {
            get { return _type; }
            set { if (value == _type) return; _type = value; NotifyPropertyChanged("Type"); }
        }

        public bool IsTitle { get; set; }

        public bool HasAudio
        {
            get { return _hasAudio; }
            set { if (value == _hasAudio) return; _hasAudio = value; NotifyPropertyChanged("HasAudio"); }
        }

        /// <summary>
        /// A ratio (1 is unity gain).
        /// </summary>
        public double AudioLevel
        {
            get { return _audioLevel; }
            set { if (value == _audioLevel) return; _audioLevel = value; NotifyPropertyChanged("AudioLevel", true); }
        }

        /// <summary>
        /// The level the recorder noted in the file, added to AudioLevel when played.
        /// </summary>
        public double? RecordedAudioLevel { get; set; }

        public bool IsValid
        {
            get { return _isValid; }
            set { if (value == _isValid) return; _isValid = value; NotifyPropertyChanged("IsValid"); }
        }

        public bool InfoLoaded
        {
            get { return _infoLoaded; }
            set { if (value == _infoLoaded) return; _infoLoaded = value; NotifyPropertyChanged("InfoLoaded"); }
        }

        public bool JustAdded { get; set; }

        public bool SelectOnAdd { get; set; }

        public bool PlayOnAdd { get; set; }

        public int ChopIndex { get; set; } = -1;

        public bool IsRecording
        {
            get { return _isRecording; }
            set { if (value == _isRecording) return; _isRecording = value; NotifyPropertyChanged("IsRecording"); }
        }

        /// <summary>
        /// Recorded by another machine: its growing length is read from the file itself.
        /// </summary>
        public bool IsExternalRecording { get; set; }

        public bool IsTranscoding
        {
            get { return _isTranscoding; }
            set { if (value == _isTranscoding) return; _isTranscoding = value; NotifyPropertyChanged("IsTranscoding"); }
        }

        public bool ShouldTranscode
        {
            get { return _shouldTranscode; }
            set { if (value == _shouldTranscode) return; _shouldTranscode = value; NotifyPropertyChanged("ShouldTranscode"); }
        }

        public double TranscodeProgress
        {
            get { return _transcodeProgress; }
            set { if (value == _transcodeProgress) return; _transcodeProgress = value; NotifyPropertyChanged("TranscodeProgress"); }
        }

        public List<PtzValue> Keyframes
        {
            get { return _keyframes; }
            set { _keyframes = value ?? new List<PtzValue>(); NotifyPropertyChanged("Keyframes", true); }
        }

        public bool HasKeyframes { get { return _keyframes.Count > 0; } }

        #endregion

        #region Transition

        public bool IsTransition
        {
            get { return _isTransition; }
            set { if (value == _isTransition) return; _isTransition = value; NotifyPropertyChanged("IsTransition"); }
        }

        /// <summary>
        /// A transition right after a clip; it shares the clip's display number.
        /// </summary>
        public bool IsBoundTransition
        {
            get { return _isBoundTransition; }
            set { if (value == _isBoundTransition) return; _isBoundTransition = value; NotifyPropertyChanged("IsBoundTransition"); }
        }

        public int CountOfBoundTransitionsToThisClip { get; set; }

        /// <summary>
        /// The transition file's own length in seconds.
        /// </summary>
        public double TransitionDuration { get; set; }

        public string TransitionAudioPath { get; set; }

        public string TransitionRevAudioPath { get; set; }

        /// <summary>
        /// "fade" or a transition file.
        /// </summary>
        public static bool IsFileTransition(string path)
        {
            if (string.IsNullOrEmpty(path)) return false;
            return string.Compare(path, "fade", true) == 0 || string.Compare(System.IO.Path.GetExtension(path), ".trans", true) == 0;
        }

        #endregion

        #region Display and play state

        public int DisplayIndex
        {
            get { return _displayIndex; }
            set { if (value == _displayIndex) return; _displayIndex = value; NotifyPropertyChanged("DisplayIndex"); }
        }

        public double ProgressWidth
        {
            get { return _progressWidth; }
            set { if (value == _progressWidth) return; _progressWidth = value; NotifyPropertyChanged("ProgressWidth"); }
        }

        /// <summary>
        /// The preset's playing clip.
        /// </summary>
        public bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                if (value == _isPlaying) return;
                _isPlaying = value;
                if (value)
                {
                    _timeSelectedStarted = DateTime.Now;
                    _timeSelectedEnded = null;
                    _timePlayingStarted = _isPaused ? (DateTime?)null : DateTime.Now;
                    _timePlayingEnded = null;
                }
                else
                {
                    _timeSelectedEnded = DateTime.Now;
                    if (_timePlayingStarted != null && _timePlayingEnded == null) _timePlayingEnded = DateTime.Now;
                }
                NotifyPropertyChanged("IsPlaying");
            }
        }

        public bool IsPaused
        {
            get { return _isPaused; }
            set
            {
                if (value == _isPaused) return;
                _isPaused = value;
                if (_isPlaying)
                {
                    if (!value && _timePlayingStarted == null) _timePlayingStarted = DateTime.Now;
                    if (value && _timePlayingStarted != null) _timePlayingEnded = DateTime.Now;
                }
                NotifyPropertyChanged("IsPaused");
            }
        }

        /// <summary>
        /// Asked to play while paused; the next resume runs it at the preset's speed.
        /// </summary>
        public bool ShouldPlay { get; set; }

        /// <summary>
        /// The engine shows this clip on the DDR's output.
        /// </summary>
        public bool OnOutput
        {
            get { return _onOutput; }
            set { if (value == _onOutput) return; _onOutput = value; NotifyPropertyChanged("OnOutput"); }
        }

        #endregion

        #region Thumbnail

        public bool IgnoreThumbnailOnLoad { get; set; }

        public string ThumbnailPath
        {
            get { return _thumbnailPath; }
            set { if (value == _thumbnailPath) return; _thumbnailPath = value; NotifyPropertyChanged("ThumbnailPath", true); }
        }

        public void SetThumbnail(string path, bool reload)
        {
            ThumbnailPath = path;
            if (Preset != null && Preset.DDR != null) Preset.DDR.OnThumbnailChanged(this, reload);
        }

        #endregion

        #region Macros

        /// <summary>
        /// The macro (its id) run when the clip starts playing; "[none]" or empty runs none.
        /// </summary>
        public string StartMacroName
        {
            get { return _startMacroName; }
            set
            {
                if (value == _startMacroName) return;
                _startMacroName = value;
                _onEventTrigger.ID = MacroId(value);
                NotifyPropertyChanged("StartMacroName", true);
            }
        }

        public string StopMacroName
        {
            get { return _stopMacroName; }
            set
            {
                if (value == _stopMacroName) return;
                _stopMacroName = value;
                _offEventTrigger.ID = MacroId(value);
                NotifyPropertyChanged("StopMacroName", true);
            }
        }

        private static Guid MacroId(string name)
        {
            Guid id;
            return Guid.TryParse(name, out id) ? id : Guid.Empty;
        }

        public bool TriggerMacroOnEvent()
        {
            return _onEventTrigger.Execute();
        }

        public bool TriggerMacroOffEvent()
        {
            return _offEventTrigger.Execute();
        }

        #endregion

        #region Frames and the standalone DDR's timeline

        /// <summary>
        /// Frames per second of the clip (its file's rate, else the session's).
        /// </summary>
        private double FramesPerSecond
        {
            get
            {
                if (_framerate > 0) return _framerate;
                return SwitcherProperties.Framerate > 0 ? SwitcherProperties.Framerate : 30;
            }
        }

        /// <summary>
        /// The frame of the file at the time (seconds), rounded to the nearest.
        /// </summary>
        public int ToFrames(double seconds)
        {
            return (int)Math.Round(seconds * FramesPerSecond);
        }

        public int FromFrames(double seconds)
        {
            return ToFrames(seconds);
        }

        /// <summary>
        /// The frame that holds the time: a time inside a frame counts as that frame's end.
        /// </summary>
        public int ToFramesFull(double seconds)
        {
            return (int)Math.Ceiling(seconds * FramesPerSecond - 1e-9);
        }

        public double FrameInMs
        {
            get { return 1000.0 / FramesPerSecond; }
        }

        /// <summary>
        /// The in point in frames (ClipIn).
        /// </summary>
        public int InOffsetDuration
        {
            get { return ToFrames(_clipIn); }
            set
            {
                PreviousInOffsetDuration = InOffsetDuration;
                ClipIn = value / FramesPerSecond;
            }
        }

        /// <summary>
        /// The in point before InOffsetDuration was last set.
        /// </summary>
        public int PreviousInOffsetDuration { get; private set; }

        /// <summary>
        /// The out point in frames (SafeClipOut); a still's length follows it.
        /// </summary>
        public int OutOffsetDuration
        {
            get { return ToFrames(SafeClipOut); }
            set
            {
                if (IsStill) Duration = value / FramesPerSecond;
                ClipOut = value / FramesPerSecond;
            }
        }

        /// <summary>
        /// The file's length in frames.
        /// </summary>
        public int MaxDuration
        {
            get { return ToFrames(_duration); }
        }

        public bool IsStill
        {
            get { return _type == DirectoryProperties.ShortcutType.STILL; }
        }

        /// <summary>
        /// The player's signed speed when the clip was last marked (negative plays backwards).
        /// </summary>
        public double Velocity { get; set; }

        /// <summary>
        /// In and out points may be set while the clip plays only on a clip still being recorded.
        /// </summary>
        public bool CanChangeInOutPointWhenPlaying
        {
            get { return _isRecording; }
        }

        private bool _isSelected;

        /// <summary>
        /// Selected in the DDR's clip list.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { if (value == _isSelected) return; _isSelected = value; NotifyPropertyChanged("IsSelected"); }
        }

        private bool _enabled = true;

        public bool Enabled
        {
            get { return _enabled; }
            set { if (value == _enabled) return; _enabled = value; NotifyPropertyChanged("Enabled"); }
        }

        private bool _isRenderNeeded;

        public event System.Windows.RoutedEventHandler IsRenderNeededChanged;

        /// <summary>
        /// The clip's frame must be shown again (its timeline entry changed).
        /// </summary>
        public bool IsRenderNeeded
        {
            get { return _isRenderNeeded; }
            set
            {
                if (value == _isRenderNeeded) return;
                _isRenderNeeded = value;
                IsRenderNeededChanged?.Invoke(this, new System.Windows.RoutedEventArgs());
            }
        }

        private ClipHandle _clipHandle;

        /// <summary>
        /// The clip's entry on the standalone DDR's timeline.
        /// </summary>
        public ClipHandle ClipHandle
        {
            get { return _clipHandle ?? (_clipHandle = new ClipHandle(this)); }
        }

        public MediaItem VideoItem { get; set; }

        public AudioItemBase AudioItem { get; set; }

        /// <summary>
        /// Where the clip starts on the timeline, in ms; CompoundOffset counts the clip's own in
        /// point too.
        /// </summary>
        public ulong Offset { get; set; }

        public ulong CompoundOffset
        {
            get { return Offset + (ulong)Math.Max(0, Math.Round(_clipIn * 1000)); }
        }

        public System.Windows.Media.ImageSource Thumbnail { get; set; }

        /// <summary>
        /// A copy of the clip for the DDR's preset.
        /// </summary>
        public ClipModel(DDRModel ddr, ClipModel source)
            : this(ddr == null ? null : ddr.Owner, ddr == null ? null : (ViewModel)ddr.CurrentPreset)
        {
            if (source == null) return;
            var xml = new XElement("clip");
            source.GetXML(xml);
            SetXML(xml);
            VideoItem = source.VideoItem;
            AudioItem = source.AudioItem;
            Offset = source.Offset;
        }

        #endregion

        public void NotifyAllProperties()
        {
            foreach (var property in GetType().GetProperties())
                NotifyPropertyChanged(property.Name);
        }

        #region xml methods

        public override bool GetXML(XElement elm)
        {
            return GetXML(elm, null);
        }

        /// <summary>
        /// The clip as the DDR saves it (the element's attributes; keyframes as children).
        /// path_converter rewrites the path, as a preset export stores it.
        /// </summary>
        public bool GetXML(XElement elm, Func<string, string> path_converter)
        {
            if (elm == null) return false;

            elm.Add(
                new XAttribute("path", (path_converter == null ? Path : path_converter(Path)) ?? ""),
                new XAttribute("alias", Alias ?? ""),
                new XAttribute("comment", Comment ?? ""),
                new XAttribute("tag", Tag ?? ""),
                new XAttribute("clipin", ClipIn),
                new XAttribute("clipout", ClipOut),
                new XAttribute("duration", Duration),
                new XAttribute("speed", Speed),
                new XAttribute("audio_level", AudioLevel),
                new XAttribute("start_macro", StartMacroName ?? ""),
                new XAttribute("stop_macro", StopMacroName ?? ""),
                new XAttribute("thumbnail", ThumbnailPath ?? ""),
                Keyframes.Select(k => new XElement("keyframe",
                    new XAttribute("pan", k.Pan),
                    new XAttribute("tilt", k.Tilt),
                    new XAttribute("zoom", k.Zoom),
                    new XAttribute("timecode", k.Timecode),
                    new XAttribute("time", k.RealTimecode ?? ""))));

            return true;
        }

        public override void SetXML(XElement elm)
        {
            SetXML(elm, null);
        }

        /// <summary>
        /// Missing attributes give the defaults of a new clip. The file's details are loaded again
        /// (InfoLoaded is cleared).
        /// </summary>
        public void SetXML(XElement elm, Func<string, string> path_converter)
        {
            if (elm == null) return;

            string path = (string)elm.Attribute("path") ?? "";
            Path = path_converter == null ? path : path_converter(path);
            Alias = (string)elm.Attribute("alias") ?? "";
            Comment = (string)elm.Attribute("comment") ?? "";
            Tag = (string)elm.Attribute("tag") ?? "";
            ClipIn = (double?)elm.Attribute("clipin") ?? 0;
            ClipOut = (double?)elm.Attribute("clipout") ?? 0;
            Duration = (double?)elm.Attribute("duration") ?? 0;
            Speed = (double?)elm.Attribute("speed") ?? 100;
            AudioLevel = (double?)elm.Attribute("audio_level") ?? 1.0;
            StartMacroName = (string)elm.Attribute("start_macro") ?? "";
            StopMacroName = (string)elm.Attribute("stop_macro") ?? "";
            ThumbnailPath = (string)elm.Attribute("thumbnail") ?? "";
            Keyframes = elm.Elements("keyframe").Select(k => new PtzValue
            {
                Pan = (double?)k.Attribute("pan") ?? 0,
                Tilt = (double?)k.Attribute("tilt") ?? 0,
                Zoom = (double?)k.Attribute("zoom") ?? 0,
                Timecode = (double?)k.Attribute("timecode") ?? 0,
                RealTimecode = (string)k.Attribute("time") ?? ""
            }).ToList();
            IsTransition = IsFileTransition(Path);
            InfoLoaded = false;
        }

        /// <summary>
        /// The clip as the DDR reports its playlist to the timecode clients: the names a shared
        /// playlist clip is read with (times in seconds, in and out with the start timecode).
        /// </summary>
        public XElement GetStatusXml()
        {
            return new XElement("clip",
                new XAttribute("id", Id),
                new XAttribute("name", string.IsNullOrEmpty(Alias) ? System.IO.Path.GetFileNameWithoutExtension(Path ?? "") : Alias),
                new XAttribute("path", Path ?? ""),
                new XAttribute("comment", Comment ?? ""),
                new XAttribute("frame_rate", Framerate.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("start_time", StartTime.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("end_time", (StartTime + Duration).ToString(CultureInfo.InvariantCulture)),
                new XAttribute("in_time", (StartTime + ClipIn).ToString(CultureInfo.InvariantCulture)),
                new XAttribute("out_time", (StartTime + SafeClipOut).ToString(CultureInfo.InvariantCulture)),
                new XAttribute("speed", Speed.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("is_playing", IsPlaying),
                new XAttribute("is_transition", IsTransition),
                Keyframes.Select(k => new XElement("keyframe",
                    new XAttribute("pan", k.Pan),
                    new XAttribute("tilt", k.Tilt),
                    new XAttribute("zoom", k.Zoom),
                    new XAttribute("timecode", k.Timecode),
                    new XAttribute("time", k.RealTimecode ?? ""))));
        }

        #endregion
    }
}
