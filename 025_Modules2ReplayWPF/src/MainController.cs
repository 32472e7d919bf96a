/*
 * Links the replay UI model to the external processes it talks to over XML messages. The
 * constructor builds one PlaybackController per output, along with the tee, switcher, mixer,
 * timecode, music and still-capture helpers, and subscribes to model property changes; those
 * handlers mirror state into shortcut states and outgoing XML commands. ProcessXml handles
 * messages arriving through the server that Init creates: recording events, refresh, exit, and a
 * single config message that loads shortcuts, directories and output settings and then creates the
 * Surface. Setting IsInitialized to true builds the AMP server and the per-output air-send
 * helpers. A take runs in two steps: PushToProgram records the pending output in
 * m_outputNumPushedToProgram, and PushToProgramComplete swaps controllers and per-output model
 * state, then clears it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.ComponentModel;
using System.Windows;
using FrameWork.Communication3.CLR;
using FrameWork.Data.Launcher;
using FrameWork.Win32Utilities;
using System.Windows.Threading;
using FrameWork.Data.Switcher;
using DocumentFormat.OpenXml.Drawing;
using Google.ProtocolBuffers;
using System.Xml;
using System.Drawing.Printing;
using FrameWork.Display.CLR;
using Components.UI.Ext;
using System.ComponentModel.Design;
using Framework.UI.Video.Playback;
using Framework.UI.Video;
using Components.UI.Shortcuts;
using Framework.UI.Video.External;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using Rect = System.Windows.Rect;
using Framework.UI.Video.WebServer;
using Components.UI.Macros;


namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Deriving from CommunicationsServerInterface is what routes incoming messages to the
    /// ProcessXml override, once Init has created a Server with this object as its handler.
    /// </summary>
    public class MainController : CommunicationsServerInterface, IExtApp
    {
        #region Members
        /// <summary>
        /// The constructor registers this controller as the model's Controller and subscribes to
        /// its PropertyChanged, so model changes flow back through MainModelPropertyChanged.
        /// </summary>
        private readonly MainModel m_model;
        private readonly Operations m_ops;
        private readonly string m_proxy_svr_name;

        /// <summary>
        /// Holds one controller per output, indexed by output number. PushToProgramComplete
        /// exchanges entries and resets OutputNum, so index and OutputNum stay equal after every
        /// swap.
        /// </summary>
        private PlaybackController[] m_playas;
        /// <summary>
        /// Stays null until IsInitialized is first set; it then holds one entry per output, each
        /// wired to AirSendAutoPlayEvent.
        /// </summary>
        private AirSendSupport[] m_airsend_support;
        private InputTeeConfig m_input_tee_config;
        private OutputTeeConfig m_output_tee_config;
        private SwitcherConfig m_switcher_config;
        private AudioMixer m_mixer;
        private TimecodeServer m_timecodeServer;
        private TimecodeController m_timecode_controller;
        private MusicController m_music_controller;
        private CaptureStillController m_capture_still_controller;
        /// <summary>
        /// Also used as the fallback when the config message's ui_config settings carry no
        /// mark_out_preroll attribute.
        /// </summary>
        private double m_mark_out_preroll = 4.0; // default preroll for mark out
        public double MarkOutPreroll { get { return m_mark_out_preroll; } set { m_mark_out_preroll = value; } }
        #endregion External Source Controllers
        /// <summary>
        /// All of these lists are null until InitExternalSourceControllers runs, and their getters
        /// return them as they are, null included.
        /// </summary>
        protected List<ExternalInputSourceController> m_ExtInputVideoSourceControllerList;

        protected List<ExternalInputSourceController> m_ExtInputAudioSourceControllerList;

        /// <summary>
        /// Filled with two overlay controllers whose indices start at the "#PHY_DSK01" constant.
        /// </summary>
        protected List<ExternalInputSourceController> m_ExtDDRInputVideoSourceControllerList;

        protected List<ExternalOutputSourceController> m_ExtOutputAudioSourceControllerList;

        /// <summary>
        /// Created once, at index NumInputs, one past the last switcher input.
        /// </summary>
        protected ExternalInputSourceController m_ExternalAudioTimeCodeController;

        /// <summary>
        /// Filled only by matrox_output_config elements of the config message. While it is null,
        /// ConfigureMatroxSDIOutputs returns at once, which includes the call made from the
        /// constructor.
        /// </summary>
        private List<MatroxOutputConfig> m_matroxOutputConfigList = null;

        /// <summary>
        /// Read once in the constructor from a feature setting compared with "true". When set, the
        /// input display ref counting in the constructor and in AdjustQualityForRecordingState is
        /// skipped.
        /// </summary>
        public bool UsingNdiRecorder { get; private set; }
        public bool UsingMatroxSDICard { get; private set; }

        /// <summary>
        /// Set inside the dispatched NotifyRecordWarning callback and reset when recording starts
        /// with UsingNdiRecorder, so the counted record_warning notice appears at most once per
        /// recording.
        /// </summary>
        private bool m_hevcWarningShown = false;
        /// <summary>
        /// Collects every message attribute from record_warning; a notice is raised only once it
        /// holds two or more entries. Cleared at recording start.
        /// </summary>
        private List<string> m_hevcRecordWarnings = new List<string>();

        /// <summary>
        /// Created at the end of the first config message. Because the config branch also requires
        /// it to be null, any later config messages are ignored.
        /// </summary>
        private Surface m_surface = null;
        /// <summary>
        /// Created only inside the EventConfigured dispatch, so it stays null when nothing
        /// subscribed to EventConfigured.
        /// </summary>
        private Modules2.Replay.WPF.Switcher40.ViewModel m_swit40_surface = null;
        private AMPServer m_AMPServer = null;
        public MainModel Model { get { return m_model; } }
        public Operations Ops { get { return m_ops; } }
        public AMPServer theAMPServer { get { return m_AMPServer; } }


        //MixerSupport
        AudioMixerVolumeController[] m_OutputVolumeControllers;
        List<AudioMixerVolumeController> m_InputVolumeControllers;
        AudioMixerVolumeController m_TransitionVolumeController;
        List<AudioMixerRoutingController> m_AudioMixerRoutingControllers;

        /// <summary>
        /// The tally and frame-buffer controllers are held only through these fields after
        /// construction.
        /// </summary>
        ProcessTally m_process_tally = null;
        FrameBufferController m_frame_buffer_controller = null;

        public String ProxyServerName { get { return m_proxy_svr_name; } }

        /// <summary>
        /// Raised on the UI dispatcher at the end of config handling, and only when handlers are
        /// attached.
        /// </summary>
        public event EventHandler EventConfigured; // Notification that initial configuration has been received
        public event EventHandler InitializedEvent; // Notification that the processes are initialized

        public event AddedClipsEventHandler ClipsAddedEvent;
        public event AddedPlaylistEventHandler PlaylistAddedEvent;

        App m_app; // reference for notifications, etc.
        public App TheApp
        {
            get { return m_app; }
        }
        public Surface ControlSurface
        {
            get { return m_surface; }
        }

        #region Member Variables

        private bool m_IsInitialized=false;
        /// <summary>
        /// True only while PushToProgramComplete exchanges playlist, loop, mode, delayed clip and
        /// camera values, so readers of DoingOutputSwap see true for exactly those model writes.
        /// </summary>
        bool m_b_doing_output_swap = false;

        /// <summary>
        /// Shared switcher input-priority state. Each input's DisplayRefCount gets +1 at
        /// construction and +1/-1 on recording transitions; every edit is repeated until
        /// ChangedAndSync reports success.
        /// </summary>
        FrameWork.Communication4.CLR.StateDataNonblocking<FrameWork.Data.Switcher.input_priority.Builder> m_switcher_input_qualities;
        Server m_svr=null;
        SubApplicationWrapper m_lifetime_control=null;

        /// <summary>
        /// Last recording state applied per switcher input, grown with false. It ensures each
        /// input's ref count changes only when that state actually flips.
        /// </summary>
        List<bool> m_RecordQualities = new List<bool>();
        List<bool> m_HWInputQualities = new List<bool>();
        /// <summary>
        /// Output number of a take in progress; -1 means none is pending. PushToProgram sets it and
        /// PushToProgramComplete resets it.
        /// </summary>
        int m_outputNumPushedToProgram = -1;

        /// <summary>
        /// Passed to every ganged playback call so PlaybackController can pick its master among the
        /// outputs.
        /// </summary>
        String m_master_playback_controller_name = "";
        /// <summary>
        /// Sent as the thumbs_on attribute of every primary_control message.
        /// </summary>
        bool m_renderingClipAngles = true;

        /// <summary>
        /// At most one pending record break: each new record_break message disposes this before
        /// creating the next.
        /// </summary>
        DeferredAction m_deferred_record_break;
        /// <summary>
        /// Shared by the error, warning and drop notifiers, so only one of their UI notifications
        /// can be pending at a time; others arriving meanwhile are dropped.
        /// </summary>
        private DispatcherOperation m_dispatchedRecordDrop;

        /// <summary>
        /// Receives the shortcut config document as page "shortcuts_config" after config handling.
        /// </summary>
        PageDictionary m_shortcut_config_dictionary = new PageDictionary();
        #endregion

        #region Access Members
        /// <summary>
        /// The setter acts only when the value changes. Everything is set up before the flag is
        /// stored, so the getter still returns false during setup, and InitializedEvent handlers
        /// see true.
        /// </summary>
        public bool IsInitialized
        {
            get { return m_IsInitialized; }
            set
            {
                if (m_IsInitialized == value)
                    return;
                // Each controller is told first, then Operations, and only then are the AMP server
                // and air-send helpers created.
                foreach (var pb in m_playas)
                {
                    pb.AppInitialized();
                }

                m_ops.Initialized();

                m_AMPServer = new AMPServer(this);

                // One AirSendSupport per output, with index matching the output number, so
                // AirSendAutoPlayEvent can find the output through OutputIndex.
                int num_outputs = m_model.NumOutputs;
                m_airsend_support = new AirSendSupport[num_outputs];
                for (int idx = 0; idx < num_outputs; idx++)
                {
                    m_airsend_support[idx] = new AirSendSupport(this, idx);
                    m_airsend_support[idx].AutoPlayEvent += AirSendAutoPlayEvent;
                }

                m_IsInitialized = value;

                if (InitializedEvent != null)
                    InitializedEvent.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns null to IExtApp callers; no playback configuration is supplied through this
        /// member.
        /// </summary>
        public Framework.UI.Video.Playback.Configuration PlaybackSettings
        {
            get
            {
                Framework.UI.Video.Playback.Configuration pbs = null;
                return pbs;
            }
        }
        public Framework.UI.Video.CombineVideo.Configuration CombineVideoConfiguration
        {
            get
            {
                Framework.UI.Video.CombineVideo.Configuration cvc = null;
                return cvc;
            }
        }

        public Framework.UI.Video.Network.Output.Configuration NetworkOutputConfiguration
        {
            get
            {
                return Model.NetworkOutputConfiguration;
            }
        }

        /// <summary>
        /// The IExtApp members below that return null or 0 supply no data for this application.
        /// </summary>
        public Controllers Controllers
        {
            get
            {
                return null;
            }
        }

        public List<ExternalInputSourceController> ExtInputVideoSourceControllerList
        {
            get { return m_ExtInputVideoSourceControllerList; }
        }

        public List<ExternalOutputSourceController> ExtOutputVideoSourceControllerList
        {
            get { return null; }
        }

        public List<ExternalInputSourceController> ExtInputAudioSourceControllerList
        {
            get { return m_ExtInputAudioSourceControllerList; }
        }

        public List<ExternalOutputSourceController> ExtOutputAudioSourceControllerList
        {
            get { return m_ExtOutputAudioSourceControllerList; }
        }

        public List<ExternalInputSourceController> ExtDDRInputVideoSourceControllerList
        {
            get { return m_ExtDDRInputVideoSourceControllerList; }
        }

        public Framework.UI.Video.Switcher.InputPriority.InputPriority SwitcherInputPriority
        {
            get
            {
                return Model.SwitcherInputPriority;
            }
        }

        public Framework.UI.Video.CombInputSettings SwitcherInputSettings
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// No bounds check: ActiveOutput must lie in 0..NumOutputs-1 or the array access throws.
        /// </summary>
        public PlaybackController GetActivePlaya()
        {
            var active_output = m_model.ActiveOutput;
            return m_playas[active_output];
        }

        /// <summary>
        /// Returns null for an out-of-range index. Callers such as PushToProgram dereference the
        /// result directly, so they rely on a valid output number.
        /// </summary>
        public PlaybackController Playa(int idx)
        {
            if (idx < 0 || idx >= m_playas.Length)
                return null;

            return m_playas[idx];
        }

        public InputTeeConfig GetInputTeeConfig()
        {
            return m_input_tee_config;
        }

        public Components.UI.VideoControls.TeeSoundConfig TeeSoundConfig { get; }

        public OutputTeeConfig GetOutputTeeConfig()
        {
            return m_output_tee_config;
        }

        public SwitcherConfig GetSwitcherConfig()
        {
            return m_switcher_config;
        }

        public AudioMixer GetAudioMixer()
        {
            return m_mixer;
        }

        public TimecodeController TimecodeController
        {
            get
            {
                return m_timecode_controller;
            }
        }

        public ExternalInputSourceController ExternalAudioTimeCodeController
        {
            get
            {
                return m_ExternalAudioTimeCodeController;
            }
        }

        public MusicController GetMusicController()
        {
            return m_music_controller;
        }

        public CaptureStillController GetCaptureStillController()
        {
            return m_capture_still_controller;
        }

        public List<AudioMixerVolumeController> InputVolumeControllers
        {
            get { return m_InputVolumeControllers; }
        }

        public AudioMixerVolumeController[] OutputVolumeControllers
        {
            get { return m_OutputVolumeControllers; }
        }

        public AudioMixerVolumeController TransitionVolumeController
        {
            get { return m_TransitionVolumeController; }
        }

        public List<AudioMixerRoutingController> RoutingControllers
        {
            get { return m_AudioMixerRoutingControllers; }
        }

        /// <summary>
        /// A null player means the active output. For player ID 1 with angle rendering on, this
        /// sends &lt;primary_control output_idx="1" thumbs_on="true"/&gt; to the destination named
        /// by player.Name.
        /// </summary>
        public void SendPlayerPrimaryControlXML(PlaybackController player)
        {
            if (player == null)
                player = GetActivePlaya();

            String xml_string = String.Format("<primary_control output_idx=\"{0}\" thumbs_on=\"{1}\"/>",
                            player.ID, m_renderingClipAngles ? "true" : "false");
            send_xml_string(player.Name, xml_string);
        }
        #endregion

        /// <summary>
        /// A take is ignored while a previous one is still pending or while the preview output
        /// renders to file. Otherwise the pending output is recorded, playback may be started for
        /// auto-play, and the video and audio switches are issued; the swap of state happens later
        /// in PushToProgramComplete.
        /// </summary>
        public void PushToProgram(int previewOutputNum, bool bAuto)
        {
            if (!HasPushToProgramCompleted())
                return;

            if (Playa(previewOutputNum).IsRenderingToFile)
                return;

            // Stored before the switch so that PushToProgramComplete knows which output went to
            // program, and so that HasPushToProgramCompleted blocks further takes.
            m_outputNumPushedToProgram = previewOutputNum;

            // Auto-play applies only to non-live outputs, and only when AutoTransParams.AutoPlay
            // is set.
            if (Model.Output(previewOutputNum).ActiveMode != OutputModel.Mode.eLive
                && m_model.AutoTransParams.AutoPlay)
            {
                // A preview stopped at the end of its project starts again from the first playlist
                // item instead of staying at the end.
                if (Playa(previewOutputNum).IsStoppedAtProjectEnd())
                {
                    Playa(previewOutputNum).SeekToPlaylistItem(0);
                }
                // A stopped preview that follows a playing program copies the program's speed, for
                // example 1/2, so the picture keeps its pace across the cut. Any other combination
                // plays synchronized.
                if (Playa(previewOutputNum).IsStopped()
                    && Playa(m_switcher_config.MainOutputNum).IsPlaying())
                {
                    // Placeholders for the out parameters; den starts at 1 so the pair stays a
                    // valid fraction.
                    int num = 0;
                    int den = 1;
                    // Start up preview playing
                    Playa(m_switcher_config.MainOutputNum).GetPlaySpeed(out num, out den);
                    Playa(previewOutputNum).SetPlaySpeed(num, den);

                    Playa(previewOutputNum).Play(false); // do not synchronize playout
                }
                else
                {
                    Playa(previewOutputNum).Play(true); // synchronize playout
                }
            }

            // Execute the switch on the video/graphics engine
            m_switcher_config.PreviewOntoProgram(bAuto);

            // Execute the switch on the audio mixer engine
            m_mixer.SwapOutputs(m_switcher_config.MainOutputNum, previewOutputNum, bAuto);
        }

        public bool DoingOutputSwap { get { return m_b_doing_output_swap; } }

        /// <summary>
        /// Returns at once when no take is pending. With PingPong set, only auto transitions flip
        /// Reverse, so successive autos alternate direction.
        /// </summary>
        public void PushToProgramComplete(bool bAuto)
        {
            if (m_outputNumPushedToProgram < 0)
                return;

            if (m_model.AutoTransParams.PingPong && bAuto)
            {
                m_model.AutoTransParams.Reverse = !m_model.AutoTransParams.Reverse;
            }

            int previewOutputNum = m_outputNumPushedToProgram;
            int mainOutputNum = m_switcher_config.MainOutputNum;

            // Swap the HUD content and adjust properties as needed
            var hud = m_playas[mainOutputNum].HUD;
            m_playas[previewOutputNum].HUD.SwapData(hud);

            // Swap the playback controllers
            var temp = m_playas[mainOutputNum];
            m_playas[mainOutputNum] = m_playas[previewOutputNum];
            m_playas[mainOutputNum].OutputNum = mainOutputNum;
            m_playas[previewOutputNum] = temp;
            m_playas[previewOutputNum].OutputNum = previewOutputNum;

            // Raised only around the model writes below and cleared before the shortcut and
            // primary-control updates.
            m_b_doing_output_swap = true;

            // Swap output information
            PlaylistModel temp_list = m_model.Output(mainOutputNum).Playlist;
            bool temp_loop = m_model.Output(mainOutputNum).LoopPlayback;

            m_model.Output(mainOutputNum).Playlist = m_model.Output(previewOutputNum).Playlist;
            m_model.Output(mainOutputNum).LoopPlayback = m_model.Output(previewOutputNum).LoopPlayback;

            m_model.Output(previewOutputNum).Playlist = temp_list;
            m_model.Output(previewOutputNum).LoopPlayback = temp_loop;

            // Swap ActiveMode
            OutputModel.Mode temp_mode = m_model.Output(mainOutputNum).ActiveMode;
            m_model.Output(mainOutputNum).ActiveMode = m_model.Output(previewOutputNum).ActiveMode;
            m_model.Output(previewOutputNum).ActiveMode = temp_mode;

            // The delayed-mode clip and the live camera move with the mode, so each output's mode
            // stays consistent with its sources.
            Clip temp_clip = m_model.Output(mainOutputNum).DelayedModeClip;
            m_model.Output(mainOutputNum).DelayedModeClip = m_model.Output(previewOutputNum).DelayedModeClip;
            m_model.Output(previewOutputNum).DelayedModeClip = temp_clip;

            int temp_overlay = m_model.Output(mainOutputNum).LiveCamera;
            m_model.Output(mainOutputNum).LiveCamera = m_model.Output(previewOutputNum).LiveCamera;
            m_model.Output(previewOutputNum).LiveCamera = temp_overlay;

            // Overlays are optional; when the model has none, nothing is swapped.
            Overlays overlays = m_model.GetOverlays();
            if (overlays != null)
            {
                overlays.Swap(mainOutputNum, previewOutputNum);
            }

            // Swap Shortcut State
            string command = bAuto ? "auto" : "take";
            String auto_or_take = String.Format("main_{0}", command);
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState(auto_or_take, true, "", true);

            m_b_doing_output_swap = false;

            // The active output may now show the other controller, so speed, loop and primary
            // control are republished from it.
            var pb_controller = GetActivePlaya();
            if(pb_controller!=null)
            {
                int num = 0;
                int den = 1;
                pb_controller.GetPlaySpeed(out num, out den);
                // The speed fraction becomes a rounded percentage: 1/2 gives 50.5, truncated to
                // 50; 2/3 gives 67.17, truncated to 67.
                int percent = (int)(100.0 * num / den + 0.5);
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("play-speed", percent);
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("loop", pb_controller.GetLoop());
                SendPlayerPrimaryControlXML(pb_controller);
            }

            // Swap Matte
            Matte temp_matte = m_model.Output(mainOutputNum).LiveMatte;
            m_model.Output(mainOutputNum).LiveMatte = m_model.Output(previewOutputNum).LiveMatte;
            m_model.Output(previewOutputNum).LiveMatte = temp_matte;


            // After the outputs trade places, reverse keys and the reverse virtual inputs and
            // clean outputs are rebuilt.
            if (m_switcher_config != null)
                m_switcher_config.SwapReverseKey(previewOutputNum, mainOutputNum);
            GetSwitcherConfig().RefreshReverseVirtualInputs();
            GetSwitcherConfig().RefreshCleanOutputs();

            // The pending output is cleared only after the event, so handlers of
            // EventPreviewToProgramDone still see HasPushToProgramCompleted as false.
            if (EventPreviewToProgramDone != null)
                EventPreviewToProgramDone.Invoke(this, new PushToProgramDoneEventArgs(previewOutputNum, mainOutputNum, bAuto));
            m_outputNumPushedToProgram = -1;
        }

        public event EventHandler<PushToProgramDoneEventArgs> EventPreviewToProgramDone;

        /// <summary>
        /// Uses the switcher's current preview output as the source.
        /// </summary>
        public void PushToProgram(bool bAuto)
        {
            PushToProgram(m_switcher_config.PreviewOutputNum, bAuto);
        }

        /// <summary>
        /// True when no take is pending, that is when m_outputNumPushedToProgram is -1.
        /// </summary>
        public bool HasPushToProgramCompleted()
        {
            return -1 == m_outputNumPushedToProgram;
        }
        public void GrabStill()
        {
            m_capture_still_controller.CaptureStill();
        }

        #region Constructors
        /// <summary>
        /// Order matters: the model gets its Controller and handlers first, then the playback
        /// controllers, then the tee configs, switcher and mixer. The volume and routing
        /// controllers need m_mixer, so they come after it. The input priority state and the SDI
        /// output hookup run last.
        /// </summary>
        public MainController(App _app, MainModel theModel, String proxy_svr_name, String playa_name, XElement moduleParameters)
        {
            m_app = _app;
            PropertyChangedEventHandler pceh = new PropertyChangedEventHandler(MainModelPropertyChanged);
            PropertyChangedEventHandler pceh_output = new PropertyChangedEventHandler(OutputModelPropertyChanged);
            PropertyChangedEventHandler pceh_hud = new PropertyChangedEventHandler(HudModelPropertyChanged);

            m_model = theModel;
            m_model.Controller = this;
            m_ops = new Operations(this);
            m_proxy_svr_name = proxy_svr_name;

            // The timecode server listens on the response name passed here and calls back into
            // this controller.
            m_timecodeServer = new TimecodeServer("UI|net_tcServer:response", this);

            m_model.PropertyChanged += pceh;

            // Record starts reported by the model go through RecordStartedCallback, which posts
            // its work to the UI dispatcher.
            m_model.m_started_record_cb += new MainModel.StartedRecordCallback(RecordStartedCallback);

            m_master_playback_controller_name = playa_name;
            var num_outputs = theModel.NumOutputs;
            m_playas = new PlaybackController[num_outputs];

            for (var i = 0; i < num_outputs; i++)
            {
                // Every output and HUD model shares one handler each. Those handlers always read
                // the active output, and the HUD handler ignores HUDs that are not the active one.
                m_playas[i] = new PlaybackController(i, playa_name, theModel);
                theModel.Output(i).PropertyChanged += pceh_output;
                theModel.Output(i).HUD.PropertyChanged += pceh_hud;
            }

            // A null moduleParameters hands both tee configs a null element.
            m_input_tee_config = new InputTeeConfig(moduleParameters != null ? moduleParameters.Element("input_tee_config") : null);
            m_output_tee_config = new OutputTeeConfig(moduleParameters != null ? moduleParameters.Element("output_tee_config") : null);

            m_switcher_config = new SwitcherConfig(this, m_model);
            m_mixer = new AudioMixer(this);

            m_timecode_controller = new TimecodeController("UI:command");
            m_music_controller = new MusicController(m_model.MusicFiles);
            m_capture_still_controller = new CaptureStillController(m_model.CaptureStill, "UI|capture_still:response", theModel.NumInputs, theModel.NumOutputs);

            m_process_tally = new ProcessTally(m_model);
            m_process_tally?.GetFC3TallyDefaults();

            // The frame-buffer controller watches the model's frame buffers through the given
            // response name.
            m_frame_buffer_controller = new FrameBufferController(m_model.GetFrameBuffers(), "UI|filewatcher:response");

            //MixerSupport
            if (null == m_InputVolumeControllers)
                m_InputVolumeControllers = new List<AudioMixerVolumeController>();
            if (null == m_AudioMixerRoutingControllers)
                m_AudioMixerRoutingControllers = new List<AudioMixerRoutingController>();

            // Each switcher input gets one volume and one routing controller, with list index
            // equal to input number.
            for (int input = 0; input < theModel.NumInputs; input++)
            {
                var volume_controller = new AudioMixerVolumeController(m_mixer, false, input);
                m_InputVolumeControllers.Add(volume_controller);
                var routing_controller = new AudioMixerRoutingController(m_mixer, input, this);
                m_AudioMixerRoutingControllers.Add(routing_controller);
            }

            // Output volume controllers are created with the flag true, while input controllers
            // use false.
            m_OutputVolumeControllers = new AudioMixerVolumeController[num_outputs];
            for (int i = 0; i < num_outputs; i++)
            {
                m_OutputVolumeControllers[i] = new AudioMixerVolumeController(m_mixer, true, i);
            }

            // The transition channel uses the mixer's effect number as its channel index.
            int mixerfxnum = m_mixer.GetMixerFxNum();
            m_TransitionVolumeController = new AudioMixerVolumeController(m_mixer, false, mixerfxnum);

            UsingNdiRecorder = FrameWork.Versions.CLR.Access.Setting("/features/use_ndi_recorder") == "true";

            // Initial state, reset SIP and turn on all inputs for simple clips

            m_switcher_input_qualities = new FrameWork.Communication4.CLR.StateDataNonblocking<FrameWork.Data.Switcher.input_priority.Builder>(
                "Switcher.input_priority", FrameWork.Data.Switcher.input_priority.CreateBuilder()
                );

            // Skipped with UsingNdiRecorder. Otherwise the input list is grown until InputsCount
            // exceeds NumInputs; with NumInputs 4 and an empty list that adds 5 entries. Inputs
            // 0..3 then get DisplayRefCount +1, and the whole edit repeats whenever ChangedAndSync
            // reports failure.
            if (!UsingNdiRecorder)
            {
                do
                {
                    while (m_switcher_input_qualities.GetData().InputsCount <= theModel.NumInputs)
                        m_switcher_input_qualities.GetData().AddInputs(new FrameWork.Data.Switcher.input_priority.Types.input_type.Builder());
                    for (int i = 0; i < theModel.NumInputs; i++)
                    {
                        FrameWork.Data.Switcher.input_priority.Types.input_type.Builder in_prio = m_switcher_input_qualities.GetData().GetInputs(i).ToBuilder();
                        in_prio.DisplayRefCount = in_prio.DisplayRefCount + 1; // Begin with simple clips always disaying
                        m_switcher_input_qualities.GetData().SetInputs(i, in_prio);
                    }
                } while (!m_switcher_input_qualities.ChangedAndSync());
            }

            // Setup Matrox SDI card - GHgui Support
            UsingMatroxSDICard = FrameWork.Versions.CLR.Access.Setting("/features/using_matrox_sdi_card") == "true";
            // When the setting is on and the device model exists, changes are watched and the
            // handler runs once at once. That first run ends early, because the config list is
            // filled only later.
            if (UsingMatroxSDICard)
            {
                if(m_model.ExternalOutputDevices != null)
                {
                    m_model.ExternalOutputDevices.DataChanged += OnExternalOutputDevicesFC4Changed;
                    OnExternalOutputDevicesFC4Changed(m_model.ExternalOutputDevices, EventArgs.Empty);
                }

            }
        }

        /// <summary>
        /// Queues ConfigureMatroxSDIOutputs on the dispatcher of the thread raising the change,
        /// unless that dispatcher is shutting down. A TaskCanceledException during queueing is
        /// swallowed.
        /// </summary>
        private void OnExternalOutputDevicesFC4Changed(object sender, EventArgs e)
        {
            if (Dispatcher.CurrentDispatcher != null && !Dispatcher.CurrentDispatcher.HasShutdownStarted)
            {
                try
                {
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                    {
                        ConfigureMatroxSDIOutputs();
                    }));
                }
                catch(System.Threading.Tasks.TaskCanceledException)
                {

                }
                
            }
        }

        /// <summary>
        /// Does nothing until the config list exists and the SDI setting is on. The nth matching
        /// video output is paired with config entry n, and the same is done for audio with its own
        /// counter. Outputs beyond the list length are left untouched.
        /// </summary>
        public void ConfigureMatroxSDIOutputs()
        {
            if (m_matroxOutputConfigList == null || !UsingMatroxSDICard)
                return;

            // First configure all Matrox Video Outputs
            int numVidOutputs = 0;
            int numAudOutputs = 0;

            using (RootViewModel.ChangeBlock cb = new RootViewModel.ChangeBlock(m_model.ExternalOutputDevices))
            {
                // Counters are reset on each pass, since the loop repeats whenever ChangedAndSync
                // rejects the block. The debug output therefore reports the last pass.
                do
                {
                    numVidOutputs = 0;
                    numAudOutputs = 0;
                    foreach (var output in m_model.ExternalOutputDevices.VideoOutputs)
                    {
                        if (output != null)
                        {
                            // Only outputs from the manufacturer string compared here count, and
                            // names containing the excluded substring are skipped. A null entry in
                            // the device list is skipped as well.
                            if (output.Manufacturer == "Matrox" && !output.Name.Contains("Quadlink")
                            && m_matroxOutputConfigList.Count > numVidOutputs)
                            {
                                MatroxOutputConfig cfg = m_matroxOutputConfigList[numVidOutputs];
                                // An empty destination name clears the destination.
                                output.Fc3Destination = !string.IsNullOrEmpty(cfg.VideoDestName) ? cfg.VideoDestName : string.Empty;
                                // An empty format name selects index 0. A name missing from
                                // FormatNamesList makes IndexOf return -1, which is reset to 0
                                // just below.
                                output.FormatNo = !string.IsNullOrEmpty(cfg.VideoFormatName) ? output.FormatNamesList.IndexOf(cfg.VideoFormatName) : 0;
                                if (output.FormatNo < 0)
                                {
                                    // Could not find named format in list - therefore use the first in list
                                    output.FormatNo = 0;
                                }
                                output.Clocked = cfg.Clocked ? true : false;

                                numVidOutputs++;
                            }
                        }
                    }

                    foreach (var output in m_model.ExternalOutputDevices.AudioOutputs)
                    {
                        if (output != null)
                        {
                            if (output.Manufacturer == "Matrox" && !output.Name.Contains("Quadlink")
                            && m_matroxOutputConfigList.Count > numAudOutputs)
                            {
                                MatroxOutputConfig cfg = m_matroxOutputConfigList[numAudOutputs];
                                output.Fc3Destination = !string.IsNullOrEmpty(cfg.AudioDestName) ? cfg.AudioDestName : string.Empty;
                                output.FormatNo = !string.IsNullOrEmpty(cfg.AudioFormatName) ? output.FormatNamesList.IndexOf(cfg.AudioFormatName) : 0;
                                if (output.FormatNo < 0)
                                {
                                    // Could not find named format in list - therefore use the first in list
                                    output.FormatNo = 0;
                                }
                                output.Clocked = cfg.Clocked ? true : false;

                                numAudOutputs++;
                            }
                        }
                    }
                } while (!m_model.ExternalOutputDevices.Owner.ChangedAndSync(cb));
            }
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Configured Matrox SDIOutputs - Number of Video Outputs : " + numVidOutputs + " Number of Audio Outputs : " + numAudOutputs);

        }

        /// <summary>
        /// The input lists are created only when both are null, the output list when it is null.
        /// Each call then appends NumInputs video and audio input controllers, NumOutputs audio
        /// output controllers and two overlay controllers; a second call appends another set.
        /// </summary>
        public void InitExternalSourceControllers()
        {
            // Create all External routers and controllers for Inputs - this is a shared list between Program and HUD Preview tabs
            if ((m_ExtInputVideoSourceControllerList == null) && (m_ExtInputAudioSourceControllerList == null))
            {
                m_ExtInputVideoSourceControllerList = new List<ExternalInputSourceController>();
                m_ExtInputAudioSourceControllerList = new List<ExternalInputSourceController>();
                m_ExtDDRInputVideoSourceControllerList = new List<ExternalInputSourceController>();
            }

            if( m_ExtOutputAudioSourceControllerList == null)
            {
                m_ExtOutputAudioSourceControllerList = new List<ExternalOutputSourceController>();
            }

            // Setup all video switcher input controllers
            for (int ii = 0; ii < NumInputs; ii++)
            {
                ExternalInputSourceController vidSourceController = new ExternalInputSourceController(this, ii,
                "Video", ExternalInputSourceController.ExtInModelType.ModelVideoInput, true, false, false, null, false, false);

                m_ExtInputVideoSourceControllerList.Add(vidSourceController);
            }
            
            for (int ij = 0; ij < NumInputs; ij++)
            {
                ExternalInputSourceController audioSourceController = new ExternalInputSourceController(this, ij,
                "Audio", ExternalInputSourceController.ExtInModelType.ModelAudioInput, true, false, false, null, false, false);

                m_ExtInputAudioSourceControllerList.Add(audioSourceController);
            }

            for (var i = 0; i < m_model.NumOutputs; i++)
            {
                ExternalOutputSourceController audioSourceController = new
                    ExternalOutputSourceController(this, i, "Audio",
                    ExternalOutputSourceController.ExtOutModelType.ModelAudioOut, false, true, true,
                    "");
                m_ExtOutputAudioSourceControllerList.Add(audioSourceController);

            }

            // The two overlay controllers sit at the "#PHY_DSK01" constant and one after it,
            // labelled "Overlay 0" and "Overlay 1".
            int DDR_INDEX_BASE = Model.Constants.GetConstantIntValue("#PHY_DSK01");
            for (int ij = 0; ij < 2; ij++)
            {
                ExternalInputSourceController ddrVidSourceController = new ExternalInputSourceController(this, DDR_INDEX_BASE + ij,
                "Video", ExternalInputSourceController.ExtInModelType.ModelVideoInput, false, false, true, "Overlay " + ij, false, false);

                m_ExtDDRInputVideoSourceControllerList.Add(ddrVidSourceController);
            }

            // Created only once, at index NumInputs, so repeated calls keep the same timecode
            // controller.
            if (m_ExternalAudioTimeCodeController == null)
            {
                m_ExternalAudioTimeCodeController = new ExternalInputSourceController(this, NumInputs,
                    "Audio", ExternalInputSourceController.ExtInModelType.ModelAudioInput, false, false, false, null, false, false);
            }
        }

        #endregion

        #region Callbacks from Model

        #region MainModelPropertyChanged
        /// <summary>
        /// Runs on the UI thread at Render priority. It adds a one-frame marker clip to the active
        /// output, named from the track number; at 25 fps and timecode 10.0 the final argument is
        /// 10.04. Mark in and mark out starts skip ClipAdded, so they raise no ClipsAddedEvent and
        /// add no undo entry.
        /// </summary>
        private void RecordStartedCallback(int track_no, double timecode, MainModel.RecordReasonEnum reason)
        {
            TheApp.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                string notify_format = TheApp.Resources["txt_ef_recording_start"] as string;
                Components.UI.Config.NotificationSystem.Instance.AddMessage(notify_format,
                Components.UI.Config.PriorityLevel.eMedium, false, false);

                var output = Model.Output(Model.ActiveOutput);

                double frame_rate = TheApp.Settings.FrameRate; // Assume at least the fps be the same for clip, timecode, rate, etc.

                var recording_name = string.Format(TheApp.Resources["txt_record_start_event_name"] as string, track_no);
                var start_clip = new Clip(track_no, frame_rate, timecode, double.MaxValue, timecode, timecode + 1.0 / frame_rate);
                // Every alias gets the same recording name, so the marker reads the same under
                // every angle.
                for (var i = 0; i < start_clip.Aliases.Count; i++)
                {
                    start_clip.Aliases[i] = recording_name;
                }
                output.Clips.Add(start_clip);
                // Resyncs the ID of only the clip just appended, which is the last one.
                output.Clips.ReSyncID(output.Clips.Count - 1, 1);

                if (reason != MainModel.RecordReasonEnum.eMarkIn && reason != MainModel.RecordReasonEnum.eMarkOut)
                {
                    ClipAdded(start_clip, -1);
                }

                // m_surface is used without a null check, so a record start has to follow the
                // config message that creates it.
                m_surface.RecordStartedCallback(track_no, timecode, reason);

                m_ops.CreateLinkForRecordedClips(track_no);
            }));
        }

        /// <summary>
        /// Dispatches on property name. Recording updates input quality, sends start or stop to the
        /// proxy server and sets shortcut states. ActiveOutput republishes mode, playback state,
        /// speed and loop for the new output. HeadPhoneSource and SynchronizedOutputs are passed on
        /// to the tee config and shortcuts.
        /// </summary>
        public void MainModelPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e == null || m_model == null)
                return;
          

            if (e.PropertyName == "Recording")
            {
                // Every switcher input gets the same recording state;
                // AdjustQualityForRecordingState ignores inputs whose state has not changed.
                for (int input = 0; input < NumInputs; input++)
                    AdjustQualityForRecordingState(input, m_model.Recording);

                if (m_model.Recording)
                {
                    if (UsingNdiRecorder)
                    {
                        // Only the first video source controller is asked to refresh; the list may
                        // still be null or empty before InitExternalSourceControllers.
                        if (m_ExtInputVideoSourceControllerList != null && m_ExtInputVideoSourceControllerList.Count > 0)
                        {
                            if (m_ExtInputVideoSourceControllerList[0] != null)
                                m_ExtInputVideoSourceControllerList[0].RefreshSourceList(RefreshReqComingFrom.eRecordNDIRequest);
                        }                        
                        m_hevcRecordWarnings.Clear();
                        m_hevcWarningShown = false;
                    }
                    // With TrackNo 3 this sends <start_recording track_no="3" /> to the proxy
                    // server.
                    string xml_string = String.Format("<start_recording track_no=\"{0}\" />", m_model.TrackNo);
                    send_xml_string(ProxyServerName, xml_string);

                }
                else
                {
                    send_xml_string(ProxyServerName, "<stop_recording/>");

                    // After stopping, the surface closes its open clip and every controller
                    // reloads its project so the recorded material is picked up.
                    if (m_surface != null)
                        m_surface.CompleteClip();
                    foreach (var playa in m_playas)
                    {
                        playa.RefreshProject();
                    }

                    // The stop notice is shown only after initialization, so a false Recording
                    // during startup raises no message.
                    if (IsInitialized)
                    {
                        string notify_format = TheApp.Resources["txt_ef_recording_stop"] as string;
                        Components.UI.Config.NotificationSystem.Instance.AddMessage(notify_format,
                        Components.UI.Config.PriorityLevel.eHigh, false, false);
                    }

                }
                // Record shortcut
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("record", m_model.Recording);
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("stop-record", m_model.Recording);
            }
            else if (e.PropertyName == "ActiveOutput")
            {
                // Shortcut support
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("output", m_model.ActiveOutput);
                // Assume HUD state has changed
                OutputModelPropertyChanged(this, new PropertyChangedEventArgs("ActiveMode"));
                HudModelPropertyChanged(this, new PropertyChangedEventArgs("PlaybackState"));
                var pb_controller = GetActivePlaya();
                if (pb_controller != null)
                {
                    int num = 0;
                    int den = 1;
                    pb_controller.GetPlaySpeed(out num, out den);
                    int percent = (int)(100.0 * num / den + 0.5);
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("play-speed", percent);
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("loop", pb_controller.GetLoop());
                    SendPlayerPrimaryControlXML(pb_controller);
                }

                m_output_tee_config.SetActiveOutput(m_model.ActiveOutput);

            }
            else if (e.PropertyName == "HeadPhoneSource")
            {
                m_output_tee_config.SetPhonesOutput(m_model.HeadPhoneSource);
            }
            else if (e.PropertyName == "SynchronizedOutputs")
            {
                // Push this out as a shortcut
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("output-sync", m_model.SynchronizedOutputs,"",true);
            }
        }
        #endregion MainModelPropertyChanged

        #region OutputModelPropertyChanged
        /// <summary>
        /// Reads the active output regardless of sender, so a change on any output republishes the
        /// active output's mode. Mode codes: clips 0, playlist 1, live 2, delayed 3; any other mode
        /// keeps the default 2.
        /// </summary>
        public void OutputModelPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e == null || m_model == null)
                return;

            OutputModel model = m_model.Output(m_model.ActiveOutput);

            if (model != null)
            {
                if (e.PropertyName == "ActiveMode")
                {
                    int mode = 2; // Live
                    switch (model.ActiveMode)
                    {
                        case OutputModel.Mode.eClips:
                            mode = 0;
                            break;
                        case OutputModel.Mode.ePlaylist:
                            mode = 1;
                            break;
                        case OutputModel.Mode.eLive:
                            mode = 2;
                            break; // redundant
                        case OutputModel.Mode.eDelayed:
                            mode = 3;
                            break;
                    }
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("mode", mode);

                    // Assume HUD state reflects mode
                    HudModelPropertyChanged(this, new PropertyChangedEventArgs("PlaybackState"));

                    if (m_surface != null)
                        m_surface.SetTbarLighting();
                }
            }
        }
        #endregion OutputModelPropertyChanged

        #region HudModelPropertyChanged
        /// <summary>
        /// Events from a HUD other than the active one are ignored. A sender that is not a HUD
        /// model falls back to the active HUD. Live output clears play and stop; otherwise play,
        /// stop and shuttle set the two flags, and any other state leaves them as they were.
        /// </summary>
        public void HudModelPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e == null || m_model == null)
                return;

            OutputModel model = m_model.Output(m_model.ActiveOutput);
            HeadsUpDisplayModel hud = sender as HeadsUpDisplayModel;
            // Because && binds tighter than ||, this returns when there is no active model, or
            // when a HUD sender is not the active one.
            if (model == null || hud != null && hud != model.HUD)
                return;
            if (hud == null)
                hud = model.HUD;

            if (e.PropertyName == "PlaybackState")
            {
                if (model.ActiveMode == OutputModel.Mode.eLive)
                {
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("play", false);
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("stop", false);
                }
                else if (hud.PlaybackState == HeadsUpDisplayModel.PBStateEnum.ePlay)
                {
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("play", true);
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("stop", false);
                }
                else if (hud.PlaybackState == HeadsUpDisplayModel.PBStateEnum.eStop)
                {
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("play", false);
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("stop", true);
                }
                else if (hud.PlaybackState == HeadsUpDisplayModel.PBStateEnum.eShuttle)
                {
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("play", false);
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("stop", false);
                }
            }
        }
        #endregion HudModelPropertyChanged

        /// <summary>
        /// Uses the same auto-play rules as PushToProgram for the sender's output: non-live only,
        /// rewind at project end, then synchronized play. Senders that are not AirSendSupport are
        /// ignored.
        /// </summary>
        private void AirSendAutoPlayEvent(object sender, EventArgs e)
        {
            var support = sender as AirSendSupport;
            if (support != null)
            {
                if (Model.Output(support.OutputIndex).ActiveMode != OutputModel.Mode.eLive)
                {
                    if (Playa(support.OutputIndex).IsStoppedAtProjectEnd())
                    {
                        Playa(support.OutputIndex).SeekToPlaylistItem(0);
                    }
                    Playa(support.OutputIndex).Play(true);
                }
            }
        }
        #endregion Callbacks from Model
        #region Callbacks from Server

        /// <summary>
        /// Example: input 2 starts with a count of 1 from the constructor. Starting recording
        /// raises it to 2 and stopping lowers it back to 1. Repeating the same state changes
        /// nothing, because m_RecordQualities already holds it.
        /// </summary>
        public void AdjustQualityForRecordingState(int switcher_in, bool recording)
        {
            if (!UsingNdiRecorder)
            {
                while (m_RecordQualities.Count <= switcher_in)
                    m_RecordQualities.Add(false);
                if (m_RecordQualities[switcher_in] != recording)
                {
                    m_RecordQualities[switcher_in] = recording;
                    do
                    {
                        while (m_switcher_input_qualities.GetData().InputsCount <= switcher_in)
                            m_switcher_input_qualities.GetData().AddInputs(new FrameWork.Data.Switcher.input_priority.Types.input_type.Builder());
                        FrameWork.Data.Switcher.input_priority.Types.input_type.Builder in_prio = m_switcher_input_qualities.GetData().GetInputs(switcher_in).ToBuilder();
                        in_prio.DisplayRefCount = in_prio.DisplayRefCount + (recording ? 1 : -1);
                        m_switcher_input_qualities.GetData().SetInputs(switcher_in, in_prio);
                    } while (!m_switcher_input_qualities.ChangedAndSync());
                }
            }
        }

        /// <summary>
        /// Null settings give the default. Frame rate is N/D, halved for fielded rates above 30:
        /// 50/1 fielded becomes 25. With 4:2:2 8-bit coding that yields "1080/25i", and with other
        /// codings "1080/25.00i". For 480 or 576 lines the aspect tag is appended, for example
        /// "576/25i (16:9)".
        /// </summary>
        string GetMatroxOutputVideoFormatName(FrameWork.Data.Launcher.configuration.Types.video_settings_type video_settings)
        {
            string format_name = "1080/59.94p"; // default 
            if (video_settings != null)
            {
                // Setup defaults
                int num_lines = video_settings.Yres;
                bool is_fielded = video_settings.Fielded;
                bool isResSD = ((num_lines == 480) || (num_lines == 576)) ? true : false;

                FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding color_coding = video_settings.ColorCoding;

                double frame_rate = (double)video_settings.FrameRate.N / (double)video_settings.FrameRate.D;
                if (is_fielded && frame_rate > 30)
                    frame_rate = 0.5 * frame_rate; // Get the field rate into the system list
                var aspectRatioList = new Dictionary<float, string>()
                    {
                        { 4.0f / 3.0f , "(4:3)" },
                        { 16.0f / 9.0f, "(16:9)" }
                    };
                string aspectRatio = "";
                foreach (var aspect in aspectRatioList)
                {
                    // Aspect ratios are matched by exact float equality. With no match the SD name
                    // still gets a trailing space and an empty tag.
                    if (aspect.Key == video_settings.AspectRatio)
                    {
                        aspectRatio = aspect.Value;
                        break;
                    }
                }
  

                if (color_coding == FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding.e_4_2_2_8_bit)
                    format_name = String.Format("{0}/{1}{2}", num_lines, frame_rate, is_fielded ? "i" : "p");
                else
                    format_name = String.Format("{0}/{1:0.00}{2}", num_lines, frame_rate, is_fielded ? "i" : "p");
                if (isResSD)
                {
                    format_name = String.Format("{0} {1}", format_name, aspectRatio);
                }
            }
            return format_name;
        }

        /// <summary>
        /// Null settings assume 4 channels, which gives "4ch Audio".
        /// </summary>
        string GetMatroxOutputAudioFormatName(FrameWork.Data.Launcher.configuration.Types.audio_settings_type audio_settings)
        {
            // Setup Defaults
            int num_ch = (audio_settings != null) ? audio_settings.NoChannels : 4;
            return String.Format("{0}ch Audio", num_ch);
        }
        #endregion
        #region Callbacks from Client
        /// <summary>
        /// All ganged calls pass every output's controller and the master name to
        /// PlaybackController's static helpers.
        /// </summary>
        public void SetPlaySpeedAll(int num, int den)
        {
            PlaybackController.Ganged_PlaySpeed(m_playas, num, den, m_master_playback_controller_name);
        }
        public void PlayAll()
        {
            var num = PlaybackController.DefaultPlaySpeedNum;
            var den = PlaybackController.DefaultPlaySpeedDen;
            // A default speed of 0 is replaced by 1/1, so PlayAll always gives a nonzero speed.
            if (num == 0)
                num = den = 1;
            PlaybackController.Ganged_PlaySpeed(m_playas, num, den, m_master_playback_controller_name);
        }
        public void StopAll()
        {
            PlaybackController.Ganged_Stop(m_playas, m_master_playback_controller_name);
        }
        public void JogAll(double delta, bool local)
        {
            PlaybackController.Ganged_Jog(m_playas, delta, local, m_master_playback_controller_name);
        }
        public void SkipAll(bool forward)
        {
            PlaybackController.Ganged_Skip(m_playas, forward, m_master_playback_controller_name);
        }
        #endregion
        #region Public Helper Functions

        public int NumInputs { get { return m_model.NumInputs; } }
        public int NumNetInOffsetIndex { get { return 0; } }
        public int NumNetInputMediaOffsetIndex { get { return 0; } }
        public int NumOverlayInputs { get { return 0; } }
        public int NumSwitcherInputs { get { return m_model.NumInputs; } }
        public Components.UI.VideoControls.TeeConfig TeeConfig { get { return null; } }

        public int GetNumTotalIOChannels()
        {
            return m_model.NumInputs;
        }

        /// <summary>
        /// The event fires only for a non-empty list with subscribers, but clipsAdded is read
        /// afterwards regardless, so it must not be null. The undo index assumes the clips were
        /// appended: 10 clips with 2 added gives 8. A negative index records no undo.
        /// </summary>
        public void ClipsAdded(List<Clip> clipsAdded, List<int> clipAngles)
        {
            if (ClipsAddedEvent != null && clipsAdded != null && clipsAdded.Count > 0)
            {
                ClipsAddedEvent(this, new ClipsAddedEventArgs(clipsAdded, clipAngles));
            }
            var idx = Ops.theWindow.GetCurrentClipsModel().Count - clipsAdded.Count;
            if (idx >= 0)
            {
                Ops.AddToUndoList(idx, clipsAdded, null, false);
            }
        }

        /// <summary>
        /// Undo is recorded with index -1 and the playlist flag set, even when nothing was added.
        /// </summary>
        public void PlaylistAdded(List<PlayListItem> playlistItemAdded)
        {
            if (PlaylistAddedEvent != null && playlistItemAdded != null && playlistItemAdded.Count > 0)
            {
                PlaylistAddedEvent(this, new PlaylistAddedEventArgs(playlistItemAdded));
            }
            Ops.AddToUndoList(-1, null, playlistItemAdded, true);
        }

        /// <summary>
        /// Wraps a single clip and angle into one-element lists so it shares ClipsAdded's event and
        /// undo handling.
        /// </summary>
        public void ClipAdded(Clip clip, int angle)
        {
            List<Clip> list = new List<Clip>();
            list.Add(clip);
            List<int> listAngles = new List<int>();
            listAngles.Add(angle);
            ClipsAdded(list, listAngles);
        }

        #endregion

        #region Control Channel Interface

        public void Init(String myName)
        {
            // Only the first call creates the server; later calls leave the existing one and its
            // name in place.
            init(myName);
        }

        /// <summary>
        /// Asks the proxy server to rebuild TrackNo tracks. The reply record_rebuilt sets CanExit
        /// in ProcessXml.
        /// </summary>
        public void RebuildRecordings()
        {
            XElement doc = new XElement("record_rebuild",
                new XAttribute("num_tracks", m_model.TrackNo));
            SendXmlString(ProxyServerName, doc.ToString());
        }


        public void Closing()
        {
            closing();
        }

        public void SendXmlString(String fcDestination, String xmlMessage)
        {
            send_xml_string(fcDestination, xmlMessage);
        }
        public void EnableClipAnglePreviewRendering(bool value)
        {
            m_renderingClipAngles = value;
            SendPlayerPrimaryControlXML(null);
        }

        #endregion Control Channel Interface

        #region Internal Operations

        private void init(String myName)
        {
            if (null == m_svr)
            {
                m_lifetime_control = new SubApplicationWrapper();
                m_svr = new Server(myName, this);
            }
        }

        /// <summary>
        /// Drops the lifetime wrapper and asks the launcher process to exit.
        /// </summary>
        private void closing()
        {
            if (m_lifetime_control != null)
                m_lifetime_control = null;
            Xml xml = new Xml(@"<exit/>");
            xml.Send("Application.Launcher");
        }

        /// <summary>
        /// Every outgoing message goes through here: the string is wrapped in an Xml object and
        /// sent to the named destination.
        /// </summary>
        private void send_xml_string(String fcDestination, String xmlMessage)
        {
            Xml xml = new Xml(xmlMessage);
            xml.Send(fcDestination);
        }

        /// <summary>
        /// Restarts recording by writing Recording false and then true. When the model raises
        /// "Recording" for each write, MainModelPropertyChanged sends stop_recording and then
        /// start_recording.
        /// </summary>
        private void DeferredRecordBreak(int track_no)
        {
            if (!m_model.Recording) // might have stopped already
                return;
            if (track_no != m_model.TrackNo) // This is for an old record chain, an antiquity, an anachronism, Do not entread
                return;
            m_model.Recording = false;
            m_model.Recording = true;
        }

        /// <summary>
        /// All three notifiers check Recording both before queueing and inside the queued action,
        /// because recording may stop while the action waits.
        /// </summary>
        private void NotifyRecordError(string msg)
        {
            if (!m_model.Recording) // might have stopped already
                return;

            // This ties up the UI thread, so drop an caught-up notifications
            if (m_dispatchedRecordDrop == null || m_dispatchedRecordDrop.Status != DispatcherOperationStatus.Pending)
            {
                m_dispatchedRecordDrop = m_app.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if (m_model.Recording) // might have stopped already
                    {
                        Components.UI.Config.NotificationSystem.Instance.AddMessage(msg,
                        Components.UI.Config.PriorityLevel.eCritical, false, false);
                    }
                }));
            }
        }

        /// <summary>
        /// The shown flag is set only when the notice is actually displayed, so a dropped or stale
        /// warning does not suppress the next one.
        /// </summary>
        private void NotifyRecordWarning(string msg, Components.UI.Config.PriorityLevel priorityLevel)
        {
            if (!m_model.Recording) // might have stopped already
                return;

            // This ties up the UI thread, so drop an caught-up notifications
            if (m_dispatchedRecordDrop == null || m_dispatchedRecordDrop.Status != DispatcherOperationStatus.Pending)
            {
                m_dispatchedRecordDrop = m_app.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if (m_model.Recording) // might have stopped already
                    {
                        Components.UI.Config.NotificationSystem.Instance.AddMessage(msg,
                        priorityLevel, false, false);
                        m_hevcWarningShown = true;
                    }
                }));
            }
        }

        /// <summary>
        /// Posts the critical dropped-recording notification, using the same coalescing as the
        /// error and warning notifiers.
        /// </summary>
        private void StopPlaybackForRecordingDrop()
        {
            if (!m_model.Recording) // might have stopped already
                return;

            // This ties up the UI thread, so drop an caught-up notifications
            if (m_dispatchedRecordDrop == null || m_dispatchedRecordDrop.Status != DispatcherOperationStatus.Pending)
            {
                m_dispatchedRecordDrop = m_app.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    if (m_model.Recording) // might have stopped already
                    {
                        string notify_format = TheApp.Resources["txt_ef_recording_dropped"] as string;
                        Components.UI.Config.NotificationSystem.Instance.AddMessage(notify_format,
                        Components.UI.Config.PriorityLevel.eCritical, false, false);
                    }
                }));
            }
        }

        /// <summary>
        /// Dispatches on the root element name. The refresh work and the notifications are posted
        /// to the UI dispatcher, and config uses a synchronous Invoke for its last step. The
        /// remaining handling runs on the thread that delivers the message.
        /// </summary>
        public override void ProcessXml(Xml p_msg)
        {
            if (m_model == null)
                return;

            XElement doc = XElement.Parse(p_msg.GetDataString());
            if (doc.Name == "record")
            {
                // Both attributes must be present, and the numbers must parse; Convert throws on
                // non-numeric text.
                if (m_app.Settings != null)
                {
                    string track_no_string = (string)doc.Attribute("track_no");
                    string timecode_string = (string)doc.Attribute("timecode");
                    if (!string.IsNullOrEmpty(timecode_string) && !string.IsNullOrEmpty(track_no_string))
                    {
                        // The timecode is read as DateTime ticks and only the time of day is kept:
                        // 13:05:07.250 gives 13*3600 + 5*60 + 7 + 0.25 = 47107.25 seconds. The
                        // date part is dropped, so the value returns to 0 at midnight.
                        Int64 ticks = Convert.ToInt64(timecode_string);
                        DateTime dt = new DateTime(ticks, DateTimeKind.Local);
                        double timecode = dt.Second + dt.Minute * 60 + dt.Hour * 60 * 60;
                        timecode = timecode + dt.Millisecond / 1000.0;


                        int track_no = Convert.ToInt32(track_no_string);
                        m_model.RecordingUpdate(track_no, timecode);

                    }
                }
            }
            else if (doc.Name == "record_break")
            {
                string track_no_string = (string)doc.Attribute("track_no");
                if (!string.IsNullOrEmpty(track_no_string))
                {
                    var track_no = Convert.ToInt32(track_no_string);

                    // Each break cancels any pending one and restarts the 3000 ms delay, so only
                    // the last break of a burst runs, with its own track number.
                    if (m_deferred_record_break != null)
                        m_deferred_record_break.Dispose();
                    m_deferred_record_break = DeferredAction.Create(() =>
                    {
                        DeferredRecordBreak(track_no);
                    });
                    m_deferred_record_break.Defer(TimeSpan.FromMilliseconds(3000));
                }
            }
            else if (doc.Name == "record_drop")
            {
                StopPlaybackForRecordingDrop();
            }
            else if (doc.Name == "record_error")
            {
                string error_msg = (string)doc.Attribute("error");
                if (!string.IsNullOrEmpty(error_msg))
                {
                    NotifyRecordError(error_msg);
                }
            }
            else if (doc.Name == "record_warning")
            {
                // The first message-style warning is only stored. From the second on, a notice is
                // raised until one has been shown; the second text is the one displayed.
                string warning_msg = (string)doc.Attribute("message");
                if (!string.IsNullOrEmpty(warning_msg))
                {
                    m_hevcRecordWarnings.Add(warning_msg);
                    if (m_hevcRecordWarnings.Count >= 2)
                    {
                        if (!m_hevcWarningShown)
                            NotifyRecordWarning(warning_msg, Components.UI.Config.PriorityLevel.eCritical);
                    }
                }
                // A separate warning attribute is always passed on, subject only to notification
                // coalescing, and it sets the record_chop_warning shortcut to 1.
                if (doc.Attribute("warning") != null)
                {
                    warning_msg = (string)doc.Attribute("warning");
                    if (!string.IsNullOrEmpty(warning_msg))
                    {
                        NotifyRecordWarning(warning_msg, Components.UI.Config.PriorityLevel.eCritical);
                        Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetAndSendState("record_chop_warning", 1);
                    }
                }
            }
            else if (doc.Name == "record_rebuilt")
            {
                m_model.CanExit = true;
            }
            else if (doc.Name == "record_inflight_length")
            {
                string seconds_string = (string)doc.Attribute("seconds");
                if (!string.IsNullOrEmpty(seconds_string))
                {
                    // The in-flight length is clamped to 0.25..3.0 seconds: 5 becomes 3.0, 0.1
                    // becomes 0.25, 1.5 stays. The static setter applies the value to all playback
                    // controllers.
                    PlaybackController.SafeReadOffset = Math.Max(Math.Min(Convert.ToDouble(seconds_string), 3.0), 0.25);
                }
            }
            else if (doc.Name == "exit")
            {
                // The handler is attached before shutdown begins, so once the dispatcher finishes
                // it marks the application exited and shuts it down.
                Application.Current.Dispatcher.ShutdownFinished += delegate (object sender, EventArgs e)
                {
                    Framework.UI.NetUtilities.ApplicationExited = true;
                    Application.Current.Shutdown();
                };
                Application.Current.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Send);
            }
            else if (doc.Name == "refresh")
            {
                // Only run_no "1" counts as the first refresh; a missing attribute counts as a
                // later one. The first refresh applies each output's loaded mode. Outputs with a
                // project get speed 0, and on later refreshes they are forced to live.
                string run = (string)doc.Attribute("run_no");
                var first_refresh = !string.IsNullOrEmpty(run) ? run == "1" : false;

                m_app.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    for (int i = 0; i < m_playas.Length; i++)
                    {
                        if (first_refresh)
                            m_playas[i].OutputModel.ApplyLoadedMode(); // Start in the configured mode

                        if (m_playas[i].CurrentProject != null)
                        {
                            m_playas[i].HUD.UpdatePlaybackSpeed(0);
                            if (!first_refresh)
                                m_playas[i].OutputModel.ActiveMode = OutputModel.Mode.eLive; // always start live the following times
                        }
                    }
                }));
            }
            else if (doc.Name == "config" && m_surface == null)
            {
                String sessionName = (String)doc.Attribute("session_name");
                String sessionTag = (String)doc.Attribute("session_tag");
                // Session name and tag are stored only as a pair, under both the long and short
                // property keys.
                if (sessionName != null && sessionTag != null)
                {
                    m_app.Properties["session_name"] = sessionName;
                    m_app.Properties["session_tag"] = sessionTag;
                    m_app.Properties["Session"] = sessionName; // shortened name
                    m_app.Properties["SessionTag"] = sessionTag; // shortened name
                }

                String shortcutConfigFile = null;
                String shortcutConfigPath = null;
                String extensionsFile = null;
                String fileBrowserFile = null;
                // eNumShortcutTypes serves as the "no directory" value until the matching element
                // sets a type.
                Components.UI.Config.DirectoryProperties.ShortcutType shortcut_dir = Components.UI.Config.DirectoryProperties.ShortcutType.eNumShortcutTypes;
                Components.UI.Config.DirectoryProperties.ShortcutType extensions_dir = Components.UI.Config.DirectoryProperties.ShortcutType.eNumShortcutTypes;
                Components.UI.Config.DirectoryProperties.ShortcutType filebrowser_dir = Components.UI.Config.DirectoryProperties.ShortcutType.eNumShortcutTypes;
                // Defaults for the shortcut channel names; the ui_input and ui_output children of
                // shortcuts_config override them when they carry a name.
                String ui_input_name = "UI|shortcuts:response";
                String ui_output_name = "surface:command";

                foreach (XElement element in doc.Elements())
                {
                    if (element.Name == "shortcuts_config")
                    {
                        shortcut_dir = Components.UI.Config.DirectoryProperties.GetShortcutType((String)element.Attribute("dir"));
                        shortcutConfigFile = (String)element.Attribute("filename");
                        foreach (XElement child in element.Elements())
                        {
                            if (child.Name == "ui_input")
                            {
                                String name = (String)child.Attribute("name");
                                if (name != null) ui_input_name = name;
                            }
                            else if (child.Name == "ui_output")
                            {
                                String name = (String)child.Attribute("name");
                                if (name != null) ui_output_name = name;
                            }
                        }
                    }
                    else if (element.Name == "input_config")
                    {
                        // The recorded inputs become 040's input definition, as in the switcher
                        // module; the column list behind the input settings' PTZ cameras waits for it.
                        Components.UI.Switcher.InputConfiguration.SetupInputConfig(element, doc.Element("audiomixer_config"));
                    }
                    else if (element.Name == "playback_configs")
                    {
                        String transition_path = (String)element.Attribute("transition");
                        if (transition_path != null)
                        {
                            m_app.Properties["transition"] = App.ReplacePathVars(transition_path, false);
                        }
                    }
                    else if (element.Name == "network_output_config")
                    {
                        // Each netout fills the output at its position, adding default items until
                        // one exists. A missing label becomes "(i)". The type attribute, compared
                        // case-insensitively, files the output as hardware input, dirty or clean,
                        // and the output is enabled. The block repeats until ChangedAndSync
                        // succeeds.
                        using (RootViewModel.ChangeBlock cb = new RootViewModel.ChangeBlock(Model.NetworkOutputConfiguration))
                        {
                            do
                            {
                                var counter = 0;
                                foreach (XElement output_element in element.Elements("netout"))
                                {
                                    while (Model.NetworkOutputConfiguration.Outputs.Count < counter + 1)
                                    {
                                        Model.NetworkOutputConfiguration.AddDefaultItemToList("Outputs", null);
                                    }
                                    Framework.UI.Video.Network.Output.Output netoutput = Model.NetworkOutputConfiguration.Outputs[counter];
                                    netoutput.Id = (string)output_element.Attribute("label") ?? "(i)";

                                    if ("hardware_input".Equals((string)output_element.Attribute("type"), StringComparison.OrdinalIgnoreCase))
                                    {
                                        Model.NetoutHwInputs.Add(netoutput);
                                    }
                                    if ("output_dirty".Equals((string)output_element.Attribute("type"), StringComparison.OrdinalIgnoreCase))
                                    {
                                        Model.NetoutDirtyOutputs.Add(netoutput);
                                    }
                                    if ("output_clean".Equals((string)output_element.Attribute("type"), StringComparison.OrdinalIgnoreCase))
                                    {
                                        Model.NetoutCleanOutputs.Add(netoutput);
                                    }

                                    netoutput.IsEnabled = true;
                                    counter = counter + 1;

                                }
                            }
                            while (!Model.NetworkOutputConfiguration.Owner.ChangedAndSync(cb));
                        }
                    }
                    else if (element.Name == "matrox_output_config")
                    {
                        if (m_matroxOutputConfigList == null)
                            m_matroxOutputConfigList = new List<MatroxOutputConfig>();

                        // Both format names are resolved once per element and shared by all of its
                        // output children; missing names are derived from the launcher's video and
                        // audio settings when those are available.
                        string videoFormatName = (string)element.Attribute("video_format_name");
                        // Check if the configuration specifies the format name.  If it doesn't specify the format name, then determine it from
                        // the actual ViewModel.  This would only occur for older configurations that didn't specify this new parameter
                        if (string.IsNullOrEmpty(videoFormatName) && Model.LauncherFc4 != null)
                        {
                            videoFormatName = GetMatroxOutputVideoFormatName(Model.LauncherFc4.GetData().VideoSettings);
                        }

                        string audioFormatName = (string)element.Attribute("audio_format_name");
                        // Check if the configuration specifies the format name.  If it doesn't specify the format name, then determine it from
                        // the actual ViewModel.  This would only occur for older configurations that didn't specify this new parameter
                        if (string.IsNullOrEmpty(audioFormatName) && Model.LauncherFc4 != null)
                        {
                            audioFormatName = GetMatroxOutputAudioFormatName(Model.LauncherFc4.GetData().AudioSettings);
                        }

                        foreach (var matChild in element.Elements())
                        {
                            // Each output child becomes one config entry in document order, which
                            // is the order ConfigureMatroxSDIOutputs uses to pair entries with
                            // devices. That happens on its next run, for example on the next
                            // device change.
                            if (matChild.Name == "output")
                            {
                                // Extract individual Matrox input attributes and send to MainModel
                                MatroxOutputConfig cfg = new MatroxOutputConfig();

                                int? type = (int?)matChild.Attribute("index");
                                if (type.HasValue)
                                {
                                    cfg.Index = type.Value;
                                }

                                cfg.VideoDestName = (string)matChild.Attribute("video_name");
                                cfg.AudioDestName = (string)matChild.Attribute("audio_name");

                                bool? clocked = (bool?)matChild.Attribute("clocked");
                                if (clocked.HasValue)
                                {
                                    cfg.Clocked = clocked.Value;
                                }

                                cfg.VideoFormatName = videoFormatName;
                                cfg.AudioFormatName = audioFormatName;

                                if (m_matroxOutputConfigList != null)
                                {
                                    m_matroxOutputConfigList.Add(cfg);
                                }
                            }

                        }
                    }
                    else if (element.Name == "output_format")
                    {
                        // Only the first settings child is read, and only the attributes present
                        // are copied into app properties as strings.
                        foreach (XElement output_settings in element.Elements())
                        {
                            if (output_settings.Name == "settings")
                            {
                                String xres = (String)output_settings.Attribute("xres");
                                if (xres != null) m_app.Properties["xres"] = xres;

                                String yres = (String)output_settings.Attribute("yres");
                                if (yres != null) m_app.Properties["yres"] = yres;

                                String interlaced = (String)output_settings.Attribute("interlaced");
                                if (interlaced != null) m_app.Properties["interlaced"] = interlaced;

                                String aspect = (String)output_settings.Attribute("aspect_ratio");
                                if (aspect != null) m_app.Properties["aspect_ratio"] = aspect;

                                String num = (String)output_settings.Attribute("frame_rate_numerator");
                                if (num != null) m_app.Properties["frame_rate_numerator"] = num;

                                String den = (String)output_settings.Attribute("frame_rate_denominator");
                                if (den != null) m_app.Properties["frame_rate_denominator"] = den;

                                String encodingSystem = (String)output_settings.Attribute("encoding_system");
                                if (encodingSystem != null) m_app.Properties["encoding_system"] = encodingSystem;
                                break;
                            }
                        }
                    }
                    else if (element.Name == "audio_format")
                    {
                        foreach (XElement audio_settings in element.Elements())
                        {
                            if (audio_settings.Name == "settings")
                            {
                                String sr = (String)audio_settings.Attribute("sample_rate");
                                if (sr != null) m_app.Properties["sample_rate"] = sr;

                                String nc = (String)audio_settings.Attribute("no_channels");
                                if (nc != null) m_app.Properties["no_channels"] = nc;
                                break;
                            }
                        }
                    }

                    else if (element.Name == "playback_defaults")
                    {
                        foreach (XElement playback_settings in element.Elements())
                        {
                            if (playback_settings.Name == "stills")
                            {
                                // The duration is stored even when the attribute is missing, in
                                // which case the property becomes null.
                                m_app.Properties["stills.duration"] = (String)playback_settings.Attribute("duration");
                            }
                            else if (playback_settings.Name == "transitions")
                            {
                                m_app.Properties["transitions.duration"] = (String)playback_settings.Attribute("duration");
                            }
                        }
                    }

                    else if (element.Name == "ui_config")
                    {
                        foreach (XElement ui_settings in element.Elements())
                        {
                            if (ui_settings.Name == "settings")
                            {                               
                                // A missing attribute gives 4.0; text that is not a number makes
                                // the double conversion throw.
                                MarkOutPreroll = ((double?)ui_settings.Attribute("mark_out_preroll")) ?? 4.0;
                                break;
                            }
                        }
                    }
                    else if (element.Name == "directories")
                    {
                        // Directories come from the launcher's directory pairs, not from this
                        // element's content, so LauncherFc4 must be set. Each non-empty path with
                        // a known tag is registered. For the four named tags the app property is
                        // set per path, so the last path wins.
                        using (var map_enumerator = m_model.LauncherFc4.GetData().DirectoryPairList.GetEnumerator()) //get mapping
                        {
                            while (map_enumerator.MoveNext()) // for each preference
                            {
                                var map_directory_pair = map_enumerator.Current;
                                var map_dir = Components.UI.Config.DirectoryProperties.GetShortcutType(map_directory_pair.Tag);
                                using (var dir_path_enumerator = map_directory_pair.PathsList.GetEnumerator())
                                {
                                    while (dir_path_enumerator.MoveNext()) // for each path
                                    {
                                        var directory = dir_path_enumerator.Current;
                                        if (!string.IsNullOrEmpty(directory) && (map_dir != Components.UI.Config.DirectoryProperties.ShortcutType.eNumShortcutTypes))
                                        {
                                            switch (map_directory_pair.Tag)
                                            {
                                                case "clips":
                                                    m_app.Properties["clips_dir"] = directory;
                                                    break;
                                                case "stills":
                                                    m_app.Properties["stills_dir"] = directory;
                                                    break;
                                                case "audio":
                                                    m_app.Properties["audio_dir"] = directory;
                                                    break;
                                                case "sessions":
                                                    m_app.Properties["session_dir"] = directory;
                                                    break;
                                            }

                                            Components.UI.Config.DirectoryProperties.SetProperties(map_dir, directory, "");
                                        }
                                    }
                                }
                            }
                        }
                        // Directory listeners are told once, after every pair has been registered.
                        Components.UI.Config.DirectoryProperties.InvokeDirectoriesSet(this);
                    }
                    else if (element.Name == "keyboard_config")
                    {
                        Components.UI.Config.DirectoryProperties.ShortcutType shc = Components.UI.Config.DirectoryProperties.GetShortcutType((String)element.Attribute("dir"));
                        var name = (String)element.Attribute("filename");
                    }
                    else if (element.Name == "extensions")
                    {
                        extensions_dir = Components.UI.Config.DirectoryProperties.GetShortcutType((String)element.Attribute("dir"));
                        extensionsFile = (String)element.Attribute("filename");
                    }
                    else if (element.Name == "filebrowser")
                    {
                        filebrowser_dir = Components.UI.Config.DirectoryProperties.GetShortcutType((String)element.Attribute("dir"));
                        fileBrowserFile = (String)element.Attribute("filename");
                    }
                    else if (element.Name == "record_configs")
                    {
                        // Paths without camera_num take a running number that counts only settings
                        // with a path. With three paths where the second says camera_num="4", they
                        // go to cameras 1, 4 and 3. A camera_num below 1 would index outside the
                        // list.
                        int ii = 1;
                        foreach (XElement record_settings in element.Elements())
                        {
                            if (record_settings.Name == "settings")
                            {
                                var path = (String)record_settings.Attribute("path");
                                if (path != null)
                                {
                                    int camera_num = ((int?)record_settings.Attribute("camera_num")) ?? ii;
                                    while (m_model.RecordPaths.Count < camera_num)
                                    {
                                        m_model.RecordPaths.Add(new List<string>());
                                    }
                                    // "%d" becomes "{0}" so the stored path can be filled in with
                                    // string.Format.
                                    m_model.RecordPaths[camera_num - 1].Add(path.Replace("%d", "{0}"));
                                    ii++;
                                }
                            }
                        }
                    }

                } // foreach element

                // Activate Shortcuts
                shortcutConfigPath = string.Empty;
                var shortcutLoaded = false;
                // Each directory of the shortcut type is tried with the file name appended
                // directly, and the first existing file initializes shortcuts. If none is found,
                // the debug message is written and a blocking message box is shown.
                if (!(String.IsNullOrEmpty(shortcutConfigFile) ||
                    String.IsNullOrEmpty(ui_output_name) ||
                    String.IsNullOrEmpty(shortcutConfigFile)))
                {
                    foreach (String dir in Components.UI.Config.DirectoryProperties.GetDirectories(shortcut_dir).Select(dir => dir + shortcutConfigFile))
                    {
                        if (System.IO.File.Exists(dir))
                        {
                            // Attach Shortcut System to C# sub-system
                            shortcutLoaded = true;
                            shortcutConfigPath = dir;
                            Components.UI.Shortcuts.Shortcuts.GetShortcuts().InitShortcuts(ui_input_name, ui_output_name, dir);
                            Components.UI.Shortcuts.SurfaceLookupTable.SetHumanReadable("Shatner", "3PXD820CS");
                            break;
                        }
                    }
                }
                if (!shortcutLoaded)
                {
                    //Shortcuts config file not found
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Shortcuts config not found", "WPF");
                    MessageBox.Show("Shortcuts config not found");
                }
                // Activate Extensions
                if (!String.IsNullOrEmpty(extensionsFile))
                {
                    // Extensions load from the first directory that holds the file; if none does,
                    // nothing is loaded.
                    foreach (String dir in Components.UI.Config.DirectoryProperties.GetDirectories(extensions_dir).Select(dir => dir + extensionsFile)){
                        if (System.IO.File.Exists(dir))
                        {
                            Components.UI.Config.ExtensionHandler.GetExtensionHandler().ParseExtensionsXML(dir);
                            break;
                        }
                    }
                }
                // Activate File Browers
                if (!String.IsNullOrEmpty(fileBrowserFile))
                {
                    // The file browser config uses only the first directory, without checking that
                    // the file exists.
                    String path = Components.UI.Config.DirectoryProperties.GetFirstDirectory(filebrowser_dir) + fileBrowserFile;
                    Components.UI.Config.FileBrowserHandler.GetFileBrowserHandler().ParseExtensionsXML(path);
                }
                // Creating the Surface here also closes the config branch against later config
                // messages.
                m_surface = new Surface(this, ui_output_name);
                m_surface.AttachToShortcuts();

                // Invoke blocks ProcessXml until the UI thread has created the Switcher40 view
                // model, run the EventConfigured handlers and published the shortcut page.
                if (EventConfigured != null)
                    m_app.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        m_swit40_surface = new Modules2.Replay.WPF.Switcher40.ViewModel(this);
                        EventConfigured.Invoke(this, EventArgs.Empty);
                        if (!string.IsNullOrEmpty(shortcutConfigPath))
                        {
                            var doc2 = XElement.Load(shortcutConfigPath);
                            // With the workspace feature on, the first element whose name
                            // attribute equals toggle_main_clip_playlist_pane, compared
                            // case-insensitively, is removed before publishing.
                            if (FrameWork.Versions.CLR.Access.Setting("/features/enable_clips_and_playlist_workspace").Equals("true"))
                            {
                                doc2.Elements().FirstOrDefault(x => x.Attributes().FirstOrDefault(attr =>
                                    attr.Name == "name") != null && x.Attributes().FirstOrDefault(attr =>
                                        attr.Name == "name").Value.Equals("toggle_main_clip_playlist_pane", StringComparison.OrdinalIgnoreCase))
                                    ?.Remove();
                            }
                            m_shortcut_config_dictionary.UpdatePage("shortcuts_config", doc2.ToString());
                        }
                    }));
            }
        }
        #endregion
        #region Destructors
        /// <summary>
        /// The finalizer only drops the Surface reference.
        /// </summary>
        ~MainController()
        {
            m_surface = null;
        }
        #endregion

        public delegate void AddedClipsEventHandler(object sender, ClipsAddedEventArgs e);
        public delegate void AddedPlaylistEventHandler(object sender, PlaylistAddedEventArgs e);

    }
}
