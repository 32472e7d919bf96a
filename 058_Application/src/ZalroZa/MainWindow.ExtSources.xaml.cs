/*
 * Handles the main window's exit to the IO configurator tool, its KVM mode menu, genlock status
 * events, a forced exit, mouse input over preview windows and the setup of external SDI card
 * channels. Raw mouse messages reach the static WndProc. It forwards some of them to
 * OnPreviewWindowMouseMessage, which finds the preview under the cursor and raises WPF mouse
 * events with that preview's area as the source. ConfigureExtInputSources and
 * ConfigureExtOutputSources group the card's single SDI sources under each quad-link source as
 * card_channel_info entries and subscribe to format changes, but they fill a channel list only
 * while it is empty. CheckForVideoFormatConflicts uses GetVideoStandard to classify the formats of
 * active outputs, and it always sets SelectedOutputFormatType.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Linq;

using FrameWork.Win32Utilities;
using Framework.UI;
using Framework.UI.Graphics;
using Framework.UI.Video;
using Framework.UI.Video.External;

using Components.UI.Controls;
using Components.UI.RemoteCapture;
using Components.UI.WindowedControls;
using Components.UI.Config;
using Components.UI.Ext;
namespace ZalroZa
{
    using Utilities = FrameWork.Win32Utilities.Utilities;
    using Application = System.Windows.Application;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RemoteCaptureWindow
    {
        //--------------------------------------------------------------------------------
        // methods
        //--------------------------------------------------------------------------------       

        void ExitToAdmin(object sender, RoutedEventArgs e)
        {
            // An empty path means no tool is launched, and the window closes anyway.
            var iosdi_admin = GetIOConfiguratorInstallPath();
            // Each flag is appended with a leading space, so a product without SMPTE 2110 support
            // that has two inputs and two outputs gets " -product_sdi -4_pin_layout".
            var iosdi_admin_cmd = string.Empty;
            if (!m_App.SupportsSmpte2110)
            {
                iosdi_admin_cmd += " -product_sdi";
            }
            if (m_App.HasMatroxLE4Card)
            {
                iosdi_admin_cmd += " -matrox_le4";
            }
            if (m_App.HasMatroxLE5Card)
            {
                iosdi_admin_cmd += " -matrox_le5";
            }
            // Only the total number of ports matters here, so two inputs plus two outputs and four
            // inputs plus none both add the four-port flag, and any other total adds nothing.
            if (m_App.NumInputs + m_App.NumOutputs == 4)
            {
                iosdi_admin_cmd += " -4_pin_layout";
            }
            // string.Equals is an exact, case-sensitive comparison, so a branding value that
            // differs only in letter case adds no brand flag.
            if (m_App.Branding.Equals("Selroto"))
            {
                iosdi_admin_cmd += " -brand_galvavik";
            }
            // The palette name becomes a flag of its own, so a palette named "dark" adds " -dark".
            if (!string.IsNullOrEmpty(m_App.PaletteName))
            {
                iosdi_admin_cmd += string.Format(" -{0}", m_App.PaletteName);
            }

            // The launch is recorded only when the configurator exe was found, but Close runs in
            // either case.
            if (!string.IsNullOrEmpty(iosdi_admin))
            {
                SetProcessToLaunchOnExit(iosdi_admin, iosdi_admin_cmd);
            }

            Utilities.FrameworkDebugOutput("Exit to Config APP " + iosdi_admin);
            Close();
        }

        /// <summary>
        /// Gets the path to the IO Configurator for this product.
        /// </summary>
        private string GetIOConfiguratorInstallPath()
        {
            // The path is built from Program Files, then a vendor folder, then a product-specific
            // path to the configurator exe.
            var iosdiConfigPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\";
            // The vendor folder is chosen by whether the product name contains "selroto". An
            // unknown product gets no exe name, so the File.Exists check returns empty.
            iosdiConfigPath +=  (m_App.ProductName.ToLower().Contains("selroto")? "selroto" : "ZennoNia") + "\\";
            // The product name is lower-cased before the match, so "NC1IOSDI" selects the same
            // case as "nc1iosdi".
            switch (m_App.ProductName.ToLower())
            {
                case "nc1iosdi":
                    iosdiConfigPath += "ZennoNia NC1 IO\\AddOns\\NC1 IO Configurator\\NC1 IO Configurator.exe";
                    break;
                case "nc1ioip":
                    iosdiConfigPath += "NC1IO Studio IP\\AddOns\\NC1 IP Configurator\\NC1 IP Configurator.exe";
                    break;
                case "selroto_sdi_io":
                    iosdiConfigPath += "Selroto IO Module\\AddOns\\Selroto IO Configurator\\Selroto IO Configurator.exe";
                    break;
                case "selroto_2110_io":
                    iosdiConfigPath += "Selroto IO Module\\AddOns\\Selroto IP Configurator\\Selroto IP Configurator.exe";
                    break;
                case "selroto_connect_tetra":
                    iosdiConfigPath += "Galvavik Connect Tetra\\AddOns\\Selroto IO Configurator\\Selroto IO Configurator.exe";
                    break;
            }

            // The catch turns any exception thrown in this check into an empty result, so callers
            // only ever test for an empty string.
            try
            {
                return !string.IsNullOrEmpty(iosdiConfigPath) && File.Exists(iosdiConfigPath)
                    ? iosdiConfigPath : string.Empty;
            }
            catch 
            {
                return string.Empty;
            }
        }

        private void OnKvmMenuClick(object sender, RoutedEventArgs e)
        {
            // Choosing the security item leaves _kvmMode unchanged, but SyncKvmMode is still
            // called with the current mode.
            if (sender == KvmMenuItem_Off)
                _kvmMode = KvmMode.Off;
            else if (sender == KvmMenuItem_MonitorOnly)
                _kvmMode = KvmMode.MonitorOnly;
            else if (sender == KvmMenuItem_FullControl)
                _kvmMode = KvmMode.FullControl;
            else if (sender == KvmMenuItem_Security)
            {
                // Currently not implemented.
            }

            SyncKvmMode();
        }

        private void OnKvmSecurityClick(object sender, RoutedEventArgs e)
        {
            SetKvmRegistrySecurity();
        }

        private void OnKvmMenuOpened(object sender, RoutedEventArgs e)
        {
            // The checked states are rebuilt from _kvmMode each time the menu opens, so for the
            // three known modes exactly one mode item is checked, and the security item is always
            // shown unchecked.
            KvmMenuItem_Security.IsChecked = false;

            switch (_kvmMode)
            {
                case KvmMode.Off:
                    KvmMenuItem_Off.IsChecked = true;
                    KvmMenuItem_MonitorOnly.IsChecked = false;
                    KvmMenuItem_FullControl.IsChecked = false;
                    break;

                case KvmMode.MonitorOnly:
                    KvmMenuItem_Off.IsChecked = false;
                    KvmMenuItem_MonitorOnly.IsChecked = true;
                    KvmMenuItem_FullControl.IsChecked = false;
                    break;

                case KvmMode.FullControl:
                    KvmMenuItem_Off.IsChecked = false;
                    KvmMenuItem_MonitorOnly.IsChecked = false;
                    KvmMenuItem_FullControl.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// The method only stores the path and the arguments, and a null exitArgs is stored as
        /// null; ExitToAdmin calls it before Close.
        /// </summary>
        private void SetProcessToLaunchOnExit(string processToLaunchOnExit, string exitArgs = null)
        {
            m_ProcessToLaunchOnExit = processToLaunchOnExit;
            m_ExitProcessArgs = exitArgs;
        }
        //--------------------------------------------------------------------------------
        public override void OnInputPreviewLoaded(object sender, RoutedEventArgs e)
        {
            // A sender that is not a PreviewWindow returns here, before the base handler runs.
            if (sender is PreviewWindow preview == false)
                return;

            base.OnInputPreviewLoaded(sender, e);

            preview.RecordToggleVisible = !m_App.SupportsSmpte2110; // Control record button for SDI apps only

            TogglePreviewWindowStoryboards(preview);
        }

        //--------------------------------------------------------------------------------
        private nint OnPreviewWindowMouseMessage(int msg, nint wParam, nint lParam, ref bool handled)
        {
            // The window is found through the application because this method is reached from the
            // static WndProc, which has no instance of its own.
            MainWindow wpfWindow = ((RemoteCaptureApp)Application.Current).Window as MainWindow;
            if (wpfWindow == null)
                return IntPtr.Zero;

            int primaryDpi = (int)Display.PrimaryDpi;
            // The cursor coordinates in lParam are divided by PrimaryDpi / 100; for example, a
            // PrimaryDpi of 150 gives a scale of 1.5, so x = 300 becomes 200.
            double dpiScale = primaryDpi / 100.0;

            var windowsPoint = new Point((double)NativeMethods.GET_X_LPARAM(lParam) / dpiScale, (double)NativeMethods.GET_Y_LPARAM(lParam) / dpiScale);
            // The WPF visual tree is searched at that point for an enclosing PreviewWindow, and
            // the result is null when the cursor is over none.
            PreviewWindow preview = UiUtils.GetVisualParentFromPoint<PreviewWindow>(wpfWindow, windowsPoint);

            // Mouse moves toggle the storyboards before the null check below, so this call also
            // receives a null preview.
            if (msg == NativeMethods.WM_MOUSEMOVE)
            {
                TogglePreviewWindowStoryboards(preview);
            }

            // Events are raised only when the cursor is over a preview and WPF reports no element
            // directly under the mouse. Every other message is left to WPF, apart from Ctrl+wheel,
            // which is marked handled.
            if (preview == null || Mouse.DirectlyOver != null)
            {
                if (msg == NativeMethods.WM_MOUSEWHEEL && ((int)wParam & NativeMethods.MK_CONTROL) == NativeMethods.MK_CONTROL)
                {
                    // Handle ctrl scroll wheel events.
                    handled = true;
                    return new IntPtr(1);
                }
                else return IntPtr.Zero;
            }

            // Each handled message becomes a pair of events, the tunnelling preview event and then
            // the bubbling event, and the loop below processes them in that order.
            List<MouseEventArgs> eventArgs = new List<MouseEventArgs>();
            MouseEventArgs destinationTunnelEvent = null;
            bool focusRequired = false;
            bool callTrueProcessInput = true;
            // TimeSpan.Milliseconds is only the millisecond part of the current time, from 0 to
            // 999, so this timestamp wraps around every second.
            int timestamp = Convert.ToInt32((new TimeSpan(DateTime.Now.Ticks)).Milliseconds);

            switch (msg)
            {
                case NativeMethods.WM_MOUSEMOVE:
                    eventArgs.Add(new MouseEventArgs(Mouse.PrimaryDevice, timestamp) { RoutedEvent = Mouse.PreviewMouseMoveEvent });
                    eventArgs.Add(new MouseEventArgs(Mouse.PrimaryDevice, timestamp) { RoutedEvent = Mouse.MouseMoveEvent });
                    break;

                case NativeMethods.WM_LBUTTONDOWN:
                    // The time of the press is stored so that a later WM_LBUTTONDBLCLK can be
                    // measured against it.
                    wpfWindow.m_LastWin32MouseDown = DateTime.Now;
                    focusRequired = true;
                    eventArgs.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timestamp, MouseButton.Left) { RoutedEvent = Mouse.PreviewMouseDownEvent });
                    eventArgs.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timestamp, MouseButton.Left) { RoutedEvent = Mouse.MouseDownEvent });
                    break;

                case NativeMethods.WM_RBUTTONDOWN:
                    focusRequired = true;
                    eventArgs.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timestamp, MouseButton.Right) { RoutedEvent = Mouse.PreviewMouseDownEvent });
                    eventArgs.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timestamp, MouseButton.Right) { RoutedEvent = Mouse.MouseDownEvent });
                    break;

                case NativeMethods.WM_LBUTTONDBLCLK:
                    // With a system double-click time of 500 ms, a message 300 ms after the last
                    // press raises double-click events, and one 600 ms after it raises button-up
                    // events.
                    DateTime now = DateTime.Now;
                    // A double-click message inside the system double-click time after the last
                    // left button-down or double-click message is raised as a double click;
                    // otherwise it is sent as a button-up.
                    if (now.Subtract(wpfWindow.m_LastWin32MouseDown) < TimeSpan.FromMilliseconds(NativeMethods.GetDoubleClickTime()))
                    {
                        // This is a double click
                        if ((!wpfWindow.IsActive || !wpfWindow.IsFocused))
                        {
                            // only do this if inactive
                            base.SetFocusOnConnectWindow(false); // make sure the focus is on our window
                        }
                        // Double-click events are raised directly on the preview instead of going
                        // through InputManager.
                        callTrueProcessInput = false;
                        focusRequired = true;
                        eventArgs.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timestamp, MouseButton.Left) { RoutedEvent = Control.PreviewMouseDoubleClickEvent });
                        eventArgs.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timestamp, MouseButton.Left) { RoutedEvent = Control.MouseDoubleClickEvent });
                    }
                    else
                    {
                        eventArgs.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timestamp, MouseButton.Left) { RoutedEvent = Mouse.PreviewMouseUpEvent });
                        eventArgs.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timestamp, MouseButton.Left) { RoutedEvent = Mouse.MouseUpEvent });
                    }
                    wpfWindow.m_LastWin32MouseDown = now;
                    break;

                // Button-up and middle-button messages add no events, so the count check below
                // returns zero for them.
                case NativeMethods.WM_LBUTTONUP:
                    break;

                case NativeMethods.WM_RBUTTONUP:
                    break;

                case NativeMethods.WM_MBUTTONDOWN:
                    break;
            }

            if (eventArgs.Count == 0)
                return IntPtr.Zero;

            // Focus moves only for presses and double clicks, and only when the preview does not
            // already hold keyboard focus.
            if (focusRequired && Keyboard.FocusedElement != preview)
            {
                if (((RemoteCaptureApp)Application.Current)?.Window is RemoteCaptureWindow appWindow)
                {
                    appWindow.SetFocusOnConnectWindow();
                }
                else
                {
                    DebugLog("Cannot set focus: Application window is not available");
                }
            }

            // On the ProcessInput path, handled is overwritten by each call, so the last event
            // decides it. On the RaiseEvent path it is only ever set to true.
            for (int x = 0; x < eventArgs.Count; x++)
            {
                destinationTunnelEvent = eventArgs[x];

                // We want to use a destination-originated tunnel event so that button hotspot
                // areas that we specify via the design preview aren't off by a pixel.
                destinationTunnelEvent.Source = preview.PreviewArea;

                if (callTrueProcessInput)
                {
                    // By calling true ProcessInput, we pass through button trigger behaviors/storyboards
                    // that the user has applied to their custom design.
                    handled = InputManager.Current.ProcessInput(destinationTunnelEvent);
                }
                else
                {
                    // This will bypass button behaviors/storyboards.
                    preview.RaiseEvent(destinationTunnelEvent);
                    if (destinationTunnelEvent.Handled)
                        handled = true;
                }
            }

            if (msg == NativeMethods.WM_MOUSEWHEEL && ((int)wParam & NativeMethods.MK_CONTROL) == NativeMethods.MK_CONTROL)
            {
                // Handle ctrl scroll wheel events.
                handled = true;
                return new IntPtr(1);
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// This static hook clears handled, finds the main window through the application and
        /// forwards only the listed mouse messages. Any other message, or a missing window, returns
        /// zero with handled left false.
        /// </summary>
        private static nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
        {
            handled = false;

            // This guards against messages that arrive before the main window exists or after it
            // is gone.
            if (Application.Current == null || Application.Current.MainWindow == null)
                return IntPtr.Zero;

            MainWindow wpfWindow = ((RemoteCaptureApp)Application.Current).Window as MainWindow;
            if (wpfWindow == null)
                return IntPtr.Zero;

            switch (msg)
            {
                case NativeMethods.WM_MOUSEMOVE:
                case NativeMethods.WM_LBUTTONDOWN:
                case NativeMethods.WM_LBUTTONDBLCLK:
                case NativeMethods.WM_RBUTTONDOWN:
                case NativeMethods.WM_MBUTTONDOWN:
                case NativeMethods.WM_RBUTTONUP:
                    return wpfWindow.OnPreviewWindowMouseMessage(msg, wParam, lParam, ref handled);
            }

            return IntPtr.Zero;
        }

        //--------------------------------------------------------------------------------        
        public virtual void OnLogoMouseEnter(object sender, MouseEventArgs e){}

        private void OnGenlockTypeGenlockStatusChanged(object sender, EventArgs e)
        {
            // The sender is captured by the lambda, so GenlockStatusLocked is read when the queued
            // action runs and not when the event fires.
            var genlock = sender as GenlockInput;
            if (genlock == null)
                return;

            NetUtilities.BeginInvokeIfNecessary(() =>
            {
                // FindResource throws when no resource has this key; the type test only skips a
                // resource of a different type.
                if (FindResource("TheClockUpdater") is TimeClient clock)
                    clock.IsGenlockFrameLocked = genlock.GenlockStatusLocked;
            });
        }

        private void OnGenlockTypeGenlockWaitChanged(object sender, EventArgs e)
        {
            var genlock = sender as GenlockInput;
            if (genlock == null)
                return;

            NetUtilities.BeginInvokeIfNecessary(() =>
            {
                // A notification is added only when the timeout flag is set, and a flag that has
                // been cleared adds nothing.
                if (genlock.GenlockWaitTimeout)
                    NotificationSystem.Instance.AddMessage("No Genlock reference detected.");
            });
        }

        private void ForceExit()
        {
            // The task terminates the process with exit code 0 five seconds later, whatever else
            // is still running, while the override cursor is cleared at once on the calling
            // thread.
            Task.Run(() =>
            {
                Thread.Sleep(5000);
                Environment.Exit(0);
            });

            Mouse.OverrideCursor = null;
        }
        /// <summary>
        /// We need to Veryfi Input quadlink and sdi channels.
        /// </summary>
        private void ConfigureExtInputSources()
        {
            // Setup runs only while the list exists and is still empty, so the channel info is
            // built once. A null list skips everything, including the event subscription.
            if (m_CardInputChannelInfoList != null && m_CardInputChannelInfoList.Count == 0)
            {
                // Sources whose names contain "Quadlink" become groups, and the rest are single
                // SDI channels. Both lists drop null entries and keep only sources from
                // _CardBrand.
                var quadSources = m_App.ExtInputSettings.VideoInputs.Where(x => x != null && x.Manufacturer == _CardBrand && x.Name.Contains("Quadlink")).ToList();
                var inSdiSource = m_App.ExtInputSettings.VideoInputs.Where(x => x != null && x.Manufacturer == _CardBrand && !x.Name.Contains("Quadlink")).ToList();

                // The count is set only when the card flag is set, and is 0 otherwise.
                _numDeltacastInputs = m_App.HasDeltacastOrMatroxCard ? inSdiSource.Count() : 0;

                for (int i = 0; i < quadSources.Count; i++)
                {
                    var qName = quadSources[i].Name;
                    var cInfo = new card_channel_info();
                    cInfo.QuadlinkChannelName = qName;

                    if (m_App.HasMatroxLE4Card || m_App.HasMatroxLE5Card)
                    {
                        // Every number inside parentheses in the group name is collected, so
                        // "Quadlink (1, 2, 3, 4)" gives "1", "2", "3" and "4", and numbers from
                        // several bracketed lists are all kept.
                        var vSplit = Regex.Matches(qName, @"\(\s*(?<num>\d+)\s*(\,\s*(?<num>\d+)\s*)*\)")
                        .Cast<Match>()
                        .SelectMany(m => m.Groups["num"].Captures.Cast<Capture>())
                        .Select(c => c.Value)
                        .ToArray();

                        for (int j = 0; j < inSdiSource.Count; j++)
                        {
                            var sName = inSdiSource[j].Name;
                            // Only the last character of a single source's name is compared, so
                            // "SDI 3" gives "3" and joins any group that lists 3.
                            var channelIdx = sName.Substring((sName.Length - 1), 1);
                            var isContained = vSplit.Where(x => x == channelIdx).Any();

                            // A source whose last character is not a digit is skipped.
                            if (int.TryParse(channelIdx, out int index) == true)
                            {
                                if (isContained == true)
                                {
                                    cInfo.SDIChannelNames = cInfo.SDIChannelNames ?? new List<string>();
                                    cInfo.SDIChannelNames.Add(inSdiSource[j].Name);
                                }
                            }
                        }
                    }
                    else if (m_App.HasDeltacastCard)
                    {
                        // The first group scans single sources 0 to 3, and every later group scans
                        // 4 to 7, whatever its position.
                        var startIdx = i == 0 ? 0 : 4;
                        for (int j = startIdx; j < (4 + startIdx); j++)
                        {
                            if (inSdiSource.Count > 0 && j < inSdiSource.Count)
                            {
                                var sName = inSdiSource[j].Name;
                                var channelIdx = sName.Substring((sName.Length - 1), 1);
                                // When a name ends in G, the character seven places from the end
                                // is used as the channel number.
                                if (channelIdx == "G" || channelIdx == "g")
                                    channelIdx = sName.Substring((sName.Length - 7), 1);

                                // For Deltacast cards, this should be an integer 1 to k_MaxSDIChannels.
                                if ((int.TryParse(channelIdx, out int id)) == false || id > inSdiSource.Count)
                                    break;

                                cInfo.SDIChannelNames = cInfo.SDIChannelNames ?? new List<string>();

                                // A source is added only when its number equals its position plus
                                // one, so the source at index 2 must be numbered 3.
                                if (id == (j + 1))
                                {
                                    cInfo.SDIChannelNames.Add(inSdiSource[j].Name);
                                }
                            }
                        }
                    }
                    // Every group is added, even when no single source matched and SDIChannelNames
                    // stayed null.
                    m_CardInputChannelInfoList.Add(cInfo);
                }

                // The operator culd change the format of the external sources and we need to apply that changes.
                if (m_App.HasDeltacast12GCard)
                {
                    AttachExtInFormatChangedEvents();
                }
            }
        }

        /// <summary>
        /// We need to reconfigure the ext inputs source callbacks when inputs formats changed.
        /// </summary>
        private void AttachExtInFormatChangedEvents()
        {
            // Each call adds another subscription for every source, because += does not check for
            // duplicates; the empty-list guard in ConfigureExtInputSources limits it to one run.
            var inSdiSource = m_App.ExtInputSettings.VideoInputs.Where(x => x != null && x.Manufacturer == _CardBrand && !x.Name.Contains("Quadlink")).ToList();
            for (int i = 0; i < inSdiSource.Count; i++)
            {
                var extInput = inSdiSource[i];
                if (extInput != null)
                {
                    extInput.FormatNoChanged += OnExtInputFormatNoChanged;
                }
            }
        }

        /// <summary>
        /// Creates the Channel Info structs for the configured outputs.
        /// </summary>
        private void ConfigureExtOutputSources()
        {
            // Output setup uses the same run-once guard as the input side.
            if (m_CardOutputChannelInfoList != null && m_CardOutputChannelInfoList.Count == 0)
            {
                var quadSources = m_App.ExtOutputSettings.VideoOutputs.Where(x => x != null && x.Manufacturer == _CardBrand && x.Name.Contains("Quadlink")).ToList();
                var outSdiSource = m_App.ExtOutputSettings.VideoOutputs.Where(x => x != null && x.Manufacturer == _CardBrand && !x.Name.Contains("Quadlink")).ToList();

                _numDeltacastOutputs = m_App.HasDeltacastOrMatroxCard ? outSdiSource.Count() : 0;

                for (int i = 0; i < quadSources.Count; i++)
                {
                    var qName = quadSources[i].Name;
                    // Unlike the input side, the bracketed numbers are used here whatever card
                    // flag is set.
                    var vSplit = Regex.Matches(qName, @"\(\s*(?<num>\d+)\s*(\,\s*(?<num>\d+)\s*)*\)")
                    .Cast<Match>()
                    .SelectMany(m => m.Groups["num"].Captures.Cast<Capture>())
                    .Select(c => c.Value)
                    .ToArray();

                    var cInfo = new card_channel_info();
                    cInfo.QuadlinkChannelName = qName;
                    for (int j = 0; j < outSdiSource.Count; j++)
                    {
                        var sName = outSdiSource[j].Name;
                        var channelIdx = sName.Substring((sName.Length - 1), 1);
                        // The G fallback applies only with the 12G flag; without it, a name ending
                        // in G fails the parse and is skipped.
                        if (m_App.HasDeltacast12GCard)
                        {
                            if (channelIdx == "G" || channelIdx == "g")
                                channelIdx = sName.Substring((sName.Length - 7), 1);
                        }

                        var isContained = vSplit.Where(x => x == channelIdx).Any();

                        if (int.TryParse(channelIdx, out int index) == true)
                        {
                            if (isContained == true)
                            {
                                cInfo.SDIChannelNames = cInfo.SDIChannelNames ?? new List<string>();
                                cInfo.SDIChannelNames.Add(outSdiSource[j].Name);
                            }
                        }
                    }
                    m_CardOutputChannelInfoList.Add(cInfo);
                }

                // Attach extrenal output callbacks.
                AttachExtOutFormatChangedEvents();
            }
        }

        /// <summary>
        /// The method returns true only when active outputs on this card brand mix NTSC and PAL
        /// formats, and it always sets SelectedOutputFormatType.
        /// </summary>
        private bool CheckForVideoFormatConflicts()
        {
            bool retVal = false;
            // An output counts as active when its selection is not "None" and its source, read as
            // an ExternalInputModel, belongs to this card brand.
            var activeOutputs = m_App.ExtOutputVideoSourceControllerList.Where(x => x.SelectedSourceDisplayName != "None" && x.CurrentExternalSource != null && (x.CurrentExternalSource as ExternalInputModel).ExtInput.Manufacturer == _CardBrand).ToList();
            if (activeOutputs.Count == 0)
            {
                // With no active outputs, the format is set to None and no conflict is reported.
                SelectedOutputFormatType = FormatType.None;
                return retVal;
            }

            var outSdiSource = m_App.ExtOutputSettings.VideoOutputs.Where(x => x != null && x.Manufacturer == _CardBrand && !x.Name.Contains("Quadlink")).ToList();

            var pCounter = 0; var nCounter = 0;
            for (int i = 0; i < activeOutputs.Count; i++)
            {
                // Outputs are matched to single SDI outputs by display name, and an output with no
                // match is skipped.
                var onlyVideoOutput = outSdiSource.Where(x => x.Name == activeOutputs[i].SelectedSourceDisplayName).FirstOrDefault();
                if (onlyVideoOutput != null)
                {
                    // The format name is looked up at the output's current FormatNo index.
                    var format = GetVideoStandard(onlyVideoOutput.FormatNamesList[onlyVideoOutput.FormatNo]);
                    // A single active output's format is taken as it is, even None, and no
                    // conflict is reported.
                    if (activeOutputs.Count == 1)
                    {
                        SelectedOutputFormatType = format;
                        return retVal;
                    }
                    else
                    {
                        // Here pCounter counts NTSC and nCounter counts PAL; a None format counts
                        // toward neither.
                        if (format == FormatType.NTSC)
                            pCounter++;

                        if (format == FormatType.PAL)
                            nCounter++;
                    }
                }
            }

            // For example, formats NTSC, PAL and PAL give true, and PAL is chosen two to one. A
            // tie chooses NTSC. Without a conflict, any NTSC output gives NTSC and otherwise PAL,
            // even when no output matched.
            retVal = pCounter > 0 && nCounter > 0;
            if (retVal == true)
            {
                SelectedOutputFormatType = nCounter > pCounter ? FormatType.PAL : FormatType.NTSC;
            }
            else
            {
                SelectedOutputFormatType = pCounter > 0 ? FormatType.NTSC : FormatType.PAL;
            }

            return retVal;
        }


        /// <summary>
        /// Attaches the Ext outputs format changed event.
        /// </summary>
        private void AttachExtOutFormatChangedEvents()
        {
            var outSdiSource = m_App.ExtOutputSettings.VideoOutputs.Where(x => x != null && x.Manufacturer == _CardBrand && !x.Name.Contains("Quadlink")).ToList();
            for (int i = 0; i < outSdiSource.Count; i++)
            {
                var extOut = outSdiSource[i];
                if (extOut != null)
                {
                    extOut.FormatNoChanged += OnExtOutputFormatNoChanged;
                }
            }
        }

        private FormatType GetVideoStandard(string formatName)
        {
            // The format is found by substring tests, and NTSC tokens are checked first, so a name
            // that holds tokens from both lists maps to NTSC. Names that match neither list, and
            // null or empty names, return None.
            if (string.IsNullOrEmpty(formatName) == true)
                return FormatType.None;


            // NTSC
            if (formatName.Contains("24p") || (formatName.Contains("59.94")) || (formatName.Contains("29.97")) || formatName.Contains("60i"))
            {
                return FormatType.NTSC;
            }
            // PAL
            if (formatName.Contains("25p") || (formatName.Contains("50p")) || (formatName.Contains("50i")))
            {
                return FormatType.PAL;
            }
            // other and not-detected
            else
            {
                return FormatType.None;
            }
        }

        /// <summary>
        /// Writes a line of the window's debug output.
        /// </summary>
        private static void DebugLog(string message)
        {
            // The fixed "UIWIND" tag is passed with every message, unlike the direct output call
            // in ExitToAdmin.
            Utilities.FrameworkDebugOutput(message, "UIWIND");
        }
    }
}
