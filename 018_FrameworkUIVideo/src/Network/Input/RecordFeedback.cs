/*
 * View model for one recorder's feedback within an input Record: enabled and recording flags,
 * path, frame rate as numerator and denominator, timecodes, frame count, gain, VU level and NDI
 * format details. Each setter ignores unchanged values and otherwise raises PropertyChanged with
 * the property's own name. For IsRecording and VULevel that name differs from the binding name
 * given in VmBinding. When Initialized fires, the item stores its position in the parent's
 * Recorders collection as Index.
 */
using System;

namespace Framework.UI.Video.Network.Input
{
    public class RecordFeedback : ViewModel<FrameWork.Data.Network.Input.Record.feedback.Types.state_data.Builder>
    {
        #region - Private members
        private bool _enabled;
        private bool _isRecording;
        private string _path;
        private int _frNum;
        private int _frDen;
        private long _startTimecode;
        private long _lastTimecode;
        private long _numFrames;
        private float _gain;
        private float _vuLevel;
        private uint _ndiVideo4CC;
        private string _ndiCapabilityMsg;

        #endregion

        public RecordFeedback(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
            // Index is computed only when Initialized fires and is not updated if the collection
            // changes later. If this item is not in Recorders at that moment, IndexOf gives -1 and
            // Index becomes -1. If the parent is not a Record, index is null and Index keeps 0.
            Initialized += (b, d) =>
            {
                var recorders = (parent as Record)?.Recorders;
                int? index = recorders?.IndexOf(this);

                if (index != null)
                {
                    Index = index.Value;
                }
            };
        }

        /// <summary>
        /// Position in the parent's Recorders, set once by the Initialized handler; 0 until then.
        /// </summary>
        public int Index { get; private set; }

        #region - Public members

        [VmBinding]
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (value == _enabled) return;
                _enabled = value;
                NotifyPropertyChanged("Enabled");
            }
        }

        /// <summary>
        /// Bound as "On" but notified as "IsRecording".
        /// </summary>
        [VmBinding("On")]
        public bool IsRecording
        {
            get { return _isRecording; }
            set
            {
                if (value == _isRecording) return;
                _isRecording = value;
                NotifyPropertyChanged("IsRecording");
            }
        }

        [VmBinding]
        public string Path
        {
            get { return _path; }
            set
            {
                if (value == _path) return;
                _path = value;
                NotifyPropertyChanged("Path");
            }
        }

        /// <summary>
        /// Frame rate is held as a fraction; for example, 30000 over 1001 gives about 29.97 frames
        /// per second.
        /// </summary>
        [VmBinding]
        public int FrameRateNum
        {
            get { return _frNum; }
            set
            {
                if (value == _frNum) return;
                _frNum = value;
                NotifyPropertyChanged("FrameRateNum");
            }
        }

        [VmBinding]
        public int FrameRateDen
        {
            get { return _frDen; }
            set
            {
                if (value == _frDen) return;
                _frDen = value;
                NotifyPropertyChanged("FrameRateDen");
            }
        }

        [VmBinding]
        public long StartTimecode
        {
            get { return _startTimecode; }
            set
            {
                if (value == _startTimecode) return;
                _startTimecode = value;
                NotifyPropertyChanged("StartTimecode");
            }
        }

        [VmBinding]
        public long LastTimecode
        {
            get { return _lastTimecode; }
            set
            {
                if (value == _lastTimecode) return;
                _lastTimecode = value;
                NotifyPropertyChanged("LastTimecode");
            }
        }

        [VmBinding]
        public long NumFrames
        {
            get { return _numFrames; }
            set
            {
                if (value == _numFrames) return;
                _numFrames = value;
                NotifyPropertyChanged("NumFrames");
            }
        }

        [VmBinding]
        public float Gain
        {
            get { return _gain; }
            set
            {
                // Float equality is exact, so any tiny change notifies. Assigning NaN notifies
                // every time, because NaN never equals itself.
                if (value == _gain) return;
                _gain = value;
                NotifyPropertyChanged("Gain");
            }
        }

        /// <summary>
        /// Bound as "VuLevel", notified as "VULevel".
        /// </summary>
        [VmBinding("VuLevel")]
        public float VULevel
        {
            get { return _vuLevel; }
            set
            {
                if (value == _vuLevel) return;
                _vuLevel = value;
                NotifyPropertyChanged("VULevel");
            }
        }

        /// <summary>
        /// A four-character code packed into a uint, stored as received with no conversion here.
        /// </summary>
        [VmBinding]
        public uint NdiVideo4CC
        {
            get { return _ndiVideo4CC; }
            set
            {
                if (value == _ndiVideo4CC) return;
                _ndiVideo4CC = value;
                NotifyPropertyChanged("NdiVideo4CC");
            }
        }

        [VmBinding]
        public string NdiCapabilityMsg
        {
            get { return _ndiCapabilityMsg; }
            set
            {
                if (value == _ndiCapabilityMsg) return;
                _ndiCapabilityMsg = value;
                NotifyPropertyChanged("NdiCapabilityMsg");
            }
        }
        #endregion
    }
}
