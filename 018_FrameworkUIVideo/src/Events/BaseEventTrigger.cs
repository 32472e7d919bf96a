using System;
using System.Linq;
using System.Windows.Threading;
using FrameWork.Debug.CLR;
using Framework.UI.Video.Macros;

namespace Framework.UI.Video.Events
{
    /// <summary>
    /// Abstract class that handles the triggering of event components
    /// </summary>
    public abstract class BaseEventTrigger : IMacroEventTrigger, Components.UI.Macros.IMacroEventComponent
    {
        /// <summary>
        /// Unique ID for this event component
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Friendly name for this event component
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Locally enabled for this event component
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Globally enabled true if this components associated event component manager globally enabled
        /// </summary>
        public bool IsGloballyEnabled
        {
            // Reads the shared manager's flag under its lock; gives false when there is no
            // manager.
            get
            {
                bool bEnabled = false;
                if (InstanceManager != null)
                {
                    lock (InstanceManager.SyncContext)
                    {
                        bEnabled = InstanceManager.GloballyEnabled;
                    }
                }
                return bEnabled;
            }
            set
            {
                // An equal value returns early. With no manager the getter gives false, so setting
                // true does nothing.
                if (value == this.IsGloballyEnabled) 
                { 
                    return; 
                }
                
                if (InstanceManager != null)
                {
                    lock (InstanceManager.SyncContext)
                    {
                        InstanceManager.GloballyEnabled = value;
                    }
                }
            }
        }

        /// <summary>
        /// Minimum time that must pass since last event before event can be triggered again
        /// </summary>
        public int MinimumDelayBetweenTriggers { get; set; }

        /// <summary>
        /// Set to DateTime.Now by the constructor, so the first Execute can also be delayed if
        /// MinimumDelayBetweenTriggers has not yet passed.
        /// </summary>
        private DateTime m_LastEventTime = DateTime.MinValue;

        private DispatcherTimer m_DelayEvent;

        /// <summary>
        /// Local instance of the event components manager
        /// </summary>
        protected MacrosComponentManager InstanceManager;

        /// <summary>
        /// Constructor that that registers self with parent manager
        /// </summary>
		/// <param name="manager">Instance of EventComponentManager from parent</param>
        protected BaseEventTrigger(MacrosComponentManager manager)
        {
            // An empty ID blocks Execute until a real ID is assigned.
            ID = Guid.Empty;
            IsEnabled = true;
            m_LastEventTime = DateTime.Now;
            InstanceManager = manager;
            
            if (InstanceManager != null)
            {
                // Registers this trigger with the shared manager at construction; the finalizer
                // unregisters it.
                InstanceManager.RegisterEvent(this);
            }
        }

        /// <summary>
        /// Destructor that unregisters this event component with the parent manager
        /// </summary>
        ~BaseEventTrigger()
        {
            if (InstanceManager != null)
            {
                InstanceManager.UnregisterEvent(this);
            }
        }

        /// <summary>
        /// Executes the event, which calls the matching macro if the 
        /// id and global/local enabled checks pass
        /// </summary>
        /// <returns>True if executed macro and false if not</returns>
        public bool Execute()
        {
            // Check appropriate enable state, validate the ID, and that the manager is set
            if (this.IsGloballyEnabled == false || this.IsEnabled == false || this.ID == Guid.Empty || InstanceManager == null)
            {
                return false;
            }

            // Clear any existing timers
            this.ClearTimer();
            
            bool bRet = false;
            string Event = (string.IsNullOrEmpty(this.Name) == true) ? "Event" : this.Name;
            TimeSpan ts = DateTime.Now.Subtract(this.m_LastEventTime);
            TimeSpan delay = TimeSpan.FromMilliseconds(this.MinimumDelayBetweenTriggers);

            // Execute event if the minimum delay time is met
            if (this.MinimumDelayBetweenTriggers == 0 || ts >= delay)
            {
                DebugOut.FrameworkDebugOutput(string.Format("Running {0}", Event), "MEVENT");
                // The last-run time is updated only when the event runs, not when it is delayed.
                bRet = InstanceManager.TriggerEvent(this, "macros", false);
                this.m_LastEventTime = DateTime.Now;
            }
            // Delay event if the minimum delay time was not met
            else
            {
                DebugOut.FrameworkDebugOutput(string.Format("Delaying {0}", Event), "MEVENT");
                // The timer waits the full delay rather than the time left: 500 ms when 300 ms
                // remained. It needs a thread with a running Dispatcher.
                m_DelayEvent = new DispatcherTimer(DispatcherPriority.Normal);
                m_DelayEvent.Interval = delay;
                m_DelayEvent.Tick += new EventHandler(ProcessDelayEvent);
                m_DelayEvent.Start();
            }

            // A delayed call returns false even though it runs later.
            return bRet;
        }

        /// <summary>
        /// Handles the call to execute the event component if a timer has been started to delay the event
        /// </summary>
        private void ProcessDelayEvent(object sender, EventArgs e)
        {
            string Event = (string.IsNullOrEmpty(this.Name) == true) ? "Event" : this.Name;
            DebugOut.FrameworkDebugOutput(string.Format("Triggered From {0} Delay", Event), "MEVENT");
            // Execute stops this timer and checks the delay again before running.
            Execute();
        }

        /// <summary>
        /// Clear any existing delay timer
        /// </summary>
        private void ClearTimer()
        {
            if (m_DelayEvent != null)
            {
                m_DelayEvent.Stop();
                m_DelayEvent = null;
            }
        }
    }
}
