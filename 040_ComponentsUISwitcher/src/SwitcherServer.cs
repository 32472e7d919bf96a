/*
 * Receives XML messages from the switcher process over a communications server and hands them to
 * the UI-side Switcher module. The ProcessXml override only queues the raw text into a blocking
 * queue. A background thread started by the constructor takes messages one at a time, parses them
 * and dispatches on the root element name. Most handlers marshal their work to the WPF dispatcher,
 * some synchronously and some queued. The loop stops taking new messages once the session exit
 * event sets m_IsExiting.
 */
using Components.UI.Switcher.Interfaces.Constants;

using FrameWork.Communication3.CLR;
using FrameWork.Win32Utilities;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Switcher;
using Components.UI.Shortcuts;
using WindowsInput;

namespace Components.UI.Switcher
{
    /// <summary>
    /// Holds the Server endpoint and the queue between the thread that delivers messages and the
    /// worker that processes them.
    /// </summary>
    public class SwitcherServer : CommunicationsServerInterface
    {
        private StringBuilder sb = new StringBuilder();

        public const double SwitcherMemoryWarningMedium = 65.0;
        public const double SwitcherMemoryWarningHigh = 75.0;
        public const double SwitcherMemoryWarningSevere = 85.0;

        /// <summary>
        /// Number of VirtualInput columns in the shared column list, counted once in the
        /// constructor; later column changes do not update it.
        /// </summary>
        private int m_VICount = 0;

        private Server m_server;
        /// <summary>
        /// Set by the exit handler and read by the worker loop and the switcher_response branch. It
        /// is checked only between messages, so a worker blocked in Take keeps waiting until one
        /// more message arrives.
        /// </summary>
        private bool m_IsExiting = false;
        
        string[] SuffixlayerState =
        {
            "_dsk1_value",
            "_dsk2_value",
            "_dsk3_value",
            "_dsk4_value",
            "_ftb_value"
        };

        double[] lastLayerSpeed = new double[5];
        List<double> viPositionA = new List<double>(8);
        List<double> viPositionB = new List<double>(36);
        List<double> FTBValues = new List<double>(9);

        List<double> lastTbarPositions = new List<double>(36);
        List<double> lastFtbTbarPositions = new List<double>(9);

        double[] viBackgroundSpeed = new double[8];
        double[] lastViBackgroundSpeed = new double[8];
        double[] ftbLayerSpeed = new double[9];

        Components.UI.Shortcuts.Shortcuts shortcut = Components.UI.Shortcuts.Shortcuts.GetShortcuts();

        private ColumnList m_ColumnList = Switcher.TheColumnList;

        XmlSchemaSet schema_ftb = new XmlSchemaSet();
        XmlSchemaSet schema_overlay_settings = new XmlSchemaSet();
        XmlSchemaSet schema_switcher_state = new XmlSchemaSet();
        XmlSchemaSet schema_tbar_state = new XmlSchemaSet();
        XmlSchemaSet schema_output_settings = new XmlSchemaSet();

        double[] lastLayerPosition = new double[] { double.MinValue, double.MinValue, double.MinValue, double.MinValue, double.MinValue };

        /// <summary>
        /// Unbounded first-in-first-out queue between ProcessXml, which adds, and the worker
        /// thread, which takes, so messages are handled in arrival order.
        /// </summary>
        private BlockingCollection<String> switcherMessages = new BlockingCollection<string>(new ConcurrentQueue<string>());

        private readonly Object lockSwitcherMessagesList = new Object();
        private EventWaitHandle _WaitHandle = new AutoResetEvent(false);

        #region CTOR

        public SwitcherServer(string frameCommPoint)
        {
            SessionHandler.GetSessionHandler().SaveForExit += OnTCHDExit;
            
            m_VICount = m_ColumnList.Count(col => col.Type == ColumnType.VirtualInput);

            // The server gets this instance as its handler. Messages it delivers before the worker
            // thread starts wait in switcherMessages, which already exists from field
            // initialisation.
            m_server = new Server(frameCommPoint, this);

            // IsBackground lets the process end even while this thread is blocked in Take.
            Thread threadProcessSwitcherMessages = new Thread(ProcessSwitcherMessagesThreadProc)
            {
                Name = "UI.ProcessSwitcherMessages",
                Priority = ThreadPriority.Normal,
                IsBackground = true
            };
            
            threadProcessSwitcherMessages.Start();
        }

