/*
 * Manages the live window's collapsible panes, its shortcut-provider surface, the DataLink session
 * defaults, licence start-up, teardown and the launch of a follow-up process on exit. The pane
 * methods switch a pane together with its expander and collapser buttons, and some also write the
 * new state to the session handler. ME pane changes can come from buttons or from shortcuts, and
 * both paths use the same Show/Hide methods. InitSession seeds missing DataLink keys before
 * handing them to the command's DataLink state. Licensing starts in OnSourceInitialized because it
 * needs the native window handle. Dispose releases the owned servers and controllers once, guarded
 * by _Disposed.
 */
namespace Modules.UI
{
  #region Usings

  using System;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.IO;
  using System.IO.Ports;
  using System.Linq;
  using System.Reflection;
  using System.Runtime.InteropServices;
  using System.Security.Cryptography;
  using System.Threading;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Interop;
  using System.Windows.Threading;
  using System.Xml.Linq;

  using FrameWork;
  using FrameWork.Communication4.CLR;
  using FrameWork.Win32Utilities;
  using static FrameWork.Data.WebServer.dictionary;
  using Framework.Licensing;
  using Framework.Licensing.Data;
  using Framework.UI;
  using Framework.UI.Admin;
  using FrameWork.Runtime;
  using VizLicCntlr = Framework.UI.Admin.GalvavikLicCntlr;
  using Framework.UI.Localization;

  using Components.UI.CG;
  using Components.UI.Config;
  using Components.UI.Controls;
  using Components.UI.IsoMonitors;
  using Components.UI.Macros;
  using Components.UI.RemoteStreaming;
  using Components.UI.Services.Views;
  using Components.UI.Shortcuts;
  using Components.UI.Styles;
  using Components.UI.Switcher;
  using Components.UI.Switcher.Interfaces;
  using Components.UI.VideoControls;
  using Components.UI.VideoControls.Interfaces;
  using Components.UI.WindowedControls;

  using Framework.UI.Video;

  using Modules.UI.OutputConfig;

  using Processing.FileReader;
  #endregion

  /// <summary>
  /// Interaction logic for TCHDLive.xaml
  /// </summary>
  public partial class TCHDLive : Window, I_PreviewHandler, ITitleEditOwner, IMacroVarsDatalink, Components.UI.Services.Interfaces.Entities.IShortcutProvider, Components.UI.Services.Interfaces.Services.ITCHDLiveService, Components.UI.Ext.IExtApp, ControlsHelper.IHasSwitcherHwnd, IDisposable
  {
    private TcsAudioBarViewModel _tcsAudioBarViewModel { get; set; }

    private TcsMAMEBarViewModel _tcsMAMEBarViewModel { get; set; }

    private TcsJoystickDelegateModel _tcsJoystockDelViewModel { get; set; }

    #region ME/UI Hide/Show


    /// <summary>
    /// Expanding is refused when no column has type ME. Otherwise the pane is shown and macros are
    /// told with "me_pane_show" = true, even when ShowMEPane does nothing because _isHLC100 is set.
    /// </summary>
    private void OnMEExpandClicked(object sender, RoutedEventArgs e)
    {
      if (!m_Columns.Where(col => col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.ME).Any())
        return;

      ShowMEPane();
      Shortcuts.GetShortcuts().SendShortcutToMacro("me_pane_show", true);
    }

    /// <summary>
    /// Hides the pane and tells macros with "me_pane_show" = false. Unlike expanding, this has no
    /// guard on the column list.
    /// </summary>
    private void OnMECollapsedClicked(object sender, RoutedEventArgs e)
    {
      HideMEPane();
      Shortcuts.GetShortcuts().SendShortcutToMacro("me_pane_show", false);
    }

    private void HideMediaPaneHandler(object sender, EventArgs e)
    {
      HideMediaPane();
    }

    private void ShowMediaPaneHandler(object sender, EventArgs e)
    {
      ShowMediaPane();
    }

    /// <summary>
    /// Shows the media pane and keeps the two buttons opposite to it: the expander is hidden while
    /// the pane is open. It mirrors the state into Switcher.MediaPane and persists
    /// "media_pane_collapsed" as bool.ToString(), which gives "False" with a capital letter.
    /// </summary>
    private void ShowMediaPane()
    {
      this.MediaPane.Visibility = Visibility.Visible;
      this.MEDIA_Pane_Expander_Button.Visibility = Visibility.Hidden;
      this.MEDIA_Pane_Collapser_Button.Visibility = Visibility.Visible;

      Switcher.MediaPane = Visibility.Visible;

      SessionHandler.GetSessionHandler().SetAttribute("media_pane_collapsed", false.ToString(), true);
    }

