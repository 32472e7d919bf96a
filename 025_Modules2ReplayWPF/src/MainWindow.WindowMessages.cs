/*
 * Handles this window's routed UI events and the raw Win32 messages sent to its handle. The static
 * WndProc hook finds the application's MainWindow for each message. When pan-and-scan is enabled
 * it first passes touch, wheel and mouse messages to ProcPtz, which drives the PTZ controller. It
 * then passes a set of mouse messages to OnPreviewWindowMouseMessage, which hit-tests the preview
 * windows and re-raises the message as WPF routed mouse events. The other handlers switch
 * workspaces, change the secondary display's resolution, edit playlist transitions and presets,
 * react to tab changes, open the media browser and scroll tab headers, and many of them report
 * what they did to the macro system as shortcuts. State kept between calls includes the last touch
 * points, the time of the last non-client left button up, and the open media browser.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

using Modules2.ListMedia;

using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.DDR;
using Components.UI.Macros;
using Components.UI.PTZ;
using Components.UI.Shortcuts;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;

using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Graphics;
using Modules2.Replay.WPF.Workspaces;
using Components.UI.Ext;
using Components.UI.RemoteCapture;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged, ControlsHelper.IHasSwitcherHwnd, IMacroVarsDatalink
    {
        #region Workspace Selections
        /// <summary>
        /// Workspace selection for Source Selection or VGA +.
        /// </summary>
        /// <param name="sender">A MenuItem</param>
        /// <param name="e">Not used.</param>
        private void OnSelectWorkspace(object sender, RoutedEventArgs e)
        {
            // The handler accepts any FrameworkElement whose Tag holds a WorkspaceBase; any other
            // sender or Tag returns without changing anything.
            FrameworkElement fe = sender as FrameworkElement;

            if (fe == null || !(fe.Tag is WorkspaceBase))
            {
                return;
            }

            WorkspaceBase workspace = fe.Tag as WorkspaceBase;
            ShortcutEventArgs workspaceArgs = null;

            //
            // Chosen from Source Selection Menu.
            //
            if (m_InputWorkspaces.Contains(workspace))
            {
                // Works like a radio group: only the menu item tagged with the chosen workspace
                // stays checked, and every other source menu item is unchecked.
                m_InputWorkspacesMenus.ForEach(mi => mi.IsChecked = mi.Tag == workspace);
                InputsContainer.Content = workspace;

                // The size-changed handler is called directly with null event args so the newly
                // placed workspace is fitted to the container's current size straight away.
                OnInputsContainerSizeChanged(InputsContainer, null);
                // The macro gets the workspace's TextName as its value under a fixed shortcut
                // name.
                workspaceArgs = new ShortcutEventArgs("interface_select_workspace", workspace.TextName);
            }
            else
            {
                //
                // Chosen from VGA+ Menu
                //
                int multiviewInd = -1;
                // A workspace can appear in the lists of several multiviews, so every key whose
                // list contains it has its menus and screen updated.
                foreach (int key in m_VgaWorkspacesDictionary.Keys)
                {
                    if (m_VgaWorkspacesDictionary[key].Contains(workspace))
                    {
                        m_VgaWorkspacesMenuDictionary[key].ForEach(mi =>
                        {
                            mi.IsChecked = mi.Tag == workspace;

                            // multiviewInd is only set when the sender is one of this key's own
                            // menu items. For example, a click on a menu item in key 1's list
                            // gives "multiview1_select_workspace", while a call from any other
                            // element sends no macro shortcut.
                            if (sender is MenuItem && mi == sender)
                            {
                                multiviewInd = key;
                            }
                        });

                        // Work around to stop the clip playlist editing playing the in the timeline playlist from zooming in.
                        // Since they are two separate views on the playlist model, the zooming lag.
                        if (m_VgaScreenList[key] != null)
                        {
                            // The bookkeeping below runs only when the screen actually changes
                            // workspace; choosing the one already shown skips it.
                            if (m_VgaScreenList[key].Workspace != workspace)
                            {
                                // Switching between the clips-playlist and tags workspaces checks
                                // the other input menu item and leaves the saved previous index
                                // untouched; any other switch records the index of the outgoing
                                // workspace.
                                if (m_VgaScreenList[key].Workspace is VgaWorkspace_Clips_Playlist &&
                                    workspace is VgaWorkspace_Tags)
                                {
                                    m_inputClipPlaylistMenu.IsChecked = true;
                                }
                                else if (m_VgaScreenList[key].Workspace is VgaWorkspace_Tags &&
                                    workspace is VgaWorkspace_Clips_Playlist)
                                {
                                    m_inputTagsMenu.IsChecked = true;
                                }
                                else
                                {
                                    // Save the index of the previous workspace.
                                    int workspaceIndex = m_VgaWorkspacesDictionary[key].FindIndex(w => w == m_VgaScreenList[key].Workspace);
                                    // FindIndex returns -1 when the outgoing workspace is not in
                                    // this key's list, and in that case the saved previous index
                                    // is kept.
                                    if (workspaceIndex >= 0)
                                    {
                                        m_PreviousSelectedVgaWorkspaces[key] = workspaceIndex;
                                    }
                                }
                            }

                            // Assigned even when the workspace is unchanged, so the screen always
                            // ends up showing the selected workspace.
                            m_VgaScreenList[key].Workspace = workspace;
                        }
                    }
                }

                // -1 means the selection did not come from a multiview menu item, so no multiview
                // shortcut is built.
                if (multiviewInd >= 0)
                {
                    workspaceArgs = new ShortcutEventArgs("multiview" + multiviewInd + "_select_workspace", workspace.TextName);
                }
            }

            if (workspaceArgs != null)
            {
                // Only one shortcut is sent per call: either the input-workspace one or the
                // multiview one for the last matching key.
                Shortcuts.GetShortcuts().SendShortcutToMacro(workspaceArgs.ShortcutName, workspaceArgs);
            }
        }

        /// <summary>
        /// Secondary handler that sets the vga resolution. You could use either the combobox or the menus.
        /// </summary>
        /// <param name="sender">A MenuItem, or combobox item depending on where the event originated.</param>
        /// <param name="e">Not used.</param>
        private void OnSelectVgaResolution(object sender, RoutedEventArgs e)
        {
            // If we ever wind up back here from DisplayResolutionChanged, set the resolution accordingly.
            FrameworkElement fe = sender as FrameworkElement;

            // Returns without action when the secondary display is not attached, so menus and
            // combobox stay as they are.
            if (fe == null || !(fe.Tag is DisplayMode) || !DisplayManager.SecondaryDisplay.IsAttached)
            {
                return;
            }

            DisplayMode mode = fe.Tag as DisplayMode;
            // Only width and height are compared, not frequency. For example, asking for 1920x1080
            // at 50 Hz while the display runs 1920x1080 at 60 Hz counts as no change, and nothing
            // is applied.
            bool skipResolutionChange = mode.Width == DisplayManager.SecondaryDisplay.CurrentDisplayMode.Width && mode.Height == DisplayManager.SecondaryDisplay.CurrentDisplayMode.Height;

            MenuItem mi = sender as MenuItem;
            if (mi != null && mi.IsCheckable)
            {
                // A checkable menu item ends up checked only when the requested size already
                // equals the current one; when a change is requested it is left unchecked.
                mi.IsChecked = skipResolutionChange;
            }

            ComboBoxItem cbi = sender as ComboBoxItem;
            if (cbi != null)
            {
                // The combobox item is selected whether or not the resolution changes.
                cbi.IsSelected = true;
            }

            // The display mode is never changed while the application runs in window mode, even
            // when the size differs.
            if (!skipResolutionChange && !IsInWindowMode())
            {
                ScreenUtilities.SetMonitorFrequencyAndResolution(DisplayManager.SecondaryDisplay, mode.Width, mode.Height, mode.Frequency);
            }
        }
        #endregion Workspace Selections

        #region Preview Thumbnail Looping
        /// <summary>
        /// Enables the preview window as it moves away from the mouse cursor and disables
        /// thumbnail looping for the previews.
        /// </summary>
        /// <param name="currentPreview">The preview being hovered over by the mouse.</param>
        private void TogglePreviewWindowStoryboards(PreviewWindow currentPreview)
        {
            // With no preview handler there are no previews to toggle.
            if (m_PreviewHandler == null)
            {
                return;
            }

            // Loop through open preview windows.
            foreach (PreviewWindowHandler.PreviewWindowData pwdata in m_PreviewHandler)
            {
                // Disable the PreviewWindow if the mouse has moved
                // off to another preview window or external monitor.
                // Enable the window again if the mouse has moved back to the window.
                // This is to stop the spam of all the closed window preview thumbnails
                // whenever we move the mouse during playback.
                PreviewWindow pw = pwdata.preview;
                // Hidden previews are skipped and keep their current storyboard state.
                if (pw.IsVisible)
                {
                    // Only the hovered preview gets true and all others get false; a null
                    // currentPreview turns mouse storyboards off for every visible preview.
                    pw.ToggleMouseStoryboards(pw == currentPreview);
                }
            }
        }

        /// <summary>
        /// Gets the parent window which was opened from MainWindow.
        /// </summary>
        /// <returns></returns>
        protected IntPtr GetParentHwnd()
        {
            // Starts from this window's own handle and climbs GetParent until no parent remains,
            // so the result is the top-level ancestor, or the window's own handle if it has no
            // parent.
            IntPtr handle = new WindowInteropHelper(this).Handle;
            IntPtr parent;

            while ((parent = WpfUtilities.GetParent(handle)) != IntPtr.Zero)
            {
                handle = parent;
            }

            return handle;
        }
        #endregion Preview Thumbnail Looping

        #region Raising Window On Mouse Click
        /// <summary>
        /// The window is forced to the foreground when evilly is true, or when the active window is
        /// neither the application's main window nor this window's top-level ancestor. It is then
        /// activated and focused in every case.
        /// </summary>
        public void SetFocusOnWindow(bool evilly = false)
        {
            IntPtr hwndActive = NativeMethods.GetActiveWindow();
            // The buffer has room for the title plus one terminating character; the title is only
            // written to debug output.
            StringBuilder sbActive = new StringBuilder(NativeMethods.GetWindowTextLength(hwndActive) + 1);
            NativeMethods.GetWindowText(hwndActive, sbActive, sbActive.Capacity);

            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(sbActive.ToString(), "UIWIND");

            // Uses the application's main window handle rather than this instance's, so the
            // comparison and forced foreground always target the main window.
            IntPtr handle = new WindowInteropHelper(Application.Current.MainWindow).Handle;

            // Check to see if this window is the active one or its one of the previews created from it.
            bool evilItUp = evilly || (hwndActive != handle && hwndActive != GetParentHwnd());
            if (evilItUp)
            {
                try
                {
                    // A FileNotFoundException from this call is swallowed, so Activate and Focus
                    // below still run when it fails.
                    FrameWork.Display.CLR.Utilities.SetForegroundWindowEvil(handle);
                }
                catch (FileNotFoundException)
                {
                }
            }

            this.Activate();                    // Has to be here otherwise previously active popups get closed.
            this.Focus();                       // Has to be here to stop previously active popups taking the shortcut keys back from the button page the first time.

            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Called FocusIxteZoWindow(). Evilly = " + evilItUp, "UIWIND");
        }

        private IntPtr OnPreviewWindowMouseMessage(int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The message may reach this method through the static WndProc, so the main window is
            // looked up and the method returns zero without it.
            MainWindow mw = Application.Current.MainWindow as MainWindow;
            if (mw == null)
            {
                return IntPtr.Zero;
            }

            // Converts the lParam pixel coordinates to WPF units. For example, a PrimaryDpi of 150
            // gives 1.5, so a pixel x of 300 becomes 200.
            double dpi = Display.PrimaryDpi / 100d;
            Point mousePoint = new Point(NativeMethods.GET_X_LPARAM(lParam) / dpi, NativeMethods.GET_Y_LPARAM(lParam) / dpi);
            // Hit-tests the main window at that point for a PreviewWindow ancestor; null means the
            // cursor is not over any preview.
            PreviewWindow cur = mw.GetVisualParentFromPoint<PreviewWindow>(mousePoint);

            // Enable thumbnail playback on the appropriate preview windows.
            if (msg == (int)NativeMethods.WM.MOUSEMOVE)
            {
                // Runs for every mouse move before the early return below, so moving off all
                // previews (cur null) turns their thumbnail looping off.
                TogglePreviewWindowStoryboards(cur);
            }

            // When no preview is under the cursor, or WPF already has an element directly under
            // the mouse, the message is left to normal WPF processing, except for the mouse move
            // case below.
            if (cur == null || Mouse.DirectlyOver != null)
            {
                // A mouse move with wParam of at least 0x4000 is swallowed and 1 is returned; this
                // check is repeated at the end for messages that do reach a preview.
                if (msg == (int)NativeMethods.WM.MOUSEMOVE && (int)wParam >= 0x4000)
                {
                    handled = true;
                    return new IntPtr(1);
                }

                return IntPtr.Zero;
            }

            //
            // If it's a valid left, right mouse down, mouse up, or double click on the preview window then process the input immediately rather than 
            // everywhere else and to mark it as processed.
            //
            List<MouseEventArgs> events = new List<MouseEventArgs>(); ;
            MouseEventArgs mea = null;
            bool setFocus = false;
            bool processOnTopOfWindow = true;
            // This is only the millisecond component of the current time, 0 to 999, not a running
            // tick count; for example, a time ending .437 gives 437.
            int timeStampDummy = new TimeSpan(DateTime.Now.Ticks).Milliseconds;

            // Each case builds a preview event followed by its bubbling event, and they are raised
            // in that order. Cases that build nothing end at the empty-list check below.
            switch (msg)
            {
                case (int)NativeMethods.WM.MOUSEMOVE:
                    {
                        events.Add(new MouseEventArgs(Mouse.PrimaryDevice, timeStampDummy) { RoutedEvent = Mouse.PreviewMouseMoveEvent });
                        events.Add(new MouseEventArgs(Mouse.PrimaryDevice, timeStampDummy) { RoutedEvent = Mouse.MouseMoveEvent });
                        break;
                    }
                case (int)NativeMethods.WM.LBUTTONDOWN:
                    {
                        setFocus = true;
                        events.Add(new MouseButtonEventArgs(
                            Mouse.PrimaryDevice,
                            timeStampDummy,
                            MouseButton.Left) { RoutedEvent = Mouse.PreviewMouseDownEvent });
                        events.Add(new MouseButtonEventArgs(
                            Mouse.PrimaryDevice,
                            timeStampDummy,
                            MouseButton.Left) { RoutedEvent = Mouse.MouseDownEvent });
                        break;
                    }
                case (int)NativeMethods.WM.RBUTTONDOWN:
                    {
                        setFocus = true;
                        events.Add(new MouseButtonEventArgs(
                            Mouse.PrimaryDevice,
                            timeStampDummy,
                            MouseButton.Right) { RoutedEvent = Mouse.PreviewMouseDownEvent });
                        events.Add(new MouseButtonEventArgs(
                            Mouse.PrimaryDevice,
                            timeStampDummy,
                            MouseButton.Right) { RoutedEvent = Mouse.MouseDownEvent });
                        break;
                    }
                case (int)NativeMethods.WM.NCRBUTTONDOWN:
                    {
                        // A right click in the non-client area closes click-away popups and opens
                        // the "OverlayMenu" context menu on the preview. It returns handled at
                        // once without raising mouse events or changing focus.
                        PopupCloser.CloseAllClickAwayPopups();
                        ContextMenu cm = TryFindResource("OverlayMenu") as ContextMenu;
                        if (cm != null)
                        {
                            cm.PlacementTarget = cur;
                            cm.IsOpen = true;
                        }

                        handled = true;
                        return (IntPtr)1;
                    }
                case (int)NativeMethods.WM.NCLBUTTONUP:
                    {
                        DateTime evtDateTime = DateTime.Now;
                        // m_LastWin32MouseDown is stamped on every non-client left button up, so
                        // two ups within the system double-click time count as a double click. For
                        // example, with a 500 ms setting, a second up 300 ms after the first
                        // raises the double-click events.
                        if (evtDateTime.Subtract(mw.m_LastWin32MouseDown) < TimeSpan.FromMilliseconds(NativeMethods.GetDoubleClickTime()))
                        {
                            // Odd situation, the popup or menu has closed so we need to bring the window back to foreground.
                            if (!mw.IsActive || !mw.IsFocused)
                            {
                                SetFocusOnWindow(false);
                                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Focusing this window due to config open", "UIWIND");
                            }

                            // Double-click events are raised straight on the preview instead of
                            // through InputManager, and focus is moved to it.
                            processOnTopOfWindow = false;
                            setFocus = true;
                            events.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timeStampDummy, MouseButton.Left) { RoutedEvent = Control.PreviewMouseDoubleClickEvent });
                            events.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timeStampDummy, MouseButton.Left) { RoutedEvent = Control.MouseDoubleClickEvent });
                        }
                        else
                        {
                            // Do not process the down event.
                            events.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timeStampDummy, MouseButton.Left) { RoutedEvent = Mouse.PreviewMouseUpEvent });
                            events.Add(new MouseButtonEventArgs(Mouse.PrimaryDevice, timeStampDummy, MouseButton.Left) { RoutedEvent = Mouse.MouseUpEvent });
                        }

                        // The stamp is taken on both paths, so a third quick up after a double
                        // click is also treated as a double click.
                        mw.m_LastWin32MouseDown = evtDateTime;
                        break;
                    }

                // Left button up and double-click messages build no events, so they return zero at
                // the empty-list check and are left to WPF.
                case (int)NativeMethods.WM.LBUTTONUP:
                    break;
                case (int)NativeMethods.WM.LBUTTONDBLCLK:
                    break;
            }

            if (events.Count == 0)
            {
                return IntPtr.Zero;
            }

            // When focus must move to a preview that does not have keyboard focus, the top-level
            // ancestor of this window is brought to the foreground, found with the same parent
            // walk as GetParentHwnd.
            if (setFocus && Keyboard.FocusedElement != cur)
            {
                IntPtr parent = new WindowInteropHelper(this).Handle;
                IntPtr temp = IntPtr.Zero;

                while ((temp = NativeMethods.GetParent(parent)) != IntPtr.Zero)
                {
                    parent = temp;
                }

                // The loop only ends on a handle with no parent, so this is false only when this
                // window has no handle.
                if (parent != IntPtr.Zero)
                {
                    NativeMethods.SetForegroundWindow(parent);
                }
            }

            for (int i = 0; i < events.Count; i++)
            {
                mea = events[i];
                // The source is set to the preview's PreviewArea so handlers see the event as
                // coming from that element.
                mea.Source = cur.PreviewArea;
                if (processOnTopOfWindow)
                {
                    // handled is overwritten on each pass, so only the last event's ProcessInput
                    // result counts. In the direct-raise branch handled is only ever set to true.
                    handled = InputManager.Current.ProcessInput(mea);
                }
                else
                {
                    cur.RaiseEvent(mea);
                    if (mea.Handled)
                    {
                        handled = true;
                    }
                }
            }

            // Same rule as the early exit above, applied after the events have been raised.
            if (msg == (int)NativeMethods.WM.MOUSEMOVE && (int)wParam >= 0x4000)
            {
                handled = true;
                return new IntPtr(1);
            }

            return IntPtr.Zero;
        }
        #endregion Raising Window On Mouse Click

        #region PTZ Handling
        private void Pan_Tilt_Thumb_DragDelta(object sender, EventArgs e)
        {
        }

        private void Pan_Tilt_Thumb_DragCompleted(object sender, EventArgs e)
        {
        }

        private void Zoom_Thumb_DragDelta(object sender, EventArgs e)
        {
        }

        private void Zoom_Thumb_DragCompleted(object sender, EventArgs e)
        {
        }

        internal static ushort getHiWord(IntPtr dwValue)
        {
            // Takes bits 16 to 31 of the value. For example, 0x00780000 gives 0x0078.
            return (ushort)((dwValue.ToInt64() >> 16) & 0xffff);
        }

        // Delta 
        internal static int getDelta(IntPtr wParam)
        {
            // The cast to short makes the high word signed. For example, 0xFF88 becomes -120 and
            // 0x0078 becomes 120, which is how wheel deltas carry direction.
            return (short)getHiWord(wParam);
        }

        private IntPtr ProcPtz(int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // For a touch message, wParam is used as the number of touch points and lParam as the
            // touch input handle to read them from.
            if (msg == (int)NativeMethods.WM.TOUCH)  // TOUCH
            {
                // The PTZ watchdog is fed on every touch message, before any of the touch data is
                // read.
                PtzController._Watchdog.Feed();

                NativeMethods.TOUCHINPUT[] inputInfo = new NativeMethods.TOUCHINPUT[(int)wParam];
                // Each TOUCHINPUT is marshalled with this size, which GetTouchInputInfo uses to
                // walk the array.
                int size = Marshal.SizeOf(inputInfo[0]);

                NativeMethods.GetTouchInputInfo(lParam, (int)wParam, inputInfo, size);
                // The handle is closed as soon as the points are copied, and only the copied array
                // is used after this.
                NativeMethods.CloseTouchInputHandle(lParam);

                int flags = (int)(NativeMethods.TWF.PRIMARY | NativeMethods.TWF.TOUCHDOWN);

                // notify down
                if ((inputInfo[0].dwFlags & (int)(NativeMethods.TWF.PRIMARY)) == (int)(NativeMethods.TWF.PRIMARY) &&
                    (inputInfo[0].dwFlags & flags) == flags)
                {
                    m_lastInputs = inputInfo;

                    if (m_lastInputs.Length == 1)
                    {
                        m_initInput = m_lastInputs[0];
                    }

                    PtzController._ControlMode = PtzControlMode.TOUCH;
                }

                // multi-touch indicates operation of 'zoom'
                if (m_lastInputs.Length == 2 && inputInfo.Length == 2)
                {
                    int lastX0 = m_lastInputs[0].x;
                    int lastX1 = m_lastInputs[1].x;
                    int lastY0 = m_lastInputs[0].y;
                    int lastY1 = m_lastInputs[1].y;

                    int x0 = inputInfo[0].x;
                    int x1 = inputInfo[1].x;
                    int y0 = inputInfo[0].y;
                    int y1 = inputInfo[1].y;

                    int lastDistSquared = (lastX0 - lastX1) * (lastX0 - lastX1) + (lastY0 - lastY1) * (lastY0 - lastY1);
                    int distSquared = (x0 - x1) * (x0 - x1) + (y0 - y1) * (y0 - y1);

                    if (distSquared > lastDistSquared)
                    {
                        PtzController.Zoom(1, 0.025);
                    }
                    else if (distSquared < lastDistSquared)
                    {
                        PtzController.Zoom(-1, 0.025);
                    }
                }
                else if (m_lastInputs.Length == 1 && inputInfo.Length == 1)
                {
                    int lastX = m_lastInputs[0].x;
                    int lastY = m_lastInputs[0].y;

                    int x = inputInfo[0].x;
                    int y = inputInfo[0].y;

                    // Panning needs both x and y to change. For example, moving from (100,100) to
                    // (120,100) sends no update. Each update measures from the initial touch
                    // point, not the previous one.
                    if (lastX != x && lastY != y)
                    {
                        PtzController.Update(true, new Point(m_initInput.x, m_initInput.y), new Point(x, y));
                    }
                }

                // The current points become the previous set for the next touch message, including
                // after a touch-down that already stored them.
                m_lastInputs = inputInfo;
                return IntPtr.Zero;
            }

            // While the controller is in touch mode, every non-touch message is ignored here,
            // including the non-client button messages that set the mode below.
            if (PtzController._ControlMode == PtzControlMode.TOUCH)
            {
                return IntPtr.Zero;
            }

            // notify up
            if (msg == (int)NativeMethods.WM.MOUSEMOVE && (int)wParam >= 0x4000)
            {
                // Sends an update with pan off and empty points for a mouse move whose wParam is
                // at least 0x4000.
                PtzController.Update(false, new Point(), new Point());
            }

            if (msg == (int)NativeMethods.WM.MOUSEWHEEL)
            {
                // Only the sign of the wheel delta is used, with a 0.05 step, twice the touch
                // step. For example, a delta of -120 zooms out one step.
                PtzController.Zoom(Math.Sign(getDelta(wParam)), 0.05);
            }

            switch (msg)
            {
                case (int)NativeMethods.WM.NCLBUTTONDOWN:
                    // A non-client left button down starts pan-and-scan mode, and the matching up
                    // returns the controller to no mode.
                    PtzController._ControlMode = PtzControlMode.PAN_SCAN;
                    break;
                case (int)NativeMethods.WM.NCLBUTTONUP:
                    PtzController._ControlMode = PtzControlMode.NONE;
                    break;
            }

            return IntPtr.Zero;
        }

        #endregion PTZ Handling

        #region Window Message Proc

        // HOOK FUNCTION 
        /// <summary>
        /// Receives messages for MainWindow's IntPtr.  This includes messages for videoControl, mouse down, mouse up.
        /// </summary>
        /// <param name="hwnd">HWND receiving the message.</param>
        /// <param name="msg">Type of message.</param>
        /// <param name="wParam">Message parameter.</param>
        /// <param name="lParam">Native structure of the message.</param>
        /// <param name="handled">Flag the message was handled.</param>
        /// <returns></returns>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // handled is reset for each message. Zero is returned while there is no application or
            // its main window is not a MainWindow.
            handled = false;
            if (Application.Current == null)
            {
                return IntPtr.Zero;
            }

            MainWindow mw = Application.Current.MainWindow as MainWindow;
            if (mw == null)
            {
                return IntPtr.Zero;
            }

            // PTZ handling runs first and its return value is discarded, so the same mouse message
            // can then go on to the preview handling below.
            if (mw.EnablePanAndScan)
            {
                switch (msg)
                {
                    case (int)NativeMethods.WM.TOUCH:
                    case (int)NativeMethods.WM.NCLBUTTONDOWN:
                    case (int)NativeMethods.WM.NCLBUTTONUP:
                    case (int)NativeMethods.WM.NCLBUTTONDBLCLK:
                    case (int)NativeMethods.WM.NCMOUSEMOVE:
                    case (int)NativeMethods.WM.MOUSEWHEEL:

                    case (int)NativeMethods.WM.MOUSEMOVE:
                    case (int)NativeMethods.WM.MOUSELEAVE:
                        mw.ProcPtz(msg, wParam, lParam, ref handled);
                        break;
                }
            }

            // Left button up is not passed on, so of the preview handler's cases only double-click
            // messages reach it without building events.
            if (msg == (int)NativeMethods.WM.MOUSEMOVE ||
                msg == (int)NativeMethods.WM.LBUTTONDOWN ||
                msg == (int)NativeMethods.WM.NCLBUTTONUP ||
                msg == (int)NativeMethods.WM.LBUTTONDBLCLK ||
                msg == (int)NativeMethods.WM.RBUTTONDOWN ||
                msg == (int)NativeMethods.WM.NCRBUTTONDOWN)
            {
                return mw.OnPreviewWindowMouseMessage(msg, wParam, lParam, ref handled);
            }

            return IntPtr.Zero;
        }
        #endregion Window Message Proc

        #region Transitions and Playlist transition handling

        private void OnPresetButton_Click(object sender, EventArgs e)
        {
            // Copies the row's current transition into the shared transition control so the popup
            // opens showing it. A missing row item or transition control returns without opening
            // the popup, but a button outside any cell still opens it.
            Button button = sender as Button;
            if (button != null)
            {
                DataGridCell cell = button.GetVisualParent<DataGridCell>();
                if (cell != null)
                {
                    PlayListItem item = cell.DataContext as PlayListItem;
                    if (item == null || m_PlaylistTransition == null)
                    {
                        return;
                    }

                    m_PlaylistTransition.EffectPath = item.TransitionEffectPath;
                    m_PlaylistTransition.EffectAudioFilePath = item.EffectAudioFilePath;
                    m_PlaylistTransition.EffectReverseAudioFilePath = item.EffectReverseAudioFilePath;
                    m_PlaylistTransition.TransitionName = item.TransitionName;
                }

                Transition_popup.PlacementTarget = button;
                Transition_popup.IsOpen = true;
            }
        }

        /// <summary>
        /// Sets the selected transition for the out transition.
        /// </summary>
        /// <param name="sender">PlaylistTransition.</param>
        /// <param name="e">Not used.</param>
        private void OnPlaylistTransitionSelectedIndexChanged(object sender, EventArgs e)
        {
            PlaylistTransition pt = sender as PlaylistTransition;
            if (pt == null)
            {
                return;
            }

            // The popup's placement target is the preset button set in OnPresetButton_Click, and
            // its cell tells which playlist item to update.
            Button button = Transition_popup.PlacementTarget as Button;
            if (button == null)
            {
                return;
            }

            DataGridCell cell = button.GetVisualParent<DataGridCell>();
            if (cell != null)
            {
                PlayListItem item = cell.DataContext as PlayListItem;
                if (item == null)
                {
                    return;
                }

                // The chosen index is stored as a session attribute for the "TransOut" section.
                SessionHandler.GetSessionHandler().SetAttribute("SelectedIndex", pt.SelectedIndex.ToString(), "TransOut", false);

                item.TransitionEffectPath = pt.EffectPath;
                item.EffectAudioFilePath = pt.EffectAudioFilePath;
                item.EffectReverseAudioFilePath = pt.EffectReverseAudioFilePath;
                item.TransitionName = pt.TransitionName;

                // Picking a transition always turns it on and resets the multiplier to the current
                // default.
                item.UseTransition = true;
                item.TransitionMultiplier = PlayListItem.ms_default_transition_multiplier;

                //
                // If engineers haven't set the TransitionName and effect path then go with the cut or fade that they chose.
                //
                if (string.IsNullOrEmpty(item.TransitionName) && string.IsNullOrEmpty(item.TransitionEffectPath))
                {
                    item.TransitionName = pt.IsFade ? "FADE" : "CUT";
                    item.UseTransition = item.TransitionName == "CUT" ? false : (pt.IsCut ? false : true);
                }

                double effectDuration = pt.EffectDuration;

                // Only change the duration of the effect if valid.
                if (effectDuration <= 0)
                {
                    // A non-positive effect duration is replaced by 1.
                    effectDuration = 1;
                }

                // Cuts use the fixed cut duration and everything else uses the effect duration.
                // For example, a fade with duration 0 gets 1.
                item.TransitionDefaultLength = (item.TransitionName == "CUT" || pt.IsCut) ? PlayListItem.m_transition_cut_duration : effectDuration;

                // The chosen transition also becomes the default for new playlist items and for
                // the application's default transition length.
                SpoofItemPropertyChange("playlist", "TransitionIndex", pt.SelectedIndex);
                PlayListItem.ms_default_transition_path = item.TransitionEffectPath;
                PlayListItem.ms_default_EffectAudioFilePath = item.EffectAudioFilePath;
                PlayListItem.ms_transition_name = item.TransitionName;
                PlayListItem.ms_default_transition_multiplier = item.TransitionMultiplier;
                this.m_controller_main.TheApp.Settings.DefaultLengthTransitions = item.TransitionDefaultLength;

                // Only the spreadsheet of the active output is checked for a multi-selection.
                ReplayDataGrid outSpreadsheet = m_playlist_spreadsheets[m_main_model.ActiveOutput];

                if (outSpreadsheet == null)
                {
                    return;
                }

                //
                // If more than one is selected we need to handle those as well.
                //
                List<PlayListItem> selectedItems = new List<PlayListItem>();
                // SelectedCells has one entry per selected cell, so the count is of cells, not
                // rows.
                foreach (DataGridCellInfo cellInfo in outSpreadsheet.SelectedCells)
                {
                    selectedItems.Add(cellInfo.Item as PlayListItem);
                }

                // Getting the selected cells from the DataGrid does not account for entire row selection.
                // Hence the following call to EditEnded (the method of the SelectionChanged event) must be set accordingly.
                if (selectedItems.Count > 1)
                {
                    // With more than one selected cell, the edit-ended handler applies the change
                    // across the selection; otherwise only this item signals its effect path
                    // change.
                    OnPlaylistDataGridCellEditEnded(outSpreadsheet, string.Empty);
                }
                else
                {
                    item.SignalParamSetEvent("EffectPath");
                }
            }

            // Returns focus to the preset button when nothing has keyboard focus, so keyboard
            // input keeps a target.
            if (Keyboard.FocusedElement == null)
            {
                button.Focus();
            }
        }

        /// <summary>
        /// Sets the selected transition preset to the out transition.
        /// </summary>
        /// <param name="sender">IconToggledButtonPreset.</param>
        /// <param name="e">Not used.</param>
        private void Preset_Select(object sender, MouseEventArgs e)
        {
            // The preset's position in the preset list becomes the selected transition index, and
            // the popup is closed.
            m_PlaylistTransition.SelectedIndex = m_PresetList.IndexOf((Onyx_TransitionPreset)sender);
            Transition_popup.IsOpen = false;
        }

        /// <summary>
        /// Sets the path of the transition preset.
        /// </summary>
        /// <param name="sender">IconToggledButtonPreset.</param>
        /// <param name="e">Not used.</param>
        private void Preset_Set(object sender, RoutedEventArgs e)
        {
            BrowseTransitionPresets((Onyx_TransitionPreset)sender);
        }

        /// <summary>
        /// Clears the path of the transition preset.
        /// </summary>
        /// <param name="sender">IconToggledButtonPreset.</param>
        /// <param name="e">Not used.</param>
        private void Preset_Clear(object sender, RoutedEventArgs e)
        {
            Onyx_TransitionPreset preset = (Onyx_TransitionPreset)sender;

            // The chained assignment clears the preset's path and reports the empty path with the
            // preset's index.
            string path = preset.Path = string.Empty;
            int index = m_PresetList.IndexOf(preset);
            OnPresetChanged(index, path);
        }
        #endregion Transitions and Playlist transition handling

        #region Tabs Transition Events

        /// <summary>
        /// Event handler fired by the tab control being selected.
        /// </summary>
        /// <param name="sender">TabControl.</param>
        /// <param name="e">Not used.</param>
        private void OnClipsTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tabControl = sender as TabControl;
            if (tabControl != null)
            {
                // The second argument is false for clip tabs and true for playlist tabs; the macro
                // receives the new index.
                GotoTab(tabControl.SelectedIndex, false);

                ShortcutEventArgs shortcutER = new ShortcutEventArgs();
                shortcutER.ShortcutName = "goto_clip_tab";
                shortcutER.SetValue(tabControl.SelectedIndex);

                Shortcuts.GetShortcuts().SendShortcutToMacro(shortcutER.ShortcutName, shortcutER);

                // Update all the keyframe button state whenever we switch between clip lists.
                GetMainModel.Clips.ForEach((x) => { x.ForEach(y => y.InvalidateKfIconState()); });
            }
        }

        /// <summary>
        /// Event handler fired by the tab control being selected.
        /// </summary>
        /// <param name="sender">TabControl.</param>
        /// <param name="e">Not used.</param>
        private void OnPlaylistTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TabControl tabControl = sender as TabControl;
            if (tabControl != null)
            {
                // After switching playlist tabs, keyframe icons of all playlist items are
                // refreshed and the active output UI is updated.
                GotoTab(tabControl.SelectedIndex, true);

                ShortcutEventArgs shortcutEA = new ShortcutEventArgs();
                shortcutEA.ShortcutName = "goto_playlist_tab";
                shortcutEA.SetValue(tabControl.SelectedIndex);

                Shortcuts.GetShortcuts().SendShortcutToMacro(shortcutEA.ShortcutName, shortcutEA);

                GetMainModel.Playlists.ForEach((x) => { x.ForEach(y => y.InvalidateKfIconState()); });
                RefreshActiveOutputUI();
            }
        }
        #endregion Tabs Transition Events

        #region Media Browser Handling

        /// <summary>
        /// Calculates the new Media Browser window position so it appears on the visually centered with its respective element in the main window.
        /// </summary>
        /// <param name="sender">FrameworkElement.</param>
        /// <returns>Point on screen relative to main window.</returns>
        private System.Drawing.Point GetPointForElementOnScreenToCenterNewWindow(object sender)
        {
            Visual visual = sender as Visual;
            if (visual != null)
            {
                // TransformToAncestor gives a position relative to the main window, not the
                // screen, and the offsets are added to it. For example, an element at (200,50)
                // with offsets 10 and 20 gives (210,70). A sender that is not a Visual gives
                // Point.Empty.
                Point screenPoint = visual.TransformToAncestor(Application.Current.MainWindow).Transform(new Point(0, 0));
                return new System.Drawing.Point((int)screenPoint.X + m_MediaBrowserScreenOffsetLeft, (int)screenPoint.Y + m_MediaBrowserScreenOffsetTop);
            }

            return System.Drawing.Point.Empty;
        }

        /// <summary>
        /// Derives VGA window we want to show popups on.
        /// </summary>
        /// <param name="sender">FrameworkElement.</param>
        /// <returns>MultiviewInd if on second screen.</returns>
        private int GetMultiviewIndexFromElement(object sender)
        {
            Point pos = new Point();

            // Try and derive the multiview index from the button.
            Button button = sender as Button;
            // A button's top-left corner in screen coordinates is used; for any other sender, the
            // current cursor position is used instead.
            if (button != null)
            {
                pos = button.PointToScreen(new Point(0, 0));
            }
            else
            {
                System.Drawing.Point mousePos = System.Windows.Forms.Cursor.Position;
                pos = new Point(mousePos.X, mousePos.Y);
            }

            var display = Framework.UI.UnifiedDisplayManager.DisplayManager.GetDisplayFromPoint(pos);
            // -1 is returned when no display contains the point.
            return (display != null ? display.MultiviewIndex : -1);

        }

        /// <summary>
        /// Opens Media Browser at the specified position in the main window.
        /// </summary>
        /// <param name="sender">FrameworkElement.</param>
        /// <param name="e">Not used.</param>
        private void OnBrowseForMusicFileClicked(object sender, RoutedEventArgs e)
        {
            // m_MediaBrowser stays set while the browser is in use, so a second click is ignored
            // until the first finishes.
            if (m_MediaBrowser != null)
            {
                return;
            }

            m_MediaBrowser = new MediaBrowser(this);

            m_MediaBrowser.AllowMultiple = false;
            m_MediaBrowser.Audio = true;
            m_MediaBrowser.Clips = false;
            m_MediaBrowser.Stills = false;
            m_MediaBrowser.CenterPoint = GetPointForElementOnScreenToCenterNewWindow(sender);
            m_MediaBrowser.TargetMultiviewIndex = GetMultiviewIndexFromElement(sender);

            // When Show returns false nothing is imported and the field is cleared. On true, the
            // first selected entry is read straight away, the only one since multiple selection is
            // off.
            if (!m_MediaBrowser.Show())
            {
                m_MediaBrowser = null;
                return;
            }

            String path = m_MediaBrowser.SelectedClips[0] as string;
            ShortcutEventArgs shortcutEA = new ShortcutEventArgs();
            shortcutEA.Value = path;

            // The path is passed as the shortcut's value to the music import shortcut.
            Shortcuts.GetShortcuts().TriggerShortcut("import_file_music", shortcutEA);
            m_MediaBrowser = null;
        }
        #endregion Media Browser Handling

        #region Miscellaneous UI Events

        /// <summary>
        /// Click handler for SearchResults_Tab. Shows all the clips that match any search criteria in all the clip folders.
        /// </summary>
        /// <param name="sender">Type ToggleButton.</param>
        /// <param name="e">Not used.</param>
        private void OnSearchResults_Tab_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is ToggleButton))
            {
                return;
            }

            // When there is no current search collection, a composite of all clip lists is shown
            // instead.
            CompositeCollectionEx<ClipsModel, Clip> list = GetCurrentSearchCollection();
            if (list == null)
            {
                // No search results.
                list = new CompositeCollectionEx<ClipsModel, Clip>(m_main_model.Clips);
            }

            // Deselect the current tab.
            ClipsTab.SelectedIndex = -1;
            // With no clip tab selected, the search tab is marked checked for the active output
            // only.
            IsSearchTabChecked[m_main_model.ActiveOutput] = true;

            // Set the new item source for the ReplayDataGrid.
            m_clip_spreadsheets[m_main_model.ActiveOutput].ItemsSource = list;

            // The filter is refreshed after the new items source is set, so the search list is
            // filtered too.
            RefreshFilter();

            SetDatagridZIndex(false);
        }

        /// <summary>
        /// Click handler for adding a new clip list.
        /// </summary>
        /// <param name="sender">Not Used.</param>
        /// <param name="e">Not Used.</param>
        private void OnAddClipsTabClicked(object sender, RoutedEventArgs e)
        {
            m_main_model.AddNewClipsList();
        }

        private void OnAddPlaylistTabClicked(object sender, EventArgs e)
        {
            m_main_model.AddNewPlaylist();

            // The new playlist is taken to be the last one in the list, and its name goes to the
            // macro.
            int count = m_main_model.Playlists.Count;

            ShortcutEventArgs shortcutEA = new ShortcutEventArgs();
            shortcutEA.ShortcutName = "add_new_tab";
            shortcutEA.SetValue("type", "playlist");
            shortcutEA.SetValue("tab_name", m_main_model.Playlists[count - 1].Name);

            Shortcuts.GetShortcuts().SendShortcutToMacro(shortcutEA.ShortcutName, shortcutEA);
        }
        
        private void OnRepeatButtonClick(object sender, RoutedEventArgs e)
        {
            RepeatButton rb = sender as RepeatButton;
            if (rb == null)
            {
                return;
            }

            string direction = rb.Tag as string;

            if (string.IsNullOrEmpty(direction))
            {
                return;
            }

            ScrollViewer sv = WpfUtilities.FindVisualParent<ScrollViewer>(rb);

            if (sv == null)
            {
                return;
            }

            // The scroll viewer's name picks the collection: "PLHeaderPanel" uses playlists,
            // "TagsHeaderPanel" uses tag lists, and anything else uses clip lists.
            bool playlist = string.Equals(sv.Name, "PLHeaderPanel") ? true : false;

            int count;

            if (string.Equals(sv.Name, "TagsHeaderPanel"))
            {
                count = m_main_model.TagsCollection.Count;
            }
            else
            {
                count = playlist ? m_main_model.Playlists.Count : m_main_model.Clips.Count;
            }

            // An empty collection returns early, which also keeps the step below from dividing by
            // zero.
            if (count < 1)
            {
                return;
            }

            // One step is the average tab width. For example, an extent of 1000 with 5 tabs gives
            // 200, and a 400 viewport gives a max of 600, so "R" from 500 clamps to 600 and "L"
            // from 100 clamps to 0.
            double step = sv.ExtentWidth / count;
            double max = sv.ExtentWidth - sv.ViewportWidth;
            double current = sv.HorizontalOffset;

            // Only the tags "L" and "R" scroll; any other tag does nothing.
            if (direction == "L")
            {
                double scrollDis = current - step;

                if (scrollDis < 0)
                {
                    scrollDis = 0;
                }

                sv.ScrollToHorizontalOffset(scrollDis);
            }

            if (direction == "R")
            {
                double scrollDis = current + step;

                if (scrollDis > max)
                {
                    scrollDis = max;
                }

                sv.ScrollToHorizontalOffset(scrollDis);
            }
        }


        #region New Tags Tab events
        private void OnAddTagsTabClicked(object sender, RoutedEventArgs e)
        {
            // The new tag list is taken to be the last entry, and its name is sent to the macro
            // with type "tagslist".
            m_main_model.AddNewTagsList(-1);

            int count = m_main_model.TagsCollection.Count;

            ShortcutEventArgs shortcutEA = new ShortcutEventArgs();
            shortcutEA.ShortcutName = "add_new_tab";
            shortcutEA.SetValue("type", "tagslist");
            shortcutEA.SetValue("tab_name", m_main_model.TagsCollection[count - 1].Name);

            Shortcuts.GetShortcuts().SendShortcutToMacro(shortcutEA.ShortcutName, shortcutEA);
        }
        #endregion New Tags Tab events


        //
        // Called when double clicking a tab header to rename it, 
        // @see OnTabItemMouseDoubleClick(.., ..)
        // 
        private string GetValueForRenamingTab(object item)
        {
            // Returns the name for tag, clip and playlist models, and null for any other item.
            if (item is Tags)
            {
                return ((Tags)item).Name;
            }

            if (item is ClipsModel)
            {
                return ((ClipsModel)item).Name;
            }

            if (item is PlaylistModel)
            {
                return ((PlaylistModel)item).Name;
            }

            return null;
        }

        private void SetValueForRenamingTab(object item, String value)
        {
            // Items of any other type are ignored and nothing is renamed.
            if (item is Tags)
            {
                ((Tags)item).Name = value;
            }
            else if (item is ClipsModel)
            {
                ((ClipsModel)item).Name = value;
            }
            else if (item is PlaylistModel)
            {
                ((PlaylistModel)item).Name = value;
            }
        }

        #endregion
    }
}
