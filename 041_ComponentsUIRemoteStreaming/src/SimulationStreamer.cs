/*
 * Runs one stream controller's session by launching an external ffmpeg executable as a hidden
 * child process that streams a looping sample clip, and prepares output paths for any selected
 * record presets. StartStreaming checks the selected presets and resolves record paths. It clamps
 * the frame size, resets the timecode and sends a stream message on the UI dispatcher, then
 * launches ffmpeg when stream presets are selected. LauchFFMPEG wires exit and stderr handlers:
 * progress lines mark when output began, and other lines are matched against ErrorList to capture
 * one error and trigger StopStreaming. StopStreaming asks ffmpeg to quit through stdin, kills it
 * if it lingers, and notifies presets. It is shared by all callers through _process, _error and
 * IsEncoding.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using FrameWork.Win32Utilities;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Framework.UI.Video;
using Components.UI.Config;
using System.Diagnostics;
using System.IO;
using System.Windows.Threading;
using Framework.UI.Localization;
using FrameWork.Communication3.CLR;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using Components.UI.RemoteStreaming.ViewModels;

namespace Components.UI.RemoteStreaming
{
    public class SimulationStreamer
    {
        private const int SWITCHER_RECORD_START_TIMEOUT = 7000;
        /// <summary>
        /// Milliseconds StopStreaming waits after sending 'q' before it kills the process.
        /// </summary>
        private const int FFMPEG_EXIT_TIMEOUT = 5000;
        private const int MIN_STREAM_TIME_FOR_RESTART = 30;
        private const int ERROR_MSG_TIMEOUT = 5000;
        private const int RESTART_WAIT_TIME = 5000;

        private StreamController _controller;
        private Process _process;
        /// <summary>
        /// Runtime failure text taken from ffmpeg's stderr, kept apart from the Error property,
        /// which reports start-up failures. While non-empty it blocks further error matching and
        /// the Exited handler's stop, and it is cleared only at the next StartStreaming.
        /// </summary>
        private string _error = "";
        private string applicationPath;
        /// <summary>
        /// Controller timecode OffsetTime captured just after ffmpeg is launched.
        /// </summary>
        private double ffmpeg_start_time;
        /// <summary>
        /// Zero means no ffmpeg progress line has arrived yet. The first such line sets it once to
        /// the time elapsed since launch.
        /// </summary>
        private double stream_connected_offset;
        /// <summary>
        /// Taken from the selected profile, but lowered to the switcher's rate inside the
        /// dispatcher call when the profile rate is higher.
        /// </summary>
        private int framerateNumerator;
        private int framerateDenominator;

        /// <summary>
        /// Probes candidate locations for the executable in order and keeps the first that exists.
        /// The final candidate is assigned without a check, so StartStreaming tests File.Exists
        /// again before it launches.
        /// </summary>
        public SimulationStreamer()
        {
            string apname = "ffmpegrtmp.x64.exe";
            string basepath = "C:\\";
            DirectoryInfo di = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            if (di != null)
                basepath = di.FullName;
            applicationPath = basepath + apname;
            if (!File.Exists(applicationPath))
                applicationPath = basepath + "bin64\\utilities\\" + apname;
            if (!File.Exists(applicationPath))
                applicationPath = basepath + "utilities\\" + apname;
            if (!File.Exists(applicationPath))
                applicationPath = basepath + "..\\..\\Common\\Bin\\Debug (RemoteStream)\\Utilities\\" + apname;
            IsEncoding = false;
            _process = null;
        }

        /// <summary>
        /// Returns false with Error set when validation fails. Returns true right away when only
        /// record presets are selected, and otherwise returns IsEncoding after the launch. With
        /// restart set, the frame count carries over into the offset instead of being discarded.
        /// </summary>
        public bool StartStreaming(StreamController controller,bool restart=false)
        {
            _error = "";
            Error = "";
            _controller = controller;

            List<StreamConnectionPreset> stream_list = controller.GetSelectedItems(eItemType.StreamItems);
            List<StreamConnectionPreset> record_list = controller.GetSelectedItems(eItemType.RecordItems);

            if (stream_list.Count == 0 && record_list.Count == 0)
            {
                Error = LocalizedString.GetStringResource("NothingToStreamPleaseCheckYourSelectedStreamSettings");
                return false;
            }

            // Clears every entry first so a failed resolution below leaves no path from an earlier
            // start.
            foreach (StreamConnectionPreset entry in record_list)
                entry.ResolvedRecordPath = "";

            foreach (StreamConnectionPreset entry in record_list)
            {
                string result = entry.GenerateBroadcastUrl();
                // "#ERROR#" means no path could be built. The loop stops, so later entries keep
                // an empty ResolvedRecordPath. Error being set makes the method return false
                // after the cleanup below.
                if (result == "#ERROR#")
                {
                    entry.ResolvedRecordPath = "";
                    Error = LocalizedString.GetStringResource("RecordFilenameIsInvalid");
                    break;
                }

                // Strips the URL scheme so the result is a local path usable by File.Create and
                // File.Delete.
                if (result.StartsWith("file://"))
                    result = result.Replace("file://", "");

                if (record_list.Count > 1)
                {
                    try { File.Create(result).Close(); }
                    catch { } // tests filename to force error if invalid filename is specified
                }

                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("record file: {0}", result), "STREAM" + controller.Index.ToString());
                entry.ResolvedRecordPath = result;
            }

            // Entries left with an empty path after a break are skipped by the IsNullOrEmpty
            // check.
            if (record_list.Count > 1)
            {
                // clean up any temp files we created for the purpose of testing the output filename
                foreach (StreamConnectionPreset entry in record_list)
                {
                    try
                    {
                        if (!String.IsNullOrEmpty(entry.ResolvedRecordPath) && File.Exists(entry.ResolvedRecordPath))
                            File.Delete(entry.ResolvedRecordPath);
                    }
                    catch { }
                }
            }

            // At this point Error can only have been set by the invalid-filename break, since it
            // was reset at the top.
            if (!String.IsNullOrEmpty(Error))
                return false;

            // The executable and stream arguments only matter when streaming; a record-only
            // session skips these checks.
            if (stream_list.Count > 0)
            {
                if (!File.Exists(applicationPath))
                {
                    Error = LocalizedString.GetStringResource("UnableToLaunchRTMPProcess");
                    return false;
                }

                if (!controller.StreamArgumentsValid())
                {
                    // The controller's own message is preferred, and the generic resource string
                    // is used only when it gives none.
                    if (!string.IsNullOrEmpty(controller.Error))
                        Error = controller.Error;
                    else
                        Error = LocalizedString.GetStringResource("MissingOrInvalidBroadcastURLorStreamID");
                    return false;
                }
            }

            // Clamps to the switcher's resolution, e.g. a 1920x1080 profile on a 1280x720 session
            // becomes 1280x720 and the user is notified.
            int streamxres = controller.SelectedProfile.Framesize.FrameWidth;
            int streamyres = controller.SelectedProfile.Framesize.FrameHeight;

            if (streamxres > SwitcherProperties.XRes)
                streamxres = SwitcherProperties.XRes;
            if (streamyres > SwitcherProperties.YRes)
                streamyres = SwitcherProperties.YRes;
            if (streamxres != controller.SelectedProfile.Framesize.FrameWidth || streamyres != controller.SelectedProfile.Framesize.FrameHeight)
            {
                string message = LocalizedString.GetStringResource("StreamingResolutionHasBeenLimitedToSession");
                NotificationSystem.Instance.AddMessage(message, PriorityLevel.StreamInformation, false, false);
            }

            // Rounds up to a multiple of 8 by adding 7 and clearing the low three bits, e.g. 1078
            // + 7 = 1085 → 1080, while 1080 + 7 = 1087 → 1080 stays unchanged.
            streamxres = (streamxres + 7) & ~7;
            streamyres = (streamyres + 7) & ~7;
            if (streamxres != controller.SelectedProfile.Framesize.FrameWidth || streamyres != controller.SelectedProfile.Framesize.FrameHeight)
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("adjusted resolution: xres={0} yres={1}", streamxres, streamyres), "STREAM" + controller.Index.ToString());

            // Read before the dispatcher call, which may replace them, e.g. a 60/1 profile (60.0)
            // on a slower switcher takes the switcher's numerator and denominator.
            framerateNumerator = _controller.SelectedProfile.Framerate.Numerator;
            framerateDenominator = _controller.SelectedProfile.Framerate.Denominator;
            // Invoke is synchronous, so the timecode reset and the stream message are done before
            // ffmpeg is launched below.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(
                () =>
                {
                    // A fresh start zeroes both counters. A restart moves the running count into
                    // the offset, e.g. FrameCount 900 becomes offset 900 and count 0, so the total
                    // keeps counting on.
                    if (!restart)
                    {
                        _controller.Timecode.FrameCount = 0;
                        _controller.Timecode.FrameCountOffset = 0;
                    }
                    else
                    {
                        _controller.Timecode.FrameCountOffset = _controller.Timecode.FrameCount;
                        _controller.Timecode.FrameCount = 0;
                    }

                    if (SwitcherProperties.PropertiesSet && ((double)framerateNumerator / framerateDenominator) > SwitcherProperties.Framerate)
                    {
                        framerateNumerator = SwitcherProperties.FramerateNumerator;
                        framerateDenominator = SwitcherProperties.FramerateDenominator;
                    }
                    // no_frames carries the FrameCount that was just reset to 0. The Xml object is
                    // disposed right after Send.
                    using (Xml streaming = new Xml(new XElement("stream",
                                        new XAttribute("id", _controller.Index),
                                        new XAttribute("no_frames", _controller.Timecode.FrameCount),
                                        new XAttribute("frame_rate_n", framerateNumerator),
                                        new XAttribute("frame_rate_d", framerateDenominator)
                                        ).ToString()))
                    {
                        streaming.Send("UI|streaming:response");
                    }
                }));

            if (stream_list.Count == 0)
                return true;

            // Built from the current working directory, not from the application base directory
            // used for the executable.
            string clip = Directory.GetCurrentDirectory() + "\\media\\clips\\balloonloop.mp4";
            string commandline = controller.GenerateStreamCommandLine(clip);
            // The lookbehind and lookahead match only a standalone "-i" token, so "-i a.mp4"
            // becomes "-re -i a.mp4" while options that merely contain "-i" are left alone.
            commandline = Regex.Replace(commandline, @"(?<!\S)-i(?=\s)", "-re -i"); //we want the sample video file to play out at realtime to avoid any issues with where we get our timecode from ffmpeg (it used to mark the stream as connected when ffmpeg had just loaded and outputted 100%) 
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("commandline: " + commandline, "STREAM" + controller.Index.ToString());

            LauchFFMPEG(commandline, controller);

            // False if Process.Start failed or ffmpeg exited at once, because LauchFFMPEG then
            // calls StopStreaming, which clears IsEncoding.
            return IsEncoding;
        }

        /// <summary>
        /// Called by the owner, by the Exited handler, by the stderr error thread and on launch
        /// failure, so it may run more than once for one session. restart is only logged here.
        /// </summary>
        public void StopStreaming(StreamController controller, bool restart = true)
        {
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("StopStreaming - restart = " + restart.ToString(), "STREAM" + controller.Index.ToString());
            // Cleared first so the Exited event raised by this stop fails the handler's IsEncoding
            // test and does not call StopStreaming again.
            IsEncoding = false;

            bool ff_exited = false;
            try
            {
                // Holds true while the process is still running. HasExited throws for a process
                // that never started, and the catch leaves it false.
                ff_exited = _process != null && !_process.HasExited;
            }
            catch { }
            if (ff_exited)
            {
                // Writing 'q' to ffmpeg's stdin asks it to finish and close its output cleanly
                // before the timed wait.
                if (_process.StartInfo.RedirectStandardInput)
                    _process.StandardInput.Write('q');
                _process.WaitForExit(FFMPEG_EXIT_TIMEOUT);
            }

            try
            {
                // Checked again after the wait; a process still running is killed.
                ff_exited = _process != null && !_process.HasExited;
            }
            catch { }
            if (ff_exited)
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("StopStreaming - ffmpeg did not exit.", "STREAM" + controller.Index.ToString());
                _process.Kill();
            }
            // Cleared so later calls see null and skip the quit and kill steps.
            _process = null;


            // Each selected stream preset is told whether the session ended with a captured ffmpeg
            // error.
            foreach (var entry in controller.GetSelectedItems(eItemType.StreamItems))
                entry.PostStopAPIExec(!String.IsNullOrEmpty(_error));


            controller.IsStreaming = IsEncoding = false;
            if (!string.IsNullOrEmpty(_error))
                NotificationSystem.Instance.AddMessage(_error, PriorityLevel.Priority, false, false);
        }

        /// <summary>
        /// Start-up failure text for the caller, reset at each StartStreaming.
        /// </summary>
        public string Error { get; set; }
        public bool IsEncoding { get; set; }

        /// <summary>
        /// Runs the executable from its own folder with no window. stdin is redirected so
        /// StopStreaming can send 'q', and stderr is read line by line asynchronously.
        /// </summary>
        private void LauchFFMPEG(string command_line,StreamController controller)
        {
            ProcessStartInfo pi = new ProcessStartInfo();
            pi.WorkingDirectory = System.IO.Path.GetDirectoryName(applicationPath);
            pi.FileName = applicationPath;
            pi.Arguments = command_line;
            pi.WindowStyle = ProcessWindowStyle.Hidden;
            pi.CreateNoWindow = true;
            pi.ErrorDialog = false;
            pi.UseShellExecute = false;
            pi.RedirectStandardOutput = true;
            pi.RedirectStandardError = true;
            pi.RedirectStandardInput = true;
            _process = new Process();
            // Required for the Exited event to be raised.
            _process.EnableRaisingEvents = true;

            _process.Exited += (sender, Args) =>
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("ffmpeg process {0} exitted. IsStreaming {1}, error '{2}'", ((Process)sender).Id, controller.IsStreaming, _error), "STREAM" + controller.Index.ToString());

                // Stops only on an unexpected exit: still encoding, controller still streaming and
                // no captured error, since the error path starts its own stop.
                if (IsEncoding && controller.IsStreaming && string.IsNullOrEmpty(_error))
                {
                    StopStreaming(controller);
                }
            };
            // ffmpeg writes both progress and diagnostics to stderr; a null Data marks the end of
            // the stream.
            _process.ErrorDataReceived += (sender, dataArgs) =>
            {
                    ExceptionLogger.PerformActionAndLogExceptions(() =>
                    {
                        if (dataArgs.Data != null)
                        {
                            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("({0}) {1}",((Process)sender).Id, dataArgs.Data), "STREAM" + controller.Index.ToString());

                            // A progress line such as "frame= 120 ... time=00:00:04.00" is never
                            // treated as an error; the first one records how long after launch
                            // output began.
                            if (dataArgs.Data.Contains("frame=") && dataArgs.Data.Contains("time="))
                            {
                                if (stream_connected_offset == 0)                           
                                    stream_connected_offset = controller.Timecode.CurrentTime - ffmpeg_start_time;
                                
                                return;
                            }

                            // Only the first matching line sets _error. ErrorList order decides
                            // which entry wins, e.g. a socket failure containing "10061" maps to
                            // ConnectionRefusedByServer before the generic socket entry is
                            // reached.
                            if (String.IsNullOrEmpty(_error))
                            {
                                for (int i = 0; i < ErrorList.Length; i++)
                                {
                                    if (dataArgs.Data.Contains(ErrorList[i].cSearch1))
                                    {
                                        if (string.IsNullOrEmpty(ErrorList[i].cSearch2) || dataArgs.Data.Contains(ErrorList[i].cSearch2))
                                        {
                                            // A null resource key means the raw ffmpeg line is
                                            // shown instead, cut to at most 250 characters.
                                            if (!string.IsNullOrEmpty(ErrorList[i].ErrorString))
                                                _error = LocalizedString.GetStringResource(ErrorList[i].ErrorString);
                                            else
                                                _error = dataArgs.Data.Substring(0, Math.Min(dataArgs.Data.Length, 250));

                                            string channel = LocalizedString.GetStringResource("StreamingChannel");
                                            // Prefixed with the 1-based channel number, e.g. Index
                                            // 0 gives "… 1: …".
                                            _error = string.Format("{0} {1}: {2}", channel, _controller.Index + 1, _error);

                                            // Stopping on a separate thread keeps this output
                                            // callback from blocking during StopStreaming's wait
                                            // of up to five seconds for ffmpeg to exit.
                                            Thread stopthread = new Thread(() => StopStreaming(controller)) { IsBackground = true, Name = "GPUStreamer:StopStreaming" };
                                            stopthread.SetApartmentState(ApartmentState.STA);
                                            stopthread.Start();
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    });
            };

            // Start failures are swallowed here and caught by the running check below, because
            // HasExited throws when no process started.
            try
            {
                _process.StartInfo = pi;
                _process.Start();
                _process.BeginErrorReadLine();
                IsEncoding = true;
            }
            catch { }

            // Timing is captured after the launch, and the connected offset is reset so the next
            // progress line sets it afresh.
            ffmpeg_start_time = controller.Timecode.OffsetTime;
            stream_connected_offset = 0;

            bool ff_exited = false;
            try
            {
                ff_exited = _process != null && !_process.HasExited;
            }
            catch { }
            // Reached when the launch failed or ffmpeg already quit; the user is told, and the
            // session is torn down with restart false.
            if (!ff_exited)
            {
                Error = LocalizedString.GetStringResource("UnableToLaunchRTMPProcess");
                string channel = LocalizedString.GetStringResource("StreamingChannel");
                string message = string.Format("{0} {1}: {2}", channel, controller.Index + 1, Error);
                NotificationSystem.Instance.AddMessage(message, PriorityLevel.Priority, false, false);
                StopStreaming(controller, false);
            }
        }

        /// <summary>
        /// One stderr pattern: cSearch1 must appear and cSearch2, when set, must also appear.
        /// ErrorString is a localization key, or null to show the raw line.
        /// </summary>
        private struct searchStrings
        {
            public string cSearch1;
            public string cSearch2;
            public string ErrorString;
        }

        /// <summary>
        /// Scanned top to bottom with the first match winning, so specific entries must come before
        /// general ones with the same cSearch1.
        /// </summary>
        static searchStrings[] ErrorList = new[]
        {
            new searchStrings { cSearch1 ="Video encoding failed", cSearch2=null,ErrorString = "VideoEncodingFailed"},

        new searchStrings { cSearch1 ="RTMP_Connect0, failed to connect socket.", cSearch2 = "10061",ErrorString = "ConnectionRefusedByServer"},
        new searchStrings { cSearch1 ="RTMP_Connect0, failed to connect socket.", cSearch2 = "10060",ErrorString = "ConnectionToServerTimedOut"},
        new searchStrings { cSearch1 ="RTMP_Connect0, failed to connect socket.", cSearch2 = null,ErrorString = "CannotConnectToRTMPServer"},
        new searchStrings { cSearch1 ="RTMP_Connect0, SOCKS negotiation failed.", cSearch2 = null,ErrorString = "CannotConnectToRTMPServer"},
        new searchStrings { cSearch1 ="RTMP_Connect0, failed to create socket.", cSearch2 = null,ErrorString = "CannotConnectToRTMPServer"},
        new searchStrings { cSearch1 ="Setting socket timeout to", cSearch2="failed!",ErrorString = null},
        new searchStrings { cSearch1 ="Setting socket send buffer to size", cSearch2="failed!",ErrorString = null},
        new searchStrings { cSearch1 ="Setting socket TCP_NODELAY to", cSearch2="failed!",ErrorString = null},
        new searchStrings { cSearch1 ="TLS_Connect failed", cSearch2=null,ErrorString = "CannotConnectPeriodTLSConnectFailed"},
        new searchStrings { cSearch1 ="handshake failed.", cSearch2=null,ErrorString = "CannotConnectPeriodHandshakeFailed"},
        new searchStrings { cSearch1 ="RTMP connect failed", cSearch2=null,ErrorString = "CannotConnectPeriodRTMPConnectToServerFailed"},

        new searchStrings { cSearch1 ="wrong pubUser & pubPasswd for publisher auth", cSearch2 = null,ErrorString = "AuthenticationFailedPeriodWrongCredentials"},
        new searchStrings { cSearch1 ="need to set pubUser & pubPasswd for publisher auth", cSearch2 = null,ErrorString = "AuthenticationRequired"},
        new searchStrings { cSearch1 ="Authentication failed: wrong password", cSearch2 = null,ErrorString = null},
        new searchStrings { cSearch1 ="Authentication failed: no such user", cSearch2 = null,ErrorString = null},
        new searchStrings { cSearch1 ="Authentication failed: unknown auth mode:", cSearch2 = null,ErrorString = null},
        new searchStrings { cSearch1 ="PublisherAuth, Authentication failed", cSearch2 = null,ErrorString = "AuthenticationFailedPeriodWrongCredentials"},

        new searchStrings { cSearch1 ="rtmp server sent error", cSearch2 = null,ErrorString = null},
        new searchStrings { cSearch1 ="rtmp server requested close", cSearch2 = null,ErrorString = null},

        new searchStrings { cSearch1 ="RTMP send error", cSearch2 = null,ErrorString = "ConnectionLostPeriodAborted"},
        new searchStrings { cSearch1 ="RTMP_ReadPacket, failed to read RTMP packet header", cSearch2 = null,ErrorString = "CantReadFromRTMPServerPeriodConnectionLost"},

        new searchStrings { cSearch1 ="authentication failed.", cSearch2 = null,ErrorString = "RTMPServerSaysAuthenticationFailed"},
        new searchStrings { cSearch1 ="Property:", cSearch2 = "No such application.",ErrorString = "RTMPServerSaysNoSuchApplication"},
        new searchStrings { cSearch1 ="NetStream.Publish.Failed", cSearch2 = null,ErrorString = "RTMPPublishFailedPeriodCheckAccountSettings"},
        new searchStrings { cSearch1 ="NetStream.Publish.Denied", cSearch2 = null,ErrorString = "RTMPPublishDeniedPeriodPossibleDuplicateMBRStreamIDsPeriodCheckAccountSettings"},
        new searchStrings { cSearch1 ="Problem accessing the DNS", cSearch2 = null,ErrorString = "StreamingColonProblemAccessingTheDNSPeriod"},
 
        new searchStrings { cSearch1 ="No such file or directory", cSearch2 = null,ErrorString = null}, // LV2-4048 customer reported too many Balloon Loop errors
        new searchStrings { cSearch1 ="Selected ratecontrol mode is not supported by the QSV runtime.", cSearch2 = null,ErrorString = null}, // LV2-5370 some QSVs dont support mode FFmpeg is selecting
        new searchStrings { cSearch1 ="Error while opening encoder for output", cSearch2 = null,ErrorString = "EncoderSettingsErrorPeridoMayBeBitrateCommaWidthCommaOrHeight"},
        new searchStrings { cSearch1 ="Unknown error", cSearch2 = null,ErrorString = null},
 
        };

    }
}
