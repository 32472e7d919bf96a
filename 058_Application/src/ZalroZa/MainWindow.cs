/*
 * Handles the main window's user events: committing typed paths and names, starting and stopping
 * recording for one input or all inputs, opening the configuration popup and an external IO
 * configurator, window startup and shutdown, and hiding the mouse and overlay controls when idle.
 * Record requests go to SmartDriveMonitor, and the IsRecordingChanged callback keeps a running
 * count of recording sources and adjusts quality per recorder, so changes made elsewhere also show
 * in the UI. OnLoaded hooks the window procedure, sets up meters and starts a shortcut-state
 * thread. OnClosing removes that hook and saves settings through OnSaveForExit. Several handlers
 * read button Tag values: a numeric receiver index, or the strings "Record" and "Grab".
 */
using API;
using Application.ZalroZa;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Ext;
using Components.UI.Ext.Controls;
using Components.UI.RemoteCapture;
using Components.UI.RemoteCapture.Workspaces;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.VideoControls;
using FrameWork.Data.CLR;
using FrameWork.Win32Utilities;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Video;
using Framework.UI.Video.AlphaCompose;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using Key = System.Windows.Input.Key;
using Cursor = System.Windows.Input.Cursor;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;
using Popup = System.Windows.Controls.Primitives.Popup;
using Point = System.Windows.Point;
using WebBrowserUtil = Components.UI.WebBrowser;

namespace ZalroZa
{
    using Utilities = FrameWork.Win32Utilities.Utilities;
    using NativeMethods = Components.UI.RemoteCapture.NativeMethods;

  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : RemoteCaptureWindow
  {
    #region Event Handlers

    #region Text change commit handlers

    /// <summary>
    /// Commits a typed folder path on Enter only when that directory exists. Otherwise, or on
    /// Escape, the box is reloaded from the bound source, so a path to no folder never reaches the
    /// view model.
    /// </summary>
    private void OnGrabPathPreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (!(sender is TextBox filenameTextBox)) return;
      // Without a binding on Text there is nothing to commit or roll back, so the key is ignored.
      if (!(BindingOperations.GetBindingExpression(filenameTextBox, TextBox.TextProperty) is BindingExpression bexp)) return;

      if (e.Key == Key.Enter)
      {
        var folderPath = filenameTextBox.Text;
        // An empty path stays in the box as typed; it is neither committed nor rolled back.
        if (string.IsNullOrEmpty(folderPath)) return;
        // Any exception from the existence check or the binding update abandons the commit and
        // leaves the text as typed.
        try
        {
          if (Directory.Exists(folderPath))
          {
            bexp.UpdateSource();
          }
          else
          {
            // A path naming no existing folder, such as a mistyped one, is replaced by the view
            // model's current value.
            bexp.UpdateTarget();
          }
        }
        catch
        {
          return;
        }
      }

      // Escape discards the edit by reading the value back from the source.
      if (e.Key == Key.Escape)
      {
        bexp.UpdateTarget();
      }
    }

    #endregion

    #region Toggle Record button

    /// <summary>
    /// OnRecordToggleClicked
    ///   1. Handles the record toggle button state
    ///   2. To be used when the button is pressed by the user
    /// </summary>
    /// <param name="sender">ToggleButton</param>
    /// <param name="e">RoutedEventArgs</param>
    /// <remarks>
    /// This event handler only gets triggered by a user clicking the button. If the UI is updated
    /// by a change in NDI Record status, that DOES NOT trigger this event.
    /// </remarks>
    private void OnRecordToggleClicked(object sender, RoutedEventArgs e)
    {
      if (!(sender is ToggleButton button)) return;
      // The button's Tag holds the receiver index as text, e.g. "2" selects entry 2 of
      // m_App.NDIRecorderList.
      int ndiReceiverIndex = int.Parse(button.Tag.ToString());
      // IsChecked already holds the state after the click, so true means the user asked to start.
      bool? newIsChecked = button.IsChecked;
      // A start or stop is only requested when the recorder model exists and its record path is
      // not empty.
      if ((m_App.NDIRecorderList[ndiReceiverIndex].NDIRecordModel != null) && (m_App.NDIRecorderList[ndiReceiverIndex].NDIRecordModel.RecordPath != string.Empty))
      {
        // A null (indeterminate) state counts as a start request.
        if (newIsChecked.GetValueOrDefault(true))
        {
          SmartDriveMonitor.Instance.StartRecording(ndiReceiverIndex);
        }
        else
        {
          SmartDriveMonitor.Instance.StopRecording(ndiReceiverIndex);
        }
      }
      else
      {
        // With no record path set, the warning dialog is shown. A true or null result opens the
        // configuration popup so the user can set a path.
        if (ShowRecordPathNotSetWarningDialog(ndiReceiverIndex) ?? true)
        {
          Configuration_panel_popup.IsOpen = true;
        }
        // The toggle is forced back to unchecked, because no recording was started.
        button.IsChecked = false;
      }

      // If recording has started, hide up the record toggle buttons
      int switcherIndex = ndiReceiverIndex;
      // The receiver index is reused as the preview window index. The bounds check skips the
      // storyboard step for indexes that have no preview.
      if ((switcherIndex >= 0) && (switcherIndex < m_App.InputPreviewWindows.Count))
      {
        var previewWin = m_App.InputPreviewWindows[switcherIndex] as InputVideoPreview;
        if (previewWin != null)
        {
          if (previewWin.NDIRecorderConfig != null && previewWin.NDIRecorderConfig.NDIRecordModel.CanRecord)
          {
            // Runs the record-button storyboards with true when this preview's recorder can
            // record. OnMouseTimerTick calls them with false after five seconds of idle time.
            previewWin.ToggleRecordMouseStoryboards(true);
          }
        }
      }
    }

