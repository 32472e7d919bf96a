/*
 * Exports clips from old recording sessions and then deletes those sessions, reporting progress in
 * a WPF window. The constructor finds the session roots on each drive and creates a named system
 * mutex. StartCleanup checks the settings, selects sessions by age and exclusion marker, and
 * starts a background STA thread that runs CleanProc. For each session, CleanProc transcodes
 * clip-list and playlist ranges into an export folder for that session and copies its tags file.
 * It deletes the session and its recording folders only when no extraction failed and no cancel is
 * pending. The worker updates the UI through Dispatcher.Invoke and polls a shared cancel flag,
 * which the Cancel button or a close attempt sets; FinishCleanup releases the mutex and lets the
 * window close.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Threading;

using Framework.UI;
using Framework.UI.Admin;
using Framework.Publishing;
using Components.UI.WindowedControls;

namespace PrisaDex.SessionCleanup
{
    public partial class ProgressWindow : Window
    {
        /// <summary>
        /// Number of days a session must exceed to be cleaned. The initial -1 makes StartCleanup
        /// refuse to run, and 0 selects every eligible session whatever its age.
        /// </summary>
        private int m_session_age_limit = -1;
        /// <summary>
        /// When true, only clips with a non-empty name that does not begin with "Started Recording
        /// " are counted and exported.
        /// </summary>
        private bool m_export_only_named_clips = false;
        /// <summary>
        /// Export destination. The constructor ensures it ends with a directory separator, and
        /// CleanProc creates one subfolder per session beneath it.
        /// </summary>
        private string m_export_root = "";

        private FileCopy m_filecopy = null;
        /// <summary>
        /// Session folder roots, one for each drive where the configured Sessions path exists. If
        /// the list is empty, StartCleanup reports the session folders as inaccessible.
        /// </summary>
        private List<string> m_session_root_list = null;
        /// <summary>
        /// Set on the UI thread by the Cancel button or a close attempt. The worker reads it
        /// between clips, inside transcoder callbacks and in the copy-progress handler.
        /// </summary>
        private bool m_request_cancel = false;
        /// <summary>
        /// Export folder for the session being processed. CleanProc chooses it, and both Extract
        /// methods read it when they build destination paths.
        /// </summary>
        private string m_export_session_root = "";
        /// <summary>
        /// Amount added to each raw progress value so that successive items build up on one bar.
        /// CleanProc resets it to 0 for each session, and it rises by 100 each time an item reports
        /// exactly 100.
        /// </summary>
        private double m_session_progress_offset = 0;
        /// <summary>
        /// Reader for the current session. GetSourceFilename uses it for drive lookup, the session
        /// name and the filename format, so it must be set before extraction starts.
        /// </summary>
        private ShowReader m_session_show = null;

        /// <summary>
        /// Named system-wide mutex, created as already owned. m_mutex_acquired receives the
        /// createdNew result, so it is true only when this process created the mutex and false if
        /// that name already existed.
        /// </summary>
        private Mutex m_protection_mutex = null;
        private bool m_mutex_acquired = false;

        /// <summary>
        /// Becomes true only in FinishCleanup. Until then the Closing handler refuses every close
        /// request and turns it into a cancel.
        /// </summary>
        private bool m_cleanup_done = false;

        private ConfigPaths m_config_paths = null;

        /// <summary>
        /// Reports whether the constructor created the named mutex. It becomes false again once
        /// FinishCleanup releases the mutex.
        /// </summary>
        public bool IsSafeToClean
        {
            get { return m_mutex_acquired; }
        }

        public ProgressWindow(int session_age_limit, bool export_named_clips, string destination)
        {
            // When no product configuration loads, default relative Sessions and Clips paths are
            // used instead. They are later combined with drive roots.
            m_config_paths = ConfigPaths.LoadProductConfigPaths();
            if (m_config_paths ==  null)
            {
                m_config_paths = new ConfigPaths("3PLAY\\Sessions\\", "Media\\Clips\\");
            }

            // Ownership belongs to the thread that builds the window. FinishCleanup runs on that
            // same thread through the dispatcher, which is where the mutex is released.
            m_protection_mutex = new Mutex(true, "Global\\3PlaySessionCleanup", out m_mutex_acquired);

            m_session_age_limit = session_age_limit;
            m_export_only_named_clips = export_named_clips;
            m_export_root = destination;
            // The trailing separator keeps the root consistent whether or not the caller supplied
            // one.
            if (!m_export_root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                m_export_root += System.IO.Path.DirectorySeparatorChar;

            m_session_root_list = new List<string>();

            m_filecopy = new FileCopy();

            // Each drive is checked for the Sessions folder. For a drive named "D:\" with the
            // default paths, this tests "D:\3PLAY\Sessions\".
            DriveList System_drives = new DriveList();
            foreach (NTDriveInfo drive in System_drives.Drives)
            {
                string root_check = System.IO.Path.Combine(drive.Name, m_config_paths.Sessions);
                if (System.IO.Directory.Exists(root_check))
                {
                    m_session_root_list.Add(root_check);
                }
            }

            InitializeComponent();

            // Registered after InitializeComponent so that every close attempt from then on goes
            // through the cancel logic.
            this.Closing += ProgressWindow_Closing;
        }

        /// <summary>
        /// While the worker runs, closing is refused and turned into a cancel request. The window
        /// closes only after CleanProc has called FinishCleanup and then Close.
        /// </summary>
        private void ProgressWindow_Closing(object? sender, CancelEventArgs e)
        {
            if (!m_cleanup_done)
            {
                e.Cancel = true;
                m_request_cancel = true;
                CancelButton.Content = "Canceling...";
            }
        }

        /// <summary>
        /// Releases the mutex only if this instance created it, then disposes it. It also sets
        /// m_cleanup_done so the Closing handler stops refusing to close; it is safe to call twice
        /// because the field is cleared.
        /// </summary>
        public void FinishCleanup()
        {
            if (m_protection_mutex != null)
            {
                if (m_mutex_acquired)
                {
                    m_protection_mutex.ReleaseMutex();
                    m_mutex_acquired = false;
                }

                m_protection_mutex.Close();
                m_protection_mutex = null;
            }

            m_cleanup_done = true;
        }

        /// <summary>
        /// Status line shown in the window. The worker writes it only through the dispatcher.
        /// </summary>
        public string SessionName
        {
            get { return (string)GetValue(SessionNameProperty); }
            set { SetValue(SessionNameProperty, value); }
        }
        public static readonly DependencyProperty SessionNameProperty = DependencyProperty.RegisterAttached("SessionName", typeof(string), typeof(ProgressWindow), new UIPropertyMetadata(""));

        /// <summary>
        /// The setter stores the offset plus the raw per-item value, so the getter returns the
        /// accumulated total rather than the value last assigned. Example: with one clip finished
        /// the offset is 100, so a second clip reporting 40 shows 140 against a Maximum of 200.
        /// </summary>
        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set
            {
                SetValue(ProgressProperty, m_session_progress_offset + value);
                // Only an exact 100 advances the offset, and each such report advances it by
                // another 100.
                if (value == 100)
                {
                    m_session_progress_offset += 100;
                }
            }
        }
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.RegisterAttached("Progress", typeof(double), typeof(ProgressWindow), new UIPropertyMetadata(0.0));

        /// <summary>
        /// Returns false without starting anything if the age limit is negative, no session roots
        /// were found, or no session qualifies. Only the first two cases show a dialog. True means
        /// the worker has started, not that cleanup has finished.
        /// </summary>
        public bool StartCleanup()
        {
            if (m_session_age_limit < 0)
            {
                DisplayWarningDialogNoCancel bad_param_dialog = new DisplayWarningDialogNoCancel("Parameter Error", "Session Age Limit parameter invalid!");
                DialogModel.OpenDialog(bad_param_dialog, this);
                return false;
            }

            if (m_session_root_list.Count == 0)
            {
                DisplayWarningDialogNoCancel bad_param_dialog = new DisplayWarningDialogNoCancel("Parameter Error", "Session folders not accessible!");
                DialogModel.OpenDialog(bad_param_dialog, this);
                return false;
            }

            // The export root is created before sessions are gathered, so it exists even when
            // nothing qualifies.
            if (!Directory.Exists(m_export_root))
            {
                Directory.CreateDirectory(m_export_root);
            }

            List<string> sessions_to_clean = GatherSessions();
            if (sessions_to_clean.Count == 0)
            {
                return false;
            }

            // The FileCopy handlers are attached only on the path where the worker actually
            // starts.
            m_filecopy.CopyProgress += CopyProgressEvent;
            m_filecopy.FileCopyCompleted += CopyCompleteEvent;
            m_filecopy.DeleteProgress += DeleteProgressEvent;
            m_filecopy.FileDeleteCompleted += DeleteCompleteEvent;

            // The apartment state must be set before Start. As a background thread, the worker
            // does not keep the process alive by itself.
            Thread worker = new Thread(() => CleanProc(sessions_to_clean));
            worker.SetApartmentState(ApartmentState.STA);
            worker.IsBackground = true;
            worker.Start();

            return true;
        }

        /// <summary>
        /// Checks only the immediate subfolders of each root, in root order and then directory
        /// listing order.
        /// </summary>
        List<string> GatherSessions()
        {
            List<string> session_list = new List<string>();
            foreach (string session_root in m_session_root_list)
            {
                foreach (string session in Directory.GetDirectories(session_root))
                {
                    if (IsSessionCleanable(session))
                    {
                        session_list.Add(session);
                    }
                }
            }

            return session_list;
        }

        /// <summary>
        /// A folder qualifies only if it holds a file named after the folder with a ".Session"
        /// extension. That file must have at least 300 characters, no exclude_from_cleanup="true"
        /// marker, and an age beyond the limit. Any exception, such as a malformed date, gives
        /// false.
        /// </summary>
        bool IsSessionCleanable(string session_path)
        {
            try
            {
                string session_filepath = System.IO.Path.Combine(session_path, System.IO.Path.GetFileName(session_path) + ".Session");
                if (!File.Exists(session_filepath))
                {
                    return false;
                }

                string session_file_data = System.IO.File.ReadAllText(session_filepath);
                if (session_file_data.Length < 300)
                {
                    return false;
                }
                if (session_file_data.Contains("exclude_from_cleanup=\"true\""))
                {
                    return false;
                }

                // An age limit of 0 skips all date checks.
                if (m_session_age_limit == 0)
                {
                    return true;
                }

                DateTime session_date;
                if (session_file_data.Contains("session_write_date="))
                {
                    // The +20 skips the 19 characters of session_write_date= plus the one
                    // character after them. The next 8 characters are parsed as yyyyMMdd.
                    int datestring_index = session_file_data.IndexOf("session_write_date=") + 20;
                    string datestring = session_file_data.Substring(datestring_index, 8);
                    session_date = new DateTime(int.Parse(datestring.Substring(0, 4)), int.Parse(datestring.Substring(4, 2)), int.Parse(datestring.Substring(6, 2)));
                    // The parsed date is midnight and TotalDays includes the time of day. The
                    // comparison is strict, so a session exactly at the limit is kept.
                    if ((DateTime.Now - session_date).TotalDays > m_session_age_limit)
                    {
                        return true;
                    }
                    return false;
                }

                // With no date embedded in the file, the last write time of the .Session file
                // itself is used.
                session_date = Directory.GetLastWriteTime(session_filepath);
                if ((DateTime.Now - session_date).TotalDays > m_session_age_limit)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("IsSessionCleanable: " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Each invalid filename character becomes an underscore, so on Windows "A:B?" becomes
        /// "A_B_". Callers add the folder separator outside this call, so only the file name is
        /// changed.
        /// </summary>
        string SanitizeName(string name)
        {
            return string.Join("_", name.Split(System.IO.Path.GetInvalidFileNameChars()));
        }

        (int count, List<ClipListReader> clip_list) GatherClipLists(string session)
        {
            // Counts each alias that the export filter accepts across every ClipList* file in the
            // session folder, and leaves out lists with none. The total sets the progress bar size
            // at 100 units per alias.
            List<ClipListReader> clips_list = new List<ClipListReader>();
            int total_clip_count = 0;
            foreach (string cl_path in Directory.GetFiles(session, "ClipList*"))
            {
                int clip_count = 0;
                ClipListReader cl_reader = new ClipListReader(cl_path);
                foreach (ClipDetails clip in cl_reader.Clips)
                {
                    foreach (string alias in clip.AliasList)
                    {
                        if (!m_export_only_named_clips || (alias.Length > 0 && !alias.StartsWith("Started Recording ")))
                        {
                            clip_count++;
                        }
                    }
                }

                if (clip_count > 0)
                {
                    clips_list.Add(cl_reader);
                    total_clip_count += clip_count;
                }
            }

            return (total_clip_count, clips_list);
        }

        /// <summary>
        /// Works out where a clip's media lives. It returns an empty string when it cannot;
        /// File.Exists is false for that, so callers skip the clip.
        /// </summary>
        string GetSourceFilename(int track_num, int input, string file_path, string session)
        {
            if (track_num == -1)
            {
                // playlist or externally added

                if (file_path == null || file_path.Length < 2)
                {
                    return string.Empty;
                }

                // For a "*0*" path, the media is rebuilt under the session's own drive.
                // session.Substring(0, 3) is a root such as "D:\", followed by the Clips path, the
                // session name and the relative remainder.
                if (file_path.StartsWith("?"))
                {
                    // includes ?drive_label?path/filename format. drive label is the volume name (a cached entry)

                    int drive_terminate = file_path.IndexOf('?', 1);
                    // drive_terminate is -1 when there is no second '?', and below 8 when the
                    // label is shorter than seven characters; both are rejected. Example: in
                    // "?MYDRIVE1?clips/a.mov" the second '?' is at 9, giving label MYDRIVE1 and
                    // path clips/a.mov.
                    if (drive_terminate < 8)
                    {
                        return string.Empty;
                    }
                    string drive_label = file_path.Substring(1, drive_terminate - 1);
                    NTDriveInfo drive = m_session_show.RecordingDrive(drive_label);
                    if (drive == null)
                    {
                        return string.Empty;
                    }
                    return System.IO.Path.Combine(drive.Name, file_path.Substring(drive_terminate + 1));
                }
                else if (file_path.StartsWith("*0*"))
                {
                    // includes *0*/relative_clip_path/clip_file format
                    return System.IO.Path.Combine(session.Substring(0, 3), m_config_paths.MediaClips, m_session_show.SessionName, file_path.Substring(3).TrimStart('/', '\\'));
                }
            }
            else
            {
                // normal recorded and imported clip
                NTDriveInfo drive = m_session_show.RecordingDrive(input);
                if (drive == null)
                {
                    return string.Empty;
                }

                // session.Substring(3) drops the three-character root. So session
                // D:\3PLAY\Sessions\Show on recording drive E:\ maps to E:\3PLAY\Sessions\Show,
                // plus FilenameFormat filled with the input and then the track.
                return System.IO.Path.Combine(drive.Name, session.Substring(3), string.Format(m_session_show.FilenameFormat, input, track_num));
            }

            // Reached for track -1 paths that start with neither "?" nor "*0*".
            return string.Empty;
        }

        /// <summary>
        /// Transcodes every accepted alias of every clip into the Cliplists subfolder. Returns true
        /// if the walk finishes and false on cancel or transcoder failure, except that a failure
        /// while a cancel is pending returns true. Missing sources and short ranges are skipped
        /// without counting as failures, but their 100 progress units are never added.
        /// </summary>
        bool ExtractFromCliplist(ClipListReader cl_reader, string session)
        {
            foreach (ClipDetails c in cl_reader.Clips)
            {
                if (m_request_cancel)
                {
                    return false;
                }

                //extract clip
                int alias_num = 0;
                foreach (string alias in c.AliasList)
                {
                    if (m_request_cancel)
                    {
                        return false;
                    }

                    // The counter advances before the filter, so numbering is 1-based over all
                    // aliases. The same number is passed to GetSourceFilename as the input.
                    alias_num++;

                    // skip unnamed clips if only exporting named clips
                    if (!m_export_only_named_clips || (alias.Length > 0 && !alias.StartsWith("Started Recording ")))
                    {
                        string source_filename = GetSourceFilename(c.TrackNum, alias_num, c.FilePath, session);
                        if (File.Exists(source_filename))
                        {
                            (int inFrame, int outFrame) = c.GetInOutFrames(source_filename);

                            // The range must span more than two frames. For example, in 10 and out
                            // 12 is skipped, while in 10 and out 13 is transcoded.
                            if (inFrame < outFrame - 2)
                            {
                                // Example: list CL1, clip 7, alias 2 named "Goal/Replay" gives
                                // Cliplists\CL1-7-2-Goal_Replay.mov under the session's export
                                // folder.
                                string destination_filepath = System.IO.Path.Combine(m_export_session_root, "Cliplists" + System.IO.Path.DirectorySeparatorChar + SanitizeName(string.Format("{0}-{1}-{2}-{3}.mov", cl_reader.ListName, c.ClipID, alias_num, alias.Length == 0 ? "Unnamed" : alias)));

                                // make sure destination directory exists
                                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(destination_filepath));

                                Transcoder transcoder = new Transcoder();
                                if (!transcoder.Start
                                    (
                                        string.Format("\"{0}\" \"{1}\" -in {2} -out {3}", source_filename, destination_filepath, inFrame, outFrame),
                                        (progress) =>
                                        {
                                            // The transcoder callback runs off the UI thread, so
                                            // Progress is set through the dispatcher, and each
                                            // callback is where a pending cancel stops the
                                            // transcoder.
                                            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                            {
                                                Progress = progress;
                                            }));

                                            if (m_request_cancel)
                                            {
                                                transcoder.Stop();
                                            }
                                        }
                                    ))
                                {
                                    //Error during transcode
                                    System.Diagnostics.Trace.WriteLine("ExtractFromCliplist: Transcoder Failure");
                                    // On failure the method returns whether a cancel was pending.
                                    // CleanProc's later m_request_cancel checks then send the
                                    // session to the cancel branch.
                                    return m_request_cancel;
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }

        (int count, List<PlayListReader> playlist_list) GatherPlaylists(string session)
        {
            // Same counting as for clip lists, applied to the items in each Playlist* file. Lists
            // with no accepted item are dropped.
            List<PlayListReader> playlist_list = new List<PlayListReader>();
            int total_clip_count = 0;
            foreach (string pl_path in Directory.GetFiles(session, "Playlist*"))
            {
                int clip_count = 0;
                PlayListReader pl_reader = new PlayListReader(pl_path);
                foreach (PlayListClip c in pl_reader.Items)
                {
                    // skip unnamed clips if only exporting named clips
                    if (!m_export_only_named_clips || (c.Name.Length > 0 && !c.Name.StartsWith("Started Recording ")))
                    {
                        clip_count++;
                    }
                }

                if (clip_count > 0)
                {
                    playlist_list.Add(pl_reader);
                    total_clip_count += clip_count;
                }
            }

            return (total_clip_count, playlist_list);
        }

        /// <summary>
        /// Differs from the clip-list version in three ways: it accepts any range where in is below
        /// out, it names files by ItemID and InputNum, and in named-only mode it also skips null
        /// names.
        /// </summary>
        bool ExtractFromPlaylist(PlayListReader pl_reader, string session)
        {
            foreach (PlayListClip c in pl_reader.Items)
            {
                if (m_request_cancel)
                {
                    return false;
                }

                // skip unnamed clips if only exporting named clips
                if (m_export_only_named_clips && (c.Name == null || c.Name.Length == 0 || c.Name.StartsWith("Started Recording ")))
                {
                    continue;
                }

                string source_filename = GetSourceFilename(c.TrackNum, c.InputNum, c.FilePath, session);
                if (File.Exists(source_filename))
                {
                    (int inFrame, int outFrame) = c.GetInOutFrames(source_filename);
                    if (inFrame < outFrame)
                    {
                        string destination_filepath = System.IO.Path.Combine(m_export_session_root, "Playlists" + System.IO.Path.DirectorySeparatorChar + SanitizeName(string.Format("{0}-{1}-{2}-{3}.mov", pl_reader.ListName, c.ItemID, c.InputNum, c.Name.Length == 0 ? "Unnamed" : c.Name)));

                        // make sure destination directory exists
                        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(destination_filepath));

                        Transcoder transcoder = new Transcoder();
                        if (!transcoder.Start
                            (
                                string.Format("\"{0}\" \"{1}\" -in {2} -out {3}", source_filename, destination_filepath, inFrame, outFrame),
                                (progress) =>
                                {
                                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                    {
                                        Progress = progress;
                                    }));

                                    if (m_request_cancel)
                                    {
                                        transcoder.Stop();
                                    }
                                }
                            ))
                        {
                            //Error during transcode
                            System.Diagnostics.Trace.WriteLine("ExtractFromPlaylist: Transcoder Failure");
                            return m_request_cancel;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Runs on the worker thread and touches the UI only through synchronous Dispatcher.Invoke.
        /// For each session it exports clip lists, the tags file and then playlists. It then either
        /// deletes the session or removes the partial export.
        /// </summary>
        void CleanProc(List<string> sessions)
        {
            int error_count = 0;
            int current_session_index = 1;
            foreach (string session in sessions)
            {
                m_session_progress_offset = 0;

                m_session_show = new ShowReader(session);

                // Invoke waits until the UI has run this, so the index is read before the
                // increment below. The first session therefore shows (1/N).
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    Progress = 0;
                    SessionName = string.Format("Cleaning Session ({0}/{1}): {2}", current_session_index, sessions.Count, m_session_show.SessionName);
                }));

                //determine export session_root based on session name

                current_session_index++;

                // When the folder already exists, the smallest free " (n)" suffix is added. If
                // "Show" and "Show (1)" both exist, "Show (2)" is used.
                m_export_session_root = System.IO.Path.Combine(m_export_root, m_session_show.SessionName);
                if (Directory.Exists(m_export_session_root))
                {
                    string duplicate_suffix = " ({0})";
                    int suffix_num = 1;
                    while (Directory.Exists(m_export_session_root + string.Format(duplicate_suffix, suffix_num)))
                    {
                        suffix_num++;
                    }

                    m_export_session_root = m_export_session_root + string.Format(duplicate_suffix, suffix_num);
                }

                (int clip_count, List<ClipListReader> clip_list) = GatherClipLists(session);
                (int pl_clip_count, List<PlayListReader> playlist_list) = GatherPlaylists(session);

                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    // Allows 100 units for each counted clip and playlist item. This matches the
                    // per-item offset step in Progress.
                    CopyProgressbar.Maximum = (clip_count + pl_clip_count) * 100;
                }));

                // True here means proceed. A session with no accepted clip lists starts as
                // successful; one with lists stays false unless extraction below runs to
                // completion.
                bool abort_cleanup = clip_list.Count == 0;

                // When MaxRecordingInput is not positive, extraction is skipped. A session with
                // clip lists then fails, and one without them proceeds.
                if (m_session_show.MaxRecordingInput > 0)
                {
                    foreach (ClipListReader cl_reader in clip_list)
                    {
                        // Stops at the first list that returns false.
                        abort_cleanup = ExtractFromCliplist(cl_reader, session);
                        if (!abort_cleanup)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine("Error: MaxRecordingInput == 0");
                }

                try
                {
                    // Any copy failure here is only traced and does not fail the session.
                    if (File.Exists(System.IO.Path.Combine(session, "TagsList.csv")))
                    {
                        Directory.CreateDirectory(m_export_session_root);
                        // The folder is created here because no export may have created it yet.
                        // File.Copy does not overwrite, and any failure is only traced.
                        File.Copy(System.IO.Path.Combine(session, "TagsList.csv"), System.IO.Path.Combine(m_export_session_root, "TagsList.csv"));
                    }
                }
                catch
                {
                    System.Diagnostics.Trace.WriteLine("CleanProc: TagsList not copied");
                }

                // Playlists are exported only after clip lists succeeded with no cancel pending.
                // With no playlists, the earlier result stands.
                if (abort_cleanup && !m_request_cancel)
                {
                    foreach (PlayListReader playlist in playlist_list)
                    {
                        abort_cleanup = ExtractFromPlaylist(playlist, session);
                        if (!abort_cleanup)
                        {
                            break;
                        }
                    }
                }

                if (abort_cleanup && !m_request_cancel)
                {
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                    {
                        SessionName = "Removing Cleaned Session: " + m_session_show.SessionName;
                    }));

                    // Inputs are numbered 1 to MaxRecordingInput. Inputs whose recording drive
                    // is not present are skipped.
                    for (int i = 1; i <= m_session_show.MaxRecordingInput; i++)
                    {
                        NTDriveInfo recording_drive = m_session_show.RecordingDrive(i);
                        // A missing drive gives an empty path, which Directory.Exists rejects. The
                        // session folder is removed on the first pass, and with MaxRecordingInput
                        // of 0 the loop never runs, so nothing is deleted.
                        string deletefolder = recording_drive == null ? string.Empty : System.IO.Path.Combine(recording_drive.Name, session.Substring(3));
                        if (Directory.Exists(deletefolder))
                        {
                            Directory.Delete(deletefolder, true);
                        }

                        if (Directory.Exists(session))
                        {
                            Directory.Delete(session, true);
                        }
                    }
                }
                else
                {
                    // Starts true so that a canceled run stops after this session.
                    bool auto_exit = true;
                    System.Threading.EventWaitHandle wait_handle = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.ManualReset);
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                    {
                        if (!m_request_cancel)
                        {
                            SessionName = "Error Cleaning Session...";
                            WarningDialogModel warning = (WarningDialogModel)DialogModel.OpenDialog(new WarningDialogModel("Warning", "An error took place cleaning " + m_session_show.SessionName, "Continue", Visibility.Visible), this);
                            // A true result from Continue clears auto_exit, so the remaining
                            // sessions are processed. Any other result stops the loop.
                            auto_exit = !warning.DialogResult.GetValueOrDefault();
                        } else
                        {
                            SessionName = "Cleanup Canceled...";
                        }

                        wait_handle.Set();
                    }));

                    // The partial export for a failed or canceled session is removed, and its
                    // source session is left in place.
                    if (Directory.Exists(m_export_session_root))
                    {
                        Directory.Delete(m_export_session_root, true);
                    }

                    // Block thread from calling CLeanProc on the next session until user is done handling error dialog
                    wait_handle.WaitOne();


                    //bail if error dialog is cancelled
                    error_count++;
                    // error_count has already counted this session, so the final status reports
                    // errors even when the loop continues.
                    if (auto_exit)
                    {
                        break;
                    }
                }
            }

            // The final summary is shown only when the run was not canceled.
            if (!m_request_cancel)
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    SessionName = "Cleanup Completed " + (error_count == 0 ? "Successfully" : "With Errors");
                }));
            }
            // The pause keeps the final status visible before the window goes away.
            Thread.Sleep(2000);
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                // FinishCleanup must run before Close because it sets m_cleanup_done; without
                // that, the Closing handler would refuse the close. With no Owner, the whole
                // application shuts down instead.
                FinishCleanup();

                if (this.Owner == null)
                {
                    System.Windows.Application.Current.Shutdown();
                }
                else
                {
                    this.Close();
                }
            }));
        }

        /// <summary>
        /// The value is multiplied by 100 before it goes through Progress, so 0.25 shows as 25 plus
        /// the offset. Setting pbCancel on the sending FileCopy passes on a pending cancel, and
        /// senders of other types are ignored.
        /// </summary>
        private void CopyProgressEvent(object sender, FileCopy.CopyProgressEventArgs e)
        {
            if (sender is not FileCopy copier)
            {
                return;
            }

            double progress = Convert.ToDouble(e.percentage) * 100;

            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                Progress = progress;
            }));

            if (m_request_cancel)
            {
                copier.pbCancel = 1;
            }
        }

        /// <summary>
        /// Uses the same scaling as copy progress but has no cancel handling.
        /// </summary>
        private void DeleteProgressEvent(object sender, FileCopy.DeleteProgressEventArgs e)
        {
            double progress = Convert.ToDouble(e.percentage) * 100;

            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                Progress = progress;
            }));
        }

        /// <summary>
        /// After a successful copy, resets the display to the current offset and clears the status
        /// text. A failed copy leaves both unchanged.
        /// </summary>
        void CopyCompleteEvent(object? sender, FileCopy.FileCopyCompletedEventArgs e)
        {
            if (e.Successful)
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    Progress = 0;
                    SessionName = "";
                }));
            }
        }

        void DeleteCompleteEvent(object sender, FileCopy.FileDeleteCompletedEventArgs e)
        {
            // do nothing for now
        }

        /// <summary>
        /// Only sets the flag. The worker notices it at its next check, and the window stays open
        /// until CleanProc finishes.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            m_request_cancel = true;
            CancelButton.Content = "Canceling...";
        }
    }
}
