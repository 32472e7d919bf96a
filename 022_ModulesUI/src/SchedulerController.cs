/*
 * Keeps the layout settings and hardware list for a scheduler peer and exchanges XML
 * scheduler_configuration messages with it at the UI|Scheduler:server address. The static
 * constructor builds the hardware list from the column source once. InitializeComponents runs only
 * when the macros_automation setting is true; it loads saved settings, opens the
 * CommunicationsServer, registers and pushes a batch of hardware and layout values. Incoming
 * messages update visibility, the listening flag or the stored settings. On SaveForExit the
 * controller unregisters and hands its settings back to the session handler. The send helpers and
 * the column handler return early while CommServer is null, so Show, Hide and column renames
 * before initialization do nothing.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.Xml.Linq;

using FrameWork.Communication3.CLR;
using FrameWork.Communication3.CLR.Experimental;
using FrameWork.Versions.CLR;

using Components.UI.Config;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces;

using Constants = Components.UI.Switcher.Interfaces.Constants;

namespace Modules.UI
{
    public sealed class SchedulerController
    {
        /// <summary>
        /// Runs once, before the first static use. Only columns with an AudioNum of 0 or more
        /// become hardware items. Those with a ColumnIndex of 0 or more are also marked as video,
        /// and among those a native or user DDR column is marked as output. For example, a column
        /// with AudioNum 2 and ColumnIndex -1 becomes an audio-only item with Index -1. Every added
        /// column gets a PropertyChanged handler, so later renames reach the scheduler.
        /// </summary>
        static SchedulerController()
        {
            HardwareItem hardwareItem;
			const Components.UI.Switcher.Interfaces.Constants.ColumnType nativeDdr = Components.UI.Switcher.Interfaces.Constants.ColumnType.DDR;

            ColumnListSource columnSource = new ColumnListSource();
            foreach (Column column in columnSource.ColumnList)
            {
                if (column.AudioNum >= 0)
                {
                    hardwareItem = new HardwareItem();
                    hardwareItem.Name = column.Id;
                    hardwareItem.Alias = column.CustomLongName;
                    hardwareItem.Index = column.ColumnIndex;

                    if (column.ColumnIndex >= 0)
                    {
                        hardwareItem.IsVideo = true;

                        if (column.Type == nativeDdr || column.IsUserDdr)
                        {
                            hardwareItem.IsOutput = true;
                        }
                    }

                    HardwareItems.Add(hardwareItem);
                    column.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnColumnItemPropertyChanged);
                }
            }

            // The default star weights 0.15, 0.2, 0.16 and 0.49 add up to 1.0; LoadSettings may
            // replace the numbers but keeps the Star unit.
            SchedulerController.ItemColumn      = new GridLength(0.15, GridUnitType.Star);
            SchedulerController.ActionColumn    = new GridLength(0.2, GridUnitType.Star);
            SchedulerController.TriggerColumn   = new GridLength(0.16, GridUnitType.Star);
            SchedulerController.CommentColumn   = new GridLength(0.49, GridUnitType.Star);
        }

        /// <summary>
        /// Private, so no instance is ever created; every member of the controller is static.
        /// </summary>
        private SchedulerController()
        {
        }

        /// <summary>
        /// Reflects only the last WindowVisibility value received from the scheduler.
        /// </summary>
        public static bool IsVisible
        {
            get
            {
                return (WindowVisibility == Visibility.Visible);
            }
        }

        #region Settings saved to disk

        /// <summary>
        /// A value of 0 counts as unset: Serialize leaves zero sizes and positions out, and
        /// SendBatchUpdate skips zero positions.
        /// </summary>
        static int WindowWidth = 0;
        static int WindowHeight = 0;
       
        static int WindowPositionX = 0;
        static int WindowPositionY = 0;

        static Visibility WindowVisibility = Visibility.Collapsed;

        static GridLength ItemColumn;
        static GridLength ActionColumn;
        static GridLength TriggerColumn;
        static GridLength CommentColumn;

        #endregion

        #region UI Scheduler communications

        private static CommunicationsServer CommServer;
        /// <summary>
        /// The static constructor fills this list. OnColumnItemPropertyChanged and
        /// SendHardwareConfiguration hold SyncObject while they edit or read it.
        /// </summary>
        private static List<HardwareItem> HardwareItems = new List<HardwareItem>();
        private static object SyncObject = new object();

        public static event EventHandler IsListeningChanged;

        /// <summary>
        /// Changed only by an IsListenEnabled message from the scheduler.
        /// </summary>
        private static bool _IsListening = false;
        public static bool IsListening
        {
            get { return _IsListening; }
        }

        #endregion

        /// <summary>
        /// One audio-capable column as described to the scheduler; Name holds the column id and is
        /// the key used to find the item again when the column is renamed.
        /// </summary>
        sealed class HardwareItem
        {
            public HardwareItem()
            {
                Index = 0;
                Name = string.Empty;
                Alias = string.Empty;
                IsAudio = true;
                IsVideo = false;
                IsOutput = false;
            }

            public string Name { get; set; }
            public string Alias { get; set; }
            public int Index { get; set; }
            public bool IsAudio { get; set; }
            public bool IsVideo { get; set; }
            public bool IsOutput { get; set; }

            /// <summary>
            /// Name, index and alias are always written, while each of the three flags is written
            /// only when true, so a missing flag means false. For example, an audio-only item gives
            /// name, index, alias and isaudio="true".
            /// </summary>
            public string ToXml(SaveOptions option)
            {
                XElement p0 = new XElement("hardware_item");

                p0.Add(new XAttribute("name", Name));
                p0.Add(new XAttribute("index", Index));
                p0.Add(new XAttribute("alias", Alias));
                
                if (IsAudio)
                {
                    p0.Add(new XAttribute("isaudio", IsAudio));
                }

                if (IsVideo)
                {
                    p0.Add(new XAttribute("isvideo", IsVideo));
                }

                if (IsOutput)
                {
                    p0.Add(new XAttribute("isoutput", IsOutput));
                }

                return p0.ToString(option);
            }
        };

        public static void InitializeComponents()
        {
            if (System.Windows.Application.Current == null || System.Windows.Application.Current.MainWindow == null)
            {
                return;
            }
            // The setting is null when absent, so Equals is called on the literal.
            if ("true".Equals(Access.Setting(@"/features/macros_automation")))
            {
                // Saved settings are loaded before the server opens, so the batch update below
                // pushes the restored sizes and column widths rather than the defaults.
                LoadSettings(SessionHandler.GetSessionHandler().GetXmlElement("scheduler_settings"));

                Application.Current.MainWindow.Loaded += OnMainWindowLoaded;

                CommServer = new CommunicationsServer("UI|Scheduler:configuration");
                CommServer.CommunicationsReceived += OnCommunicationsRecieved;

                SessionHandler.GetSessionHandler().SaveForExit += OnSaveForExit;

                // The register message carries this endpoint's AppName and goes out ahead of the
                // batch update.
                XElement element = new XElement("scheduler_configuration", new XAttribute("register", CommServer.AppName));

                CommServer.Send(element.ToString(SaveOptions.None), @"UI|Scheduler:server");

                SendBatchUpdate();
            }
        }

        /// <summary>
        /// Sends the main window handle as the scheduler's owner, and unsubscribes itself first so
        /// it runs only once. If the WPF handle is still zero, it falls back to the main window
        /// handle of the first process named after the app domain without its last extension; for
        /// example, App.exe gives App.
        /// </summary>
        private static void OnMainWindowLoaded(object sender, RoutedEventArgs e)
        {
            if (System.Windows.Application.Current == null || System.Windows.Application.Current.MainWindow == null)
            {
                return;
            }

            Application.Current.MainWindow.Loaded -= OnMainWindowLoaded;

            IntPtr handle = new WindowInteropHelper(Application.Current.MainWindow).Handle;
            if (handle == IntPtr.Zero)
            {
                string name = AppDomain.CurrentDomain.FriendlyName;
                handle = Process.GetProcessesByName(name.Substring(0, name.LastIndexOf('.')))[0].MainWindowHandle;
            }

            XElement element = new XElement("scheduler_configuration", new XAttribute("owner", handle.ToString()));
            CommServer.Send(element.ToString(SaveOptions.None), @"UI|Scheduler:server");
        }

        /// <summary>
        /// Show and Hide only send a request; the local WindowVisibility changes only when a
        /// WindowVisibility message arrives from the scheduler.
        /// </summary>
        public static void Show()
        {
            SendPropertyChangeCommunication("WindowVisibility", "Visible");
        }

        public static void Hide()
        {
            SendPropertyChangeCommunication("WindowVisibility", "Collapsed");
        }

        /// <summary>
        /// Sends the hardware list first, then one message per setting. Column widths go as bare
        /// star values such as 0.15. Sizes are sent even when 0, but positions only when non-zero.
        /// </summary>
        private static void SendBatchUpdate()
        {
            if (CommServer == null)
            {
                return;
            }

            SendHardwareConfiguration();
            SendPropertyChangeCommunication("WindowVisibility", WindowVisibility.ToString());
            SendPropertyChangeCommunication("WindowHeight", WindowHeight.ToString());
            SendPropertyChangeCommunication("WindowWidth", WindowWidth.ToString());
            SendPropertyChangeCommunication("ItemColumn", ItemColumn.Value.ToString());
            SendPropertyChangeCommunication("ActionColumn", ActionColumn.Value.ToString());
            SendPropertyChangeCommunication("TriggerColumn", TriggerColumn.Value.ToString());
            SendPropertyChangeCommunication("CommentColumn", CommentColumn.Value.ToString());
            SendPropertyChangeCommunication("Framerate", SwitcherProperties.Framerate.ToString());
            SendPropertyChangeCommunication("Path", DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Shortcuts));

            if (WindowPositionX != 0)
            {
                SendPropertyChangeCommunication("WindowPositionX", WindowPositionX.ToString());
            }

            if (WindowPositionY != 0)
            {
                SendPropertyChangeCommunication("WindowPositionY", WindowPositionY.ToString());
            }
        }

        /// <summary>
        /// Each item's XML string is parsed back into an element so it can be nested under one
        /// hardwareconfig batch. The string is built under the lock but sent after it is released,
        /// so SyncObject is not held during the send.
        /// </summary>
        private static void SendHardwareConfiguration()
        {
            if (CommServer == null)
            {
                return;
            }

            XElement hardwareConfiguration = new XElement("scheduler_configuration", new XAttribute("batchtype", "hardwareconfig"));

            string outputString;

            lock (SyncObject)
            {
                foreach(HardwareItem item in HardwareItems)
                {
                    hardwareConfiguration.Add(XElement.Parse(item.ToXml(SaveOptions.None)));
                }

                outputString = hardwareConfiguration.ToString(SaveOptions.None);
            }

            CommServer.Send(outputString, @"UI|Scheduler:server");
        }

        /// <summary>
        /// Unsubscribes first, then sends the unregister message through a short-lived Xml message
        /// object that the using block disposes. The settings are stored last.
        /// </summary>
        private static void OnSaveForExit(object sender, EventArgs e)
        {
            SessionHandler.GetSessionHandler().SaveForExit -= OnSaveForExit;

            XElement element = new XElement("scheduler_configuration", new XAttribute("unregister", CommServer.AppName));

            using (var communications = new Xml(element.ToString(SaveOptions.None)))
            {
                communications.Send(@"UI|Scheduler:server");
            }

            Serialize();
        }

        /// <summary>
        /// Does nothing for a null element or one with no attributes, and applies only attributes
        /// that are present and parse. int.MinValue and -1 serve as not-set markers, so a stored
        /// value equal to them is ignored too. For example, ItemColumn="0.3" gives a 0.3 star
        /// width, while "-1" or "abc" keeps the previous width. Numbers are read with the current
        /// culture, matching the plain ToString used when writing them.
        /// </summary>
        private static void LoadSettings(XElement element)
        {
            if (element == null || element.HasAttributes == false)
            {
                return;
            }

            if (element.HasAttribute("WindowWidth"))
            {
                int value = int.MinValue;

                if (int.TryParse((string)element.Attribute("WindowWidth"), out value) == true)
                {
                    if (value != int.MinValue)
                    {
                        WindowWidth = value;
                    }
                }
            }

            if (element.HasAttribute("WindowHeight"))
            {
                int value = int.MinValue;

                if (int.TryParse((string)element.Attribute("WindowHeight"), out value) == true)
                {
                    if (value != int.MinValue)
                    {
                        WindowHeight = value;
                    }
                }
            }

            if (element.HasAttribute("WindowPositionX"))
            {
                int value = int.MinValue;

                if (int.TryParse((string)element.Attribute("WindowPositionX"), out value) == true)
                {
                    if (value != int.MinValue)
                    {
                        WindowPositionX = value;
                    }
                }
            }

            if (element.HasAttribute("WindowPositionY"))
            {
                int value = int.MinValue;

                if (int.TryParse((string)element.Attribute("WindowPositionY"), out value) == true)
                {
                    if (value != int.MinValue)
                    {
                        WindowPositionY = value;
                    }
                }
            }

            if (element.HasAttribute("ItemColumn"))
            {
                double value = -1d;

                if (double.TryParse((string)element.Attribute("ItemColumn"), out value) == true)
                {
                    if (value != -1d)
                    {
                        ItemColumn = new GridLength(value, ItemColumn.GridUnitType);
                    }
                }
            }

            if (element.HasAttribute("ActionColumn"))
            {
                double value = -1d;

                if (double.TryParse((string)element.Attribute("ActionColumn"), out value) == true)
                {
                    if (value != -1d)
                    {
                        ActionColumn = new GridLength(value, ActionColumn.GridUnitType);
                    }
                }
            }

            if (element.HasAttribute("TriggerColumn"))
            {
                double value = -1d;

                if (double.TryParse((string)element.Attribute("TriggerColumn"), out value) == true)
                {
                    if (value != -1d)
                    {
                        TriggerColumn = new GridLength(value, TriggerColumn.GridUnitType);
                    }
                }
            }

            if (element.HasAttribute("CommentColumn"))
            {
                double value = -1d;

                if (double.TryParse((string)element.Attribute("CommentColumn"), out value) == true)
                {
                    if (value != -1d)
                    {
                        CommentColumn = new GridLength(value, CommentColumn.GridUnitType);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the scheduler_settings element that LoadSettings reads back at the next
        /// InitializeComponents. Zero sizes and positions are left out, while all four column
        /// widths are always written.
        /// </summary>
        private static void Serialize()
        {
            XElement root = new XElement("scheduler_settings");
            SessionHandler handler = SessionHandler.GetSessionHandler();

            if (WindowWidth != 0)
            {
                root.Add(new XAttribute("WindowWidth", WindowWidth.ToString()));
            }

            if (WindowHeight != 0)
            {
                root.Add(new XAttribute("WindowHeight", WindowHeight.ToString()));
            }

            if (WindowPositionX != 0)
            {
                root.Add(new XAttribute("WindowPositionX", WindowPositionX.ToString()));
            }

            if (WindowPositionY != 0)
            {
                root.Add(new XAttribute("WindowPositionY", WindowPositionY.ToString()));
            }

            root.Add(new XAttribute("ItemColumn", ItemColumn.Value.ToString()));
            root.Add(new XAttribute("ActionColumn", ActionColumn.Value.ToString()));
            root.Add(new XAttribute("TriggerColumn", TriggerColumn.Value.ToString()));
            root.Add(new XAttribute("CommentColumn", CommentColumn.Value.ToString()));

            handler.SetXmlElement(root, false);
        }

        /// <summary>
        /// Each call sends its own scheduler_configuration element with a single attribute, for
        /// example WindowWidth="800".
        /// </summary>
        private static void SendPropertyChangeCommunication(string propertyName, string value)
        {
            if (CommServer == null)
            {
                return;
            }

            XElement element = new XElement("scheduler_configuration", new XAttribute(propertyName, value));

            CommServer.Send(element.ToString(SaveOptions.None), @"UI|Scheduler:server");
        }

        /// <summary>
        /// Reacts only to CustomLongName changes from senders whose exact type is Column. Every
        /// hardware item whose Name equals the column id gets the new alias, so later hardware
        /// batches carry it. A hardwarename message with the column index and the new name is then
        /// sent.
        /// </summary>
        private static void OnColumnItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (CommServer == null)
            {
                return;
            }

            if (e.PropertyName == "CustomLongName")
            {
                if (sender.GetType() == typeof(Column))
                {
                    XElement hardwarename = new XElement("scheduler_configuration", new XAttribute("valuechange", "hardwarename"));

                    lock (SyncObject)
                    {
                        Column column = (Column)sender;
                        int index = column.ColumnIndex;

                        foreach (HardwareItem item in HardwareItems)
                        {
                            if (item.Name == column.Id)
                            {
                                item.Alias = column.CustomLongName;
                            }
                        }

                        hardwarename.Add(new XElement("hardware", new XAttribute("index", index.ToString()), new XAttribute("name", column.CustomLongName)));
                    }

                    CommServer.Send(hardwarename.ToString(SaveOptions.None), @"UI|Scheduler:server");
                }
            }
        }

        /// <summary>
        /// Only a scheduler_configuration root is handled. The first matching attribute wins,
        /// checked in this order: WindowVisibility, IsListenEnabled, msg. Any other element is
        /// passed whole to LoadSettings as settings.
        /// </summary>
        private static void OnCommunicationsRecieved(object sender, CommunicationsMessageEventArgs e)
        {
            XElement root = XElement.Parse(e?.Message);

            if (root == null)
            {
                return;
            }

            if (root.Name == "scheduler_configuration")
            {
                if (root.HasAttribute("WindowVisibility"))
                {
                    // The attribute text must name a Visibility member, such as Visible or
                    // Collapsed.
                    WindowVisibility = (Visibility)Enum.Parse(typeof(Visibility), (string)root.Attribute("WindowVisibility"));
                }
                else if (root.HasAttribute("IsListenEnabled"))
                {
                    _IsListening = Boolean.Parse((string)root.Attribute("IsListenEnabled"));
                    if (IsListeningChanged != null)
                    {
                        // The sender is null because the controller is static.
                        IsListeningChanged(null, EventArgs.Empty);
                        return;
                    }
                }
                else if (root.HasAttribute("msg"))
                {
                    // gethardware and serialize are checked separately, and any other msg value is
                    // ignored.
                    string msg = (string)root.Attribute("msg");
                    if (msg == "gethardware")
                    {
                        SendHardwareConfiguration();
                    }
                    
                    if (msg == "serialize")
                    {
                        Serialize();
                    }
                }
                else
                {
                    LoadSettings(root);
                }
            }
        }

    }
}