    /// <summary>
    /// Mirror of ShowMediaPane. It stores "True" under "media_pane_collapsed" so the collapsed
    /// state can be read back from the session.
    /// </summary>
    private void HideMediaPane()
    {
      this.MediaPane.Visibility = Visibility.Hidden;
      this.MEDIA_Pane_Expander_Button.Visibility = Visibility.Visible;
      this.MEDIA_Pane_Collapser_Button.Visibility = Visibility.Hidden;

      Switcher.MediaPane = Visibility.Hidden;

      SessionHandler.GetSessionHandler().SetAttribute("media_pane_collapsed", true.ToString(), true);
    }

    /// <summary>
    /// Persists the switcher area's state as the lowercase literal "false". The media pane methods
    /// store "True"/"False" instead.
    /// </summary>
    private void RestoreUI()
    {
      this.Main_Switcher_Area.Visibility = Visibility.Visible;
      SessionHandler.GetSessionHandler().SetAttribute("main_switcher_area_collapsed", "false", true);
    }

    private void HideUI()
    {
      this.Main_Switcher_Area.Visibility = Visibility.Hidden;
      SessionHandler.GetSessionHandler().SetAttribute("main_switcher_area_collapsed", "true", true);
    }

    /// <summary>
    /// On an HLC100 build the pane is never shown, so the buttons stay as they are. After showing,
    /// the monitor layout is recomputed because the pane now takes up space.
    /// </summary>
    private void ShowMEPane()
    {
      if (!_isHLC100)
      {
        this.MePane.Visibility = Visibility.Visible;
        this.ME_Pane_Expander_Button.Visibility = Visibility.Hidden;
        this.ME_Pane_Collapser_Button.Visibility = Visibility.Visible;

        ProcessMonitorsSizeChange();
      }
    }