    #endregion


    /// <summary>
    /// OnStartStopRecordingClicked
    /// This click handler is to be used for the ALL recorder toggle button
    /// </summary>
    /// <param name="sender">Button</param>
    /// <param name="e">RouteEventArgs</param>
    private void OnStartStopRecordingClicked(object sender, RoutedEventArgs e)
    {
      if (!(sender is Button button)) return;
      // A Tag of "Record" starts recording and any other Tag value stops it. -1 is passed in place
      // of a receiver index.
      if (button.Tag.ToString() == "Record")
      {
        SmartDriveMonitor.Instance.StartRecording(-1);
      }
      else
      {
        SmartDriveMonitor.Instance.StopRecording(-1);
      }

      // If recording has started, hide up the record toggle buttons
      foreach (var previewWin in m_App.InputPreviewWindows)
      {
        // Only visible previews whose recorder can record get the storyboard call.
        if ((previewWin != null) && previewWin.IsVisible)
        {
          var view = previewWin as InputVideoPreview;
          if (view != null)
          {
            if (view.NDIRecorderConfig != null && view.NDIRecorderConfig.NDIRecordModel.CanRecord)
            {
              view.ToggleRecordMouseStoryboards(true);
            }
          }
        }
      }
    }



    /// <summary>
    /// OnNDIRecorder_IsRecordingChanged
    ///   This change event is triggered by an ndi receiver beginning / ending to record to disk
    /// </summary>
    /// <param name="sender">The NDI receiver object</param>
    /// <param name="e">EventArgs</param>
    private void OnNDIRecorder_IsRecordingChanged(object sender, EventArgs e)
    {
      // Only NDIRecorderModel senders change the counter. Each transition to recording adds one
      // and each transition to stopped subtracts one, so two recorders starting and then one
      // stopping leaves 1.
      if (sender is NDIRecorderModel model)
      {
        if (model.IsRecording)
        {
          m_num_sources_recording++;
        }
        else
        {
          m_num_sources_recording--;
        }
        // Tells bindings that IsAnySourceRecording may have changed after the counter moved.
        NotifyPropertyChanged("IsAnySourceRecording");
      }

      // This event may not be getting triggered from only the UI,
      // so update the UI to reflect the change (whether recording turned on or off)
      for (int index = 0; index < m_App.NDIRecorderList.Count; index++)
      {
        NDIRecorderModel recorder = m_App.NDIRecorderList[index].NDIRecordModel;
        if (sender == recorder)
        {
          AdjustQualityForRecordingState(index, recorder.IsRecording);
          break;
        }
      }
    }

    /// <summary>
    /// HideTaskBar
    ///   Hides the taskbar when the window is on the primary screen and hiding is requested,
    ///   otherwise shows it.
    /// </summary>
    /// <param name="hide">bool</param>
    public void HideTaskBar(bool? hide)
    {
      // Screen.FromRectangle returns the screen holding the largest part of the window's bounds,
      // so the test is on the screen the window mostly covers, which need not be the primary one.
      var primaryScreen = System.Windows.Forms.Screen.FromRectangle(new Rectangle((int)Left, (int)Top, (int)Width, (int)Height));
      // A null argument counts as a hide request. A window that is mostly on a non-primary screen
      // always shows the taskbar.
      if (primaryScreen.Primary && (hide ?? true))
      {
        Taskbar.Hide();
      }
      else
      {
        Taskbar.Show();
      }
    }

    private void OnBrowseMediaClicked(object sender, ComboActionEventArgs e)
    {
      // Only the Browse combo action opens the media browser.
      if (e.Action != Components.UI.Ext.ComboAction.Browse) return;

      if (!(sender is ExtSourcesMenu sourceTab)) return;
      if (!(sourceTab.DataContext is ExternalInputSourceController vm)) return;

      // m_MediaBrowser acts as a reentrancy guard: while a browser is open, further Browse clicks
      // return at once. It is cleared on every path after Show returns.
      if (m_MediaBrowser != null) return;

      m_MediaBrowser = new MediaBrowser(this)
      {
        AllowMultiple = false,
        Clips = true,
        Stills = true,
        Audio = true,
        WebSites = m_App.SupportsHtmlSources
      };

      // The browser must return true and hold at least one selection. Only the first selected item
      // is used, since AllowMultiple is false.
      if (m_MediaBrowser.Show() && m_MediaBrowser.SelectedClips.Count > 0)
      {
        string mediaName = m_MediaBrowser.SelectedClips[0] as string;
        if (vm.ExtInputVM.ExtInSourceList == null)
        {
          m_MediaBrowser = null;
          return;
        }

        // check if is url 
        if (WebBrowserUtil.Utilities.IsValidUrl(mediaName))
        {
          vm.AddOrUpdateHtmlSource(mediaName);
        }
        else
        {
          ShortcutEventArgs args = new ShortcutEventArgs();
          args.Value = mediaName;
          // The shortcut name uses the one-based input number: SwitcherIn 0 fills
          // InputPrefixFormat with 1, and "_add_media" is appended.
          string shortcutToFire = string.Format(ShortcutManager.InputPrefixFormat, vm.SwitcherIn + 1) + "_add_media";
          Shortcuts.GetShortcuts().TriggerShortcut(shortcutToFire, args);
        }

      }

      m_MediaBrowser = null;
    }

