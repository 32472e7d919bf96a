/*
 * Builds the application's main window at startup: the constructor fixes the thread culture,
 * starts the session and user handlers, waits for the switcher's input configuration and then
 * groups the column list and fixed output sources into source categories that it registers as a
 * connections service. It then creates the configuration panels, wires keyboard, closing and exit
 * handling, constructs the switcher, and picks which tabs and top bar are shown from the product
 * type and settings. When the output panel enables the AI feature, the plugin list is checked
 * against the state saved in the session and saved again if anything changed. The AI helpers read
 * attributes from session XML elements; LoadAIPhysicalInput fills the output panel's AI rows and
 * returns an XML fragment listing the enabled features per switcher input.
 */
using Components.UI.CG;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.Ext;
using Components.UI.Ext.Controls;
using Components.UI.IsoMonitors;
using Components.UI.Macros;
using Components.UI.Publishing;
using Components.UI.RemoteStreaming;
using Components.UI.Services;
using Components.UI.Services.Entities;
using Components.UI.Services.Interfaces;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Services;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;
using Framework.Licensing;
using Framework.Publishing;
using Framework.UI.Admin;
using Framework.UI.Localization;
using Framework.UI.Video;
using Framework.UI.Video.Launcher;
using Framework.UI.Video.WebServer;
using FrameWork.Data;
using FrameWork.Win32Utilities;
using static FrameWork.Win32Utilities.Utilities;
using Microsoft.Win32;
using Modules.UI.Common;
using Modules.UI.Importing;
using Modules.UI.Shortcut_Delegates;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Framework.UI;
using FrameWork.Versions.CLR;
using Components.UI.Services.Interfaces.Services.SessionInformation;
using Switcher = Components.UI.Switcher;
using Entities = Components.UI.Switcher.Entities;
using Source = Components.UI.Services.Entities.Source;
using SourceUsage = Components.UI.Services.Interfaces.Constants.SourceUsage;

namespace Modules.UI
{
	/// <summary>
	/// Interaction logic for TCHDLive.xaml
	/// </summary>
	public partial class TCHDLive : Window, I_PreviewHandler, ITitleEditOwner, IMacroVarsDatalink, IShortcutProvider, ITCHDLiveService, IExtApp, ControlsHelper.IHasSwitcherHwnd
	{
		private int m_timecode_index = -1;
		private int _mainIndex = -1;
		private int _previewIndex = -1;

		private Dictionary<OnyxLowerTabItem, string> megaTabTabs = new Dictionary<OnyxLowerTabItem, string>();