    /// <summary>
    /// Hides the pane and flips the buttons. No monitor resize and no guard are applied on this
    /// path.
    /// </summary>
    private void HideMEPane()
    {
      this.MePane.Visibility = Visibility.Hidden;
      this.ME_Pane_Expander_Button.Visibility = Visibility.Visible;
      this.ME_Pane_Collapser_Button.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// Both new values come from the pane's state before the change. If the pane was Visible, the
    /// pane and collapser become Hidden and the expander becomes Visible, so the expander is always
    /// the opposite of the pane.
    /// </summary>
    private void ToggleMEPane()
    {
      Visibility newVisibility = this.MePane.Visibility == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
      Visibility newButtonVisibility = this.MePane.Visibility == Visibility.Visible ? Visibility.Visible : Visibility.Hidden;

      this.MePane.Visibility = newVisibility;
      this.ME_Pane_Expander_Button.Visibility = newButtonVisibility;
      this.ME_Pane_Collapser_Button.Visibility = newVisibility;
    }

    #endregion ME/UI Hide/Show

    /// <summary>
    /// The parent is not kept in a field; it is stored in and read from ShortcutsManager keyed by
    /// this window.
    /// </summary>
    public Components.UI.Services.Interfaces.Entities.IShortcutProvider ParentShortcutsProvider
    {
      get { return ShortcutsManager.GetParent(this); }
      set
      {
        ShortcutsManager.SetParent(this, value);
      }
    }

    /// <summary>
    /// Handles two shortcuts. "toggle_input_config" finds the column by the id passed as the value,
    /// and "show_preview_config" uses the column at _previewIndex. Any other name leaves col null,
    /// and the handler returns.
    /// </summary>
    private void OnToggleInputConfig(object sender, ShortcutEventArgs e)
    {
      Column col = null;
      if (string.Equals(e.ShortcutName, "toggle_input_config", StringComparison.OrdinalIgnoreCase))
      {
        var colId = e.Value as string;
        col = m_ColumnList.GetColumnById(colId);
      }
      else if (string.Equals(e.ShortcutName, "show_preview_config", StringComparison.OrdinalIgnoreCase))
      {
        col = m_ColumnList.GetColumnByColumnIndex(_previewIndex);
      }

      // Columns with ColumnIndex below -1 or with no switcher input number cannot be configured,
      // so nothing opens for them.
      if (col == null || col.ColumnIndex < -1 || !col.SwitcherInputNumber.HasValue)
        return;

      // A second request for the column whose panel is already open closes it, so the shortcut
      // works as a toggle. Id matching ignores case.
      if (InputConfigPanel.IsVisible && string.Equals(InputConfigPanel.Column.Id, col.Id, StringComparison.OrdinalIgnoreCase))
      {
        InputConfigPanel.Hide();
        return;
      }

      // The panel is anchored to the monitors grid by default, or to the first iso monitor whose
      // SwitcherIoIndex equals the column index when the workspace exists.
      FrameworkElement target = Monitors_Grid;

      if (interfaceWorkspace != null)
      {
        foreach (var isoMon in interfaceWorkspace.IsoMonitors)
        {
          if (isoMon.SwitcherIoIndex == col.ColumnIndex)
          {
            target = isoMon;
            break;
          }
        }
      }

      this.OpenConfigPanel(target, col);
    }

    /// <summary>
    /// For "me_pane_show" a value that is not a bool is ignored. "me_pane_toggle" decides from
    /// IsVisible, which is also false when an ancestor is hidden, not from the pane's own
    /// Visibility.
    /// </summary>
    private void OnMEPaneShortcutTriggered(object sender, ShortcutEventArgs e)
    {
      switch (e.ShortcutName)
      {
        case "me_pane_show":
          if (e.Value is bool)
          {
            bool ShowPane = (bool)e.Value;
            if (ShowPane)
              ShowMEPane();
            else
              HideMEPane();
          }
          break;

        case "me_pane_toggle":
          if (this.MePane.IsVisible)
            HideMEPane();
          else
            ShowMEPane();
          break;
      }
    }

    /// <summary>
    /// Same pattern as the ME shortcuts but for the whole switcher area. A non-bool value for
    /// "show_ui" does nothing.
    /// </summary>
    private void OnHideUiShortcutTriggered(object sender, ShortcutEventArgs e)
    {
      switch (e.ShortcutName)
      {
        case "show_ui":
          if (e.Value is bool)
          {
            bool ShowUI = (bool)e.Value;
            if (ShowUI)
              RestoreUI();
            else
              HideUI();
          }
          break;

        case "show_ui_toggle":
          if (this.Main_Switcher_Area.IsVisible)
            HideUI();
          else
            RestoreUI();
          break;
      }
    }

    private void ME_Pane_Expander_Button_LayoutUpdated(object sender, EventArgs e)
    {

    }

    private void ME_Pane_Collapser_Button_LayoutUpdated(object sender, EventArgs e)
    {

    }

    #region ME Pane Undo/Redo

    private void MEPaneButtonRedoUndoSetup2(Button btn, ref OnyxButton BtnUndo, ref OnyxButton BtnRedo)
    {
    }

    /// <summary>
    /// Passes the click to the view model's undo delegate. The delegate must be set before the
    /// button is used, because Invoke on a null delegate throws.
    /// </summary>
    private void OnUndoClicked(object sender, RoutedEventArgs e)
    {
      SwitcherViewModel.UndoAction.Invoke();
    }

    private void OnRedoClicked(object sender, RoutedEventArgs e)
    {
      SwitcherViewModel.RedoAction.Invoke();
    }

    #endregion ME Pane Undo/Redo

    #region DataLink + Datalink defaults

    /// <summary>
    /// Builds the DataLink key set. First an unloadable session is cleared. Then keys come from the
    /// session's &lt;default key=... value=...&gt; elements, where the first occurrence of a key
    /// wins and empty keys are skipped. Session-title fallbacks are added after that, and blank
    /// WebKey slots last.
    /// </summary>
    private void InitIxteZoSession()
    {
      if (!SessionHandler.GetSessionHandler().SessionIsLoadable())
      {
        SessionHandler.GetSessionHandler().ClearSession();
      }

      Dictionary<string, string> defaultVars = new Dictionary<string, string>();
      var defaultKeysElement = SessionHandler.GetSessionHandler().GetXmlElement("datalink_defaults");
      // A missing element is replaced by an empty one, which has no children, so the loop is
      // skipped and only the fallbacks below apply.
      if (defaultKeysElement == null)
        defaultKeysElement = new XElement("datalink_defaults");

      if (defaultKeysElement != null && defaultKeysElement.HasElements)
      {
        var defaults = defaultKeysElement.Elements("default");
        if (defaults != null)
        {
          string key = string.Empty;
          string value = string.Empty;
          foreach (var def in defaults)
          {
            var keyAttrib = def.Attribute("key");
            var valueAttrib = def.Attribute("value");

            if (keyAttrib != null && valueAttrib != null)
            {
              key = keyAttrib.Value;
              value = valueAttrib.Value;

              if (!string.IsNullOrEmpty(key) && !defaultVars.ContainsKey(key))
              {
                defaultVars.Add(key, value);
              }
            }
          }
        }
      }

      if (!defaultVars.ContainsKey("Session Title Name"))
        defaultVars.Add("Session Title Name", LocalizedString.GetStringResource("DefaultSessionTitleName"));
      if (!defaultVars.ContainsKey("Session Title Description"))
        defaultVars.Add("Session Title Description", LocalizedString.GetStringResource("DefaultSessionTitleDescription"));

      // Looks for "Default\Default Title Image.png" under each graphics shortcut directory in
      // order and takes the first that exists. If none exists, the key is still added, with an
      // empty path.
      if (!defaultVars.ContainsKey("Session Title Image"))
      {
        string titleDir = string.Empty;
        var graphicsTabShortcuts = DirectoryProperties.GetDirectories(DirectoryProperties.ShortcutType.Graphics);

        foreach (var dir in graphicsTabShortcuts)
        {
          var checkDir = Path.Combine(dir, @"Default\Default Title Image.png");

          if (File.Exists(checkDir))
          {
            titleDir = checkDir;
            break;
          }
        }

        defaultVars.Add("Session Title Image", titleDir);
      }

      // Adds "WebKey 01" to "WebKey 12" (i runs 1..12, formatted with two digits, so i = 3 gives
      // "WebKey 03") as empty strings. A slot is only added when neither the live DataLink state
      // nor the session defaults already has it, so existing values are not blanked.
      var currentKeys = this.m_TCHDCommand.DataLinkState.GetCurrentKeys();
      for (int i = 1; i < 13; i++)
      {
        string key = string.Format("WebKey {0:00}", i);
        if (!currentKeys.Contains(key) && !defaultVars.ContainsKey(key))
        {
          defaultVars.Add(key, string.Empty);
        }
      }

      this.m_TCHDCommand.DataLinkState.SetKeys(defaultVars);
    }

    #endregion DataLink + Datalink defaults

    public TimecodeServer TimecodeServer
    {
      get
      {
        return m_TimecodeServer;
      }
    }

    /// <summary>
    /// Explicit interface implementation that returns the same TimecodeServer instance as the
    /// public property.
    /// </summary>
    Components.UI.Services.Interfaces.Services.ITimecodeServer Components.UI.Services.Interfaces.Services.ITCHDLiveService.TimecodeServer
    {
      get
      {
        return this.TimecodeServer;
      }
    }

    public Components.UI.AudioMixer.AudioMixer4 AudioMixer
    {
      get
      {
        return m_AudioMixer;
      }
      set
      {
        m_AudioMixer = value;
      }
    }

    #region IShortcutProvider

    public string ShortcutPrefix
    {
      get
      {
        return ShortcutsManager.GetPrefix(this);
      }
      set
      {
        ShortcutsManager.SetPrefix(this, value);
      }
    }

    public Components.UI.Services.Interfaces.Services.IShortcutsService ShortcutsService { get; set; }

    /// <summary>
    /// Builds a new array on every call whose only child is the lower tab pane. The explicit cast
    /// throws if that pane does not implement IShortcutProvider.
    /// </summary>
    public Components.UI.Services.Interfaces.Entities.IShortcutProvider[] ShortcutProviderChildren
    {
      get
      {
        return new Components.UI.Services.Interfaces.Entities.IShortcutProvider[] { (Components.UI.Services.Interfaces.Entities.IShortcutProvider)this.m_LowerTabPane };
      }
    }

    public void ShortcutsRegisterBegin()
    {
    }

    public void ShortcutsRegisterEnd()
    {

    }

    /// <summary>
    /// Returns a new empty array on each call, so this provider contributes no commands of its own.
    /// </summary>
    public Components.UI.Services.Interfaces.Entities.ICommand[] Commands
    {
      get
      {
        return new Components.UI.Services.Interfaces.Entities.ICommand[] { };
      }
    }

    #endregion IShortcutProvider

    #region Dispose

    /// <summary>
    /// Both handles are read from the model's display settings on each call and cast to IntPtr,
    /// then returned as nint.
    /// </summary>
    public nint GetSwitcherHandle()
    {
      return (IntPtr)_TcModel.DisplaySettings.SwitcherWindows.HwndPreviews;
    }

    public nint GetContainerHandle()
    {
      return (IntPtr)_TcModel.DisplaySettings.SwitcherWindows.HwndContainer;
    }

    /// <summary>
    /// Standard dispose pattern: releases managed members and then suppresses the finalizer,
    /// because nothing is left for it to do.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Members are released only when called from Dispose(), not from the finalizer, because other
    /// managed objects may already be finalized then. The first four are disposed without a null
    /// check, and the rest only when present. _Disposed makes a second call do nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!_Disposed)
      {
        if (disposing)
        {
          _ShortcutStatesFc4Queue.Dispose();
          _TallyPageQueue.Dispose();
          _TcModel.Dispose();
          _pgDict.Dispose();

          if (m_TimecodeServer != null)
          {
            m_TimecodeServer.Dispose();
          }
          if (m_SwitcherEventsServer != null)
          {
            m_SwitcherEventsServer.Dispose();
          }

          if (m_ServiceDelegate != null)
          {
            m_ServiceDelegate.Dispose();
          }

          if (m_TCHDCommand != null)
            m_TCHDCommand.Dispose();
          if (m_HWOutResponseServer != null)
            m_HWOutResponseServer.Dispose();
          if (m_AudioEffectsResponseServer != null)
            m_AudioEffectsResponseServer.Dispose();
          if (_CrosspointModel != null)
          {
            _CrosspointModel.Dispose();
          }

          if (m_ExternalOutputPhoneController != null)
            m_ExternalOutputPhoneController.Dispose();
          if (m_TimecodeController != null)
            m_TimecodeController.Dispose();

          if (_TcWndProc != null)
          {
            _TcWndProc.Dispose();
          }
          if (m_htmlHostResponseServer != null)
          {
            m_htmlHostResponseServer.Dispose();
          }

          if (m_LEDControl != null)
            m_LEDControl.Dispose();

          m_licenseMonitor?.Dispose();
        }

        _Disposed = true;
      }
    }