    /// <summary>
    /// Launches the external IO configurator, only one at a time. It raises the configurator's
    /// window topmost and posts a restart notice when the configurator exits with code 1.
    /// </summary>
    private void OnOpenConnectorConfigPanelClicked(object sender, RoutedEventArgs e)
    {
      // Declared outside the try so the catch can log the path that failed.
      var configurationFileName = string.Empty;

      try
      {
        // While a configurator launched from here is still running, further clicks do nothing.
        if (m_IsConnectorConfigPanelOpen == true)
        {
          return;
        }

        Process sourceManager = null;

        // The card flag chooses which configurator executable runs. Only the first variant is
        // given a command-line argument.
        if (m_App.HasDeltacast12GCard)
        {
          var configuratorName = "NC2 IO Configurator\\NC2 IO Configurator.exe";
          // The executable path is the ProgramFiles environment variable followed by a fixed
          // subfolder and the configurator's relative path.
          configurationFileName = System.IO.Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles") + "\\Selroto\\Selroto NC2 IO\\AddOns\\",
              configuratorName);
          sourceManager = Process.Start(configurationFileName, $"-Deltacast12G");
        }
        else
        {
          var configuratorName = "NC1 IO Configurator\\NC1 IO Configurator.exe";
          configurationFileName = System.IO.Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles") + "\\Selroto\\Selroto NC1 IO\\AddOns\\",
              configuratorName);
          sourceManager = Process.Start(configurationFileName);
        }

        // Process.Start can return null when no new process starts. In that case the open flag
        // stays false.
        if (sourceManager == null) return;

        m_IsConnectorConfigPanelOpen = true;

        var wih = new WindowInteropHelper(this);

        var appDesktopHandle = wih.Handle;

