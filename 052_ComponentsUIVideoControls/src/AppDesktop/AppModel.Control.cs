using System;
using System.Collections.Generic;
using Framework.UI;
using Framework.UI.UnifiedDisplayManager;
using Components.UI.VideoControls.AppDesktop.Zoom;

namespace Components.UI.VideoControls.AppDesktop
{
    public partial class AppModel
    {
        /// <summary>
        /// Closes the app. The embedded Zoom app closes its window, or ends the call it runs
        /// without one. Any other app's process is asked to close its main window; it is killed
        /// when KillOnExit is set or when it has no window to close. The running state follows
        /// once the process has gone (Run and Update watch it).
        /// </summary>
        public void StopApp()
        {
            if (EmbeddedApp)
            {
                if (DisplayName.Equals("Zoom"))
                {
                    if (m_zoomWindow != null)
                    {
                        m_zoomWindow.Close();
                    }
                    else if (ZoomMeetingControlViewModel.ZoomApplication.Control.State != FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Types.state_enum.no_state)
                    {
                        ZoomMeetingControlViewModel.ZoomApplication.Control.Action = FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Types.action_enum.exit_call;
                    }
                }
                return;
            }

            RunningProcess process = GetRunningProcess();
            if (process?.Process == null)
            {
                return;
            }
            try
            {
                if (KillOnExit || !process.Process.CloseMainWindow())
                {
                    process.Process.Kill();
                }
            }
            catch
            {
                // The process may have ended meanwhile.
            }
        }

        /// <summary>
        /// The app's own window, as GetWindowCoords(IntPtr, Boolean, Boolean) gives it for the
        /// frame that DWM shows. With moveToScreen the window is first pulled onto the screen of
        /// its app desktop when it lies near or past its edges (as CheckLocationAndMove does);
        /// with returnDpiAdjusted the "dpi" entry (the display's scale in percent) is added.
        /// </summary>
        public Dictionary<string, Int32> GetWindowCoords(Boolean moveToScreen, Boolean returnDpiAdjusted)
        {
            if (moveToScreen)
            {
                RunningProcess process = GetRunningProcess();
                if (process != null && process.TargetWindow != IntPtr.Zero)
                {
                    CheckLocationAndMove(process.TargetWindow);
                }
            }
            return GetWindowCoords(IntPtr.Zero, true, returnDpiAdjusted);
        }

        /// <summary>
        /// The window's coordinates (zero: the app's own window). With largerThanParent they are
        /// those of the whole window rectangle, which takes in the invisible resize borders around
        /// the frame, else those of the frame that DWM shows. With clipToScreen the edges are cut
        /// to the display that shows the window. "dpi" is added when includeDpi is set.
        /// </summary>
        public Dictionary<string, Int32> GetWindowCoords(IntPtr windowHandle, Boolean largerThanParent, Boolean clipToScreen, Boolean includeDpi = true)
        {
            Dictionary<string, Int32> coords = GetWindowCoords(windowHandle, !largerThanParent, includeDpi);
            if (!clipToScreen || !coords.ContainsKey("left"))
            {
                return coords;
            }
            try
            {
                IntPtr hWnd = windowHandle != IntPtr.Zero ? windowHandle : GetRunningProcess()?.TargetWindow ?? IntPtr.Zero;
                System.Drawing.Rectangle bounds = DisplayManager.GetDisplayFromHwnd(hWnd).Screen.Bounds;
                coords["left"] = Math.Min(Math.Max(coords["left"], bounds.Left), bounds.Right);
                coords["top"] = Math.Min(Math.Max(coords["top"], bounds.Top), bounds.Bottom);
                coords["right"] = Math.Max(Math.Min(coords["right"], bounds.Right), bounds.Left);
                coords["bottom"] = Math.Max(Math.Min(coords["bottom"], bounds.Bottom), bounds.Top);
            }
            catch
            {
                // Without a display the coordinates stay as read.
            }
            return coords;
        }
    }
}
