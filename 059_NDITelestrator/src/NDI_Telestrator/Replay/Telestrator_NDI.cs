/*
 * Provides WPF visual-tree search helpers, change-notifying view models for each output, a
 * 32/64-bit switch for one native NDI receive call, a TCP client for the shortcut server on port
 * 5951, and endpoint string parsing. ShortcutClient connects and registers in its constructor,
 * then starts a chain of asynchronous reads. The reads split incoming bytes at zero bytes into XML
 * messages and keep the shortcut_state entries whose names are on a per-output filter list, in a
 * list guarded by a lock. A background thread wakes on auto-reset events, takes a snapshot of that
 * list and writes the parsed values into a FeedbackModel, whose setters raise PropertyChanged.
 * Output 0 and any other output number choose different shortcut names and different settings
 * keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Xml;
using System.Runtime.InteropServices;
using JaldeZo;
using ZennoNia;
using NDI;

namespace NDI_Telestrator.Replay
{
    /// <summary>
    /// Static helpers for searching the WPF visual tree below a given element.
    /// </summary>
    public static class UiUtils
    {
        /// <summary>
        /// Lazy depth-first, pre-order walk: each child is yielded before its own descendants, and
        /// matches nested inside other matches are also returned. A null root yields nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    // Recurses into every child, whether or not it matched, so the whole subtree
                    // is searched.
                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the first child of type T with no extra condition, or null.
        /// </summary>
        public static T? GetVisualChild<T>(DependencyObject current) where T : DependencyObject
        {
            return GetVisualChild<T>(current, null);
        }

        /// <summary>
        /// Checks all direct children of a node before descending, then descends into the children
        /// in order and returns the first hit. With children A (whose child is a T) and B (not a
        /// T), the direct check fails, and the recursion into A finds A's child before B's subtree
        /// is looked at. Returns null for a null node, a leaf, or no match.
        /// </summary>
        public static T? GetVisualChild<T>(DependencyObject current, Predicate<T>? cond) where T : DependencyObject
        {
            if (current == null)
            {
                return default(T);
            }
            var count = VisualTreeHelper.GetChildrenCount(current);

            if (count == 0)
            {
                return default(T);
            }
            for (int index = 0; index < count; index++)
            {
                var tar = VisualTreeHelper.GetChild(current, index);
                if (tar is T)
                {
                    // A null predicate accepts every child of type T.
                    if (cond == null || cond(tar as T))
                    {
                        return tar as T;
                    }
                }
            }
            // Second pass, run only when no direct child matched.
            for (int index = 0; index < count; index++)
            {
                var tar = VisualTreeHelper.GetChild(current, index);
                // Only expand the avaliable visual tree
                var result = GetVisualChild(tar, cond);
                if (result != null)
                {
                    // Return when found
                    return result;
                }
            }
            return default(T);
        }
    }

    /// <summary>
    /// Per-output playback and keyer state. ShortcutClient writes it from its background feedback
    /// thread, so PropertyChanged handlers run on that thread. Each setter returns early when the
    /// value is unchanged, so only real changes raise events.
    /// </summary>
    public class FeedbackModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        public FeedbackModel(int output_no)
        {
            OutputNum = output_no;
        }

        protected void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Plain property; changing it raises no notification.
        /// </summary>
        public int OutputNum { get; set; }

        private bool _isPlaying;
        public bool IsPlaying
        {
            get => _isPlaying;
            set
            {
                if (_isPlaying == value) return;

                _isPlaying = value;

                NotifyPropertyChanged("IsPlaying");
            }
        }

        private bool _dskTakeOn;
        public bool DskTakeOn
        {
            get => _dskTakeOn;
            set
            {
                if (_dskTakeOn == value) return;

                _dskTakeOn = value;

                NotifyPropertyChanged("DskTakeOn");
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null. Missing attributes in the feedback can later
        /// set it to null.
        /// </summary>
        private string? _dskSourceType = string.Empty;
        public string? DskSourceType
        {
            get => _dskSourceType;
            set
            {
                if(_dskSourceType == value) return;

                _dskSourceType = value;

                NotifyPropertyChanged("DskSourceType");
            }
        }

        private string? _dskNetSelection = string.Empty;
        public string? DskNetSelection
        {
            get => _dskNetSelection;
            set
            {
                if (_dskNetSelection == value) return;

                _dskNetSelection = value;

                NotifyPropertyChanged("DskNetSelection");
            }
        }

        private bool _mainTake;
        public bool MainTake
        {
            get => _mainTake;
            set
            {
                if (_mainTake == value) return;

                _mainTake = value;

                NotifyPropertyChanged("MainTake");
            }
        }
    }

    /// <summary>
    /// One shortcut_state element as parsed by ShortcutClient.ProcessCommand. Each property is null
    /// when its attribute is absent.
    /// </summary>
    public class ShortcutFeedback
    {
        public ShortcutFeedback()
        {

        }

        public string? Name { get; set; }
        public string? Value { get; set; }
        public string? Type { get; set; }
    }

    /// <summary>
    /// View state for one telestrator output. The low-quality flag is read from and written to
    /// application settings, keyed by output.
    /// </summary>
    public class ViewboxModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        public ViewboxModel(int forOutput, JaldeZoTools? inkTools, JaldeZoCanvas ndiCanvas, NdiSendContainer ndiSendContainer)
        {
            // Null when the current application is not an App, in which case the build number
            // falls back to "1-0".
            App? myApp = Application.Current as App;

            this._forOutput = forOutput;
            this._inktools = inkTools;

            // The output index is zero-based but the name is one-based: forOutput 0 gives
            // "Telestrator 1".
            this._ndiOutName = string.Format("Telestrator {0}", (forOutput + 1).ToString());
            this._ndiCanvas = ndiCanvas;
            this._ndiSendContainer = ndiSendContainer;
            this._buildNum = myApp != null ? myApp.VersionID : "1-0";

            // Assigns the field directly, so construction raises no PropertyChanged and does not
            // write the setting back. This must come after _forOutput is set, because
            // LoadQualityMode picks its settings key by output.
            this._lowQualityMode = LoadQualityMode();
            this._imageWidth = 100;
        }

        protected void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private string _ndiOutName = string.Empty;
        public string NdiOutName
        {
            get => _ndiOutName;

            set
            {
                if (_ndiOutName == value) return;

                _ndiOutName = value;

                NotifyPropertyChanged("NdiOutName");
            }
        }


        private string _comboSelect = string.Empty;
        public string ComboSelect
        {
            get => _comboSelect;

            set
            {
                if (_comboSelect == value) return;

                _comboSelect = value;

                NotifyPropertyChanged("ComboSelect");
            }
        }

        private bool _lowQualityMode;
        public bool LowQualityMode
        {
            get => _lowQualityMode;

            set
            {
                if (_lowQualityMode == value) return;

                _lowQualityMode = value;

                NotifyPropertyChanged("LowQualityMode");

                // bool.ToString writes "True" or "False", the exact form LoadQualityMode compares
                // against.
                SaveQualityMode(value.ToString());
            }
        }

        private JaldeZoCanvas ?_ndiCanvas;
        public JaldeZoCanvas ?NdiCanvas
        {
            get => _ndiCanvas;

            set
            {
                if (_ndiCanvas == value) return;

                _ndiCanvas = value;

                NotifyPropertyChanged("NdiCanvas");
            }
        }

        private JaldeZoTools ?_inktools;
        public JaldeZoTools? InkTools
        {
            get => _inktools;

            set
            {
                if (_inktools == value) return;

                _inktools = value;

                NotifyPropertyChanged("InkTools");
            }
        }

        private NdiSendContainer ?_ndiSendContainer;
        public NdiSendContainer ?NdiSendContainer
        {
            get => _ndiSendContainer;

            set
            {
                if (_ndiSendContainer == value) return;

                _ndiSendContainer = value;

                NotifyPropertyChanged("NdiSendContainer");
            }
        }

        private string? _buildNum = "0000";
        public string? BuildNum
        {
            get => _buildNum;

            set
            {
                if (_buildNum == value) return;

                _buildNum = value;

                NotifyPropertyChanged("BuildNum");
            }
        }

        private int _forOutput;
        public int ForOutput
        {
            get => _forOutput;

            set
            {
                if (_forOutput == value) return;

                _forOutput = value;

                NotifyPropertyChanged("ForOutput");
            }
        }

        private double _imageWidth;
        public double ImageWidth
        {
            get => _imageWidth;

            set
            {
                if(_imageWidth == value) return;

                _imageWidth = value;

                NotifyPropertyChanged("ImageWidth");
            }
        }

        /// <summary>
        /// Output 0 reads previewMode_A and every other output reads previewMode_B. Only the exact,
        /// case-sensitive string "True" gives true. "true", an empty value and null all give false.
        /// </summary>
        private bool LoadQualityMode()
        {
            var previewMode = _forOutput == 0 ? Properties.Settings.Default.previewMode_A : Properties.Settings.Default.previewMode_B;
            if (!string.IsNullOrEmpty(previewMode))
            {
                return string.Equals(previewMode, "True");
            }

            return false;
        }

        /// <summary>
        /// Uses the same output-to-key split as LoadQualityMode and only assigns the settings
        /// property.
        /// </summary>
        private void SaveQualityMode(string lowQuality)
        {
            if (_forOutput == 0)
            {
                Properties.Settings.Default.previewMode_A = lowQuality;
            }
            else
            {
                Properties.Settings.Default.previewMode_B = lowQuality;
            }
        }
    }

    /// <summary>
    /// Binds the NDI receive-capture entry point to whichever native library matches the process
    /// bitness.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// Both declarations point at the same native entry point in different DLLs. P/Invoke loads
        /// a library on first call, so only the DLL that is actually called must be present.
        /// </summary>
        [DllImport("Processing.NDI.Lib.x64.dll", EntryPoint = "NDIlib_recv_capture_v2", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
        internal static extern ZennoNia.NDIlib.frame_type_e recv_capture_v2_64(
            System.IntPtr p_instance, // NDIlib_recv_instance_t
            System.IntPtr p_video_data, // NDIlib_video_frame_v2_t*
            System.IntPtr p_audio_data, // NDIlib_audio_frame_v2_t*
            ref ZennoNia.NDIlib.metadata_frame_t p_metadata,
            uint timeout_in_ms);

        [DllImport("Processing.NDI.Lib.x86.dll", EntryPoint = "NDIlib_recv_capture_v2", CallingConvention = CallingConvention.Cdecl, ExactSpelling = true)]
        internal static extern ZennoNia.NDIlib.frame_type_e recv_capture_v2_32(
            System.IntPtr p_instance, // NDIlib_recv_instance_t
            System.IntPtr p_video_data, // NDIlib_video_frame_v2_t*
            System.IntPtr p_audio_data, // NDIlib_audio_frame_v2_t*
            ref ZennoNia.NDIlib.metadata_frame_t p_metadata,
            uint timeout_in_ms);

        /// <summary>
        /// Captures a metadata frame with the given timeout in milliseconds and passes the video
        /// and audio pointers through unchanged. The metadata struct is passed by ref so the native
        /// side can fill it.
        /// </summary>
        public static ZennoNia.NDIlib.frame_type_e recv_capture_v2(
            System.IntPtr p_instance, // NDIlib_recv_instance_t
            System.IntPtr p_video_data, // NDIlib_video_frame_v2_t*
            System.IntPtr p_audio_data, // NDIlib_audio_frame_v2_t*
            ref ZennoNia.NDIlib.metadata_frame_t p_metadata,
            uint timeout_in_ms)
        {
            // An 8-byte pointer means a 64-bit process; any other size uses the 32-bit library.
            if (IntPtr.Size == 8)
            {
                return recv_capture_v2_64(p_instance, p_video_data, p_audio_data, ref p_metadata, timeout_in_ms);
            }

            return recv_capture_v2_32(p_instance, p_video_data, p_audio_data, ref p_metadata, timeout_in_ms);
        }
    }

    /// <summary>
    /// TCP client for the shortcut server. It keeps the latest value for each filtered shortcut
    /// name and pushes those values into a FeedbackModel on a background thread.
    /// </summary>
    public class ShortcutClient : IDisposable
    {
        // Flag: Has Dispose already been called?
        bool _Disposed = false;

        private IPAddress?  _ip_address;
        private int         _outputNum;

        /// <summary>
        /// Indexes into _feedbackEvents. NumberOfFeedbackEvents evaluates to 2 and sizes the event
        /// array.
        /// </summary>
        private enum FeedbackEventTypes
        {
            FeedbackAdded = 0,
            ThreadExit,
            NumberOfFeedbackEvents = ThreadExit + 1
        };

        TcpClient? _tcpClient = null;
        /// <summary>
        /// Fixed server port; only the address varies between clients.
        /// </summary>
        const int _shortcut_svr_port = 5951;
        NetworkStream? _networkStream = null;
        FeedbackModel? _fbModel = null;
        private App? _app;

        bool _exit = false;
        /// <summary>
        /// Bytes of a message that is not yet complete, kept across reads until a zero terminator
        /// arrives.
        /// </summary>
        private List<byte> _completeMsg = new List<byte>();

        /// <summary>
        /// Guards _shortcutFeedbackList, which the read continuation writes and the feedback thread
        /// reads.
        /// </summary>
        private object _fbLockObject = new object();
        /// <summary>
        /// A single buffer reused by every read in the chain.
        /// </summary>
        private byte[] _buffer = new byte[1024];
        private List<ShortcutFeedback> _shortcutFeedbackList = new List<ShortcutFeedback>();
        /// <summary>
        /// The elements stay null until CreateFeedbackThread creates the events.
        /// </summary>
        private AutoResetEvent[] _feedbackEvents = new AutoResetEvent[(int)FeedbackEventTypes.NumberOfFeedbackEvents];

        List<string> _filtershortcutNames = new List<string>();

        /// <summary>
        /// Runs in a fixed order: connect, open the stream, send the registration, start reading,
        /// fill the name filter, then start the feedback thread.
        /// </summary>
        public ShortcutClient(IPAddress? ip_addr, int forOutput, FeedbackModel? feedbackModel)
        {
            // Get Application instance
            _app = Application.Current as App;

            // Hold the ip address of the server
            _ip_address = ip_addr;
            _outputNum = forOutput;
            _fbModel = feedbackModel;

            // Create a tcp client connection to the server.
            if (!CreateTcpClientConnection())
            {
                // On a failed connection the constructor stops here. No stream, reads, filter
                // names or thread exist afterwards, and IsConnected reports false.
                return;
            }

            _networkStream = _tcpClient != null ? _tcpClient.GetStream() : null;
            if (_networkStream == null)
                return;

            // A stream that cannot both read and write closes the client, but setup still
            // continues.
            if (!_networkStream.CanRead || !_networkStream.CanWrite)
                _tcpClient?.Close();

            // The registration is queued before the first read is issued.
            RegisterNTKStates();

            DoReadAsync(_buffer);

            AddFilterShortcutNames();

            CreateFeedbackThread();
        }

        public IPAddress? IpAddress
        {
            get
            {
                return _ip_address;
            }
        }

        public int OutputNum
        {
            get
            {
                return _outputNum;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy. This class changes it only while holding
        /// _fbLockObject.
        /// </summary>
        public List<ShortcutFeedback> ShortcutFeedbackList
        {
            get
            {
                return _shortcutFeedbackList;
            }
        }

        public FeedbackModel? FeedbackModel
        {
            get
            {
                return _fbModel;
            }
        }

        /// <summary>
        /// Output 0 accepts seven names, including main_take and main_auto. Any other output
        /// accepts five dsk2/prog names. Each call appends, and the constructor calls it once.
        /// </summary>
        private void AddFilterShortcutNames()
        {
            if (_filtershortcutNames == null)
            {
                _filtershortcutNames =  [];
            }

            if (OutputNum == 0)
            {
                _filtershortcutNames.AddRange(new List<string>(new string[]
                {
                    "prev_play",
                    "dsk1_take",
                    "dsk1_auto",
                    "dsk1_net_input_sel",
                    "dsk1_source_select",
                    "main_take",
                    "main_auto"
                }));
            }
            else
            {
                _filtershortcutNames.AddRange(new List<string>(new string[]
                {
                    "prog_play",
                    "dsk2_take",
                    "dsk2_auto",
                    "dsk2_net_input_sel",
                    "dsk2_source_select"
                }));
            }
        }

        /// <summary>
        /// Creates both auto-reset events unsignalled, hooks application exit, and starts the
        /// feedback loop as a background thread so it does not keep the process alive.
        /// </summary>
        private void CreateFeedbackThread()
        {
            for (int k = 0; k < (int)FeedbackEventTypes.NumberOfFeedbackEvents; k++)
            {
                _feedbackEvents[k] = new AutoResetEvent(false);
            }


            // _exit is set before the signal, so the loop sees the flag as soon as WaitAny
            // returns.
            Application.Current.Exit += delegate (object _, ExitEventArgs e)
            {
                _exit = true; 
                _feedbackEvents[(int)FeedbackEventTypes.ThreadExit]?.Set();
            };

            // Start is called with no argument, so ProcessFeedback receives a null state.
            Thread thread = new Thread(new ParameterizedThreadStart(ProcessFeedback)) { IsBackground = true };
            thread.Start();
        }

        private void RegisterNTKStates()
        {
            // A newline-terminated XML register request, sent as ASCII.
            string register_cmd = "<register name=\"NTK_states\"/>\n";
            AddSendMsg(register_cmd);
        }

        /// <summary>
        /// TcpClient.Connected reflects the socket state as of the last operation, so it can stay
        /// true after the server has gone until a read or write fails.
        /// </summary>
        public bool IsConnected()
        {
            return _tcpClient != null && _tcpClient.Connected;
        }

        /// <summary>
        /// Connects only when no client exists yet and waits at most 500 ms. A timeout leaves
        /// Connected false without throwing. Any exception, including a null address, returns
        /// false.
        /// </summary>
        private bool CreateTcpClientConnection()
        {
            if (_tcpClient == null)
            {
                try
                {
                    _tcpClient = new TcpClient();

                    _tcpClient.ConnectAsync(_ip_address!, _shortcut_svr_port).Wait(500); // This is a blocking call
                }
                catch
                {
                    return false;
                }
            }

            return _tcpClient.Connected;
        }

        /// <summary>
        /// Wakes the feedback thread, closes the client and stream, and clears both fields. With
        /// the stream null, AddSendMsg does nothing and OnReadCompleted issues no further read.
        /// </summary>
        public void DestroyTcpClientConnection()
        {
            _feedbackEvents[(int)FeedbackEventTypes.ThreadExit]?.Set();
            _tcpClient?.Close();
            _networkStream?.Close();

            _tcpClient = null;
            _networkStream = null;
        }

        /// <summary>
        /// Silently drops the message when there is no stream.
        /// </summary>
        public void AddSendMsg(string message)
        {
            if (_networkStream != null)
            {
                SendMsg(_networkStream, message);
            }
        }

        /// <summary>
        /// ASCII encoding turns each non-ASCII character into '?'. The write is started
        /// asynchronously with the byte array as its state, and any exception while starting it is
        /// swallowed.
        /// </summary>
        protected void SendMsg(NetworkStream stream, string msg)
        {
            try
            {
                byte[] data = System.Text.Encoding.ASCII.GetBytes(msg.ToCharArray(), 0, msg.Length);
                stream.BeginWrite(data, 0, data.Length, new AsyncCallback(OnWriteCompleted), data);
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Completes the asynchronous write. It is skipped if the stream has been cleared in the
        /// meantime.
        /// </summary>
        void OnWriteCompleted(IAsyncResult ar)
        {
            _networkStream?.EndWrite(ar);
        }

        /// <summary>
        /// The continuation runs only when the read completes successfully, so a faulted or
        /// cancelled read ends the read chain quietly. The buffer is passed as state so the
        /// continuation can hand it to the next read.
        /// </summary>
        private void DoReadAsync(byte[] byteBuffer)
        {
            try
            {
                _networkStream?.ReadAsync(byteBuffer, 0, byteBuffer.Length).ContinueWith((Task<int> task, object? bytes)=>
                {
                    OnReadCompleted((byte[])bytes!, task.Result);
                },
                byteBuffer, TaskContinuationOptions.OnlyOnRanToCompletion);
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Splits the stream at zero bytes, which are dropped. For example, receiving
        /// "&lt;a/&gt;\0&lt;b" processes "&lt;a/&gt;" and keeps "&lt;b" in _completeMsg for the
        /// next read. A length of 0 means the remote side closed the connection.
        /// </summary>
        void OnReadCompleted(byte[] byteBuffer, int length)
        {
            if (length == 0)
            {
                // Client disconnected 
                DestroyTcpClientConnection();
                return;
            }

            for(int index = 0; index != length; index++)
            {
                if (byteBuffer[index] == 0)
                {
                    var s = Encoding.ASCII.GetString(_completeMsg.ToArray());

                    ProcessCommand(s);

                    _completeMsg.Clear();
                }
                else
                {
                    _completeMsg.Add(byteBuffer[index]);
                }
            }

            // Re-arms the read only while the stream still exists, which keeps exactly one read
            // outstanding at a time.
            if (_networkStream != null)
                DoReadAsync(byteBuffer);
        }

        /// <summary>
        /// Text that is not valid XML is dropped. The root element must be shortcut_states. Each
        /// shortcut_state child whose name passes the filter becomes a ShortcutFeedback, which
        /// replaces the stored entry of the same name or is appended, and then wakes the feedback
        /// thread.
        /// </summary>
        private void ProcessCommand(string command)
        {
            XmlDocument? xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.LoadXml(command);
            }
            catch 
            {
                xmlDoc = null;
            }

            if (xmlDoc != null && xmlDoc.InnerXml != null)
            {
                // Evaluated from the document node, this matches only a root element with that
                // exact name.
                var docEl = xmlDoc.SelectSingleNode("shortcut_states");
                if (docEl != null)
                {
                    var nodeList = docEl.SelectNodes("shortcut_state");
                    if (nodeList != null)
                    {
                        foreach (XmlNode? node in nodeList)
                        {
                            if (node != null)
                            {
                                string? name = node.Attributes?.GetNamedItem("name")?.Value;
                                if (name != null && !string.IsNullOrEmpty(name) && Contains(name))
                                {
                                    ShortcutFeedback feedback = new()
                                    {
                                        Name = node.Attributes?.GetNamedItem("name")?.Value,
                                        Value = node.Attributes?.GetNamedItem("value")?.Value,
                                        Type = node.Attributes?.GetNamedItem("type")?.Value
                                    };

                                    lock (_fbLockObject)
                                    {
                                        // This lookup is case-sensitive while Contains is not, so
                                        // "DSK1_TAKE" and "dsk1_take" are stored as separate
                                        // entries.
                                        var index = _shortcutFeedbackList.FindIndex(item => item != null && item.Name == feedback.Name);
                                        if (index >= 0)
                                        {
                                            _shortcutFeedbackList[index] = feedback;
                                        }
                                        else
                                        {
                                            _shortcutFeedbackList.Add(feedback);
                                        }

                                        // The event auto-resets, so several updates before the
                                        // thread waits cause only one wake-up. Nothing is lost,
                                        // because the thread reads the whole list.
                                        _feedbackEvents[0].Set();
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }


        /// <summary>
        /// Loops until _exit is set. On each wake it copies the list under the lock and applies the
        /// copy outside the lock. Stored entries other than main_take and main_auto stay in the
        /// list and are reapplied on every wake, but unchanged values raise no events in the model.
        /// </summary>
        private void ProcessFeedback(object? state)
        {
            while (!_exit)
            {
                ShortcutFeedback[] feedbackList;

                WaitHandle[] waitHandles = _feedbackEvents;
                WaitHandle.WaitAny(waitHandles);

                lock (_fbLockObject)
                {
                    feedbackList = _shortcutFeedbackList.ToArray();
                }

                if (feedbackList.Length > 0 && _fbModel != null)
                {
                    foreach(var fb in feedbackList)
                    {
                        // Output 0 maps to prev and dsk1; every other output number maps to prog
                        // and dsk2.
                        var out_name = _outputNum == 0 ? "prev" : "prog";
                        var dsk_name = _outputNum == 0 ? "dsk1" : "dsk2";

                        var filter_name = out_name + "_play";
                        // string.Equals here is ordinal and case-sensitive. An entry stored under
                        // a different case passes the filter but matches no branch.
                        if (fb.Name != null && fb.Name.Equals(filter_name))
                        {
                            // bool.TryParse ignores case and surrounding whitespace. A value such
                            // as "1" or an empty value leaves IsPlaying unchanged.
                            if (bool.TryParse(fb.Value, out bool isPlaying))
                                _fbModel.IsPlaying = isPlaying;

                            continue;
                        }

                        filter_name = dsk_name + "_take";
                        if (fb.Name != null && fb.Name.Equals(filter_name))
                        {
                            if (bool.TryParse(fb.Value, out bool dskTakeOn))
                                _fbModel.DskTakeOn = dskTakeOn;

                            continue;
                        }

                        filter_name = dsk_name + "_net_input_sel";
                        if (fb.Name != null && fb.Name.Equals(filter_name))
                        {
                            // Copied as-is, which includes null when the value attribute is
                            // missing.
                            _fbModel.DskNetSelection = fb.Value;
                            continue;
                        }

                        filter_name = dsk_name + "_source_select";
                        if (fb.Name != null && fb.Name.Equals(filter_name))
                        {
                            _fbModel.DskSourceType = fb.Value;

                            continue;
                        }

                        // These names only reach this point for output 0, the only output whose
                        // filter list contains them.
                        var filters = new[] { "main_take", "main_auto" };
                        if (fb.Name != null && (fb.Name.Equals(filters[0]) || fb.Name.Equals(filters[1])))
                        {
                            // An empty, missing or non-boolean value counts as not taken.
                            _fbModel.MainTake = bool.TryParse(fb.Value, out bool mainTake) && mainTake;

                            // Removes one main entry after applying it. The lock is taken inside
                            // the removal method, after the snapshot lock has already been
                            // released.
                            RemoveMainTakeShortcut();
                            continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes at most one entry: the first one named main_take or main_auto.
        /// </summary>
        public void RemoveMainTakeShortcut()
        {
            lock (_fbLockObject)
            {
                var filters = new[] { "main_take", "main_auto" };

                for (int i = 0; i < _shortcutFeedbackList.Count; ++i)
                {
                    if (_shortcutFeedbackList[i].Name == filters[0] || _shortcutFeedbackList[i].Name == filters[1])
                    {
                        _shortcutFeedbackList.RemoveAt(i);

                        break; // exit the loop as soon as one match is found
                    }
                }
            }
        }

        /// <summary>
        /// Ordinal comparison that ignores case.
        /// </summary>
        protected bool Contains(string filterName)
        {
            return _filtershortcutNames.Any(s => s.Equals(filterName, StringComparison.OrdinalIgnoreCase));
        }

        #region IDisposable Support
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes and clears only the TcpClient. A repeated call does nothing because of _Disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                if (disposing)
                {
                    if (_tcpClient != null)
                    {
                        _tcpClient.Close();
                        _tcpClient = null;
                    }
                }

                _Disposed = true;
            }
        }
        #endregion

    }

    /// <summary>
    /// Helpers for parsing "address:port" strings.
    /// </summary>
    public static class NetworkUtilities
    {

        /// <summary> Creates an IPEndpoint from a string</summary>
        /// <param name="endPoint">The string containing the IP endpoint</param>
        /// <returns>The initialized EndPoint</returns>
        public static System.Net.IPEndPoint? CreateIPEndPoint(string endPoint)
        {
            string[] ep = endPoint.Split(':');

            // A string with no colon returns null.
            if (ep.Length < 2) return null;

            System.Net.IPAddress? ip;

            if (ep.Length > 2)
            {
                if (!System.Net.IPAddress.TryParse(string.Join(":", ep, 0, ep.Length - 1), out ip))
                {
                    return null;
                }
            }
            else
            {
                if (!System.Net.IPAddress.TryParse(ep[0], out ip))
                {
                    return null;
                }
            }

            int port;
            // NumberStyles.None accepts digits only, so "+80" and " 80" fail. A port above 65535
            // still parses here and makes the IPEndPoint constructor throw.
            if (!int.TryParse(ep[ep.Length - 1], System.Globalization.NumberStyles.None, System.Globalization.NumberFormatInfo.CurrentInfo, out port))
            {
                return null;
            }

            return new System.Net.IPEndPoint(ip, port);
        }

        public static string GetUntilOrEmpty(string? text, string stopAt = ":")
        {
            if (!String.IsNullOrWhiteSpace(text))
            {
                int charLocation = text.IndexOf(stopAt, StringComparison.Ordinal);

                if (charLocation > 0)
                {
                    return text.Substring(0, charLocation).Trim();
                }
            }

            return string.Empty;
        }
    }
}
