/*
 * Hosts a taskbar of app icons and records, for each desktop window, where every managed app's
 * window sits. The coordinates are stored as session attributes keyed by the window's own Left and
 * Top. Each instance registers itself in a static dictionary when constructed and removes itself
 * on unload, so apps added through the app chooser reach the taskbars of all open windows.
 * Coordinates are saved when an app reports a move, when the session handler raises its
 * save-for-exit event, and on unload unless they were already saved. On load the window is sent to
 * the bottom of the z-order, a window hook keeps it there, and the taskbar is filled on a
 * background dispatcher pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Components.UI.Shortcuts;


using Components.UI.Macros;
using FrameWork.Versions.CLR;
using Framework.UI;
using Interop = System.Windows.Interop;
using Components.UI.Styles;
using Framework.UI.UnifiedDisplayManager;
using System.Runtime.InteropServices;
using Components.UI.FileBrowsers;
using Ionic.Zip;
using Components.UI.Config;
using FrameWork.Data.CLR;
using System.Runtime;
using static System.String;
using System.Xml;
using System.Xml.Serialization;
using Components.UI.Controls;
using Components.UI.VideoControls.AppDesktop.RegionCapture;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Interop;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.NetworkInformation;
using System.Collections.Concurrent;
using Components.UI.Services;
using Components.UI.WindowedControls;
using Components.UI.VideoControls.AppDesktop;

namespace Components.UI.VideoControls.AppDesktop
{
  /// <summary>
  /// The window that hosts the AppDesktop controls (task bar, front panel icon and button)
  /// The application model is also here
  /// </summary>
  public partial class AppDesktopWindow : Window
  {
    /// <summary>
    /// Defaults to false; the constructor sets it to true for three product types so that XAML can
    /// bind to it.
    /// </summary>
    public static readonly DependencyProperty IsIxteZoProperty = DependencyProperty.Register("IsIxteZo", typeof(Boolean), typeof(AppDesktopWindow), new PropertyMetadata(false));
    /// <summary>
    /// Set once in the constructor from the region-capture feature setting; when false, the capture
    /// presets model stays null.
    /// </summary>
    public static readonly DependencyProperty SupportsRegionCaptureProperty = DependencyProperty.Register("SupportsRegionCapture", typeof(Boolean), typeof(AppDesktopWindow), new PropertyMetadata(false));

    /// <summary>
    /// Pixels an app edge must reach inside a screen before PartOfAppIsWithinWindow counts the app
    /// as visible there.
    /// </summary>
    public static int ScreenBorderTolerance { get; } = 30;
    /// <summary>
    /// Shared by all instances and keyed by each window's GetHashCode, so the app chooser can add
    /// icons to every open window's taskbar.
    /// </summary>
    public static ConcurrentDictionary<int, AppDesktopWindow> _AppDesktopWindows = new ConcurrentDictionary<int, AppDesktopWindow>();

    /// <summary>
    /// Decremented on each unload; a value of 1 during an update-driven close marks the last
    /// window, which resets the update flag.
    /// </summary>
    public static uint InstanceCount { get; set; } = 0;

    /// <summary>
    /// Keyed by FC4Name; an entry here is used in place of asking the running app for its
    /// coordinates.
    /// </summary>
    public static IDictionary<string, IDictionary<string, int>> CoordsSavedOnExit = new Dictionary<string, IDictionary<string, int>>();

    public bool IsIxteZo
    {
      get => (bool)GetValue(IsIxteZoProperty);
      set => SetValue(IsIxteZoProperty, value);
    }
    public bool SupportsRegionCapture
    {
      get => (bool)GetValue(SupportsRegionCaptureProperty);
      set => SetValue(SupportsRegionCaptureProperty, value);
    }

    public bool ShowExitToSwitcherButton { get; private set; }

    public static event EventHandler InterfaceDekstopClosed;
    private readonly SessionHandler sessionHandler = SessionHandler.GetSessionHandler();

    /// <summary>
    /// Set once coordinates have been saved for exit, so unload does not save them a second time
    /// with values that may have changed.
    /// </summary>
    private bool m_cordsSavedBeforeExit;
    /// <summary>
    /// Kept in a field so that unload can remove the same delegate instance that Loaded added.
    /// </summary>
    private HwndSourceHook m_delegateHookRef;
    private HwndSource m_HwndSource;

    /// <summary>
    /// Remains null unless region capture is supported; most users access it through the
    /// null-conditional operator.
    /// </summary>
    private CaptureRegionsViewModel m_CaptureRegionPresetsModel;
    public CaptureRegionsViewModel CaptureRegionPresetsModel => m_CaptureRegionPresetsModel;

    public AppDesktopWindow(bool showExitToSwitcherButton = false)
    {
      ShowExitToSwitcherButton = showExitToSwitcherButton;
      // The comparison is exact and case-sensitive, so any value other than "true" disables region
      // capture.
      SupportsRegionCapture = Access.Setting("/features/lcc_region_capture").Equals("true");

      if (SupportsRegionCapture)
      {
        m_CaptureRegionPresetsModel = new CaptureRegionsViewModel(this);
        m_CaptureRegionPresetsModel.DeactivatePresets(true);
        m_CaptureRegionPresetsModel.ScreenCaptureMenuVisibilty = showExitToSwitcherButton ? Visibility.Collapsed : Visibility.Visible;
        // Passing null lets SetRegionPresetsForCapture work out the display from this window's
        // handle.
        m_CaptureRegionPresetsModel.ScreenCaptureUpdateAction = () => SetRegionPresetsForCapture(null);
      }

      InitializeComponent();
      // TryAdd leaves an existing entry unchanged if the key is already present.
      _AppDesktopWindows.TryAdd(this.GetHashCode(), this);

      var productType = Access.ProductType();
      if (productType == FrameWork.Versions.Base.CLR.ProductType.Ixtezo ||
          productType == FrameWork.Versions.Base.CLR.ProductType.TriPresets ||
          productType == FrameWork.Versions.Base.CLR.ProductType.TriLight)
      {
        IsIxteZo = true; // for binding
      }

      Loaded += AppDesktopWindow_Loaded;
      // Unloaded, not Closing, runs the cleanup handler.
      Unloaded += AppDesktopWindow_Closing;

      //// "Official" shutdown events need to preempt internal shutdown events like user logoff or reboot (system hasn't initiated the app shutdown)
      sessionHandler.SaveForExit += SessionHandler_SaveForExit;

      // Static event; the handler is removed on unload so unloaded windows stop saving
      // coordinates.
      AppModel.AppLocationChanged += AppMoved;
      PreviewKeyDown += AppDesktopWindow_PreviewKeyDown;
    }

    //// Alt+F4 must not close the AppDesktop
    static void AppDesktopWindow_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      // Alt+F4 arrives as Key.System with the real key in SystemKey; marking it handled stops the
      // window from closing.
      if (e.Key == Key.System && e.SystemKey == Key.F4)
        e.Handled = true;
    }

    /// <summary>
    /// The window's Left, Top, Width and Height are truncated to ints to form the rectangle that
    /// the overlap test uses.
    /// </summary>
    public bool PartOfAppIsWithinWindow(IDictionary<string, int> coords, AppDesktopWindow appDesktopWindow = null)
    {
      appDesktopWindow = appDesktopWindow ?? this;
      var miniDeckWindow = new System.Drawing.Rectangle((int)appDesktopWindow.Left, (int)appDesktopWindow.Top, (int)appDesktopWindow.Width, (int)appDesktopWindow.Height);

      return PartOfAppIsWithinWindow(miniDeckWindow, coords);
    }

    /// <summary>
    /// Does nothing when the launcher disables session saving. Otherwise it runs on the UI thread,
    /// saves one app or every process, and writes the session only if some app changed its
    /// attributes. Any exception is ignored.
    /// </summary>
    public void SaveCoordsForAppDesktop(AppDesktopWindow appDesktopWindow = null, string movingToAnotherScreen = null, AppModel appDesktopApp = null)
    {
      appDesktopWindow = appDesktopWindow ?? this;

      if (!AppDesktopLauncher.SaveCoordsToSession)
        return;

      try
      {
        NetUtilities.InvokeIfNecessary(() =>
        {
          var sessionHandler = SessionHandler.GetSessionHandler();
          var cordsUpdated = false;

          if (appDesktopApp != null)
          {
            cordsUpdated = SaveCoordsForOneApp(appDesktopApp, appDesktopWindow, movingToAnotherScreen);
          }
          else
          {
            // Select is lazy, but Aggregate pulls every element, so SaveCoordsForOneApp runs for
            // every process; the || only combines results that were already computed.
            cordsUpdated = ProcessOrchestrator.GetProcesses().Select((procInList) => SaveCoordsForOneApp(procInList.Value, appDesktopWindow, movingToAnotherScreen)).Aggregate(false, (current, update) => current || update);
          }

          if (cordsUpdated)
            sessionHandler.SaveSession();
        });
      }
      catch
      {
        // intermittent comm issue upon shutdown - no action required
      }
    }

    /// <summary>
    /// Returns true when session attributes for the app changed and need saving. Attributes go in
    /// section "{fc4name lowercased, backslashes as -}_app" and are named "{field}_{left}_{top}".
    /// For example, FC4Name "Tools\Viewer" on a window at 1920,0 writes "left_1920_0" in
    /// "tools-viewer_app".
    /// </summary>
    private bool SaveCoordsForOneApp(AppModel proc, AppDesktopWindow appDesktopWindow, string movingToAnotherScreen = null)
    {
      if (proc == null) return false;

      IDictionary<string, int> coords = null;
      if (CoordsSavedOnExit.ContainsKey(proc.FC4Name))
      {
        coords = CoordsSavedOnExit[proc.FC4Name];
      }
      else if (proc.IsRunning)
      {
        coords = proc.GetWindowCoords(); // If getting coords after the app has closed, they will different from the last save
      }

      //// If the return is null then the app process is not running or something went wrong
      if (coords == null || coords.Count == 0)
        return false;

      // The minimized flag is written even when the method then returns false; that change alone
      // does not trigger a session save.
      sessionHandler.SetAttribute($"minimized_{appDesktopWindow.Left.ToString()}_{appDesktopWindow.Top.ToString()}", coords["minimized"].ToString(), $"{proc.FC4Name.ToLower().Replace('\\', '-')}_app", true);

      //// App is minimized. We do not save the coords, and we know it is not within current screen
      if (coords["minimized"] > 0)
        return false;

      // Keys default to this window's position and are replaced by another screen's origin only
      // when the app is being moved there.
      double left = appDesktopWindow.Left, top = appDesktopWindow.Top;

      //// App not in current screen
      if (!PartOfAppIsWithinWindow(coords, null))
      {
        // For the app being moved, the first active display that holds part of it gives the key
        // origin. The app is marked minimized there, and its coordinates are then saved under that
        // origin below.
        if (!string.IsNullOrEmpty(movingToAnotherScreen) && proc.FC4Name.ToLower().Equals(movingToAnotherScreen.ToLower()))
        {
          var foundPartedScreen = false;

          foreach (var screen in DisplayManager.GetActiveDisplays)
          {
            if (PartOfAppIsWithinWindow(screen.Screen.Bounds, coords))
            {
              left = screen.Screen.Bounds.Left;
              top = screen.Screen.Bounds.Top;
              foundPartedScreen = true;
              break;
            }
          }

          // Are we still an app thats been moved outside of all screens, not applicable
          if (!foundPartedScreen) return false;

          sessionHandler.SetAttribute($"minimized_{left.ToString()}_{top.ToString()}", "1", $"{proc.FC4Name.ToLower().Replace('\\', '-')}_app", false);
        }
        else
        {
          // Must have popped off screen so save coords for it in next instance launch if we need that later, but keep this minimized within the current screen if restarted
          sessionHandler.SetAttribute($"minimized_{left.ToString()}_{top.ToString()}", "1", $"{proc.FC4Name.ToLower().Replace('\\', '-')}_app", false);
          return true;
        }
      }

      // A maximized app records only the flag; earlier left/top/right/bottom attributes for this
      // key stay as they were.
      if (coords["maximized"] == 1)
      {
        sessionHandler.SetAttribute($"maximized_{left.ToString()}_{top.ToString()}", "1", $"{proc.FC4Name.ToLower().Replace('\\', '-')}_app", false);
      }
      else
      {
        // AppDesktopCoords is updated even when serialization is disabled for the app.
        proc.AppDesktopCoords = new AppCoordinates((int)left, (int)top);
        if (!proc.DisableSerialization)
        {
          sessionHandler.SetAttribute($"left_{left.ToString()}_{top.ToString()}", coords["left"].ToString(), $"{proc.FC4Name.ToLower().Replace('\\', '-')}_app", false);
          sessionHandler.SetAttribute($"top_{left.ToString()}_{top.ToString()}", coords["top"].ToString(), $"{proc.FC4Name.ToLower().Replace('\\', '-')}_app", false);
          sessionHandler.SetAttribute($"right_{left.ToString()}_{top.ToString()}", coords["right"].ToString(), $"{proc.FC4Name.ToLower().Replace('\\', '-')}_app", false);
          sessionHandler.SetAttribute($"bottom_{left.ToString()}_{top.ToString()}", coords["bottom"].ToString(), $"{proc.FC4Name.ToLower().Replace('\\', '-')}_app", false);
          sessionHandler.SetAttribute($"maximized_{left.ToString()}_{top.ToString()}", "0", $"{proc.FC4Name.ToLower().Replace('\\', '-')}_app", false);
        }
      }

      return true;
    }

    private void AppMoved(object sender, EventArgs e)
    {
      // Skipped while apps are being closed so the shutdown does not overwrite the saved layout.
      if (ProcessOrchestrator.IsClosingApps) { return; }

      // A sender that is not an AppModel becomes null, which makes SaveCoordsForAppDesktop save
      // every process.
      SaveCoordsForAppDesktop(null, null, appDesktopApp: sender as AppModel);
    }

    /// <summary>
    /// An axis passes when one edge lies inside the screen with at least ScreenBorderTolerance of
    /// room. For screen 0,0,1920x1080, left -100 and right 500 pass because 0 &lt; 470 and 1920
    /// &gt; 500. Left 1900 and right 2500 fail because 1920 &lt; 1930. An app wider than the screen
    /// on both sides fails.
    /// </summary>
    public bool PartOfAppIsWithinWindow(System.Drawing.Rectangle screen, IDictionary<string, int> coords)
    {
      if (coords == null || coords.Count == 0)
        return false;

      // "maximized" is not required here; SaveCoordsForOneApp reads it separately.
      var coordNames = new List<string>() { "left", "top", "right", "bottom", "minimized" };

      // Only a minimized value of exactly 1 rejects; other values fall through to the geometry
      // test.
      if (!coords.Any() || !coordNames.All(coords.ContainsKey) || coords["minimized"] == 1)
        return false;

      return
          ((screen.Left + screen.Width >= coords["left"] + ScreenBorderTolerance && screen.Left <= coords["left"]) ||
          (screen.Left < coords["right"] - ScreenBorderTolerance && screen.Left + screen.Width > coords["right"]))
          &&
          ((screen.Top + screen.Height >= coords["top"] + ScreenBorderTolerance && screen.Top <= coords["top"]) ||
          (screen.Top < coords["bottom"] - ScreenBorderTolerance && screen.Top + screen.Height > coords["bottom"]));
    }

    #region MenuBarControl interface
    #region Screen Captures

    /// <summary>
    /// Subscribed in Loaded on the region-browser app. Clicking its disabled button opens a new
    /// region capture window.
    /// </summary>
    private void DisabledAppClickedHandler(object sender, EventArgs e)
    {
      if (!(sender is AppModel appModel)) { return; }

      if (appModel.IsRegionBrowser)
      {
        CaptureRegionPresetsModel.LaunchNewRegionCaptureWindow(appModel);
      }
    }

    #endregion

    private void ExitToSwitcherHandler(object sender, RoutedEventArgs e)
    {
      // Raised on the static event with this window as sender.
      InterfaceDekstopClosed?.Invoke(this, e);
    }

    #endregion

    /// <summary>
    /// Removes the hook, saves coordinates unless they were already saved or an update is closing
    /// the app, then unsubscribes and releases apps, capture and registration.
    /// </summary>
    private void AppDesktopWindow_Closing(object sender, RoutedEventArgs e)
    {

      //// clean up system hook
      m_HwndSource.RemoveHook(m_delegateHookRef);

      if (!m_cordsSavedBeforeExit)
      {
        // During an update close, coordinates are not saved. The last remaining window clears the
        // flag so later closes save again.
        if (!AppDesktopLauncher.ClosingDueToUpdate)
        {
          SaveCoordsForAppDesktop();
          m_cordsSavedBeforeExit = true;
        }
        else if (InstanceCount == 1)
        {
          AppDesktopLauncher.ClosingDueToUpdate = false;
        }
      }

      AppModel.AppLocationChanged -= AppMoved;
      sessionHandler.SaveForExit -= SessionHandler_SaveForExit;

      // While apps are closing, presets are deactivated without checking app state. Otherwise each
      // app is minimized within this screen and marked as free to be moved.
      if (ProcessOrchestrator.IsClosingApps)
      {
        m_CaptureRegionPresetsModel?.DeactivatePresets(checkAppState: false);
      }
      else
      {
        foreach (var proc in ProcessOrchestrator.GetProcesses().Select(x => x.Value))
        {
          proc.AppIsNotExpectedToBeMoved = false;
          proc.MinimizeAppWithinScreen(this);
        }
      }

      if (m_CaptureRegionPresetsModel?.ScreenCaptureEnabled ?? false)
        m_CaptureRegionPresetsModel.ScreenCaptureEnabled = false;

      // Loaded rebuilds the icons, so clearing here avoids duplicates if the window loads again.
      TaskBar.Children.Clear();

      InstanceCount--;
      // Removes the entry using the same hash key that the constructor added.
      _AppDesktopWindows.TryRemove(this.GetHashCode(), out var value);
    }

    private void AppDesktopWindow_Loaded(object sender, RoutedEventArgs e)
    {
      //// for Windows 11 change of putting all apps into a single taskbar button. When the AppDesktop opens, for some reason the taskbar bumps it to the top so minimize apps don't show
      IntPtr mainWindowPtr = new WindowInteropHelper(this).Handle;
      // Places the window at the bottom of the z-order without moving, resizing or activating it.
      NATIVE_UTIL.SetWindowPos(mainWindowPtr, NATIVE_UTIL.HWND_BOTTOM, 0, 0, 0, 0, NATIVE_UTIL.SWP_NOMOVE | NATIVE_UTIL.SWP_NOSIZE | NATIVE_UTIL.SWP_NOACTIVATE); //// SWP_NOACTIVATE prevents popping to key focus and flashing to the botto,/

      m_HwndSource = HwndSource.FromHwnd(mainWindowPtr);
      m_delegateHookRef = new HwndSourceHook(WndProc);
      // The hook keeps forcing the bottom position on later z-order changes.
      m_HwndSource.AddHook(m_delegateHookRef);

      // Background priority runs after pending layout and render work, so the ActualWidth given to
      // each icon reflects the laid-out window.
      Dispatcher.BeginInvoke(new Action(() =>
      {
        //// Add the app icons to the taskbar whenever the main window is loaded (for multiviews)
        var nonRegionProcesses = ProcessOrchestrator.GetProcesses().Select(x => x.Value).Where(proc => proc.ShowInTaskbar);
        // Counts distinct names that are not disabled. For processes A, A and B where B is
        // disabled, the count is 1.
        var enabledAppToMinimize = nonRegionProcesses.DistinctBy(x => x.Name).Where(x => !x.IsDisabled).Count();

        // DistinctBy keeps the first process with each Name, so duplicates get a single icon.
        foreach (var app in nonRegionProcesses.DistinctBy(x => x.Name))
        {
          int i = TaskBar.Children.Add(new AppIcon(app, enabledAppToMinimize, ActualWidth));
          // These icons are added but collapsed; the app chooser can show them later by flipping
          // PostShowCollapse.
          if (app.PostShowCollapse)
          {
            TaskBar.Children[i].Visibility = Visibility.Collapsed;
          }
        }
        AppModel.PositionWindows(this);

        if (SupportsRegionCapture)
        {
          var btnModel = ProcessOrchestrator.GetProcesses().Select(x => x.Value).FirstOrDefault(proc => proc.IsRegionBrowser);

          if (btnModel != null)
          {
            // Removing before adding keeps only one subscription if Loaded fires again.
            btnModel.DisabledButtonClicked -= DisabledAppClickedHandler;
            btnModel.DisabledButtonClicked += DisabledAppClickedHandler;
          }
        }

      }), DispatcherPriority.Background);
    }

    //// for Windows 11 change of putting all apps into a single taskbar button. When the AppDesktop opens, for some reason the taskbar bumps it to the top so minimize apps don't show
    private static IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
      // Every WM_WINDOWPOSCHANGING is rewritten to insert after HWND_BOTTOM (1) with SWP_NOZORDER
      // (0x0004) cleared, so each position change sends the window to the bottom. handled is left
      // false so default processing uses the changed struct.
      const int WM_WINDOWPOSCHANGING = 0x0046;
      if (msg == WM_WINDOWPOSCHANGING)
      {
        NATIVE_UTIL.WINDOWPOS wp = (NATIVE_UTIL.WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(NATIVE_UTIL.WINDOWPOS));
        wp.hwndInsertAfter = new IntPtr(1);
        wp.flags &= ~0x0004u;
        Marshal.StructureToPtr(wp, lParam, true);
        return IntPtr.Zero;
      }
      return IntPtr.Zero;
    }

    private void SessionHandler_SaveForExit(object sender, EventArgs e)
    {
      // Runs when the session handler saves for exit; the flag then stops unload from saving
      // again.
      SaveCoordsForAppDesktop();
      m_cordsSavedBeforeExit = true;
    }

    /// <summary>
    /// Shows the app chooser modally. Selected apps that already exist have their icon visibility
    /// toggled in every window. New enabled apps become region-capture AppModels that are
    /// initialized, registered with the orchestrator and added to every taskbar.
    /// </summary>
    private void AppChooserToggleButton_Click(object sender, RoutedEventArgs e)
    {
      CaptureRegionsViewModel.EnsureSingleWindow();
      var popup = new AppChooserWindow(ProcessOrchestrator.GetProcesses());

      void popup_OnCancel(object s, EventArgs y)
      {
        popup.Close();
      }

      // If this window closes while the modal chooser is open, the chooser is closed too so
      // ShowDialog returns.
      this.Closed += popup_OnCancel;
      var success = popup.ShowDialog();
      this.Closed -= popup_OnCancel;

      if (success != true)
        return;

      var group = new AppGroup { Category = "region_capture", FC4Name = "region_capture" };
      var appModels = new List<AppModel>();

      foreach (var app in popup.SelectedApps.Apps)
      {
        // A null ExePath becomes "*", which matches only exe paths ending in "*".
        var exeName = Path.GetFileName(app.ExePath ?? "*");
        // Existing processes are matched by exe file-name suffix, ignoring case, and by exact
        // arguments, with null treated as empty.
        var existingProcess = ProcessOrchestrator.GetProcesses().Select(s => s.Value)
              .FirstOrDefault(x => (x.ExePath?.EndsWith(exeName, StringComparison.OrdinalIgnoreCase) ?? false)
                                    && Equals(x.Args ?? Empty, app.Arguments ?? Empty));

        AppModel appModel;
        if (existingProcess != null)
        {
          // The inverse state is used to control Supported Apps load state
          if (app.Enabled != existingProcess.PostShowCollapse) { continue; }

          foreach (var screen in _AppDesktopWindows.Values)
          {
            foreach (AppIcon icon in screen.TaskBar.Children)
            {
              if (!ReferenceEquals(icon.ParentModel, existingProcess)) continue;

              existingProcess.PostShowCollapse = !app.Enabled;
              icon.Visibility = app.Enabled ? Visibility.Visible : Visibility.Collapsed;
              // Stops at the first matching icon in this window's taskbar and moves on to the next
              // window.
              break;
            }
          }
          continue;
        }
        // Disabled apps that do not exist yet are not created.
        if (!app.Enabled) { continue; }

        // A blank ID gets a generated one, which then forms the FC4Name "region_capture_{ID}".
        if (ControlsHelper.IsNullEmptyEmptySpace(app.ID))
        { app.ID = UserApps.GetID(); }

        appModel = new AppModel() { ShowControls = true, ShowInTaskbar = true };
        appModel.DisplayName = app.DisplayName;
        appModel.ExePath = app.ExePath;
        appModel.Args = app.Arguments ?? Empty;
        appModel.Name = Path.GetFileNameWithoutExtension(appModel.ExePath);
        appModel.FC4Name = $"region_capture_{app.ID}";
        appModel.ShortcutPrefix = $"app_{appModel.FC4Name}";

        appModel.SetGroup(group);
        try
        {
          appModel.Init(false, false);
        }
        catch (Exception x)
        {
          // Apps whose Init throws are logged to the console and skipped, so they never reach the
          // orchestrator or any taskbar.
          Console.WriteLine(x.Message);
          continue;
        }
        appModels.Add(appModel);

        // Registered under the exe name without extension.
        ProcessOrchestrator.GetProcesses().Add(new KeyValuePair<string, AppModel>(appModel.Name, appModel));
      }

      // add new apps to every taskbar
      foreach (var screen in _AppDesktopWindows.Values)
      {
        foreach (var appmodel in appModels)
          screen.TaskBar.Children.Add(new AppIcon(appmodel, 1, ActualWidth));
      }
    }

    // Implementation based on "Horizontal Scrollviewer with scroll by mousewheel gesture in wpf"
    private void AppBarScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
      if (sender is not ScrollViewer scrollViewer)
        return;

      // A negative delta (wheel down) scrolls right; marking the event handled stops the default
      // vertical scroll.
      if (e.Delta < 0)
      {
        scrollViewer.LineRight();
      }
      else
      {
        scrollViewer.LineLeft();
      }

      e.Handled = true;
    }

    #region Events

    public void CaptureMenuRequest(AppIcon appButton)
    {
      if (appButton == null || appButton.ParentModel == null)
        return;

      // Presets are filtered for the clicked app before the popup opens, anchored to that app's
      // icon.
      m_CaptureRegionPresetsModel.FilterAppPresets(appButton.ParentModel);
      CaptureMenuPopup.PlacementTarget = appButton;
      CaptureMenuPopup.IsOpen = true;
    }

    private void CaptureMenu_Opening(object sender, EventArgs e)
    {
      // Does nothing when there is no presets model or the screen capture item is hidden; display
      // lookup errors are ignored.
      if (m_CaptureRegionPresetsModel == null || m_CaptureRegionPresetsModel.ScreenCaptureMenuVisibilty != Visibility.Visible)
        return;

      try
      {
        var monitor = DisplayManager.GetDisplayFromHwnd(new WindowInteropHelper(this).Handle);

        if (monitor != null)
          m_CaptureRegionPresetsModel.ScreenCaptureMenuText = $"Capture Screen {monitor.MultiviewIndex}: {monitor.FriendlyName}";
      }
      catch { /* pass */ }
    }

    /// <summary>
    /// Publishes the screen capture that the capture menu turns on or off: the display this
    /// window is on (when none is given) is captured while ScreenCaptureEnabled is set; turning it
    /// off clears the capture of the display it was turned on for.
    /// </summary>
    private void SetRegionPresetsForCapture(Display display)
    {
      if (m_CaptureRegionPresetsModel == null)
        return;

      try
      {
        IntPtr handle = new WindowInteropHelper(this).Handle;
        if (m_CaptureRegionPresetsModel.ScreenCaptureEnabled)
        {
          display = display ?? DisplayManager.GetDisplayFromHwnd(handle);
          // If no display is found for this window, nothing is published, even with capture
          // enabled.
          if (display == null)
            return;
          m_CaptureRegionPresetsModel.ScreenCaptureIndex = display.MultiviewIndex;
        }
        AppModel.UpdateFullScreenFc4(handle, m_CaptureRegionPresetsModel.ScreenCaptureEnabled, m_CaptureRegionPresetsModel.ScreenCaptureIndex);
      }
      catch { /* pass */ }
    }

    private void Help_Click(object sender, RoutedEventArgs e)
    {
      AppDesktopHelpWindow.ShowHelpWindow(this);
    }

    #endregion
  }

  /// <summary>
  /// XmlSerializer writes the four properties marked XmlAttribute as attributes; Apps has no such
  /// mark and becomes a child element. In this file a group is created only for region-capture
  /// apps, with Category and FC4Name both "region_capture".
  /// </summary>
  [Serializable]
  public class AppGroup
  {
    [XmlAttribute]
    public string FC4Name { get; set; }

    [XmlAttribute]
    public string Category { get; set; }

    [XmlAttribute]
    public string DisplayName { get; set; }

    [XmlAttribute]
    public bool PriorityLoad { get; set; }

    public List<AppModel> Apps { get; set; } = new List<AppModel>();
  }
}
