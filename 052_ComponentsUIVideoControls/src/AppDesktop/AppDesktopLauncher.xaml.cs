/*
 * Places a separate AppDesktopWindow maximized over a display for this control and cuts a matching
 * hole in the application window through WindowManager. The placement runs once the control has
 * rendered, after the first Loaded event. Each raise of the static TCHDLiveUpdated event tears the
 * window and hole down and rebuilds them. Unloading the control undoes the registration, the hole,
 * the event subscription and the window.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Framework.UI;
using UnifiedDisplayManager = Framework.UI.UnifiedDisplayManager.DisplayManager;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using UnifiedDisplay = Framework.UI.UnifiedDisplayManager.Display;

namespace Components.UI.VideoControls.AppDesktop
{
    public partial class AppDesktopLauncher : UserControl
    {
        /// <summary>
        /// This is false while some displays are inactive and becomes true again once every display
        /// is active.
        /// </summary>
        public static bool SaveCoordsToSession { get; private set; } = true;
        public static event EventHandler TCHDLiveUpdated;

        /// <summary>
        /// Identifies the display this launcher targets. A value of 0 is replaced during placement
        /// by the index of the display whose origin matches the control.
        /// </summary>
        public int MultiviewIndex;

        /// <summary>
        /// The region is kept so that it can be passed back to RemoveHole on update or unload.
        /// </summary>
        private WindowRegion m_cutRgn;
        private AppDesktopWindow m_appDesktopWindow;

        /// <summary>
        /// This is set before an update closes the window and is never cleared in this class.
        /// </summary>
        public static bool ClosingDueToUpdate { get; set; }

        public bool IsInterface { get; set; }

        /// <summary>
        /// Every loaded launcher is subscribed, so one call rebuilds all of them.
        /// </summary>
        public static void InvokeTCHDLiveUpdated()
        {
            TCHDLiveUpdated?.Invoke(null, EventArgs.Empty);
        }

        public AppDesktopLauncher()
        {
            InitializeComponent();

            this.Loaded += AppDesktopLauncher_Loaded;
            this.Unloaded += AppDesktopLauncher_Unloaded;
        }

        private void AppDesktopLauncher_Unloaded(object sender, RoutedEventArgs e)
        {
            ProcessOrchestrator.RemoveDesktop(MultiviewIndex);
            // Loaded unsubscribes itself, so it is re-added here so that a later reload repeats
            // the setup.
            this.Loaded += AppDesktopLauncher_Loaded;

            if (m_cutRgn != null)
            {
                WindowManager.RemoveHole(m_cutRgn);
            }

            TCHDLiveUpdated -= OnTCHDLiveUpdated;
            m_appDesktopWindow?.Close();
        }

        private void OnTCHDLiveUpdated(object sender, EventArgs e)
        {
            // When more displays exist than are active, the saved coordinates are cleared and
            // saving stops until the check at the end of this method finds every display active.
            if (UnifiedDisplayManager.GetAllDisplays.Count > UnifiedDisplayManager.GetActiveDisplays.Count)
            {
                ProcessOrchestrator.ClearCoordsForAppDesktop();
                SaveCoordsToSession = false;
            }

            if (m_cutRgn != null)
            {
                WindowManager.RemoveHole(m_cutRgn);
            }

            if (m_appDesktopWindow != null)
            {
                ClosingDueToUpdate = true;
            }

            m_appDesktopWindow?.Close();
            m_cutRgn = null;
            m_appDesktopWindow = null;

            // The rebuild is queued at Render priority, and only when an active display carries
            // this index. Otherwise every orchestrated process is minimized.
            if (UnifiedDisplayManager.GetActiveDisplays.Any(x => x.MultiviewIndex == MultiviewIndex))
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(ShowAppDesktopWindow));
            }
            else
            {
                foreach (var process in ProcessOrchestrator.GetProcesses().Select(x => x.Value))
                    process.Minimize();
            }

            if (UnifiedDisplayManager.GetAllDisplays.Count == UnifiedDisplayManager.GetActiveDisplays.Count)
                SaveCoordsToSession = true;
        }

        private void ShowAppDesktopWindow()
        {
            try
            {
                var screenLocation = this.PointToScreen(new Point(0, 0));

                // With IsInterface set, these margins widen the area to the primary display. For
                // example, a control at screen (100,50) that is 800x600, on a primary display at
                // (0,0) that is 1920x1080, gets margins of -100, -50, 1120 and 480.
                var hostControlMarginLeft = IsInterface ? UnifiedDisplayManager.GetPrimaryDisplay.ScreenRect.Left - screenLocation.X : 0;
                var hostControlMarginTop = IsInterface ? UnifiedDisplayManager.GetPrimaryDisplay.ScreenRect.Top - screenLocation.Y : 0;
                var hostControlMarginRight = IsInterface ? UnifiedDisplayManager.GetPrimaryDisplay.GetCurrentBoundsIgnoreDiscrepancy.Width - this.ActualWidth : 0;
                var hostControlMarginBottom = IsInterface ? UnifiedDisplayManager.GetPrimaryDisplay.GetCurrentBoundsIgnoreDiscrepancy.Height - this.ActualHeight : 0;

                screenLocation = this.PointToScreen(new Point(0 + hostControlMarginLeft, 0 + hostControlMarginTop));

                m_appDesktopWindow = new AppDesktopWindow(IsInterface);
                m_appDesktopWindow.Show();

                // A positive index moves the window to the origin of the matching display,
                // whatever the control's position.
                if (MultiviewIndex > 0)
                {
                    foreach (var display in UnifiedDisplayManager.GetActiveDisplays)
                    {
                        if (display.MultiviewIndex == MultiviewIndex)
                        {
                            screenLocation.X = display.Screen.Bounds.X;
                            screenLocation.Y = display.Screen.Bounds.Y;

                            break;
                        }
                    }
                }

                ProcessOrchestrator.AddDesktop(MultiviewIndex, m_appDesktopWindow);

                // The maximize comes after the window has been positioned, so it fills the display
                // the window now sits on.
                m_appDesktopWindow.Top = (screenLocation.Y / UnifiedDisplayManager.DPIDiscrepancyCheck());
                m_appDesktopWindow.Left = (screenLocation.X / UnifiedDisplayManager.DPIDiscrepancyCheck());
                m_appDesktopWindow.WindowState = WindowState.Maximized;

                // This converts the screen point back into coordinates relative to the main
                // window, which the hole region uses.
                screenLocation = this.TransformToAncestor(System.Windows.Application.Current.MainWindow).Transform(this.PointFromScreen(screenLocation));

                // This runs after AddDesktop, so the desktop is registered under index 0 even when
                // a matching display changes the index.
                if (MultiviewIndex == 0)
                {
                    foreach (var display in UnifiedDisplayManager.GetActiveDisplays)
                    {
                        var point = this.PointToScreen(new Point(0 + hostControlMarginLeft, 0 + hostControlMarginTop));

                        if (Math.Abs(display.Screen.Bounds.X - point.X) <= float.Epsilon &&
                            Math.Abs(display.Screen.Bounds.Y - point.Y) <= float.Epsilon)
                        {
                            MultiviewIndex = display.MultiviewIndex;
                            break;
                        }
                    }
                }

                // Primary DPI is a percentage, so 150 gives a factor of 1.5. Then Y = 100 with
                // height 600 and a bottom margin of 0 gives Top = 150 and Bottom = 1050.
                var scaleFactor = UnifiedDisplayManager.GetPrimaryDisplay != null ?
                    (float)UnifiedDisplayManager.GetPrimaryDisplay.CurrentDPI.Value / 100f : 1;

                m_cutRgn = new WindowRegion
                {
                    Top = (int)(screenLocation.Y * scaleFactor),
                    Left = (int)(screenLocation.X * scaleFactor),
                    Bottom = (int)((screenLocation.Y + this.ActualHeight + hostControlMarginBottom) * scaleFactor),
                    Right = (int)((screenLocation.X + this.ActualWidth + hostControlMarginRight) * scaleFactor),
                };

                WindowManager.AddHole(m_cutRgn);
            }
            catch { }
        }

        private void AppDesktopLauncher_Loaded(object sender, RoutedEventArgs e)
        {
            ProcessOrchestrator.Init();

            // Placement happens once per load, and Unloaded re-adds this handler.
            this.Loaded -= AppDesktopLauncher_Loaded;
            TCHDLiveUpdated += OnTCHDLiveUpdated;

            // Placement reads ActualWidth and screen positions, so it is scheduled through
            // OnRenderComplete with a one-minute span rather than run directly.
            this.OnRenderComplete(new Action(ShowAppDesktopWindow), TimeSpan.FromMinutes(1.0), true);
        }
    }
}
