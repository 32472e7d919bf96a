/*
 * Records one switcher input or output by launching a separate NDI recording executable as a child
 * process and exchanging XML lines with it over redirected standard input and output.
 * StartRecording works out an NDI source name and an optional host:port URL, builds a command line
 * from a lazily loaded static Configuration, starts the process, then sends the initial gain and
 * AGC commands. The process reports progress as XML lines; ProcessOutputDataReceived parses them
 * to update the frame count, timecodes, frame rate and record path, and raises PropertyChanged and
 * TimecodeUpdated. Stopping writes "<exit/>" to the process, and the Exited event or a
 * record_stopped message clears _process through RecordStopped, where a restart queued by a
 * switcher source change is carried out. IsRecording is just whether _process is set, so that
 * field is the state every method keys on. The nested NDISource describes the recordable input or
 * output and can veto recording through ShowWarnings.
 */
using Components.UI.Config;
using Components.UI.Record;
using Components.UI.Record.Interfaces;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces;
using Components.UI.VideoControls;
using Framework.UI;
using Framework.UI.Video;
using Framework.UI.Video.Launcher;
using Framework.UI.Video.Network.Input;
using FrameWork.Win32Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Framework.UI.Localization;

namespace Components.UI.Record.Models
{
    using Utilities = FrameWork.Win32Utilities.Utilities;

    // used for streaming to stand-alone NDIRecording app
    public class NDIStandaloneRecorder : IRecorder, INotifyPropertyChanged, IAnglesSupporter
    {
        #region Private Fields

        /// <summary>
        /// Non-null while a recording process is owned: IsRecording is derived from it,
        /// StartRecording will not launch a second one, and RecordStopped clears it under
        /// lock(this).
        /// </summary>
        private Process _process = null;
        /// <summary>
        /// Used only by GetRecordPath to expand Row.BaseName through GetFinalString; when null, the
        /// base name is skipped and a fallback name is used.
        /// </summary>
        private DataLinkDataProvider _dtp;
        /// <summary>
        /// Set by OnRecordingSourceChanged only while recording, then read and reset by
        /// _process_Exited once the stopped process has ended.
        /// </summary>
        private bool _restartRecordingOnProcessEnd;
        /// <summary>
        /// Resolved once in the constructor and null when no ISourceService is available;
        /// StartRecording subscribes OnRecordingSourceChanged to it, and StopRecording and the
        /// handler unsubscribe.
        /// </summary>
        private ISourceNotifier _Notifier;

        // settings for recording format, etc
        private static Object _config_lock = 1;
        /// <summary>
        /// Shared by every instance and created once under _config_lock on the first
        /// StartRecording; it supplies the frame rate and audio settings placed on the command
        /// line.
        /// </summary>
        private static Configuration _config;
        /// <summary>
        /// Set only for inputs whose Index falls inside the static _networkInputRecord.Recorders
        /// list; outputs leave it null.
        /// </summary>
        private Framework.UI.Video.Network.Input.RecordFeedback _recordFeedback;

        #endregion

        #region Events

        /// <summary>
        /// StartedRecording fires after the process starts, StoppedRecording from RecordStopped,
        /// and TimecodeUpdated on the counter reset, on start and on every change of the frame
        /// count.
        /// </summary>
        public event EventHandler StartedRecording;
        public event EventHandler StoppedRecording;
        public event EventHandler TimecodeUpdated;
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// A non-null column makes this an input recorder; without one, Index selects an output.
        /// Sources always holds a single NDISource built from the same index and column, and the
        /// row subscription forwards Gain and AGC changes to the running process.
        /// </summary>
        public NDIStandaloneRecorder(IRecordService recordService, DataLinkDataProvider dtp, RecordRow row, int index, Column column = null)
        {
            _dtp = dtp;
            RecordService = recordService;
            Index = index;
            IsInput = (column != null);
            Column = column;
            Sources = new IRecordSource[] {new NDIStandaloneRecorder.NDISource(index, column)};
            Row = row;
            var sourceService = ServiceResolver.ResolveService<ISourceService>();
            if (sourceService != null)
                _Notifier = sourceService.GetNotifierForExternalInputViewModel("Video");
            (row as INotifyPropertyChanged).PropertyChanged += Row_PropertyChanged;

            // _networkInputRecord is static, so every recorder shares its Recorders list; the
            // range check keeps an out-of-range index from throwing here.
            if (IsInput && Index >= 0 && Index < _networkInputRecord.Recorders.Count)
            {
                _recordFeedback = _networkInputRecord.Recorders[Index];
                // Reacts only to NdiVideo4CC changes. A running recording is stopped when
                // ShowWarnings reports a blocking condition for the checked row, for example the
                // HEVC fourcc; ShowWarnings also posts its own error notification.
                _recordFeedback.PropertyChanged += (obj, args) =>
                {
                    if (args.PropertyName != nameof(Framework.UI.Video.Network.Input.RecordFeedback.NdiVideo4CC)) return;
                    // The NDI HEVC stream Recording not work properly withHDR, so disable recorder start and stop recording automatically when receive HEVC stream.
                    if (!IsRecording || !Row.Source.ShowWarnings(Row.IsChecked)) return;
                    StopRecording(false);
                };
            }
        }

