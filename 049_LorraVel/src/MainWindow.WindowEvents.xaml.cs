/*
 * Handles the main window's UI and lifecycle events: configuration popups, inline name editing,
 * load and close, minimizing, idle cursor hiding, help links, exit to the configurator, the Kvm
 * menu, and mouse messages that arrive for natively hosted preview areas. On load it hooks WndProc
 * into the window's HwndSource, stores the native handle in m_WpfWindowHwnd and starts a
 * background shortcut-state thread. Closing removes that hook and calls OnSaveForExit, which
 * writes session attributes and SerializedSettings before shutdown. OnPreviewWindowMouseMessage
 * turns raw Win32 mouse messages into WPF routed mouse events aimed at the preview window under
 * the cursor, using m_LastWin32MouseDown and m_WpfWindowHwnd on the main window.
 */
using Components.UI.Config;
using Components.UI.Ext;
using Components.UI.Ext.Controls;
using Components.UI.RemoteCapture;
using Components.UI.RemoteCapture.Workspaces;
using Components.UI.Shortcuts;
using Components.UI.VideoControls;
using FrameWork.Win32Utilities;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using Microsoft.VisualBasic;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;

namespace LorraVel
{
    using Utilities = FrameWork.Win32Utilities.Utilities;

	public partial class MainWindow : RemoteCaptureWindow
	{
		#region ToolTip and Panel event handling
		/// <summary>
		/// Finds the preview window that owns the configuration popup, first from PlacementTarget
		/// and then from Tag, and binds the popup to that preview's channel. GetSwitcherPreviewNum
		/// maps the preview's string Tag to a channel index. A negative result leaves ChannelNum,
		/// the routing mask and the popup's data context unchanged.
		/// </summary>
		void OnConfigPanelPopupOpened(object sender, EventArgs e)
		{
			Popup popup = sender as Popup;
			if (popup == null)
			{
				return;
			}
			PreviewWindow previewWindow = popup.PlacementTarget as PreviewWindow;
			if (previewWindow == null)
			{
				previewWindow = popup.Tag as PreviewWindow;
			}
			if (previewWindow == null)
			{
				return;
			}
			String tag = previewWindow.Tag as string;
			if (String.IsNullOrEmpty(tag))
			{
				return;
			}
			int channelNum = previewWindow.GetSwitcherPreviewNum(tag);
			if (channelNum >= 0)
			{
				ChannelNum = channelNum;
                // AllowMasksChangedEvent is turned off while the stored mask for this channel is
                // loaded, so that the load does not go through the pane's masks-changed handling.
                // It is turned back on straight after. _routingMasks must have an entry at
                // channelNum.
                if (_isRoutingEnabled)
				{
                    AudioRoutingPane.AllowMasksChangedEvent = false;
					RoutingMask = _routingMasks[channelNum];
                    AudioRoutingPane.AllowMasksChangedEvent = true;
				}
				SetupConfigPopupDataContext(popup, channelNum);
				// Waveform/vectorscope previews open the popup on the color balance tab.
				if (previewWindow is WaveformVectorscopeControl)
				{
					this.ColorBalanceTab.IsSelected = true;
				}
			}
		}

		/// <summary>
		/// Clears the popup's DataContext on close, so the closed popup no longer holds whatever
		/// SetupConfigPopupDataContext assigned when it opened.
		/// </summary>
		void OnConfigPanelPopupClosed(object sender, EventArgs e)
		{
			Popup popup = sender as Popup;
			if (popup == null)
			{
				return;
			}
			var popup_settings = popup.DataContext;
			if (popup.DataContext != null)
			{
				popup.DataContext = null;
			}
		}

		/// <summary>
		/// An indeterminate IsChecked (null) is ignored. For checked or unchecked,
		/// UiUtils.BindPopupToToggleButton ties Configuration_panel_popup to the button.
		/// </summary>
		void OnSetupButtonToggled(object sender, RoutedEventArgs e)
		{
			ToggleButton toggleButton = sender as ToggleButton;
			if (toggleButton == null || !toggleButton.IsChecked.HasValue)
			{
				return;
			}
			UiUtils.BindPopupToToggleButton(toggleButton, Configuration_panel_popup);
		}

		/// <summary>
		/// Does nothing unless PopupHelper reports an open popup. Otherwise it closes the popup
		/// that contains the clicked element.
		/// </summary>
		void OnClosePopupClicked(object sender, RoutedEventArgs e)
		{
            if (!Components.UI.Controls.PopupHelper.IsPopupOpened)
            {
                return;
            }
            UiUtils.CloseParentPopup(sender as DependencyObject);
		}

