/*
 * Drives one playback output of a remote player by sending it XML `playback_update`, `playlist`,
 * `playlist_update` and `playlist_record` messages, and applies the progress and media reports the
 * player sends back. Cue requests build a `ProjectPlayer` of `ItemPlayer`s, hook their seek and
 * parameter events, and hand the result to `set_project`, which sends the whole playlist. Later
 * edits go through `refresh_project`, which either sends a `playlist_update` now or defers it
 * until a progress report shows the output stopped. Incoming `heads_up_display` messages are
 * parsed into `m_progress_in` and copied on the UI dispatcher into `m_progress_out`, which feeds
 * the HUD, in and out marks and `ProjectActive`. The static `Ganged_*` methods update several
 * controllers' flags and send a single global command with `output_idx` -1 through a master name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

using FrameWork.Communication3.CLR;
using Framework.UI;

using Components.UI.Shortcuts;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Each instance serves one output: it registers its own server name for incoming messages and
    /// sends every command to `m_xml_dest_name`, tagging it with `m_id` as `output_idx`.
    /// </summary>
    public class PlaybackController : CommunicationsServerInterface, INotifyPropertyChanged
    {
        /// <summary>
        /// One shared parameter object is passed to every item's `ToXMLString`;
        /// `refresh_player_params` rewrites its thumbnail and padding fields just before any
        /// playlist XML is built.
        /// </summary>
        PlayerParams m_playerParams = new PlayerParams { OutputThumbnail = -1 };
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Read through the main model on every access with the current `m_output_no`, so it
        /// follows changes made through `OutputNum` instead of caching an output.
        /// </summary>
        public OutputModel OutputModel
        {
            get { return m_main_model.Output(m_output_no); }
        }

        public HeadsUpDisplayModel HUD
        {
            get
            {
                return OutputModel.HUD;
            }
        }

        /// <summary>
        /// Fixed at construction and sent as `output_idx` in every command, while `m_output_no` can
        /// later be changed through `OutputNum`, so the two may differ.
        /// </summary>
        readonly int m_id;
        int m_output_no;
        public string Name
        {
            get { return m_xml_dest_name; }
        }
        readonly string m_xml_dest_name;

        public int OutputNum
        {
            get { return m_output_no; }
            // An equal value returns early; otherwise the current project is first told to clear
            // its current item (id -1) for the old output number, then the number is switched.
            set
            {
                if (value == m_output_no) return;
                if (null != m_set_project)
                {
                    m_set_project.SetCurrentItem(-1, 0, m_output_no, false);
                }
                m_output_no = value;
            }
        }

        public int ID
        {
            get { return m_id; }
        }

        public PlayerParams Environment { get { return m_playerParams; } }

        MainModel m_main_model;
        ProjectPlayer m_set_project;
        bool m_b_project_active;
        /// <summary>
        /// Notifies only on a real change; `set_project` forces it false for each new project and
        /// `update_progress` sets it true once a progress report matches the project's ID.
        /// </summary>
        public bool ProjectActive
        {
            get { return m_b_project_active; }
            set
            {
                if (m_b_project_active == value) return;
                m_b_project_active = value;
                NotifyPropertyChanged("ProjectActive");
            }
        }

        /// <summary>
        /// These are static and shared by all controllers, and every constructor call resets them
        /// to 3 and 1/1, so values set before the last controller is created are overwritten.
        /// </summary>
        public static double SafeReadOffset { get; set; }
        public static int DefaultPlaySpeedNum { get; set; }
        public static int DefaultPlaySpeedDen { get; set; }

        public ProjectPlayer CurrentProject
        {
            get { return m_set_project; }
        }

        int m_output_thumb_angle = -1; // the selected angle of the thumbnail for the current clip
        public int OutputThumbAngle
        {
            get { return m_output_thumb_angle; }
            set
            {
                if (m_output_thumb_angle == value) return;
                m_output_thumb_angle = value;
                NotifyPropertyChanged("OutputThumbAngle");
            }
        }

        #region Render (Cue)
        /// <summary>
        /// While `IgnoreRenders` is true the request is dropped outright, not queued for later.
        /// </summary>
        public void RenderClip(Clip clip, int input_no)
        {
            if (!IgnoreRenders)
            {
                this.render_clip(clip, input_no);
            }
        }

        public void RenderClipAndSeek(Clip clip, int input_no, double seek_time)
        {
            if (!IgnoreRenders)
            {
                this.render_clip_seek(clip, input_no, seek_time);
            }
        }

        public void RenderPlaylist(PlaylistModel playlist)
        {
            if (!IgnoreRenders)
            {
                this.render_playlist(playlist);
            }
        }
        /// <summary>
        /// Gates only the three Render methods, including the `RenderPlaylist` call that
        /// `end_file_render` makes; file renders and project refreshes ignore it.
        /// </summary>
        public bool IgnoreRenders { get; set; }

        /// <summary>
        /// May defer the send; see `refresh_project` for when it is held back.
        /// </summary>
        public void RefreshProject()
        {
            this.refresh_project();
        }

        /// <summary>
        /// Skips the active-output and stopped test in `refresh_project`, but `update_project`
        /// still does nothing without a project or while rendering to file.
        /// </summary>
        public void UpdateProjectNow()
        {
            update_project();
        }

        public void UpdateIn()
        {
            this.update_in();
        }

        public void UpdateOut()
        {
            this.update_out();
        }
        #endregion

        #region Playback

        // a playback controller mostly mimics its output's properties, but playback controllers shouldn't have a strong link to the outputs
        private PlaybackProgress m_progress_in = new PlaybackProgress();
        /// <summary>
        /// `m_progress_in` is written by `ProcessXml` on the message side, and `update_progress`
        /// copies it here on the dispatcher; marks and the end-of-project test read only this copy.
        /// </summary>
        private PlaybackProgress m_progress_out = new PlaybackProgress();
        /// <summary>
        /// Play speed as a fraction `num`/`den`; a numerator of 0 means stopped, so `Play` replaces
        /// 0/x with 1/1.
        /// </summary>
        private int m_set_spd_num = 1, m_set_spd_den = 1;
        public void GetPlaySpeed(out int num, out int den)
        {
            num = m_set_spd_num;
            den = m_set_spd_den;
        }
        /// <summary>
        /// Only stores the speed unless playback is intended; for example, `SetPlaySpeed(2,1)`
        /// while idle is used by the next `Play(false)`, and `SetPlaySpeed(0,1)` while playing
        /// sends speed 0/1 and then clears `ShouldBePlaying`.
        /// </summary>
        public void SetPlaySpeed(int num, int den)
        {
            m_set_spd_num = num;
            m_set_spd_den = den;
            if (ShouldBePlaying)
            {
                this.do_play();
                if (0 == num) ShouldBePlaying = false;
            }
        }

        /// <summary>
        /// Returns early only when both the intent flag and the reported HUD state already say
        /// play; otherwise it resends the play command with the stored or default speed and marks
        /// playback intended.
        /// </summary>
        public void Play(bool use_default_speed)
        {
            if (ShouldBePlaying && HeadsUpDisplayModel.PBStateEnum.ePlay == HUD.PlaybackState) return;  // sometimes we double play due to how ganged play works
            if (use_default_speed)
            {
                m_set_spd_num = DefaultPlaySpeedNum;
                m_set_spd_den = DefaultPlaySpeedDen;
            }
            if (0 == m_set_spd_num) m_set_spd_num = m_set_spd_den = 1;  // don't send speed==0
            this.do_play();
            ShouldBePlaying = true;
        }

        /// <summary>
        /// Two-stage stop: while playing it sends speed 0 and resets the recue counter; when
        /// already stopped each further call recues through `do_recue`; in any other reported state
        /// nothing is sent.
        /// </summary>
        public void Stop()
        {
            if (HeadsUpDisplayModel.PBStateEnum.ePlay == HUD.PlaybackState)
            {
                this.do_stop();
                ShouldBePlaying = false;
            }
            else if (HeadsUpDisplayModel.PBStateEnum.eStop == HUD.PlaybackState)
            {
                this.do_recue();
            }
        }

        /// <summary>
        /// The jog command carries speed 0/1, so playback intent is always cleared afterwards.
        /// </summary>
        public void Jog(double delta, bool b_local_pb)
        {
            this.do_jog(delta, b_local_pb);
            ShouldBePlaying = false;
        }

        /// <summary>
        /// Ignored while a file render is running, so the recorded playlist is not moved.
        /// </summary>
        public void SeekToPlaylistItem(int idx)
        {
            if (!IsRenderingToFile)
            {
                seek_to_playlist_item(idx);
                ShouldBePlaying = false;
            }
        }

        public void SeekToPlaylistItem(int idx, bool next)
        {
            if (!IsRenderingToFile)
            {
                seek_to_playlist_item(idx, next);
                ShouldBePlaying = false;
            }
        }

        /// <summary>
        /// All preconditions (active project, stopped, active output, matching item) are checked in
        /// `do_seek`.
        /// </summary>
        public void SeekToTimecode(object currentItem, double timecode)
        {
            this.do_seek(currentItem, timecode);
        }

        public void Skip(int distance)
        {
            this.do_skip(distance);
        }

        /// <summary>
        /// Maps the direction onto a skip distance of +1 or -1.
        /// </summary>
        public void Skip(bool forward)
        {
            do_skip((forward) ? 1 : -1);
        }

        /// <summary>
        /// Does nothing when the flag is unchanged; otherwise it stores the flag on the output
        /// model and then sends that stored value to the player.
        /// </summary>
        public void SetLoop(bool b_flag)
        {
            if (GetLoop() == b_flag) return;
            OutputModel.LoopPlayback = b_flag;
            send_command_loop(OutputModel.LoopPlayback);
        }

        public bool GetLoop()
        {
            return OutputModel.LoopPlayback;
        }

        /// <summary>
        /// The intended state, set by commands sent from here, as opposed to `HUD.PlaybackState`,
        /// which reflects what the player last reported.
        /// </summary>
        public bool ShouldBePlaying { get; private set; }

        // helper state queries
        public bool IsPlaying() { return HeadsUpDisplayModel.PBStateEnum.ePlay == HUD.PlaybackState; }
        public bool IsStopped() { return HeadsUpDisplayModel.PBStateEnum.eStop == HUD.PlaybackState; }
        /// <summary>
        /// Compares raw project time and length in the same tick units that `update_progress`
        /// divides by 10,000,000, so no conversion is needed for the test.
        /// </summary>
        public bool IsStoppedAtProjectEnd() { return IsStopped() && ProjectActive && m_progress_out.m_project_time >= m_progress_out.m_project_length; }

        // hack - handling ganged playback out here
        public static void Ganged_PlaySpeed(System.Collections.Generic.IEnumerable<PlaybackController> linked, int num, int den, string master_pbc_name)
        {
            // A zero numerator means the group is stopping; every linked controller gets the same
            // speed and intent, but only one message goes out, with `output_idx` -1.
            bool b_play = 0 != num;
            foreach (PlaybackController pbc in linked)
            {
                pbc.m_set_spd_num = num;
                pbc.m_set_spd_den = den;
                pbc.ShouldBePlaying = b_play;
            }
            // send a global playback update (output_idx < 0) - use the master output as the sender
            string xml = String.Format("<playback_update output_idx=\"-1\" speed_factor_num=\"{0}\" speed_factor_den=\"{1}\" local_playback=\"0\" />",
                                        num, den);
            // The master controller's destination name is the only sender for the whole group.
            sendXML(master_pbc_name, xml);
        }

        /// <summary>
        /// Unlike `Stop`, this does not check HUD states, does not reset recue counters and never
        /// recues; it only clears intent and sends one global speed 0/1.
        /// </summary>
        public static void Ganged_Stop(System.Collections.Generic.IEnumerable<PlaybackController> linked, string master_pbc_name)
        {
            foreach (PlaybackController pbc in linked)
            {
                pbc.ShouldBePlaying = false;
            }

            // send a global playback update (output_idx < 0) - use the master output as the sender
            string xml = String.Format("<playback_update output_idx=\"-1\" speed_factor_num=\"0\" speed_factor_den=\"1\" />");
            sendXML(master_pbc_name, xml);
        }

        /// <summary>
        /// Unlike `do_jog`, the local-playback flag comes from `b_local_pb` alone, without checking
        /// `ProjectActive`; intent is cleared on every linked controller after the send.
        /// </summary>
        public static void Ganged_Jog(System.Collections.Generic.IEnumerable<PlaybackController> linked, double delta, bool b_local_pb, string master_pbc_name)
        {
            // send a global playback update (output_idx < 0) - use the master output as the sender
            string xml = String.Format("<playback_update output_idx=\"-1\" jump_delta=\"{0}\" local_playback=\"{1}\" speed_factor_num=\"0\" speed_factor_den=\"1\" />",
                                        FixedConvert.ToString(delta), (b_local_pb) ? "1" : "0");
            sendXML(master_pbc_name, xml);

            foreach (PlaybackController pbc in linked)
            {
                pbc.ShouldBePlaying = false;
            }
        }

        /// <summary>
        /// Sends one global skip of +1 or -1 and leaves every controller's `ShouldBePlaying`
        /// unchanged.
        /// </summary>
        public static void Ganged_Skip(System.Collections.Generic.IEnumerable<PlaybackController> linked, bool forward, string master_pbc_name)
        {
            string xml = String.Format("<playback_update output_idx=\"-1\" skip=\"{0}\" />", (forward) ? 1 : -1);
            sendXML(master_pbc_name, xml);
        }

        /// <summary>
        /// The message object is disposed by the using block as soon as `Send` returns.
        /// </summary>
        private static void sendXML(string dest, string xml)
        {
            using (Xml msg = new Xml(xml))
            {
                msg.Send(dest);
            }
        }

        /// <summary>
        /// Creates the server only once and registers this controller as its handler, which is how
        /// incoming messages reach `ProcessXml`; `m_app` is null when the current application is
        /// not an `App`.
        /// </summary>
        private void init(string my_xml_svr_name)
        {
            if (null == m_svr)
            {
                m_app = Application.Current as App;
                m_svr = new Server(my_xml_svr_name, this as CommunicationsServerInterface);
            }
        }
        #endregion

        #region Cue
        /// <summary>
        /// When a valid input is given, the clip is already on this output and the project is
        /// active, only the camera angle of item 0 is changed and a refresh is sent instead of a
        /// new playlist; a null clip yields an empty project, which `set_project` sends as a black
        /// segment.
        /// </summary>
        void render_clip(Clip clip, int input_no)
        {
            ProjectPlayer new_project = new ProjectPlayer();

            if (null != clip)
            {
                if (input_no >= 0 && clip.IsOnOutput(m_output_no) && ProjectActive)  // no need to reload if the same in-story clip, replay is already using the video
                {
                    m_set_project[0].UpdateCameraAngle(input_no);
                    refresh_project();
                    return;
                }
                // Event handlers are hooked on each new item so that later seeks and parameter
                // changes on it reach this controller.
                ItemPlayer item = ItemPlayer.ClassFactory(clip, input_no);
                new_project.Add(item);

                // hack - use events to handle seek and project params to get into player
                item.SeekEvent += this.SeekEventHandler;
                item.CommandParamSetEvent += this.CommandParamSetEventHandler;
            }
            set_project(new_project);
        }

        /// <summary>
        /// The clip is not null-checked here; `StartItemID` and `StartItemTimecode` become
        /// `local_seek_id` and `local_seek_time` on the playlist message, so playback cues at
        /// `seek_time` inside this item.
        /// </summary>
        void render_clip_seek(Clip clip, int input_no, double seek_time)
        {
            ProjectPlayer new_project = new ProjectPlayer();

            ItemPlayer item = ItemPlayer.ClassFactory(clip, input_no);
            new_project.Add(item);
            new_project.StartItemID = item.ID;
            new_project.StartItemTimecode = seek_time;

            // hack - use events to handle seek and project params to get into player
            set_project(new_project);
            // Handlers are attached after the playlist has been sent, so they only affect later
            // events.
            item.SeekEvent += this.SeekEventHandler;
            item.CommandParamSetEvent += this.CommandParamSetEventHandler;
        }

        /// <summary>
        /// The callbacks below make add, remove and move edits on the playlist trigger
        /// `refresh_project`; items added later get their handlers in `playlist_items_added`.
        /// </summary>
        void render_playlist(PlaylistModel playlist)
        {
            ProjectPlayerPlaylist new_project = new ProjectPlayerPlaylist(playlist);

            // hack - re-cast event handlers
            new_project.m_items_added_cb = playlist_items_added;
            new_project.m_item_removed_cb = playlist_item_removed;
            new_project.m_item_moved_cb = playlist_item_moved;

            for (int i = 0; i < playlist.Count; ++i)
            {
                ItemPlayer item = ItemPlayer.ClassFactory(playlist[i]);
                new_project.Add(item);

                // hack - use events to handle seek and project params to get into player
                item.SeekEvent += this.SeekEventHandler;
                item.CommandParamSetEvent += this.CommandParamSetEventHandler;

            }
            set_project(new_project);
        }

        /// <summary>
        /// Seeks the player to the in point of the item at `idx`; an index at or past the end is
        /// ignored.
        /// </summary>
        void seek_to_playlist_item(int idx)
        {
            if (null == m_set_project) return;
            if (idx >= m_set_project.Count) return;

            ItemPlayer item = m_set_project[idx];
            Xml seekcmd = new Xml(String.Format("<playback_update local_seek_id=\"{0}\" local_seek_time=\"{1}\" output_idx=\"{2}\" />",
                                    item.ID, FixedConvert.ToString(item.GetInPoint()), this.ID));
            seekcmd.Send(this.m_xml_dest_name);

        }
        /// <summary>
        /// With `next` true the seek goes to the item's out point instead of its in point, for
        /// example to cue the end of the previous item.
        /// </summary>
        void seek_to_playlist_item(int idx, bool next)
        {
            if (null == m_set_project) return;
            if (idx >= m_set_project.Count) return;
            double tval = 0;
            ItemPlayer item = m_set_project[idx];
            if (next) tval = item.GetOutPoint(); else tval = item.GetInPoint();
            Xml seekcmd = new Xml(String.Format("<playback_update local_seek_id=\"{0}\" local_seek_time=\"{1}\" output_idx=\"{2}\" />",
                                    item.ID, FixedConvert.ToString(tval), this.ID));
            seekcmd.Send(this.m_xml_dest_name);

        }
        #endregion

        #region Project
        /// <summary>
        /// Sends at once when this output is the one on screen or the output is stopped; otherwise
        /// it only sets `m_b_pending_update`, which `update_progress` consumes at the next stopped
        /// report.
        /// </summary>
        void refresh_project()
        {
            if (m_output_no == m_main_model.ActiveOutput || IsStopped())  // speed things up when it's onscreen or not rolling - kind of a hack but it helps a lot
            { this.update_project(); }
            else
            { m_b_pending_update = true; }
        }

        /// <summary>
        /// Builds the same segment and music body as `set_project`, but as a `playlist_update`
        /// under the existing project ID, so the player updates the loaded project instead of
        /// cueing a new one.
        /// </summary>
        void update_project()
        {
            if (null == m_set_project || IsRenderingToFile) return;

            XElement proj = new XElement("playlist_update", new XAttribute("id", m_set_project.ID), new XAttribute("output_idx", this.ID));

            // handle empty project
            if (0 == m_set_project.Count)
            {
                // The placeholder id is derived from the project ID; for example ID 5 gives -6 and
                // ID 0 gives -1, so it is negative for any non-negative project ID, and the
                // segment is 0.001 long.
                int noid = -m_set_project.ID - 1;
                proj.Add(new XElement("segment", new XAttribute("id", noid), new XAttribute("path", "black"), new XAttribute("in", "0.0"), new XAttribute("out", "0.001")));
            }
            else
            {
                refresh_player_params();
                for (int i = 0; i < m_set_project.Count; ++i)
                {
                    proj.Add(XElement.Parse(m_set_project[i].ToXMLString(m_playerParams)));
                }
            }

            // The music track is appended after all segments, and only when it serializes to a
            // non-null string.
            MusicTrackModel mtm = m_set_project.GetMusicTrack();
            if (mtm != null)
            {
                string mtmXml = mtm.ToXMLString();
                if (mtmXml != null)
                    proj.Add(XElement.Parse(mtmXml));
            }

            Xml xml = new Xml(proj.ToString());
            xml.Send(this.m_xml_dest_name);
            // Cleared only when a message was actually sent; the early return keeps a pending
            // refresh pending.
            m_b_pending_update = false;
        }

        /// <summary>
        /// Marks the in point at the item and time from the last progress report; it does nothing
        /// unless the project is active.
        /// </summary>
        void update_in()
        {
            if (!ProjectActive || null == m_set_project) return;
            m_set_project.MarkIn(m_progress_out.m_item_id, m_progress_out.m_item_time);
        }

        void update_out()
        {
            if (!ProjectActive || null == m_set_project) return;
            m_set_project.MarkOut(m_progress_out.m_item_id, m_progress_out.m_item_time);
        }

        /// <summary>
        /// Pushes the output's current loop setting to the player once the app has started.
        /// </summary>
        public void AppInitialized()
        {
            if (null != this.OutputModel)
            {
                send_command_loop(OutputModel.LoopPlayback);
            }
        }
        #endregion

        #region XML I/O
        // overriding the virtuals for the server to handle incoming data
        public override void ProcessXml(Xml p_msg)
        {
            // Messages are dispatched on the root element name, and any work that touches the UI
            // models is marshalled onto the dispatcher.
            System.Xml.Linq.XElement root = System.Xml.Linq.XElement.Parse(p_msg.GetDataString());
            if (root.Name == "heads_up_display")
            {
                m_progress_in.Update(root, m_app);
                // Only one `update_progress` is queued at a time; for example, if three reports
                // arrive before the dispatcher runs, the single queued call copies the latest
                // values from `m_progress_in`.
                if (null == m_dispatchedProgressUpdate || DispatcherOperationStatus.Pending != m_dispatchedProgressUpdate.Status)
                {
                    m_dispatchedProgressUpdate = m_app.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(this.update_progress));
                }

                // Position data is forwarded with this controller's current output number.
                if (null != root.Attribute("file_pt"))
                {
                    string pt = root.Attribute("file_pt").Value;
                    PtzController.SetRTC(pt, OutputNum);
                }

                // The presence of the pan attribute gates the branch; tilt and zoom are read
                // alongside it and passed on without triggering an action.
                if (root.Attribute("p") != null)
                {
                    double pan = (double)root.Attribute("p");
                    double tilt = (double)root.Attribute("t");
                    double zoom = (double)root.Attribute("z");
                    PtzController.SetPtzNoAction(pan, tilt, zoom, OutputNum);
                }
                return;
            }
            // Any result other than "cancelled" ends the file write on the dispatcher; a cancelled
            // result matches no later branch, so the render lock stays until `EndFileRender`.
            if (root.Name == "playlist_record")
            {
                string msg_result = (string)root.Attribute("result");
                if (msg_result != "cancelled")
                {
                    m_app.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate () { end_file_write(); }));
                    return;
                }
            }

            // Builds a map from file id to missing flag; entries with a negative or absent id are
            // skipped and a missing attribute counts as present, then items with matching IDs are
            // updated on the dispatcher.
            if (root.Name == "media_exists")
            {
                var items = root.Elements("file");
                Dictionary<int, bool> missing_states = new Dictionary<int, bool>();
                foreach (var ll in items)
                {
                    int file_id = (int?)ll.Attribute("file_id") ?? -1;
                    int missing = (int?)ll.Attribute("missing") ?? 0;
                    if (file_id >= 0)
                    {
                        missing_states.Add(file_id, missing != 0);
                    }
                }
                m_app.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                {
                    m_set_project.ForEach(x =>
                    {
                        if (missing_states.ContainsKey(x.ID))
                        {
                            x.SetMissingState(missing_states[x.ID]);
                        }
                    });
                }));
            }
        }

        /// <summary>
        /// Runs on the dispatcher; the project counts as active if it already was or if the
        /// report's project id equals the current project's ID.
        /// </summary>
        void update_progress()
        {
            m_progress_in.CopyTo(m_progress_out);

            bool show_progress = (m_progress_out.m_item_time >= 0.0);

            bool b_active = ProjectActive;
            if (!b_active && null != m_set_project)
            {
                b_active = (m_progress_out.m_project_id == m_set_project.ID);
            }

            if (!b_active)
            {
                // For an inactive project the HUD shows time and speed only, while the existing
                // project end and item label are kept; nothing is shown when the item time is
                // negative.
                if (show_progress)
                {
                    HUD.Update(m_progress_out.m_speed, m_progress_out.m_project_time / 10000000.0, HUD.ProjectEnd, m_progress_out.m_item_frame_rate, m_progress_out.m_item_time, HUD.CurrentItemLabel);
                }
                return;
            }
            // Tells the project which item, camera angle and missing state the player reports, so
            // it can track its current item for this output.
            m_set_project.SetCurrentItem(m_progress_out.m_item_id, m_progress_out.m_item_camera_angle, m_output_no, m_progress_out.m_b_media_missing);

            ProjectActive = b_active;  // make sure we know this is active
            OutputThumbAngle = m_progress_out.m_item_thumb_angle;
            HUD.PlaybackCameraAngle = m_progress_out.m_item_camera_angle;
            int offset = (int)HUD.PlaybackSpeed;

            if (show_progress)
            {
                // Raw project ticks are divided by 10,000,000 before reaching the HUD; for example
                // 25,000,000 becomes 2.5.
                double proj_time = m_progress_out.m_project_time / 10000000.0;
                double proj_len = m_progress_out.m_project_length / 10000000.0;
                HUD.Update(m_progress_out.m_speed, proj_time, proj_len, m_progress_out.m_item_frame_rate, m_progress_out.m_item_time, m_set_project.GetCurrentItemHUDLabel());
            }
            else
            {
                HUD.UpdatePlaybackSpeed(m_progress_out.m_speed);
            }

            // A refresh deferred by `refresh_project` is sent as soon as a report shows the output
            // stopped.
            if (m_b_pending_update && IsStopped())
                update_project();
        }

        #endregion

        #region Media Player Controls

        /// <summary>
        /// Padding is sent as 0.0 whenever padding is disabled in the main model, whatever value is
        /// stored there.
        /// </summary>
        void refresh_player_params()
        {
            m_playerParams.PreviewThumbnails = m_app.Settings.Feature_RecordThumbnails;
            m_playerParams.OutpointPadding = (m_main_model.OutPointPaddingEnabled)
                                            ? m_main_model.OutPointPadding : 0.0;
        }

        // sending playback commands to the RP
        private void send_command_loop(bool b_loop)
        {
            // Loop is sent as "1" or "0" for this output only.
            Xml msg = new Xml(String.Format("<playback_update output_idx=\"{0}\" loop=\"{1}\" />",
                                                ID, (b_loop) ? "1" : "0"));
            msg.Send(m_xml_dest_name);
        }

        /// <summary>
        /// Plays on the player side with the stored speed fraction; `local_playback` is always 0
        /// here.
        /// </summary>
        void do_play()
        {
            Xml cmd1 = new Xml(String.Format("<playback_update local_playback=\"0\" speed_factor_num=\"{0}\" speed_factor_den=\"{1}\" output_idx=\"{2}\" />",
                                                m_set_spd_num, m_set_spd_den, this.ID));
            cmd1.Send(this.m_xml_dest_name);
        }

        /// <summary>
        /// Resetting the counter makes the first `Stop` after this one recue the current item
        /// rather than the first item.
        /// </summary>
        void do_stop()
        {
            m_stop_recue_counter = 0;
            Xml cmd = new Xml(String.Format("<playback_update speed_factor_num=\"0\" speed_factor_den=\"1\" output_idx=\"{0}\" />",
                                                ID));
            cmd.Send(this.m_xml_dest_name);
        }

        /// <summary>
        /// Local playback is requested only when the caller asks for it and the project is active.
        /// </summary>
        void do_jog(double delta, bool b_local_pb)
        {
            Xml cmd = new Xml(String.Format("<playback_update speed_factor_num=\"0\" speed_factor_den=\"1\" jump_delta=\"{0}\" local_playback=\"{1}\" output_idx=\"{2}\" />",
                                FixedConvert.ToString(delta), ((b_local_pb && ProjectActive) ? "1" : "0"), this.ID));
            cmd.Send(this.m_xml_dest_name);
        }

        /// <summary>
        /// Seeks only in a stopped, active, non-empty project on the active output; `Single` throws
        /// when no item or more than one item wraps `currentItem`, and the catch then drops the
        /// request with nothing sent.
        /// </summary>
        void do_seek(object currentItem, double timecode)
        {
            if (!ProjectActive) return;
            if (!IsStopped()) return;  // should only be called when the timeline is stopped, since it results in a recue render
            if (0 == m_set_project.Count) return;
            try
            {
                ItemPlayer item = m_set_project.Single(x => x.WrappedObj == currentItem);

                if (OutputNum != m_main_model.ActiveOutput) return;

                Xml seekcmd = new Xml(String.Format("<playback_update local_seek_id=\"{0}\" local_seek_time=\"{1}\" output_idx=\"{2}\" />",
                                        Convert.ToString(item.ID), FixedConvert.ToString(timecode), this.ID));
                seekcmd.Send(this.m_xml_dest_name);
                return;
            }
            catch
            {
            }
        }

        void do_skip(int val)
        {
            Xml cmd = new Xml(String.Format("<playback_update output_idx=\"{0}\" skip=\"{1}\" />",
                                                ID, val));
            cmd.Send(this.m_xml_dest_name);
        }

        /// <summary>
        /// Counts recue requests since the last `do_stop`, choosing between the current item and
        /// the first item.
        /// </summary>
        int m_stop_recue_counter;
        void do_recue()
        {
            if (ProjectActive && null != m_set_project)
            {
                ItemPlayer item = null;
                // Post-increment: the first call after a stop sees 0 and recues the current item,
                // and each later call sees 1 or more and recues item 0.
                if (0 >= m_stop_recue_counter++)
                {
                    item = m_set_project.GetCurrentItem();
                }
                else
                {
                    if (m_set_project.Count > 0) item = m_set_project[0];
                }
                if (null != item)
                {
                    // hack - send "is_muted" flag on recue
                    Xml cmd = new Xml(String.Format("<playback_update local_playback=\"0\" local_seek_id=\"{0}\" local_seek_time=\"{1}\" output_idx=\"{2}\" is_muted=\"1\" />",
                                                        item.ID, FixedConvert.ToString(item.GetInPoint()), this.ID));
                    cmd.Send(this.m_xml_dest_name);
                }
            }
        }

        /// <summary>
        /// Lets the caller choose the target directly: the whole project's first item or the
        /// current item; the recue counter and `ShouldBePlaying` are not touched.
        /// </summary>
        public void Recue(bool b_project)
        {
            this.do_recue(b_project);
        }

        /// <summary>
        /// Same as the counter-based recue, but the message also sets speed 0/1, so the output is
        /// halted at the cue point.
        /// </summary>
        void do_recue(bool b_project)
        {
            if (ProjectActive && null != m_set_project)
            {
                ItemPlayer item = null;
                if (!b_project)
                {
                    item = m_set_project.GetCurrentItem();
                }
                else
                {
                    if (m_set_project.Count > 0) item = m_set_project[0];
                }
                if (null != item)
                {
                    // hack - send "is_muted" flag on recue
                    Xml cmd = new Xml(String.Format("<playback_update local_playback=\"0\" local_seek_id=\"{0}\" local_seek_time=\"{1}\" output_idx=\"{2}\" is_muted=\"1\" speed_factor_num=\"0\" speed_factor_den=\"1\" />",
                                                        item.ID, FixedConvert.ToString(item.GetInPoint()), this.ID));
                    cmd.Send(this.m_xml_dest_name);
                }
            }
        }

        #region  Record
        /// <summary>
        /// The setter also disables or enables all global shortcuts; change notifications are
        /// raised by the callers, not here.
        /// </summary>
        public bool IsRenderingToFile
        {
            get { return m_b_rendering_to_file; }
            private set
            {
                m_b_rendering_to_file = value;
                Shortcuts.GetShortcuts().IsEnabled = !m_b_rendering_to_file;
            }
        }
        bool      m_b_rendering_to_file;
        bool      m_b_pending_update;
        DispatcherOperation m_dispatchedProgressUpdate;


        string m_render_file_path;
        public void StartFileRender(PlaylistModel playlist, string path)
        {
            start_file_render(playlist, path);
        }
        public void EndFileRender(PlaylistModel playlist)
        {
            end_file_render(playlist);
        }
        /// <summary>
        /// A second call during a render is ignored; the playlist is copied item by item so that
        /// the recording is unaffected by edits to the source, and no seek or parameter handlers or
        /// playlist callbacks are attached.
        /// </summary>
        void start_file_render(PlaylistModel playlist, string path)
        {
            if (IsRenderingToFile) return;

            PlaylistModel playlist_copy = new PlaylistModel();
            // instead of doing an add range, it's preferable that the PlaylistModel protect its individual items from being added to another playlist
            foreach (PlayListItem item in playlist) playlist_copy.Add(new PlayListItem(item));
            if (playlist.MusicTrack != null) playlist_copy.MusicTrack.Copy(playlist.MusicTrack);

            ProjectPlayerPlaylist new_project = new ProjectPlayerPlaylist(playlist_copy);

            // initialize the project player
            for (int i = 0; i < playlist_copy.Count; ++i)
            {
                new_project.Add(ItemPlayer.ClassFactory(playlist_copy[i]));
            }


            // The path must be stored before `set_project`, which reads it into the `path`
            // attribute of the record message.
            m_render_file_path = path;
            IsRenderingToFile = true;
            set_project(new_project, true); // true = set up for record
            NotifyPropertyChanged("IsRenderingToFile");
        }
        /// <summary>
        /// Clears the path and recues the original playlist, which is skipped while `IgnoreRenders`
        /// is set, then unlocks the controls if they are still locked.
        /// </summary>
        void end_file_render(PlaylistModel playlist)
        {
            m_render_file_path = null;
            this.RenderPlaylist(playlist);  // recue the playlist
            if (IsRenderingToFile)  // if the recue doesn't set the RenderingToFile flag back, then unlock the controls
            {
                IsRenderingToFile = false;
                NotifyPropertyChanged("IsRenderingToFile");
            }
        }
        /// <summary>
        /// Called on the dispatcher when the player reports a finished or failed record, as opposed
        /// to a cancelled one.
        /// </summary>
        void end_file_write()
        {
            if (IsRenderingToFile)
            {
                IsRenderingToFile = false;
                NotifyPropertyChanged("IsRenderingToFile");
            }
        }
        #endregion

        #endregion
        #region Delegates

        /// <summary>
        /// Detaches the old project from the current output number, marks the new one inactive
        /// until a progress report confirms it, and sends either a `playlist` or a
        /// `playlist_record` with speed 1/1.
        /// </summary>
        private void set_project(ProjectPlayer new_project, bool record)
        {
            if (m_set_project != null)
            {
                m_set_project.Detach(m_output_no);
            }
            ProjectActive = false;
            m_set_project = new_project;
            {
                XElement proj;
                if (!record)
                {
                    proj = new XElement("playlist", new XAttribute("id", new_project.ID), new XAttribute("output_idx", this.ID));
                }
                else
                {
                    proj = new XElement("playlist_record", new XAttribute("id", new_project.ID), new XAttribute("output_idx", this.ID), new XAttribute("path", m_render_file_path),
                        new XAttribute("speed_factor_num",1), new XAttribute("speed_factor_den",1));
                }
                // A record starts rolling as soon as the message is sent, so intent is set to
                // playing; a normal cue starts idle.
                ShouldBePlaying = (record) ? true : false;
                // A `StartItemID` of 0 means no start position, so no seek attributes are added.
                if (0 != new_project.StartItemID)
                {
                    proj.SetAttributeValue("local_seek_id", new_project.StartItemID);
                    proj.SetAttributeValue("local_seek_time", new_project.StartItemTimecode);
                }

                // handle empty project
                if (0 == new_project.Count)
                {
                    int noid = -new_project.ID - 1;
                    proj.Add(new XElement("segment", new XAttribute("id", noid), new XAttribute("path", "black"), new XAttribute("in", "0.0"), new XAttribute("out", "0.001")));
                }
                else
                {
                    refresh_player_params();
                    for (int i = 0; i < new_project.Count; ++i)
                    {
                        proj.Add(XElement.Parse(new_project[i].ToXMLString(m_playerParams)));
                    }
                }
                
                MusicTrackModel mtm = new_project.GetMusicTrack();
                if (mtm != null)
                {
                    string mtmXml = mtm.ToXMLString();
                    if (mtmXml != null)
                        proj.Add(XElement.Parse(mtmXml));
                }

                Xml xml = new Xml(proj.ToString());
                xml.Send(this.m_xml_dest_name);
            }
        }

        private void set_project(ProjectPlayer new_project)
        {
            set_project(new_project, false);
        }
        /// <summary>
        /// Hooks the new items' events so that seeks and parameter edits on them work, then
        /// refreshes the player's copy.
        /// </summary>
        void playlist_items_added(List<ItemPlayer> items)
        {
            for (int i = 0; i < items.Count; ++i)
            {
                items[i].SeekEvent += this.SeekEventHandler;
                items[i].CommandParamSetEvent += this.CommandParamSetEventHandler;
            }
            refresh_project();
        }
        void playlist_item_removed(int idx, int count)
        {
            refresh_project();
        }
        void playlist_item_moved(int item_id, int from_idx, int to_idx)
        {
            refresh_project();
        }
        /// <summary>
        /// Same rules as `do_seek`: only an active, stopped project on the on-screen output is
        /// seeked; other events are dropped.
        /// </summary>
        void SeekEventHandler(object sender, SeekEventArgs e)
        {
            if (!ProjectActive) return;
            if (!IsStopped()) return;  // should only be called when the timeline is stopped, since it results in a recue render
            if (OutputNum != m_main_model.ActiveOutput) return;
            Xml seekcmd = new Xml(String.Format("<playback_update local_seek_id=\"{0}\" local_seek_time=\"{1}\" output_idx=\"{2}\" />",
                                    Convert.ToString(e.ItemID), FixedConvert.ToString(e.Tyme), this.ID));
            seekcmd.Send(this.m_xml_dest_name);
        }
        /// <summary>
        /// Any parameter change on an item resends the project through `refresh_project`.
        /// </summary>
        void CommandParamSetEventHandler(object sender, CommandParamSetEventArgs e)
        {
            refresh_project();
        }
        #endregion

        Server m_svr;
        App m_app;

        /// <summary>
        /// The output number serves as both the fixed ID and the initial output, and the server
        /// listens on "UI|preview|{id}:command".
        /// </summary>
        public PlaybackController(int output_no, string xml_dest_name, MainModel main_model)
        {
            DefaultPlaySpeedDen = DefaultPlaySpeedNum = 1;
            SafeReadOffset = 3;
            m_id = m_output_no = output_no;
            m_xml_dest_name = xml_dest_name;
            m_main_model = main_model;

            init(String.Format("UI|preview|{0}:command", m_id));
        }
    }

    #region events

    /// <summary>
    /// Carries the item id and time that `SeekEventHandler` sends as `local_seek_id` and
    /// `local_seek_time`.
    /// </summary>
    public class SeekEventArgs : EventArgs
    {
        private readonly int m_item_id;
        private readonly double m_tyme;
        public SeekEventArgs(int item_id, double tyme)
        {
            m_item_id = item_id;
            m_tyme = tyme;
        }
        public int ItemID { get { return m_item_id; } }
        public double Tyme { get { return m_tyme; } }
    }

    public class CommandParamSetEventArgs : EventArgs
    {
        private readonly int m_item_id;
        public CommandParamSetEventArgs(int item_id)
        {
            m_item_id = item_id;
        }
        public int ItemID { get { return m_item_id; } }
    }
    #endregion

    /// <summary>
    /// Per-output settings passed into each item's XML; the controller starts `OutputThumbnail` at
    /// -1 and refreshes the other two fields before each send.
    /// </summary>
    public class PlayerParams
    {
        public double OutpointPadding { get; set; }
        public bool PreviewThumbnails { get; set; }
        public int OutputThumbnail { get; set; }
    }
}