        #endregion

        #region IAnglesSupporter impl

        /// <inheritdoc />
        bool IAnglesSupporter.InfoCreated { get; set; }

        #endregion

        #region Public Properties

        /// <summary>
        /// Supplies the InputConfigPanel and OutputConfigPanel network-output clone lists whose
        /// port numbers become the -u URL in StartRecording.
        /// </summary>
        public IRecordService RecordService { get; private set; }

        // IRecorder
        public Int32 Index { get; private set; }
        /// <summary>
        /// True exactly when the constructor received a column; it decides whether StartRecording
        /// resolves an input or an output source.
        /// </summary>
        public Boolean IsInput { get; private set; }
        public Column Column { get; private set; }

        // IRecorder
        public Boolean IsRecording { get { return _process != null; } }

        // IRecorder
        public Int64 StartTimecode { get; private set; }

        // IRecorder
        public Double LastTimecode { get; private set; }

        // IRecorder
        public Int64 NumFramesWritten { get; private set; }

        // IRecorder
        public Double FrameRateN { get; private set; }

        // IRecorder
        public Double FrameRateD { get; private set; }

        // IRecorder
        public Double Framerate { get { return FrameRateD > 0 ? (FrameRateN / FrameRateD) : SwitcherProperties.Framerate; } }

        // IRecorder
        public Double Timecode
        {
            // Passes NumFramesWritten and Framerate to ConvertFramesToSeconds. Framerate uses the
            // FrameRateN/FrameRateD pair reported by record_started and falls back to
            // SwitcherProperties.Framerate while FrameRateD is still 0. Returns 0 when no process
            // is running.
            get
            {
                if (IsRecording)
                    return TimeCodeUtilities.ConvertFramesToSeconds(NumFramesWritten, Framerate);
                else
                    return 0;
            }
        }

        /// <summary>
        /// Reset to the current time whenever a recording message carries start_timecode, so the
        /// wall-clock elapsed time is measured from the latest such message.
        /// </summary>
        private DateTime StartRecordingTimestamp { get; set; }

        // IRecorder
        public Double RecordedTimecode
        {
            // Prefers the elapsed time between the two timecodes when it agrees with the wall
            // clock, and uses wall-clock time otherwise.
            get
            {
                if (!IsRecording)
                    return 0;

                var timePassed = (DateTime.Now - StartRecordingTimestamp).TotalSeconds;
                var start = StartTimecode;
                var last = LastTimecode;

                // Falls back to wall-clock time while either timecode is unset (0 or less) or the
                // last timecode has not moved past the start.
                if ((start <= 0) || (last <= 0) || (last <= start)) return timePassed;

                // Timecodes are in ticks. Example: start 10,000,000 and last 60,000,000 give 5 s;
                // with 5.3 s of wall time, 5.3 - 5 = 0.3 < 0.5 returns 5, while 6 s of wall time
                // returns 6. Timecode running ahead of the wall clock always returns the timecode
                // value.
                var timecodePassed = (last - start) / TimeSpan.TicksPerSecond;
                if (timePassed - timecodePassed < 0.5)
                    return timecodePassed;
                return timePassed;
            }
        }

        public bool IsLTCEnabled
        {
            get
            {
                // Reads the EnableLTC session attribute; empty or missing means false, while any
                // other text besides true or false (in any letter case) makes bool.Parse throw.
                string enabled = SessionHandler.GetSessionHandler().GetAttribute("EnableLTC");
                if (string.IsNullOrEmpty(enabled))
                    return false;
                return bool.Parse(enabled);
            }
        }

        public RecordRow Row { get; private set; }

        public IList<IRecordSource> Sources { get; private set; }

