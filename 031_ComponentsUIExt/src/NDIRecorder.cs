using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Diagnostics;
using System.Reflection;
using System.ComponentModel;
using System.Net;

namespace Components.UI.Ext
{
    /// <summary>
    /// Wraps one external recorder process per switcher source. A recording runs from
    /// StartRecording until the process reports record_stopped or exits, and _process is non-null
    /// only during that span.
    /// </summary>
    public class NDIRecorder
    {
        #region Fields

        private int _Index;
        // Model for the NDI Recorder.
        private NDIRecorderModel _NDIRecorderModel;
        // External process that launches when recording NDI source.
        private Process _process;
        // Switcher notifier, informs the app that the ndi recording source changed.
        private Framework.UI.Video.Network.Output.Output _NetworkOutput;
        private Components.UI.Services.Interfaces.Services.ISourceNotifier _Notifier;
        // Exe name for NDI Record.
        private static string _ndi_recorder_exe_name = "Application.NDIRecording.x64.exe";
        // Configuration object from the launcher.  This is reference here and will be supplied to the record app for the
        // audio channel count to use when staring up.
        static protected Framework.UI.Video.Launcher.Configuration _LauncherConfiguration = null;
        // Flag indicate if there is a pending requet to restart recording.  We cannot start immediately because
        // there is a delay between process creation and NDI Send receiver count increment.  Since the record source
        // can be the NDI Send, we would come up with "no sender" error if we try to start immediately after process exit.
        private bool _restartRecordingOnProcessEnd;

        /// <summary>
        /// Four-character codes as the NDI feedback reports them, packed little-endian so the first
        /// character is the low byte.
        /// </summary>
        public enum fourcc_type : uint
        {
            uncompressed = 0x32514853, // SHQ2
            h264 = 0x34363248, // H264 = four character code "H264" is actually just the string 'H264'
            hevc = 0x43564548, // HEVC = four character code "HEVC" is actually just the string 'HEVC'
        }

        private bool _useLocalNdiName = false;

        // Network's record feedback model.
        private Framework.UI.Video.Network.Input.RecordFeedback _RecordFeedback;

        // Timecode Controller
        private TimecodeController _TimecodeController;

        #endregion Fields

        #region Construction
        /// <summary>
        /// The launcher configuration is loaded once per process, and every recorder reads its
        /// audio channel count from it.
        /// </summary>
        static NDIRecorder()
        {
            if (_LauncherConfiguration == null)
            {
                _LauncherConfiguration = new Framework.UI.Video.Launcher.Configuration("Launcher.configuration");
            }
        }

        /// <summary>
        /// NDI Recorder constructor.
        /// </summary>
        /// <param name="index">The index of the switcher source this record class is recoding.</param>
        /// <param name="netOutput">The network output for this record stream.</param>
        /// <param name="timecodeController">The timecode controller to use.</param>
        /// <param name="recordFeedback">Network's record feedback model.</param>
        /// <param name="useLocalNdiName">Bool flag to tell record to use the X NDI Recorder as the NDI name instead of the physical NDI sender.</param>
        public NDIRecorder(int index, Framework.UI.Video.Network.Output.Output netOutput, TimecodeController timecodeController, Framework.UI.Video.Network.Input.RecordFeedback recordFeedback = null, bool useLocalNdiName = false)
        {
            // _NDIRecorderModel is an instance field, so it is always null at this point and each
            // recorder gets its own model.
            if (_NDIRecorderModel == null)
            {
                _NDIRecorderModel = new NDIRecorderModel();
            }
            _Index = index;
            _NetworkOutput = netOutput;
            _useLocalNdiName = useLocalNdiName;
            _RecordFeedback = recordFeedback;
            _TimecodeController = timecodeController;

            // Without the source service there is no notifier, and recording falls back to the
            // network output name.
            var service = Components.UI.Services.Interfaces.Services.ServiceResolver.ResolveService<Components.UI.Services.Interfaces.Services.ISourceService>();
            if (service != null)
            {
                _Notifier = service.GetNotifierForExternalInputViewModel("Video");
            }

            // An AutoGainControl change is forwarded to the running recorder at once. SetAGC does
            // nothing when no process is running.
            _NDIRecorderModel.PropertyChanged += OnNDIRecorderModel_PropertyChanged;

            if (_RecordFeedback != null)
            {
                _RecordFeedback.PropertyChanged += _RecordFeedback_PropertyChanged;
            }
        }

