/*
 * Intercepts Win32 messages sent to the main TCHDLive window and handles mouse, context-menu,
 * device and audio-slider behaviour in two stages. The constructor installs WndProc as an
 * HwndSource hook and starts a background thread. WndProc runs on the UI thread, copies a fixed
 * set of messages into a BlockingCollection, and immediately marks some of them handled so WPF
 * skips them. WndProcessor takes each queued message and posts a closure back to the window's
 * Dispatcher, where selection, context menus, iso configuration and shade volume dragging are
 * resolved against the preview rectangles. The per-preview WindowSettings flags and
 * _isDraggingAnyAudioSlider are shared by both stages and by HandleTcMouseUp; CleanUpForExit
 * removes the hook and Dispose releases only the queue.
 */
using Components.UI.Config;
using Framework.UI;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using FrameWork.Debug.CLR;
using FrameWork.Versions.CLR;
using FrameWork.Win32Utilities;
using Framework.UI.Video.Launcher;
using Components.UI;
using Modules.UI.Common;
using Components.UI.Switcher;
using Modules.UI.OutputConfig;
using Components.UI.IsoMonitors;
using System.Windows;
using System.Windows.Controls;
using Components.UI.Macros;
using Modules.UI.Shortcut_Delegates.NxGenCS;
using Components.UI.FileBrowsers;
using Components.UI.Services.Interfaces.Entities;
using Framework.UI.Graphics;
using System.IO.Ports;
using Components.UI.VideoControls;
using Components.UI.DDR;
using Components.UI.Styles;
using System.IO.Pipes;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using Components.UI.Services.Interfaces.Services;
using System.Windows.Interop;
using Framework.UI.UnifiedDisplayManager;
using Components.UI.Record;
using Framework.Licensing;
using Components.UI.Ext;
using Components.UI.Switcher.Interfaces.Views;
using Framework.UI.Video;
using Components.UI.PTZ;
using Components.UI.RemoteStreaming;
using Components.UI.CG;
using Framework.UI.Video.External;
using Framework.UI.Localization;
using System.Windows.Shapes;
using System.Windows.Media.Animation;
using Components.UI.WindowedControls;
using System.Threading;
using System.Drawing.Printing;
using System.Windows.Media.Effects;
using Components.UI.Controls;
using System.Windows.Input;
using Components.UI.Switcher;
using Components.UI.WebBrowser;
using System.Net.Http;

