/*
 * Models media playback. Configuration holds a pre-created thread-safe list of Player entries, and
 * each Player carries a file name, five boolean flags, lists of video and audio destination names,
 * and a nested State. State reports playback status and adds two mechanisms. Threads can register
 * an AutoResetEvent with AddWaitEvent and have it signalled once when the base raises NewDataSet.
 * A frame-rate change on the FrameRate object present at Init time is also forwarded through
 * State's own FrameRateChanged event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Collections.Concurrent;
using FrameWork.TimeCode.CLR;
using FrameWork.Debug.CLR;
using FrameWork.Data.Playback;

namespace Framework.UI.Video.Playback
{
    /// <summary>
    /// Shares the name Configuration with the output configuration class; the namespaces keep them
    /// apart, and this one is typed on the playback configuration Builder.
    /// </summary>
    public class Configuration : RootViewModel<configuration.Builder>
    {
        /// <summary>
        /// Created with the object, so Players is non-null unless the setter replaces it; that
        /// setter raises no notification.
        /// </summary>
        [VmBinding("PlayersList")]
        public ThreadSafeObservableCollection<Player> Players { get; set; } = new ThreadSafeObservableCollection<Player>();

        public Configuration(string fcName) : base(fcName) { }
    }
    public class Player : ViewModel
    {
        private string _fileName;
        private bool _play;
        private bool _stop;
        private bool _loop;
        private bool _recue;
        private bool _resend;
        /// <summary>
        /// Starts null until a State view model is assigned.
        /// </summary>
        private State _state;

        /// <summary>
        /// Both destination lists hold plain strings and, like Players, are created up front.
        /// </summary>
        [VmBinding("VideoDestinationsList")]
        public ThreadSafeObservableCollection<string> VideoDestinations { get; set; } = new ThreadSafeObservableCollection<string>();

        [VmBinding("AudioDestinationsList")]
        public ThreadSafeObservableCollection<string> AudioDestinations { get; set; } = new ThreadSafeObservableCollection<string>();

        public Player(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }

        [VmBinding]
        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (_fileName == value)
                    return;

                _fileName = value;
                NotifyPropertyChanged("FileName");
            }
        }
        [VmBinding]
        public bool Play
        {
            get { return _play; }
            set
            {
                // Setting Play to the value it already holds does nothing, so assigning true twice
                // notifies only once.
                if (_play == value)
                    return;

                _play = value;
                NotifyPropertyChanged("Play");
            }
        }
        [VmBinding]
        public bool Stop
        {
            get { return _stop; }
            set
            {
                if (_stop == value)
                    return;

                _stop = value;
                NotifyPropertyChanged("Stop");
            }
        }
        [VmBinding]
        public bool Loop
        {
            get { return _loop; }
            set
            {
                if (_loop == value)
                    return;

                _loop = value;
                NotifyPropertyChanged("Loop");
            }
        }
        [VmBinding]
        public bool Recue
        {
            get { return _recue; }
            set
            {
                if (_recue == value)
                    return;

                _recue = value;
                NotifyPropertyChanged("Recue");
            }
        }
        [VmBinding]
        public bool Resend
        {
            get { return _resend; }
            set
            {
                if (_resend == value)
                    return;

                _resend = value;
                NotifyPropertyChanged("Resend");
            }
        }
        [VmBinding]
        public State State
        {
            get { return _state; }
            set
            {
                if (_state == value)
                    return;

                _state = value;
                NotifyPropertyChanged("State");
            }
        }

    }

    public class State : ViewModel
    {
        public event EventHandler FrameRateChanged;

        private string _fileName;
        private bool _isPlaying;
        private Launcher.FrameRate _frameRate;
        private Int64 _startTimecode;
        private Int64 _timecode;
        private Int64 _position;
        private Int64 _duration;
        private configuration.Types.player_type.Types.state_type.Types.e_media_type _mediaType;
        /// <summary>
        /// _evLock guards _events against concurrent AddWaitEvent and OnNewDataSet calls.
        /// </summary>
        private object _evLock = new object(); 
        private List<AutoResetEvent> _events = new List<AutoResetEvent>();

        public State(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
            // Attached in the constructor, so the handler is in place from construction onward,
            // independent of Init.
            NewDataSet += OnNewDataSet;
        }

        public override void Init()
        {
            base.Init();
            // Only the FrameRate held when Init runs gets the handler; the FrameRate setter
            // neither attaches nor detaches it, so an object assigned later, or a null one at
            // Init, forwards nothing.
            if (FrameRate != null)
                FrameRate.FrameRateChanged += OnFrameRateChanged;
        }

        /// <summary>
        /// Registration is one-shot: the event is signalled on the next NewDataSet and then
        /// dropped, so a caller that wants to wait again must add it again. Adding the same event
        /// twice before a data set just sets it twice, which releases one waiter.
        /// </summary>
        public void AddWaitEvent(AutoResetEvent ev)
        {
            lock(_evLock)
            {
                _events.Add(ev);
            }
        }

        private void OnNewDataSet(  object sender, EventArgs e)
        {
            AutoResetEvent[] tmp = null;
            lock (_evLock)
            {
                // Copy and clear under the lock, then signal outside it, so an event added while
                // signalling runs lands in the fresh list. For example, with A and B registered, a
                // data set arrives, both are set and the list is empty; C, added now, is set only
                // on the following data set.
                tmp = _events.ToArray();
                _events.Clear();
            }
            if(tmp != null)
            {
                foreach (var ev in tmp)
                {
                    ev.Set();
                }
            }
        }

        [VmBinding]
        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (_fileName == value)
                    return;

                _fileName = value;
                NotifyPropertyChanged("FileName");
            }
        }

        /// <summary>
        /// Bound under the name "Playing" but notified as "IsPlaying".
        /// </summary>
        [VmBinding("Playing")]
        public bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                if (_isPlaying == value)
                    return;

                _isPlaying = value;
                NotifyPropertyChanged("IsPlaying");
            }
        }

        [VmBinding]
        public Launcher.FrameRate FrameRate
        {
            get { return _frameRate; }
            set
            {
                if (_frameRate == value)
                    return;

                _frameRate = value;
                NotifyPropertyChanged("FrameRate");
            }
        }

        [VmBinding]
        public Int64 StartTimecode
        {
            get { return _startTimecode; }
            set
            {
                if (_startTimecode == value)
                    return;

                _startTimecode = value;
                NotifyPropertyChanged("StartTimecode");
            }
        }

        [VmBinding]
        public Int64 Timecode
        {
            get { return _timecode; }
            set
            {
                if (_timecode == value)
                    return;

                _timecode = value;
                NotifyPropertyChanged("Timecode");
            }
        }

        [VmBinding]
        public Int64 Position
        {
            get { return _position; }
            set
            {
                if (_position == value)
                    return;

                _position = value;
                NotifyPropertyChanged("Position");
            }
        }

        [VmBinding]
        public Int64 Duration
        {
            get { return _duration; }
            set
            {
                if (_duration == value)
                    return;

                _duration = value;
                NotifyPropertyChanged("Duration");
            }
        }

        [VmBinding]
        public configuration.Types.player_type.Types.state_type.Types.e_media_type MediaType
        {
            get { return _mediaType; }
            set
            {
                if (_mediaType == value)
                    return;

                _mediaType = value;
                NotifyPropertyChanged("MediaType");
            }
        }

        /// <summary>
        /// Re-raises the frame rate's event with State as sender, passing the original EventArgs
        /// through.
        /// </summary>
        void OnFrameRateChanged(Object sender, EventArgs e)
        {
            if(FrameRateChanged != null)
            {
                FrameRateChanged(this, e);
            }
        }
    }

}
