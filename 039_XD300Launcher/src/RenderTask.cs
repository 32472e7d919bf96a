/*
 * Each RenderTask is one export job: a source media file is either re-encoded by an external
 * command-line encoder chosen through a preset or copied byte for byte into a destination folder.
 * The constructor reads preset files (.pst XML) from subfolders of a presets directory, keeps
 * those whose session format fits this session, and picks a target folder and a preset. It then
 * probes the source with ffmpeg for duration, frame rate and whether only copying is allowed.
 * DoConversion or DoFileCopy runs the work on a background thread, and progress and completion are
 * sent back to the dispatcher thread through Status and Progress. After a successful export,
 * ffprobe describes the output and an XML metadata file is saved in a MetaData folder beside it.
 * CancelConversion only sets a flag and stops work, and the completion handlers read that flag to
 * decide the final status.
 */
using Components.UI.Config;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Windows.Markup;
using Framework.UI;
using Framework.UI.Admin;
using Framework.Publishing.Descriptors;

namespace XD300_Launcher
{
    /// <summary>
    /// A DependencyObject, so its properties can be bound and observed. Its dependency properties
    /// may only be set on the dispatcher thread that created it, so every background thread below
    /// goes through Dispatcher.Invoke before it touches them.
    /// </summary>
    class RenderTask : DependencyObject
    {
        /// <summary>
        /// Folder the output file is written into. It is created on demand when an export starts,
        /// and an empty value makes DoConversion fail with Error.
        /// </summary>
        public static readonly DependencyProperty DestinationProperty =
            DependencyProperty.RegisterAttached("Destination", typeof(string), typeof(RenderTask),
            new UIPropertyMetadata(""));

        /// <summary>
        /// Every change runs OnStatusChangedCallback, which derives Progress and AllowEdit from the
        /// new status.
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.RegisterAttached("Status", typeof(RenderStatus), typeof(RenderTask),
            new UIPropertyMetadata(RenderStatus.Waiting, new PropertyChangedCallback(OnStatusChangedCallback)));

        /// <summary>
        /// Percentage from 0 to 100, written only on the dispatcher thread.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.RegisterAttached("Progress", typeof(double), typeof(RenderTask),
            new UIPropertyMetadata(0.0));

        /// <summary>
        /// False only while a job is Exporting, as set by OnStatusChangedCallback.
        /// </summary>
        public static readonly DependencyProperty AllowEditProperty =
            DependencyProperty.RegisterAttached("AllowEdit", typeof(bool), typeof(RenderTask),
            new UIPropertyMetadata(true));

        /// <summary>
        /// Name of a subfolder of the presets directory. No default value is given, so it starts as
        /// null, and every real change rebuilds the preset list through OnTargetChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedTargetProperty =
            DependencyProperty.RegisterAttached("SelectedTarget", typeof(string), typeof(RenderTask),
            new UIPropertyMetadata(new PropertyChangedCallback(OnTargetChanged)));

        public static readonly DependencyProperty SelectedPresetProperty =
            DependencyProperty.RegisterAttached("SelectedPreset", typeof(RenderPreset), typeof(RenderTask),
            new UIPropertyMetadata());

        /// <summary>
        /// Seconds into the source. DoConversion clamps it to [0, m_duration] before building the
        /// trim arguments.
        /// </summary>
        public static readonly DependencyProperty InPointProperty =
            DependencyProperty.RegisterAttached("InPoint", typeof(double), typeof(RenderTask),
            new UIPropertyMetadata(0.0));

        public static readonly DependencyProperty OutPointProperty =
            DependencyProperty.RegisterAttached("OutPoint", typeof(double), typeof(RenderTask),
            new UIPropertyMetadata(0.0));

        /// <summary>
        /// Timecode in seconds that belongs to InPoint. The output timecode is derived from it,
        /// taking the clip handles into account.
        /// </summary>
        public static readonly DependencyProperty StartTimecodeProperty =
            DependencyProperty.RegisterAttached("StartTimecode", typeof(double), typeof(RenderTask),
            new UIPropertyMetadata(0.0));

        /// <summary>
        /// Set by GetVideoInfo when the source's video line has no codec name or names one of a few
        /// listed formats. The constructor then replaces all targets and presets with a single
        /// file-copy choice.
        /// </summary>
        public bool CopyOnly;
        /// <summary>
        /// The constructor stores the session format here with "_j" and every "w" removed. Presets
        /// whose SessionFormat equals it, ignoring case, are accepted.
        /// </summary>
        private string SessionFormat = "";
        /// <summary>
        /// Rewritten by every FindEXE call as the "ffpresets" folder next to the executable found,
        /// or empty when none is found. It therefore always refers to the last executable searched
        /// for, and DoConversion depends on calling FindEXE for the preset's executable just before
        /// it reads this field.
        /// </summary>
        private string FFpresetsdir = "";
        /// <summary>
        /// Index passed to clip.Aliases when the metadata is written. It is stored as angle + 1 in
        /// the XML.
        /// </summary>
        private int m_cam_angle = -1;

