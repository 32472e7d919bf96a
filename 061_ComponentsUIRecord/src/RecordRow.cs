using System;
using System.Collections.Generic;
using System.ComponentModel;
using Components.UI.Record.Interfaces;
using Components.UI.Services.Interfaces.Services;

namespace Components.UI.Record
{
    /// <summary>
    /// The kinds of recorder rows of the record panel.
    /// </summary>
    public enum RecordTypeEnum
    {
        NDI,
        NDIInput,
        NDIOutput,
        ISO,
        MP3,
        MP4,
        GPU,
        // The switcher's and CASP recorders (022's FlexDual watches them for IsRecording).
        SWIT,
        CASP
    }

    /// <summary>
    /// One recorder of the record panel: what it records (one of its recorder's sources), where
    /// (folder and base name), its audio (gain as a ratio, headroom in dB, AGC), whether it is
    /// checked to record and offered for instant replay, and the state of the replay chops taken
    /// from it. Index counts all rows, LocalIndex the rows of its kind.
    /// </summary>
    public class RecordRow : IRecordRow
    {
        private readonly RecordConfiguration _configuration;
        private IRecorder _recorder;
        private bool _isChecked;
        private bool _instantReplay;
        private string _folder;
        private string _baseName;
        private string _comment;
        private double _gain = 1.0;
        private double _headroom;
        private bool _agc;
        private int _sourceIndex;
        private double _vuLevel;

        public RecordRow(RecordConfiguration configuration, RecordTypeEnum type, int index, int localIndex)
        {
            _configuration = configuration;
            RecordType = type;
            Index = index;
            LocalIndex = localIndex;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public RecordTypeEnum RecordType { get; private set; }

        public int Index { get; private set; }

        public int LocalIndex { get; private set; }

        public IRecorder Recorder
        {
            get { return _recorder; }
            set
            {
                _recorder = value;
                OnPropertyChanged("Recorder");
                OnPropertyChanged("Source");
            }
        }

        /// <summary>
        /// The recorder's source at SourceIndex; null when it has none there.
        /// </summary>
        public IRecordSource Source
        {
            get
            {
                IList<IRecordSource> sources = _recorder == null ? null : _recorder.Sources;
                return sources == null || _sourceIndex < 0 || _sourceIndex >= sources.Count ? null : sources[_sourceIndex];
            }
        }

        public int SourceIndex
        {
            get { return _sourceIndex; }
            set
            {
                if (value == _sourceIndex) return;
                _sourceIndex = value;
                OnPropertyChanged("SourceIndex");
                OnPropertyChanged("Source");
            }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { if (value == _isChecked) return; _isChecked = value; OnPropertyChanged("IsChecked"); OnPropertyChanged("CanReplay"); }
        }

        /// <summary>
        /// Only the network rows are recorded as files that a DDR can play while they grow.
        /// </summary>
        public bool SupportInstantReplay
        {
            get { return RecordType == RecordTypeEnum.NDIInput || RecordType == RecordTypeEnum.NDIOutput || RecordType == RecordTypeEnum.NDI; }
        }

        public bool InstantReplay
        {
            get { return _instantReplay; }
            set
            {
                if (value && !SupportInstantReplay) return;
                if (value == _instantReplay) return;
                _instantReplay = value;
                OnPropertyChanged("InstantReplay");
                OnPropertyChanged("CanReplay");
            }
        }

        /// <summary>
        /// Replays can be taken from the row: offered for replay, with a source to record.
        /// </summary>
        public bool CanReplay
        {
            get { return _instantReplay && Source != null; }
        }

        public string Folder
        {
            get { return _folder; }
            set { if (value == _folder) return; _folder = value; OnPropertyChanged("Folder"); }
        }

        public string BaseName
        {
            get { return _baseName; }
            set { if (value == _baseName) return; _baseName = value; OnPropertyChanged("BaseName"); }
        }

        public string Comment
        {
            get { return _comment; }
            set { if (value == _comment) return; _comment = value; OnPropertyChanged("Comment"); }
        }

        /// <summary>
        /// The recording's level, a ratio (1 is unity gain).
        /// </summary>
        public double Gain
        {
            get { return _gain; }
            set { if (value == _gain) return; _gain = value; OnPropertyChanged("Gain"); }
        }

        /// <summary>
        /// The row's default level in dB (0 for network rows, -20 for the others).
        /// </summary>
        public double Headroom
        {
            get { return _headroom; }
            set { if (value == _headroom) return; _headroom = value; OnPropertyChanged("Headroom"); }
        }

        public bool AGC
        {
            get { return _agc; }
            set { if (value == _agc) return; _agc = value; OnPropertyChanged("AGC"); }
        }

        /// <summary>
        /// The recording's peak level, as the record panel measures it.
        /// </summary>
        public double VULevel
        {
            get { return _vuLevel; }
            set { if (value == _vuLevel) return; _vuLevel = value; OnPropertyChanged("VULevel"); }
        }

        public RecordChopState ChopState { get; } = new RecordChopState();

        /// <summary>
        /// Saves the record panel with this row's settings.
        /// </summary>
        public void Serialize()
        {
            if (_configuration != null)
                _configuration.Serialize();
        }
    }

    /// <summary>
    /// The replay clips being cut from a row's growing recording: the in point (when record_reset
    /// set one), the queued out points and the number of the last chop.
    /// </summary>
    public class RecordChopState
    {
        public double? chop;

        public int chop_index;

        public bool hasChopIn;

        public double chopIn;

        public readonly List<double> chopOuts = new List<double>();

        public bool replay;

        public DateTime lastTimecodeUpdate;

        /// <summary>
        /// A new clip starts from a clean in point; the chop count goes on.
        /// </summary>
        public void Reset()
        {
            chop = null;
            hasChopIn = false;
            chopIn = 0;
            replay = false;
        }
    }

    /// <summary>
    /// The record sources of the panel.
    /// </summary>
    public static class RecordSource
    {
        /// <summary>
        /// A row without a source, or whose source has no name, records nothing.
        /// </summary>
        public static bool IsEmpty(IRecordSource source)
        {
            return source == null || string.IsNullOrEmpty(source.Name);
        }
    }
}