		/// <summary>
		/// Order matters here: the session handler is initialised before anything reads session
		/// XML, the switcher's input configuration must exist before the column list is read, and
		/// InitializeComponent must run before any named XAML element is touched.
		/// </summary>
		public TCHDLive()
		{
			_TcModel.DisplaySettings.SwitcherWindows.HwndPreviewsUpdated += SwitcherWindows_HwndPreviewsUpdated;
			_TcModel.DisplaySettings.SwitcherWindows.HwndContainerUpdated += SwitcherWindows_HwndContainerUpdated;
			WpfUtilities.AddCulture("ug");
			EditModeExtensions.Initialize();

			if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
			{
				// Passing false ignores the machine's user overrides, so parsing and formatting on
				// this thread always follow plain en-US rules whatever the local settings are.
				Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US", false);

				InitFC3Servers();

				System.Windows.Application.Current.Properties["build_number"] = BuildNumber.GetBuildNumber();
				string productVersion = Access.Setting("/product/version_id");
				// The version, when set, is joined to the build number with a dash; for example
				// version "5" and build "123" log as "Build : 5-123", and with no version only
				// "Build : 123".
				FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Build : " + (!string.IsNullOrEmpty(productVersion) ? productVersion + "-" : "") + System.Windows.Application.Current.Properties["build_number"]?.ToString(), "TCXDINFO");

				// User Session and paths
				var sessionsConfig = _launcherConfiguration.Directories.Where(dir => "sessions".Equals(dir.Tag, StringComparison.OrdinalIgnoreCase));

				// First throws InvalidOperationException if no directory is tagged "sessions"
				// (matched case-insensitively) or if its path list is empty; only the first path
				// is used.
				var sessionPaths = sessionsConfig.First().Paths;

				string sessionPath = sessionPaths.First();

				System.Windows.Application.Current.Properties["Session"] = _launcherConfiguration.SessionName;
				System.Windows.Application.Current.Properties["SessionTag"] = _launcherConfiguration.SessionTag;

				SessionHandler.GetSessionHandler().InitSessionHandler(sessionPath, true);
				UserHandler.GetUserHandler().InitUserHandler();

				Shortcuts.GetShortcuts().AttachToShortcut("set_datalink", ProcessSetDataLinkShortcut);
				Shortcuts.GetShortcuts().AttachToShortcut("datalink_set", ProcessDataLinkSetShortcut);
				Shortcuts.GetShortcuts().AttachToShortcut("remove_datalink_key", ProcessRemoveDataLinkKeyShortcut);

				// InitIxteZoSession runs on a thread-pool thread, so the constructor carries on
				// without waiting for it.
				Task.Run(() =>
				{
					InitIxteZoSession();
				});
			}

			ServiceResolver.Register<ISessionInformationService>(new SessionInformationService(_launcherConfiguration));

			Shortcuts.GetShortcuts().UpdateStateWebPage += OnUpdateStateWebPage;

			LogVersion();

			// Polls every 10 ms and blocks this thread until the switcher reports its input
			// configuration, because the column list read next depends on it.
			while (!Switcher.InputConfiguration.HasSetupInputConfig)
			{
				Thread.Sleep(10);
			}
			m_ColumnList = ColumnList.GetColumnList();

			var outputCols = m_ColumnList.GetColumnByType(ColumnType.None).OrderBy(x => x.ColumnIndex).ToArray();
			var delegateCols = m_ColumnList.GetColumnByType(ColumnType.DDR).OrderBy(x => x.ColumnIndex).ToArray();


			if (NetoutHwInputs != null)
			{
				// Only as many columns as there are network inputs get NDI output; for example 6
				// output columns and 4 inputs enable columns 0 to 3 in column-index order.
				for (int i = 0; i < Math.Min(outputCols.Length, NetoutHwInputs.Count); i++)
					outputCols[i].EnableNDIOutput();

			}

			if (NetoutDdrInputs != null)
			{
				for (int i = 0; i < Math.Min(delegateCols.Length, NetoutDdrInputs.Count); i++)
					delegateCols[i].EnableNDIOutput();

			}

			InitExternalSourceControllers();

			// These four fixed sources are flagged for multiviewer and keyer use, while the two
			// delegate sources below are flagged for button panel and media use.
			var outputCategory = new SourceCategory($"Outputs");
			outputCategory.Sources = new Source[]
			{
				new Source("Program Out", outputCategory, usage: SourceUsage.Muliviewer|SourceUsage.Keyable),
				new Source("Program Clean", outputCategory, usage: SourceUsage.Muliviewer|SourceUsage.Keyable),
				new Source("Preview", outputCategory, usage: SourceUsage.Muliviewer|SourceUsage.Keyable),
				new Source("Preview Look Ahead", outputCategory, usage: SourceUsage.Muliviewer|SourceUsage.Keyable)
			};

			var delegateCategory = new SourceCategory($"Output Delegates");
			delegateCategory.Sources = new Source[]
			{
				new Source("Follow 1", delegateCategory, usage: SourceUsage.ButtonPanel|SourceUsage.Media),
				new Source("Follow 2", delegateCategory, usage: SourceUsage.ButtonPanel|SourceUsage.Media)
			};

			// Final category order is Outputs, Output Delegates, then one category per column type
			// in the order of the dictionary below.
			List<ISourceCategory> categories = new List<ISourceCategory>();
			categories.Add(outputCategory);
			categories.Add(delegateCategory);

			List<ISource> sources = new List<ISource>();
			sources.AddRange(outputCategory.Sources);
			sources.AddRange(delegateCategory.Sources);

			// DDR and OldVDR share the label "Media Players" but still get separate categories,
			// since one category is made per key.
			var dict = new Dictionary<ColumnType, string>
			{
				{ ColumnType.None, "Inputs" },
				{ ColumnType.Network, "Network" },
				{ ColumnType.DDR, "Media Players" },
				{ ColumnType.OldVDR, "Media Players" },
				{ ColumnType.ME, "Mix Effects" },
				{ ColumnType.Buffer, "Buffers" },
				{ ColumnType.Other, "Other" }
			};

			foreach (var columntype in dict.Keys)
			{
				var category = new SourceCategory(dict[columntype]);
				category.Tag = columntype;
				categories.Add(category);

				List<ISource> categorySources = new List<ISource>();
				// Null columns are skipped; each matching column gets a back-reference to its
				// category and is added both to that category and to the global source list. A
				// column type with no columns still yields a category with an empty Sources array.
				m_ColumnList.Where(col => col != null && col.Type == columntype).ForEach((column) =>
				{
					column.SourceCategory = category;
					categorySources.Add(column);
					sources.Add(column);
				}
				);

				category.Sources = categorySources.ToArray();
			}

			ColumnList.AutoColorUpdated += UpdateConfigPanelAutocolor;

			// Registered only once every column has been categorised, so the service sees the six
			// fixed sources followed by all columns.
			ServiceResolver.Register<IConnectionsService>(
				new ConnectionsService(sources.ToArray(), categories.ToArray(), null, null));

			ServiceResolver.Register(this as ITCHDLiveService);
			// The file browser that keyers' transition presets browse with (040's CompactDSK).
			ServiceResolver.Register(new Components.UI.FileBrowsers.FileBrowserManagerService(new Components.UI.FileBrowsers.FileBrowserHelper.XDFileBrowserController()));

			OutputConfigPanel = new OutputConfigPanel();

			InputConfigPanel = new ConfigPanel();
			// When the input panel asks to close, the popup-closed handler runs, the main window
			// regains focus, and the AI message is re-sent only when EnableVizAIInput is true.
			InputConfigPanel.RequestClose += (object o, System.EventArgs e) =>
			{
				OnConfigPopupClosed(this, System.EventArgs.Empty);
				FocusIxteZoWindow(false);
				if (EnableVizAIInput == true)
					ProcessSwitcherAIMessage();
			};

			TranscoderService.Initialize();

			// The launch_exe, launch_and_log_exe and clear_zennonia_temp_files shortcuts.
			launchExeAgent = new LaunchExeAgent();

			Switcher.Switcher.SwitcherViewModelsCreated += Switcher_SwitcherViewModelsCreated;

			var prodType = Access.ProductType();
			_isHLC100 = prodType == FrameWork.Versions.Base.CLR.ProductType.PTZLiveCam;

			SwitcherTabColor = (Brush)FindResource("UIThemeColorBrush");

			// The app-context switch is set here, before InitializeComponent creates the window's
			// content.
			if (prodType == FrameWork.Versions.Base.CLR.ProductType.Play3DTouch)
			{
				bool value = false;
				AppContext.SetSwitch("Switch.System.Windows.Input.Stylus.EnablePointerSupport", true);
				AppContext.TryGetSwitch("Switch.System.Windows.Input.Stylus.EnablePointerSupport", out value);
			}

			// The configuration is copied only when the synchronization control has none yet, so
			// one that is already set is not replaced.
			if (NetworkOutputConfiguration != null && SynchronizationControl.NetworkOutputConfiguration == null)
			{
				SynchronizationControl.NetworkOutputConfiguration = NetworkOutputConfiguration;
			}

			// The named elements used from here on, such as the tabs, Undo_Redo_grid and
			// GridForTopBar, exist only after this call.
			InitializeComponent();

			// Keys reach the window through its own key events, or, where the product locks out Esc
			// with the keyboard hook (the setting TApp reads for it), through the hook (the window's
			// key-up then only keeps Alt from opening the system menu).
			if ("true".Equals(Access.Setting("/keyboard/lock_out_esc_with_keyboard_hook"), StringComparison.OrdinalIgnoreCase))
			{
				_KeyboardHook = new KeyboardHook();
				_KeyboardHook.KeyDown += OnKeyboardHookKeyDown;
				_KeyboardHook.KeyUp += OnKeyboardHookKeyUp;
				KeyUp -= OnIxteZoKeyUp;
				KeyUp += OnIxteZoKeyUpForKeyboardHook;
			}
			else
			{
				PreviewKeyDown += OnPreviewKeyDown;
			}
			InputConfigPanel.KeyboardPressed += InputConfigPanel_KeyboardPressed;

			// Closing asks the top bar (or the exit dialog); the application's exit and the
			// session's save for exit close what the window opened.
			Closing += OnClosing;
			if (System.Windows.Application.Current != null)
				System.Windows.Application.Current.Exit += OnApplicationExit;
			SessionHandler.GetSessionHandler().SaveForExit += OnSaveForExit;

			// With switcher undo enabled, the switcher is handed the Undo and Redo buttons;
			// otherwise the grid holding them is collapsed.
			if (Entities.Versioning.SwitcherUndo) {
				Switcher.Switcher.BtnExpanderUndo = Undo;
				Switcher.Switcher.BtnExpanderRedo = Redo;
			}

			if (!Entities.Versioning.SwitcherUndo)
				Undo_Redo_grid.Visibility = Visibility.Collapsed;

			FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Switcher Construct Start", "STARTUP");
			Components.UI.Switcher.Switcher.Construct();

			if (string.Equals(Access.Setting("/surface/uses_nxgencs"), "true", StringComparison.OrdinalIgnoreCase))
			{
				// Each input change raised by the switcher is forwarded to the NxGenCS state
				// handler.
				Components.UI.Switcher.Switcher.process_Incoming_Source_Changes.InputChanged += (s, e) =>
				{
					Modules.UI.Shortcut_Delegates.NxGenCS.AbstractStateUIChanges.Process_Incoming_Source_Changes_InputChanged(s, e);
				};
			}

			FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP Switcher Construct Complete", "STARTUP");

			// Simple UI has three cases: the vmixCall product shows the simple tab set, _isHLC100
			// collapses every tab and shrinks the main switcher area to 138, and any other product
			// hides the Show tab and loads the simple tab unless it is Play3DTouch. The standard
			// UI swaps in the level-one brush for the theme brush set earlier.
			if (Entities.Versioning.SimpleUI)
			{
				if (prodType == FrameWork.Versions.Base.CLR.ProductType.vmixCall)
				{
					ParentTabControl_SimpleTabs.Visibility = Visibility.Visible;
					Show_Tab.Visibility = Visibility.Collapsed;
					LoadSimpleTab();
				}
				else if (_isHLC100)
				{
					Undo_Redo_grid.Visibility = Visibility.Collapsed;
					Simple_Tab.Visibility = Visibility.Collapsed;
					Standard_Tab.Visibility = Visibility.Collapsed;
					Show_Tab.Visibility = Visibility.Collapsed;
					Standard_border.Visibility = Visibility.Collapsed;

					Main_Switcher_Area.Height = 138;
					MEPane_Tabs_grid.Visibility = Visibility.Collapsed;

					SetupHLC100PaneView();
				}
				else
				{
					Show_Tab.Visibility = Visibility.Collapsed;

					if (prodType != FrameWork.Versions.Base.CLR.ProductType.Play3DTouch)
					{
						LoadSimpleTab();
					}
				}
			}
			else
			{
				SwitcherTabColor = (Brush)FindResource("UILevel1Brush");

				Simple_Tab.Visibility = Visibility.Collapsed;
				Show_Tab.Visibility = Visibility.Collapsed;
				SetupMainSwitcherPaneView();
			}

			// Branding selects the top bar. Only the lorvolin bar raises DefaultOutputChanged, and
			// its handler is attached before the bar is created.
			if (string.Equals("lorvolin", Access.Setting("/product/branding"), StringComparison.OrdinalIgnoreCase))
			{
				LorvolinTopBar.DefaultOutputChanged += TopBar_DefaultOutputChanged;
				TopBarControl = new LorvolinTopBar();
			}
			else
			{
				TopBarControl = new ZennoniaTopBar();
			}

			// This is a case-sensitive match on "true", unlike the OrdinalIgnoreCase checks used
			// for the other settings.
			if (Access.Setting("/features/led_control").Equals("true"))
			{
				m_LEDControl = new LEDControl();
			}

			// The top bar chosen above is placed in its grid only after the branding check, so
			// exactly one bar is added.
			GridForTopBar.Children.Add(TopBarControl);

			IsXamlInitialized = true;
			// The window stays hidden once built; the Loaded handler attached at the end of the
			// constructor runs later.
			Hide();

			TCXDLiveTab.HorizontalAlignment = HorizontalAlignment.Left;
			TCXDLiveTab.VerticalAlignment = VerticalAlignment.Stretch;

			#region VizAI - Initialize

			if (OutputConfigPanel.EnableVizAI)
			{
                Switcher.Switcher.AIMessageReceived += Switcher_AIMessageReceived;

				// Three plugins are registered, each with its install folder and the feature it
				// affects: the core plugin affects all features, NvVFX the green room and the pose
				// tracker gaze redirect. The same list instance is shared by the output panel and
				// the plugin checker.
				lstVizAIPlugins = new List<VizAIPlugin>();
				lstVizAIPlugins.Add(new VizAIPlugin() { PluginName = VizAIPluginName.VizAiCorePlugin, PluginPath = "C:\\Program Files\\selroto\\VizAI\\Plugins\\VizAiCorePlugin", AIFeatureAffected = VizAIFeatureAffected.All });
				lstVizAIPlugins.Add(new VizAIPlugin() { PluginName = VizAIPluginName.VizAiNvVFXPlugin, PluginPath = "C:\\Program Files\\selroto\\VizAI\\Plugins\\VizAiNvVFXPlugin", AIFeatureAffected = VizAIFeatureAffected.GreenRoom });
				lstVizAIPlugins.Add(new VizAIPlugin() { PluginName = VizAIPluginName.VizAiPoseTrackerPlugin, PluginPath = "C:\\Program Files\\selroto\\VizAI\\Plugins\\VizAiPoseTrackerPlugin", AIFeatureAffected = VizAIFeatureAffected.GazeRedirect });
				OutputConfigPanel.VizAIPlugins = lstVizAIPlugins;

				VizAIPluginChecker.VizAIPlugins = lstVizAIPlugins;
				if (VizAIPluginChecker.WasVizAIPluginEverInstalled() == true)
				{
					bool changeSettings = false;
					// This must follow the list setup above, because it looks up each saved plugin
					// by name in lstVizAIPlugins.
					bool loadSettingsSuccess = LoadAIPluginsSettings();

					//Check if VizAI Installer completed successfully
					if (VizAIPluginChecker.VizAIPluginInstallerCompletedSuccessfully() == true)
					{
						// A successful installer run clears every plugin's missing, notification
						// and error flags and resets both registry flags, and changeSettings
						// forces the new state to be saved.
						foreach (VizAIPlugin plugin in lstVizAIPlugins)
						{
							plugin.IsPluginMissing = false;
							plugin.IsNotificationPosted = false;
							plugin.SwitcherReportedError = false;
						}

						VizAIPluginChecker.SetRegisterEnablePluginsInstallation(false);
						VizAIPluginChecker.SetRegisterInstallationDueToMissingPlugins(false);
						changeSettings = true;
					}

					//Is there Any Plugin missing
					Tuple<Dictionary<VizAIPluginName, string>, bool> validationResults = VizAIPluginChecker.ValidateAllPlugins();

					Dictionary<VizAIPluginName, string> plugingsWithProblems = validationResults.Item1;
					// A save is needed if validation reports a change, the installer reset the
					// flags, or no saved plugin settings could be loaded.
					bool updateSettings = validationResults.Item2 || changeSettings || !loadSettingsSuccess;

					// Each plugin with a problem posts its message as a highest-priority
					// notification and is marked as notified, which also forces a save.
					foreach (var pair in plugingsWithProblems)
					{
						Components.UI.Config.NotificationSystem.Instance.AddMessage(pair.Value, Components.UI.Config.PriorityLevel.HighestPriority, false, true);
						VizAIPlugin plugin = VizAIPluginChecker.GetPluginByName(pair.Key);
						plugin.IsNotificationPosted = true;
						plugin.IsShowingNotification = true;
						updateSettings = true;
					}

					OutputConfigPanel.IsAIGazeCorrectionValid = VizAIPluginChecker.IsGazePluginValid;
					OutputConfigPanel.IsAIGreenRoomValid = VizAIPluginChecker.IsGreenRoomPluginValid;
					// The warning shows when the core plugin is invalid or when both feature
					// plugins are invalid; for example, a valid core with only the gaze plugin
					// invalid shows no warning.
					OutputConfigPanel.ShowAILibraryWarning = VizAIPluginChecker.IsCorePluginValid == false ||
						(VizAIPluginChecker.IsGazePluginValid == false && VizAIPluginChecker.IsGreenRoomPluginValid == false);

					//We need to update the settings if one or more plugins state has changed
					if (updateSettings)
					{
						// Saving is enabled only around this one save and is suppressed again
						// afterwards.
						SessionHandler.GetSessionHandler().SuppressSaving = false;
						VizAIPluginChecker.SaveAIPluginsCurrentStates();
						SessionHandler.GetSessionHandler().SuppressSaving = true;
						foreach (VizAIPlugin plugin in lstVizAIPlugins)
						{
							// Each plugin's previous state is recorded only after the save, so the
							// next comparison starts from what was just stored.
							plugin.IsPluginPreviousStateMissing = plugin.IsPluginMissing;
						}
					}

					// This runs after the panel's validity flags are set above.
					LoadAIConfiguration();
				}
			}

			#endregion VizAI - Initialize

			FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("SETUP TCHDLive Constructor Complete.", "STARTUP");

			this.Loaded += TCHDLive_Loaded;
		}

