/*
 * View model for one output recorder: permission to record, recording status, file path,
 * timecodes, frames written, frame rate as numerator and denominator, audio level and VU, gain
 * control and a quality flag. Every setter ignores unchanged values and raises PropertyChanged.
 * IsRecording, Path, NumFramesWritten, FrameRateN, FrameRateD, AudioLevel and AudioVu also raise
 * their own EventHandler event after PropertyChanged. That lets code subscribe to a single
 * property without filtering by name.
 */
using System;

namespace Framework.UI.Video.Network.Output
{
    public class Recorder : ViewModel
    {
        #region - Private members
        private bool _CanRecord;

        private bool _IsRecording;

        private string _Path;

        private long _StartTimecode;

        private long _LastTimecode;

        private long _NumFramesWritten;

        private int _FrameRateN;

        private int _FrameRateD;

        private float _AudioLevel;

        private float _AudioVu;

        private bool _AutoGainControl;

        private bool _ForceShq;

        #endregion

        /// <inheritdoc />
        public Recorder(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }

        /// <inheritdoc />
        public override void Init()
        {
            base.Init();
        }

        #region - Public Members

        /// <summary>
        /// Independent of IsRecording; nothing here prevents IsRecording being true while CanRecord
        /// is false.
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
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
        /// Bound as "Enabled" yet it carries the recording state; its PropertyChanged name is
        /// "IsRecording".
        /// </summary>
        [VmBinding("Enabled")]
        [Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
        public bool IsRecording
        {
            get { return _IsRecording; }
            set
            {
                if (value == _IsRecording) return;
                _IsRecording = value;
                NotifyPropertyChanged("IsRecording");

                // Runs after PropertyChanged, so a handler here finds the new value already stored
                // and bound views already told.
                if (IsRecordingChanged != null)
                {
                    IsRecordingChanged(this, EventArgs.Empty);
                }
            }
        }

        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
        public string Path
        {
            get { return _Path; }
            set
            {
                // String equality is by value, so assigning an equal path raises neither
                // notification.
                if (value == _Path) return;

                _Path = value;
                NotifyPropertyChanged("Path");

                if (PathChanged != null)
                {
                    PathChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// StartTimecode and LastTimecode notify only through PropertyChanged and have no dedicated
        /// event.
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
        public long StartTimecode {
            get { return _StartTimecode; }
            set
            {
                if (value == _StartTimecode) return;
                _StartTimecode = value;
                NotifyPropertyChanged("StartTimecode");
            }
        }

        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
        public long LastTimecode {
            get { return _LastTimecode; }
            set
            {
                if (value == _LastTimecode) return;
                _LastTimecode = value;
                NotifyPropertyChanged("LastTimecode");
            }
        }

        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
        public long NumFramesWritten
        {
            get { return _NumFramesWritten; }
            set
            {
                if (value == _NumFramesWritten) return;
                _NumFramesWritten = value;
                NotifyPropertyChanged("NumFramesWritten");

                // Fires on any change of the count, including a decrease such as a reset to 0.
                if (NumFramesWrittenChanged != null)
                {
                    NumFramesWrittenChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// FrameRateN and FrameRateD are set one at a time, each with its own event. A listener
        /// that combines them can briefly see the new numerator with the old denominator; for
        /// example, going from 25/1 to 30000/1001 passes through 30000/1.
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
        public int FrameRateN
        {
            get { return _FrameRateN; }
            set
            {
                if (value == _FrameRateN) return;
                _FrameRateN = value;
                NotifyPropertyChanged("FrameRateN");

                if (FrameRateNChanged != null)
                {
                    FrameRateNChanged(this, EventArgs.Empty);
                }
            }
        }

        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
        public int FrameRateD {
            get { return _FrameRateD; }
            set
            {
                if (value == _FrameRateD) return;
                _FrameRateD = value;
                NotifyPropertyChanged("FrameRateD");

                if (FrameRateDChanged != null)
                {
                    FrameRateDChanged(this, EventArgs.Empty);
                }
            }
        }

        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
        public float AudioLevel
        {
            get { return _AudioLevel; }
            set
            {
                // Float comparison is exact; assigning NaN always counts as a change and raises
                // both notifications every time.
                if (value == _AudioLevel) return;
                _AudioLevel = value;
                NotifyPropertyChanged("AudioLevel");

                if (AudioLevelChanged != null)
                {
                    AudioLevelChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The only property whose default attribute carries an explicit value, 0.0f.
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseProtoDefault, 0.0f)]
        public float AudioVu
        {
            get { return _AudioVu; }
            set
            {
                if (value == _AudioVu) return;
                _AudioVu = value;
                NotifyPropertyChanged("AudioVu");

                if (AudioVuChanged != null)
                {
                    AudioVuChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// AutoGainControl and ForceShq have no dedicated events and notify only through
        /// PropertyChanged.
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
        public bool AutoGainControl
        {
            get { return _AutoGainControl; }
            set
            {
                if (value == _AutoGainControl) return;
                _AutoGainControl = value;
                NotifyPropertyChanged("AutoGainControl");
            }
        }

        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseProtoDefault)]
        public bool ForceShq
        {
            get { return _ForceShq; }
            set
            {
                if (value == _ForceShq) return;
                _ForceShq = value;
                NotifyPropertyChanged("ForceShq");
            }
        }
        #endregion

        #region - Public Events

        /// <summary>
        /// Each per-property event passes EventArgs.Empty, so handlers read the new value from the
        /// sender.
        /// </summary>
        public event EventHandler IsRecordingChanged;

        public event EventHandler NumFramesWrittenChanged;

        public event EventHandler PathChanged;

        public event EventHandler AudioLevelChanged;

        public event EventHandler FrameRateDChanged;

        public event EventHandler FrameRateNChanged;

        public event EventHandler AudioVuChanged;

        #endregion
    }
}