namespace Modules.UI
{
    public partial class TCHDLive : Window,
        I_PreviewHandler, ITitleEditOwner, IMacroVarsDatalink, IShortcutProvider, ITCHDLiveService,
        IExtApp, ControlsHelper.IHasSwitcherHwnd, IDisposable
    {
        public partial class TcWndproc : IDisposable
        {
            /// <summary>
            /// Snapshot of the four hook arguments, so a message can pass from WndProc through the
            /// queue to the worker thread and then to the Dispatcher.
            /// </summary>
            private struct WndProcMsg
            {
                public nint Hwnd;
                public int Msg;
                public nint wParam;
                public nint lParam;
            }

            /// <summary>
            /// Builds the queue before installing the hook, so WndProc can Add as soon as the hook
            /// is live. Messages that arrive before the worker thread starts simply wait in the
            /// queue.
            /// </summary>
            public TcWndproc(TCHDLive mainWindow)
            {
                _WindProcMsgs = new BlockingCollection<WndProcMsg>();
                // Double.MinValue marks "no press recorded". Decoded message coordinates lie in
                // 0..65535, so none of them can equal this until a real point is stored.
                this._mouseDownLocation = new Point(Double.MinValue, Double.MinValue);
                this._lastSliderUpdate = DateTime.MinValue;

                // LoadCursor with a null instance handle loads a shared system cursor, which does
                // not need to be destroyed.
                _NSCursor = NativeMethods.LoadCursor(IntPtr.Zero, IDC_SIZENS);
                _ArrowCursor = NativeMethods.LoadCursor(IntPtr.Zero, IDC_ARROW);
                // This cursor comes from an embedded resource rather than from the system set.
                _BlueArrowCursor = LoadCursorFromResource("Modules.UI.Cursors.TCBlueSingle.cur");
                _ComboCursor = NativeMethods.LoadCursor(IntPtr.Zero, IDC_APPSTARTING);


                this._tchd = mainWindow;
                // If no HwndSource exists for the window handle, the null-conditional AddHook
                // below is skipped and no messages are ever queued.
                HwndSource hsource =
                    HwndSource.FromHwnd(new WindowInteropHelper(_tchd).Handle);

                // The delegate is kept in a field because RemoveHook in CleanUpForExit must be
                // given the same instance that was added.
                _hwndSourceHook = new HwndSourceHook(WndProc);

                hsource?.AddHook(_hwndSourceHook);

                _WndProcessorThread = new Thread(new ThreadStart(WndProcessor));
                _WndProcessorThread.Name = "WndProccessor";
                // As a background thread, it does not keep the process alive at exit. It loops
                // until _IsExiting is set.
                _WndProcessorThread.IsBackground = true;
                _WndProcessorThread.Start();

            }

            /// <summary>
            /// Unhooks WndProc from the window's HwndSource. This only happens while the window
            /// still has a native handle, because after the handle is gone there is no source to
            /// look up.
            /// </summary>
            public void CleanUpForExit()
            {
                if (new WindowInteropHelper(_tchd).Handle != IntPtr.Zero)
                {
                    HwndSource hsource =
                        HwndSource.FromHwnd(new WindowInteropHelper(_tchd).Handle);
                    if (_hwndSourceHook != null && hsource != null)
                        hsource.RemoveHook(_hwndSourceHook);
                }
            }

            /// <summary>
            /// Ends any slider drag by clearing the dragging and mouse-down flags on every preview.
            /// If m_PreviewRECTS is empty, _isDraggingAnyAudioSlider keeps its previous value.
            /// </summary>
            public void HandleTcMouseUp()
            {
                foreach (OpenGLPreview tempOpenGL in _tchd.m_PreviewRECTS)
                {
                    tempOpenGL.VideoSource.WindowSettings.IsDraggingAudioSlider = false;
                    tempOpenGL.VideoSource.WindowSettings.IsMousingDown = false;
                    _isDraggingAnyAudioSlider = false;
                }
            }

            /// <summary>
            /// Standard dispose pattern. Disposing does not remove the hook or stop the worker
            /// thread; CleanUpForExit and _IsExiting cover those.
            /// </summary>
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(bool disposing)
            {
                if (!_Disposed)
                {
                    if (disposing)
                    {
                        // The BlockingCollection is released only on an explicit Dispose. When the
                        // finalizer runs, the collection may already have been finalized.
                        _WindProcMsgs.Dispose();
                    }

                    _Disposed = true;
                }
            }

            /// <summary>
            /// Finalizer path: it only sets _Disposed and touches no managed objects.
            /// </summary>
            ~TcWndproc()
            {
                Dispose(false);
            }

            #region Structures

            /// <summary>
            /// Managed mirror of the Win32 TOUCHINPUT record. Field order and pointer-sized members
            /// must match the native layout for marshaling, so fields must not be reordered even
            /// though hSource and dwExtraInfo are private.
            /// </summary>
            public struct TOUCHINPUT
            {
                public int x;
                public int y;
                IntPtr hSource;
                public int dwID;
                public int dwFlags;
                public int dwMask;
                public int dwTime;
                IntPtr dwExtraInfo;
                public int cxContact;
                public int cyContact;
            }
            #endregion

            /// <summary>
            /// Consumer side of the queue. This thread only blocks and re-posts; all message
            /// handling runs on the UI thread through the Dispatcher.
            /// </summary>
            private void WndProcessor()
            {
                bool wasReleased = true;

                while (!_IsExiting)
                {
                    try
                    {
                        // Take blocks until WndProc adds a message, so the thread idles without
                        // polling.
                        var msg = _WindProcMsgs.Take();
                        // Every closure is posted at the same Normal priority, so they run in
                        // queue order. Each runs after the originating hook call has already
                        // returned, which means it can no longer mark the message handled.
                        _tchd.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            // The struct fields are read into locals once. The loop variable msg
                            // is declared inside the loop, so each closure captures its own
                            // message.
                            var msgMsg = msg.Msg;
                            var msgWParam = msg.wParam;
                            var msgLParam = msg.lParam;

                            if (WM_MOUSEMOVE != msgMsg)
                            {
                                // UI dimensions are revalidated for every queued message except
                                // mouse moves, which keeps the most frequent message cheap.
                                _tchd.ValidateUiDimensions(_tchd.m_WindowedMode);
                            }

                            // During shutdown the application or main window can be gone before a
                            // posted closure runs, so the closure bails out.
                            if (Application.Current == null
                            || Application.Current.MainWindow == null)
                                return;

                            // Releases not raised through WPF trigger the stopwatch markers,
                            // optional cursor clipping and the left-up notification to the main
                            // window.
                            if (NotCSharpMouseUp(msgMsg, msgWParam, msgLParam))
                            {
                                Framework.Debug.StopWatch.Stopwatch.HandleNonCSharpWindowDidMouseUpStart();
                                if (_tchd.ZennoNiaTopBar != null && _tchd.ZennoNiaTopBar.GetOption(MenuOption.LockMouseToPrimaryMonitor))
                                {
                                    // Clipping to the primary monitor is skipped while
                                    // Properties["dialog_open"] is true. A missing entry counts as
                                    // no dialog.
                                    if (Application.Current.Properties["dialog_open"] == null || !(bool)Application.Current.Properties["dialog_open"])
                                        _tchd.ZennoNiaTopBar.ClipToPrimary(true);
                                    
                                }

                                _tchd.WELLEDEXLeftMouseUpIntert();
                                Framework.Debug.StopWatch.Stopwatch.HandleNonCSharpWindowDidMouseUpEnd();
                            }

                            // Recomputes the shared drag flag on every message. For example, with
                            // previews A, B, C where only B is dragging, A sets it false, B sets
                            // it true and the loop stops.
                            for (int i = 0; i < _tchd.m_PreviewRECTS.Count; i++)
                            {
                                if (_tchd.m_PreviewRECTS[i].VideoSource.WindowSettings.IsDraggingAudioSlider)
                                {
                                    _isDraggingAnyAudioSlider = true;
                                    break;
                                }
                                else
                                {
                                    _isDraggingAnyAudioSlider = false;
                                }
                            }

                            #region Implicit Handling of Context Menus on Iso/PVW

                            // Same outside-click test as in WndProc, repeated at dispatch time. A
                            // press or release away from every app window closes popups and ends
                            // this message's handling.
                            if (msgMsg == WM_LBUTTONDOWN || msgMsg == WM_LBUTTONUP || msgMsg == WM_WELLEDEX_LBUTTONDOWN || msgMsg == WM_WELLEDEX_LBUTTONUP)
                            {
                                if (!IsMouseOverAnyAppWindows())
                                {
                                    // Close all popups and context menus
                                    CloseAllClickAwayPopups();
                                    return;
                                }

                            }


                            // Check all outputs for Click or Right click
                            // for either preview or Iso.
                            for (int n = 0; n < _tchd.m_PreviewRECTS.Count; n++)
                            {
                                if (!_tchd.m_PreviewRECTS[n].IsVisible) continue; // No reason to spend CPU cycles

                                // Tests whether the preview's Rectangle contains the iso window
                                // rectangle. A custom left-up there selects that input panel
                                // alone, unless it is already selected.
                                if (_tchd.m_PreviewRECTS[n].Rectangle.Contains(_tchd.m_PreviewRECTS[n].VideoSource.WindowSettings.IsoWindowRect))
                                {
                                    if (msgMsg == WM_WELLEDEX_LBUTTONUP)
                                    {
                                        if (!_tchd.m_PreviewRECTS[n].VideoSource
                                            .WindowSettings.InputConfigPanel.IsSelected)
                                        {
                                            _tchd.m_PreviewRECTS[n].VideoSource
                                            .WindowSettings.InputConfigPanel.SelectOnlyMeImplicit();
                                        }
                                    }
                                }
                            }

                            // A hidden main window yields a zero handle, and processing stops
                            // before any of the coordinate-based hit tests.
                            IntPtr foundHwnd = Application.Current.MainWindow.IsVisible ? new WindowInteropHelper(Application.Current.MainWindow).Handle : IntPtr.Zero;

                            if (foundHwnd == IntPtr.Zero)
                                return;

                            // When WPF reports no element under the pointer, the code hit-tests
                            // its own preview rectangles using the coordinates packed in lParam.
                            if (Mouse.DirectlyOver == null)
                            {
                                if ((msgMsg == WM_MOUSEMOVE) || (msgMsg == WM_WELLEDEX_CONTEXT_MENU) || (msgMsg == WM_WELLEDEX_LBUTTONUP))
                                {
                                    // The Mouse over may actually be generating a DragMove which calls _tchd.m_IsoContextMenu.VerticalOffset - so be careful.
                                    // since this seems to generate a a mouse event from time to time perhaps event will be handeled else where.
                                    long tp = msgLParam;
                                    // Low word is x and high word is y, each masked as unsigned.
                                    // For example, lParam 0x00C80064 gives xx = 100 and yy = 200.
                                    long xx = (tp & 0xffff);
                                    long yy = ((tp >> 16) & 0xffff);

                                    Point p = new Point(xx, yy);

                                    if (_tchd == null)
                                        return;

                                    // Determine if visible preview rectangles bounds are equal to a
                                    // certain aspect ratio, if so then determine if we are having
                                    // a right click in that area
                                    for (int n = 0; n < _tchd.m_PreviewRECTS.Count; n++)
                                    {
                                        if (!_tchd.m_PreviewRECTS[n].IsVisible) continue;

                                        if (_tchd.m_PreviewRECTS[n].Rectangle.Contains(xx, yy))
                                        {
                                            if (msgMsg == WM_WELLEDEX_LBUTTONUP)
                                            {
                                                // Implicit controls fire only when the release point
                                                // equals the stored press point, i.e. a click
                                                // without movement.
                                                if (xx == _mouseDownLocation.X && yy == _mouseDownLocation.Y)
                                                {
                                                    _tchd.m_PreviewRECTS[n].VideoSource.HandleImplicitControls();
                                                    return;
                                                }

                                                // A release at a different point is not consumed.
                                                // Later previews and the iso and shade checks below
                                                // still get a chance.
                                                continue;
                                            }

                                            if (msgMsg == WM_WELLEDEX_CONTEXT_MENU)
                                            {
                                                // The clicked source is recorded before the menu
                                                // opens, so the menu's commands act on this preview.
                                                _tchd.PreviewRectClicked = _tchd.m_PreviewRECTS[n].VideoSource;

                                                _tchd.m_PreviewContextMenu.IsOpen = true;

                                                return;
                                            }
                                        }
                                    }

                                    // Iso monitors are hit-tested separately through the layouts
                                    // held in m_IsoMonitorPropertyMenuHolder. Children that are
                                    // not IsoMonitor are skipped.
                                    for (int n = 0; n < _tchd.m_IsoMonitorPropertyMenuHolder.Children.Count; n++)
                                    {
                                        var isoMonitorUi = _tchd.m_IsoMonitorPropertyMenuHolder.Children[n] as IsoMonitor;

                                        var isoMonitor = isoMonitorUi?.IsoMonitorLayout;

                                        if (isoMonitor != null)
                                        {

                                            if (isoMonitor.OpenGLPreview.Rectangle.Contains(p))
                                            {
                                                // Hovering selects the iso, so a graphic can be
                                                // attached under the pointer. This only happens when
                                                // the iso has an input panel and a graphic material
                                                // title.
                                                if (msgMsg == WM_MOUSEMOVE)
                                                {
                                                    // When we get multi-select for isos we want the DirectlyOver to equal
                                                    // each iso so that the graphic object is valid and attachable under 
                                                    // the mouse, this is the setmental handling for simple actions.

                                                    var iso = isoMonitor.OpenGLPreview as IIso;
                                                    var outputSettings = iso.VideoSource.WindowSettings;

                                                    IInputConfigPanel inputConfigPanel = outputSettings.InputConfigPanel;
                                                    // continue moves on to the next monitor and bypasses
                                                    // the return below. An iso without a panel or title
                                                    // therefore does not end handling.
                                                    if (inputConfigPanel == null)
                                                        continue;

                                                    var materialObj = inputConfigPanel.GraphicMaterialTitle;
                                                    if (materialObj == null)
                                                        continue;

                                                    _tchd.SelectIso(iso);
                                                }
                                                if (msgMsg == WM_WELLEDEX_CONTEXT_MENU)
                                                {
                                                    Debug.WriteLine($"Iso Right Click - DONE");
                                                    // Right click opens the shared m_IsoContextMenu for
                                                    // this iso and stops.
                                                    isoMonitor.OpenContextMenu(_tchd.m_IsoContextMenu, false);
                                                    return;
                                                }
                                                if (msgMsg == WM_WELLEDEX_LBUTTONUP)
                                                {
                                                    var iso = isoMonitor.OpenGLPreview as IIso;
                                                    var outputSettings = iso.VideoSource.WindowSettings;

                                                    IInputConfigPanel inputConfigPanel = outputSettings.InputConfigPanel;
                                                    if (inputConfigPanel == null)
                                                        continue;

                                                    var materialObj = inputConfigPanel.GraphicMaterialTitle;
                                                    if (materialObj == null)
                                                        continue;

                                                    // Left release opens the iso's configuration,
                                                    // subject to the same panel and title checks as
                                                    // hovering.
                                                    isoMonitor.OpenConfig(false);
                                                }

                                                // Any other message over an iso rectangle, including
                                                // a hover that selected it, ends handling here.
                                                return;
                                            }
                                        }

                                    }

                                    //Shade Checks
                                    for (int n = 0; n < _tchd.m_PreviewRECTS.Count; n++)
                                    {
                                        if (!((bool)_tchd.m_PreviewRECTS[n]?.IsVisible)) continue;

                                        var ocg = _tchd.m_PreviewRECTS[n];
                                        if (ocg == null) continue;

                                        // Only SHADE_MAIN previews have their volume slider driven
                                        // from here. Every other preview has its drag flags
                                        // cleared.
                                        if (ocg.VideoSource.Type == VideoSourceDesc.SourceType.SHADE_MAIN)
                                        {

                                            if (ocg.AudioLevelSliders.VolumeSLDR.Visibility == Visibility.Visible
                                              && ocg.AudioLevelSliders.VolumeSLDR.Rectangle.Contains(xx, yy))
                                            {
                                                
                                                // For mouse messages, wParam carries the key-state
                                                // flags. A value of exactly 1 means the left button
                                                // is down with no other button or modifier.
                                                bool leftMouseDown = msgWParam.ToInt32() == 1;
                                                if (leftMouseDown)
                                                {
                                                    ocg.VideoSource.WindowSettings.IsDraggingAudioSlider = true;
                                                    ocg.VideoSource.WindowSettings.IsMousingDown = true;

                                                    // Fade snaps to an endpoint: 0 when the slider sits
                                                    // at MinValue, otherwise MaxValue.
                                                    if (ocg.AudioLevelSliders.VolumeSLDR.Value == ocg.AudioLevelSliders.VolumeSLDR.MinValue)
                                                    { ocg.AudioLevelSliders.VolumeSLDR.Fade = 0; }
                                                    else
                                                    { ocg.AudioLevelSliders.VolumeSLDR.Fade = ocg.AudioLevelSliders.VolumeSLDR.MaxValue; }
                                                }
                                                // Any message over a visible shade slider ends
                                                // handling here, whether or not the button is down.
                                                return;
                                            }
                                            else
                                            {
                                                // Once the pointer is off the slider, the drag state
                                                // for this shade preview and the shared flag are
                                                // cleared.
                                                ocg.VideoSource.WindowSettings.IsDraggingAudioSlider = false;
                                                ocg.VideoSource.WindowSettings.IsMousingDown = false;
                                                _isDraggingAnyAudioSlider = false;
                                            }
                                        }
                                        else if (ocg.VideoSource.Type != VideoSourceDesc.SourceType.SHADE_MAIN)
                                        {
                                            ocg.VideoSource.WindowSettings.IsDraggingAudioSlider = false;
                                            ocg.VideoSource.WindowSettings.IsMousingDown = false;
                                            _isDraggingAnyAudioSlider = false;
                                        }
                                    }

                                }

                            }

                            // Forwarded mouse moves carry a wParam at or above
                            // WELLEDEX_FORWARDED_MOUSEMOVE, the same threshold WndProc uses to
                            // swallow them.
                            if (wasReleased && ((msgMsg == WM_MOUSEMOVE) || (msgMsg == WM_MOUSELEAVE)))
                            {
                                // Preserve all preview geometry if hittest says so - This way we
                                // don't need to contantably verify the editor dialog is active.
                                if ((int)msgWParam >= WELLEDEX_FORWARDED_MOUSEMOVE)
                                {
                                    return;
                                }
                            }
                            #endregion Implicit Handling of Context Menus on Preview

                        }));
                    }
                    catch (Exception e)
                    {
                        // This catch covers Take and BeginInvoke on this thread. Exceptions thrown
                        // inside the posted closure are raised on the Dispatcher instead.
                        StackTrace st = new StackTrace(e, true);
                        var line = 0;
                        // Walks the frames until one reports a line number of 1 or more. If none
                        // does, the last frame's value is logged.
                        for (int i = 0; line < 1 && i < st.FrameCount; line = st.GetFrame(i).GetFileLineNumber(), i++) ; 

                        DebugOut.FrameworkDebugOutput("Exception on Line Number: " + line.ToString(), "WPF");

                        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(e.ToString(), "WPF");
                        // After logging, the loop continues and takes the next message.
                        NotificationSystem.Instance.AddMessage("Wndproc Exception Logged.");
                    }

                }

            }

            /// <summary>
            /// Hook called on the UI thread for every message the window receives. It returns
            /// nonzero with handled set to stop WPF from processing a message, and IntPtr.Zero
            /// otherwise.
            /// </summary>
            private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
            {
                if (Application.Current == null || Application.Current.MainWindow == null)
                    return IntPtr.Zero;
                // Only this fixed set of message numbers is queued for WndProcessor; all others go
                // only through the checks below.
                if (WM_MOUSEMOVE == msg || WM_MOUSELEAVE == msg || WM_LBUTTONDOWN == msg || WM_LBUTTONUP == msg
                    || WM_WELLEDEX_LBUTTONDOWN == msg || WM_WELLEDEX_LBUTTONUP == msg
                    || WM_WELLEDEX_CONTEXT_MENU == msg || WM_DEVICECHANGE == msg || WM_TOUCH == msg || WM_GESTURE == msg
                    || WM_POINTERDOWN == msg || WM_WELLEDEX_DISPLAY_LUT_SUPPORTED == msg || 0x5 == msg || 0x06 == msg || 0x07 == msg)
                {
                    // Enqueuing happens before any of the checks, so messages this hook marks
                    // handled are still processed later by the deferred closure.
                    _WindProcMsgs.Add(new WndProcMsg { Hwnd = hwnd, Msg = msg, wParam = wParam, lParam = lParam });
                }

                try
                {

                    #region Device handling

                    // Device arrival and removal-complete notifications are marked handled here.
                    // Their queued copies are still processed by WndProcessor.
                    if (WM_DEVICECHANGE == msg)
                    {
                        if (DBT_DEVICEARRIVAL == wParam.ToInt32())
                        {
                            handled = true;
                            return new IntPtr(1);
                        }

                        if (DBT_DEVICEREMOVECOMPLETE == wParam.ToInt32())
                        {
                            handled = true;
                            return new IntPtr(1);
                        }
                    }
                    #endregion Device handling

                    // While the main window is not hit-test visible, none of the mouse suppression
                    // below applies.
                    if (!Application.Current.MainWindow.IsHitTestVisible)
                        return IntPtr.Zero;

                    // Need to suppress the actual exe top menu bar, but for now this was the easiest
                    // follower of rule.  Need to figure out how to exclude the top bar. :( === We
                    // are getting mouse up events and ignoring them seems the best solution.
                    if (msg == WM_LBUTTONDOWN || msg == WM_LBUTTONUP || msg == WM_WELLEDEX_LBUTTONDOWN || msg == WM_WELLEDEX_LBUTTONUP)
                    {
                        // Button messages outside every app window are swallowed and popups
                        // closed, so clicks on areas outside the app windows are ignored.
                        if (!IsMouseOverAnyAppWindows())
                        {
                            // Close all popups and context menus
                            CloseAllClickAwayPopups();
                            handled = true;
                            return (IntPtr)1;
                        }

                    }

                    var foundHwnd = IntPtr.Zero;

                    // Swallowing only applies when WPF sees no element under the pointer; the
                    // coordinates are decoded exactly as in WndProcessor.
                    if (Mouse.DirectlyOver == null)
                    {
                        if ((msg == WM_MOUSEMOVE) || (msg == WM_WELLEDEX_CONTEXT_MENU) || (msg == WM_WELLEDEX_LBUTTONUP))
                        {
                            // The Mouse over may actually be generating a DragMove which calls _tchd.m_IsoContextMenu.VerticalOffset - so be careful.
                            // since this seems to generate a a mouse event from time to time perhaps event will be handeled else where.
                            long tp = lParam;
                            long xx = (tp & 0xffff);
                            long yy = ((tp >> 16) & 0xffff);

                            Point p = new Point(xx, yy);

                            if (_tchd == null)
                                return IntPtr.Zero;

                            // Determine if visible preview rectangles bounds are equal to a
                            // certain aspect ratio, if so then determine if we are having
                            // a right click in that area.
                            for (int n = 0; n < _tchd.m_PreviewRECTS.Count; n++)
                            {
                                // No reason to spend CPU cycles
                                if (!_tchd.m_PreviewRECTS[n].IsVisible) continue;

                                // Previews inside an IsoMonitorLayout swallow right clicks and
                                // left releases over their rectangle. Other messages pass through,
                                // and the loop moves on without the DSK test.
                                var clusterIsoMonitorLayout = WpfUtilities.FindVisualParent<IsoMonitorLayout>(_tchd.m_PreviewRECTS[n]);
                                if(clusterIsoMonitorLayout != null)
                                {
                                    if (false == _tchd.m_PreviewRECTS[n].Rectangle.Contains(xx, yy))
                                    {
                                        continue;
                                    }

                                    if (msg == WM_WELLEDEX_CONTEXT_MENU)
                                    {
                                        handled = true;
                                        return (IntPtr)1;
                                    }
                                    if (msg == WM_WELLEDEX_LBUTTONUP)
                                    {
                                        handled = true;
                                        return (IntPtr)1;
                                    }
                                    continue;
                                }
                                
                                    
                                // For previews tagged with a DSK_Control, only the context-menu
                                // message is swallowed. Left releases reach WPF.
                                if (_tchd.m_PreviewRECTS[n].Tag is DSK_Control)
                                {
                                    if (_tchd.m_PreviewRECTS[n].Rectangle.Contains(xx, yy))
                                    {
                                        if (msg == WM_WELLEDEX_CONTEXT_MENU)
                                        {
                                            handled = true;
                                            return (IntPtr)1;
                                        }
                                    }

                                        
                                }
                            }
                        }

                    }

                    // Forwarded mouse moves and leaves are swallowed so WPF does not react to
                    // them, while their queued copies remain.
                    if ((msg == WM_MOUSEMOVE) || (msg == WM_MOUSELEAVE))
                    {
                        // Preserve all preview geometry if hittest says so - This way we
                        // don't need to contantably verify the editor dialog is active.
                        if ((int)wParam >= WELLEDEX_FORWARDED_MOUSEMOVE)
                        {
                            handled = true;
                            return (IntPtr)1;
                        }
                    }


                }
                catch (Exception)
                {
                    // Any failure inside the checks is logged and the message falls through
                    // unhandled.
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Exception attempting to return from WndProc", "WPF");
                }
                // Returning zero without setting handled lets WPF process the message normally.
                return IntPtr.Zero;
            }

            /// <summary>
            /// Closes all popups and context menus that might be open
            /// </summary>
            private void CloseAllClickAwayPopups()
            {
                // Closing is posted to the Dispatcher, so when called from the hook it runs after
                // the hook returns rather than during message handling.
                _tchd.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => PopupCloser.CloseAllClickAwayPopups()));
            }

            /// <summary>
            /// Checks if the mouse is over any app winodws
            /// </summary>
            private bool IsMouseOverAnyAppWindows()
            {
                // Application.Current.Windows enumerates as object, so each item is type-checked
                // before IsMouseOver is read. The method returns true at the first match.
                foreach (var window in Application.Current.Windows)
                {
                    if (window is Window && ((Window)window).IsMouseOver)
                    {
                        return true;
                    }

                }

                return false;
            }
        }

    }
}