        /// <summary>
        /// Builds the output file path in this order: the expanded Row.BaseName, then the source
        /// title, then "Id N" with a 1-based index, then invalid characters replaced and the result
        /// joined with Row.Folder. Returns an empty string when there is no row or no name.
        /// Example: Column.Id "Input" and Index 2 give "Input 3".
        /// </summary>
        private string GetRecordPath()
        {
            if (Row == null)
                return string.Empty;

            // Try to evaluate based on the input name
            var name = string.IsNullOrEmpty(Row.BaseName) ? string.Empty : (_dtp == null ? string.Empty : _dtp.GetFinalString(Row.BaseName));

            // Try to use the input title if we fail to evaluate
            if (string.IsNullOrEmpty(name) && Row.Source != null)
                name = Row.Source.Title;

            // Reads Column from Row.Source viewed as an NDISource; a null column skips the last
            // fallback, so outputs without a title end with an empty path.
            var column = (Row.Source as NDIStandaloneRecorder.NDISource).Column;

            // use the input name if we can't evaluate
            if (string.IsNullOrEmpty(name) && column != null)
                name = string.Format("{0} {1}", column != null ? column.Id : "Output", Index + 1);

            // sanitize the name
            if (string.IsNullOrEmpty(name))
                return string.Empty;
            // Each character in RecordConfiguration.InvalidChars becomes '-', e.g. "Cam:1" becomes
            // "Cam-1" when ':' is in that set.
            foreach (var inv in RecordConfiguration.InvalidChars)
                name = name.Replace(inv, '-');

            // Try and join the recoding path with the file name
            if (!string.IsNullOrEmpty(Row.Folder))
                return Path.Combine(Row.Folder, name);
            else
                return name;
        }

        // IRecorder
        public String RecordPath { get; private set; }

        /// <summary>
        /// The number is 1-based: input Index 0 gives "input1", output Index 2 gives "output3".
        /// </summary>
        public string AudioName
        {
            get
            {
                if (IsInput)
                    return string.Format("input{0}", (Index + 1));
                return string.Format("output{0}", (Index + 1));
            }
        }

        /// <summary>
        /// Compared against RecordFeedback.NdiVideo4CC; ShowWarnings uses only the hevc member to
        /// block recording.
        /// </summary>
        private enum fourcc_type : uint
        {
            uncompressed = 844187731,
            h264 = 1498831189,
            hevc = 1129727304         // 'HEVC'
        }

        // IRecorder
        public Boolean HasOptions { get { return false; } }

        // IRecorder
        public DialogModel Options { get { return null; } set { } }

        // IRecorder
        public IEnumerable<XObject> XML { get { return null; } set { } }

        #endregion

        #region IRecorder Implementation

