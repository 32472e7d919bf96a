using FrameWork.Communication3.CLR;
using FrameWork.TimeCode.CLR;
using FrameWork.Versions.CLR;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.ComponentModel;
using System.Xml.Linq;

using XServer = FrameWork.Communication3.CLR.Server;
using XTimecode = FrameWork.TimeCode.CLR.Timecode;
using Components.UI.Config;

namespace Framework.UI.Video
{
    /// <summary>
    /// Class defines the master timecode object.
    /// </summary>
    public class MasterTimecode : CommunicationsServerInterface, INotifyPropertyChanged
    {
        #region Private Members

        private long m_embedded_timecode;
        private bool m_use_system_clock;
        private string m_receiveServerName = "UI|replay_ui:response";
        private XTimecode TimecodeInstance;
        private TimeSpan m_StartTime = TimeSpan.MinValue;
        private TimeSpan m_EndTime = TimeSpan.MinValue;
        private String m_CurrentTimecode;
        /// <summary>
        /// Used until switcher properties or a master_clock message supply a rate.
        /// </summary>
        private double m_Framerate = 29.97003;

        /// <summary>
        /// Pause in milliseconds between worker ticks, so the clock is sampled at about 66 Hz.
        /// </summary>
        public readonly int UPDATE_MILLISECONDS_GAP = 15;
        /// <summary>
        /// Set by the worker when it queues the tick action and cleared by that action, so at most
        /// one tick waits on the dispatcher.
        /// </summary>
        private bool isUpdateOnDispatcherStack = false;
        private bool isExiting = false;

        private bool m_IsLocked = false;
        #endregion

        /// <summary>
        /// Class member: date/time store field.
        /// </summary>
        private static DateTime ms_DateTimeStore;
        /// <summary>
        /// Instance member: date/time store field.
        /// </summary>
        private DateTime m_DateTimeStore;
        #region Singletron
        /// <summary>
        /// <para>Class member: store field for the singleton.</para>
        /// </summary>
        public static MasterTimecode Singleton;

        /// <summary>
        /// Class member: singleton accessor method.
        /// </summary>
        /// <value>
        /// <para>The currently instantiated singleton.</para>
        /// </value>
        public static MasterTimecode CurrentMasterTimecode {
            get {
                // In design mode this always returns null and never builds an instance.
                if (m_DesignMode) {
                    // The property will return null when in the Expression Blend 
                    // design mode.
                    Singleton = null;
                    // Null is returned because the container for UserControls 
                    // that use the singleton can then more readily act 
                    // appropriately.
                } else if (Singleton == null) {
                    // Created on first access, which starts the worker thread and hooks
                    // application exit.
                    Singleton = new MasterTimecode();
                }
                return Singleton;
            }
        }

        /// <summary>
        /// Overwritten by the static constructor; it ends up true only when a main window exists
        /// and is in design mode.
        /// </summary>
        private static bool m_DesignMode = true;
        #endregion
        #region Properties
        /// <summary>
        /// Occurs when the timecode changes from the device.
        /// </summary>
        public event EventHandler TimecodeChanged;

        /// <summary>
        /// Gets or sets the value of the start time.
        /// </summary>
        public TimeSpan StartTime {
            get {
                return m_StartTime;
            }
            set {
                m_StartTime = value;
            }
        }