		#region VizAI - Methods

		/// <summary>
		/// Unknown plugin names are ignored; an errors attribute of exactly "1" means an error was
		/// reported and any other value means none. Any exception is swallowed so that a bad
		/// message does not leave this handler.
		/// </summary>
		private void Switcher_AIMessageReceived(object sender, XElement incomingMessage)
		{
			try
			{
				string pluginName = ControlsHelper.GetAttributeValue(incomingMessage, "plugin_name");
				VizAIPluginName vizAIPluginName;
				string errors = ControlsHelper.GetAttributeValue(incomingMessage, "errors");

				if (Enum.TryParse<VizAIPluginName>(pluginName, out vizAIPluginName))
				{
					VizAIPlugin plugin = VizAIPluginChecker.GetPluginByName(vizAIPluginName);
					OutputConfigPanel.SwitcherAIMessageReceived(plugin, errors == "1" ? true : false);
				}
			}
			catch
			{
				// message process issue.
				return;
			}
		}

		/// <summary>
		/// Returns false when the session has no ai_plugins element, which makes the constructor
		/// save fresh settings. It then reads ai_plugin_0, ai_plugin_1 and so on, up to the
		/// total_plugins attribute when that parses as an integer and 6 otherwise, and stops at the
		/// first missing element.
		/// </summary>
		private bool LoadAIPluginsSettings()
		{
			VizAIPluginName pluginName;
			SessionHandler session = SessionHandler.GetSessionHandler();

			int AI_PLUGINS_TOTAL = 6; //Current available AI Plugins
			string elementTag = $"ai_plugins";

			if (session.GetXmlElement(elementTag) == null)
				return false;

			string value = session.GetAttribute("total_plugins", elementTag);
			int tempInt = 0;
			if (int.TryParse(value, out tempInt))
				AI_PLUGINS_TOTAL = tempInt;

			//Look for first ai_plugin element and validate
			for (int i = 0; i < AI_PLUGINS_TOTAL; i++)
			{
				elementTag = $"ai_plugin_{i}";
				if (session.GetXmlElement(elementTag) == null)
					break;

				string pluginNameString = session.GetAttribute("plugin_name", elementTag);
				string isPluginMissing = session.GetAttribute("is_plugin_missing", elementTag);
				string isNotificationPosted = session.GetAttribute("is_notification_posted", elementTag);
				string switcherReportedError = session.GetAttribute("switcher_reported_error", elementTag);

				if (Enum.TryParse<VizAIPluginName>(pluginNameString, out pluginName))
				{
					// First throws InvalidOperationException if a name parses as a valid plugin
					// name but is not in lstVizAIPlugins.
					VizAIPlugin plugin = lstVizAIPlugins.Where(x => x.PluginName == pluginName).First();
					// A flag counts as set only when its attribute is exactly "1"; any other
					// value, including a missing attribute, reads as false.
					plugin.IsPluginPreviousStateMissing = (isPluginMissing == "1" ? true : false);
					plugin.IsNotificationPosted = (isNotificationPosted == "1" ? true : false);
					plugin.SwitcherReportedError = (switcherReportedError == "1" ? true : false);
				}
			}

			return true;
		}

