/*
 * Event handlers and a setup helper for the main live window. Loading queues the output and input
 * configuration panels to be opened centered and then hidden. The switcher window callbacks pass
 * the displayed window handle on to the help model and, once the UI is idle, raise a notification
 * and initialize the window manager. Menu and top bar events push the chosen state into the model,
 * session attributes, macros and the HLC100 switcher control. LoadAIConfiguration wraps the
 * physical input XML in a switcher update and sends it to the switcher.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Modules.UI
{
	/// <summary>
	/// Interaction logic for TCHDLive.xaml
	/// </summary>
	public partial class TCHDLive : Window, Components.UI.VideoControls.I_PreviewHandler, Components.UI.Macros.IMacroVarsDatalink, Components.UI.CG.ITitleEditOwner, Components.UI.Controls.ControlsHelper.IHasSwitcherHwnd, Components.UI.Services.Interfaces.Entities.IShortcutProvider, Components.UI.Ext.IExtApp, Components.UI.Services.Interfaces.Services.ITCHDLiveService, IDisposable
	{
		///<summary>
		/// Load configuration information into session handler for Galvavik AI.
		///</summary>
		private void LoadAIConfiguration()
		{
			// When the feature flag is off, nothing is built or sent.
			if (IsGalvavikAIEnabled)
			{
				var sessionHandler = Components.UI.Config.SessionHandler.GetSessionHandler();
				StringBuilder xmlBuilder = new StringBuilder(INITIAL_AI_XML_LOAD_SIZE);
				string xmlHeader = @"<switcher_update><inputs>";
				string xmlFooter = @"</inputs></switcher_update>";

				// The fragment from LoadAIPhysicalInput is wrapped between the header and footer
				// tags, so the switcher receives a single switcher_update document.
				xmlBuilder.Append(xmlHeader);
				xmlBuilder.Append(LoadAIPhysicalInput());
				xmlBuilder.Append(xmlFooter);

				// Sending is skipped when the assembled text is no longer than
				// INITIAL_AI_XML_HEADER_SIZE characters.
				if (xmlBuilder.Length > INITIAL_AI_XML_HEADER_SIZE)
				{
					Components.UI.Switcher.Switcher.SendXML(xmlBuilder.ToString());
				}
			}
		}

        private void TCHDLive_Loaded(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke((Action)(() => OutputConfigPanel.OpenCenteredOnPrimaryDisplay()), System.Windows.Threading.DispatcherPriority.Input);
			// Each panel is opened centered on the primary display and hidden right away. The work
			// is queued at Input priority, so it runs later from the dispatcher queue rather than
			// inside the Loaded handler.
			Dispatcher.BeginInvoke((Action)(() =>
			{
				OutputConfigPanel.OpenCenteredOnPrimaryDisplay();
				OutputConfigPanel.Visibility = Visibility.Hidden;
			}), System.Windows.Threading.DispatcherPriority.Input);

			Dispatcher.BeginInvoke((Action)(() =>
			{
				InputConfigPanel.OpenCenteredOnPrimaryDisplay();
				InputConfigPanel.Visibility = Visibility.Hidden;
			}), System.Windows.Threading.DispatcherPriority.Input);
		}
        /// <summary>
        /// The event argument carries the window handle that is handed to the help model.
        /// </summary>
        private void SwitcherWindows_HwndPreviewsUpdated(object sender, IntPtr e)
        {
            // Initialize the global help model.
            if (FrameWork.Versions.CLR.Access.Setting("/features/global_help").Equals("true"))
            {
                // A failure is only written to debug output and is not rethrown, so the rest of
                // the window setup continues.
                try
                {
                    Components.UI.VideoControls.GlobalHelp.GlobalHelpModel.Init(e);
                }
                catch(Exception ex)
                {
                    // We really don't care about anything but letting us know
                    // we need a fix on our end, if this fails here.
                    FrameWork.Win32Utilities.Utilities.
                        FrameworkDebugOutput($"Failed to load global help.\n\n{ex}");
                }
            }
        }

        private void OnTcMenuOptionChanged(object sender, TcMenuOptionChangedArgs e)
        {
            var item = e.Item;
 
            // A null item makes this comparison false, so the event is ignored.
            if (item?.Option == MenuOption.TallyWatermarkSwitching)
            {
                // The current state is read from the menu controller and then mirrored into the
                // model, the session attribute and the macro shortcut, so all three hold the same
                // value.
                bool tallyWatermarkOverlayEnabled = ZennoNiaTopBar.MenuController.GetOption(MenuOption.TallyWatermarkSwitching);
                TcModel.IsSkypeTXOverlayEnabled = tallyWatermarkOverlayEnabled;
                Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute
                    ("skype_tx_overlay_enabled", tallyWatermarkOverlayEnabled.ToString(), true);
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro("skype_tally_onair_toggle", tallyWatermarkOverlayEnabled);
            }
        }

        /// <summary>
        /// Fires when the SwitcherWindows display our HWND.
        /// </summary>
        private void SwitcherWindows_HwndContainerUpdated(object sender, IntPtr e)
        {
            // ContextIdle priority defers this work until higher-priority dispatcher work, such as
            // rendering, input and background operations, has run.
            Dispatcher.BeginInvoke((Action)(() =>
            {                
                if (m_liveCallConnectNotification)
                {
                    Components.UI.Config.NotificationSystem.Instance.AddMessage(Framework.UI.Localization.LocalizedString.GetStringResource("LiveCallAndAppDesktopVersion1909Warning"), Components.UI.Config.PriorityLevel.High, false, false);
                }

                // The window manager is initialized only when the app desktop is shown and the
                // version check flag is set.
                if (WorkspaceManager.ShowAppDesktop && m_winVersionCheckForAppDesk)
                {
                    Framework.UI.WindowManager.Init();
                }
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);            
        }
        
        
        /// <summary>
        /// Handles DefaultOutputChanged from the TopBar, sets HLC combobox to TopBar's choice.
        /// </summary>
        private void TopBar_DefaultOutputChanged(object sender, DefaultOutputChangedEventArgs e)
        {
            // Only the first HLC100 child of the switcher area is updated. When there is no such
            // child, the event has no effect.
            if (Main_Switcher_Area.Children.OfType<Components.UI.Switcher.HLC100>().Count() != 0)
            {
                var sda = Main_Switcher_Area.Children.OfType<Components.UI.Switcher.HLC100>().FirstOrDefault();

                if (sda != null && e != null)
                {
                    // The top bar's output choice is passed to the control as text.
                    sda.DefaultOutputSource = e.DefaultOutput.ToString();
                }
            }
        }
    }
}