        /// <summary>
        /// Gets or sets the end time.
        /// </summary>
        public TimeSpan EndTime {
            get {
                return m_EndTime;
            }
            set {
                m_EndTime = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of the framerate.
        /// </summary>
        public double Framerate {
            get {
                return m_Framerate;
            }
            set {
                m_Framerate = value;
            }
        }

        /// <summary>
        /// Gets or sets locked status of the timecode.
        /// </summary>
        public bool IsLocked {
            get {
                return m_IsLocked;
            }
            set {
                m_IsLocked = value;
            }
        }

        /// <summary>
        /// Gets or sets the current timecode.
        /// </summary>
        public String CurrentTimecode {
            get {
                return m_CurrentTimecode;
            }
            set {
                m_CurrentTimecode = value;
            }
        }

        /// <summary>
        /// Gets or sets the date/time field.
        /// </summary>
        public DateTime CurrentTimeData {
            get {
                return m_DateTimeStore;
            }
            set {
                m_DateTimeStore = value;
            }
        }

        /// <summary>
        /// Gets or sets the embedded timecode.
        /// </summary>
        public long EmbeddedTimecode {
            get {
                return m_embedded_timecode;
            }
            set {
                m_embedded_timecode = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether we should use embedded timecode.
        /// </summary>
        public static Boolean Feature_UsingEmbeddedTimecode {
            get {
                // The setting is read on every access, and only the exact text "true" enables the
                // feature.
                return (string.Compare(Access.Setting("/features/using_embedded_timecode"), "true") == 0);
            }
        }
        #endregion

        #region Constructor

        static MasterTimecode()
        {
            // The main window is a UI object, so the designer check is run through the UI thread.
            NetUtilities.InvokeIfNecessary(() => {
                m_DesignMode = Application.Current != null
                    && Application.Current.MainWindow != null
                    && DesignerProperties
                        .GetIsInDesignMode(Application.Current.MainWindow);
            });
        }

        private MasterTimecode()
        {
            // The message server is created only in embedded mode, where master_clock messages
            // feed the clock.
            if (Feature_UsingEmbeddedTimecode) {
                init();
            }

            if (SwitcherProperties.PropertiesSet) {
                // For example, 30000/1001 gives about 29.97.
                m_Framerate = (double)SwitcherProperties.FramerateNumerator / SwitcherProperties.FramerateDenominator;
            }

            // Runs on the dispatcher. It formats the time of day, updates the lock state, raises
            // TimecodeChanged with a null sender, and then lets the worker queue again.
            m_TickAction = new Action(() => {
                CurrentTimecode = TimeToTimecode(m_DateTimeStore.TimeOfDay, m_Framerate);
                // Hardware mode asks the timecode device. Embedded mode counts as locked only with
                // positive ticks received and the system clock not in use.
                Boolean isLocked = !Feature_UsingEmbeddedTimecode
                    ? GetIsTimecodeLocked(TimecodeInstance)
                    : ((m_embedded_timecode > 0) && !m_use_system_clock);
                if (IsLocked != isLocked) {
                    IsLocked = isLocked;
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Timecode Locked: " + IsLocked);
                }

                if (TimecodeChanged != null) {
                    TimecodeChanged(null, EventArgs.Empty);
                }

                isUpdateOnDispatcherStack = false;
            });
            // A background thread does not keep the process alive. isExiting ends the loop once
            // the application exits.
            var timecodeThread = new Thread(new ThreadStart(UpdateThreadProc)) { Name = "UI:MasterTimecodeThread", IsBackground = true };
            timecodeThread.Start();
            System.Windows.Application.Current.Exit += OnExit;
        }

        private void UpdateThreadProc()
        {
            while (!isExiting) {
                Thread.Sleep(UPDATE_MILLISECONDS_GAP);

                // Exceptions are logged, so a failing tick does not end the loop.
                ExceptionLogger.PerformActionAndLogExceptions(ThreadTick);
            }
        }

        private void ThreadTick()
        {
            if (!Feature_UsingEmbeddedTimecode) {
                // The device instance is requested again on each tick while it is still null.
                if (TimecodeInstance == null) {
                    TimecodeInstance = XTimecode.GetTimecodeInstance();
                }
                m_DateTimeStore = GrabTimecode(TimecodeInstance);
            } else if (m_use_system_clock) {
                m_DateTimeStore = DateTime.Now;
            } else if (m_embedded_timecode > 0) {
                m_DateTimeStore = new DateTime(m_embedded_timecode);
            } else {
                // No source is available, so the time of day reads as zero.
                m_DateTimeStore = DateTime.MinValue;
            }

            // The stored time still updates every tick, but a new dispatcher update is queued only
            // after the last one has run.
            if (isUpdateOnDispatcherStack) return;
            isUpdateOnDispatcherStack = true;
            m_TickAction.BeginInvokeIfNecessary();
        }

        /// <summary>
        /// Class member: property getter: return the current timecode from the SDI frame waygon
        /// </summary>
        /// <returns>The current DateTime stored from the SDI frame. </returns>
        private static DateTime GrabTimecode(XTimecode tc)
        {
            // A missing device yields DateTime.MinValue rather than an exception.
            if (tc != null) {
                ms_DateTimeStore = new DateTime(tc.CurrentTime);
            } else {
                ms_DateTimeStore = DateTime.MinValue;
            }
            return ms_DateTimeStore;
        }

        private static bool GetIsTimecodeLocked(XTimecode tc)
        {
            return (tc != null) && tc.IsLocked;
        }

        #endregion
        #region Helpers
        /// <summary>
        /// Class member: converts a TimeSpan and framerate to a timecode.
        /// </summary>
        /// <param name="timespan">The TimeSpan field which will be converted to a Timecode</param>
        /// <param name="framerate">The framerate to use in the calculation</param>
        /// <returns>The string represntation of the timecode</returns>
        public static string TimeToTimecode(TimeSpan timespan, double framerate)
        {
            // The cycle is one day, 86400 s. For example, 90000 s wraps to 3600 s and −10 s
            // becomes 86390 s.
            double cycleDuration = TimeSpan.FromDays(1).TotalSeconds;

            double timeSeconds = timespan.TotalSeconds;
            while (cycleDuration < timeSeconds) {
                timeSeconds -= cycleDuration;
            }
            while (timeSeconds + cycleDuration < cycleDuration) {
                timeSeconds += cycleDuration;
            }
            return TimeCodeUtilities.ConvertSecondsToString(timeSeconds, framerate);
        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// Completes cleanup activities prior to exiting the application.
        /// </summary>
        /// <param name="sender">The object (if any) that raised this event.</param>
        /// <param name="e">Any event data associated with this event.</param>
        private void OnExit(object sender, ExitEventArgs e)
        {
            // The worker sees this within one gap and stops.
            isExiting = true;
        }
        #endregion
        // -- Utility Methods

        /// <summary>
        /// Sends string as XML to the specified location.
        /// </summary>
        /// <param name="fcDestination">The fc destination.</param>
        /// <param name="xmlMessage">xml message to be transmitted</param>
        public void SendXmlString(string fcDestination, string xmlMessage)
        {
            transmit_xml(fcDestination, xmlMessage);
        }

#region INotifyPropertyChanged Members

        /// <summary>
        /// Trigger when component property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Manually raise property change event
        /// </summary>
        /// <param name="property">Property name</param>
        public void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

#endregion
        // -- Private Methods

        private Server m_svr;
        
        private Action m_TickAction;

        // initializes the object
        private void init()
        {
            if (m_svr == null) {
                if (!string.IsNullOrEmpty(m_receiveServerName)) {
                    m_svr = new XServer(m_receiveServerName, this);
                }
            }
        }

        // transmits XML out to the given destination
        private void transmit_xml(string fcDestination, string xmlMessage)
        {
			Xml x = new Xml(xmlMessage);
			x.Send(fcDestination);
        }

        // -- Overrides

        /// <summary>
        /// Processes XML string data.
        /// </summary>
        /// <param name="msg">The XML message to process.</param>
        public override void ProcessXml(Xml msg)
        {
            // The root element name selects the action. "refresh" and unknown names change
            // nothing.
            XElement doc = XElement.Parse(msg.GetDataString());

            // −1 ticks means no timecode. The rate keeps its current value unless switcher properties are set.
            long timecode_ticks = -1;
            bool use_system_time = false;
            double frame_rate = m_Framerate;
            if (SwitcherProperties.PropertiesSet) {
                frame_rate = (double)SwitcherProperties.FramerateNumerator / SwitcherProperties.FramerateDenominator;
            }

            switch (doc.Name.ToString()) {
                case "refresh":
                    break;
                case "master_clock":
                    timecode_ticks = ((long?)doc.Attribute("timecode")) ?? -1;

                    if (timecode_ticks > 0) {
                        // The defaults 1 and 0 fail the check below, so the message rate is used
                        // only when both attributes are present with n > 1 and d > 0. For example,
                        // 60000/1001 ≈ 59.94.
                        int renderFrameRateNumerator = ((int?)doc.Attribute("frame_rate_n")) ?? 1;
                        int renderFrameRateDenominator = ((int?)doc.Attribute("frame_rate_d")) ?? 0;
                        if (1 < renderFrameRateNumerator && 0 < renderFrameRateDenominator) {
                            frame_rate = (double)renderFrameRateNumerator / renderFrameRateDenominator;
                        }
                    }
                    use_system_time = ((bool?)doc.Attribute("use_system_time")) ?? false;

                    // The three fields are written together on the dispatcher, after the message
                    // is parsed.
                    NetUtilities.BeginInvokeIfNecessary(() => {
                        m_Framerate = frame_rate;
                        m_embedded_timecode = timecode_ticks;
                        m_use_system_clock = use_system_time;
                    });
                    break;
            }
        }
    }
}
