/*
 * Represents one queued media import that either copies a source file into an import folder or
 * runs an external converter on it, and reports its state through WPF dependency properties. The
 * constructor classifies the file by extension, picks the destination folder and, for video,
 * probes the file with ffmpeg to decide whether copying is allowed and which transcoder preset to
 * use. DoConversion then starts a background copy thread or a converter process thread. Progress
 * and completion callbacks from those threads are marshalled back through the Dispatcher to update
 * Progress and Status, and OnImportComplete is raised at the end. CancelConversion sets
 * IsCanceling, which the completion handlers read to map the outcome back to Waiting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Security.AccessControl;
using Microsoft.Win32.SafeHandles;
using System.Windows.Media.Animation;

using Framework.UI;
using Framework.UI.Admin;
using Framework.Publishing.Descriptors;
using Components.UI.Config;

namespace XD300_Launcher
{
    /// <summary>
    /// Derives from DependencyObject so the properties below can be bound in the UI; that also ties
    /// every property write to the creating thread, which is why all worker-thread updates go
    /// through Dispatcher.Invoke.
    /// </summary>
    public class ImportTask : DependencyObject
    {
        #region DependencyProperties

        /// <summary>
        /// Folder the imported file is written to; the constructor sets it from the file type, and
        /// DoConversion refuses to start if it is empty.
        /// </summary>
        public static readonly DependencyProperty DestinationProperty =
            System.Windows.DependencyProperty.RegisterAttached("Destination", typeof(string), typeof(ImportTask),
                new UIPropertyMetadata(""));

        /// <summary>
        /// Lifecycle state of the task; its change callback keeps Progress and AllowEdit consistent
        /// with it.
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.RegisterAttached("Status", typeof(ImportStatus),
                typeof(ImportTask), new UIPropertyMetadata(ImportStatus.Waiting, OnStatusChangedCallback));

        /// <summary>
        /// Percentage shown to the user; copy and converter callbacks write values in the 0–100
        /// range, and the Status callback forces it to 0 or 100.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.RegisterAttached("Progress", typeof(double),
                typeof(ImportTask), new UIPropertyMetadata(0.0));

        /// <summary>
        /// Whether the user may edit the task; it is false only while Status is Importing.
        /// </summary>
        public static readonly DependencyProperty AllowEditProperty =
            DependencyProperty.RegisterAttached("AllowEdit", typeof(bool),
                typeof(ImportTask), new UIPropertyMetadata(true));

        /// <summary>
        /// True routes DoConversion to the external converter, false to a plain file copy.
        /// </summary>
        public static readonly DependencyProperty TranscodeProperty =
            DependencyProperty.RegisterAttached("Transcode", typeof(bool),
                typeof(ImportTask), new UIPropertyMetadata(false));

        /// <summary>
        /// Whether the user is offered the choice between copying and transcoding; GetVideoInfo
        /// clears it when the config forces one path.
        /// </summary>
        public static readonly DependencyProperty TranscodeOptionalProperty =
            DependencyProperty.RegisterAttached("TranscodeOptional", typeof(bool),
                typeof(ImportTask), new UIPropertyMetadata(false));

        
        /// <summary>
        /// Preset that supplies the converter executable, its argument template and the output
        /// extension; it has no default value, so it stays unset until the constructor or
        /// GetVideoInfo assigns one.
        /// </summary>
        public static readonly DependencyProperty SelectedPresetProperty =
            DependencyProperty.RegisterAttached("SelectedPreset", typeof(RenderPreset),
                typeof(ImportTask), new UIPropertyMetadata());

        #endregion

        #region Properties

        /// <summary>
        /// Full path given to the constructor; it is not set when the constructor rejects the file
        /// because it does not exist or the config is null.
        /// </summary>
        public string SrcFileName
        {
            get { return srcfilename; }
        }

        /// <summary>
        /// File name with extension taken from the source path; DoFileCopy and DoConversion build
        /// destination names from it.
        /// </summary>
        public string Name
        {
            get { return Path.GetFileName(srcfilename); }
        }

        public string Destination
        {
            get { return (string)GetValue(DestinationProperty); }
            set { SetValue(DestinationProperty, value); }
        }

        public ImportStatus Status
        {
            get { return (ImportStatus)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public bool AllowEdit
        {
            get { return (bool)GetValue(AllowEditProperty); }
            set { SetValue(AllowEditProperty, value); }
        }

        public bool Transcode
        {
            get { return (bool)GetValue(TranscodeProperty); }
            set { SetValue(TranscodeProperty, value); }
        }

        public bool TranscodeOptional
        {
            get { return (bool)GetValue(TranscodeOptionalProperty); }
            set { SetValue(TranscodeOptionalProperty, value); }
        }

        public RenderPreset SelectedPreset
        {
            get { return (RenderPreset)GetValue(SelectedPresetProperty); }
            set { SetValue(SelectedPresetProperty, value); }
        }

        #endregion

        /// <summary>
        /// Looks for an executable in a fixed list of folders relative to the application base
        /// directory and returns the first full path that exists, or an empty string if none does.
        /// The list is checked in order, so an earlier folder wins when several contain the file.
        /// For example, with a base directory of D:\App\Bin, the first candidate tried is
        /// D:\App\Bin\..\Bin64\ffmpeg.exe.
        /// </summary>
        private String FindEXE(string exename)
        {
            //iterate over possible directories to search targeted executable
            string fullpath = string.Empty;

            // Assume we're running from the root drive if we can't get the current executable path..
            string currentPath = @"C:\";
            DirectoryInfo exeFolder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            if(exeFolder != null) {
                // BaseDirectory normally ends with a separator, but DirectoryInfo.FullName drops
                // it, so one is added back before the relative paths are appended.
                currentPath = exeFolder.FullName + "\\";
            }

            string[] paths = { @"..\Bin64\", 
                @"..\Bin32\", 
                @"..\..\Bin\Release\",                 
                @"..\Cmd\",
                @"Cmd\",
                @"..\Utilities\",
                @"Utilities\",
                @"..\..\Common\Bin\Debug\Utilities\",
                @"..\Common\Bin\Debug\Utilities\",
                @"Common\Bin\Debug\Utilities\" 
            };

            // Stops at the first existing match; if nothing matches, fullpath stays empty and
            // callers treat that as an error.
            foreach (string s in paths)
            {
                string tmp = currentPath + s + exename;
                if (File.Exists(tmp))
                {
                    fullpath = tmp;
                    break;
                }
            }
            return fullpath;
        }


        #region DependencyPropertyCallbacks

        /// <summary>
        /// WPF runs this only when Status actually changes value, so assigning Waiting while it is
        /// already Waiting (as the constructor does) does not reset Progress. Complete pins
        /// Progress at 100 and Error and Waiting reset it to 0, while Importing leaves Progress for
        /// the worker callbacks to drive; every state except Importing re-enables editing.
        /// </summary>
        static void OnStatusChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            ImportTask me = sender as ImportTask;
            if (me == null) { return; }

            switch (me.Status)
            {
                case ImportStatus.Complete:
                    me.Progress = 100.0;
                    me.AllowEdit = true;
                    break;

                case ImportStatus.Waiting:
                    me.Progress = 0.0;
                    me.AllowEdit = true;
                    break;

                case ImportStatus.Importing:
                    me.AllowEdit = false;
                    break;

                case ImportStatus.Error:
                    me.AllowEdit = true;
                    me.Progress = 0.0;
                    break;
            }

        }

        #endregion

        #region private_fields
        /// <summary>
        /// Import rules passed to the constructor; GetVideoInfo reads its deny and copy lists and
        /// the MPEG index flag.
        /// </summary>
        private ImportConfig m_importconfig;

        private ObservableCollection<object> m_RenderPresets =
            new ObservableCollection<object>();

        private ObservableCollection<string> m_ImportTargets =
            new ObservableCollection<string>();

        private string m_destfile = "";
        private double m_audiobitrate;
        /// <summary>
        /// Clip length parsed from the ffmpeg probe; GetVideoInfo multiplies it by the frame rate
        /// to estimate the frame count.
        /// </summary>
        public TimeSpan m_duration = new TimeSpan(0);
        private int m_resx;
        private int m_resy;
        /// <summary>
        /// Holds the raw text matched after "Audio:" in the probe output, or "none" when there is
        /// no audio stream.
        /// </summary>
        private string m_audioformat = "none";
        /// <summary>
        /// Raw text matched after "Video:" in the probe output; the deny and copy rules search it
        /// for codec names.
        /// </summary>
        private string m_videoformat = "none";
        /// <summary>
        /// First comma-separated field of the video description with the "Video: " prefix removed;
        /// it is checked for SpeedHQ names.
        /// </summary>
        private string m_codec = "none";
        /// <summary>
        /// Both stay at -1 when the probe does not report a tbr value.
        /// </summary>
        private double m_framerate = -1;
        private long m_numframes = -1;

        string srcfilename;

        /// <summary>
        /// Set by CancelConversion and cleared at the start of DoConversion; the completion
        /// handlers read it to tell a user cancel from a failure.
        /// </summary>
        public bool IsCanceling = false;
        /// <summary>
        /// Raised on the dispatcher thread after a copy or conversion ends, whatever its outcome.
        /// </summary>
        public System.EventHandler OnImportComplete;

        /// <summary>
        /// Path of the converter output as built in DoConversion; the Exited handler deletes it if
        /// it is still empty, then clears it.
        /// </summary>
        private string outputFile = string.Empty;
        #endregion

        #region PublicMethods

        /// <summary>
        /// Validates the source, classifies it by extension and prepares the destination and
        /// preset. A missing file or null config leaves the task in Error with no source name or
        /// config stored. Stills, audio and masks get a file-copy preset with Transcode off, video
        /// is probed by GetVideoInfo, and any other type ends in Error.
        /// </summary>
        public ImportTask(ImportConfig iconfig, string name)
        {
            // The error mode is process-wide and is inherited by child processes such as ffmpeg,
            // so a missing disk or a crashing tool does not raise a blocking system dialog.
            NativeMethods.SetErrorMode(NativeMethods.SetErrorModeFlags.SEM_FAILCRITICALERRORS | NativeMethods.SetErrorModeFlags.SEM_NOGPFAULTERRORBOX);

            if (File.Exists(name) == false || iconfig == null)
            {
                Status = ImportStatus.Error;
            }
            else
            {
                m_importconfig = iconfig;


                srcfilename = name;

                Status = ImportStatus.Waiting;

                string tmpext = System.IO.Path.GetExtension(srcfilename);
                ExtensionHandler.FilterType ft = ExtensionHandler.GetExtensionHandler().GetExtensionType(tmpext);
                // An .effect file is forced to the Effects type; the switch below has no Effects
                // case, so such files fall into the default branch and end in Error.
                if (tmpext.ToLower() == ".effect")
                {
                    ft = ExtensionHandler.FilterType.Effects;
                }
                switch (ft)
                {
                    // Video starts with transcoding on and optional; GetVideoInfo may then deny
                    // the file, force a transcode or allow copying.
                    case ExtensionHandler.FilterType.Video:
                        Destination = DirectoryProperties.Get3PlayImportDirectory(DirectoryProperties.ShortcutType.Clips);
                        TranscodeOptional = true;
                        Transcode = true;
                        GetVideoInfo();
                        break;

                    case ExtensionHandler.FilterType.Stills:
                        Destination = DirectoryProperties.Get3PlayImportDirectory(DirectoryProperties.ShortcutType.Stills);
                        // The file-copy preset only needs non-empty Options and Ext to pass
                        // DoConversion's input check; with Transcode false the copy path never
                        // reads Options.
                        SelectedPreset = new RenderPreset();
#pragma warning disable CS0618 // Type or member is obsolete
                        SelectedPreset.Name = "File Copy";
#pragma warning restore CS0618 // Type or member is obsolete
                        SelectedPreset.Options = "###NEWTEKFILECOPY###";
                        SelectedPreset.Ext = ".*";
                        TranscodeOptional = false;
                        Transcode = false;
                        break;

                    case ExtensionHandler.FilterType.Audio:
                        Destination = DirectoryProperties.Get3PlayImportDirectory(DirectoryProperties.ShortcutType.Audio);
                        SelectedPreset = new RenderPreset();
#pragma warning disable CS0618 // Type or member is obsolete
                        SelectedPreset.Name = "File Copy";
#pragma warning restore CS0618 // Type or member is obsolete
                        SelectedPreset.Options = "###NEWTEKFILECOPY###";
                        SelectedPreset.Ext = ".*";
                        TranscodeOptional = false;
                        Transcode = false;
                        break;

                    case ExtensionHandler.FilterType.Mask:
                        Destination = DirectoryProperties.Get3PlayImportDirectory(DirectoryProperties.ShortcutType.Masks);
                        SelectedPreset = new RenderPreset();
#pragma warning disable CS0618 // Type or member is obsolete
                        SelectedPreset.Name = "File Copy";
#pragma warning restore CS0618 // Type or member is obsolete
                        SelectedPreset.Options = "###NEWTEKFILECOPY###";
                        SelectedPreset.Ext = ".*";
                        TranscodeOptional = false;
                        Transcode = false;
                        break;

                    // Unknown types return here, before the destination folder would be created.
                    default:
                        Status = ImportStatus.Error;
                        TranscodeOptional = false;
                        Transcode = false;
                        return;
                }

                // The folder is created up front so a bad destination shows as Error before the
                // user starts the import; DoFileCopy and DoConversion check again.
                if (Directory.Exists(Destination) == false)
                {
                    try
                    {
                        Directory.CreateDirectory(Destination);
                    }
                    catch
                    {
                        Status = ImportStatus.Error;
                    }
                }


            }
        }

        public ObservableCollection<object> ImportFormats
        {
            get
            {
                return m_RenderPresets;
            }
        }

        public ObservableCollection<string> ImportTargets
        {
            get
            {
                return m_ImportTargets;
            }
        }

        /// <summary>
        /// Parses progress of the form "[NN%]" from converter stdout. The match includes the
        /// percent sign, which is replaced by a space that long.TryParse accepts as trailing
        /// whitespace, so "[42%]" sets Progress to 42.
        /// </summary>
        private void STDOutReceived(string outputData)
        {
            // may need to change this over to use just STDErr if the change to FFMPeg is accepted
            double tempprogress;
            if (outputData != null)
            {
                string localData = outputData;
                if (localData != string.Empty)
                {
                    if (localData.StartsWith("[") && localData.Contains("%]"))
                    {
                        Regex r = new Regex(@"(\d+)(%)");
                        var m = r.Match(localData);
                        if (m.Success)
                        {
                            long l;
                            if (long.TryParse(m.Groups[0].Value.Replace('%', ' '), out l))
                            {
                                tempprogress = FixedConvert.ToDouble(l);
                                // Invoke blocks this output-reading thread until the UI thread has
                                // applied the value.
                                Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { Progress = tempprogress; }));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses converter stderr in two formats. A line like "[42%]" sets Progress to 42
        /// directly. Otherwise an ffmpeg "frame= N" counter is turned into a percentage of
        /// m_numframes, capped at 100: with 2699 expected frames, "frame= 1350" gives 100 × 1350 /
        /// 2699 ≈ 50.02.
        /// </summary>
        private void STDErrReceived(string errorData)
        {
            long l;
            double  tempprogress;
            if (errorData != null)
            {
                string localdata = errorData;
                if(localdata != string.Empty) 
                {
                    if (localdata.StartsWith("[") && localdata.Contains("%]"))
                    {
                        // Group 2 is the digits between the bracket and the percent sign; the
                        // 16-digit limit keeps the value within long.
                        Regex r = new Regex(@"(\[)(\d{1,16})(%\])");
                        var m = r.Match(localdata);
                        if (m.Success)
                        {
                            if (long.TryParse(m.Groups[2].Value, out l))
                            {
                                tempprogress = FixedConvert.ToDouble(l);
                                Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { Progress = tempprogress; }));
                                return;
                            }
                        }
                    }

                    else
                    {
                        // Reached only for lines not shaped like "[..%]"; the pattern tolerates
                        // any number of spaces after "frame=".
                        Regex s = new Regex(@"(frame= *)(\d{1,16})");
                        var n = s.Match(localdata);
                        if (n.Success)
                        {
                            if (long.TryParse(n.Groups[2].Value, out l))
                            {
                                tempprogress = Math.Min(100.0, 100.0 * (FixedConvert.ToDouble(l) / FixedConvert.ToDouble(m_numframes)));
                                Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { Progress = tempprogress; }));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs ffmpeg with only an input file so it prints the stream information and exits, then
        /// extracts duration, bitrate, stream descriptions, resolution and frame rate from that
        /// text. It then applies the config's deny and copy rules to set Status, Transcode and
        /// TranscodeOptional. Unless a deny rule or a missing ffmpeg ends it early, it finishes by
        /// assigning the transcoder preset.
        /// </summary>
        private void GetVideoInfo()
        {
            string ffmpeg = FindEXE("ffmpeg.exe");
            if (ffmpeg == string.Empty)
            {
                // file not found
                Status = ImportStatus.Error;
                return;
            }

            string stdout = string.Empty;
            Match m;
            double d;
            try
            {
                // The source path is wrapped in quotes so paths containing spaces reach ffmpeg as
                // one argument.
                ProcessStartInfo psinfo = new ProcessStartInfo(ffmpeg, "-i \"" + srcfilename +  "\"");
                psinfo.UseShellExecute = false;
                psinfo.CreateNoWindow = true;
                psinfo.RedirectStandardOutput = true;
                psinfo.RedirectStandardError = true;
                Process process = new Process();
                process.StartInfo = psinfo;
                process.EnableRaisingEvents = true;
                StringBuilder stderr = new StringBuilder();
                // Each stderr line is appended without a separator, so the collected text is one
                // long line; patterns ending in ".*" below therefore capture up to the end of all
                // the collected output.
                process.ErrorDataReceived += delegate (object sender, DataReceivedEventArgs e) {
                    stderr.Append(!string.IsNullOrEmpty(e.Data) ? e.Data : "");
                };              

                process.Start();
                // WaitForExit does not play well with console outputs. Those need to be retrieved first
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                // Waits up to 10 seconds; if the probe hangs, the task is marked Error and the
                // process is killed, but whatever stderr was gathered is still parsed.
                if (!process.WaitForExit(10000))
                {
                    Status = ImportStatus.Error;
                    process.Kill();
                }
				process.Close();
                
                // Any exception while launching or reading leaves this text empty, so none of the
                // patterns below match and the fields keep their defaults.
                stdout = stderr.ToString();

            }
            catch (Exception)
            {
            }

            Regex re;
            // Splits a value like "00:01:30.50" on ':' and '.' into four parts; the fifth TimeSpan
            // argument is milliseconds, so this example becomes 1 minute, 30 seconds and 50 ms.
            re = new Regex("[D|d]uration:.((\\d|:|\\.)*)");
            m = re.Match(stdout);
            if (m.Success)
            {
                string[] tspan = m.Groups[1].Value.Split(new char[] { ':', '.' });
                if (tspan.Length == 4)
                {
                    m_duration = new TimeSpan(0,
                                Convert.ToInt16(tspan[0]),
                                Convert.ToInt16(tspan[1]),
                                Convert.ToInt16(tspan[2]),
                                Convert.ToInt16(tspan[3]));
                }
            }

            // The capture takes only digits and colons after "bitrate:", and a failed parse leaves
            // 0.
            re = new Regex("[B|b]itrate:.((\\d|:)*)");
            m = re.Match(stdout);
            d = 0;
            if (m.Success)
            {
                double.TryParse(m.Groups[1].Value, out d);
            }
            m_audiobitrate = d;

            re = new Regex("[A|a]udio:.*");
            m = re.Match(stdout);
            if (m.Success)
            {
                m_audioformat = m.Value; 
            }

            // The codec is the first comma-separated field minus "Video: ", so "Video: h264
            // (High), yuv420p, ..." yields "h264 (High)". A description containing "bgra" turns
            // transcoding on.
            re = new Regex("[V|v]ideo:.*");
            m = re.Match(stdout);
            if (m.Success)
            {
                m_videoformat = m.Value;
                string[] vfo = m_videoformat.Split(',');
                if (vfo.Length != 0)
                {
                    m_codec = vfo[0].Remove(0, "Video: ".Length);
                }
                if (m_videoformat.ToLower().Contains("bgra"))
                {
                    Transcode = true;
                }
            }

            // Takes the first WxH pair of 2–4 digits each anywhere in the output, for example
            // "1920x1080".
            re = new Regex(@"(\d{2,4})x(\d{2,4})");
            m = re.Match(stdout);
            if (m.Success)
            {
                int w = 0;
                int h = 0;
                int.TryParse(m.Groups[1].Value, out w);
                int.TryParse(m.Groups[2].Value, out h);
                m_resx = w;
                m_resy = h;
            }

            //framerate and numframes
            re = new Regex(@"(\d{2,3}.\d{2,3})( tbr)");
            // The first pattern expects a decimal rate such as "29.97 tbr"; the frame count is
            // duration × rate + 0.5 converted to long, so 90.05 s at 29.97 gives 2699.2985, which
            // becomes 2699.
            m = re.Match(stdout);
            if (m.Success)
            {
                double temp = -1;
                double.TryParse(m.Groups[1].Value, out temp);
                m_framerate = temp;
                m_numframes = Convert.ToInt64((m_duration.TotalSeconds * temp) + .5);
            }
            else
            {
                // Integer rates such as "25 tbr" fail the first pattern and are caught here.
                re = new Regex(@"(\d{2,3})( tbr)");
                m = re.Match(stdout);
                if (m.Success)
                {
                    int temp = -1;
                    int.TryParse(m.Groups[1].Value, out temp);

                    m_framerate = temp;
                    m_numframes = Convert.ToInt64((m_duration.TotalSeconds * temp) + .5);
                }
            }

            //Check our extension and codec information
            string tmpext = Path.GetExtension(srcfilename);
            // Extension comparison ignores case, and a codec of "****" matches any video; the
            // first matching deny rule returns with Error before the preset is assigned.
            if (m_importconfig.DenyFiles.Count > 0)
            {
                foreach (var ecp in m_importconfig.DenyFiles)
                {
                    if (tmpext.ToLower() == ecp.Ext.ToLower())
                    {
                        if (ecp.Codec == "****" || m_videoformat.ToLower().Contains(ecp.Codec.ToLower()))
                        {
                            //we have a problem
                            Status = ImportStatus.Error;
                            return;
                        }
                    }
                }
            }

            if (m_importconfig.CopyFiles.Count > 0)
            {
                // Only the first copy rule that matches both extension and codec decides, because
                // every branch inside breaks out of the loop.
                foreach (var ecp in m_importconfig.CopyFiles)
                {
                    if (tmpext.ToLower() == ecp.Ext.ToLower())
                    {
                        if (ecp.Codec == "****" || m_videoformat.ToLower().Contains(ecp.Codec.ToLower()))
                        {
                            // With NTmpgOnly set, an .mpg without a non-empty index stream must be
                            // transcoded and the user cannot choose otherwise.
                            if (m_importconfig.NTmpgOnly && tmpext.ToLower() == ".mpg" && !HasIndex())
                            {
                                TranscodeOptional = false;
                                Transcode = true;
                                break;
                            }

                            // SpeedHQ video is always copied and the choice is removed.
                            if (m_codec.ToLower().Contains("shq") || m_codec.ToLower().Contains("speedhq"))
                            {
                                TranscodeOptional = false;
                                Transcode = false;
                                break;
                            }

                            //we can copy this file
                            TranscodeOptional = true;
                            Transcode = false;
                            break;
                        }
                    }
                }
            }

            // Assigned after the rules so a copyable file still has a transcoder preset in case
            // the user turns Transcode on; with Transcode off DoConversion ignores it.
            SelectedPreset = new RenderPreset();
            SelectedPreset.Executable = "Application.Transcoder.x64.exe";
            SelectedPreset.Ext = ".mov";
            SelectedPreset.Options = "###INPUTFILE### ###OUTPUTFILE### -pipe_reader";
        }

        /// <summary>
        /// Opens the named alternate data stream "Mpeg_LiveIndex24" on the source file through the
        /// Win32 CreateFile call and returns true only if it opens and its size is greater than
        /// zero. Any failure or exception yields false.
        /// </summary>
        private bool HasIndex()
        {
            try
            {
                SafeFileHandle fHandle = NativeMethods.CreateFile(SrcFileName + ":Mpeg_LiveIndex24", NativeMethods.NativeFileAccess.GenericRead, FileShare.Read, IntPtr.Zero, FileMode.Open, 0, IntPtr.Zero);
                if (fHandle != null && !fHandle.IsInvalid)
                {
                    NativeMethods.LargeInteger pos;
                    NativeMethods.GetFileSizeEx(fHandle, out pos);
                    if (pos.ToInt64() > 0)
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }

            return false;
        }


        /// <summary>
        /// Copies the source, and any companion files its type declares, into Destination on a
        /// background thread. The destination name may be auto-incremented to avoid a clash, and
        /// companion files follow that final base name. Status becomes Importing before the thread
        /// starts; CopyProgress and CopyComplete report back through the Dispatcher.
        /// </summary>
        private void DoFileCopy()
        {
            string copydest = Destination;

            if (Directory.Exists(copydest) == false)
            {
                try
                {
                    Directory.CreateDirectory(copydest);
                }
                catch
                {
                    Status = ImportStatus.Error;
                    return;
                }
            }
            // Copies the file-type table so a null handler, null table or null entries simply mean
            // no companion files.
            List<Components.UI.Config.FileType> filetypes = new List<Components.UI.Config.FileType>();
            if (FileBrowserHandler.GetFileBrowserHandler() != null)
            {
                if (FileBrowserHandler.GetFileBrowserHandler().FileTypes() != null)
                {
                    foreach (Components.UI.Config.FileType ft in FileBrowserHandler.GetFileBrowserHandler().FileTypes())
                    {
                        if (ft != null)
                        {
                            filetypes.Add(new Components.UI.Config.FileType(ft.suffix, ft.directoryname, ft.pngicon));
                        }
                    }
                }
            }

            string basename = System.IO.Path.GetFileNameWithoutExtension(Name);
            string tmpext = System.IO.Path.GetExtension(Name);

            // Built from Name only, so the copy keeps the source file name and extension unless
            // AutoIncrementUri changes it.
            string destfile = copydest + "\\" + Name;
            List<string> filestocopy = new List<string>();
            filestocopy.Add(srcfilename);
            AutoIncrementUri newUri = new AutoIncrementUri(new Uri(destfile), 4);
            destfile = newUri.LocalPath; // Get URI representing destination (after possible renaming)
            // Make the new destination and close it (in case source is the same drive)
            System.IO.File.Create(destfile).Close();
            List<string> destinations = new List<string>();
            destinations.Add(destfile);
            
            // Companion destinations use this base name, so they stay paired with the main file
            // even after renaming.
            string dirdestfilebase = System.IO.Path.GetFileNameWithoutExtension(destfile);
            bool multicopy = false;
            foreach (var vmp in filetypes)
            {
                // The suffix is compared against the lowercased extension as is, so table suffixes
                // must be lowercase and include the dot to match.
                if (tmpext.ToLower() == vmp.suffix)
                {
                    // A PNG icon with the source's base name is copied next to the main file under
                    // the destination base name.
                    if (vmp.pngicon)
                    {
                        multicopy = true;
                        filestocopy.Add(System.IO.Path.ChangeExtension(srcfilename, ".png"));
                        destinations.Add(copydest + "\\" + dirdestfilebase + ".png");
                    }

                    // The "#basename#" placeholder is replaced with the source base name for the
                    // source path and the destination base name for the target. For example,
                    // "#basename#_files" for source "clip" becomes "clip_files" in the source
                    // folder and "<destination base>_files" in Destination.
                    if (System.String.IsNullOrEmpty(vmp.directoryname) == false)
                    {
                        multicopy = true;
                        string dirsrccopydest = System.IO.Path.GetDirectoryName(srcfilename) + "\\";
                        string dirsrcdestfilebase = vmp.directoryname.Replace("#basename#", basename);
                        filestocopy.Add(dirsrccopydest + dirsrcdestfilebase);
                        destinations.Add(copydest + "\\" + vmp.directoryname.Replace("#basename#", dirdestfilebase));
                    }
                }
            }

            // A new copier per run; its events are the only channel back from the copy thread, and
            // CopyComplete clears the reference when done.
            FileCopier = new FileCopy();
            FileCopier.CopyProgress += new EventHandler<FileCopy.CopyProgressEventArgs>(CopyProgress);
            FileCopier.FileCopyCompleted += new FileCopy.FileCopyCompletedEventHandler(CopyComplete);


            Status = ImportStatus.Importing;



            // A background thread does not keep the process alive if the application closes
            // mid-copy.
            Thread copyThread;

            if (multicopy)
            {
                copyThread = new Thread(new ThreadStart(delegate() { copyprocmulti(filestocopy, destinations); }));
            }
            else
            {
                copyThread = new Thread(new ThreadStart(delegate() { copyproc(srcfilename, destfile); }));
            }

            copyThread.SetApartmentState(ApartmentState.STA);
            copyThread.IsBackground = true;
            copyThread.Start();
        }

        private void copyproc(string src, string dest)
        {
            FileCopier.CopyFile(src, dest);
        }

        private void copyprocmulti(List<string> srclist, List<string> destlist)
        {
            FileCopier.CopyMultifile(srclist, destlist);
        }

        /// <summary>
        /// Called from the copying side with a percentage that is multiplied by 100 before display,
        /// so 0.25 appears as 25. A pending cancel is passed to the copier by setting pbCancel on
        /// the next progress report, so the copy stops only as fast as progress events arrive.
        /// </summary>
        private void CopyProgress(object sender, FileCopy.CopyProgressEventArgs e)
        {
            FileCopy fileCopy = sender as FileCopy;
            if (fileCopy == null) { return; }
            double newProgress = FixedConvert.ToDouble(e.percentage) * 100.0;
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { Progress = newProgress; }));
            if (IsCanceling)
            {
                fileCopy.pbCancel = 1;
            }
        }

        /// <summary>
        /// Maps the copy outcome to a status: success without cancel is Complete, failure after a
        /// cancel is Waiting, and any other combination, including a copy that succeeded despite a
        /// cancel, is Error. OnImportComplete is then raised on the UI thread and the copier is
        /// released.
        /// </summary>
        private void CopyComplete(object sender, FileCopy.FileCopyCompletedEventArgs e)
        {
            if (e.Successful && !IsCanceling)
            {
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { Status = ImportStatus.Complete; }));
            }
            else if (!e.Successful && IsCanceling)
            {
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { Status = ImportStatus.Waiting; }));
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { Status = ImportStatus.Error; }));
            }

            Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { if (OnImportComplete != null) OnImportComplete.Invoke(this, EventArgs.Empty); }));
            FileCopier = null;
        }


        /// <summary>
        /// Starts the import on a background thread using the current Transcode, SelectedPreset and
        /// Destination values, after resetting cancel state and clearing references from any
        /// previous run. It fails immediately with Error on empty preset fields or destination, a
        /// missing converter executable or an uncreatable output folder.
        /// </summary>
        public void DoConversion()
        {
            IsCanceling = false;
            ConverterProcess = null;
            FileCopier = null;

            // Check input state
            if (this.SelectedPreset.Options == string.Empty || this.SelectedPreset.Ext == string.Empty || Destination == string.Empty)
            {
                // The check reads SelectedPreset's fields directly, so a preset must have been
                // assigned by the constructor or the user before this runs.
                Status = ImportStatus.Error;
                return;
            }

            // The copy path returns here, so the executable lookup and argument building below
            // apply only to transcoding.
            if (!Transcode)
            {
                DoFileCopy();
                return;
            }

            // Find transcoder/renderer
            string executable = FindEXE(this.SelectedPreset.Executable);

            // FindEXE searches the same folder list used for ffmpeg probing, so the preset's
            // executable must live in one of those folders.
            if (string.Empty == executable)
            {
                Status = ImportStatus.Error;
                return;
            }

            // Set Variables
            string options = this.SelectedPreset.Options;
            string ext = this.SelectedPreset.Ext;
            string outdir = Destination;

            // Error checking of path
            if (Directory.Exists(outdir) == false)
            {
                try
                {
                    Directory.CreateDirectory(outdir);
                }
                catch
                {
                    Status = ImportStatus.Error;
                    return;
                }
            }

            // An extension given without a dot, such as "mov", becomes ".mov".
            if (ext[0] != '.')
                ext = "." + ext;

            string outname = Path.GetFileNameWithoutExtension(Name);


            string fullpath = outdir + "\\" + outname + ext;
            // Recorded before AutoIncrementUri may rename the path, so the Exited handler checks
            // this path rather than the renamed one.
            outputFile = fullpath;

            AutoIncrementUri newUri = new AutoIncrementUri(new Uri(fullpath), 4);
            fullpath = newUri.LocalPath; // Get URI representing destination (after possible renaming)

            // Make the new destination and close it (in case source is the same drive)
            File.Create(fullpath).Close();

            // Stored with a leading space and quotes so it can be spliced directly into the
            // argument string.
            m_destfile = " \"" + fullpath + "\"";

            // Replace the template strings....straight replacement maintains current behavior
            if (options.Contains("###OUTPUTFILE###"))
            {
                // For the transcoder template "###INPUTFILE### ###OUTPUTFILE### -pipe_reader" the
                // result is "\"<source>\"  \"<destination>\" -pipe_reader".
                options = options.Replace("###OUTPUTFILE###", m_destfile);
            }
            else
            {
                // Templates without an output marker get the output path appended at the end.
                options = options + " " + m_destfile;
            }

            if (options.Contains("###INPUTFILE###"))
            {
                options = options.Replace("###INPUTFILE###", "\"" + srcfilename + "\"");
            }
            else
            {
                // Templates without an input marker get an ffmpeg-style "-i <source>" prefix.
                options = " -i \"" + srcfilename + "\" " + options;
            }
            var fullArgs = options;
            // For ffmpeg, -y lets it overwrite the empty output file created above instead of
            // stopping to ask, and -copyts keeps the input timestamps.
            if (this.SelectedPreset.Executable == "ffmpeg.exe")
                fullArgs = " -copyts -y " + options;

            // ConverterProcess is assigned inside this thread, so CancelConversion can find it
            // null for a short time after Status becomes Importing; in that window a cancel is
            // ignored.
            Thread convertThread = new Thread(new ThreadStart(delegate()
            {
                ConverterProcess = new Process();
                ConverterProcess.StartInfo.Arguments = fullArgs;
                ConverterProcess.StartInfo.FileName = executable;
                ConverterProcess.StartInfo.UseShellExecute = false;
                ConverterProcess.StartInfo.RedirectStandardOutput = true;
                ConverterProcess.StartInfo.RedirectStandardError = true;
                ConverterProcess.StartInfo.CreateNoWindow = true;


                ConverterProcess.Exited += new EventHandler(ConverterProcess_Exited);
                // Output handlers run on reader threads; wrapping them in the exception logger
                // keeps a parsing exception from escaping on those threads.
                ConverterProcess.ErrorDataReceived += new DataReceivedEventHandler(delegate(object sender, DataReceivedEventArgs dataArgs) { ExceptionLogger.PerformActionAndLogExceptions<string>(STDErrReceived, dataArgs.Data); });
                ConverterProcess.OutputDataReceived += new DataReceivedEventHandler(delegate(object sender, DataReceivedEventArgs dataArgs) { ExceptionLogger.PerformActionAndLogExceptions<string>(STDOutReceived, dataArgs.Data); });                
                // EnableRaisingEvents must be set before Start for Exited to fire.
                ConverterProcess.EnableRaisingEvents = true;
                ConverterProcess.Start();
                // WaitForExit does not play well with console outputs. Those need to be retrieved first
                ConverterProcess.BeginOutputReadLine();
                ConverterProcess.BeginErrorReadLine();
                // This thread blocks for the whole run and then closes the process. Completion is
                // handled by Exited on a thread-pool thread, not here.
                Process proc = ConverterProcess;
                // The process is captured in a local so the wait and close act on this run's
                // process even if the field is replaced later.
                proc.WaitForExit();
                proc.Close();
                
            }));

            convertThread.IsBackground = true;
            convertThread.Start();
            Status = ImportStatus.Importing;
        }


        #endregion

        #region EventCallbacks

        /// <summary>
        /// Raised on a thread-pool thread when the converter exits. A non-zero exit code marks an
        /// error unless the user cancelled, in which case the exit code is ignored because the
        /// process was killed. The UI-thread part deletes an empty output file, sets the final
        /// status and raises OnImportComplete.
        /// </summary>
        private void ConverterProcess_Exited(object sender, EventArgs e)
        {
            bool error = false;

            Process localProcess = sender as Process;
            if (localProcess != null && IsCanceling == false)
            {
                // Determine is Transcode was successful.
                try
                {
                    // Reading ExitCode can throw if the process object is no longer usable; that
                    // case leaves error false.
                    error = (localProcess.ExitCode != 0);
                }
                catch
                {
                    System.Diagnostics.Debug.Print("******EXCEPTION: Unable to get process exit code******");
                }
            }

            Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                //If for whatever reason, the converter failed, show an error state for this import task.
                if (error == true)
                {
                    Status = ImportStatus.Error;
                }

                // Removes an output that was reserved but never written, so a failed or cancelled
                // run leaves no zero-length file behind.
                if (File.Exists(outputFile))
                {
                    FileInfo info = new FileInfo(outputFile);
                    if(info != null && info.Length == 0)
                    {
                        try
                        {
                            File.Delete(outputFile);
                        }
                        catch { }
                    }
                }
                outputFile = string.Empty;

                // A cancel wins over any other result and resets the task so it can be started
                // again.
                if (IsCanceling == true)
                {
                    Status = ImportStatus.Waiting;
                    Progress = 0;
                }
                else if (Status != ImportStatus.Error)
                {
                    Status = ImportStatus.Complete;
                }

                if (OnImportComplete != null) 
                    OnImportComplete.Invoke(this, EventArgs.Empty);
            }));
        }

        #endregion

        /// <summary>
        /// Only acts while Importing. A running converter is killed immediately and its Exited
        /// handler finishes the cancel; a copy is only flagged, and the copier stops at its next
        /// progress report.
        /// </summary>
        public void CancelConversion()
        {
            if (Status == ImportStatus.Importing && ConverterProcess != null)
            {
                IsCanceling = true;
                ConverterProcess.Kill();
            }
            else if (Status == ImportStatus.Importing && FileCopier != null)
            {
                IsCanceling = true;
            }
        }

        /// <summary>
        /// Set only while a conversion is in progress; DoConversion clears it before each run.
        /// </summary>
        private Process ConverterProcess;
        /// <summary>
        /// Non-null only while a copy is in progress; CopyComplete clears it.
        /// </summary>
        private FileCopy FileCopier;
    }

    /// <summary>
    /// One import rule matching a file extension, including the dot, and a codec name; GetVideoInfo
    /// compares both case-insensitively, matches the codec as a substring of the video description
    /// and treats "****" as any codec.
    /// </summary>
    [Serializable]
    public class ExtCodecPair
    {
        [XmlAttribute] public string Ext = string.Empty;
        [XmlAttribute] public string Codec = string.Empty;

        public ExtCodecPair() { }

        public ExtCodecPair(String ext, String codec)
        {
            Ext = ext;
            Codec = codec;
        }
    }

    /// <summary>
    /// Import rules, stored as XML attributes and lists, that GetVideoInfo applies to probed video
    /// files.
    /// </summary>
    [Serializable]
    public class ImportConfig
    {
        /// <summary>
        /// When true, .mpg files must carry a non-empty index stream to be eligible for copying;
        /// otherwise they are forced to transcode.
        /// </summary>
        [XmlAttribute] public bool NTmpgOnly = false;
        [XmlAttribute] public bool AllowAlpha = true;

        /// <summary>
        /// Rules under which a matching video may be copied instead of transcoded; DenyFiles below
        /// is checked first and rejects matching files outright.
        /// </summary>
        public List<ExtCodecPair> CopyFiles = new List<ExtCodecPair>();
        public List<ExtCodecPair> ForceQuicktimeFiles = new List<ExtCodecPair>();
        public List<ExtCodecPair> DenyFiles = new List<ExtCodecPair>();
    }
}