		/// <summary>
		/// Commit-or-cancel logic for inline name editing. Enter pushes the text to the bound
		/// source only when it is valid and non-empty, and otherwise reloads the source value into
		/// the box. Escape always reverts with UpdateTarget. Without a binding on Text there is
		/// nothing to commit, so the handler returns.
		/// </summary>
		void DisplayNameEditModeKeyPress(object sender, KeyEventArgs e)
		{
			var textBox = sender as TextBox;
			if (null == textBox)
			{
				return;
			}
			// A missing Tag is treated as empty, which keeps the VIP-specific branches below from
			// running.
			string textBoxTag = textBox.Tag != null ? textBox.Tag.ToString() : string.Empty;
			var extInConfigVm = textBox.DataContext as ExtInputConfigViewModel;

			System.Windows.Data.BindingExpression be = System.Windows.Data.BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);
			if (null == be)
			{
				return;
			}
			if (e.Key == Key.Enter)
			{
				bool status = ValidateInputPreviewNames(textBox);
				// In VIP mode a tagged box ignores the preview-name validation result: only the
				// Record and Grab tags are accepted, so a box with any other tag always reverts on
				// Enter. For example, tag Grab with text "clip" commits even if
				// ValidateInputPreviewNames returned false.
				if (m_App.LorraVelProductType == LorraVelProductType.VIP && !string.IsNullOrEmpty(textBoxTag))
				{
					status = textBoxTag == "Record" || textBoxTag == "Grab";
				}
				if (status && !String.IsNullOrEmpty(textBox.Text))
				{
					be.UpdateSource();
				}
				else
				{
					be.UpdateTarget();
				}
				// Runs after the commit or revert, so the record path is updated even when the
				// edit was rejected.
				if (m_App.LorraVelProductType == LorraVelProductType.VIP && !string.IsNullOrEmpty(textBoxTag))
				{
					if (textBoxTag == "Record")
					{
						SetNetworkOutputRecordPath(extInConfigVm);
					}
				}
				Keyboard.ClearFocus();
			}
			else if (e.Key == Key.Escape)
			{
				be.UpdateTarget();
			}
		}