    /// <summary>
    /// The finalizer path only marks the object disposed and does not touch managed members.
    /// </summary>
    ~TCHDLive()
    {
      Dispose(false);
    }

    #endregion Dispose

    /// <summary>
    /// Delegates to the top bar, so the value reflects the current top-bar setting at call time.
    /// </summary>
    public double BoostNonNativeClipsDb
    {
      get
      {
        return this.TopBarControl.BoostNonNativeClipsDb;
      }
    }

    public bool IsAutoPlayEnabledForMEs
    {
      get
      {
        return this.TopBarControl.GetOption(MenuOption.EnableMeAutoplayOut);
      }
    }

    #region interfaces and partial class internals

    public partial class TcWndproc : IDisposable
    {
      private bool _Disposed;

      private BlockingCollection<WndProcMsg> _WindProcMsgs;

      private bool _IsExiting;
      private System.Windows.Point _mouseDownLocation;
      private float _audioSliderAccumulatedDelta;
      private DateTime _lastSliderUpdate;

      private TCHDLive _tchd;

      private HwndSourceHook _hwndSourceHook;

      private bool _isDraggingAnyAudioSlider;

      /// <summary>
      /// Standard Win32 message and device-notification ids. The WM_WELLEDEX_* values sit in the
      /// private range above WM_USER.
      /// </summary>
      const Int32 WM_DEVICECHANGE = 0x0219;
      const Int32 DBT_DEVICEARRIVAL = 0x8000;
      const Int32 DBT_DEVICEREMOVECOMPLETE = 0x8004;