        public string SrcFileName
        {
            get { return srcfilename; }
        }
        public string DstFileName
        {
            get { return dstfilename; }
        }
        public string Name
        {
            get { return Path.GetFileName(srcfilename); }
        }
        /// <summary>
        /// Extra seconds of source taken before InPoint and after OutPoint, limited to the file's
        /// bounds.
        /// </summary>
        public double ClipHandles
        {
            get { return m_ClipHandles; }
            set { m_ClipHandles = value; }
        }
        /// <summary>
        /// When false, encoder arguments that mention mjpeg get "-deinterlace" added.
        /// </summary>
        public bool Progressive
        {
            get { return m_Progressive; }
            set { m_Progressive = value; }
        }
        public Clip SelectedClip
        {
            get { return m_selected_clip; }
        }
        public int CameraAngle
        {
            get { return m_cam_angle; }
        }
        public string Destination
        {
            get { return (string)GetValue(DestinationProperty); }
            set { SetValue(DestinationProperty, value); }
        }
        public RenderStatus Status
        {
            get { return (RenderStatus)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }
        public double Progress
        {
            get { return (double)this.GetValue(ProgressProperty); }
            set { this.SetValue(ProgressProperty, value); }
        }
        public bool AllowEdit
        {
            get { return (bool)this.GetValue(AllowEditProperty); }
            set { this.SetValue(AllowEditProperty, value); }
        }
        public string SelectedTarget
        {
            get { return (string)this.GetValue(SelectedTargetProperty); }
            set { this.SetValue(SelectedTargetProperty, value); }
        }
        public RenderPreset SelectedPreset
        {
            get { return (RenderPreset)this.GetValue(SelectedPresetProperty); }
            set { this.SetValue(SelectedPresetProperty, value); }
        }
        public double InPoint
        {
            get { return (double)this.GetValue(InPointProperty); }
            set { this.SetValue(InPointProperty, value); }
        }
        public double OutPoint
        {
            get { return (double)this.GetValue(OutPointProperty); }
            set { this.SetValue(OutPointProperty, value); }
        }
        public double StartTimecode
        {
            get { return (double)this.GetValue(StartTimecodeProperty); }
            set { this.SetValue(StartTimecodeProperty, value); }
        }
        /// <summary>
        /// The setter recomputes the frame count from the probed duration. For example, 10 s at
        /// 29.97 gives 299.7 + 0.5 = 300.2, which Convert.ToInt64 rounds to 300 frames.
        /// </summary>
        public double FrameRate
        {
            get { return m_framerate; }
            set
            {
                m_framerate = value;
                m_numframes = Convert.ToInt64((m_duration.TotalSeconds * m_framerate) + 0.5);
            }
        }

        /// <summary>
        /// Dependency property callbacks fire only when the value really changes, so setting
        /// SelectedTarget to the same value does not reload presets. The constructor's own
        /// assignments trigger this callback before the constructor makes its own preset choice.
        /// </summary>
        static void OnTargetChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RenderTask rt = sender as RenderTask;
            if (rt == null)
                return;

            // Changing the target rebuilds the preset list for it, and the first preset is
            // selected by default. With no presets the selection becomes null, and DoConversion
            // then marks the task as Error.
            rt.GetRenderPresets();
            if (rt.RenderFormats.Count > 0)
                rt.SelectedPreset = rt.RenderFormats[0] as RenderPreset;
            else
                rt.SelectedPreset = null;
        }
        /// <summary>
        /// Looks for exename in a fixed list of folders relative to the application's base
        /// directory and returns the first match, or an empty string. For example, if the file
        /// exists at base\..\Cmd\ffmpeg.exe, that path is returned and FFpresetsdir becomes
        /// base\..\Cmd\ffpresets\. The order of searchpaths decides which copy wins when there are
        /// several.
        /// </summary>
        private string FindEXE(string exename)
        {
            FFpresetsdir = string.Empty;
            string exepath = string.Empty;
            string basePath = @"C:\";
            DirectoryInfo dirInf = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            if (dirInf != null)
            {
                basePath = dirInf.FullName + @"\";
            }

            string[] searchpaths = { @"..\Cmd\", "Cmd\\", @"..\Utilities\", @"Utilities\", @"..\..\Common\Bin\Debug\Utilities\", @"..\Common\Bin\Debug\Utilities\", @"Common\Bin\Debug\Utilities\" };
            foreach (string searchpath in searchpaths)
            {
                if (File.Exists(basePath + searchpath + exename))
                {
                    exepath = basePath + searchpath + exename;
                    FFpresetsdir = basePath + searchpath + "ffpresets\\";
                    break;
                }
            }
            return exepath;
        }
        /// <summary>
        /// Rebuilds RenderTargets from the names of the subfolders in the presets directory. A
        /// folder counts only if at least one of its .pst files deserializes and its SessionFormat
        /// matches, ignoring case, in this order: "Any"; "PAL" in a PAL session; "NTSC" otherwise;
        /// or this task's SessionFormat. A missing presets directory leaves the list empty.
        /// </summary>
        private void GetRenderTargets()
        {
            m_RenderTargets.Clear();
            if (Directory.Exists(m_presetsdir))
            {
                XmlSerializer mySerializer = new XmlSerializer(typeof(RenderPreset));
                string[] dirs = Directory.GetDirectories(m_presetsdir);
                foreach (string dir in dirs)
                {
                    string[] pstfiles = Directory.GetFiles(dir, "*.pst");
                    int foundpresets = 0;
                    foreach (string fname in pstfiles)
                    {
                        try
                        {
                            // A file that cannot be read or parsed throws here and is skipped by
                            // the empty catch, without counting toward the folder.
                            FileStream myFileStream = File.OpenRead(fname);
                            RenderPreset mycr = mySerializer.Deserialize(myFileStream) as RenderPreset;
                            myFileStream.Close();
                            if (string.Compare(mycr.SessionFormat, "Any", true) == 0)
                                foundpresets++;
                            else
                            {
                                if ((PalSession == true) && (string.Compare(mycr.SessionFormat, "PAL", true) == 0))
                                    foundpresets++;
                                else if ((PalSession == false) && (string.Compare(mycr.SessionFormat, "NTSC", true) == 0))
                                    foundpresets++;
                                else if (string.Compare(mycr.SessionFormat, SessionFormat, true) == 0)
                                    foundpresets++;
                            }
                        }
                        catch
                        {
                        }
                    }
                    if (foundpresets > 0)
                        m_RenderTargets.Add(Path.GetFileName(dir));
                }
            }
        }
        /// <summary>
        /// Uses the same session-format filter as GetRenderTargets, but only for the folder named
        /// by SelectedTarget, and keeps the deserialized presets instead of counting them. The list
        /// is cleared first, so a null target or a missing folder leaves it empty.
        /// </summary>
        private void GetRenderPresets()
        {
            string dir = m_presetsdir + "\\" + SelectedTarget + "\\";
            m_RenderPresets.Clear();

            XmlSerializer mySerializer = new XmlSerializer(typeof(RenderPreset));
            if (Directory.Exists(dir))
            {
                string[] xmlfiles = Directory.GetFiles(dir, "*.pst");
                foreach (string fname in xmlfiles)
                {
                    try
                    {
                        FileStream myFileStream = File.OpenRead(fname);
                        RenderPreset mycr = mySerializer.Deserialize(myFileStream) as RenderPreset;
                        myFileStream.Close();
                        if (string.Compare(mycr.SessionFormat, "Any", true) == 0)
                            m_RenderPresets.Add(mycr);
                        else
                        {
                            if ((PalSession == true) && (string.Compare(mycr.SessionFormat, "PAL", true) == 0))
                                m_RenderPresets.Add(mycr);
                            else if ((PalSession == false) && (string.Compare(mycr.SessionFormat, "NTSC", true) == 0))
                                m_RenderPresets.Add(mycr);
                            else if (string.Compare(mycr.SessionFormat, SessionFormat, true) == 0)
                                m_RenderPresets.Add(mycr);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// The order matters. The session format is normalized and the fields are set before
        /// targets are listed, because the filters read SessionFormat and PalSession. A target is
        /// picked by exact name, or else the first one found, and a preset is picked by matching
        /// its ToString text, or else the first one. Only after that is the source probed, because
        /// the probe may turn the task into copy-only and replace both lists.
        /// </summary>
        public RenderTask(string name, string destination, string destFileName, string presetsdir, string sessionformat, bool ispal, 
            string target, string preset, Clip clip, int angle)
        {
            NativeMethods.SetErrorMode(0x0002 | 0x0001);

            // Both Replace calls remove every match, not just a suffix. For example, "x_jw"
            // becomes "x".
            SessionFormat = sessionformat.Replace("_j", "");
            SessionFormat = SessionFormat.Replace("w", "");
            PalSession = ispal;
            srcfilename = name;
            this.Destination = destination;
            this.dstfilename = destFileName;
            this.Status = RenderStatus.Waiting;
            m_presetsdir = presetsdir;
            m_selected_clip = clip;
            m_cam_angle = angle;

            // Because the default is already null, this does not raise OnTargetChanged. The next
            // non-null assignment does raise it.
            SelectedTarget = null;
            GetRenderTargets();
            if (m_RenderTargets.Count > 0)
            {
                bool bfoundtarget = false;
                foreach (string rt in m_RenderTargets)
                {
                    // string.Compare without a case flag: the target name must match exactly, case
                    // included.
                    if (string.Compare(rt, target) == 0)
                    {
                        bfoundtarget = true;
                        // This assignment raises OnTargetChanged, which loads the presets and
                        // selects the first one. The lines that follow reload them and look for
                        // the requested preset by name.
                        SelectedTarget = target;
                        break;
                    }
                }
                if (bfoundtarget)
                {
                    GetRenderPresets();
                    bool bfoundpreset = false;
                    for (int i = 0; i < m_RenderPresets.Count; i++)
                    {
                        RenderPreset rp = m_RenderPresets[i] as RenderPreset;
                        if (rp != null)
                        {
                            string rpname = rp.ToString();
                            if (rpname == preset)
                            {
                                bfoundpreset = true;
                                SelectedPreset = m_RenderPresets[i] as RenderPreset;
                                break;
                            }
                        }
                    }
                    if ((bfoundpreset == false) && (m_RenderPresets.Count > 0))
                        SelectedPreset = m_RenderPresets[0] as RenderPreset;
                }
                else
                {
                    if (m_RenderTargets.Count > 0)
                    {
                        // Assigning the fallback target also raises OnTargetChanged.
                        SelectedTarget = m_RenderTargets[0];
                        GetRenderPresets();
                        if (m_RenderPresets.Count > 0)
                            SelectedPreset = m_RenderPresets[0] as RenderPreset;
                    }
                }
            }

            // A source that does not exist, or cannot be seen, leaves the task in Error without
            // probing. The targets and presets chosen above stay as they are.
            if (File.Exists(name) == true)
            {
                // This may set Status to Error when ffmpeg.exe cannot be found, and it sets
                // CopyOnly for sources that may only be copied.
                GetVideoInfo();
                // The copy-only preset carries the file-copy marker in Options, which DoConversion
                // checks before anything else about the preset's options. Its Ext of ".*" is only
                // there to pass the non-empty check; DoFileCopy uses the source's own extension.
                if (CopyOnly)
                {
                    m_RenderTargets.Clear();
                    m_RenderTargets.Add("Same as Source");
                    SelectedTarget = m_RenderTargets[0];
                    m_RenderPresets.Clear();
                    RenderPreset rp = new RenderPreset();
                    rp.Name = "File Copy";
                    rp.Options = "###NEWTEKFILECOPY###";
                    rp.Ext = ".*";
                    m_RenderPresets.Add(rp);
                    SelectedPreset = m_RenderPresets[0] as RenderPreset;
                    return;
                }
            }
            else
                Status = RenderStatus.Error;
        }
        /// <summary>
        /// The same collection instance is cleared and refilled whenever the target changes, so
        /// views bound to it refresh through its change notifications.
        /// </summary>
        public ObservableCollection<object> RenderFormats
        {
            get { return m_RenderPresets; }
        }
        public ObservableCollection<string> RenderTargets
        {
            get { return m_RenderTargets; }
        }

        /// <summary>
        /// Maps each status to the UI state: Complete sets Progress to 100 and allows editing;
        /// Waiting and Error set Progress to 0 and allow editing; Exporting locks editing and
        /// leaves Progress alone. It runs on the thread that set Status, which for the completion
        /// paths is the dispatcher thread.
        /// </summary>
        static void OnStatusChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            RenderTask task = sender as RenderTask;
            if (task == null)
                return;

            switch (task.Status)
            {
                case RenderStatus.Complete:
                    task.Progress = 100;
                    task.AllowEdit = true;
                    break;
                case RenderStatus.Waiting:
                    task.Progress = 0;
                    task.AllowEdit = true;
                    break;
                case RenderStatus.Exporting:
                    task.AllowEdit = false;
                    break;
                case RenderStatus.Error:
                    task.AllowEdit = true;
                    task.Progress = 0;
                    break;
            }
        }
        /// <summary>
        /// Standard output is read asynchronously so the redirected stream is drained, but its
        /// lines are discarded. Progress comes only from standard error.
        /// </summary>
        private void STDOutReceived(string outputData)
        {
        }
        /// <summary>
        /// Reads progress from one stderr line in either of two forms. A line starting with "["
        /// that contains "%]" carries the percentage directly, so "[42%]" gives 42. Any other line
        /// is searched for ffmpeg's frame counter, which is divided by m_numframes. A null line,
        /// which marks the end of the stream, and an empty line are ignored.
        /// </summary>
        private void STDErrReceived(string errorData)
        {
            if (errorData != null)
            {
                string str = errorData;
                if (str != string.Empty)
                {
                    if (str.StartsWith("[") == true && str.Contains("%]") == true)
                    {
                        var regex = new Regex(@"(\[)(\d{1,16})(%\])");
                        var match = regex.Match(str);
                        if (match.Success)
                        {
                            long val = -1;
                            if (long.TryParse(match.Groups[2].Value, out val) == true)
                            {
                                double prog = Framework.UI.FixedConvert.ToDouble(val);
                                (Dispatcher as Dispatcher).Invoke(DispatcherPriority.Background, new Action(delegate
                                {
                                    Progress = prog;
                                }));
                            }
                        }
                    }
                    else
                    {
                        var regex = new Regex(@"(frame= *)(\d{1,16})");
                        var match = regex.Match(str);
                        if (match.Success)
                        {
                            long val = -1;
                            if (long.TryParse(match.Groups[2].Value, out val) == true)
                            {
                                // For example, "frame=  150" with m_numframes 300 gives 50. Values
                                // above 100 are capped at 100.
                                double prog = Math.Min(100.0, 100.0 * (Framework.UI.FixedConvert.ToDouble(val) / Framework.UI.FixedConvert.ToDouble(m_numframes)));
                                (Dispatcher as Dispatcher).Invoke(DispatcherPriority.Background, new Action(delegate
                                {
                                    Progress = prog;
                                }));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs "ffmpeg -i source" with no output file, so ffmpeg only prints the source's
        /// description to stderr and exits. The regexes below pull fields from that text. Any field
        /// that is not found keeps its default: a zero duration, a frame rate of -1, formats of
        /// "none", and no audio streams.
        /// </summary>
        private void GetVideoInfo()
        {
            string ffmpeg_fullpath = FindEXE("ffmpeg.exe");
            // Without ffmpeg the task goes to Error, and the duration and frame rate keep their
            // defaults.
            if (string.Empty == ffmpeg_fullpath)
            {
                Status = RenderStatus.Error;
                return;
            }
            ProcessStartInfo ffmpegprocStartInfo = new ProcessStartInfo(ffmpeg_fullpath, "-i \"" + srcfilename + "\"");
            ffmpegprocStartInfo.UseShellExecute = false;
            ffmpegprocStartInfo.CreateNoWindow = true;
            ffmpegprocStartInfo.RedirectStandardOutput = true;
            ffmpegprocStartInfo.RedirectStandardError = true;
            //run process to calc total number frames
            string ffmpegresult = null;
            StreamReader sr = null;
            try
            {
                Process ffmpegProcess = Process.Start(ffmpegprocStartInfo);
                sr = ffmpegProcess.StandardError;
                StreamReader errReader = sr;
                string errText = string.Empty;
                // Stderr is collected on its own thread while this thread waits for the process,
                // so the whole text is available once the process has ended.
                Thread errThread = new Thread(() => { try { errText = errReader.ReadToEnd(); } catch { } });
                errThread.IsBackground = true;
                errThread.Start();
                // The probe gets 5 seconds before it is killed. The second WaitForExit and the
                // Join make sure the process has ended and errText is complete before it is
                // parsed.
                if (ffmpegProcess.WaitForExit(5000) == false)
                    ffmpegProcess.Kill();

                ffmpegProcess.WaitForExit();
                errThread.Join();

                ffmpegresult = errText;
                ffmpegProcess.Close();
            }
            catch (Exception)
            {
                // A probe that cannot start leaves empty text, so none of the patterns below
                // match.
                ffmpegresult = string.Empty;
            }
            finally
            {
                if (sr != null)
                {
                    sr.Dispose();
                    sr = null;
                }
            }
            // The duration is split on ':' and '.', and only a result of exactly four tokens is
            // used. For example, "Duration: 00:01:23.45" splits into 00, 01, 23 and 45, which go
            // in order into the TimeSpan constructor after a days value of 0.
            Regex regex = new Regex(@"[D|d]uration:.((\d|:|\.)*)");
            Match matched = regex.Match(ffmpegresult);
            if (matched.Success == true)
            {
                string[] tok = matched.Groups[1].Value.Split(new char[] { ':', '.' });
                if (tok.Length == 4)
                    m_duration = new TimeSpan(0, (int)Convert.ToInt16(tok[0]), (int)Convert.ToInt16(tok[1]), (int)Convert.ToInt16(tok[2]), (int)Convert.ToInt16(tok[3]));
            }
            // Only the digits after "bitrate:" are kept; "bitrate: 1234 kb/s" gives 1234. With no
            // match, m_audiobitrate is 0.
            regex = new Regex(@"[B|b]itrate:.((\d|:)*)");
            matched = regex.Match(ffmpegresult);
            double tmp = 0.0;
            if (matched.Success == true)
            {
                double.TryParse(matched.Groups[1].Value, out tmp);
            }
            m_audiobitrate = tmp;
            // '.' does not match a newline, so this keeps the rest of the first line that contains
            // "Audio:".
            regex = new Regex(@"[A|a]udio:.*");
            matched = regex.Match(ffmpegresult);
            if (matched.Success == true)
                m_audioformat = matched.Value;
            //Get audio streams
            regex = new Regex(@"[S|s]tream #.*");
            var match = regex.Matches(ffmpegresult);
            if(match.Count > 1)
            {
                foreach(Match matchstr in match)
                {
                    if(matchstr.Value.ToLower().Contains("audio:")==true && matchstr.Value.ToLower().StartsWith("stream #")==true)
                    {
                        string t = matchstr.Value.ToLower().Substring("stream #".Length, 3);
                        if (string.IsNullOrEmpty(t) == false && char.IsNumber(t[0]) == true && t[1] == '.' && char.IsNumber(t[2]) == true)
                        {
                            m_audioStreams.Add(t);
                        }
                        else if (string.IsNullOrEmpty(t) == false && char.IsNumber(t[0]) == true && t[1] == ':' && char.IsNumber(t[2]) == true)
                        {
                            m_audioStreams.Add(t);
                        }
                    }
                }
            }
            // The codec name is the first comma-separated part of the video line with the "Video:
            // " prefix removed; "Video: h264 (High), yuv420p, ..." gives "h264 (High)". An empty
            // name, or a video line that contains any of the four listed strings (ignoring case),
            // makes the task copy-only.
            regex = new Regex(@"[V|v]ideo:.*");
            matched = regex.Match(ffmpegresult);
            if (matched.Success == true)
            {
                m_videoformat = matched.Value;
                string[] tok = m_videoformat.Split(',');
                string ident = string.Empty;
                if(tok.Length > 0)
                {
                    ident = tok[0].Remove(0, "Video: ".Length);
                }
                if(string.IsNullOrEmpty(ident) == true)
                    CopyOnly = true;
                if (string.IsNullOrEmpty(ident) == false)
                {
                    if (m_videoformat.ToLower().Contains("prores 422") == true || m_videoformat.ToLower().Contains("prores 420") == true || m_videoformat.ToLower().Contains("shq") == true || m_videoformat.ToLower().Contains("nt25") == true)
                    {
                        CopyOnly = true;
                    }
                }
            }
            //check video resolution
            regex = new Regex(@"(\d{2,3})x(\d{2,3})");
            matched = regex.Match(ffmpegresult);
            if (matched.Success == true)
            {
                int resx = 0;
                int resy = 0;
                int.TryParse(matched.Groups[1].Value, out resx);
                int.TryParse(matched.Groups[2].Value, out resy);
                m_resx = resx;
                m_resy = resy;
            }
            // The first pattern wants a fractional rate before "tbr", such as "29.97 tbr". An 83 s
            // source then gives 83 × 29.97 + 0.5 = 2488.01, stored as 2488 frames. If that fails,
            // a whole number such as "25 tbr" is tried.
            regex = new Regex(@"(\d{2,3}.\d{2,3})( tbr)");
            matched = regex.Match(ffmpegresult);
            if (matched.Success == true)
            {
                double res = -1;
                double.TryParse(matched.Groups[1].Value, out res);
                m_framerate = res;
                m_numframes = Convert.ToInt64((m_duration.TotalSeconds * res) + 0.5);
            }
            else
            {
                regex = new Regex(@"(\d{2,3})( tbr)");
                matched = regex.Match(ffmpegresult);
                if (matched.Success == true)
                {
                    int res = -1;
                    int.TryParse(matched.Groups[1].Value, out res);
                    m_framerate = res;
                    m_numframes = Convert.ToInt64((m_duration.TotalSeconds * res) + 0.5);
                }
            }
        }
        /// <summary>
        /// Copies the source unchanged. The output name is Destination\DstFileName plus the
        /// source's extension, passed through AutoIncrementUri, and the resulting LocalPath is kept
        /// in m_saved_name for the metadata step. An empty file is created at that path before the
        /// copy starts.
        /// </summary>
        private void DoFileCopy()
        {
            string dest  = Destination;
            if (Directory.Exists(dest) == false)
            {
                try
                {
                    Directory.CreateDirectory(dest);
                }
                catch
                {
                    Status = RenderStatus.Error;
                    return;
                }
            }
            string ext = Path.GetExtension(Name);
            string destfile = dest + "\\" + DstFileName + ext;
            AutoIncrementUri aiUri = new AutoIncrementUri(new Uri(destfile), 4);
            destfile = m_saved_name = aiUri.LocalPath;

            File.Create(destfile).Close();
            // A new copier is created for each copy, and its events are hooked before the thread
            // starts so no progress or completion event can be missed.
            FileCopier = new FileCopy();
            FileCopier.CopyProgress += CopyProgress;
            FileCopier.FileCopyCompleted += CopyComplete;
            // Status is set to Exporting before the thread starts, so CancelConversion, which
            // checks Exporting and FileCopier, can reach this copy at once.
            Status = RenderStatus.Exporting;
            Thread copythread = new Thread(() => copyproc(srcfilename, destfile));
            copythread.SetApartmentState(ApartmentState.STA);
            copythread.IsBackground = true;
            copythread.Start();
    
        }
        /// <summary>
        /// Runs on the copy thread. The event handlers below pass UI updates to the dispatcher
        /// themselves.
        /// </summary>
        private void copyproc(string src, string dest)
        {
            FileCopier.CopyFile(src, dest);
        }
        /// <summary>
        /// Turns the copier's percentage into the 0 to 100 Progress scale; for example, 0.25
        /// becomes 25. Cancelling works only through this handler: once IsCanceling is set, the
        /// next progress event sets the copier's pbCancel.
        /// </summary>
        private void CopyProgress(object sender, FileCopy.CopyProgressEventArgs e)
        {
            FileCopy fc = sender as FileCopy;
            if (fc == null)
                return;
            double prog = Framework.UI.FixedConvert.ToDouble(e.percentage) * 100.0;
            (Dispatcher as Dispatcher).Invoke(DispatcherPriority.Background, new Action(delegate
            {
                Progress = prog;
            }));
            if (IsCanceling)
            {
                fc.pbCancel = 1;
            }
        }
        /// <summary>
        /// Chooses the final status: a successful copy with no cancel gives Complete and starts the
        /// metadata step; a failed copy during a cancel returns to Waiting; every other combination
        /// gives Error. OnExportComplete is then raised in every case, and FileCopier is cleared so
        /// later cancels no longer reach this copier.
        /// </summary>
        private void CopyComplete(object sender, FileCopy.FileCopyCompletedEventArgs e)
        {
            if (e.Successful == true && IsCanceling == false)
            {
                (Dispatcher as Dispatcher).Invoke(DispatcherPriority.Background, new Action(delegate
                {
                    Status = RenderStatus.Complete;
                    GetExportedMediaFileInfo();
                }));
            }
            else
            {
                if (e.Successful == false && IsCanceling == true)
                {
                    (Dispatcher as Dispatcher).Invoke(DispatcherPriority.Background, new Action(delegate
                    {
                        Status = RenderStatus.Waiting;
                    }));
                }
                else
                {
                    (Dispatcher as Dispatcher).Invoke(DispatcherPriority.Background, new Action(delegate
                    {
                        Status = RenderStatus.Error;
                    }));
                }
            }

            (Dispatcher as Dispatcher).Invoke(DispatcherPriority.Background, new Action(delegate
            {
                if (OnExportComplete != null)
                {
                    OnExportComplete.Invoke(this, EventArgs.Empty);
                }
            }));
            FileCopier = null;
        }
        /// <summary>
        /// Raised on the dispatcher thread after every finished conversion or copy, whatever the
        /// outcome, and after Status has been set.
        /// </summary>
        public EventHandler OnExportComplete;
        /// <summary>
        /// Set by CancelConversion and reset at the start of each DoConversion. The completion
        /// handlers read it on other threads to turn an interrupted job into Waiting instead of
        /// Error.
        /// </summary>
        public bool IsCanceling = false;
        /// <summary>
        /// Starts an export for the current selection. The steps are: check the preset, find its
        /// executable (which also refreshes FFpresetsdir), take the file-copy or extract special
        /// cases, add an ffpreset file, create the destination, work out the trim span and start
        /// timecode, reserve the output name, build the argument string, and start the encoder on a
        /// background thread. Any failure before the encoder starts sets Error and returns.
        /// </summary>
        public void DoConversion()
        {
            // Clears what the previous run left behind, so cancel and completion only see the new
            // run.
            IsCanceling = false;
            ConverterProcess = null;
            FileCopier = null;
            if (SelectedPreset == null || SelectedPreset.Options == string.Empty || SelectedPreset.Ext == string.Empty || Destination == string.Empty)
            {
                Status = RenderStatus.Error;
                return;
            }
            string exepath = FindEXE(SelectedPreset.Executable);
            if (string.Empty == exepath)
            {
                Status = RenderStatus.Error;
                return;
            }
            string execOptions = SelectedPreset.Options;
            string ext = SelectedPreset.Ext;
            string dest = Destination;

            //special extract track command
            if (SelectedPreset.Options.Contains("###NEWTEKFILECOPY###"))
            {
                DoFileCopy();
                return;
            }
            else if (SelectedPreset.Options.Contains("###NEWTEKEXTRACT###"))
            {
                ext = Path.GetExtension(SrcFileName);
                execOptions = "-vcodec copy -acodec copy -strict -1";
            }
            // A named ffpreset must exist as FFpresetsdir + name + ".ffpreset", or the job fails.
            // ffmpeg gets "-fpre path" added at the end of the options, and any other executable
            // gets "--preset path" in front of them.
            if (SelectedPreset.FFpreset != string.Empty)
            {
                if (FFpresetsdir != string.Empty)
                {
                    string spath = FFpresetsdir + SelectedPreset.FFpreset + ".ffpreset";
                    if (File.Exists(spath) == true)
                    {
                        if (SelectedPreset.Executable == "ffmpeg.exe")
                            execOptions = execOptions + " -fpre " + "\"" + spath + "\"";
                        else
                            execOptions = " --preset " + "\"" + spath + "\" " + execOptions;
                    }
                    else
                    {
                        Status = RenderStatus.Error;
                        return;
                    }
                }
                else
                {
                    Status = RenderStatus.Error;
                    return;
                }
            }
            if (Directory.Exists(dest) == false)
            {
                try
                {
                    Directory.CreateDirectory(dest);
                }
                catch
                {
                    Status = RenderStatus.Error;
                    return;
                }
            }
            // Trim example: duration 60 s, InPoint 10, OutPoint 20, ClipHandles 2. This gives
            // firstframe 8, lastframe 22, inouttoin 2 and duration 14. With the defaults (in and
            // out at 0, no handles) the duration is 0, so no trim arguments are added and the
            // whole file is encoded.
            InPoint = Math.Min(Math.Max(0.0, InPoint), m_duration.TotalSeconds);
            OutPoint = Math.Min(Math.Max(0.0, OutPoint), m_duration.TotalSeconds);
            double firstframe = Math.Max(InPoint - ClipHandles, 0);
            double lastframe = Math.Min(OutPoint + ClipHandles, m_duration.TotalSeconds);
            double inouttoin = InPoint - firstframe;
            double duration = Math.Max(0, lastframe - firstframe);

            string sts = "";
            string dur = "";

            if (duration != 0.0)
            {
                //calc new start timecode and convert to timecode timebase
                string stc = TimeCodeUtilities.ConvertSecondsToString(StartTimecode - inouttoin, m_framerate).Trim();
                Regex regex = new Regex(@"\.");
                stc = regex.Replace(stc, ":", 2).Replace('.', ';');
                // InvariantCulture keeps '.' as the decimal separator in "-ss 8.5" whatever the
                // system locale.
                sts = string.Format(CultureInfo.InvariantCulture, "-ss {0}", firstframe);
                dur = string.Format(CultureInfo.InvariantCulture, "-t {0} -timecode \"{1}\"", duration, stc);
            }

            if (ext[0] != '.')
                ext = "." + ext;

            // The output is named the same way as in DoFileCopy. The empty file created here
            // reserves the name, and the encoder then writes over it.
            dest = dest + "\\" + DstFileName + ext;
            AutoIncrementUri aiUri = new AutoIncrementUri(new Uri(dest), 4);
            dest = m_saved_name = aiUri.LocalPath;
            File.Create(dest).Close();
            m_destfile = " " + "\"" + dest + "\"";
            // When the preset marks where the output goes, the "-t" and "-timecode" arguments are
            // put just before that spot so they apply to the output. Otherwise they are appended,
            // followed by the quoted output path.
            if (execOptions.Contains("###OUTPUTFILE###") == true)
            {
                if (dur != "")
                {
                    int i = execOptions.IndexOf("###OUTPUTFILE###");
                    if (i >= 0)
                        execOptions = execOptions.Insert(i, dur + " ");
                }
                execOptions = execOptions.Replace("###OUTPUTFILE###", m_destfile);
            }
            else
            { 
                execOptions = execOptions + " " + dur + " " + m_destfile;
            }
            // Any "-ss" is always placed at the very front, before the input. The input is put in
            // place of its marker, or else added as "-i" ahead of the preset options.
            if (execOptions.Contains("###INPUTFILE###") == true)
                execOptions = (sts != "" ? sts + " " : "") + execOptions.Replace("###INPUTFILE###", "\"" + srcfilename + "\"");
            else
                execOptions = (sts != "" ? sts + " " : "") + " -i " + "\"" + srcfilename + "\" " + execOptions;
            string fullargs = execOptions;

            // For ffmpeg and ffmbc the frame count is recomputed for the trimmed span so the
            // "frame=" progress ends at 100; for example, 14 s at 25 fps gives 350. "-y" lets them
            // overwrite the empty file that was just created. Other executables keep the frame
            // count from the probe.
            if (SelectedPreset.Executable == "ffmpeg.exe" || SelectedPreset.Executable == "ffmbc.exe")
            {
                m_numframes = Convert.ToInt64((duration * m_framerate) + 0.5);
                fullargs = " -y " + execOptions;
                if (Progressive == false && fullargs.Contains("mjpeg") == true)
                {
                    fullargs = fullargs + " -deinterlace";
                }
            }
            // The worker thread creates the process, hooks the output and exit handlers, and
            // starts reading both streams asynchronously. It then blocks until the encoder exits.
            // EnableRaisingEvents must be set before Start for ConverterProcess_Exited to run.
            Thread tread = new Thread(() =>
            {
                ConverterProcess = new Process();
                ConverterProcess.StartInfo.Arguments = fullargs;
                ConverterProcess.StartInfo.FileName = exepath;
                ConverterProcess.StartInfo.UseShellExecute = false;
                ConverterProcess.StartInfo.RedirectStandardOutput = true;
                ConverterProcess.StartInfo.RedirectStandardError = true;
                ConverterProcess.StartInfo.CreateNoWindow = true;
                ConverterProcess.Exited += new EventHandler(ConverterProcess_Exited);
                ConverterProcess.ErrorDataReceived += (object sender, DataReceivedEventArgs dataArgs) =>
                {
                    // Each stderr line is passed to STDErrReceived through
                    // ExceptionLogger.PerformActionAndLogExceptions.
                    ExceptionLogger.PerformActionAndLogExceptions(STDErrReceived, dataArgs.Data);
                };
                ConverterProcess.OutputDataReceived += (object sender, DataReceivedEventArgs dataArgs) =>
                {
                    ExceptionLogger.PerformActionAndLogExceptions(STDOutReceived, dataArgs.Data);
                };
                ConverterProcess.EnableRaisingEvents = true;
                ConverterProcess.Start();
                ConverterProcess.BeginOutputReadLine();
                ConverterProcess.BeginErrorReadLine();
                Process proc = ConverterProcess;
                proc.WaitForExit();
                proc.Close();
            })
            {
                IsBackground = true,
            };
            tread.Start();
            // Set on the caller's thread right after the worker starts, which locks editing
            // through OnStatusChangedCallback.
            Status = RenderStatus.Exporting;
        }
        /// <summary>
        /// Decides how a conversion ended, on the dispatcher thread. A non-zero exit code counts as
        /// an error only when no cancel was requested, and an exit code that cannot be read counts
        /// as success. A cancel always returns to Waiting with Progress 0. Otherwise the result is
        /// Complete followed by the metadata step, unless an error was found. OnExportComplete is
        /// raised in every case.
        /// </summary>
        private void ConverterProcess_Exited(object sender, EventArgs e)
        {
            bool error = false;
            Process p = sender as Process;
            if (p != null && IsCanceling == false)
            {
                try
                {
                    error = (p.ExitCode != 0);
                }
                catch
                {
                }
            }
            (Dispatcher as Dispatcher).Invoke(DispatcherPriority.Background, new Action(delegate
            {
                if (error == true)
                    Status = RenderStatus.Error;
                if (IsCanceling == true)
                {
                    Status = RenderStatus.Waiting;
                    Progress = 0;
                }
                else
                {
                    if (Status != RenderStatus.Error)
                    {
                        Status = RenderStatus.Complete;
                        GetExportedMediaFileInfo();
                    }
                }
            
                if (OnExportComplete != null)
                {
                    OnExportComplete.Invoke(this, EventArgs.Empty);
                }
            }));
        }

        /// <summary>
        /// Runs ffprobe on the saved output to get its streams and format as XML, then records the
        /// metadata. The path is rebuilt from Destination and the file name of m_saved_name.
        /// Nothing happens if ffprobe is missing or either name is empty. Calling FindEXE here also
        /// points FFpresetsdir at ffprobe's folder, which the next DoConversion resets.
        /// </summary>
        private void GetExportedMediaFileInfo()
        {
            string FFProbe_path = FindEXE("ffprobe.exe");

            string destination_name = Path.GetFileName(m_saved_name);
            string destination_folder = Destination;

            if (string.IsNullOrEmpty(destination_name) == true
                || string.IsNullOrEmpty(destination_folder) == true
                || string.IsNullOrEmpty(FFProbe_path) == true)
                return;

            string full_path = string.Format("{0}\\{1}", destination_folder, destination_name);

            string joined_args = string.Format("-v quiet -print_format xml -show_streams -show_format \"{0}\"", full_path);

            Thread t = new Thread(() =>
            {
                Process p = new Process()
                {
                    StartInfo = new ProcessStartInfo()
                    {
                        FileName = FFProbe_path,
                        Arguments = joined_args,
                        CreateNoWindow = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        UseShellExecute = false
                    }
                };
                p.Start();

                // All of stdout is read before WaitForExit, so ffprobe cannot stall on a full
                // output pipe.
                String output = p.StandardOutput.ReadToEnd();

                // Probe details are merged only when a clip entry was added first.
                if (SetClipsMetaDataToXml(m_selected_clip, m_cam_angle))
                    SetFFProbeInfoToXml(output);

                p.WaitForExit();
            });

            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// Adds one clip element to m_export_info_xml. That root is created once per task and kept,
        /// so each call adds another entry. The in and out points are formatted at the clip's own
        /// frame rate, id is "ParentId-Id", angle is stored 1-based (angle 0 gives "1"), and the
        /// local time is written as yyyy-MM-ddTHH:mm:ss. Any exception, for example from the
        /// Aliases lookup, returns false, so the probe merge and save are skipped.
        /// </summary>
        private Boolean SetClipsMetaDataToXml(Clip clip, int angle)
        {
            if (m_export_info_xml == null)
                m_export_info_xml = new XElement("export_metadata");

            try
            {
                string inpoint = TimeCodeUtilities.ConvertSecondsToString(clip.InTC, clip.FrameRate);
                string outpoint = TimeCodeUtilities.ConvertSecondsToString(clip.OutTC, clip.FrameRate);

                string clipid = string.Format("{0}-{1}", clip.ParentId, clip.Id);
                string date = XmlConvert.ToString(DateTime.Now, "yyyy-MM-dd");
                string time = XmlConvert.ToString(DateTime.Now, "HH:mm:ss");
                string date_time = string.Format("{0}T{1}", date, time);

                string tag = clip.Aliases[angle];

                m_export_info_xml.Add(new XElement("clip",
                                        new XAttribute("name", m_saved_name),
                                        new XAttribute("id", clipid),
                                        new XAttribute("in", inpoint),
                                        new XAttribute("out", outpoint),
                                        new XAttribute("duration", clip.Duration),
                                        new XAttribute("angle", (angle + 1).ToString()),
                                        new XAttribute("tag", tag),
                                        new XAttribute("date_time", date_time)));
            }
            catch
            {
                return false;
            }
            return m_export_info_xml.HasElements;
        }

        //Mux format with FFProbe XML
        private void SetFFProbeInfoToXml(String info)
        {
            if (m_export_info_xml == null)
                return;

            XElement video = new XElement("video");
            XElement audio = new XElement("audio");

            try
            {
                XElement rootElement = XElement.Parse(info);
                if (rootElement != null)
                {
                    foreach (XElement element in rootElement.Descendants())
                    {
                        if (element.Name.LocalName == "stream")
                        {
                            String codecName = (String)element.Attribute("codec_name") ?? String.Empty;
                            String codecTag = (String)element.Attribute("codec_tag") ?? String.Empty;
                            String codecType = (String)element.Attribute("codec_type") ?? String.Empty;

                            if (codecType == "video")
                            {
                                string height = (String)element.Attribute("height") ?? String.Empty;
                                string width = (String)element.Attribute("width") ?? String.Empty;

                                if (video.HasAttributes == false)
                                video.Add(new XAttribute("codec_name", codecName),
                                    new XAttribute("codec_tag", codecTag),
                                    new XAttribute("height", height),
                                    new XAttribute("width", width));
                            }
                            else if (codecType == "audio")
                            {
                                string sampleRate = (String)element.Attribute("sample_rate") ?? String.Empty;
                                string channels = (String)element.Attribute("channels") ?? String.Empty;
                                string channel_layout = (String)element.Attribute("channel_layout") ?? String.Empty;

                                if (audio.HasAttributes == false)
                                audio.Add(new XAttribute("codec_name", codecName),
                                    new XAttribute("codec_tag", codecTag),
                                    new XAttribute("sample_rate", sampleRate),
                                    new XAttribute("channels", channels),
                                    new XAttribute("channel_layout", channel_layout));
                            }
                        }
                    }
                }
            }
            catch
            {
                return;
            }

            foreach (XElement element in m_export_info_xml.Elements())
                element.Add(new XElement[] { video, audio });

            if (m_export_info_xml.HasElements == true)
                SaveExportMetaDataInfo();
        }

        /// <summary>
        /// Saves the metadata to a MetaData subfolder of the output's folder, named after the
        /// output with its extension folded into the name. For example, Out\clip.mov gives
        /// Out\MetaData\clip_mov.xml. Any exception that reaches this method is swallowed, so a
        /// failed save leaves no file and does not change Status.
        /// </summary>
        private void SaveExportMetaDataInfo()
        {
            string name;

            try
            {
                string filenoext = Path.GetFileNameWithoutExtension(m_saved_name);
                string exttokeep = Path.GetExtension(m_saved_name).Replace(".", "");

                string path = Path.GetDirectoryName(m_saved_name) + "\\MetaData";

                name = string.Format("{0}\\{1}_{2}", path, filenoext, exttokeep);

                if (Directory.Exists(path) == false)
                    Directory.CreateDirectory(path);

                (Dispatcher as Dispatcher).Invoke(DispatcherPriority.Background, new Action(delegate
                {
                    m_export_info_xml.Save(name + ".xml");
                }));
            }
            catch
            {

            }
        }

        /// <summary>
        /// Has an effect only while Exporting. For an encoder, IsCanceling is set before Kill so
        /// the exit handler sees it and returns to Waiting instead of Error. For a copy, only the
        /// flag is set; the copy stops at its next progress event.
        /// </summary>
        public void CancelConversion()
        {
            if (Status == RenderStatus.Exporting)
            {
                if (ConverterProcess != null)
                {
                    IsCanceling = true;
                    ConverterProcess.Kill();
                }
                else if (FileCopier != null)
                {
                    IsCanceling = true;
                }
            }
        }
        /// <summary>
        /// Zero until the probe parses a duration. It limits the in and out clamping and is the
        /// basis for the frame count.
        /// </summary>
        public TimeSpan m_duration = new TimeSpan(0);
        private string srcfilename;
        private string dstfilename;
        private string m_presetsdir = "";
        private string m_destfile = "";
        private string m_audioformat = "none";
        private string m_videoformat = "none";
        /// <summary>
        /// -1 until the probe finds a "tbr" rate. It is used for the output timecode and the frame
        /// count.
        /// </summary>
        private double m_framerate = -1;
        private double m_ClipHandles;
        private bool m_Progressive;
        /// <summary>
        /// Denominator for the "frame=" progress. It is set by the probe, the FrameRate setter, and
        /// DoConversion for ffmpeg and ffmbc.
        /// </summary>
        private long m_numframes = -1;
        private System.Collections.ObjectModel.ObservableCollection<object> m_RenderPresets = new System.Collections.ObjectModel.ObservableCollection<object>();
        private System.Collections.ObjectModel.ObservableCollection<string> m_RenderTargets = new System.Collections.ObjectModel.ObservableCollection<string>();
        /// <summary>
        /// Audio stream ids such as "0:1", collected by GetVideoInfo.
        /// </summary>
        private List<string> m_audioStreams = new List<string>();
        /// <summary>
        /// Clip metadata root, created on first use and kept for the life of the task.
        /// </summary>
        private XElement m_export_info_xml;
        /// <summary>
        /// Final output path after AutoIncrementUri. The metadata steps read it.
        /// </summary>
        private string m_saved_name;
        private Clip m_selected_clip;
        private double m_audiobitrate;
        private int m_resx;
        private int m_resy;
        /// <summary>
        /// Assigned on the conversion worker thread. CancelConversion kills this process.
        /// </summary>
        private Process ConverterProcess;
        /// <summary>
        /// Non-null only between the start of a copy and its completion.
        /// </summary>
        private FileCopy FileCopier;
        /// <summary>
        /// Chooses PAL or NTSC presets when filtering targets and presets.
        /// </summary>
        private bool PalSession = false;
    }
}
