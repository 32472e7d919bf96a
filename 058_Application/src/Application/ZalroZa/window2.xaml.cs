/*
 * Shows a panel of launch buttons for a fixed list of desktop applications and keeps a visibility
 * flag and a running flag for each button. The constructor builds one AppDesktopItem per
 * application, using its list index as the ID, and fills two parallel ObservableCollection<bool>
 * at that same index. Button Tag values, item IDs and collection indexes must therefore stay
 * aligned. A thread-pool timer polls running state and hands UI updates to the dispatcher. Click
 * handlers open or focus the Zoom meeting window, or start or bring forward an external process,
 * and _appDesktopLock guards the InitiatingNewProcess handshake between the click handler and the
 * timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using static FrameWork.Data.Teleconferencing.teleconferencing_application.Types;
using FrameWork.Versions.CLR;
using FrameWork.Win32Utilities;


using Components.UI.VideoControls.AppDesktop.Zoom;

using ZalroZa;

namespace Application.ZalroZa
{
    /// <summary>
    /// Interaction logic for Window2.xaml
    /// </summary>
    public partial class Window2 : Window, INotifyPropertyChanged
    {
        private global::ZalroZa.MainWindow _mainWindow;

        private bool _enableAppDesktop;
        private bool _appDesktopUseNDITools;

        public bool AppDesktopUseNDITools
        {
            get
            {
                // The result is true only when the setting text equals "true" exactly; the
                // comparison is case-sensitive, so "True" or a null setting gives false.
                string useNDIToolsStr = Access.Setting("/features/app_desktop_use_ndi_tools");
                
                return (string.Compare(useNDIToolsStr, "true") == 0) ? true : false;
            }
        }

        private bool _showAppDesktop;
        private System.Threading.Timer _appDesktopTimer;
        private List<AppDesktopItem> _appDesktopItems;

        private const int APP_DESKTOP_TIMER_PERIOD = 3000; // milliseconds

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This is non-null only while the meeting window is open, because the Closed handler
        /// clears it, and it doubles as the Zoom running indicator.
        /// </summary>
        private ZoomMeetingControl _zoomMeetingControl { get; set; }

        /// <summary>
        /// Each entry is the visibility flag for the item with the same ID, parallel to
        /// IsAppDesktopRunning.
        /// </summary>
        public static readonly DependencyProperty ShowAppDesktopItemProperty =
            DependencyProperty.Register("ShowAppDesktopItem", typeof(ObservableCollection<bool>), typeof(Window2), new PropertyMetadata());

        public ObservableCollection<bool> ShowAppDesktopItem
        {
            get { return (ObservableCollection<bool>)GetValue(ShowAppDesktopItemProperty); }
            set { SetValue(ShowAppDesktopItemProperty, value); }
        }

        public static readonly DependencyProperty IsAppDesktopRunningProperty =
            DependencyProperty.Register("IsAppDesktopRunning", typeof(ObservableCollection<bool>), typeof(Window2), new PropertyMetadata());

        public ObservableCollection<bool> IsAppDesktopRunning
        {
            get { return (ObservableCollection<bool>)GetValue(IsAppDesktopRunningProperty); }
            set { SetValue(IsAppDesktopRunningProperty, value); }
        }

        public static readonly DependencyProperty ButtonWidthProperty =
            DependencyProperty.Register("ButtonWidth", typeof(double), typeof(Window2), new PropertyMetadata(default(double)));

        public double ButtonWidth
        {
            get { return (double)GetValue(ButtonWidthProperty); }
            set { SetValue(ButtonWidthProperty, value); }
        }

        /// <summary>
        /// This serialises the check-and-set of InitiatingNewProcess between the UI thread and
        /// timer callbacks.
        /// </summary>
        private object _appDesktopLock = new object();

        public Window2(global::ZalroZa.MainWindow mainWindow, bool enableAppDesktop)
        {
            _mainWindow = mainWindow;
            _enableAppDesktop = enableAppDesktop;
            // The setting is read once here, so later changes do not affect the NDI_Tools button
            // until a new window is built.
            _appDesktopUseNDITools = AppDesktopUseNDITools;
            ShowAppDesktop = enableAppDesktop;
            ButtonWidth = 170.0;

            if (enableAppDesktop)
            {
                ShowAppDesktopItem = new ObservableCollection<bool>();
                IsAppDesktopRunning = new ObservableCollection<bool>();
                _appDesktopItems = new List<AppDesktopItem>();

                // The order here fixes each item's ID; for example, Zoom gets ID 1, so a sender
                // whose Tag is "1" addresses Zoom in the click handlers.
                List<ApplicationType> appDesktopList = new List<ApplicationType>() {
                    ApplicationType.Microsoft_Teams,
                    ApplicationType.Zoom,
                    ApplicationType.LAMA_Connect,
                    ApplicationType.LAMA_Mix,
                    ApplicationType.SnsSharebrowser,
                    ApplicationType.Chrome,
                    ApplicationType.Edge,
                    ApplicationType.Firefox,
                    ApplicationType.NDI_Tools,
                    ApplicationType.NDI_StudioMonitor,
                    ApplicationType.NDI_Bridge
                };


                for (int i = 0; i < appDesktopList.Count; i++)
                {
                    _appDesktopItems.Add(new AppDesktopItem(appDesktopList[i], i));
                }


                for (int i = 0; i < _appDesktopItems.Count; i++)
                {
                    // Both entries are added as false before anything else, so index i exists; if
                    // validation fails they stay false and the button stays hidden.
                    ShowAppDesktopItem.Add(false);
                    IsAppDesktopRunning.Add(false);

                    AppDesktopItem appDesktopItem = _appDesktopItems[i];

                    // NoExe items are always shown; their running flag comes from
                    // IsNoExeAppDesktopRunning, which here is false because no meeting window
                    // exists yet.
                    if (appDesktopItem.NoExe)
                    {
                        appDesktopItem.IsAppItemValid = true;
                        ShowAppDesktopItem[i] = appDesktopItem.IsAppItemValid;
                        appDesktopItem.IsRunning = IsNoExeAppDesktopRunning(appDesktopItem);
                        IsAppDesktopRunning[i] = appDesktopItem.IsRunning;
                    }
                    else
                    {
                        if (appDesktopItem.ValidateAppDesktopItem() == true)
                        {
                            if (appDesktopItem.AppType == ApplicationType.NDI_Tools)
                            {
                                // NDI_Tools is shown and marked running only when the
                                // app_desktop_use_ndi_tools feature setting is on.
                                ShowAppDesktopItem[i] = (_appDesktopUseNDITools && appDesktopItem.IsAppItemValid) ? true : false;
                                IsAppDesktopRunning[i] = (_appDesktopUseNDITools && appDesktopItem.IsRunning) ? true : false;
                            }
                            else
                            {
                                ShowAppDesktopItem[i] = appDesktopItem.IsAppItemValid;
                                IsAppDesktopRunning[i] = appDesktopItem.IsRunning;
                            }
                        }
                    }
                }                
            }

            // The collections are filled before InitializeComponent, so anything bound to them
            // during initialisation already sees one entry per item.
            InitializeComponent();
            // The first tick comes after 1000 ms and then every 3000 ms, on a thread-pool thread,
            // which is why the callback goes through Dispatcher.Invoke.
            _appDesktopTimer = new System.Threading.Timer(AppDesktopTimerEvent, null, 1000, APP_DESKTOP_TIMER_PERIOD);            
        }

        public bool ExitingApplication { get; set; }

        private void AppDesktopTimerEvent(object state)
        {
            // When the window was built with enableAppDesktop false, _appDesktopItems is null, so
            // every tick returns here.
            if (ExitingApplication || AppDesktopItems == null)
                return;

            foreach (var appItem in AppDesktopItems)
            {
                if (appItem.NoExe)
                {
                    bool isRunning = IsNoExeAppDesktopRunning(appItem);
                    appItem.IsRunning = isRunning;

                    if (!ExitingApplication)
                    {
                        // Invoke blocks this timer thread until the UI thread has written the
                        // flag; the lambda captures this iteration's isRunning local.
                        Dispatcher.Invoke(() =>
                        {
                            IsAppDesktopRunning[appItem.ID] = isRunning;
                        });
                    }
                }
                else
                {
                    // Items that failed validation are never polled, so their running flag keeps
                    // the constructor's false.
                    if (appItem.IsAppItemValid == true)
                    {
                        bool isRunning = appItem.IsProcessRunning();
                        if (isRunning)
                        {
                            // Once the process is seen, the pending-start flag set by the click
                            // handler is cleared. For example, on the tick right after a click,
                            // the process is not yet found but the flag keeps the button marked
                            // running; on a later tick the process is found, the flag is cleared,
                            // and isRunning alone keeps it true.
                            if (appItem.InitiatingNewProcess == true)
                            {
                                lock (_appDesktopLock)
                                {
                                    appItem.InitiatingNewProcess = false;
                                }
                            }
                        }

                        if (!ExitingApplication)
                        {
                            Dispatcher.Invoke(() =>
                            {
                                IsAppDesktopRunning[appItem.ID] = (appItem.InitiatingNewProcess == true || isRunning == true) ? true : false;
                            });
                       }
                    }
                }
            }
        }

        public bool ShowAppDesktop
        {
            get { return _showAppDesktop; }
            set
            {
                // Setting an equal value returns early and raises no PropertyChanged.
                if (_showAppDesktop == value)
                    return;
                _showAppDesktop = value;
                NotifyPropertyChanged("ShowAppDesktop");
            }
        }

        public List<AppDesktopItem> AppDesktopItems
        {
            get { return _appDesktopItems; }
            set
            {
                if (_appDesktopItems == value)
                    return;
                _appDesktopItems = value;
                NotifyPropertyChanged("AppDesktopItems");
            }
        }

        /// <summary>
        /// A callback already in progress can still finish after Dispose returns; the
        /// ExitingApplication checks inside the callback are what stop such a callback from
        /// touching the UI.
        /// </summary>
        public void DestroyTimer()
        {
            if (_appDesktopTimer != null)
            {
                _appDesktopTimer.Dispose();
                _appDesktopTimer = null;
            }
        }

        /// <summary>
        /// Zoom counts as running exactly when this window holds a meeting control; any other NoExe
        /// type is reported as not running.
        /// </summary>
        private bool IsNoExeAppDesktopRunning(AppDesktopItem appDesktopItem)
        {
            if ((appDesktopItem.AppType == ApplicationType.Zoom) && ((_zoomMeetingControl != null)))
                return true;

            return false;
        }

        private void OnAppDesktopButtonClicked(object sender, RoutedEventArgs e)
        {
            // The Tag is parsed as an index into _appDesktopItems; a non-numeric Tag throws
            // FormatException and an out-of-range one throws ArgumentOutOfRangeException.
            int appDesktopID = Convert.ToInt32((sender as Button).Tag.ToString());
            AppDesktopItem appDesktopItem = _appDesktopItems[appDesktopID];         

            if (appDesktopItem.AppType == ApplicationType.Zoom) 
            {
                // Zoom Meeting Control

                if (ZoomMeetingControlViewModel.ZoomApplication.Control.State == application_control.Types.state_enum.cs_opened)
                {
                    // If the Zoom Meeting Window has already been opened, activate it on top.

                    ZoomMeetingControlViewModel.ZoomApplication.Control.Action = application_control.Types.action_enum.ca_focus;
                }
                else
                {
                    // With no meeting window yet, one is created, owned by this window, and
                    // reported to the main window. The Closed handler clears both, so the next
                    // click creates a fresh window and the timer stops showing Zoom as running.
                    if (_zoomMeetingControl == null)
                    {
                        _zoomMeetingControl = new ZoomMeetingControl();
                        _zoomMeetingControl.Owner = this;
                        _mainWindow.IsZoomMeetingOpened = true;

                        _zoomMeetingControl.Closed += (_, _) =>
                        {
                            _zoomMeetingControl = null;
                            _mainWindow.IsZoomMeetingOpened = false;
                        };

                        _zoomMeetingControl.Show();
                    }
                    else
                    {
                        _zoomMeetingControl.Activate();
                    }

                    _zoomMeetingControl.Focus();
                }

                // Returning here skips HideTaskBar, which only the external-process paths reach.
                return;
            }
            else
            {
                // Application Desktop Mode

                if (appDesktopItem.IsProcessRunning() == false)
                {
                    try
                    {
                        // The check-and-set under the lock makes repeated clicks while a start is
                        // pending return without launching a second instance.
                        lock (_appDesktopLock)
                        {
                            if (appDesktopItem.InitiatingNewProcess == true)
                                return;
                            appDesktopItem.InitiatingNewProcess = true;
                        }

                        // IsRunning is set before the launch and reset in the catch if
                        // StartProcess throws.
                        appDesktopItem.IsRunning = true;

                        AppDesktopProcess appDesktopProcess = new AppDesktopProcess(appDesktopID);
                        appDesktopProcess.StartProcess(appDesktopItem.GetApplicationFullPath());
                    }
                    catch
                    {
                        lock (_appDesktopLock)
                        {
                            appDesktopItem.InitiatingNewProcess = false;
                        }
                        appDesktopItem.IsRunning = false;
                    }
                }
                else
                {
                    // The application is already running, so its main window is located by process
                    // name and brought forward according to its current placement.
                    IntPtr handle = IntPtr.Zero;
                    string processName = appDesktopItem.GetProcessName();
                    Process process = appDesktopItem.GetProcessByName(processName);

                    if (process == null)
                    {
                        // If no process matches the name, the click does nothing, and the taskbar
                        // is not hidden.
                        return;
                    }

                    handle = process.MainWindowHandle;

                    UInt32 showCmd = 0;
                    User32.WINDOWPLACEMENT placement = new User32.WINDOWPLACEMENT();
                    // GetWindowPlacement requires length to be set to the structure size before
                    // the call.
                    placement.length = (UInt32)System.Runtime.InteropServices.Marshal.SizeOf(placement);

                    if (WinUser.GetWindowPlacement(handle, ref placement) == true)
                    {
                        // On failure showCmd keeps its initial value of 0.
                        showCmd = placement.showCmd;
                    }

                    if (showCmd == WinUser.SW_SHOWNORMAL)
                    {
                        WinUser.SetForegroundWindow(handle);
                    }
                    else if (showCmd == WinUser.SW_SHOWMINIMIZED)
                    {
                        // A minimised window is restored rather than only foregrounded; placement
                        // states other than these three are left untouched.
                        WinUser.ShowWindow(handle, WinUser.SW_RESTORE);
                    }
                    else if (showCmd == WinUser.SW_SHOWMAXIMIZED)
                    {
                        WinUser.SetForegroundWindow(handle);
                    }
                }
            }

            _mainWindow.HideTaskBar(true);
        }

        private void CloseAppDesktop_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // This uses the same Tag-as-index contract as the click handler and throws the same
            // way on a bad or out-of-range Tag.
            int appDesktopID = int.Parse((sender as Image).Tag.ToString());
            AppDesktopItem appDesktopItem = AppDesktopItems[appDesktopID];


            if (appDesktopItem.NoExe)
            {
                if (appDesktopItem.AppType == ApplicationType.Zoom)
                {
                    // Zoom Meeting Control

                    if (ZoomMeetingControlViewModel.ZoomApplication.Control.State == application_control.Types.state_enum.cs_opened)
                    {
                        // The Zoom application is first asked to close when it reports itself
                        // opened; then the local meeting window is closed, and its Closed handler
                        // clears the reference and the main window's flag.
                        ZoomMeetingControlViewModel.ZoomApplication.Control.Action = application_control.Types.action_enum.ca_close;
                    }

                    _zoomMeetingControl?.Close();
                }
            }
            else
            {
                appDesktopItem.KillProcess(true);
            }

            // Marking the event handled stops MouseLeftButtonDown from bubbling to ancestor
            // elements.
            e.Handled = true;
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