      const Int32 WM_SIZE = 0x0005;
      const Int32 WM_ACTIVATE = 0x0006;
      const Int32 WM_SETFOCUS = 0x0007;
      const Int32 WM_MOUSEMOVE = 0x0200;
      const Int32 WM_MOUSELEAVE = 0x02A3;
      const Int32 WM_LBUTTONDOWN = 0x0201;
      const Int32 WM_LBUTTONDBLCLK = 0x0203;
      const Int32 WM_RBUTTONDOWN = 0x0204;
      const Int32 WM_LBUTTONUP = 0x0202;
      const Int32 WM_RBUTTONUP = 0x0205;
      const Int32 WM_USER = 0x0400;
      const Int32 WM_WELLEDEX_CONTEXT_MENU = (WM_USER + 2000);
      const Int32 WM_WELLEDEX_LBUTTONDOWN = (WM_USER + 2001);
      const Int32 WM_WELLEDEX_LBUTTONUP = (WM_USER + 2002);
      const Int32 WM_WELLEDEX_DISPLAY_LUT_SUPPORTED = (WM_USER + 2003);
      const Int32 WM_WINDOWPOSCHANGING = 0x0046;
      const Int32 WELLEDEX_FORWARDED_MOUSEMOVE = 0x4000;
      const Int32 WM_GESTURE = 0x0119;
      const Int32 WM_POINTERDOWN = 0x0246;
      const Int32 WM_TOUCH = 0x0240;

