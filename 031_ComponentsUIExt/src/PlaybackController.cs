/*
 * Turns player progress XML and player state into values a view can bind to, for one playback
 * input. PlaybackProgress parses a progress element into fields under a lock, and Swap copies
 * those fields out under the same lock. PlaybackController listens to the player's State, saves
 * loop and auto-play to the session section "Playback_Settings{n}", and watches the program tally
 * of the network output with the same index. When the tally changes, auto-play is on and a media
 * file is on the output, it plays the player, or recues and stops it. The constructor hooks the
 * state, then the tally, then loads settings, whose setters immediately push values back out.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using Framework.UI.Video;
using Framework.UI.Video.Playback;

using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Shortcuts;
using Framework.UI.Video.Network;

namespace Components.UI.Ext
{
    /// <summary>
    /// Identifies one of the many media playback instances in the system
    /// </summary>
    public class PlaybackProgress
    {
        /// <summary>
        /// Public fields are written together under lock(this) by Update; use Swap to read a set of
        /// values that belong together.
        /// </summary>
        public double m_Speed;
        public int m_ProjectId = -1;
        public long m_ProjectTime;
        public long m_ProjectLength;
        public int m_ItemId = -1;
        public int m_ItemCameraAngle;
        public int m_ItemThumbAngle = -1;
        /// <summary>
        /// Default of 30000/1001, about 29.97 fps, until the first Update.
        /// </summary>
        public double m_ItemFrameRate = (30.0 * 1000.0) / 1001.0;
        /// <summary>
        /// Stays -1.0 after Update when file_tc is missing or out of range.
        /// </summary>
        public double m_ItemTime;               // Time code pull in seconds
        public bool m_Islocalized;              // Particular media item is localized on local server
        public bool m_IsMediaMissing;           // Particular media item is (master) missing for some reason

        /// <summary>
        /// Every attribute falls back to a default when missing, so a sparse element resets fields
        /// rather than keeping earlier values. An attribute that is present but not an integer
        /// makes the explicit XAttribute conversion throw before anything is assigned.
        /// </summary>
        public void Update(XElement xml)
        {
            // Speed
            int speed_num = (int?)xml.Attribute("speed_num") ?? 0;
            int speed_den = (int?)xml.Attribute("speed_den") ?? 1;
            // Example: speed_num 1 and speed_den 2 give 0.5; with both missing the result is 0/1 =
            // 0.
            double speed = (double)speed_num / (double)speed_den;

            // Project Id/Time
            int proj_id = (int?)xml.Attribute("proj_id") ?? -1;
            long proj_time = (long?)xml.Attribute("project_time") ?? 0;
            long proj_len = (long?)xml.Attribute("project_len") ?? 0;
            int item_id = (int?)xml.Attribute("file_id") ?? -1;
            int video_num = (int?)xml.Attribute("stream_num") ?? 0;
            int aux_video_num = (int?)xml.Attribute("aux_stream_num") ?? -1;

            // Item frame rate
            double item_framerate = SwitcherProperties.Framerate;
            int item_frame_rate_num = (int?)xml.Attribute("file_fr_num") ?? 1;
            int item_frame_rate_den = (int?)xml.Attribute("file_fr_den") ?? 0;
            // The defaults (1, 0) fail this test, so the switcher frame rate is kept. A numerator
            // must exceed 1 and a denominator must be positive, e.g. 30000/1001 gives 29.97.
            if (1 < item_frame_rate_num && 0 < item_frame_rate_den)
                item_framerate = (double)item_frame_rate_num / (double)item_frame_rate_den;

            double item_timecode = -1.0;
            long file_tc = (long?)xml.Attribute("file_tc") ?? -1;
            // file_tc is read as DateTime ticks, and only the time of day is kept. Example: a
            // value at 01:02:03.500 gives 3 + 2*60 + 1*3600 = 3723, plus 0.5 = 3723.5 seconds.
            if ((0 <= file_tc) && (file_tc < DateTime.MaxValue.Ticks))
            {
                DateTime timecode = new DateTime(file_tc, DateTimeKind.Local);
                item_timecode = timecode.Second + timecode.Minute * 60 + timecode.Hour * 60 *60;
                item_timecode += timecode.Millisecond / 1000.0;
            }

            int is_localized = (int?)xml.Attribute("localized") ?? 0;
            // Only bit 0 counts: "3" gives true, "2" gives false.
            bool local = (0 != (is_localized & 0x01));

            int is_missing = (int?)xml.Attribute("media_missing") ?? 0;
            bool missing = (0 != (is_missing & 0x01));

            // Thread-safe update of values
            lock (this)
            {
                m_Speed = speed;
                m_ProjectId = proj_id;
                m_ProjectTime = proj_time;
                m_ProjectLength = proj_len;
                m_ItemId = item_id;
                m_ItemCameraAngle = video_num;
                m_ItemThumbAngle = aux_video_num;
                m_ItemFrameRate = item_framerate;
                m_ItemTime = item_timecode;
                m_Islocalized = local;
                m_IsMediaMissing = missing;
            }
        }

        /// <summary>
        /// Copy values from this object to another
        /// </summary>
        /// <param name="rhs">Target of copied values</param>
        public void Swap(PlaybackProgress rhs)
        {
            // Copies one way, this into rhs, despite the name; only this object is locked, not
            // rhs.
            lock (this)
            {
                rhs.m_Speed = m_Speed;
                rhs.m_ProjectId = m_ProjectId;
                rhs.m_ProjectTime = m_ProjectTime;
                rhs.m_ProjectLength = m_ProjectLength;
                rhs.m_ItemId = m_ItemId;
                rhs.m_ItemCameraAngle = m_ItemCameraAngle;
                rhs.m_ItemThumbAngle = m_ItemThumbAngle;
                rhs.m_ItemFrameRate = m_ItemFrameRate;
                rhs.m_ItemTime = m_ItemTime;
                rhs.m_Islocalized = m_Islocalized;
                rhs.m_IsMediaMissing = m_IsMediaMissing;
            }
        }
    }

    /// <summary>
    /// Binds one Player and its State for input m_InputNum. Loop and auto-play changes go to
    /// shortcuts or the player, and to the session; program tally changes drive play or stop.
    /// </summary>
    public class PlaybackController : INotifyPropertyChanged
    {

        #region Fields

        //declaration of private members
        private IExtApp m_app;

        private Player m_Player;
        private State m_PlayerState;
        private int m_InputNum;
        private bool m_IsAutoPlayEnabled;
        private bool m_IsLoopEnabled;
        private double m_Duration;
        #endregion Fields

        /// <summary>
        /// Whether the software has support for shortcuts
        /// </summary>
        public static bool SupportsShortcuts = FrameWork.Versions.CLR.Access.Setting("/features/supports_shortcuts").Equals("true", StringComparison.OrdinalIgnoreCase);


        #region Construction

        /// <summary>
        /// Constructor of PlaybackController
        /// </summary>
        public PlaybackController(int input_no, Player player)
        {
            // Is null when the running Application is not an IExtApp;
            // AttachTallyChangedEventHandlers and IsOnOutput then fail on it.
            m_app = Application.Current as IExtApp;

            m_InputNum = input_no;
            m_Player = player;
            // The state handler is attached only here. Assigning Player or PlayerState later only
            // raises PropertyChanged and does not move this subscription.
            m_PlayerState = player.State;
            if (m_PlayerState != null)
            {
                m_PlayerState.PropertyChanged += OnPlayerStatePropertyChanged;
            }

            // Tally hookup comes before settings, and DeSerializeSettings runs the setters, so
            // shortcut triggers and session writes can fire during construction.
            AttachTallyChangedEventHandlers();

            DeSerializeSettings();

        }


        #endregion Construction

        #region Properties

        #region Player Controls


        public Player Player
        {
            get
            {
                return m_Player;
            }
            set
            {
                if (m_Player == value)
                {
                    return;
                }
                m_Player = value;

                NotifyPropertyChanged("Player");
            }
        }

        public State PlayerState
        {
            get
            {
                return m_PlayerState;
            }
            set
            {
                if (m_PlayerState == value)
                {
                    return;
                }
                m_PlayerState = value;

                NotifyPropertyChanged("PlayerState");
            }
        }

        #endregion Player Controls

        #region Auto Play Property

        public bool IsAutoPlayEnabled
        {
            get
            {
                return m_IsAutoPlayEnabled;
            }
            set
            {
                if (m_IsAutoPlayEnabled == value)
                {
                    return;
                }
                m_IsAutoPlayEnabled = value;

                NotifyPropertyChanged("IsAutoPlayEnabled");

                // Runs only on a real change, after listeners have already seen the new value.
                SetAutoPlayEnabled(value);
            }

        }

        #endregion Auto Play Property

        #region Loop Property

        public bool IsLoopEnabled
        {
            get
            {
                return m_IsLoopEnabled;
            }
            set
            {
                if (value == m_IsLoopEnabled)
                {
                    return;
                }
                m_IsLoopEnabled = value;

                NotifyPropertyChanged("IsLoopEnabled");

                // Same as auto-play: a real change is notified first, then applied and saved.
                SetLoop(value);
            }
        }

        #endregion Loop Property

        #region Duration Property

        /// <summary>
        /// In seconds, converted from the player state's 100 ns ticks in
        /// OnPlayerStatePropertyChanged.
        /// </summary>
        public double Duration
        {
            get
            {
                return m_Duration;
            }
            set
            {
                if (value == m_Duration)
                {
                    return;
                }

                m_Duration = value;

                NotifyPropertyChanged("Duration");
            }
        }

        #endregion Duration Property
        #endregion Properties

        #region Methods


        #region To change inner values

        private void SetLoop(bool value)
        {
            // With shortcuts, the change goes through a 1-based control name (input 0 uses
            // "input1_loop_mode_toggle"); without them it is set straight on the player.
            if (SupportsShortcuts)
            {
                ShortcutEventArgs shortcutEventArgs = new ShortcutEventArgs();
                shortcutEventArgs.Value = value;
                string controlName = string.Format("input{0}_loop_mode_toggle", m_InputNum + 1);
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(controlName, shortcutEventArgs);
            }
            else
            {
                if (m_Player != null)
                {
                    m_Player.Loop = value;
                }
            }

            // The field already holds the new value here, because the setter assigns it before
            // calling this.
            SessionHandler.GetSessionHandler().SetAttribute("loop", IsLoopEnabled.ToString(), string.Format("Playback_Settings{0}", m_InputNum), true);
        }

        /// <summary>
        /// Without shortcuts, auto-play is not sent to the player; it is only saved and checked in
        /// UpdatePlayerStates.
        /// </summary>
        private void SetAutoPlayEnabled(bool value)
        {
            if (SupportsShortcuts)
            {
                ShortcutEventArgs shortcutEventArgs = new ShortcutEventArgs();
                shortcutEventArgs.Value = value;
                string controlName = string.Format("input{0}_autoplay_mode_toggle", m_InputNum + 1);
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(controlName, shortcutEventArgs);
            }
            SessionHandler.GetSessionHandler().SetAttribute("auto_play", IsAutoPlayEnabled.ToString(), string.Format("Playback_Settings{0}", m_InputNum), true);
        }

        #endregion To change inner values

        /// <summary>
        /// Compares the exact type, so a subclass of MediaFileModel does not count; m_InputNum must
        /// be a valid index into the controller list.
        /// </summary>
        public bool IsOnOutput()
        {
            // returns true if currently playback is in output
            return (m_app.ExtInputVideoSourceControllerList[m_InputNum].CurrentExternalSource != null &&
                    m_app.ExtInputVideoSourceControllerList[m_InputNum].CurrentExternalSource.GetType() == typeof(MediaFileModel));
        }

        #region Eventhandlers and methids accociated with eventhandlers


        private void OnPlayerStatePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            State senderPlayerState = sender as State;
            if (senderPlayerState == null)
            {
                return;
            }

            // When shortcuts are off, an "IsPlaying" change falls through to the Duration test and
            // does nothing.
            if (SupportsShortcuts && e.PropertyName == "IsPlaying")
            {
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState(string.Format("input{0}_play", m_InputNum + 1), senderPlayerState.IsPlaying);
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState(string.Format("input{0}_stop", m_InputNum + 1), !senderPlayerState.IsPlaying);
            }
            else if (e.PropertyName == "Duration")
            {
                // Convert 100 nanosecond ticks to seconds.
                Duration = Framework.UI.FixedConvert.ToDouble(senderPlayerState.Duration) / (1000.00 * 1000.00 * 10.00);
            }
        }

        private void OnProgramTallyChanged(object sender, EventArgs e)
        {
            // Tally events are moved to the UI dispatcher asynchronously and skipped once
            // dispatcher shutdown has begun.
            if (Application.Current != null && Application.Current.Dispatcher != null && !Application.Current.Dispatcher.HasShutdownStarted)
            {
                try
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // A sender that is not a Tally becomes null, so UpdatePlayerStates makes
                        // no change.
                        UpdatePlayerStates(sender as Framework.UI.Video.Network.Tally);

                    }));
                }
                catch (TaskCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// if only on output, then play, pause or stop.
        /// </summary>
        /// <param name="networkTally"></param>
        private void UpdatePlayerStates(Framework.UI.Video.Network.Tally networkTally)
        {
            if (networkTally != null && m_Player != null)
            {
                if (IsAutoPlayEnabled && IsOnOutput())
                {
                    using (RootViewModel.ChangeBlock changeBlock = new RootViewModel.ChangeBlock(m_app.PlaybackSettings))
                    {
                        // The writes are repeated until ChangedAndSync reports success for this
                        // change block.
                        do
                        {
                            if (networkTally.IsOnProgram)
                            {
                                m_Player.Play = true;
                            }
                            else // set pause
                            {
                                // Off program, the player is recued and then stopped instead of
                                // paused in place.
                                m_Player.Recue = true;
                                m_Player.Stop = true;
                            }
                        }
                        while (!m_app.PlaybackSettings.Owner.ChangedAndSync(changeBlock));
                    }
                }
            }
        }


        #endregion Eventhandlers and methids accociated with eventhandle


        #region Other Utility Functions
        /// <summary>
        /// A missing loop attribute means false and a missing auto_play means true; a stored value
        /// other than a bool string makes bool.Parse throw. Setters act only on change, so default
        /// loop=false does nothing, while auto-play=true fires its setter and writes itself back.
        /// </summary>
        private void DeSerializeSettings()
        {
            SessionHandler sessionhanadler = SessionHandler.GetSessionHandler();
            string sectionName = "Playback_Settings" + m_InputNum.ToString();
            string val = string.Empty;

            val = sessionhanadler.GetAttribute("loop", sectionName);
            IsLoopEnabled = !string.IsNullOrEmpty(val) ? bool.Parse(val) : false;


            val = sessionhanadler.GetAttribute("auto_play", sectionName);
            IsAutoPlayEnabled = !string.IsNullOrEmpty(val) ? bool.Parse(val) : true;

        }

        /// <summary>
        /// Outputs and inputs are matched by index. If there are too few outputs, defaults are
        /// added until Count is m_InputNum+1; e.g. input 3 with 2 outputs adds two.
        /// </summary>
        private void AttachTallyChangedEventHandlers()
        {
            // Tally state is based on a network output.  keyers/playback instances map 1:1 with outputs.  If there aren't outputs, then the tally event doesn't really matter.
            if (m_InputNum >= m_app.NetworkOutputConfiguration.Outputs.Count)
            {
                // add new output with atleast same number as loop since we are using parallel collection
                using (RootViewModel.ChangeBlock changeBlock = new RootViewModel.ChangeBlock(m_app.NetworkOutputConfiguration))
                {
                    do
                    {
                        while (m_app.NetworkOutputConfiguration.Outputs.Count <= m_InputNum)
                        {
                            m_app.NetworkOutputConfiguration.AddDefaultItemToList("Outputs");
                        }
                    }
                    while (!m_app.NetworkOutputConfiguration.Owner.ChangedAndSync(changeBlock));
                }
            }
            // Subscribes to the output with the same index; this class has no matching
            // unsubscribe.
            m_app.NetworkOutputConfiguration.Outputs[m_InputNum].Tally.IsOnProgramChanged += OnProgramTallyChanged;
        }
        #endregion Other Utility Functions

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised for Player, PlayerState, IsAutoPlayEnabled, IsLoopEnabled and Duration, each only
        /// when the value actually changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// To notify Properties changes to Controls on View
        /// </summary>
        /// <param name="property">Property Name</param>
        protected void NotifyPropertyChanged(String property)
        {
            // raise the event to notify the update to UI controls
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion


        #endregion Methods
    }
}