        private void ProcessSwitcherMessagesThreadProc()
        {
            // Each pass handles one message, so the exit flag is rechecked after every message.
            while (!m_IsExiting)
            {
                ExceptionLogger.PerformActionAndLogExceptions(ProcessSwitcherMessages);
            }
        }
        
        private void ProcessSwitcherMessages()
        {
            string message = null;
            // Take blocks until ProcessXml adds a message.
            message = switcherMessages.Take();

            if (message != null)
            {
                XElement xe_inc_msg = null;

                try
                {
                    // Malformed XML is written to debug output together with the raw text, and the
                    // message is dropped; the loop continues with the next one.
                    xe_inc_msg = XElement.Parse(message);
                }
                catch(XmlException e)
                {
                    Utilities.FrameworkDebugOutput(e.Message);
                    Utilities.FrameworkDebugOutput(message);
                    return;
                }

                if (xe_inc_msg == null)
                {
                    return;
                }

                switch(xe_inc_msg.Name.LocalName)
                {
                    case "refresh":
                        {
                            // Invoke runs synchronously on the UI thread, so this worker takes no
                            // further message until refresh handling is done. ModuleRefreshCalled
                            // stays false while the state is rebuilt and resent, which happens
                            // only when an earlier refresh was already seen. It is set true before
                            // the module-ready event is raised.
                            Application.Current.Dispatcher.Invoke(
                            new Action(
                              () =>
                              {
                                  Switcher.ModuleRefreshCalled = false;
                                  if (Switcher.RefreshAlreadyCalled)
                                  {
                                      Switcher.StartCheckingRefCount = true;
                                      Switcher.SwitcherdAskedToBuildXMLStateAndSend();
                                  }

                                  Switcher.ModuleRefreshCalled = true;
                                  Switcher.OnSwitcherModuleReady(EventArgs.Empty);
                              }));
                            return;
                        }
                    case "switcher_response":

                        if (!m_IsExiting && Application.Current != null)
                        {
                            // Synchronous, so IncomingMessage has finished updating Switcher
                            // before bFinishedLoading is read below on this worker thread.
                            Application.Current.Dispatcher.Invoke(new Action<XElement>(
                                xe_inc_msg =>
                                {
                                    //the main part of the switcher module receiving xml messages
                                    //from this communication layer and the switcher
                                    //process (server)
                                    //calls function in switcher module to process
                                    //the xml message
                                    Switcher.IncomingMessage(xe_inc_msg);
                                }), xe_inc_msg);
                        }

                        if (Switcher.bFinishedLoading == false && Switcher.RefreshAlreadyCalled == true)
                        {
                            // Queued at Background priority, so FinishedSwitcherLoading runs after
                            // dispatcher work of higher priority that is already pending; this
                            // thread does not wait for it.
                            Application.Current.Dispatcher.BeginInvoke(new Action(
                              () =>
                              {
                                  Switcher.FinishedSwitcherLoading();
                              }),
                                System.Windows.Threading.DispatcherPriority.Background);
                        }
                        return;

                    case "switcher_cache":
                        {
                            // Each effect child needs non-null state and name attributes; children
                            // without them are skipped silently.
                            ControlsHelper.ForEach(xe_inc_msg.Elements("effect"), (XElement effect) =>
                            {
                                // check proper effect recieved
                                if (ControlsHelper.IsXAttributeExistAndNotNull(effect, "state") &&
                                    ControlsHelper.IsXAttributeExistAndNotNull(effect, "name"))
                                {

                                    if (Switcher.PrintPresetLoading) Utilities.FrameworkDebugOutput(effect.Attribute("name").Value, effect.Attribute("state").Value);

                                    // Enum.IsDefined on a string matches member names exactly,
                                    // including case, so a state spelled in different letter case
                                    // is reported as not an enum. The else branch is also reached
                                    // when Application.Current is null.
                                    if (Enum.IsDefined(typeof(Switcher.eSwitcherCache), effect.Attribute("state").Value) && Application.Current != null)
                                    {
                                        Switcher.eSwitcherCache eSwitCache = (Switcher.eSwitcherCache)Enum.Parse(typeof(Switcher.eSwitcherCache), effect.Attribute("state").Value);

                                        // The name value is passed as the action argument and the
                                        // parsed enum is captured, so the UI thread calls
                                        // RaiseEffectLoaded with both.
                                        Application.Current.Dispatcher.BeginInvoke(new Action<string>((string File) =>
                                        {
                                            Switcher.RaiseEffectLoaded(eSwitCache, File);
                                        }), effect.Attribute("name").Value);
                                    }
                                    else
                                    {
                                        Utilities.FrameworkDebugOutput("switcher cache state not an enum", "SwitcherServer");
                                    }
                                }
                            });

                            return;
                        }

                    case "switcher_notification":
                        // Only heat notifications that carry a severity are acted on; any other
                        // switcher_notification reaches the break without effect.
                        if (xe_inc_msg.Attribute("type") != null &&
                            xe_inc_msg.Attribute("severity") != null &&
                            xe_inc_msg.Attribute("type").Value.Equals("heat"))
                        {
                            // The comparison ignores case because both sides are lowered:
                            // severity="MEDIUM" becomes "medium", which equals
                            // PriorityLevel.Medium lowered, so a Medium message is posted.
                            string severity = xe_inc_msg.Attribute("severity").Value.ToLower();

                            if (severity.Equals(PriorityLevel.High.ToString().ToLower()))
                            {
                                Application.Current.Dispatcher.BeginInvoke(new Action(
                                () =>
                                {
                                    NotificationSystem.Instance.AddMessage("Warning. Your system is overheating, improve ventilation immediately.", PriorityLevel.High, false, false);
                                }));
                                break;
                            }
                            if (severity.Equals(PriorityLevel.Medium.ToString().ToLower()))
                            {
                                Application.Current.Dispatcher.BeginInvoke(new Action(
                                () =>
                                {
                                    NotificationSystem.Instance.AddMessage("Warning. Your system is overheating, improve ventilation immediately.", PriorityLevel.Medium, false, false);
                                }));
                                break;
                            }
                            if (severity.Equals(PriorityLevel.Low.ToString().ToLower()))
                            {
                                Application.Current.Dispatcher.BeginInvoke(new Action(
                                () =>
                                {
                                    NotificationSystem.Instance.AddMessage("Warning. Your system is overheating, improve ventilation immediately.", PriorityLevel.Low, false, false);
                                }));
                                break;
                            }
                            
                            // Any severity other than high, medium or low, such as "critical", is
                            // posted as High.
                            Application.Current.Dispatcher.BeginInvoke(new Action(
                            () =>
                            {
                                NotificationSystem.Instance.AddMessage("Warning. Your system is overheating, improve ventilation immediately.", PriorityLevel.High, false, false);
                            }));

                        }
                        break;

                    case "switcher_ai_notification":
                        // Unlike the other branches, this call runs on the worker thread and does
                        // not go through the dispatcher.
                        Switcher.ProcessAIMessage(xe_inc_msg);
                        break;

                    // Messages with any other root name are ignored.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Converts the framework message to text and queues it. Parsing and handling happen later
        /// on the worker thread, so this returns without waiting for them.
        /// </summary>
        public override void ProcessXml(Xml p_msg)
        {
            string xmlMessage = p_msg.GetDataString();
            switcherMessages.Add(xmlMessage);
        }
        #endregion
        
        /// <summary>
        /// Handler for SaveForExit. It only raises the flag, so the worker stops after finishing
        /// its current message or the next one it takes.
        /// </summary>
        void OnTCHDExit(object sender, EventArgs args)
        {
            m_IsExiting = true;
        }
    }
}