      /// <summary>
      /// Ids of system cursors as used by LoadCursor: vertical resize, arrow, and arrow with busy
      /// indicator.
      /// </summary>
      const Int32 IDC_SIZENS = 32645;
      const Int32 IDC_ARROW = 32512;
      const Int32 IDC_APPSTARTING = 32650;


      /// <summary>
      /// A left button up that a preview's native window took (the engine forwards it), not one
      /// that WPF saw.
      /// </summary>
      private static bool NotCSharpMouseUp(int msg, IntPtr wParam, long lParam)
      {
        return msg == WM_WELLEDEX_LBUTTONUP;
      }

      [DllImport("user32.dll")]
      static extern IntPtr SetCapture(IntPtr hWnd);

      [DllImport("user32.dll")]
      static extern bool ReleaseCapture();

      [DllImport("user32.dll")]
      static extern bool RegisterTouchWindow(IntPtr hwnd, ulong flags);

      [DllImport("user32")]
      static extern bool GetTouchInputInfo(IntPtr hTouchInput,            // input event handle; from touch message LParam      
      int cInputs,                   // number of inputs
      [In, Out] TOUCHINPUT[] pInputs,  // array of touch inputs
      int cbSize);                   // sizeof(TOUCHINPUT)

      [DllImport("user32.dll", CharSet = CharSet.Auto)]
      static extern bool CloseTouchInputHandle(IntPtr hTouchInput);

      [DllImport("kernel32", SetLastError = true)]
      static extern uint GetLastError();

      [DllImport("User32", BestFitMapping = false, ThrowOnUnmappableChar = true, CharSet = CharSet.Ansi)]
      static extern IntPtr LoadCursorFromFile(String str);
      /// <summary>
      /// LoadCursorFromFile needs a path, so the embedded resource is copied to a temp file,
      /// loaded, and the file deleted. Any exception is logged and the method returns the value
      /// reached so far, IntPtr.Zero if loading did not complete.
      /// </summary>
      public static IntPtr LoadCursorFromResource(String resourceName)
      {
        IntPtr ptr = IntPtr.Zero;
        try
        {
          var curStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
          var finalPath = System.IO.Path.GetTempFileName();
          using (Stream st = File.Create(finalPath))
          {
            curStream?.CopyTo(st);
          }

          ptr = LoadCursorFromFile(finalPath);
          File.Delete(finalPath);
        }
        catch
        {
          FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Unable to load cursor: " + resourceName, FrameWork.Runtime.DebugManager.ModuleName_Enum.WPF.ToString());
        }

        return ptr;
      }

      private IntPtr _NSCursor;
      private IntPtr _ArrowCursor;
      private IntPtr _BlueArrowCursor;
      private IntPtr _ComboCursor;
      private IntPtr _LastCursorSet;

      private bool _doubleTouch;

      private Thread _WndProcessorThread;
    }
    #endregion interfaces and partial class internals

    /// <summary>
    /// Session setup consists only of seeding the DataLink defaults.
    /// </summary>
    private void InitSession()
    {
      InitIxteZoSession();
    }
    /// <summary>
    /// Closing the config panel first raises the popup-closed handling, then refocuses the window,
    /// and only then processes pending switcher AI input when that input is enabled.
    /// </summary>
    private void OnConfigPanelClosed(object o, EventArgs e)
    {
      this.OnConfigPopupClosed(this, EventArgs.Empty);

      FocusIxteZoWindow(false);

      if (EnableVizAIInput)
      {
        ProcessSwitcherAIMessage();
      }
    }
    /// <summary>
    /// The licence start-up needs the window's native handle, which exists from here on.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs e)
    {
      base.OnSourceInitialized(e);
      InitLicensing();
    }