        // IRecorder
        public void StartRecording()
        {
            // Check if we are already recording
            if (_process != null)
                return;

            // Check we are alloed to record from this source
            if (!Row.Source.CanRecord)
                return;

            // Check for warnings
            if (Row.Source.ShowWarnings(true))
                return;

            // Counters are cleared before the checks on the source so Timecode and
            // RecordedTimecode carry nothing over from an earlier run, and the notifications let
            // bound views show zero.
            NumFramesWritten = 0;
            LastTimecode = StartTimecode = 0;
            // Delay counted in frames, later turned into the -offset value in milliseconds: 1 for
            // a non-hardware switcher source, 2 for an SDI clone, 1 for a DDR clone, and 1.5 for
            // outputs.
            var delay = 0.0;

            NotifyPropertyChanged("NumFramesWritten");
            NotifyPropertyChanged("Timecode");
            NotifyPropertyChanged("StartTimecode");
            NotifyPropertyChanged("LastTimecode");
            TimecodeUpdated?.Invoke(this, new EventArgs());

            /* 
             * Find and set up the recording process
             */
            var recordingProgram = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Application.NDIRecording.x64.exe");

            // Get the record source name from the switcher
            string source = String.Empty;
            // Stays null unless a switcher source or a network-output clone supplies it; a null or
            // empty URL leaves -u off the command line.
            string url = null;

            if (IsInput)
            {
                // Check local inputs first
                if (_Notifier != null)
                {
                    // Only sources with LocalHardwareInNumber below 0 are taken here; local
                    // hardware inputs fall through to the channel-based naming below.
                    var src = _Notifier.GetSourceOnSwitcher(Index);
                    if (src != null && src.LocalHardwareInNumber < 0)
                    {
                        source = src.Name;
                        url = src.URL;
                        delay = 1;
                    }

                    // Removing before adding keeps repeated starts, such as the restart after a
                    // source change, from subscribing the handler twice.
                    _Notifier.SourceChanged -= OnRecordingSourceChanged;
                    _Notifier.SourceChanged += OnRecordingSourceChanged;
                }

                // Check channel based inputs
                if (string.IsNullOrEmpty(source))
                {
                    var host = Dns.GetHostName();
                    // The NDI name is "host (ReplayTitle)", e.g. "STUDIO1 (CAM 2)"; the host name
                    // is looked up again here rather than reusing host.
                    source = Dns.GetHostName() + " (" + (this.Row.Source as NDIStandaloneRecorder.NDISource).ReplayTitle + ")";
                    if (this.Column != null)
                    {
                        // The lowest ColumnIndex among columns of the same type anchors the clone
                        // lists. Example: first SDI column at ColumnIndex 4 and this column at 6
                        // give offset 2, selecting NetoutInputClones[2].
                        var firstInSameRow = ColumnList.GetColumnList(Column.Type).OrderBy(x => x.ColumnIndex).FirstOrDefault();
                        if (firstInSameRow != null)
                        {
                            var columnOffset = Column.ColumnIndex - firstInSameRow.ColumnIndex;

                            // SDI INPUT
                            if (Column.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.SDI)
                            {
                                string hostForConst = host;
                                // If any part of the null-conditional chain is null, the Count
                                // comparison is false and input stays null, so no URL and no delay
                                // are set.
                                var input = RecordService?.InputConfigPanel?.NetoutInputClones?.Count > columnOffset ? RecordService?.InputConfigPanel?.NetoutInputClones?[columnOffset] as Framework.UI.Video.Network.Output.Output : null;
                                if (input != null)
                                {
                                    url = string.Format("{0}:{1}", hostForConst, input.PortNum);
                                    delay = 2;
                                }
                            }

                            // DDR INPUT
                            if (Column.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.DDR)
                            {
                                // Same lookup as the SDI case but against NetoutDDRClones, using
                                // the unchanged host.
                                var input = RecordService?.InputConfigPanel?.NetoutDDRClones?.Count > columnOffset ? RecordService?.InputConfigPanel?.NetoutDDRClones?[columnOffset] as Framework.UI.Video.Network.Output.Output : null;
                                if (input != null)
                                {
                                    url = string.Format("{0}:{1}", host, input.PortNum);
                                    delay = 1;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Get the output name from Outputs
                var host = Dns.GetHostName();
                // An out-of-range output index yields a null source name, which stops the start at
                // the empty-source check below.
                source = (Index >= 0 && Index < OutputList.Instance.Count) ? (host + " (" + OutputList.Instance[Index].DisplayName + ")") : null;

                // Count must exceed Index before indexing, so a missing or short clone list just
                // leaves the URL unset.
                var output = RecordService?.OutputConfigPanel?.NetoutOutputClones?.Count > Index ? RecordService?.OutputConfigPanel?.NetoutOutputClones?[Index] as Framework.UI.Video.Network.Output.Output : null;
                if (output != null)
                {
                    url = string.Format("{0}:{1}", host, output.PortNum);
                }

                // Outputs are always offset by one and a half frames, whether or not a clone URL
                // was found.
                delay = (1 + .5);
            }

            // With no source name nothing is launched; only the counter reset and any notifier
            // subscription above have taken effect.
            if (string.IsNullOrEmpty(source))
                return;

            // Get the record directory/name
            RecordPath = String.Empty;
            var filename = String.Empty;

            // Failures while building the path or creating its folder are swallowed; if
            // GetRecordPath itself throws, filename stays empty and is still passed to -o.
            try
            {
                filename = GetRecordPath();

                // Confirm if target record directory exists or not.
                var folderName = Path.GetDirectoryName(filename);
                if (!string.IsNullOrEmpty(folderName) && !Directory.Exists(folderName))
                    Directory.CreateDirectory(folderName);
            }
            catch
            {
                // swallow exceptions
            }

            // Get settings for launching port application
            lock (_config_lock)
            {
                // Created under the lock so simultaneous first starts share one Configuration
                // instance.
                if (_config == null)
                    _config = new Configuration("Launcher.configuration");
            }

            // Create arguments
            var arguments = string.Format("-i \"{0}\" -o \"{1}\" {2} " +
                "-fr_n \"{3}\" -fr_d \"{4}\" " +
                "-zennonia -higher_priority -no_channels " +
                "\"{5}\" -sample_rate \"{6}\"",
                EscapeArgument(source), EscapeArgument(filename),
                string.IsNullOrEmpty(url) ? string.Empty : ("-u \"" + EscapeArgument(url) + "\""),
                _config.VideoSettings.FrameRate.N, _config.VideoSettings.FrameRate.D,
                _config.AudioSettings.NumChannels, _config.AudioSettings.SampleRate);
            // Adds -usetimecodeclock when the EnableLTC session attribute is true.
            if (IsLTCEnabled)
                arguments += " -usetimecodeclock";
            if (delay != 0)
            {
                // One frame lasts D/N seconds. Example: D 1001 and N 30000 give about 33.37 ms,
                // and a delay of 1.5 turns that into about 50.05 ms.
                var ms = ((double)_config.VideoSettings.FrameRate.D / (double)_config.VideoSettings.FrameRate.N) * 1000;
                ms = delay * ms;
                arguments += $" -offset \"{ms}\"";
            }

            // Logs the full command line and the column's IP and router source details under the
            // RECORD_UI category.
            Utilities.FrameworkDebugOutput($"Recording, args:{arguments} | recordType:{(Row != null ? Row.RecordType.ToString() : "None")}, Index:{Index} | Column-SourceName:{(Column != null ? Column.CurrentIpSourceFullName : "Empty")}, SourceIpAddress:{(Column != null ? Column.CurrentIpSourceAddress : "Empty")}, RouterSourceName:{(Column != null ? Column.CurrentRouterSourceName : "Empty")}", "RECORD_UI");

            // Start appropriate NDI recording program
            var start_info = new ProcessStartInfo(recordingProgram, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
                CreateNoWindow = true
            };

            // The recorder's output is decoded as UTF-8 before each line reaches
            // OnOutputDataReceived.
            start_info.StandardOutputEncoding = System.Text.Encoding.UTF8;

            // EnableRaisingEvents must be true for the Exited event to fire, and that event is how
            // the end of the recording is detected.
            _process = new Process()
            {
                StartInfo = start_info,
                EnableRaisingEvents = true
            };

            // If launching fails, _process is cleared so IsRecording stays false, and the
            // exception goes to the caller; any notifier subscription made above remains.
            try
            {
                _process.Start();
            }
            catch
            {
                _process = null;
                throw;
            }

            // Ensure that commands are put straight through to the recorder
            _process.StandardInput.AutoFlush = true;

            // Record when the process finishes
            _process.Exited += _process_Exited;

            // Raised only after a successful start, since IsRecording reads _process.
            NotifyPropertyChanged("IsRecording");

            StartedRecording?.Invoke(this, new EventArgs());
            TimecodeUpdated?.Invoke(this, new EventArgs());
            _process.OutputDataReceived += OnOutputDataReceived;
            _process.ErrorDataReceived += OnErrorDataReceived;
            // Asynchronous reads deliver each line on a thread-pool thread, so
            // ProcessOutputDataReceived and the events it raises run off the caller's thread.
            _process.BeginOutputReadLine();

            // The initial gain and AGC are sent once the process's standard input is available;
            // later changes arrive through Row_PropertyChanged.
            SetLevel();
            SetAGC();
        }

        /// <summary>
        /// Ignores changes for other switcher slots; a change on this recorder's slot stops the
        /// running recording and queues a restart with the new source.
        /// </summary>
        private void OnRecordingSourceChanged(object sender, SourceChangedEventArgs e)
        {
            if (e.SwitcherIndex == Index)
            {
                if (_Notifier != null)
                    _Notifier.SourceChanged -= OnRecordingSourceChanged;

                // StopRecording only asks the process to exit; the restart happens in
                // _process_Exited once the process has actually ended.
                // Set only while recording, so a restart follows just the stop requested here.
                if (IsRecording)
                {
                    _restartRecordingOnProcessEnd = true;
                    StopRecording();
                }
            }
        }

        /// <summary>
        /// Runs when the process ends, whether after "&lt;exit/&gt;" or on its own. RecordStopped
        /// clears the state first so StartRecording is not blocked by its own already-recording
        /// check.
        /// </summary>
        private void _process_Exited(object sender, EventArgs e)
        {
            RecordStopped();

            if (_restartRecordingOnProcessEnd)
            {
                StartRecording();
                _restartRecordingOnProcessEnd = false;
            }
        }

        private void RecordStopped()
        {
            // The null check under the lock means RecordStopped runs its effects once per process
            // even though both the record_stopped message and the Exited event call it; a second
            // call finds _process null and returns.
            lock (this)
            {
                if (_process == null)
                    return;

                _process.OutputDataReceived -= OnOutputDataReceived;
                _process.ErrorDataReceived -= OnErrorDataReceived;
                _process = null;
            }

            NotifyPropertyChanged("IsRecording");

            StoppedRecording?.Invoke(this, new EventArgs());
        }

        // Record Error string
        private void OnErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
        }

        // record message string  eg control XML
        private void OnOutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Could get asked to start or stop recording while processing this option
            // So make sure we start with a single set of values
            string data = e.Data;
            // Passes the captured line to ProcessOutputDataReceived through
            // ExceptionLogger.PerformActionAndLogExceptions.
            ExceptionLogger.PerformActionAndLogExceptions<string>(ProcessOutputDataReceived, data);
        }

        /// <summary>
        /// Each line is expected to hold one element; the text from the first '&lt;' to the first
        /// '&gt;' is parsed, so only single self-closing elements such as &lt;recording
        /// no_frames="120"/&gt; produce an XElement.
        /// </summary>
        private void ProcessOutputDataReceived(string data)
        {
            if (data == null)
                return;
            // Find a matching c# element in the message

            int start = data.IndexOf('<');
            int end = data.IndexOf('>');
            // Enters when the line has no '<', the '<' comes late, or '>' is not the last
            // character; there, only the recorder's clock-reset text raises a notification, and
            // parsing is still attempted afterwards.
            if (start < 0 || start >= "Something delayed everything. Lets chop the file and reset the clock".Length || end < data.Length - 1)
            {
                if (data.Contains("Something delayed everything. Lets chop the file and reset the clock"))
                {
                    NotificationSystem.Instance.AddMessage
                        ("Recording (" + Row.Source.Title + ") was delayed or interrupted. Recording clock was reset, output file has been chopped and completed, and a new file begun.", PriorityLevel.Warning);
                }
            }

            // A line with no '<', with '>' before '<', or with malformed XML leaves xml null and
            // is ignored.
            XElement xml = null;
            try
            {
                xml = XElement.Parse(data.Substring(start, end - start + 1));
            }
            catch
            {
            }

            if (xml == null)
                return;

            // Element names not listed here are ignored.
            switch (xml.Name.LocalName)
            {
                case "record_started" :
                {
                    // Set the record path
                    if (xml.Attribute("filename") != null)
                    {
                        // The filename reported by the process replaces the path built by
                        // GetRecordPath, and is stored in the session and announced.
                        RecordPath = xml.Attribute("filename").Value;

                        RecordConfiguration.AddRecordPathToSession(RecordPath);

                        NotifyPropertyChanged("RecordPath");
                        NotificationSystem.Instance.AddMessage("Recording started for: " + RecordPath);

                        Utilities.SetRecordLevel(RecordPath, 20.0f);
                    }

                    if (xml.Attribute("frame_rate_n") != null)
                    {
                        try
                        {
                            // The explicit XAttribute conversion throws on non-numeric text; the
                            // exception is swallowed and the previous value is kept.
                            FrameRateN = (Double)(xml.Attribute("frame_rate_n"));
                        }
                        catch
                        {
                        }
                    }

                    if (xml.Attribute("frame_rate_d") != null)
                    {
                        try
                        {
                            FrameRateD = (Double)(xml.Attribute("frame_rate_d"));
                        }
                        catch
                        {
                        }
                    }

                    // Raised even when neither frame-rate attribute was present, so bindings
                    // re-read Framerate after each start.
                    NotifyPropertyChanged("Framerate");
                    break;
                }

                case "recording" :
                {
                    if (xml.Attribute("no_frames") != null)
                    {
                        try
                        {
                            // Notifications and TimecodeUpdated fire only when the frame count
                            // actually changes, which limits updates from the frequent recording
                            // messages.
                            var no = (Int64)(xml.Attribute("no_frames"));
                            if (no != NumFramesWritten)
                            {
                                NumFramesWritten = no;
                                NotifyPropertyChanged("NumFramesWritten");
                                NotifyPropertyChanged("Timecode");
                                TimecodeUpdated?.Invoke(this, new EventArgs());
                            }
                        }
                        catch
                        {
                        }
                    }

                    if (xml.Attribute("start_timecode") != null)
                    {
                        try
                        {
                            // The timestamp is reset on every message that carries start_timecode,
                            // even when the value itself is unchanged.
                            StartRecordingTimestamp = DateTime.Now;
                            var startTC = (Int64)xml.Attribute("start_timecode");
                            if (startTC != StartTimecode)
                            {
                                StartTimecode = startTC;
                                NotifyPropertyChanged("StartTimecode");
                            }
                        }
                        catch { }
                    }

                    if (xml.Attribute("timecode") != null)
                    {
                        try
                        {
                            // Read as a double and stored in LastTimecode, which RecordedTimecode
                            // compares with StartTimecode in ticks.
                            var lastTC = (double)xml.Attribute("timecode");
                            if (lastTC != LastTimecode)
                            {
                                LastTimecode = lastTC;
                                NotifyPropertyChanged("LastTimecode");
                            }
                        }
                        catch
                        {
                        }
                    }

                    break;
                }

                case "record_stopped" :
                {
                    // Clears the process reference early; the later Exited event then finds
                    // _process null inside RecordStopped.
                    RecordStopped();
                    break;
                }

                case "record_error" :
                {
                    // An error attribute posts an Error notification and asks the process to exit;
                    // with only a warning attribute, a Warning is posted and recording continues.
                    if (xml.Attribute("error") != null)
                    {
                        NotificationSystem.Instance.AddMessage("Error occurred while recording " + Row.Source.Title + " : " + xml.Attribute("error").Value, PriorityLevel.Error);
                        StopRecording(false);
                    }
                    else if (xml.Attribute("warning") != null)
                        NotificationSystem.Instance.AddMessage("Warning occurred while recording " + Row.Source.Title + " : " + xml.Attribute("warning").Value, PriorityLevel.Warning);
                    break;
                }

                case "record_warning" :
                {
                    // Warnings from record_warning are posted at PriorityLevel.Error, while the
                    // warning branch of record_error uses PriorityLevel.Warning.
                    if (xml.Attribute("warning") != null)
                        NotificationSystem.Instance.AddMessage("Warning occurred while recording " + Row.Source.Title + " : " + xml.Attribute("warning").Value, PriorityLevel.Error);
                    break;
                }
            }
        }

        // IRecorder
        public void StopRecording(bool force = false)
        {
            // Does nothing when no process is running.
            if (_process == null)
                return;

            if (_Notifier != null)
                _Notifier.SourceChanged -= OnRecordingSourceChanged;

            // Only asks the recorder to finish; IsRecording stays true until the process exits or
            // reports record_stopped.
            _process.StandardInput.WriteLine("<exit/>");
        }

        #endregion

        #region Utility Methods

        protected void NotifyPropertyChanged(String prop)
        {
            // Raised on whichever thread calls it, including the thread-pool threads that deliver
            // the process's output.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        // Escape a value placed between quotes on the recorder's command line
        private static string EscapeArgument(string value)
        {
            // Applies command-line quoting for text placed inside double quotes: backslashes
            // before a quote are doubled and the quote escaped, and trailing backslashes are
            // doubled so the closing quote stays a delimiter. Example: a\"b becomes a\\\"b, and
            // C:\dir\ becomes C:\dir\\.
            if (string.IsNullOrEmpty(value))
                return value;

            value = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            return Regex.Replace(value, @"(\\+)$", @"$1$1");
        }

        #endregion

        #region IRecorder

        public bool CanSetCheck(IRecordSource source, bool isChecked, bool noISO = false)
        {
            // Any source and check state is accepted by this recorder.
            return true;
        }

        public Dictionary<string, string> GetChangesForMacroRecording(DialogModel old_data, DialogModel new_data)
        {
            return null;
        }

        public void ApplyMacorCommand(string name, string value)
        {
        }

        private void SetLevel()
        {
            if (_process == null)
                return;

            // The gain sent is RatioToDB(Row.Gain) minus 20 dB, so a ratio that converts to 0 dB
            // is sent as -20.
            _process.StandardInput.WriteLine(string.Format("<record_level gain=\"{0}\" />", AudioUtilities.RatioToDB(this.Row.Gain) - 20.0));
        }

        private void SetAGC()
        {
            if (_process == null)
                return;

            // The bool is lower-cased, giving enabled="true" or enabled="false".
            _process.StandardInput.WriteLine("<record_agc enabled=\"" + this.Row.AGC.ToString().ToLower() + "\" />");
        }

        /// <summary>
        /// Forwards Gain and AGC changes to a running recorder; when no process is running,
        /// SetLevel and SetAGC return without sending anything.
        /// </summary>
        void Row_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Gain")
            {
                SetLevel();
            }
            if (e.PropertyName == "AGC")
                SetAGC();
        }
        #endregion


        #region Private Internal

        /// <summary>
        /// Shared by every recorder and NDISource; its Recorders list is indexed by the recorder
        /// index to obtain the RecordFeedback that carries the NDI video fourcc.
        /// </summary>
        private static Framework.UI.Video.Network.Input.Record _networkInputRecord = new Framework.UI.Video.Network.Input.Record();

        #region NDISource

        /// <summary>
        /// Describes the recordable input (through its Column) or output (through its Index) to the
        /// record UI, raises Title and ReplayTitle changes, and decides through ShowWarnings
        /// whether recording may start.
        /// </summary>
        public class NDISource : IRecordSource, INotifyPropertyChanged
        {
            #region field Record Feedback

            private RecordFeedback _recordFeedback;

            #endregion

            /// <summary>
            /// For inputs, column renames raise Title and ReplayTitle and the feedback entry is
            /// taken when the index is in range. For outputs, DisplayName changes raise both
            /// titles, and the output config row's IsDisabled drives CanRecord.
            /// </summary>
            public NDISource(int index, Column column = null)
            {
                Index = index;
                IsInput = (column != null);
                if (column != null)
                {
                    Column = column;
                    Column.LongNameChanged += (s, e) => NotifyPropertyChanged("Title");
                    Column.ShortNameChanged += (s, e) => NotifyPropertyChanged("ReplayTitle");
                    if (index >= 0 && index < _networkInputRecord.Recorders.Count)
                        _recordFeedback = _networkInputRecord.Recorders[index];
                }
                else
                {
                    OutputList.Instance[index].PropertyChanged += (s, e) =>
                    {
                        if (e.PropertyName == "DisplayName")
                        {
                            NotifyPropertyChanged("Title");
                            NotifyPropertyChanged("ReplayTitle");
                        }
                    };
                    var service = ServiceResolver.ResolveService<IRecordService>();
                    if (service != null && service.OutputConfigPanel != null && service.OutputConfigPanel[index] != null)
                        service.OutputConfigPanel[index].PropertyChanged += (s, e) =>
                        {
                            if (e.PropertyName == "IsDisabled")
                            {
                                var row = s as IOutputConfigRow;
                                if (row != null)
                                {
                                    // A disabled output sets CanRecord false, which makes
                                    // StartRecording return before launching anything.
                                    CanRecord = !row.IsDisabled;
                                    NotifyPropertyChanged("CanRecord");
                                }
                            }
                        };
                }
            }

            public Column Column { get; private set; }
            public Int32 Index { get; private set; }
            public Boolean IsInput { get; private set; }

            /// <summary>
            /// Inputs use the column's custom long and short names; outputs use the same display
            /// name for both titles.
            /// </summary>
            public String Title { get { return Column == null ? OutputList.GetDisplayName(Index) : Column.CustomLongName; } }
            public String ReplayTitle { get { return Column == null ? OutputList.GetDisplayName(Index) : Column.CustomShortName; } }
            public Object Tag { get { return null; } }
            public Boolean CanRecord { get; set; } = true;

            /* IMediaSource */
            public String Name { get { return Column != null ? string.Format(Column.Id) : string.Format("Output{0}", Index + 1); } }

            /* IMediaSource */
            public Boolean IsRemote { get { return true; } }

            /// <inheritdoc/>
            public Boolean ShowWarnings(Boolean isChecked)
            {
                // Show a warning if recording from IP Camera Stream Input
                if (isChecked && IsInput && (Index >= 0))
                {
                    // Checks run in this order: capture-app source, IP camera source, HEVC stream.
                    // The first match posts an error and returns true, and only checked inputs
                    // with a non-negative index are checked, so outputs are never blocked here.
                    if (Column != null && Column.IsExternalSourceCaptureApp)
                    {
                        NotificationSystem.Instance.AddMessage(Strings.CaptureAppRecordingErrorMessage, PriorityLevel.Error);
                        return true;
                    }

                    if (Column != null && Column.IsIpCameraSource)
                    {
                        NotificationSystem.Instance.AddMessage(Strings.IpCameraSourceRecordingErrorMessage, PriorityLevel.Error);
                        return true;
                    }

                    // Blocks recording when the NDI fourcc reported for this input equals the hevc
                    // value.
                    if (Index < _networkInputRecord.Recorders.Count && this._recordFeedback != null
                        && _recordFeedback.NdiVideo4CC == (uint)fourcc_type.hevc)
                    {
                        NotificationSystem.Instance.AddMessage(Strings.HEVCRecordingErrorMessage, PriorityLevel.Error);
                        return true;
                    }
                }

                // No blocking condition was found, so recording may start.
                return false;
            }

            private void NotifyPropertyChanged(String prop)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Builds a SwitcherRecorder from the same record service, data provider and row, passing true
    /// for the base constructor's final flag.
    /// </summary>
    public class ISORecorder : SwitcherRecorder
    {
        public ISORecorder(IRecordService recordService, DataLinkDataProvider dtp, IRecordRow row)
            : base(recordService, dtp, row, true)
        {
        }
    }
}