        private void _RecordFeedback_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the incoming video format matters, because HEVC input cannot be
            // recorded.
            if (e.PropertyName != "NdiVideo4CC") return;

            // If we are recording and get a new input
            // check for the legacy HEVC
            // if it is HEVC, turn off recording.
            if (_NDIRecorderModel.IsRecording && ShowHEVCRecordWarnings())
            {
                StopRecording();
            }
        }

        private void OnNDIRecorderModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "AutoGainControl")
            {
                SetAGC();
            }
        }
        #endregion Construction

        #region Properties
        public NDIRecorderModel NDIRecordModel
        {
            get { return _NDIRecorderModel; }
        }

        public string RecordingPath { get; private set; }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Set the record file path.
        /// </summary>
        /// <param name="path">Path, cannot be null or empty.</param>
        public void SetRecordPath(string path)
        {
            if (_NDIRecorderModel != null && !string.IsNullOrEmpty(path))
            {
                _NDIRecorderModel.RecordPath = path;
            }
        }


        /// <summary>
        /// Start the record process.
        /// </summary>
        public void StartRecording()
        {
            // A non-null _process means a recorder is still alive, even after StopRecording, until
            // RecordStopped clears it. This blocks a second process for the same source.
            if (_process != null || !_NDIRecorderModel.CanRecord)
            {
                // Already recording! or Not allowed to record.
                return;
            }

            // Reset Values for Local Player
            _NDIRecorderModel.NumFramesWritten = _NDIRecorderModel.LastTimecode = _NDIRecorderModel.StartTimecode = 0;

            // Get the full path to where this record instance is located.
            string recordingExePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), _ndi_recorder_exe_name);

            if (!File.Exists(recordingExePath))
            {
                // Can't find the recording application.
                return;
            }

            // Determine what we need to pass to the command line.
            // We need either a network output or a switcher source to know which source to record.
            string ndiName = string.Empty;
            string urlAddress = null;

            // A switcher source with a non-negative LocalHardwareInNumber is local hardware. It
            // leaves ndiName empty, so the network output branch below is used instead.
            if(_Notifier != null && !_useLocalNdiName)
            {
                var source = _Notifier.GetSourceOnSwitcher(_Index);
                if (source != null)
                {
                    if (source.LocalHardwareInNumber < 0)
                    { // record from network source.
                        ndiName = source.Name;
                        urlAddress = source.URL;
                    }
                }
                // Removing the handler before adding it keeps it attached exactly once across
                // repeated starts.
                _Notifier.SourceChanged -= OnRecordingSourceChanged;
                _Notifier.SourceChanged += OnRecordingSourceChanged;
            }

            if (string.IsNullOrEmpty(ndiName))
            {
                // if ndiname is null then we are recording NDI out
                if (_NetworkOutput != null)
                {
                    string hostname = Dns.GetHostName();
                    // An unnamed output is addressed as "host (id)". For example, host STUDIO and
                    // id 2 give "STUDIO (2)".
                    ndiName = string.IsNullOrEmpty(_NetworkOutput.Name) ? Dns.GetHostName() + " (" + _NetworkOutput.Id + ")" : _NetworkOutput.Name;
                    urlAddress = string.Format("{0}:{1}", hostname, _NetworkOutput.PortNum);
                }
            }

            // With neither a network source nor an output there is nothing to record, so no
            // process is started.
            if (string.IsNullOrEmpty(ndiName))
            {
                return;
            }

            // We cannot record HEVC ISO's, so don't start record if the HEVC warning is displayed.
            if (ShowHEVCRecordWarnings())
            {
                _NDIRecorderModel.IsRecording = false;
                return;
            }

            // Get the record path for the output file and make sure that the directory structure is in place.
            string outputPath = _NDIRecorderModel.RecordPath;

            // A failure to create the directory is ignored here and left for the recorder to
            // report through record_error.
            try
            {
                string outputDir = Path.GetDirectoryName(outputPath);
                if (!string.IsNullOrEmpty(outputDir) && !Directory.Exists(outputDir))
                {
                    Directory.CreateDirectory(outputDir);
                }
            }
            catch
            {
            }

            // ProcessStartInfo
            string recorderArgs = $"-i \"{EscapeArgument(ndiName)}\" -o \"{EscapeArgument(outputPath)}\" {(string.IsNullOrEmpty(urlAddress) ? string.Empty : "-u \"" + EscapeArgument(urlAddress) + "\"")} -zennonia -higher_priority -no_channels \"{_LauncherConfiguration.AudioSettings.NumChannels}\"";
            if (_TimecodeController != null && _TimecodeController.EnableLTC)
            {
                recorderArgs += " -usetimecodeclock";
            }
            ProcessStartInfo procStartInfo = new ProcessStartInfo(recordingExePath, recorderArgs)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
                CreateNoWindow = true
            };

            // Process
            _process = new Process()
            {
                StartInfo = procStartInfo,
                EnableRaisingEvents = true
            };

            // Start must come before AutoFlush and BeginOutputReadLine, because the redirected
            // streams only exist once the process is running. Exited is hooked after Start, so a
            // process that ends at once may not raise it.
            _process.Start();
            _process.StandardInput.AutoFlush = true;
            _process.Exited += Onprocess_Exited;
            _process.OutputDataReceived += OnProcess_OutputDataReceived;
            _process.ErrorDataReceived += Onprocess_ErrorDataReceived;

            _process.BeginOutputReadLine();

            // Get Recording State for Display
            _NDIRecorderModel.IsRecording = true;

            // AGC and level are sent over stdin only after IsRecording is set, and they reach the
            // process that has just started.
            SetAGC();
            SetLevel();
        }

        /// <summary>
        /// Escape a value so it is passed as a single quoted command line argument.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            // Null and empty values are returned unchanged, so the surrounding quotes yield an
            // empty argument.
            if (string.IsNullOrEmpty(value))
                return value;

            StringBuilder escaped = new StringBuilder();
            int backslashes = 0;
            // Windows command-line rules: backslashes are literal unless they precede a quote.
            // Before a quote they are doubled and one more is added. For example, a\"b becomes
            // a\\\"b.
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (ch == '"')
                    escaped.Append('\\', backslashes * 2 + 1);
                else
                    escaped.Append('\\', backslashes);
                backslashes = 0;
                escaped.Append(ch);
            }
            // Trailing backslashes are doubled so that they do not escape the closing quote the
            // caller adds. For example, C:\dir\ becomes C:\dir\\.
            escaped.Append('\\', backslashes * 2);
            return escaped.ToString();
        }

        /// <summary>
        /// Stop the record process.
        /// </summary>
        public void StopRecording()
        {
            if (_process == null)
            {
                return;
            }

            if (_Notifier != null)
            {
                _Notifier.SourceChanged -= OnRecordingSourceChanged;
            }
            
            // Stopping only asks the recorder to quit. The state is cleared later, through
            // record_stopped or the Exited event.
            _process.StandardInput.WriteLine($"<quit/>");
        }

        private void RecordStopped()
        {
            // RecordStopped can run from both the output reader and the Exited event. The lock and
            // the null check make the second call do nothing.
            lock (this)
            {
                if (_process == null)
                {
                    // Sometimes this function is called twice when closing the app. From on process exit event and when we stop tread.
                    return;
                }

                _process.OutputDataReceived -= OnProcess_OutputDataReceived;
                _process.ErrorDataReceived -= Onprocess_ErrorDataReceived;
                _process = null;
            }

            if (_NDIRecorderModel != null)
            {
                _NDIRecorderModel.IsRecording = false;
            }
        }

        /// <summary>
        /// Apply the AGC setting
        /// </summary>
        private void SetAGC()
        {
            if (_process == null)
                return;
            _process.StandardInput.WriteLine($"<record_agc enabled=\"{_NDIRecorderModel.AutoGainControl.ToString().ToLower()}\" />");
        }

        //Set the level to 20dB to bring the recorded levels into rec709 specification.
        private void SetLevel()
        {
            if (_process == null)
                return;
            // The gain sent to the recorder is -20, while the file-level call in
            // OnProcess_OutputDataReceived uses +20.
            _process.StandardInput.WriteLine($"<record_level gain=\"-20\" />");
        }

        private InputSourceType GetInputSourceType()
        {
            var source = InputSourceType.None;
            if (_Notifier != null)
            {
                var switcherSource = _Notifier.GetSourceOnSwitcher(_Index);
                if (switcherSource != null)
                {
                    if (switcherSource is ExternalSourceModel extInput)
                        source = extInput.InputSourceType;
                }
            }
            return source;
        }

        /// <summary>
        /// Returns true and posts a notification only for HEVC input from an NDI source. Callers
        /// use the result to refuse or stop recording.
        /// </summary>
        private bool ShowHEVCRecordWarnings()
        {
            // Early out if we aren't using an NDI input.
            if (_RecordFeedback == null || GetInputSourceType() != InputSourceType.NDISource || NDIRecordModel == null)
                return false;

            if (_RecordFeedback.NdiVideo4CC == (uint)fourcc_type.hevc)
            {
                Components.UI.Config.NotificationSystem.Instance.AddMessage("ISO Recording of UHD NDI HX sources is not supported. Go to ndi.video/formats for additional information.", Config.PriorityLevel.High);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The check is advisory only. Recording continues, and YRes is whatever the last
        /// record_started message reported.
        /// </summary>
        private bool Show4KH264RecordWarnings()
        {
            // Early out if we aren't using an NDI input.
            if (_RecordFeedback == null || GetInputSourceType() != InputSourceType.NDISource || NDIRecordModel == null)
                return false;

            // 2160 lines or more counts as 4K.
            bool is4KSource = _NDIRecorderModel.YRes >= 2160;
            if (_RecordFeedback.NdiVideo4CC == (uint)fourcc_type.h264 && is4KSource)
            {
                Components.UI.Config.NotificationSystem.Instance.AddMessage("ISO Recording 4K HX inputs can adversely affect overall system performance", Config.PriorityLevel.High);
                return true;
            }

            return false;
        }
        #endregion Methods

        #region EXE Event Handlers

        private void Onprocess_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
        }

        /// <summary>
        /// Runs on a thread-pool thread for each line of recorder stdout. Only the first
        /// &lt;...&gt; span in a line is parsed, and any line that does not parse is skipped.
        /// </summary>
        private void OnProcess_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data == null || _NDIRecorderModel == null)
                return;

            Components.UI.Config.ExceptionLogger.PerformActionAndLogExceptions(outputData => {
                int startIndex = outputData.IndexOf('<');
                int stopIndex = outputData.IndexOf('>');
                XElement xmlResult = null;
                try
                {
                    // With no '<' or '>' the indices are -1 and Substring throws. The empty catch
                    // turns that into a skipped line.
                    xmlResult = XElement.Parse(outputData.Substring(startIndex, ((stopIndex - startIndex) + 1)));
                }
                catch { }

                if (xmlResult == null)
                {
                    return;
                }

                string elementName = xmlResult.Name.LocalName;
                switch (elementName)
                {
                    case "record_started":
                        if (xmlResult.Attribute("filename") != null)
                        {
                            // Convert string from codePage 437 to UTF8 to print chinese characters
                            RecordingPath = Encoding.UTF8.GetString(Encoding.Default.GetBytes(xmlResult.Attribute("filename").Value));
                            // Set record level to 20dB to make sure recorded audio is within rec 709 specifications.
                            FrameWork.Win32Utilities.Utilities.SetRecordLevel(RecordingPath, 20.0f);

                        }
                        if (xmlResult.Attribute("frame_rate_n") != null)
                        {
                            try
                            {
                                // Each attribute has its own try block, so one malformed value
                                // does not drop the remaining fields.
                                _NDIRecorderModel.FrameRateN = (int)xmlResult.Attribute("frame_rate_n");
                            }
                            catch { }
                        }
                        if (xmlResult.Attribute("frame_rate_d") != null)
                        {
                            try
                            {
                                _NDIRecorderModel.FrameRateD = (int)xmlResult.Attribute("frame_rate_d");
                            }
                            catch { }
                        }
                        if (xmlResult.Attribute("xres") != null)
                        {
                            try
                            {
                                _NDIRecorderModel.XRes = (int)xmlResult.Attribute("xres");
                            }
                            catch { }
                        }
                        if (xmlResult.Attribute("yres") != null)
                        {
                            try
                            {
                                _NDIRecorderModel.YRes = (int)xmlResult.Attribute("yres");
                            }
                            catch { }
                        }

                        // If the source is 4K and H264(then show the FourKRecordWarning icon)
                        Show4KH264RecordWarnings();
                        break;
                    case "recording":
                        if (xmlResult.Attribute("no_frames") != null)
                        {
                            try
                            {
                                // Convert to int as the value is an uint
                                var val = (int)xmlResult.Attribute("no_frames");
                                if (val != _NDIRecorderModel.NumFramesWritten)
                                {
                                    _NDIRecorderModel.NumFramesWritten = val;
                                }
                            }
                            catch { }
                        }
                        if (xmlResult.Attribute("start_timecode") != null)
                        {
                            try
                            {
                                var val = (long)xmlResult.Attribute("start_timecode");
                                if (val != _NDIRecorderModel.StartTimecode)
                                {
                                    _NDIRecorderModel.StartTimecode = val;
                                }
                            }
                            catch { }
                        }
                        if (xmlResult.Attribute("timecode") != null)
                        {
                            try
                            {
                                var val = (long)xmlResult.Attribute("timecode");
                                if (val != _NDIRecorderModel.LastTimecode)
                                {
                                    _NDIRecorderModel.LastTimecode = val;
                                }
                            }
                            catch { }
                        }
                        break;
                    case "record_stopped":
                        RecordStopped();
                        break;
                    case "record_error":
                        if (xmlResult.Attribute("error") != null)
                        {
                            // This uses _NetworkOutput.Id, so it assumes a network output was
                            // supplied even when a switcher source is being recorded.
                            Components.UI.Config.NotificationSystem.Instance.AddMessage("Error occured while recording " + _NetworkOutput.Id + " : " + xmlResult.Attribute("error").Value, Config.PriorityLevel.High);
                            StopRecording();
                        }
                        else if (xmlResult.Attribute("warning") != null)
                        {
                            Components.UI.Config.NotificationSystem.Instance.AddMessage("Warning occured while recording " + _NetworkOutput.Id + " : " + xmlResult.Attribute("warning").Value, Config.PriorityLevel.Medium);
                        }
                        break;
                    case "record_warning":
                        if (xmlResult.Attribute("warning") != null)
                        {
                            Components.UI.Config.NotificationSystem.Instance.AddMessage("Warning occurred while recording " + _NetworkOutput.Id + " : " + xmlResult.Attribute("warning").Value, Config.PriorityLevel.High);
                        }
                        break;
                }
            }, e.Data);
        }


        /// <summary>
        /// Runs after a quit request, a crash or a normal exit alike. A restart is attempted only
        /// when a source change asked for one.
        /// </summary>
        private void Onprocess_Exited(object sender, EventArgs e)
        {
            RecordStopped();

            // Restart record by connecting to new source after result displaying no tslink receiver.
            if (_restartRecordingOnProcessEnd)
            {
                // The flag is cleared only after StartRecording returns. Restarting here, after
                // the process has ended, gives the NDI sender time to notice the receiver has
                // gone.
                StartRecording();
                _restartRecordingOnProcessEnd = false;
            }
        }
        #endregion EXE Event Handlers


        #region ExecutionEngine Layer event handelers
        /// <summary>
        /// A change on this switcher slot stops the current take and schedules a restart. The
        /// handler detaches itself, and StartRecording attaches it again.
        /// </summary>
        private void OnRecordingSourceChanged(object sender, Components.UI.Services.Interfaces.Services.SourceChangedEventArgs e)
        {
            if (e.SwitcherIndex == _Index && _NDIRecorderModel != null)
            {
                if (_Notifier != null)
                {
                    _Notifier.SourceChanged -= OnRecordingSourceChanged;
                }
                if (_NDIRecorderModel.IsRecording)
                {
                    StopRecording();
                }

                // Restart recording after process exits.
                _restartRecordingOnProcessEnd = _process != null;
            }
        }

        #endregion ExecutionEngine Layer event handelers

    }


}