    /// <summary>
    /// Looks up the product config. Without one the live session exits at once. Every licence
    /// object is logged. The method then returns early when licensing is off, when runtime checks
    /// are disabled, or when an unregistered watermark event is already set. Otherwise it starts
    /// the communication server with this window's handle, creates the monitor, subscribes to
    /// results, and signals readiness.
    /// </summary>
    private void InitLicensing()
    {
      ProductConfig conf = ProductConfigRetriever.GetProductConfig(FrameWork.Versions.CLR.Access.ProductType());
      if (conf == null)
      {
        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Failed to find the product config. Forcing live exit.", DebugManager.ModuleName_Enum.VIZ_LIC.ToString());
        ForceLiveExit();
        return;
      }

      LicensingCommunicationServer.Subscribe((Framework.Licensing.Data.LicenseObject obj) =>
      {
        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($" [TCHD] {obj}", "VIZ_LIC");
      });

      if (!conf.SelrotoLicensing)
      {
        return;
      }
      if (conf.SelrotoLicensingNoRuntimeChecks)
      {
        return;
      }

      if (conf.ShowWatermarkWhenUnregistered && LicensingCommunicationServer.CheckWatermarkEvent())
      {
        return;
      }

      LicensingCommunicationServer.Init(new WindowInteropHelper(this).Handle);
      m_licenseMonitor = new LicenseMonitor(typeof(TCHDLive).Assembly.FullName, conf.CoreProductCodes, conf.AdditionalProductCodes, conf.SelrotoLicensingLocalOnly, conf.UseSelrotoTestEnvironment);
      m_licenseMonitor.VizLicCntlrForLegacy = new VizLicCntlr(conf.ProductType, true);
      // An invalid validation result ends the live session. An expiry warning only adds a
      // medium-priority notification.
      LicensingCommunicationServer.Subscribe<LicenseValidationCheckResult>((LicenseValidationCheckResult lobj) =>
      {
        if (!lobj.IsValid)
        {
          ForceLiveExit();
        }
      });
      LicensingCommunicationServer.Subscribe<LicenseExpiringWarning>((LicenseExpiringWarning lobj) =>
      {
        NotificationSystem.Instance.AddMessage(lobj.ToString(), PriorityLevel.Medium);
      });
      Framework.Licensing.Data.ISubscription licenseTypeSub = null;
      // The subscription handles only the first message naming a validation mode. It sets
      // legacy-only or non-legacy checking and then disposes itself, so later mode messages are
      // ignored.
      licenseTypeSub = LicensingCommunicationServer.Subscribe<LicenseMessage>(message =>
      {
        if (message != null && !string.IsNullOrEmpty(message.Message))
        {
          if (message.Message.Equals("Use legacy license validation", System.StringComparison.OrdinalIgnoreCase))
          {
            m_licenseMonitor.CheckOnlyLegacyLicense = true;
            licenseTypeSub.Dispose();
          }
          else if (message.Message.Equals("Use TELDEVEL license validation", System.StringComparison.OrdinalIgnoreCase))
          {
            m_licenseMonitor.CheckOnlyLegacyLicense = false;
            licenseTypeSub.Dispose();
          }
        }
      });
      LicensingCommunicationServer.Subscribe<Framework.Licensing.TELDEVEL.LeaseObject>(
        (Framework.Licensing.TELDEVEL.LeaseObject lobj) =>
      {
        Framework.Licensing.TELDEVEL.Container.ImportActiveLease(lobj.Data, lobj.ContainerSerial, lobj.ProductCode);
      });

      // Readiness is signalled after all subscriptions exist, so early messages are not missed.
      // Validation is forced locally only when no controller event is set.
      LicensingCommunicationServer.SetReadyEvent();
      if (!LicensingCommunicationServer.CheckControllerEvent())
        m_licenseMonitor?.ForceLicenseValidation();
    }
    /// <summary>
    /// Same rule as the validation subscription in InitLicensing: an invalid result forces the live
    /// exit.
    /// </summary>
    private void OnLicenseValidationChecked(LicenseValidationCheckResult lobj)
    {
      if (!lobj.IsValid)
      {
        ForceLiveExit();
      }
    }
    /// <summary>
    /// Matches a DDR to the open input-config column by name. This comparison is case-sensitive,
    /// unlike the column-id checks that ignore case.
    /// </summary>
    private bool IsDdrForInputConfigColumn(Components.UI.DDR.DDR rdd)
    {
      return rdd.Name.Equals(InputConfigPanel.Column.Id);
    }
    /// <summary>
    /// Only rows that have an output index and whose index counts as independent push their current
    /// video source into the tee configuration.
    /// </summary>
    private void UpdateTeeConfigFromOutputs()
    {
      var independentIelds = this.OutputConfigPanel.Rows.Where(x => x.OutputIndex.HasValue).ToArray();
      foreach (var x in independentIelds)
      {
        if (Components.UI.VideoControls.Interfaces.Constants.IsOutputIndependent(x.OutputIndex.Value))
        {
          m_TeeConfig.SetOutputSource(x.OutputIndex.Value, this.OutputConfigPanel.GetVideoSource(x));
        }
      }
    }
    /// <summary>
    /// Each output row with an index is applied to every OpenGL preview, so the cost is rows ×
    /// previews.
    /// </summary>
    private void ProcessOutputsForPreviews()
    {
      foreach (OutputConfigRow cr in this.OutputConfigPanel.Rows)
      {
        if (cr.OutputIndex.HasValue)
        {
          foreach (OpenGLPreview prev in m_PreviewRECTS)
          {
            ProcessOutputsForOpenGlPreview(cr, prev);
          }
        }
      }
    }
    /// <summary>
    /// Row i maps to the mixer output named "output{i+1}". For example, row 0 uses "output1". A
    /// negative physical index means no such output exists, and that row is skipped.
    /// </summary>
    private void InitializeIsoMonitorAudioOutputs()
    {
      // Set the audio routing for the Preview
      int i = 0;
      for (; i < this.OutputConfigPanel.Rows.Count(); i++)
      {
        string pn = "output" + (i + 1).ToString();
        int outIndeyPhysical = this.m_AudioMixer.GetPhysicalOutputIndex(pn);
        if (outIndeyPhysical >= 0)
        {
          IsoMonitorLayout.InitializeAudioOutput(i, outIndeyPhysical);
        }
      }
    }
    /// <summary>
    /// When the DWM manager setting is "true", waits 2 s before exiting. A follow-up process is
    /// launched only when a path is set. The launcher thread is a foreground thread, so the runtime
    /// keeps the process alive until the launch finishes. Any exception is swallowed.
    /// </summary>
    private void ExitAndLaunchProcess()
    {
      if (FrameWork.Versions.CLR.Access.Setting("/dwm_manager/is_enabled") == "true")
        System.Threading.Thread.Sleep(2000);

      ExitFromLauncher();

      try
      {
        if (m_ProcessToLaunchOnExit != null)
        {
          System.Threading.Thread t = new System.Threading.Thread(RunProcessOnExit)
          {
            IsBackground = false,
            Name = "LiveTab Exit Thread"
          };
          t.Start();
        }
      }
      catch { }
    }