		/// <summary>
		/// Applies the same commit-or-revert rule as Enter when the box loses focus, but without
		/// the VIP Record/Grab override: validation alone decides. Focus is cleared only after a
		/// successful commit. In VIP mode a Record-tagged box updates the network output record
		/// path whether or not the edit was kept.
		/// </summary>
		void DisplayNameEditModeLostFocus(object sender, RoutedEventArgs e)
		{
			var textBox = sender as TextBox;
			if (null == textBox)
			{
				return;
			}
			bool status = ValidateInputPreviewNames(textBox);
			var extInConfigVm = textBox.DataContext as ExtInputConfigViewModel;
			System.Windows.Data.BindingExpression be = System.Windows.Data.BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);
			if (null == be)
			{
				return;
			}
			if (status && !String.IsNullOrEmpty(textBox.Text))
			{
				be.UpdateSource();
                Keyboard.ClearFocus();
			}
			else
			{
				be.UpdateTarget();
			}
			if (m_App.LorraVelProductType == LorraVelProductType.VIP &&  textBox.Tag != null && textBox.Tag.ToString() == "Record")
			{
				SetNetworkOutputRecordPath(extInConfigVm);
			}			
		}

		/// <summary>
		/// WPF raises Initialized before Loaded, so the shortcut manager is initialized before
		/// OnLoaded starts the thread that processes shortcut states.
		/// </summary>
		void OnMainWindowInitialized(object sender, EventArgs e)
		{
			if (m_shortcutManager!=null)
				m_shortcutManager.Initialize();
		}

		void OnLoaded(object sender, EventArgs e)
		{
            // Design-time hosts skip all runtime setup, including the native hook and the
            // background thread.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            // At load, only the first external input's controller refreshes its source list.
            if ((null != m_ExternalInputViewModels)&&(m_ExternalInputViewModels.Count>0))
            {
                m_ExternalInputViewModels[0].ExtInputVideoSourceController?.RefreshSourceList(RefreshReqComingFrom.Main);
            }

            var appStartTime = System.DateTime.Now;
            NotificationSystem.Instance.ProductName = m_App.ProductName;
            if (!String.IsNullOrEmpty(m_App.Branding))
            {
                NotificationSystem.Instance.Branding = m_App.Branding;
            }
            // The boot timer receives the verbose name plus a fixed suffix for one branding value
            // only. Every other branding passes an empty string.
            string appBrandingString = m_App.Branding == "Selroto" ? m_App.VerboseName + "1.1.1" : string.Empty;
            NotificationSystem.Instance.StartBootTimer(appStartTime, appBrandingString, m_App.VersionID ?? "", m_App.NDIVersion, m_App.Branding);
            
            // Hooks WndProc into this window's message loop. The delegate is kept in
            // m_hwndSourceHook so that OnClosing can remove the same instance. The HWND exists by
            // the time Loaded fires, so the handle is valid here.
            HwndSource hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            m_hwndSourceHook = WndProc;
            if (hwndSource != null)
            {
                hwndSource.AddHook(m_hwndSourceHook);
            }
            m_WpfWindowHwnd = new WindowInteropHelper(this).Handle;
            // A warning dialog is shown when desktop composition is disabled.
            if (!NativeMethods.DwmIsCompositionEnabled())
            {
                ShowAeroWarningDialog();
            }
            // HwndToUse receives the main window's handle as a 64-bit value once
            // SetupSwitcherVuXML has run. OnSaveForExit resets it to 0.
            SetupSwitcherVuXML();
			if (m_SwitcherDisplaySettings != null)
			{
				m_SwitcherDisplaySettings.HwndToUse = (long) m_WpfWindowHwnd.ToInt64();
			}
			// The dev_mode session attribute selects the window mode, and only the exact value
			// "on" enables it.
			string mode = SessionHandler.GetSessionHandler().GetAttribute("dev_mode");
			SetWindowMode(mode == "on");

			// Attaching the file list to the shortcut runs as a thread-pool task, so loading does
			// not wait for it.
			Task.Run(() => {
                FileList.AttachToShortcut();
            });

			// ShortcutStatesProcessor runs on its own background thread, so that thread does not
			// keep the process alive after the foreground threads end.
			var processor = new Thread(ShortcutStatesProcessor)
			{
				Name = "Modules.UI.ShortcutStatesProcessor",
				Priority = ThreadPriority.Normal,
				IsBackground = true
			};
			processor.Start();
		}

		/// <summary>
		/// Each time a source drop-down opens, its controller refreshes the source list. Menus
		/// without an ExternalInputSourceController data context do nothing.
		/// </summary>
		void OnSourcesDropDownOpened(object sender, EventArgs e)
		{
			var sourceMenu = sender as ExtSourcesMenu;
			if (null == sourceMenu)
			{
				return;
			}
			var extSourceController = sourceMenu.DataContext as ExternalInputSourceController;
			extSourceController?.RefreshSourceList(RefreshReqComingFrom.Main);
		}

		void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Each size change requests a deferred refresh with a delay argument of 100 instead of
			// refreshing directly.
			DeferRefresh(100);
		}
		#endregion

		#region TopMenu command bindings
		/// <summary>
		/// Every system command routed to this handler is always enabled.
		/// </summary>
		void OnCanExecuteSystemCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		void OnExecutedCloseCommand(object sender, ExecutedRoutedEventArgs e)
		{
			SystemCommands.CloseWindow(this);
		}
		#endregion

		#region Input events
		void JoinPortTextBox_LostFocus(object sender, RoutedEventArgs e)
		{
		}
		#endregion

		#region Misc Commands
		/// <summary>
		/// The join command is always disabled, and marking the query handled stops it from routing
		/// any further.
		/// </summary>
		void CommandBinding_CanExecuteJoin(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;
			e.Handled = true;
		}
		#endregion

		#region Window events
		/// <summary>
		/// Follows GetParent from the WPF window's handle up to the topmost ancestor and minimizes
		/// that window. When this window is hosted inside another native window, the whole host is
		/// minimized rather than only the child. With no parent, the WPF window itself is
		/// minimized.
		/// </summary>
		void OnMinimizeButtonClicked(object sender, RoutedEventArgs e)
		{
			var btn = sender as Button;
			if (btn == null)
			{
				return;
			}

			IntPtr hwnd = m_WpfWindowHwnd;
			IntPtr parent_hwnd = NativeMethods.GetParent(hwnd);
			{
				while (parent_hwnd != IntPtr.Zero)
				{
					hwnd = parent_hwnd;
					parent_hwnd = NativeMethods.GetParent(hwnd);
				}
			}
			if (hwnd != IntPtr.Zero)
			{
				NativeMethods.ShowWindow(hwnd, NativeMethods.ShowWindowEnum.Minimize);
			}
		}


		/// <summary>
		/// Teardown order matters here. The WndProc hook comes off first, so no further native
		/// messages reach it during teardown. Then routing masks and session data are saved, the
		/// task bar is restored, and the launcher is notified.
		/// </summary>
		void OnClosing(object sender, CancelEventArgs e)
		{
			var hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
			if (m_hwndSourceHook != null && hwndSource != null)
			{
				hwndSource.RemoveHook(m_hwndSourceHook);
			}
            if (_isRoutingEnabled)
            {
                SaveRoutingMasks();
            }
            OnSaveForExit(SessionHandler.GetSessionHandler(), EventArgs.Empty);	//save important stuff before app goes away
			HideTaskBar(false);
			m_App.Controllers.Launcher.Closing();
			// When either hardware flag is set, a close that has not been cancelled by earlier
			// handlers forces the process to exit. A cancelled close clears the process that
			// ExitToAdmin queued.
			if ((m_App.SupportsSmpte2110) || (m_App.HasMatroxLE4Card))
			{
				if (!e.Cancel)
				{
					ForceExit();
				}
				else
				{
					m_ProcessToLaunchOnExit = null;
				}
			}
		}

		/// <summary>
		/// Passing false here and true on activation means the task bar is hidden only while this
		/// window is active.
		/// </summary>
		void OnMainWindowDeactivated(object sender, EventArgs e)
		{
			HideTaskBar(false);
		}

		void OnMainWindowActivated(object sender, EventArgs e)
		{
			HideTaskBar(true);
		}

		/// <summary>
		/// Writes persistent state before exit. For each input index i, the video and audio delays
		/// go to sections named VideoLatencySetting_i and AudioLatencySetting_i; for example, index
		/// 2 writes Delay under VideoLatencySetting_2. Grab and record paths and names, workspace
		/// indices and folders follow, and SerializedSettings is saved once at the end.
		/// </summary>
		void OnSaveForExit(object sender, EventArgs e)
		{
			if (m_SwitcherDisplaySettings != null)
			{
				// Windows are cleared and the handle is reset to 0 before the settings object is
				// dropped. A second call skips this block because the field is then null.
				ClearWindows();
				m_SwitcherDisplaySettings.HwndToUse = 0;
				m_SwitcherDisplaySettings = null;
			}
			for (var extInputIndex = 0; extInputIndex < m_App.ExtInputVideoSourceControllerList.Count; extInputIndex++)
			{
				// serialize list of media sources
				m_App.ExtInputVideoSourceControllerList[extInputIndex].SerializeMediaSources();
				m_App.ExtInputVideoSourceControllerList[extInputIndex].SerializeHtmlSources();

				var section = $"VideoLatencySetting_{extInputIndex}";
				var latency = m_App.ExtInputVideoSourceControllerList[extInputIndex].VideoDelay;
				SessionHandler.GetSessionHandler().SetAttribute("Delay", latency.ToString(), section, true);
			}
			for (var extInputIndex = 0; extInputIndex < m_App.ExtInputAudioSourceControllerList.Count; extInputIndex++)
			{
				var section = $"AudioLatencySetting_{extInputIndex}";
				var latency = m_App.ExtInputAudioSourceControllerList[extInputIndex].AudioDelay;
				SessionHandler.GetSessionHandler().SetAttribute("Delay", latency.ToString(), section, true);
			}
			SerializePreviewWindowSettings();

            //primary monitor workspace index
            if (InputsContainer != null && InputsContainer.Content != null)
            {
                // FindIndex returns the index of the first checked primary-monitor button, or -1
                // when none is checked, and that value is stored as is.
                SerializedSettings.PrimaryMonitorWorkspace = m_PrimaryMonitorButtons.FindIndex(v => v.IsChecked.GetValueOrDefault());
            }

			//secondary monitor workspace index
			if (m_VgaScreen != null && m_VgaScreen.Workspace != null)
			{
				// Stores the position of the current secondary workspace in m_VgaWorkspaces, or -1
				// when it is not in the list.
				SerializedSettings.SecondaryMonitorWorkspace = m_VgaWorkspaces.FindIndex(w => w == m_VgaScreen.Workspace);
			}
            bool isVipMode = m_App.LorraVelProductType == LorraVelProductType.VIP;
            //source indices
            for (int i = 0; i < ExternalInputViewModels.Count; i++)
			{
				string section1 = string.Format("GrabInput_{0}", i);
                SessionHandler.GetSessionHandler().SetAttribute("Path", ExternalInputViewModels[i].GrabFolder, section1);
                section1 = string.Format("GrabFileNameInput_{0}", i);
                SessionHandler.GetSessionHandler().SetAttribute("Name", ExternalInputViewModels[i].GrabFileName, section1, !isVipMode);

                // Only VIP mode writes per-input record path and file name sections alongside the
                // grab ones.
                if (isVipMode)
                {
                    section1 = string.Format("RecordPathInput_{0}", i);
                    SessionHandler.GetSessionHandler().SetAttribute("Path", ExternalInputViewModels[i].RecordFolder, section1);
                    section1 = string.Format("RecordFileNameInput_{0}", i);
                    SessionHandler.GetSessionHandler().SetAttribute("Name", ExternalInputViewModels[i].RecordFileName, section1, true);
                }
            }
            // Empty folder fields leave the previously saved folder values untouched.
            if (!string.IsNullOrEmpty(m_RecordFolder))
            {
                SerializedSettings.RecordFolder = m_RecordFolder;
            }
            if (!string.IsNullOrEmpty(m_GrabFolder))
            {
                SerializedSettings.GrabFolder = m_GrabFolder;
            }
            SerializedSettings.CanShareRecFolders = m_ShareLocalRecorderFolders;
            SerializedSettings.Save();
        }
		#endregion	//Window events
		#region user interactions

		/// <summary>
		/// Unchecking Help_toggle is what closes the help dialog.
		/// </summary>
		void OnHelpDialogCloseClicked(object sender, RoutedEventArgs e)
		{
			Help_toggle.IsChecked = false;
		}
		#endregion user interactions
		#region help menu interactions

		/// <summary>
		/// The help-menu handlers hand fixed addresses to the shell with UseShellExecute, which
		/// opens http and https addresses in the default browser. ShowWebTools builds its address
		/// from the local machine name.
		/// </summary>
		private void VisitZennoNiaStore(object sender, RoutedEventArgs e)
		{
			Process.Start(new ProcessStartInfo { FileName = "https://store.vendor.example", UseShellExecute = true });
		}

		protected void VisitSupport(object sender, RoutedEventArgs e)
		{
			Process.Start(new ProcessStartInfo { FileName = "http://help.vendor.example/help", UseShellExecute = true });
		}

		private void VisitZennoNiaHomePage(object sender, RoutedEventArgs e)
		{
			Process.Start(new ProcessStartInfo { FileName = "http://www.vendor.example/", UseShellExecute = true });
		}

		private void VisitNDIWebViewer(object sender, RoutedEventArgs e)
		{
            Process.Start(new ProcessStartInfo { FileName = "http://localhost", UseShellExecute = true });
		}

		protected void ShowWebTools(object sender, EventArgs e)
		{
            Process.Start(new ProcessStartInfo { FileName = String.Format("http://{0}", MachineInfo.MachineName), UseShellExecute = true });
        }

		public void OnUrlClicked(object sender, RoutedEventArgs e)
		{
			Process.Start(new ProcessStartInfo { FileName = "http://ndi.tv", UseShellExecute = true });
		}

		#endregion


        /// <summary>
        /// Timer-driven idle handling. When the idle time exceeds 2000 and the full-frame preview
        /// is showing, the cursor is hidden once. m_CursorHidden keeps Hide calls from stacking,
        /// because the Win32 cursor display count is cumulative. In VIP mode, once the idle time
        /// exceeds 5000, the record, transport and overlay mouse storyboards of every input video
        /// preview are switched off.
        /// </summary>
        protected void OnMouseTimerTick(object sender, EventArgs e)
        {
            uint idleTime = NativeMethods.GetIdleTime();
            if (idleTime > 2000 && ShowFullFramePreview)
            {
                if (!m_CursorHidden)
                {
                    System.Windows.Forms.Cursor.Hide();
                    m_CursorHidden = true;
                }
            }
            bool isVipMode = m_App.LorraVelProductType == LorraVelProductType.VIP;
            if (isVipMode && (idleTime > 5000))
            {
                foreach (PreviewWindow item in m_App.InputPreviewWindows)
                {
                    InputVideoPreview videoPreview = item as InputVideoPreview;
                    if (videoPreview != null)
                    {
                        videoPreview.ToggleRecordMouseStoryboards(false);
                        videoPreview.ToggleTransportMouseStoryboards(false);
                        videoPreview.ToggleOverlayMouseStoryboards(false);
                    }
                }
            }
        }

        /// <summary>
        /// The cursor is shown again only when it was hidden by the timer and the idle time is back
        /// below 2000, which keeps Show and Hide calls paired.
        /// </summary>
        protected void OnPreviewMouseMove(object sender, MouseEventArgs e)
		{
			uint idleTime = NativeMethods.GetIdleTime();
			if (idleTime < 2000 && m_CursorHidden)
			{
				System.Windows.Forms.Cursor.Show();
				m_CursorHidden = false;
			}
		}


        private void OnExitButtonClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        void ExitToWindows(object sender, RoutedEventArgs e)
        {
            Close();
        }

        void OnExitCancel(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Builds the configurator's arguments: always -skip_registration, plus -product_sdi when
        /// the card flag is set, plus the palette name as a dash option. For example, palette Dark
        /// gives " -skip_registration -Dark". The process is recorded only when the configurator
        /// file was found, and the window closes either way.
        /// </summary>
        void ExitToAdmin(object sender, RoutedEventArgs e)
        {
            string processToLaunch = GetIOConfiguratorInstallPath();
            string exitArgs = " -skip_registration";
            if (m_App.HasMatroxLE4Card)
            {
                exitArgs += " -product_sdi";
            }
            if (!string.IsNullOrEmpty(m_App.PaletteName))
            {
                exitArgs += string.Format(" -{0}", m_App.PaletteName);
            }

            if (!string.IsNullOrEmpty(processToLaunch) && !string.IsNullOrEmpty(exitArgs))
            {
                SetProcessToLaunchOnExit(processToLaunch, exitArgs);
            }
            Utilities.FrameworkDebugOutput("Exit to Config APP " + processToLaunch);
            Close();
        }	

        /// <summary>
        /// Builds Program Files, then a vendor folder, then a product-specific sub-path chosen by
        /// the lower-cased product name. It returns that path only if the file exists, and an empty
        /// string otherwise. An unrecognized product name leaves the path ending at the vendor
        /// folder, which File.Exists reports as false. An exception during the check also yields an
        /// empty string.
        /// </summary>
        string GetIOConfiguratorInstallPath()
        {            
            string ExpectedRetVal = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\";  //Program Files dir 
            // The vendor folder is chosen by a substring test on the product name, independently
            // of the exact-match switch below.
            ExpectedRetVal += ((m_App.ProductName.ToLower().Contains("selroto")) ? "selroto" : "ZennoNia") + "\\";  //IO configurator folder name

            string productName = m_App.ProductName.ToLower();            
            switch (productName)
            {
                case "nc1iosdi":
                    ExpectedRetVal += "ZennoNia NC1 IO\\AddOns\\NC1 IO Configurator\\NC1 IO Configurator.exe";
                    break;
                case "nc1ioip":
                    ExpectedRetVal += "NC1IO Studio IP\\AddOns\\NC1 IP Configurator\\NC1 IP Configurator.exe";
                    break;
                case "selroto_sdi_io":
                    ExpectedRetVal += "Selroto IO Module\\AddOns\\Selroto IO Configurator\\Selroto IO Configurator.exe";
                    break;
                case "selroto_2110_io":
                    ExpectedRetVal += "Selroto IO Module\\AddOns\\Selroto IP Configurator\\Selroto IP Configurator.exe";
                    break;
            }

            try
            {
                 if (!string.IsNullOrEmpty(ExpectedRetVal) && File.Exists(ExpectedRetVal))
                 {
                    productName = ExpectedRetVal;
                 }
                 else
                 {
                    productName = string.Empty;
                 }
            }
            catch
            {
                productName = string.Empty;
            }
            return productName;
        }

        /// <summary>
        /// Maps the clicked menu item to _kvmMode. The security item leaves the mode unchanged, but
        /// SyncKvmMode runs for every click.
        /// </summary>
        private void OnKvmMenuClick(object sender, RoutedEventArgs e)
        {
            if (sender == KvmMenuItem_Off)
            {
                _kvmMode = KvmMode.Off;
            }
            else if (sender == KvmMenuItem_MonitorOnly)
            {
                _kvmMode = KvmMode.MonitorOnly;
            }
            else if (sender == KvmMenuItem_FullControl)
            {
                _kvmMode = KvmMode.FullControl;
            }
            else if (sender == KvmMenuItem_Security)
            {                
            }
            SyncKvmMode();
        }

        private void OnKvmSecurityClick(object sender, RoutedEventArgs e)
        {            
            SetKvmRegistrySecurity();
        }

        /// <summary>
        /// Rebuilds the check marks from _kvmMode each time the menu opens, so exactly one mode
        /// item is checked for each known mode. The security item is always shown unchecked.
        /// </summary>
        private void OnKvmMenuOpened(object sender, RoutedEventArgs e)
        {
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
        /// Records the process and arguments queued for exit. ExitToAdmin sets them, and OnClosing
        /// clears the process when a close is cancelled under the hardware flags.
        /// </summary>
        private void SetProcessToLaunchOnExit(string processToLaunchOnExit, string exitArgs = null)
        {
	        m_ProcessToLaunchOnExit = processToLaunchOnExit;
	        m_ExitProcessArgs = exitArgs;
        }

        /// <summary>
        /// Senders that are not preview windows are ignored before the base handler runs. The
        /// record toggle is visible only in VIP mode.
        /// </summary>
        public override void OnInputPreviewLoaded(object sender, RoutedEventArgs e)
        {
            PreviewWindow inputVideoPreview = sender as PreviewWindow;
            if (inputVideoPreview == null)
			{
				return;
			}
            base.OnInputPreviewLoaded(sender, e);
            inputVideoPreview.RecordToggleVisible = m_App.LorraVelProductType == LorraVelProductType.VIP;
            TogglePreviewWindowStoryboards(inputVideoPreview);
        }

		/// <summary>
		/// Translates Win32 mouse messages for natively rendered preview areas into WPF routed
		/// events. The lParam coordinates are divided by Display.PrimaryDpi / 100 to get WPF units,
		/// and then the PreviewWindow under that point is looked up. For example, with PrimaryDpi
		/// 150, x = 300 maps to 200.
		/// </summary>
		private IntPtr OnPreviewWindowMouseMessage(int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
            var mainWindow = ((RemoteCaptureApp)System.Windows.Application.Current).Window as MainWindow;
            if (mainWindow == null) 
			{
				return IntPtr.Zero;     
			}
			double scaleFactor = Display.PrimaryDpi / 100.0f;
			var point = new System.Windows.Point(NativeMethods.GET_X_LPARAM(lParam) / scaleFactor, NativeMethods.GET_Y_LPARAM(lParam) / scaleFactor);

			var previewWindow = UiUtils.GetVisualParentFromPoint<PreviewWindow>(mainWindow, point);
			if (msg == NativeMethods.WM_MOUSEMOVE)
			{
				// Since the mouse is being handled externally, we need to hide/show the preview mouse controls
				TogglePreviewWindowStoryboards(previewWindow);
            }
			// No events are synthesized when no preview is under the point, or when WPF already
			// has an element directly under the mouse. A mouse-activate with wParam at or above
			// HTCLIENT is still answered with MA_NOACTIVATE and marked handled.
			if (previewWindow == null || Mouse.DirectlyOver != null)   // game control needs it to avoid infinite mouse message loop
			{
                if (NativeMethods.WM_MOUSEACTIVATE == msg && (int)wParam >= NativeMethods.HTCLIENT)
                {
                    handled = true;
                    return new IntPtr(NativeMethods.MA_NOACTIVATE);
                }
				return IntPtr.Zero;
			}

			var mouseEvents = new List<System.Windows.Input.MouseEventArgs>();
			MouseEventArgs mouseArgs = null;
			bool isMouseDown = false;
            bool sendViaInputManager = true;
			int tickCount = new TimeSpan(DateTime.Now.Ticks).Milliseconds;
			// Each accepted message yields a Preview/bubbling event pair. Moves and left or middle
			// button-downs go through InputManager. WM_MOUSEACTIVATE is used as the click signal:
			// two activates within the system double-click time become a double-click pair raised
			// directly on the preview, and otherwise the activate produces a left mouse-up pair.
			// Button-ups, non-client clicks and all other messages return zero with nothing
			// raised.
			switch (msg)
			{
				case NativeMethods.WM_MOUSEMOVE:
					mouseEvents.Add(new MouseEventArgs(InputManager.Current.PrimaryMouseDevice, tickCount) { RoutedEvent = Mouse.PreviewMouseMoveEvent });
					mouseEvents.Add(new MouseEventArgs(InputManager.Current.PrimaryMouseDevice, tickCount) { RoutedEvent = Mouse.MouseMoveEvent });
					break;
				case NativeMethods.WM_LBUTTONDOWN:
					isMouseDown = true;
					mouseEvents.Add(new MouseButtonEventArgs(InputManager.Current.PrimaryMouseDevice, tickCount, MouseButton.Left) { RoutedEvent = Mouse.PreviewMouseDownEvent });
					mouseEvents.Add(new MouseButtonEventArgs(InputManager.Current.PrimaryMouseDevice, tickCount, MouseButton.Left) { RoutedEvent = Mouse.MouseDownEvent });
					break;
				case NativeMethods.WM_MBUTTONDOWN:
					isMouseDown = true;
					mouseEvents.Add(new MouseButtonEventArgs(InputManager.Current.PrimaryMouseDevice, tickCount, MouseButton.Middle) { RoutedEvent = Mouse.PreviewMouseDownEvent });
					mouseEvents.Add(new MouseButtonEventArgs(InputManager.Current.PrimaryMouseDevice, tickCount, MouseButton.Middle) { RoutedEvent = Mouse.MouseDownEvent });
					break;
				case NativeMethods.WM_MOUSEACTIVATE: // Posted for preview area window obtaining on mouse down after main window activating
					var curTime = DateTime.Now;
					if (curTime.Subtract(mainWindow.m_LastWin32MouseDown) < TimeSpan.FromMilliseconds(NativeMethods.GetDoubleClickTime()))
					{
						if (mainWindow.IsActive == false || mainWindow.IsFocused == false)
						{
							SetFocusOnConnectWindow(false);
						}
						sendViaInputManager = false; // routed event raise directly to parent preview window
						isMouseDown = true;
						mouseEvents.Add(new MouseButtonEventArgs(InputManager.Current.PrimaryMouseDevice, tickCount, MouseButton.Left) { RoutedEvent = Control.PreviewMouseDoubleClickEvent });
						mouseEvents.Add(new MouseButtonEventArgs(InputManager.Current.PrimaryMouseDevice, tickCount, MouseButton.Left) { RoutedEvent = Control.MouseDoubleClickEvent });
					}
					else
					{
						mouseEvents.Add(new MouseButtonEventArgs(InputManager.Current.PrimaryMouseDevice, tickCount, MouseButton.Left) { RoutedEvent = Mouse.PreviewMouseUpEvent });
						mouseEvents.Add(new MouseButtonEventArgs(InputManager.Current.PrimaryMouseDevice, tickCount, MouseButton.Left) { RoutedEvent = Mouse.MouseUpEvent });
					}
					// The timestamp is updated on every activate, so each quick activate is
					// measured against the one before it. Three quick activates therefore produce
					// two double-click pairs.
					mainWindow.m_LastWin32MouseDown = curTime;
					break;
				case NativeMethods.WM_LBUTTONUP: // suppress duplicated on mouse up event
				case NativeMethods.WM_MBUTTONUP:
				case NativeMethods.WM_NCLBUTTONDOWN: // is sent on clicking at titlebar, minimize/maximize/close buttons, shadow area and resize edges
				default:
					return IntPtr.Zero;
			}

			if (mouseEvents.Count == 0)
			{
				return IntPtr.Zero;
			}
			// Before a mouse-down reaches a preview that lacks keyboard focus, the topmost
			// ancestor of the main window is brought to the foreground. This uses the same parent
			// walk as OnMinimizeButtonClicked.
			if (isMouseDown && (Keyboard.FocusedElement != previewWindow)) // On left mouse we first prepare preview window for obtaining focus
			{
				IntPtr hwnd = mainWindow.m_WpfWindowHwnd;
				IntPtr parent_hwnd = NativeMethods.GetParent(hwnd);
				{
					while (parent_hwnd != IntPtr.Zero)
					{
						hwnd = parent_hwnd;
						parent_hwnd = NativeMethods.GetParent(hwnd);
					}
				}
				if (hwnd != IntPtr.Zero)
				{
					NativeMethods.SetForegroundWindow(hwnd);
				}
			}
			// Every synthesized event uses the preview's PreviewArea as its source. Through
			// InputManager, handled takes the result of the last event processed. When events are
			// raised directly, any handled event sets handled, and it is never reset.
			for (int i = 0; i < mouseEvents.Count; i++) // on mouse up event we obtain focus for preview window and called his routed event
			{
				mouseArgs = mouseEvents[i];
				mouseArgs.Source = previewWindow.PreviewArea;
				if (sendViaInputManager)
				{
					handled = InputManager.Current.ProcessInput(mouseArgs);
				}
				else
				{
					previewWindow.RaiseEvent(mouseArgs);
					if (mouseArgs.Handled)
					{
						handled = true;
					}
				}
			}
			
            // A mouse-activate with wParam at or above HTCLIENT is answered with MA_NOACTIVATE and
            // marked handled. All other messages return zero.
            if (NativeMethods.WM_MOUSEACTIVATE == msg && (int)wParam >= NativeMethods.HTCLIENT)
            {
                handled = true;
                return new IntPtr(NativeMethods.MA_NOACTIVATE);
            }
            return IntPtr.Zero;
		}


	}
}