        // Waiting for the configurator runs on a pool thread, so WaitForExit does not block the
        // UI.
        Task.Run(() =>
        {
          if (sourceManager != null)
          {
            var processHandle = sourceManager.MainWindowHandle;
            int maxTimeToWaitMs = 1000;
            int timeWaited = 0;

            // Polls every 10 ms for up to 1000 ms, about 100 checks at most, until the process
            // reports a main window handle.
            while (processHandle == IntPtr.Zero && timeWaited < maxTimeToWaitMs)
            {
              Thread.Sleep(10);
              timeWaited += 10;
              processHandle = sourceManager.MainWindowHandle;
            }

            WindowManager.SetWindowTopmost(processHandle);
            sourceManager.WaitForExit();
            // The open flag is cleared only after the configurator exits, which lets the button
            // launch it again.
            m_IsConnectorConfigPanelOpen = false;

            // Exit code 1 leads to a high-priority, collapsed, non-temporary notice asking for a
            // restart.
            if (sourceManager.ExitCode == 1)
            {
              var rebootPriorityLevel = PriorityLevel.High; // we want to stay on screen a little longer
              bool expand = false;
              bool temporary = false;
              NotificationSystem.Instance.AddMessage("For IO Configuration to apply, please restart the application.", rebootPriorityLevel, expand, temporary);
            }
          }
        });
      }
      catch
      {
        // Any failure to start the configurator is only logged. The open flag was not set, so the
        // user can click again.
        Utilities.FrameworkDebugOutput("Couldn't resolve the path for the Configurator app", "WPF");
        Utilities.FrameworkDebugOutput("Configurator app path: " + configurationFileName, "WPF");
      }
    }

    /// <summary>
    /// Binds the shared configuration popup to the preview it opened for. It resolves the preview's
    /// switcher number, loads that channel's routing mask, sets the data context, and chooses which
    /// tabs are shown and selected.
    /// </summary>
    private void OnConfigPanelPopupOpened(object sender, EventArgs e)
    {
      if (!(sender is Popup popup)) return;
      if (!(popup.PlacementTarget is PreviewWindow preview))
      {
        // This is for the JOIN popup, which doesn't have a placement target, so we set the tag's value instead.
        preview = popup.Tag as PreviewWindow;
      }
      // Without a preview, a string Tag and a non-negative switcher number, the handler stops here
      // and the popup keeps its earlier setup.
      if (preview == null) return;
      string tag = preview.Tag as string;
      if (string.IsNullOrEmpty(tag)) return;
      int windowNum = preview.GetSwitcherPreviewNum(tag);
      if (windowNum < 0) return;

      ChannelNum = windowNum;

      if (_isRoutingEnabled)
      {
        // Masks-changed events are switched off while the stored mask is assigned, so loading a
        // channel's mask does not raise a change back. They are switched on again right after.
        AudioRoutingPane.AllowMasksChangedEvent = false;
        RoutingMask = _routingMasks[windowNum];
        AudioRoutingPane.AllowMasksChangedEvent = true;
      }

      SetupConfigPopupDataContext(popup, windowNum);

      // Waveform and vectorscope previews open on the color balance tab.
      if (preview is WaveformVectorscopeControl)
      {
        ColorBalanceTab.IsSelected = true;
      }

      if (m_App.SupportsSmpte2110)
      {
        // With SMPTE 2110 support, the input settings tab shows for channels below NumNdiOutputs
        // and the output settings tab for channels at or above NumExtOutputs. Both tabs are
        // visible where those ranges overlap.
        InputSettingsTab.Visibility = (windowNum >= 0 && windowNum < ZalroZaApp.NumNdiOutputs) ? Visibility.Visible : Visibility.Collapsed;
        OutputSettingsTab.Visibility = (windowNum >= ZalroZaApp.NumExtOutputs) ? Visibility.Visible : Visibility.Collapsed;

        //this will trigger the tab for seeing the widgets if the selected tab is NOT the color balance. 
        if (!ColorBalanceTab.IsSelected)
        {
          // Unless color balance is selected, one settings tab is preselected: input for channels
          // below NumNdiOutputs, output for the rest.
          if (windowNum >= 0 && windowNum < ZalroZaApp.NumNdiOutputs)
          {
            InputSettingsTab.IsSelected = true;
          }
          else
          {
            OutputSettingsTab.IsSelected = true;
          }

        }
      }

      if (SupportsFlowicsAsOverlay)
      {
        var enabled = false;

        // Overlay entries come after the physical inputs in AlphaComposeConfiguration.Inputs, so
        // channel 1 with 4 physical inputs maps to entry 5. The count check keeps the index inside
        // the list.
        if (AlphaComposeConfiguration.Inputs.Count > windowNum + m_App.SwitcherInputSettings.PhysicalInputs.Count)
        {
          var overlays = AlphaComposeConfiguration.Inputs[windowNum + m_App.SwitcherInputSettings.PhysicalInputs.Count];
          if (overlays != null)
          {
            enabled = overlays.Enabled;
          }
        }

        // The button label follows the overlay's current Enabled state. A missing or null entry
        // counts as disabled.
        AddOverlayBtn.Content = enabled ? Strings.RemoveOverlay : Strings.AddOverlay;
      }
    }

    /// <summary>
    /// Clears the popup's data context on close, so it no longer refers to the last channel's view
    /// model until it is opened again.
    /// </summary>
    private void OnConfigPanelPopupClosed(object sender, EventArgs e)
    {
      if (!(sender is Popup popup)) return;
      var dc = popup.DataContext;
      if (popup.DataContext != null)
      {
        popup.DataContext = null;
      }
    }

    private void OnSetupButtonToggled(object sender, RoutedEventArgs e)
    {
      if (!(sender is ToggleButton btn)) return;
      // Only a checked or unchecked button is bound to the configuration popup; an indeterminate
      // one is ignored.
      if (!btn.IsChecked.HasValue) return;
      UiUtils.BindPopupToToggleButton(btn, Configuration_panel_popup);
    }

    private void OnClosePopupClicked(object sender, RoutedEventArgs e)
    {
      // Does nothing unless PopupHelper reports an open popup. Otherwise it closes the popup that
      // contains the clicked element.
      if (!PopupHelper.IsPopupOpened) return;
      UiUtils.CloseParentPopup(sender as DependencyObject);
    }

    /// <summary>
    /// See if the key pressed by the user was ENTER, and if so, apply the change if it is valid,
    /// otherwise keep the binding intact. ESCAPE rolls back to the view model's value.
    /// </summary>
    /// <param name="sender">TextBox</param>
    /// <param name="e">KeyEventArgs</param>
    private void DisplayNameEditModeKeyPress(object sender, KeyEventArgs e)
    {
      if (!(sender is TextBox textBox)) return;

      // The Tag marks special boxes. A null or empty Tag means an ordinary name box.
      string textBoxUsageTag = textBox.Tag != null ? textBox.Tag.ToString() : string.Empty;
      ExtInputConfigViewModel extInputVM = textBox.DataContext as ExtInputConfigViewModel;

      // Get the BindingExpression so we can force an update of the view model
      if (!(BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty) is BindingExpression bexp)) return;
      if (e.Key == Key.Enter)
      {
        var valid = ValidateInputPreviewNames(textBox);
        // For tagged boxes the name validation result is replaced: the tags "Record" and "Grab"
        // count as valid and any other tag as invalid.
        if (!string.IsNullOrEmpty(textBoxUsageTag))
        {
          valid = (textBoxUsageTag == "Record" || textBoxUsageTag == "Grab");
        }
        // Empty text is never committed; it rolls back to the source value.
        if (valid && !string.IsNullOrEmpty(textBox.Text))
        {
          bexp.UpdateSource();
        }
        else
        {
          bexp.UpdateTarget();
        }

        // Record boxes call SetNetworkOutputRecordPath with their view model after either outcome.
        // That view model is null when the DataContext is not an ExtInputConfigViewModel.
        if (!string.IsNullOrEmpty(textBoxUsageTag) && textBoxUsageTag == "Record")
        {
          SetNetworkOutputRecordPath(extInputVM);
        }

        // Clearing keyboard focus ends editing after Enter, whether the value was committed or
        // rolled back.
        Keyboard.ClearFocus();
      }
      else if (e.Key == Key.Escape)
      {
        bexp.UpdateTarget();
      }
    }

    /// <summary>
    /// If the control that looses focus is the custom name box, rollback (or sync with the view model)
    /// the value we have if it's not valid. Apply the name if it's valid
    /// </summary>
    /// <param name="e">Event arguments</param>
    /// <param name="sender">TeldeFenWindow's caption bar (text box)</param>
    private void DisplayNameEditModeLostFocus(object sender, RoutedEventArgs e)
    {
      if (!(sender is TextBox textBox)) return;
      // Unlike the Enter path, tags do not override validation here, so a Record or Grab box must
      // still pass ValidateInputPreviewNames.
      var valid = ValidateInputPreviewNames(textBox);
      ExtInputConfigViewModel extInputVM = textBox.DataContext as ExtInputConfigViewModel;

      // Get the BindingExpression so we can force an update of the view model
      if (!(BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty) is BindingExpression bexp)) return;
      if (valid && !string.IsNullOrEmpty(textBox.Text))
      {
        bexp.UpdateSource();
        // Focus is cleared only after a valid commit.
        Keyboard.ClearFocus();
      }
      else
      {
        bexp.UpdateTarget();
      }

      // Record boxes refresh the record path whether the edit was committed or rolled back.
      if ((textBox.Tag != null) && (textBox.Tag.ToString() == "Record"))
      {
        SetNetworkOutputRecordPath(extInputVM);
      }
    }


    private void OnMainWindowInitialized(object sender, EventArgs e)
    {
      // Initializes the shortcut manager, if one exists, when the window is initialized.
      m_shortcutManager?.Initialize();
    }

    private void OnLoaded(object sender, EventArgs e)
    {
      // In the designer none of the runtime setup runs.
      if (DesignerProperties.GetIsInDesignMode(this))
      {
        return;
      }

      if (m_ExternalInputViewModels != null)
      {
        if (m_ExternalInputViewModels.Count > 0)
        {
          // Only the first external input controller refreshes its source list at load, marked as
          // coming from app load.
          m_ExternalInputViewModels[0].ExtInputVideoSourceController?.RefreshSourceList(RefreshReqComingFrom.AppLoaded);
        }
      }

      //notification.
      DateTime dateTime = DateTime.Now;
      NotificationSystem.Instance.ProductName = m_App.ProductName;
      if (!string.IsNullOrEmpty(m_App.Branding))
      {
        NotificationSystem.Instance.Branding = m_App.Branding;
      }

      // Boot timing starts from the timestamp taken above. A null version id is passed as an empty
      // string.
      NotificationSystem.Instance.StartBootTimer(dateTime, m_App.VerboseName, m_App.VersionID ?? "", m_App.NDIVersion, m_App.Branding);

      // The hook needs the window's handle, which exists once the window has loaded. OnClosing
      // removes this same hook instance.
      var source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
      m_hwndSourceHook = new HwndSourceHook(WndProc);

      if (source != null) source.AddHook(m_hwndSourceHook);

      // Now, set up Vu Meters
      m_WpfWindowHwnd = new WindowInteropHelper(this).Handle;
      // A warning dialog is shown when desktop composition is off.
      if (!NativeMethods.DwmIsCompositionEnabled())
      {
        ShowAeroWarningDialog();
      }

      // Meters are set up before the window handle is given to m_SwitcherDisplaySettings.
      // OnSaveForExit later resets that handle to 0.
      SetupSwitcherVuXML();
      if (m_SwitcherDisplaySettings != null)
      {
        m_SwitcherDisplaySettings.HwndToUse = m_WpfWindowHwnd.ToInt64();
      }
      // Window mode follows the session's dev_mode attribute. Only the exact value "on" turns it
      // on.
      SetWindowMode(SessionHandler.GetSessionHandler().GetAttribute("dev_mode") == "on");

      Task.Run(() => FileList.AttachToShortcut());
      // Shortcut states are processed on a named background thread, which does not keep the
      // process alive at exit.
      new Thread(ShortcutStatesProcessor)
      {
        Name = "Modules.UI.ShortcutStatesProcessor",
        Priority = ThreadPriority.Normal,
        IsBackground = true,
      }.Start();

      // The second window opens only when app desktop mode is on and a second monitor is known. It
      // is moved to cover that monitor's bounds, then maximized and brought to the foreground.
      if (m_App.EnableAppDesktop && _secondMonitor != null)
      {
        _window2 = new Window2(this, m_App.EnableAppDesktop);
        _window2.Show();
        var handle = new WindowInteropHelper(_window2).Handle;
        WinUser.MoveWindow(handle, _secondMonitor.Bounds.X, _secondMonitor.Bounds.Y, _secondMonitor.Bounds.Width, _secondMonitor.Bounds.Height, true);
        WinUser.ShowWindow(handle, WinUser.SW_SHOWMAXIMIZED);
        WinUser.SetForegroundWindow(handle);
      }

      if (m_App.EnableAppReturn)
      {
        var attribute = SessionHandler.GetSessionHandler().GetAttribute("Channel", "AppReturn");
        if (!string.IsNullOrEmpty(attribute))
        {
          // The saved AppReturn channel is parsed as an integer and also used as the combo box
          // index. Channel 0 needs no server update; any other channel updates the servers from 0
          // to the saved channel.
          AppReturnChannel = int.Parse(attribute);
          SourceComboAppReturn.SelectedIndex = AppReturnChannel;
          if (AppReturnChannel != 0)
          {
            UpdateAppReturnServers(0, AppReturnChannel);
          }
        }
      }
    }

    /// <summary>
    /// This is bound to the PopupMenu ExtSourcesMenu, used for RefreshSourceList.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnSourcesDropDownOpened(object sender, EventArgs e)
    {
      if (!(sender is ExtSourcesMenu sourceTab)) return;
      if (!(sourceTab.DataContext is ExternalInputSourceController vm)) return;
      // Refreshes the list each time the sources menu opens, so it shows current sources.
      vm?.RefreshSourceList();
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      // Every size change asks for a refresh deferred by 100.
      DeferRefresh(100);
    }

    private void OnCanExecuteSystemCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      // System commands routed to this handler are always allowed.
      e.CanExecute = true;
    }

    private void OnExecutedCloseCommand(object sender, ExecutedRoutedEventArgs e)
    {
      SystemCommands.CloseWindow(this);
    }

    #region Multicast Join 

    private void JoinPortTextBox_LostFocus(object sender, RoutedEventArgs e)
    {
    }

    private void CommandBinding_CanExecuteJoin(object sender, CanExecuteRoutedEventArgs e)
    {
      // The Join command is always reported as unavailable. The query is marked handled so no
      // other handler changes the result.
      e.CanExecute = false;
      e.Handled = true;
    }

    #endregion

    #region Internal Utility Methods

    private void OnMinimizeButtonClicked(object sender, RoutedEventArgs e)
    {
      if (!(sender is Button btn)) return;

      // Walks up the parent chain from the window handle, so the window that is minimized is the
      // outermost ancestor.
      var ncHandle = m_WpfWindowHwnd;
      IntPtr parentHandle = IntPtr.Zero;
      while ((parentHandle = NativeMethods.GetParent(ncHandle)) != IntPtr.Zero)
      {
        ncHandle = parentHandle;
      }

      if (ncHandle != IntPtr.Zero)
      {
        NativeMethods.ShowWindow(ncHandle, NativeMethods.ShowWindowEnum.Minimize);
      }

      // In app desktop mode, minimizing also shows the taskbar again.
      if (ncHandle != IntPtr.Zero && m_App.EnableAppDesktop)
      {
        HideTaskBar(false);
      }
    }

    #endregion

    private void OnClosing(object sender, CancelEventArgs e)
    {
      // _exitRequested is set before any teardown starts.
      _exitRequested = true;

      if (_window2 != null)
      {
        // The second window's exit flag and timer teardown run under _appDesktopLock, which orders
        // them against other code holding that lock.
        lock (_appDesktopLock)
        {
          _window2.ExitingApplication = true;
          _window2.DestroyTimer();
        }
      }

      // Removes the same hook instance that OnLoaded added.
      var source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
      if (m_hwndSourceHook != null && source != null)
      {
        source.RemoveHook(m_hwndSourceHook);
      }

      if (_isRoutingEnabled)
      {
        SaveRoutingMasks();
      }

      // Settings are saved directly here, with the session handler passed as the sender.
      OnSaveForExit(SessionHandler.GetSessionHandler(), EventArgs.Empty);

      // The taskbar is shown again so it is not left hidden after exit.
      HideTaskBar(false);


      m_App.Controllers.Launcher.Closing();


      // With the hardware flags checked here, a close that was not cancelled ends in ForceExit. A
      // cancelled close clears m_ProcessToLaunchOnExit instead.
      if (m_App.SupportsSmpte2110 ||
        m_App.HasMatroxLE4Card ||
        m_App.HasMatroxLE5Card)
      {
        if (e.Cancel != true)
        {
          ForceExit();
        }
        else
        {
          m_ProcessToLaunchOnExit = null;
        }
      }
    }

    private void OnMainWindowDeactivated(object sender, EventArgs e)
    {
      // Deactivation always shows the taskbar. Activation hides it only when the window is mostly
      // on the primary screen (see HideTaskBar).
      HideTaskBar(false);
    }

    private void OnMainWindowActivated(object sender, EventArgs e)
    {
      HideTaskBar(true);
    }

    /// <summary>
    /// OnSaveForExit
    ///   Called while the main window is closing. Clears the VU meter windows and saves
    ///   the sources, latencies, folders, workspaces and settings for the next session.
    /// </summary>
    /// <param name="sender">SessionHandler</param>
    /// <param name="e">EventArgs</param>
    private void OnSaveForExit(object sender, EventArgs e)
    {

      //reset vu meters.
      if (m_SwitcherDisplaySettings != null)
      {
        // VU meter windows are cleared and the window handle reset to 0 before the settings object
        // is dropped.
        ClearWindows();
        m_SwitcherDisplaySettings.HwndToUse = 0;
        m_SwitcherDisplaySettings = null;

      }

      // For each video controller, media and HTML sources are serialized and its delay is stored
      // in a numbered section, e.g. VideoLatencySetting_0 for the first controller.
      for (int videoIndex = 0; videoIndex < m_App.ExtInputVideoSourceControllerList.Count; videoIndex++)
      {
        m_App.ExtInputVideoSourceControllerList[videoIndex].SerializeMediaSources();
        m_App.ExtInputVideoSourceControllerList[videoIndex].SerializeHtmlSources();

        string roSourceLatencySections = "VideoLatencySetting_" + videoIndex.ToString();
        SessionHandler.GetSessionHandler().SetAttribute("Delay", m_App.ExtInputVideoSourceControllerList[videoIndex].VideoDelay.ToString(), roSourceLatencySections, true);
      }

      for (int audioIndex = 0; audioIndex < m_App.ExtInputAudioSourceControllerList.Count; audioIndex++)
      {
        // Audio delays use AudioLatencySetting_ sections numbered the same way.
        string roSourceLatencySections = "AudioLatencySetting_" + audioIndex.ToString();
        SessionHandler.GetSessionHandler().SetAttribute("Delay", m_App.ExtInputAudioSourceControllerList[audioIndex].AudioDelay.ToString(), roSourceLatencySections, true);
      }

      // Save all of the Settings to the settings file for future use
      SerializePreviewWindowSettings();

      if (InputsContainer != null)
      {
        if (InputsContainer.Content != null)
        {
          // Save the primary monitor's selected workspace
          SerializedSettings.PrimaryMonitorWorkspace = m_PrimaryMonitorButtons.FindIndex(v => v.IsChecked.GetValueOrDefault());
        }
      }

      if (m_VgaScreen != null)
      {
        if (m_VgaScreen.Workspace != null)
        {
          // Save the secondary monitor's selected workspace
          SerializedSettings.SecondaryMonitorWorkspace = m_VgaWorkspaces.FindIndex(w => (w == m_VgaScreen.Workspace));
        }
      }

      for (int i = 0; i < ExternalInputViewModels.Count; i++)
      {
        string GrabInputSectionString = "GrabInput_" + i.ToString();
        string RecordPathInputSectionString = "RecordPathInput_" + i.ToString();
        string GrabFileNameInputSectionString = "GrabFileNameInput_" + i.ToString();
        string RecordFileNameInputSectionString = "RecordFileNameInput_" + i.ToString();

        // For each input, the grab and record folders and file names go to numbered sections. Only
        // the last write for the input passes true, the same flag the latency writes use.
        SessionHandler.GetSessionHandler().SetAttribute("Path", ExternalInputViewModels[i].GrabFolder, GrabInputSectionString, false);
        SessionHandler.GetSessionHandler().SetAttribute("Path", ExternalInputViewModels[i].RecordFolder, RecordPathInputSectionString, false);
        SessionHandler.GetSessionHandler().SetAttribute("Name", ExternalInputViewModels[i].GrabFileName, GrabFileNameInputSectionString, false);
        SessionHandler.GetSessionHandler().SetAttribute("Name", ExternalInputViewModels[i].RecordFileName, RecordFileNameInputSectionString, true);
      }

      // An empty folder leaves the value already in SerializedSettings unchanged.
      if (!string.IsNullOrEmpty(m_RecordFolder))
      {
        SerializedSettings.RecordFolder = m_RecordFolder;
      }

      if (!string.IsNullOrEmpty(m_GrabFolder))
      {
        SerializedSettings.GrabFolder = m_GrabFolder;
      }

      SerializedSettings.CanShareRecFolders = m_ShareLocalRecorderFolders;

      // Now serialize to the settings file
      SerializedSettings.Save();
    }


    /// <summary>
    /// Closes the help dialog and sets the toggle button on the main window to
    /// be unchecked.
    /// </summary>
    /// <param name="sender">Button object on the help workspace</param>
    /// <param name="e">Routed Event Args</param>
    private void OnHelpDialogCloseClicked(object sender, RoutedEventArgs e)
    {
      Help_toggle.IsChecked = false;
    }

    /// <summary>
    /// Event handler for the ZennoNia Store
    /// </summary>
    /// <param name="sender">Button object on the help workspace</param>
    /// <param name="e">Routed Event Args</param>
    private void VisitZennoNiaStore(object sender, RoutedEventArgs e)
    {
      // The address is opened through the shell (UseShellExecute), so the system's default handler
      // opens it.
      Process.Start(new ProcessStartInfo() { FileName = "https://store.vendor.example", UseShellExecute = true });
    }

    /// <summary>
    /// Event handler for the help page
    /// </summary>
    /// <param name="sender">Button object on the help workspace</param>
    /// <param name="e">Routed Event Args</param>
    protected void VisitSupport(object sender, RoutedEventArgs e)
    {
      Process.Start(new ProcessStartInfo() { FileName = "http://support.vendor.example/help", UseShellExecute = true });
    }

    /// <summary>
    /// Event handler for the home page
    /// </summary>
    /// <param name="sender">Button object on the help workspace</param>
    /// <param name="e">Routed Event Args</param>
    private void VisitZennoNiaHomePage(object sender, RoutedEventArgs e)
    {
      Process.Start(new ProcessStartInfo() { FileName = "http://www.vendor.example/", UseShellExecute = true });
    }

    /// <summary>
    /// VisitNDIWebViewer - Launches the NDI viewer in web browser.
    /// </summary>
    /// <param name="sender">Button object on the settings workspace</param>
    /// <param name="e">Event Args</param>
    private void VisitNDIWebViewer(object sender, RoutedEventArgs e)
    {
      Process.Start(new ProcessStartInfo() { FileName = "http://localhost", UseShellExecute = true }); ;
    }

    /// <summary>
    /// ShowWebTools - shows this machine's web tools in the web browser.
    /// </summary>
    /// <param name="sender">Button object on the logging Workspace</param>
    /// <param name="e">Event Args</param>
    protected void ShowWebTools(object sender, EventArgs e)
    {
      // The address uses this machine's name as the host.
      Process.Start(new ProcessStartInfo() { FileName = string.Format("http://{0}", MachineInfo.MachineName), UseShellExecute = true }); ;
    }

    /// <summary>
    /// Event handler for the NDI.tv hyperlink
    /// </summary>
    /// <param name="sender">Button object on the help workspace</param>
    /// <param name="e">Routed Event Args</param>
    public void OnUrlClicked(object sender, RoutedEventArgs e)
    {
      Process.Start(new ProcessStartInfo() { FileName = "http://ndi.tv", UseShellExecute = true });
    }

    /// <summary>
    /// Occurs on every tick of the mouse timer.
    /// <para>
    /// Hides the user's mouse until the mouse is moved.
    /// </para>
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e">Event data.</param>
    protected void OnMouseTimerTick(object sender, EventArgs e)
    {
      // GetIdleTime gives the milliseconds since the last input. Past 2000 ms the cursor is
      // hidden, only in full-frame preview, and only once until OnPreviewMouseMove shows it again.
      var idleTimeInMs = NativeMethods.GetIdleTime();
      if (idleTimeInMs > 2000 && ShowFullFramePreview && !m_CursorHidden)
      {
        System.Windows.Forms.Cursor.Hide();
        m_CursorHidden = true;
      }

      // Past 5000 ms idle, every input preview runs its record, transport and overlay storyboards
      // with false.
      if (idleTimeInMs > 5000)
      {
        foreach (var previewWin in m_App.InputPreviewWindows)
        {
          var view = previewWin as InputVideoPreview;
          if (view != null)
          {
            view.ToggleRecordMouseStoryboards(false);
            view.ToggleTransportMouseStoryboards(false);
            view.ToggleOverlayMouseStoryboards(false);
          }
        }
      }
    }

    /// <summary>
    /// Applies pending overlay view sizes once each has been stable for 1500 ms. An entry stamped
    /// 1000 ms ago waits for a later tick; one stamped 1600 ms ago is applied and removed.
    /// </summary>
    protected void OnOverlayResDebounceTimerTick(object sender, EventArgs e)
    {
      var resDebounceMs = 1500;
      var nowMs = DateTimeOffset.Now.ToUnixTimeMilliseconds();

      // Loops over a snapshot of the keys so entries can be removed inside the loop. TryGetValue
      // skips keys that were removed in the meantime.
      foreach (var key in m_OverlayDebounceDict.Keys.ToList())
      {
        if (m_OverlayDebounceDict.TryGetValue(key, out var debounceInfo))
        {
          if (nowMs - debounceInfo.Time >= resDebounceMs)
          {
            // The last argument is true when the size is taller than it is wide, e.g. 1080 by
            // 1920.
            WebBrowserUtil.Utilities.SetViewSize(key, debounceInfo.Xres, debounceInfo.Yres, debounceInfo.Xres < debounceInfo.Yres);

            m_OverlayDebounceDict.TryRemove(key, out _);
          }
        }
      }

      // The timer stops once nothing is pending and stays stopped until other code starts it
      // again.
      if (m_OverlayDebounceDict.TryGetNonEnumeratedCount(out var count) && count == 0)
      {
        m_OverlayResDebouceTimer.Stop();
      }
    }

    /// <summary>
    /// Event handler for the preview window's mouse move event
    /// </summary>
    /// <param name="sender">Button object on the help workspace</param>
    /// <param name="e">Routed Event Args</param>
    protected void OnPreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
    {
      // Shows the cursor again once input is recent (under 2000 ms idle). This reverses the hide
      // done in OnMouseTimerTick.
      if (NativeMethods.GetIdleTime() < 2000)
      {
        if (m_CursorHidden)
        {
          System.Windows.Forms.Cursor.Show();
          m_CursorHidden = false;
        }
      }
    }

    private void OnExitButtonClicked(object sender, RoutedEventArgs e)
    {
      // With the same hardware flags that OnClosing checks, the exit options popup is shown
      // instead of closing at once.
      if (m_App.SupportsSmpte2110 ||
        m_App.HasMatroxLE4Card ||
        m_App.HasMatroxLE5Card)
      {
        Exit_Options_popup.IsOpen = true;

      }
      else
      {
        Close();
      }
    }

    private void ExitToWindows(object sender, RoutedEventArgs e)
    {
      // Closing the window runs OnClosing, which saves settings and, for the flagged hardware,
      // calls ForceExit.
      Close();
    }

    private void OnExitCancel(object sender, RoutedEventArgs e)
    {
      Exit_Options_popup.IsOpen = false;
    }

    #endregion
  }
}