    /// <summary>
    /// Waits 2.5 s, then starts the process outside the current job object. CreateProcess with
    /// CREATE_BREAKAWAY_FROM_JOB fails when the job forbids breakaway, so a second attempt runs
    /// with no flags. Exceptions are ignored.
    /// </summary>
    private void RunProcessOnExit()
    {
      try
      {
        Thread.Sleep(2500);  // pull back from exiting TC junk thread
        NativeProcess.PROCESS_INFORMATION proc = new NativeProcess.PROCESS_INFORMATION();
        NativeProcess.STARTUPINFOEX si = new NativeProcess.STARTUPINFOEX();

        if (!NativeProcess.CreateProcess(
          m_ProcessToLaunchOnExit,
          m_ExitProcessArgs,
          IntPtr.Zero,
          IntPtr.Zero,
          false,
          NativeProcess.CreationFlags.CREATE_BREAKAWAY_FROM_JOB,
          IntPtr.Zero, null,
          ref si, ref proc))
        {
          NativeProcess.CreateProcess(
                 m_ProcessToLaunchOnExit,
                 m_ExitProcessArgs,
                 IntPtr.Zero,
                 IntPtr.Zero,
                 false,
                 0,
                 IntPtr.Zero, null,
                 ref si, ref proc);
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Only the first external-input controller is asked to refresh its source list, and only when
    /// the list exists and is not empty.
    /// </summary>
    private void OnRefreshExtInputSources(object source, Components.UI.Shortcuts.ShortcutEventArgs args)
    {
      if (this.m_ExtInputVideoSourceControllerList != null && this.m_ExtInputVideoSourceControllerList.Count > 0)
      {
        this.m_ExtInputVideoSourceControllerList[0].RefreshSourceList(Components.UI.Ext.RefreshReqComingFrom.IxteZo);
      }
    }
  }
}
