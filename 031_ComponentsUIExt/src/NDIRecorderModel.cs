using System;
using System.ComponentModel;
using System.Windows.Threading;
using System.Xml.Linq;

namespace Components.UI.Ext
{
    /// <summary>
    /// Recorder state bound to the UI. Every setter raises its notification only when the value
    /// really changes.
    /// </summary>
    public class NDIRecorderModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// NDIRecorder Constructor.
        /// </summary>
        public NDIRecorderModel() : base()
        {}

        /// <summary>
        /// Raised on whichever thread sets the property, including the recorder output thread, so
        /// handlers must marshal themselves to the UI thread.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notify the UI of a property change.
        /// </summary>
        /// <param name="property">The property name.</param>
        private void NotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Can be invoked when the IsRecording bool is changed.
        /// </summary>
        public event EventHandler IsRecordingChanged;

        /// <summary>
        /// Can record flag.
        /// </summary>
        private bool _CanRecord = true;
        /// <summary>
        /// Property to specify when recording can be done.
        /// </summary>
        public bool CanRecord
        {
            get { return _CanRecord; }
            set
            {
                if (value == _CanRecord) return;
                _CanRecord = value;
                NotifyPropertyChanged("CanRecord");
            }
        }

        /// <summary>
        /// Is Recording flag. Set to true if we are recording, false otherwise.
        /// </summary>
        private bool _IsRecording;
        /// <summary>
        /// Property to specify when recording is recording.
        /// </summary>
        public bool IsRecording
        {
            get { return _IsRecording; }
            set
            {
                // IsRecordingChanged fires only after PropertyChanged and only on a real change,
                // so setting false twice raises nothing.
                if (value == _IsRecording) return;
                _IsRecording = value;
                NotifyPropertyChanged("IsRecording");
                if (IsRecordingChanged != null)
                {
                    IsRecordingChanged(this, EventArgs.Empty);
                }

            }
        }

        public event EventHandler AudioGainControlChanged;
        private bool _AutoGainControl;
        public bool AutoGainControl
        {
            get { return _AutoGainControl; }
            set
            {
                // PropertyChanged fires first, and NDIRecorder reacts to it by sending the AGC
                // command. AudioGainControlChanged fires after that.
                if (value == _AutoGainControl) return;
                _AutoGainControl = value;
                NotifyPropertyChanged("AutoGainControl");
                if (AudioGainControlChanged != null)
                    AudioGainControlChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The number of frame written to recording.
        /// </summary>
        private long _NumFramesWritten;
        /// <summary>
        /// The recorder reports frame counts as int, but the value is stored as long.
        /// </summary>
        public long NumFramesWritten
        {
            get { return _NumFramesWritten; }
            set
            {
                if (value == _NumFramesWritten) return;
                _NumFramesWritten = value;
                NotifyPropertyChanged("NumFramesWritten");
            }
        }
        
        /// <summary>
        /// The frame rate num.
        /// </summary>
        private int _FrameRateN;
        public int FrameRateN
        {
            get { return _FrameRateN; }
            set
            {
                if (value == _FrameRateN) return;
                _FrameRateN = value;
                NotifyPropertyChanged("FrameRateN");
            }
        }

        /// <summary>
        /// The frame rate den.
        /// </summary>
        private int _FrameRateD;
        public int FrameRateD
        {
            get { return _FrameRateD; }
            set
            {
                if (value == _FrameRateD) return;
                _FrameRateD = value;
                NotifyPropertyChanged("FrameRateD");
            }
        }

        /// <summary>
        /// The record path.
        /// </summary>
        private string _RecordPath;
        /// <summary>
        /// The recorder uses this as its output file name, and the directory is created on start if
        /// it is missing.
        /// </summary>
        public string RecordPath
        {
            get { return _RecordPath; }
            set
            {
                if (value == _RecordPath) return;
                _RecordPath = value;
                NotifyPropertyChanged("RecordPath");
            }
        }

        /// <summary>
        /// The timecode this recording started at.
        /// </summary>
        private long _StartTimecode;
        public long StartTimecode
        {
            get { return _StartTimecode; }
            set
            {
                if (value == _StartTimecode) return;
                _StartTimecode = value;
                NotifyPropertyChanged("StartTimecode");
            }
        }

        /// <summary>
        /// The latest timecode that record has obtained.
        /// </summary>
        private long _LastTimecode;
        public long LastTimecode
        {
            get { return _LastTimecode; }
            set
            {
                if (value == _LastTimecode) return;
                _LastTimecode = value;
                NotifyPropertyChanged("LastTimecode");
            }
        }

        /// <summary>
        /// The X res of the video being recorded.
        /// </summary>
        private int _XRes;
        public int XRes
        {
            get { return _XRes; }
            set
            {
                if (value == _XRes) return;
                _XRes = value;
                NotifyPropertyChanged("XRes");
            }
        }

        /// <summary>
        /// The Y res of the video being recorded.
        /// </summary>
        private int _YRes;
        public int YRes
        {
            get { return _YRes; }
            set
            {
                if (value == _YRes) return;
                _YRes = value;
                NotifyPropertyChanged("YRes");
            }
        }
    }
}