		/// <summary>
		/// Reads physical_input_0 to physical_input_3; unlike the plugin loader above, a missing
		/// element is skipped and the loop goes on to the next one.
		/// </summary>
		private string LoadAIPhysicalInput()
		{
			SessionHandler session = SessionHandler.GetSessionHandler();

			StringBuilder returnedStringXmlBody = new StringBuilder(INITIAL_AI_XML_BODY_SIZE);

			StringBuilder sbFeatureElement = new StringBuilder(AI_XML_FEATURES_SIZE);

			AIData aiData;

			//'Iterate over all Physical Inputs
			int physicalInputCount = 4;// as of today we could bring any number from the settings file,
									   //as we know we are using just 4 physical inputs we will load specify the number.

			int tempInt = 0;
			int tempIndex = 0;

			Dictionary<int, List<bool>> mapInputToAIFeatureStates = new Dictionary<int, List<bool>>();

			// The panel ignores UI events while the rows below are filled in, so these assignments
			// are not handled as user edits.
			OutputConfigPanel.AIIgnoreUIEvents = true;

			//First validate elements exists.
			for (int i = 0; i < physicalInputCount; i++)
			{
				sbFeatureElement.Clear();

				string elementTag = $"physical_input_{i}";
				if (session.GetXmlElement(elementTag) != null)
				{
					string physicalInputNumber = session.GetAttribute("physical_input_number", elementTag);
					string uiRowNumber = session.GetAttribute("ui_row_nbr", elementTag);
					string isActive = session.GetAttribute("is_active", elementTag);
					string target = session.GetAttribute("target", elementTag);
					string gazeCorrected = session.GetAttribute("gaze_redirect", elementTag);
					string greenBlurred = session.GetAttribute("green_blurred", elementTag);
					string greenRemoved = session.GetAttribute("green_removed", elementTag);

					if (int.TryParse(uiRowNumber, out tempInt))
					{
						// ui_row_nbr is 1-based, so row 1 fills AIDataCollection[0].
						tempIndex = tempInt - 1;
						aiData = OutputConfigPanel.AIDataCollection[tempIndex];

						aiData.IsChecked = (isActive == "1" ? true : false);
						aiData.SelectedTarget = target == "" ? Strings.None : target;
						aiData.PhysicalInputNumber = physicalInputNumber;
						aiData.GazeCorrection = (gazeCorrected == "1" ? true : false);
						aiData.GreenScreenBlurred = (greenBlurred == "1" ? true : false);
						aiData.GreenScreenRemoved = (greenRemoved == "1" ? true : false);

						// Gaze takes priority over blur and blur over removal (indexes 1, 2 and
						// 3); if none is set, the row keeps its current feature index.
						if (aiData.GazeCorrection)
							aiData.SelectedAIFeatureIndex = 1;
						else if (aiData.GreenScreenBlurred)
							aiData.SelectedAIFeatureIndex = 2;
						else if (aiData.GreenScreenRemoved)
							aiData.SelectedAIFeatureIndex = 3;

						// Only checked rows that have an input number contribute. Rows naming the
						// same switcher input merge their feature flags into one entry, and
						// Convert.ToInt32 throws FormatException on a non-numeric number.
						if (aiData.IsChecked && !string.IsNullOrEmpty(physicalInputNumber))
						{
							int switcherInputNumber = Convert.ToInt32(physicalInputNumber);
							if (!mapInputToAIFeatureStates.ContainsKey(switcherInputNumber))
							{
								mapInputToAIFeatureStates.Add(switcherInputNumber, new List<bool> { false, false, false });
							}

							if (aiData.GazeCorrection)
								mapInputToAIFeatureStates[switcherInputNumber][0] = true;
							if (aiData.GreenScreenBlurred)
								mapInputToAIFeatureStates[switcherInputNumber][1] = true;
							if (aiData.GreenScreenRemoved)
								mapInputToAIFeatureStates[switcherInputNumber][2] = true;

							//Lets confirm there is a source there.
							var switcherInput = Components.UI.Switcher.Switcher.TheColumnList.FirstOrDefault(x => x.SwitcherInputNumber == switcherInputNumber);
							if (switcherInput != null && switcherInput.Input != null)
							{
								switcherInput.Input.AiEnabled = true;
							}

						}
					}
				}
			}

			OutputConfigPanel.AIIgnoreUIEvents = false;

			foreach (var kvp in mapInputToAIFeatureStates)
			{
				sbFeatureElement.Clear();

				// A feature is written only if its plugin is valid, and features are joined with
				// commas; for example, input 2 with gaze and blur set and both plugins valid gives
				// feature="gaze_redirect,greenscreen_blur".
				if (kvp.Value[0] && VizAIPluginChecker.IsGazePluginValid)
				{
					sbFeatureElement.Append("gaze_redirect");
				}

				if (kvp.Value[1] && VizAIPluginChecker.IsGreenRoomPluginValid)
				{
					if (sbFeatureElement.Length > 0)
					{
						sbFeatureElement.Append(",");
					}

					sbFeatureElement.Append("greenscreen_blur");
				}

				if (kvp.Value[2] && VizAIPluginChecker.IsGreenRoomPluginValid)
				{
					if (sbFeatureElement.Length > 0)
					{
						sbFeatureElement.Append(",");
					}

					sbFeatureElement.Append("greenscreen_remove");
				}

				// An input whose features are all filtered out is still written, with an empty
				// feature attribute.
				returnedStringXmlBody.Append($"<physical_input physical_input_number=\"{kvp.Key}\" feature=\"{sbFeatureElement.ToString()}\" />");
			}

			// The elements are simply joined with no enclosing root element, and the result is
			// empty when no row was active.
			return returnedStringXmlBody.ToString();
		}

		#endregion VizAI - Methods
	}
}
