/*
 * Main switcher window. The constructor wires timers, workspaces, external source change handlers
 * and overlay property listeners, and OnLoaded later hooks the native window procedure and starts
 * a background thread for shortcut state updates. Shortcut feedback goes from the Shortcuts event
 * into a blocking queue; that thread drains the queue into published pages and a shortcut state
 * configuration guarded by a lock. HTML overlays for external inputs are added or removed through
 * a button that toggles the matching alpha compose input, and resolution edits to that input are
 * debounced before the HTML host is resized. Native mouse messages over preview windows become WPF
 * routed events, window geometry is recomputed from the attached displays when display settings
 * change, and on closing the sources, latencies, workspaces and grab paths are written back to the
 * session and serialized settings.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml.Linq;
using System.Windows.Data;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using API;
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.Models;
using Application.TORRALIX.Bridge.Common.Services;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Application.TORRALIX.Bridge.UI;
using Application.TORRALIX.Bridge.UI.ViewModels;
using Application.TORRALIX.Bridge.UI.Views;
using Application.TORRALIX.Common;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Ext;
using Components.UI.Ext.Controls;
using Components.UI.RemoteCapture;
using Components.UI.RemoteCapture.Controls;
using Components.UI.RemoteCapture.Workspaces;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.WebBrowser;
using Components.UI.WindowedControls;
using FrameWork.Win32Utilities;
using Framework.UI;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using Framework.UI.Video;
using Framework.UI.Video.AlphaCompose;
using Framework.UI.Video.External;
using Framework.UI.Video.Network.Output;
using Framework.UI.Video.WebServer;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using AlphaComposeConfiguration = Framework.UI.Video.AlphaCompose.Configuration;
using AlphaComposeInput = Framework.UI.Video.AlphaCompose.Input;
using ExternalInput = Framework.UI.Video.External.Input;

namespace TeldeFen
{
	using NativeMethods = Components.UI.RemoteCapture.NativeMethods;

	public partial class MainWindow : RemoteCaptureWindow
	{
		/// <summary>
		/// Distinct images whose size changed since the configuration panel last opened; OnOpened
		/// writes the count to debug output and then empties the set.
		/// </summary>
		private HashSet<System.Windows.Controls.Image> m_ImagesLoaded = new();

		#region Private variables

		/// <summary>
		/// Set only by SetWindowMode. When true, the main grid follows the window size and the
		/// secondary workspace selector is disabled.
		/// </summary>
		private bool m_IsInWindowMode;

		#region Shortcuts support

		/// <summary>
		/// Unbounded queue between OnUpdateStateWebPage, which adds on whatever thread raises the
		/// event, and the ShortcutStatesProcessor thread, which takes items in arrival order. Items
		/// added before OnLoaded starts that thread wait here.
		/// </summary>
		private readonly BlockingCollection<FeedbackEventArgs> _ShortcutStatesFc4Queue = new BlockingCollection<FeedbackEventArgs>(new ConcurrentQueue<FeedbackEventArgs>());


		/// <summary>
		/// Ndi Bridge Real-Time Viewer Window Obj (WPF Window)
		/// </summary>
		private BridgeWindow _bridgePopup = null;

		/// <summary>
		/// Pages published for shortcuts: one "state.&lt;name&gt;" page per shortcut from the
		/// queue, plus the whole "shortcut_states" XML document.
		/// </summary>
		private PageDictionary m_shortcut_pgDic = new PageDictionary();
		#endregion

		protected bool m_IsSourceManagerOpen;
		/// <summary>
		/// Loaded once in AddShortcutStatestoWebPage. Each child carries a "name" attribute, and
		/// OnShortcutStateChanged rewrites its "value" attribute.
		/// </summary>
		private XElement m_shortcut_states_xml = null;

		/// <summary>
		/// Serializes the lazy creation and editing of _shortcutStateConfiguration in
		/// ProcessUpdateStateWebPage.
		/// </summary>
		private object _ShortcutStatesFc4Lock = new object();

		/// <summary>
		/// Created on the first shortcut update that the queue thread processes.
		/// </summary>
		private ShortcutStateConfiguration _shortcutStateConfiguration = null;
		/// <summary>
		/// Host suffix that an overlay address must end with; it is also passed to the HTML host
		/// when an overlay opens. Because it starts with a dot, a host equal to the suffix without
		/// the dot does not match.
		/// </summary>
		private string _allowedOverlayURL = ".flowics.com";
		#endregion

		#region Contructor

		public MainWindow(App theApp)
		{
			// Display settings and serialized settings are taken from the app only when one is
			// passed, and ClearWindows runs only when display settings exist.
			m_App = theApp;
			if (m_App != null)
			{
				m_SwitcherDisplaySettings = m_App.SwitcherDisplaySettings;

				if (m_SwitcherDisplaySettings != null)
					ClearWindows();

				m_SerializedSettings = new SerializedSettings(m_App.NumInputs);
			}

			// The manager is created here, but its Initialize call waits for the
			// window-initialized event handled by OnMainWindowInitialized.
			m_shortcutManager = new ShortcutManager(this);
			OnWindowInitializedEvent += OnMainWindowInitialized;

			InitTallyStates();
			this.SetupExtConfigViewModels();

			m_MachineInfo = new MachineInfo();

			HandlePopupActions();

			// Named XAML elements used below, such as AudioRoutingPane, VgaContainer and
			// Configuration_panel_popup, exist only after InitializeComponent.
			InitializeComponent();

			// Without audio routing support, the levels sub-heading is hidden through a style
			// rather than removed.
			if (m_App.SupportsAudioRouting == true)
				ConfigureAudioRouting(AudioRoutingPane);
			else
				AudioLevelsSubExpander.Style = (Style)FindResource("HideLevelsSubHeadingStyle");

			// Every two seconds OnMouseTimerTick decides whether to hide the cursor during
			// full-frame preview.
			m_MouseTimer = new DispatcherTimer();
			m_MouseTimer.Interval = TimeSpan.FromSeconds(2);
			m_MouseTimer.Tick += OnMouseTimerTick;
			m_MouseTimer.Start();

			// Created stopped. OnOverlayBackgroundResolutionPropertyChanged starts it, and the
			// tick handler stops it once no resolution change is pending.
			m_OverlayResDebouceTimer = new DispatcherTimer();
			m_OverlayResDebouceTimer.Interval = TimeSpan.FromMilliseconds(200);		// 200 millisecond debounce time for changes
			m_OverlayResDebouceTimer.Tick += OnOverlayResDebounceTimerTick;
		
			Activated += OnMainWindowActivated;
			Deactivated += OnMainWindowDeactivated;

			if (m_App.SupportSecondaryMonitor == true)
			{
				m_VgaScreen = new VGAScreen(this);

				// The VGA screen is built in all cases but added to the visual tree only outside
				// the designer.
				if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this) == false)
					VgaContainer.Children.Add(m_VgaScreen);
			}
			
			m_SetupConfigPopup = Configuration_panel_popup;

			// Workspaces are populated before the buttons so that the restored selection in
			// InitWorkspacesButtons finds a workspace with a matching tag.
			InitWorkspaces();
			InitWorkspacesButtons();

			m_PrimaryInputContainer = InputsContainer;
			
			if (m_App.SupportsFullFramePreview == true)
				InitFullFrameWorkspaces();

			// Each display settings change reapplies the current window mode, which recomputes
			// window bounds and grid placement.
			DisplayManager.DisplaySettingChanged += OnDisplaySettingsChanged;

			SetMediaControllerMediaAddedEvents();
			HandleExtInputVideoSourceChanges();
			HandleExtInputAudioSourceChanges();
			HandleExtOutputVideoSourceChanges();
			// Now that everything is up and running:  Let's set up our shortcut states to webpage stuff
			AddShortcutStatestoWebPage();

			// The event only enqueues feedback; the thread started in OnLoaded does the
			// processing.
			Shortcuts.GetShortcuts().UpdateStateWebPage += OnUpdateStateWebPage;

			// Set up the Flowics related item
			if(SupportsFlowics == true)
				ExtVideoSourceMenu.AddFlowicsSelected += ExtVideoSourceMenu_AddFlowicsSelected;

			// Keeps the bridge button text and HasNdiToolsInstalled in step with the tools check.
			ndiVersionChecker.IsNdiToolsInstalledChanged += NdiVersionChecker_HasNdiToolsInstalledChanged;

			BridgeButtonText = Strings.JoinNDIBridge;

			// setup our overlay change listeners
			for(int ii = 0; ii < AlphaComposeConfiguration.Inputs.Count; ii++)
			{
				// Every alpha compose input reports property changes, but the handler acts only on
				// enabled inputs in the overlay slots past the physical inputs.
				AlphaComposeConfiguration.Inputs[ii].PropertyChanged += OnOverlayBackgroundResolutionPropertyChanged;
			}

			// Set last. ProcessOutputVideoSourceChanged removes duplicate output sources only once
			// this is true, so output changes raised during construction skip that step.
			IsWindowInitialized = true;
		}

		#endregion

		/// <summary>
		/// These pass through to the app, so their values follow the app's configuration.
		/// </summary>
		public bool SupportsFlowics => m_App.SupportsFlowics;
		public bool SupportsFlowicsAsOverlay => m_App.SupportsFlowicsAsOverlay;
		public AlphaComposeConfiguration AlphaComposeConfiguration => m_App.AlphaComposeConfiguration;

		private void OnOverlayBackgroundResolutionPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only enabled inputs at or beyond the physical input count react. Example with 4
			// physical inputs: BufferInd 5 changing XRes to 1280 is recorded, while BufferInd 2 is
			// ignored.
			if(sender is not AlphaComposeInput chg)
				return;

			// if we are in the computer inputs, but are an overlay, let's get the respective HTML clients to change their resolutions
			if (chg.BufferInd >= m_App.SwitcherInputSettings.PhysicalInputs.Count && chg.Enabled == true)
			{
				// did resolution change
				if (e.PropertyName.Equals("XRes") || e.PropertyName.Equals("YRes"))
				{
					// only want valid resets
					if(chg.XRes > 16 && chg.YRes > 16)
					{
						// Replaces any pending entry for the same buffer, so only the newest
						// resolution and its Unix millisecond timestamp are kept per overlay.
						m_OverlayDebounceDict[chg.BufferInd] = new Components.UI.RemoteCapture.TeldeFenWindow.ResolutionDebounceInfo { Time = DateTimeOffset.Now.ToUnixTimeMilliseconds(), Xres = chg.XRes, Yres = chg.YRes };
						m_OverlayResDebouceTimer.Start();
					}
				}
			}
		}

		protected void OnOverlayResDebounceTimerTick(object? sender, EventArgs e)
		{
			long stableMs = 1500;
			var now = DateTimeOffset.Now.ToUnixTimeMilliseconds();

			// Copy keys to avoid modification during enumeration
			foreach (var key in m_OverlayDebounceDict.Keys.ToList())
			{
				// An entry is applied on the first tick at least stableMs after its last change.
				// Example: a change at 10 000 ms is applied on a tick at or after 11 500 ms, and
				// any later change pushes that back. The last argument is true for portrait sizes
				// such as 1080x1920.
				if (m_OverlayDebounceDict.TryGetValue(key, out var info) && now - info.Time >= stableMs)
				{
					// Stable for enough time — trigger your action
					Components.UI.WebBrowser.Utilities.SetViewSize(key, info.Xres, info.Yres, info.Xres < info.Yres);
					// Only entries that were applied are removed. Newer entries stay and are
					// checked again on the next tick.
					m_OverlayDebounceDict.TryRemove(key, out _);
				}
			}

			// The timer stops only when the dictionary is empty; the next qualifying change starts
			// it again.
			if (m_OverlayDebounceDict.TryGetNonEnumeratedCount(out int count) && count == 0)
			{
				m_OverlayResDebouceTimer.Stop();
			}
		}

		private bool IsUrlAllowed(string url)
		{
			// Rejects null, empty and non-absolute addresses, then compares only the parsed host
			// with the suffix, ignoring letter case.
			if (string.IsNullOrEmpty(url)) return false;

			// Parse the host from the URL
			if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
				return false;

			// Check if the host ends with the allowed suffix
			return uri.Host.EndsWith(_allowedOverlayURL, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Toggles the overlay for the clicked input. Its state lives in
		/// AlphaComposeConfiguration.Inputs at SwitcherIn plus the physical input count; for
		/// example, with 4 physical inputs, SwitcherIn 1 uses slot 5.
		/// </summary>
		private void AddOverlayBtn_Click(object sender, RoutedEventArgs e)
		{
			if (sender is not Button addBtn)
				return;

			bool HasOverlay = false;

			ExternalInputSourceController? controller = addBtn.DataContext as ExternalInputSourceController;

			if (controller == null)
				return;

			// DANGER DANGER, m_App.AlphaComposeConfiguration.Inputs will always have +4 inputs in it because
			//	we add in the max number of supported views.
			AlphaComposeInput? inputOverlay = null;

			// if the view has been instantiated already, then grab it's Enabled state info
			// NOTE: we must pad by the number of physical inputs as the AlphaComposeConfiguration.Inputs ref contains an entrie set
			//			for that reserved input as well.
			if (AlphaComposeConfiguration.Inputs.Count > (controller.SwitcherIn + m_App.SwitcherInputSettings.PhysicalInputs.Count))
			{
				// The slot is read only when the list is long enough; otherwise the overlay counts
				// as absent and default resolution values are used.
				inputOverlay = AlphaComposeConfiguration.Inputs[controller.SwitcherIn + m_App.SwitcherInputSettings.PhysicalInputs.Count];

				if (inputOverlay != null)
				{
					HasOverlay = inputOverlay.Enabled;
				}
			}

			// if we don't have an overlay, let's check the button
			if (HasOverlay == false)
			{
				// Build out the URL
				string url = m_App.FlowicsDefaultUrl;  // This will be the default URL for the alpha compose( flowics )
				// Defaults are used when there is no slot or when its stored dimensions are zero
				// or negative.
				int xRes = 1920;
				int yRes = 1080;

				if(inputOverlay != null)
				{
					if (inputOverlay.XRes > 0)
					    xRes = inputOverlay.XRes;
					if (inputOverlay.YRes > 0)
					    yRes = inputOverlay.YRes;
				}

				// Start up the HTML host
				string addr = Components.UI.WebBrowser.Controller.OpenWebBrowser(this, -1, url, xRes, yRes, (xRes < yRes), true, true, m_App.FlowicsHasMaxResolution, 3840, 2160, false, true, true, _allowedOverlayURL);
				if (IsUrlAllowed(addr) == false)
				    return;

				// The tuple carries width, height and a portrait flag. The physical input count is
				// passed so the source can be tied to the same padded slot.
				controller.AddOrUpdateHtmlSource(addr, true, m_App.SwitcherInputSettings.PhysicalInputs.Count, new Tuple<int, int, bool>(xRes, yRes, xRes < yRes));

				// Object source added
				HasOverlay = true;

				addBtn.Content = Strings.RemoveOverlay;
			}
			else		// otherwise, we remove the overlay
			{
				// The host is shut down by the same padded slot index used when it was opened.
				Components.UI.WebBrowser.Utilities.ShutdownHtmlHost(controller.SwitcherIn + m_App.SwitcherInputSettings.PhysicalInputs.Count);

				// Possibility of multiple HTML Sources so look in the listed source list for the URL to delete
				List<ExternalSourceModel> sourceModelsToDelete = controller.ExtInputVM.ExtInSourceList.Where(src => (src.URL != null && src is HtmlSourceModel) && (src as HtmlSourceModel)?.IsFlowicsOverlayForInd >= 0).ToList();
				if (sourceModelsToDelete.Count > 0)
				{
					sourceModelsToDelete.ForEach(x =>
					{
						if (x as HtmlSourceModel is HtmlSourceModel flo && flo.IsFlowicsOverlayForInd == controller.SwitcherIn)
							controller.RemoveSource(x);
					});
				}

				// Object source removed
				addBtn.Content = Strings.AddOverlay;

				HasOverlay = false;
			}

			// Enabled is written inside a ChangeBlock, and the write repeats until ChangedAndSync
			// returns true. If the slot does not exist, the method returns without writing.
			using (RootViewModel.ChangeBlock change = new RootViewModel.ChangeBlock(AlphaComposeConfiguration))
			{
				do
				{
					AlphaComposeInput? inputOverlay2 = null;

					// do we have at least an allocated object for the alpha compose input?
					if (AlphaComposeConfiguration.Inputs.Count > (controller.SwitcherIn + m_App.SwitcherInputSettings.PhysicalInputs.Count))
					{
						inputOverlay2 = AlphaComposeConfiguration.Inputs[controller.SwitcherIn + m_App.SwitcherInputSettings.PhysicalInputs.Count];
					}

					if (inputOverlay2 == null)
						return;

					inputOverlay2.Enabled = HasOverlay;
				}
				while (!m_App.AlphaComposeConfiguration.Owner.ChangedAndSync(change));
			}
		}

		private void NdiVersionChecker_HasNdiToolsInstalledChanged(object sender, bool hasNdiTools)
		{
			// Without the tools, the button text explains the requirement.
			BridgeButtonText = hasNdiTools ? Strings.JoinNDIBridge : Strings.BridgeRequiresNdiTools;
			HasNdiToolsInstalled = hasNdiTools;
		}

		/// <summary>
		/// Menu path for adding an HTML source. The host opens at 0x0 with no host suffix
		/// restriction, and the source is added with overlay index 0 and no resolution tuple; alpha
		/// compose Enabled is left unchanged.
		/// </summary>
		private void ExtVideoSourceMenu_AddFlowicsSelected(object? sender, ExternalInputSourceControllerArgs args)
		{
			var controller = args?.ExternalInputSourceController;

			if (controller == null)
				return;

			string url = m_App.FlowicsDefaultUrl;  // This will be the default URL for the alpha compose( flowics )

			// Start up the HTML host
			// Use a default resolution in the event the host is not alpha compose
			string addr = Components.UI.WebBrowser.Controller.OpenWebBrowser(this, -1, url, 0, 0, false, true, true, m_App.FlowicsHasMaxResolution, 3840, 2160, false, false, false, null);

			controller.AddOrUpdateHtmlSource(addr, true, 0, null);
		}


		private void OnUpdateStateWebPage(object? sender, FeedbackEventArgs fargs)
		{
			// Runs on the caller's thread and never blocks, because the collection is unbounded.
			_ShortcutStatesFc4Queue.Add(fargs);            
		}

		private void ProcessUpdateStateWebPage(FeedbackEventArgs fargs)
		{
			if (m_shortcut_pgDic == null) return;

			// The per-shortcut page is updated outside the lock, and only the configuration edit
			// below is serialized.
			m_shortcut_pgDic.UpdatePage("state." + fargs.ShortcutName, ShortcutsServer.GenerateShortcutStateTag(fargs));
			lock (_ShortcutStatesFc4Lock)
			{
				if (_shortcutStateConfiguration == null)
				{
					_shortcutStateConfiguration = new ShortcutStateConfiguration("ShortcutState.configuration");
				}
				using (RootViewModel.ChangeBlock change = new RootViewModel.ChangeBlock(_shortcutStateConfiguration))
				{
					do
					{
						// Look for the specific shortcut
						ShortcutEntry? se = _shortcutStateConfiguration.Entries.ToList().Where(entry => entry != null && entry.Name != null && entry.Name.Equals(fargs.ShortcutName)).FirstOrDefault();
						if (se == null)		// if it does not exist add it
						{
							// A default entry is appended and then taken as the last element, so
							// the fields written below fill the new row.
							_shortcutStateConfiguration.AddDefaultItemToList("Entries");
							se = _shortcutStateConfiguration.Entries.Last();
						}

						// Then "modify" it
						se.Name = fargs.ShortcutName;
						// Example: a boolean value true gives Type "System.Boolean" and Value
						// "True". A null value gives empty strings for both, and a null sender is
						// stored as the text "null".
						se.Sender = fargs.SenderName == null ? "null" : fargs.SenderName;
						se.Type = fargs.Value == null ? "" : fargs.Value.GetType().ToString();
						se.Value = fargs.Value == null ? "" : fargs.Value.ToString();
					}
					while (!_shortcutStateConfiguration.Owner.ChangedAndSync(change));
				}
			}
		}

		#region Shortcut methods

		/// <summary>
		/// Updates the value attribute of the first element whose name matches. SetAttributeValue
		/// with a null value removes the attribute. The whole document is republished only when a
		/// match was found.
		/// </summary>
		private void OnShortcutStateChanged(object? sender, FeedbackEventArgs e)
		{
			if (m_shortcut_states_xml == null) return;
			bool shortcutFound = false;

			if (m_shortcut_pgDic == null) return;

			foreach (var shortcut in m_shortcut_states_xml.Elements())
			{
				string? t = shortcut.Attribute("name")?.Value;
				if (string.IsNullOrEmpty(t)) continue;

				if (e.ShortcutName == t)
				{
					shortcut.SetAttributeValue("value", e.Value);
					shortcutFound = true;
					break;
				}
			}
			if (shortcutFound)
			{
				m_shortcut_pgDic.UpdatePage("shortcut_states", m_shortcut_states_xml.ToString());
			}
		}
		#endregion

		private void ShortcutStatesProcessor()
		{
			// The shutdown check runs only between items because Take blocks while the queue is
			// empty. The thread is a background thread, so it does not keep the process alive.
			while (System.Windows.Application.Current.Dispatcher.HasShutdownStarted == false)
			{
				FeedbackEventArgs e = _ShortcutStatesFc4Queue.Take();

				ProcessUpdateStateWebPage(e);
			}
		}

		private void AddShortcutStatestoWebPage()
		{
			Shortcuts shortcuts = Shortcuts.GetShortcuts();
			// Each child's name attribute is used as the key to attach OnShortcutStateChanged, so
			// every named state in the XML feeds the shortcut_states page.
			m_shortcut_states_xml = shortcuts.GetShortcutStatesInfo();

			if (m_shortcut_states_xml != null)
			{
				foreach (XElement elementChild in m_shortcut_states_xml.Elements())
				{
					string? pageName = elementChild.Attribute("name")?.Value;
					shortcuts.AttachToStateChange(pageName, OnShortcutStateChanged);
				}
			}
		}

		/// <summary>
		/// Attach shortcut event handlers here
		/// </summary>
		private void OnMainWindowInitialized(object sender, EventArgs e)
		{
			// Initialization is deferred to this event because the manager was created in the
			// constructor before the window finished initializing.
			if (m_shortcutManager != null)
			{
				m_shortcutManager.Initialize();
			}
		}

		#region Initialization/Minimization

		protected void InitWorkspacesButtons()
		{
			// With a secondary monitor, buttons come from both monitor panels; otherwise only the
			// solo panel fills the primary list.
			if (m_App.SupportSecondaryMonitor == true)
			{
				foreach (UIElement element in DisplayMonitor1.Children.Cast<UIElement>())
				{
					RadioButton? button = UiUtils.GetVisualChild<RadioButton>(element);

					if (button != null)
						m_PrimaryMonitorButtons.Add(button);
				}

				foreach (UIElement element in DisplayMonitor2.Children.Cast<UIElement>())
				{
					RadioButton? button = UiUtils.GetVisualChild<RadioButton>(element);

					if (button != null)
						m_SecondaryMonitorButtons.Add(button);
				}
			}
			else
			{
				foreach (UIElement element in SoloMonitor.Children.Cast<UIElement>())
				{
					RadioButton? button = UiUtils.GetVisualChild<RadioButton>(element);

					if (button != null)
						m_PrimaryMonitorButtons.Add(button);
				}
			}

			if (m_PrimaryMonitorButtons.Count > 0)
			{
				int selectedPrimaryMonitorIndex = SerializedSettings.PrimaryMonitorWorkspace;
				// The saved index is used only when it is in range; otherwise it falls back to 0.
				// Example: a saved 4 with 3 buttons, or the -1 that OnSaveForExit stores when no
				// workspace matched, both select button 0.
				int primaryMonitorIndex = selectedPrimaryMonitorIndex >= 0 && selectedPrimaryMonitorIndex < m_PrimaryMonitorButtons.Count ? selectedPrimaryMonitorIndex : 0;

				// Passing null event args is allowed because OnSelectWorkspace reads only the
				// sender.
				OnSelectWorkspace(m_PrimaryMonitorButtons[primaryMonitorIndex], null);
			}

			if (m_SecondaryMonitorButtons.Count > 0)
			{
				int selectedSecondaryMonitorIndex = SerializedSettings.SecondaryMonitorWorkspace;
				int secondaryMonitorIndex = selectedSecondaryMonitorIndex >= 0 && selectedSecondaryMonitorIndex < m_SecondaryMonitorButtons.Count ? selectedSecondaryMonitorIndex : 0;

				OnSelectWorkspace(m_SecondaryMonitorButtons[secondaryMonitorIndex], null);
			}
		}

		protected void InitWorkspaces()
		{
			// Nothing is populated unless both workspace lists exist.
			if (m_InputWorkspaces == null || m_VgaWorkspaces == null) return;

			PopulateWorkSpaces(m_InputWorkspaces, true);
			PopulateWorkSpaces(m_VgaWorkspaces, false);
		}

		private void AdjustDisplaySizes()
		{
			// Flushes pending measure, render and layout so that SetupLayoutContainers works from
			// the current layout, including the PointToScreen call it makes.
			InvalidateMeasure();
			InvalidateVisual();
			UpdateLayout();

			SetupLayoutContainers();
		}

		private void SetWindowMode(bool windowMode)
		{
			m_IsInWindowMode = windowMode;

			// Both handlers are removed before being re-added, so repeated calls from
			// OnDisplaySettingsChanged leave each handler attached at most once.
			SizeChanged -= OnSizeChanged;
			SizeChanged -= OnWindowModeSizeChanged;

			// The window is borderless, non-resizable and in the normal state;
			// SetupLayoutContainers sets its position and size.
			WindowStartupLocation = WindowStartupLocation.Manual;
			ResizeMode = ResizeMode.NoResize;
			WindowStyle = WindowStyle.None;
			WindowState = WindowState.Normal;

			AdjustDisplaySizes();

			SizeChanged += OnSizeChanged;

			if (windowMode)
				SizeChanged += OnWindowModeSizeChanged;

			InvalidateMeasure();
			InvalidateVisual();
			UpdateLayout();

			DeferRefresh(100);

			// The secondary workspace selector stays usable only with an attached secondary
			// display that reports display modes and outside window mode; otherwise it is disabled
			// and drawn at half opacity.
			bool secondaryWorkspaceEnabled = DisplayManager.SecondaryDisplay.IsAttached && DisplayManager.SecondaryDisplay.SupportedDisplayModes != null && IsInWindowMode() == false;

			DisplayMonitor2.IsEnabled = secondaryWorkspaceEnabled;
			DisplayMonitor2.Opacity = secondaryWorkspaceEnabled ? 1.0 : 0.5;
		}

		private bool IsInWindowMode()
		{
			return m_IsInWindowMode;
		}

		private void SetupLayoutContainers()
		{
			// Divides raw display coordinates into WPF units. Example: PrimaryDpi 150 gives 1.5,
			// so a 2880-wide display becomes 1920 units wide.
			double SCALING_FACTOR = Display.PrimaryDpi / 100d;

			// Slot 0 pairs with MainGrid and slot 1 with VgaContainer by index. The secondary slot
			// is filled only when that display is attached and the app has four inputs; a null
			// slot collapses its grid below.
			Display[] displays = new[] 
			{ 
                DisplayManager.PrimaryDisplay, 

                DisplayManager.SecondaryDisplay.IsAttached && m_App.HasFourInputs == true ? DisplayManager.SecondaryDisplay : 
                    null, 
			};


			Grid[] containerGrids = new[]
			{
				MainGrid,
				VgaContainer
			};

			// Null slots sort as 0 and are then removed, so each ordered list holds only real
			// displays and index 0 is the leftmost or topmost one.
			List<Display> displaysOrderedByLeft = displays.OrderBy(display => display == null ? 0 : display.CurrentDisplayMode.Left).ToList();
			List<Display> displaysOrderedByTop = displays.OrderBy(display => display == null ? 0 : display.CurrentDisplayMode.Top).ToList();
			List<Display> displaysOrderedByMaxLeft = displays.OrderBy(display => display == null ? 0 : display.CurrentDisplayMode.Left + display.CurrentDisplayMode.Width).ToList();
			List<Display> displaysOrderedByMaxTop = displays.OrderBy(display => display == null ? 0 : display.CurrentDisplayMode.Top + display.CurrentDisplayMode.Height).ToList();

			displaysOrderedByLeft.RemoveAll(item => item == null);
			displaysOrderedByTop.RemoveAll(item => item == null);
			displaysOrderedByMaxLeft.RemoveAll(item => item == null);
			displaysOrderedByMaxTop.RemoveAll(item => item == null);

			// The window spans the union of the displays. Example at scale 1: primary at 0,0 and
			// secondary at 1920,0, each 1920x1080, give Left 0, Top 0, Width 3840 and Height 1080.
			Left = displaysOrderedByLeft[0].CurrentDisplayMode.Left / SCALING_FACTOR;
			Top = displaysOrderedByTop[0].CurrentDisplayMode.Top / SCALING_FACTOR;

			Width = (displaysOrderedByMaxLeft.Last().CurrentDisplayMode.Left + displaysOrderedByMaxLeft.Last().CurrentDisplayMode.Width - displaysOrderedByLeft[0].CurrentDisplayMode.Left) / SCALING_FACTOR;
			Height = (displaysOrderedByMaxTop.Last().CurrentDisplayMode.Top + displaysOrderedByMaxTop.Last().CurrentDisplayMode.Height - displaysOrderedByTop[0].CurrentDisplayMode.Top) / SCALING_FACTOR;

			// With more than one display, the parent native window is moved to the window's screen
			// corner and resized when it is narrower or shorter than the computed size.
			if (displaysOrderedByLeft.Count > 1)
			{
				IntPtr hWindow = NativeMethods.GetParent(m_WpfWindowHwnd);

				WindowManager.RECT windowRect = default;
				WindowManager.RECT parentWindowRect = default;
				WindowManager.GetWindowRect(m_WpfWindowHwnd, ref windowRect);
				WindowManager.GetWindowRect(hWindow, ref parentWindowRect);

				if (hWindow != IntPtr.Zero)
				{
					if (parentWindowRect.RIGHT - parentWindowRect.LEFT < Width || parentWindowRect.BOTTOM - parentWindowRect.TOP < Height)
					{
						System.Windows.Point topLeftCorner = PointToScreen(new System.Windows.Point(0, 0));
						WindowManager.MoveWindow(hWindow, (int)topLeftCorner.X, (int)topLeftCorner.Y, (int)Width, (int)Height, true);
					}
				}
			}

			for (int ind = 0; ind < displays.Count(); ind++)
			{
				if (displays[ind] == null)
				{
					containerGrids[ind].Visibility = Visibility.Collapsed;
					continue;
				}

				// The grid column is the display's position in left-to-right order.
				Grid.SetColumn(containerGrids[ind], displaysOrderedByLeft.IndexOf(displays[ind]));

				containerGrids[ind].Visibility = Visibility.Visible;
				containerGrids[ind].VerticalAlignment = VerticalAlignment.Top;
				containerGrids[ind].HorizontalAlignment = HorizontalAlignment.Left;

				Thickness visualMargin = new Thickness(0);
				visualMargin.Top = (displays[ind].CurrentDisplayMode.Top - Top) / SCALING_FACTOR;

				double leftOffset = 0;
				int index = displaysOrderedByLeft.IndexOf(displays[ind]);

				// The left margin is the horizontal gap after the previous display. Example: a
				// display at 2000 following one at 0 with width 1920 gets 80; adjacent displays
				// get 0.
				if (index > 0)
					leftOffset = displaysOrderedByLeft[index].CurrentDisplayMode.Left - (displaysOrderedByLeft[index - 1].CurrentDisplayMode.Left + displaysOrderedByLeft[index - 1].CurrentDisplayMode.Width);

				double width = displays[ind].CurrentDisplayMode.Width / SCALING_FACTOR;
				double height = displays[ind].CurrentDisplayMode.Height / SCALING_FACTOR;

				visualMargin.Left = leftOffset;
				containerGrids[ind].Margin = visualMargin;
				// When the grid already has exactly this size, 0.01 is added so the assigned value
				// differs from the current one.
				containerGrids[ind].Width = containerGrids[ind].Width == width ? width + 0.01 : width;
				containerGrids[ind].Height = containerGrids[ind].Height == height ? height + 0.01 : height;
			}
		}
		
		private void OnAudioMuteToggledClicked(object sender, RoutedEventArgs e)
		{
			if (!(sender is System.Windows.Controls.Primitives.ToggleButton))
				return;
			

			// Any mute toggle rebuilds the switcher VU XML.
			SetupSwitcherVuXML();
		}

		private void OnExtOutputSourcesComboSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}
		
		private void OnExtInputVideoFormatComboSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!(sender is ComboBox combo) || combo.SelectedItem == null)
				return;

			if (combo.DataContext is not ExternalInputModel externalInput)
				return;

			// A format change matters only when this input's alpha matte source has alpha enabled
			// and its current alpha source is an external input with a video input.
			var inputNum = externalInput.InputNum;
			var alphaMatteSourceInput = m_App.AlphaMatteSourceInputList[inputNum];

			if (alphaMatteSourceInput == null || alphaMatteSourceInput.HasAlphaEnabled == false)
			{
				return;
			}
			
			if (alphaMatteSourceInput.CurrentAlphaSource is not ExternalInputModel externalInputModel)
			{
				return;
			}

			if (externalInputModel.CurrentVideoInput is not ExternalInput videoInput)
				return;

			// If the newly selected name equals the format the video input already reports, no
			// update is made.
			if (string.Equals(videoInput.FormatNamesList[videoInput.FormatNo], combo.SelectedItem as string))
			{
				return;
			}

			if (alphaMatteSourceInput != null)
			{
				alphaMatteSourceInput.UpdateAlphaSourceFormatNo();
			}
		}

		private void OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				// Escape closes all popups, and any selected full-frame workspace returns to its
				// display workspace.
				CloseAllOpenedPopups();

				foreach (WorkspaceBase workspace in m_FullFrameWorkspaces)
				{
					if (workspace is FullFrameWorkspace fullFrameWorkspace && fullFrameWorkspace.IsSelected)
					{
						SetDisplayWorkspace(fullFrameWorkspace.IsPrimaryWorkspace);
						ShowFullFramePreview = false;
					}
				}
			}
		}

		private void OnSelectWorkspace(object sender, RoutedEventArgs e)
		{
			if (sender is RadioButton radio)
			{
				// Primary or secondary is decided by the radio group name, which selects both the
				// workspace list and the destination container.
				bool isPrimaryMonitor = radio.GroupName == "DisplayMonitor1" || radio.GroupName == "SoloMonitor";
				List<WorkspaceBase> workspaceList = isPrimaryMonitor == true ? m_InputWorkspaces : m_VgaWorkspaces;

				if (workspaceList == null) return;

				foreach (WorkspaceBase workspace in workspaceList)
				{
					// Matching compares the string forms of the radio and workspace tags.
					if (radio.Tag.ToString() != workspace.Tag.ToString())
						continue;

					radio.IsChecked = true;
					workspace.IsPrimaryWorkspace = isPrimaryMonitor;

					if (isPrimaryMonitor == true)
						InputsContainer.Content = workspace;
					else
						m_VgaScreen.Workspace = workspace;

					break;
				}
			}

			// These run even when the sender is not a radio button, so any selection leaves
			// full-frame preview, schedules a refresh and closes the display popup.
			ShowFullFramePreview = false;
			DeferRefresh(100);
			Display_widget_popup.IsOpen = false;
		}

		private void SystemConfigDialogCloseClicked(object sender, RoutedEventArgs e)
		{
			SystemConfigurationGear_toggle.IsChecked = false;
		}

		private void OnBridgeButtonClicked(object sender, RoutedEventArgs e)
		{
			// Without bridge services, the install dialog is shown and nothing else happens.
			if (!NDIApplication.CanRunExternalBridgeServices)
			{
				new InstallNDIToolsDialog().ShowDialog();
				SystemConfiguration_popup.IsOpen = false;
				return;
			}

			// An already running external bridge is checked only when this window's popup is not
			// showing; in that case a notification is created once and the popup is not opened.
			if (_bridgePopup == null || _bridgePopup.IsVisible == false)
			{
				IsBridgeInstanceAlreadyRunning =
					IsNDIToolBridgeRunning(false);

				if (IsBridgeInstanceAlreadyRunning == true)
				{
					if (IsBridgeNotificationAlreadyCreated())
						return;

					CreateBridgeNotification(Components.UI.Config.PriorityLevel.BridgeControl);
					return;
				}
			}

			if (_bridgePopup == null)
			{
				// Services are dereferenced with the null-forgiving operator, so each must be
				// registered in the host. The popup and its settings subscriptions are created
				// once and reused afterwards.
				var services = NDIApplication._Host!.Services;

				var bridgePopupLogger = services.GetService<ILogger<BridgeWindow>>()!;
				var launchArgumentsService = services.GetService<LaunchArgumentsService>()!;
				var settings = services.GetService<BridgeSettings>()!;
				var discoveryService = services.GetService<DiscoveryService>()!;
				_bridgePopup = new BridgeWindow(this, bridgePopupLogger, launchArgumentsService, settings, discoveryService);
				LoadBridgeSettings(_bridgePopup, settings);
				settings.PropertyChanged += BridgeSettings_PropertyChanged;
				settings.JoinModel.PropertyChanged += BridgeSettings_PropertyChanged;
			}

			SystemConfiguration_popup.IsOpen = false;

			// Show is called on every click, and the popup is made topmost afterwards.
			_bridgePopup.Show();
			_bridgePopup.Topmost = true;
		}

		/// <summary>
		/// For each of the join, host and local sections, the model is copied into the view model,
		/// copied back, bound two-way, and then AfterCopy runs, in that order.
		/// </summary>
		private static void LoadBridgeSettings(BridgeWindow window, BridgeSettings settings)
		{
			MainWindowViewModel viewModel = window.ViewModel;
			settings.JoinModel.CopyTo(viewModel.JoinViewModel);
			viewModel.JoinViewModel.CopyTo(settings.JoinModel);

			viewModel.JoinViewModel.ReactiveBindTwoWay(settings.JoinModel);
			viewModel.JoinViewModel.AfterCopy();
			settings.HostModel.CopyTo(viewModel.HostViewModel);

			viewModel.HostViewModel.CopyTo(settings.HostModel);

			viewModel.HostViewModel.ReactiveBindTwoWay(settings.HostModel);
			viewModel.HostViewModel.AfterCopy();

			settings.LocalModel.CopyTo(viewModel.LocalViewModel);
			viewModel.LocalViewModel.CopyTo(settings.LocalModel);
			viewModel.LocalViewModel.ReactiveBindTwoWay(settings.LocalModel);
			viewModel.LocalViewModel.AfterCopy();
		}

		private void BridgeSettings_PropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			// Every property change on the settings or their join model saves the whole
			// BridgeSettings.
			NDIApplication._Host!.Services.GetService<ApplicationSettingsService>()!.Save<BridgeSettings>();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The bridge popup is disposed only on explicit disposal, before base cleanup.
				_bridgePopup?.Dispose();
				_bridgePopup = null;
			}

			base.Dispose(disposing);
		}
		#endregion

		#region Event handlers

		private void OnWindowModeSizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (IsInWindowMode())
			{
				// Only in window mode does the main grid track the new window size.
				MainGrid.Width = e.NewSize.Width;
				MainGrid.Height = e.NewSize.Height;
			}
		}

		private void OnDisplaySettingsChanged(object? sender, EventArgs e)
		{
			// Reapplies the current mode, which recomputes layout for the new display arrangement.
			SetWindowMode(IsInWindowMode());
		}

		private void OnOpened(object sender, EventArgs e)
		{
			// Logs how many distinct images changed size since the previous opening, then starts
			// counting again.
			FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Images Loaded = " + m_ImagesLoaded.Count().ToString(), "CFGPANEL");
			m_ImagesLoaded.Clear();
		}

		private void OnImageSizeChanged(object sender, EventArgs e)
		{
			if (!m_ImagesLoaded.Contains(sender as Image))
			{
				m_ImagesLoaded.Add(sender as Image);
			}
		}

		private void OnMachineDisplayNamePreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (sender is not System.Windows.Controls.TextBox textBox)
				return;

			BindingExpression displayNameExpression = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);

			if (displayNameExpression == null)
				return;

			if (e.Key == Key.Enter)
			{
				// Enter commits a non-empty name only after the reboot warning is confirmed, and
				// then renames the computer; any other case restores the bound value. Both keys
				// end edit mode.
				if (!string.IsNullOrEmpty(textBox.Text) && ShowRebootWarningDialog() == true)
				{
					displayNameExpression.UpdateSource();
					MachineInfo.SetComputerName(textBox.Text);
				}
				else
					displayNameExpression.UpdateTarget();

				m_MachineInfo.IsMachineEditable = false;
			}
			else if (e.Key == Key.Escape)
			{
				displayNameExpression.UpdateTarget();
				m_MachineInfo.IsMachineEditable = false;
			}
		}

		private void OnMachineDisplayNameMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (!(sender is FrameworkElement))
				return;

			// Focus always goes to MachineDisplayNameText, whichever element was clicked.
			FrameworkElement? element = MachineDisplayNameText;

			if (element == null)
				return;

			if (m_MachineInfo != null)
				m_MachineInfo.IsMachineEditable = true;

			element.Focus();

			if (element is System.Windows.Controls.TextBox textBox)
				textBox.SelectAll();
		}

		private void OnMachineDisplayNameLostFocus(object sender, RoutedEventArgs e)
		{
			// Leaving the field ends edit mode without committing, because only Enter pushes the
			// text to the source.
			m_MachineInfo.IsMachineEditable = false;
			Keyboard.ClearFocus();
		}

		private void OnSetGrabPathButtonClicked(object sender, RoutedEventArgs e)
		{
			if (sender is not System.Windows.Controls.Button button)
				return;

			if (button.DataContext is not ExtInputConfigViewModel source)
				return;

			string oldInputFolder = source.GrabFolder;

			try
			{
				var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog
				{
					Description = "Select the directory that you want to use for recording.",
					RootFolder = System.Environment.SpecialFolder.MyComputer
				};

				if (string.IsNullOrEmpty(oldInputFolder) == false)
				{
					// The dialog starts at the parent of the current grab folder. Example: a grab
					// folder "D:\Rec\Cam1" opens at "D:\Rec", and a missing parent leaves the
					// default start.
					string? oldFolderName = Path.GetDirectoryName(oldInputFolder);

					if (Directory.Exists(oldFolderName))
						folderBrowserDialog.SelectedPath = oldFolderName;
					else
						oldInputFolder = string.Empty;
				}

				if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					source.GrabFolder = folderBrowserDialog.SelectedPath;
				}
			}
			catch
			{ }
		}

		private void OnGrabPathLostFocus(object sender, RoutedEventArgs e)
		{
			if (sender is not FrameworkElement element)
				return;

			BindingExpression pathExpression = BindingOperations.GetBindingExpression(element, TextBox.TextProperty);

			if (pathExpression == null)
				return;

			// On focus loss the text is committed without the directory check that Enter applies.
			pathExpression.UpdateSource();
			Keyboard.ClearFocus();
		}

		private void OnGrabPathPreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (sender is not System.Windows.Controls.TextBox textBox)
				return;

			BindingExpression pathExpression = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);

			if (pathExpression == null)
				return;

			if (e.Key == Key.Enter)
			{
				string folderPath = textBox.Text;

				if (string.IsNullOrEmpty(folderPath))
					return;

				try
				{
					// Enter commits only an existing directory and otherwise restores the bound
					// value. Empty text leaves the binding untouched.
					if (Directory.Exists(folderPath))
						pathExpression.UpdateSource();
					else
						pathExpression.UpdateTarget();
				}
				catch
				{
					return;
				}
			}
			else if (e.Key == Key.Escape)
				pathExpression.UpdateTarget();
		}

		private void OnRecordToggleClicked(object sender, RoutedEventArgs e)
		{
			if (sender is not System.Windows.Controls.Primitives.ToggleButton toggle)
				return;

			// The toggle's Tag holds the recorder index and must parse as an integer.
			int index = int.Parse(toggle.Tag.ToString());

			if (m_App.RecordConfiguration.Recorders[index].Path != string.Empty)
			{
				// With a path set, recording follows the toggle only if the recorder can record;
				// otherwise the toggle's state is not applied.
				if (m_App.RecordConfiguration.Recorders[index].CanRecord)
					m_App.RecordConfiguration.Recorders[index].IsRecording = toggle.IsChecked.GetValueOrDefault() == true ? true : false;
			}
			else
			{
				// A null dialog result counts as yes and opens the configuration panel; either way
				// the toggle is unchecked because no path is set.
				if (ShowRecordPathNotSetWarningDialog(index) ?? true)
				{
					Configuration_panel_popup.IsOpen = true;
				}

				toggle.IsChecked = false;
			}
		}

		private void OnStartStopRecordingClicked(object sender, RoutedEventArgs e)
		{
			if (sender is not Button button)
				return;

			bool record = button.Tag.ToString() == "Record" ? true : false;

			// The path warning appears only when starting and at least one recorder lacks a path.
			// Stopping never asks.
			if (m_App.RecordConfiguration.Recorders.All(o => o.Path != string.Empty) == false && record == true)
			{
				if (ShowRecordPathNotSetWarningDialog(-1) ?? true)
					StartStopRecording(record);
			}
			else
				StartStopRecording(record);
		}

		private void StartStopRecording(bool record)
		{
			using (RootViewModel.ChangeBlock change = new RootViewModel.ChangeBlock(m_App.RecordConfiguration))
			{
				do
				{
					// Only recorders that can record and have a path are switched, inside a
					// ChangeBlock retried until ChangedAndSync accepts it.
					for (int ind = 0; ind < m_App.RecordConfiguration.Recorders.Count; ind++)
					{
						if (m_App.RecordConfiguration.Recorders[ind].CanRecord == true && m_App.RecordConfiguration.Recorders[ind].Path != string.Empty)
							m_App.RecordConfiguration.Recorders[ind].IsRecording = record;
					}
				}
				while (!m_App.RecordConfiguration.Owner.ChangedAndSync(change));
			}
		}

		private void HideTaskBar(bool? hide)
		{
			// The taskbar is hidden only when the window's screen is primary and hide is true or
			// null; every other case shows it.
			if (System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle((int)Left, (int)Top, (int)Width, (int)Height)).Primary && (hide ?? true))
				Taskbar.Hide();
			else
				Taskbar.Show();
		}

		private void OnBrowseMediaClicked(object? sender, ComboActionEventArgs e)
		{
			if (e.Action != ComboAction.BrowseMedia)
				return;

			// Need to get the clip name from a new file opener.
			if (sender is not ExtSourcesMenu combo)
				return;

			ExternalInputSourceController? controller = combo.DataContext as ExternalInputSourceController;

			if (controller == null)
				return;

			// A browser already in progress blocks a second one, and the field is cleared when
			// this handler ends.
			if (m_MediaBrowser != null)
				return;

			m_MediaBrowser = new MediaBrowser(this);
			m_MediaBrowser.AllowMultiple = false;
			m_MediaBrowser.Clips = true;
			m_MediaBrowser.Stills = true;
			m_MediaBrowser.Audio = true;
			m_MediaBrowser.WebSites = m_App.SupportsHtmlSources;

			if (m_MediaBrowser.Show() && m_MediaBrowser.SelectedClips.Count > 0)
			{
				string? mediaClipPath = m_MediaBrowser.SelectedClips[0] as string;

				if (controller.ExtInputVM.ExtInSourceList == null)
				{
					m_MediaBrowser = null;
					return;
				}

				// NOTE: This does not check for a valid URL it simply checks to see if the URL parts exist
				if (Components.UI.WebBrowser.Utilities.IsValidUrl(mediaClipPath))
				{
					// URL-like selections become HTML sources through the controller.
					controller.AddOrUpdateHtmlSource(mediaClipPath, true);
				}
				else
				{
					// Other selections are added as media files and selected as current, then
					// RemoveMediaFileIfNecessary may trim the list.
					controller.ExtInputVM.ExtInSourceList.Add(new MediaFileModel(mediaClipPath));
					controller.CurrentExternalSource = controller.ExtInputVM.ExtInSourceList.Last();

					RemoveMediaFileIfNecessary(controller.ExtInputVM.ExtInSourceList);
				}
			}

			m_MediaBrowser = null;
		}

		private void OnConfigPanelPopupOpened(object? sender, EventArgs e)
		{
			if (sender is not Popup configPopup)
				return;

			// The preview window comes from the placement target or, failing that, from the
			// popup's Tag.
			PreviewWindow? window = configPopup.PlacementTarget as PreviewWindow;

			if (window == null)
				window = configPopup.Tag as PreviewWindow;

			if (window == null)
				return;

			if (window.Tag is not string name || string.IsNullOrEmpty(name))
				return;

			int channelNum = window.GetSwitcherPreviewNum(name);

			ChannelNum = channelNum;

			if (_isRoutingEnabled == true)
			{
				// Change events are disabled while the stored mask for this channel is assigned
				// and are re-enabled afterwards.
				AudioRoutingPane.AllowMasksChangedEvent = false;
				RoutingMask = _routingMasks[channelNum];

				AudioRoutingPane.AllowMasksChangedEvent = true;
			}

			this.SetupConfigPopupDataContext(configPopup, channelNum);

			if (window is WaveformVectorscopeControl)
				ColorBalanceTab.IsSelected = true;

			// What's the state of the overlay
			if(SupportsFlowicsAsOverlay == true)
			{
				// Set this on when configuration is loaded
				bool hasAlphaComposeOverlay = false;

				// Find the overlay (if it exists and see where it's enabled toggle is)
				if (AlphaComposeConfiguration.Inputs.Count > (channelNum + m_App.SwitcherInputSettings.PhysicalInputs.Count))
				{
					// The overlay button text reflects the Enabled flag of the padded slot for
					// this channel, and shows the add text when the slot does not exist.
					AlphaComposeInput? input = AlphaComposeConfiguration.Inputs[channelNum + m_App.SwitcherInputSettings.PhysicalInputs.Count];

					if (input != null)
					{
						hasAlphaComposeOverlay = input.Enabled;
					}
				}
				AddOverlayBtn.Content = hasAlphaComposeOverlay ? Strings.RemoveOverlay : Strings.AddOverlay;
			}
		}

		private void OnConfigPanelPopupClosed(object? sender, EventArgs e)
		{
			if (sender is not Popup popup)
				return;

			// Clearing the data context on close releases the channel bindings set when the popup
			// opened.
			if (popup.DataContext is not null)
				popup.DataContext = null;
		}

		private void OnHelpPopupOpened(object sender, EventArgs e)
		{
			if (!(sender is Popup))
				return;

			// The web view button is enabled only while a process with the given name is running.
			WebViewButton.IsEnabled = IsProcessOpen("Application.Network.WebServer.x64") ? true : false;
		}

		private void OnSetupButtonToggled(object sender, RoutedEventArgs e)
		{
			// A null checked state is ignored.
			if (sender is not System.Windows.Controls.Primitives.ToggleButton toggle || toggle.IsChecked.HasValue == false)
				return;

			UiUtils.BindPopupToToggleButton(toggle, Configuration_panel_popup);
		}

		private void OnClosePopupClicked(object sender, RoutedEventArgs e)
		{
			if (PopupHelper.IsPopupOpened == false)
				return;

			UiUtils.CloseParentPopup(sender as DependencyObject);
		}

		private void DisplayNameEditModeKeyPress(object sender, KeyEventArgs e)
		{
			if (sender is not System.Windows.Controls.TextBox textBox)
				return;

			BindingExpression displayNameExpression = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);

			if (displayNameExpression == null)
				return;

			if (e.Key == Key.Enter)
			{
				// Enter commits only a valid, non-empty name; otherwise it restores the bound
				// value. Focus is cleared in both cases.
				if (ValidateInputPreviewNames(textBox) == true && string.IsNullOrEmpty(textBox.Text) == false)
					displayNameExpression.UpdateSource();
				else
					displayNameExpression.UpdateTarget();

				Keyboard.ClearFocus();
			}
			else if (e.Key == Key.Escape)
			{
				displayNameExpression.UpdateTarget();
			}
		}

		private void DisplayNameEditModeLostFocus(object sender, RoutedEventArgs e)
		{
			if (sender is not System.Windows.Controls.TextBox textBox)
				return;

			// On focus loss the same check applies, but focus is cleared only when the name is
			// committed.
			bool valid = ValidateInputPreviewNames(textBox);

			BindingExpression displayNameExpression = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);

			if (displayNameExpression == null)
				return;

			if (valid && string.IsNullOrEmpty(textBox.Text) == false)
			{
				displayNameExpression.UpdateSource();
				Keyboard.ClearFocus();
			}
			else
				displayNameExpression.UpdateTarget();
		}

		private void OnLoaded(object sender, EventArgs e)
		{
			if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
				return;

			if (m_ExternalInputViewModels != null && m_ExternalInputViewModels.Count > 0)
			{
				// Only the first external input's source list is refreshed at load.
				m_ExternalInputViewModels[0].ExtInputVideoSourceController?.RefreshSourceList(Components.UI.Ext.RefreshReqComingFrom.Other);
			}

			DateTime bootTime = DateTime.Now;

			NotificationSystem.Instance.StartBootTimer(bootTime, FrameWork.Versions.CLR.Access.Setting("/product/verbose_name"));	// Show the initial boot logo since we are loading lots of classes

			// The hook delegate is stored so that OnClosing can remove the same instance.
			HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
			m_hwndSourceHook = new HwndSourceHook(WndProc);


			if (source != null)
				source.AddHook(m_hwndSourceHook);

			m_WpfWindowHwnd = new WindowInteropHelper(this).Handle;

			// A dialog warns when desktop composition is off.
			if (NativeMethods.DwmIsCompositionEnabled() == false)
			{
				ShowAeroWarningDialog();
			}

			SetupSwitcherVuXML();

			// Display settings receive this window's handle so rendering targets it; OnSaveForExit
			// resets the value to 0.
			if (m_SwitcherDisplaySettings != null)
				m_SwitcherDisplaySettings.HwndToUse = m_WpfWindowHwnd.ToInt64();

			// Window mode is on only when the session attribute "dev_mode" is exactly "on".
			SetWindowMode(SessionHandler.GetSessionHandler().GetAttribute("dev_mode") == "on" ? true : false);

			// This is the thread that manages modules ui
			Thread shortcutStateProcessor = new Thread(ShortcutStatesProcessor)
			{
				Name = "Modules.UI.ShortcutStatesProcessor",
				Priority = ThreadPriority.Normal,
				IsBackground = true
			};
			// The queue consumer starts here, so shortcut feedback queued during construction is
			// processed from this point on.
			shortcutStateProcessor.Start();
		}

		private void OnSourcesDropDownOpened(object sender, EventArgs e)
		{
			if (sender is not ExtSourcesMenu combo)
				return;

			if (combo.DataContext is not ExternalInputSourceController controller)
				return;

			controller?.RefreshSourceList(Components.UI.Ext.RefreshReqComingFrom.Other);
		}

		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			DeferRefresh(100);
		}

		private void OnCanExecuteSystemCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		private void OnExecutedCloseCommand(object sender, ExecutedRoutedEventArgs e)
		{
			SystemCommands.CloseWindow(this);
		}

		private void OnMinimizeButtonClicked(object sender, RoutedEventArgs e)
		{
			if (!(sender is System.Windows.Controls.Button))
				return;

			// Walks up to the top-level ancestor window and minimizes that one, since this window
			// may be hosted inside another.
			IntPtr hWindow = m_WpfWindowHwnd;
			IntPtr parent = IntPtr.Zero;

			while ((parent = NativeMethods.GetParent(hWindow)) != IntPtr.Zero)
			{
				hWindow = parent;
			}

			if (hWindow != IntPtr.Zero)
				_ = NativeMethods.ShowWindow(hWindow, NativeMethods.ShowWindowEnum.Minimize);
		}

		private void OnClosing(object sender, CancelEventArgs e)
		{
			// The native hook is removed first, then routing masks and session data are saved, the
			// taskbar is shown and the launcher is notified.
			HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);

			if (m_hwndSourceHook != null && source != null)
				source.RemoveHook(m_hwndSourceHook);

			if (_isRoutingEnabled == true)
			{
				SaveRoutingMasks();
			}

			OnSaveForExit(SessionHandler.GetSessionHandler(), EventArgs.Empty);
			HideTaskBar(false);
			m_App.Controllers.Launcher.Closing();
		}

		private void OnMainWindowDeactivated(object? sender, EventArgs e)
		{
			HideTaskBar(false);
		}

		private void OnMainWindowActivated(object? sender, EventArgs e)
		{
			HideTaskBar(true);
		}

		private void OnSaveForExit(object? sender, EventArgs e)
		{
			if (m_SwitcherDisplaySettings != null)
			{
				// Display settings are detached from this window and released, so a second call
				// skips this block.
				ClearWindows();
				m_SwitcherDisplaySettings.HwndToUse = 0;
				m_SwitcherDisplaySettings = null;
			}


			// Save our network and latency settings for next time
			for (int i = 0; i < m_App.ExtInputVideoSourceControllerList.Count; i++)
			{
				// Each video controller's media and HTML sources are serialized, and its delay is
				// stored under "VideoLatencySetting_" plus the controller index.
				m_App.ExtInputVideoSourceControllerList[i].SerializeMediaSources();
				m_App.ExtInputVideoSourceControllerList[i].SerializeHtmlSources();

				var key = "VideoLatencySetting_" + i.ToString();
				SessionHandler.GetSessionHandler().SetAttribute("Delay", m_App.ExtInputVideoSourceControllerList[i].VideoDelay.ToString(), key, true);
			}

			for (int i = 0; i < m_App.ExtInputAudioSourceControllerList.Count; i++)
			{
				var key = "AudioLatencySetting_" + i.ToString();
				SessionHandler.GetSessionHandler().SetAttribute("Delay", m_App.ExtInputAudioSourceControllerList[i].AudioDelay.ToString(), key, true);
			}

			SerializePreviewWindowSettings();

			if (InputsContainer != null && InputsContainer.Content != null)
				SerializedSettings.PrimaryMonitorWorkspace = m_InputWorkspaces.FindIndex(v => v == InputsContainer.Content);

			if (m_VgaScreen != null && m_VgaScreen.Workspace != null)
				SerializedSettings.SecondaryMonitorWorkspace = m_VgaWorkspaces.FindIndex(w => w == m_VgaScreen.Workspace);

			for (int i = 0; i < ExternalInputViewModels.Count; i++)
			{
				var key = "GrabInput_" + i.ToString();
				// Each input's grab folder is stored under "GrabInput_" plus its index.
				SessionHandler.GetSessionHandler().SetAttribute("Path", ExternalInputViewModels[i].GrabFolder, key, true);
			}

			SerializedSettings.Save();
		}

		private void OnHelpDialogCloseClicked(object sender, RoutedEventArgs e)
		{
			Help_toggle.IsChecked = false;
		}

		private void VisitZennoNiaStore(object sender, RoutedEventArgs e)
		{
			// These handlers open fixed addresses with shell execution, so the system's default
			// handler is used.
			Process.Start(new ProcessStartInfo { FileName = "https://store.vendor.example", UseShellExecute = true, });
		}

		protected void VisitSupport(object sender, RoutedEventArgs e)
		{
			Process.Start(new ProcessStartInfo { FileName = "http://help.vendor.example/help", UseShellExecute = true, });
		}

		private void VisitZennoNiaHomePage(object sender, RoutedEventArgs e)
		{
			Process.Start(new ProcessStartInfo { FileName = "http://www.vendor.example/", UseShellExecute = true, });
		}

		private void VisitNDIWebViewer(object sender, RoutedEventArgs e)
		{
			Process.Start(new ProcessStartInfo { FileName = "http://localhost", UseShellExecute = true, });
		}

		public void OnUrlClicked(object sender, RoutedEventArgs e)
		{
			Process.Start(new ProcessStartInfo { FileName = "http://product.vendor.example", UseShellExecute = true, });
		}
		#endregion

		#region Mouse handling/hiding

		protected void OnMouseTimerTick(object sender, EventArgs e)
		{
			// The cursor is hidden once during full-frame preview when the idle count exceeds
			// 2000; the flag keeps Hide and Show calls paired one to one.
			if (NativeMethods.GetIdleTime() > 2000 && ShowFullFramePreview && m_CursorHidden == false)
			{
				System.Windows.Forms.Cursor.Hide();
				m_CursorHidden = true;
			}
		}

		protected void OnPreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// Any mouse move within the idle threshold restores a cursor that was hidden.
			if (NativeMethods.GetIdleTime() < 2000 && m_CursorHidden == true)
			{
				System.Windows.Forms.Cursor.Show();
				m_CursorHidden = false;
			}
		}

		private IntPtr OnPreviewWindowMouseMessage(int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			MainWindow app = ((RemoteCaptureApp)System.Windows.Application.Current).Window as MainWindow;

			if (app == null)
				return IntPtr.Zero;

			double SCALING_FACTOR = Display.PrimaryDpi / 100d;
			// Native client coordinates are divided by the same DPI factor as the layout, then
			// used to find the preview window under the point.
			System.Windows.Point mainWindowMousePosition = new System.Windows.Point(NativeMethods.GET_X_LPARAM(lParam) / SCALING_FACTOR, NativeMethods.GET_Y_LPARAM(lParam) / SCALING_FACTOR);
			PreviewWindow window = UiUtils.GetVisualParentFromPoint<PreviewWindow>(app, mainWindowMousePosition);

			// Preview storyboards are toggled on every move, even when no events are injected
			// afterwards.
			if (msg == (int)NativeMethods.WindowsMessage.WM_MOUSEMOVE)
				this.TogglePreviewWindowStoryboards(window);

			// No events are injected when no preview window is under the point or WPF already has
			// an element under the mouse.
			if (window == null || System.Windows.Input.Mouse.DirectlyOver != null)
			{
				if (msg == (int)NativeMethods.WindowsMessage.WM_MOUSEMOVE && (int)wParam >= 16384)
				{
					handled = true;
					return new IntPtr(1);
				}

				return IntPtr.Zero;
			}

			List<System.Windows.Input.MouseEventArgs> mouseEvents = new List<System.Windows.Input.MouseEventArgs>();
			System.Windows.Input.MouseEventArgs eventArgs = null;

			bool clickingOnPreview = false;
			bool safeInjectInput = true;

			// Only the millisecond component, 0 to 999, of the current time is used as the event
			// timestamp.
			int currentTime = new TimeSpan(System.DateTime.Now.Ticks).Milliseconds;

			switch ((NativeMethods.WindowsMessage)msg)
			{
				case NativeMethods.WindowsMessage.WM_MOUSEMOVE:
					mouseEvents.Add(new System.Windows.Input.MouseEventArgs(System.Windows.Input.Mouse.PrimaryDevice, currentTime) { RoutedEvent = System.Windows.Input.Mouse.PreviewMouseMoveEvent });
					mouseEvents.Add(new System.Windows.Input.MouseEventArgs(System.Windows.Input.Mouse.PrimaryDevice, currentTime) { RoutedEvent = System.Windows.Input.Mouse.MouseMoveEvent });
					break;
				case NativeMethods.WindowsMessage.WM_LBUTTONDOWN:
					clickingOnPreview = true;
					mouseEvents.Add((System.Windows.Input.MouseEventArgs)new System.Windows.Input.MouseButtonEventArgs(System.Windows.Input.Mouse.PrimaryDevice, currentTime, System.Windows.Input.MouseButton.Left) { RoutedEvent = System.Windows.Input.Mouse.PreviewMouseDownEvent });
					mouseEvents.Add((System.Windows.Input.MouseEventArgs)new System.Windows.Input.MouseButtonEventArgs(System.Windows.Input.Mouse.PrimaryDevice, currentTime, System.Windows.Input.MouseButton.Left) { RoutedEvent = System.Windows.Input.Mouse.MouseDownEvent });
					break;
				case NativeMethods.WindowsMessage.WM_RBUTTONDOWN:
					clickingOnPreview = true;
					mouseEvents.Add((System.Windows.Input.MouseEventArgs)new System.Windows.Input.MouseButtonEventArgs(System.Windows.Input.Mouse.PrimaryDevice, currentTime, System.Windows.Input.MouseButton.Right) { RoutedEvent = System.Windows.Input.Mouse.PreviewMouseDownEvent });
					mouseEvents.Add((System.Windows.Input.MouseEventArgs)new System.Windows.Input.MouseButtonEventArgs(System.Windows.Input.Mouse.PrimaryDevice, currentTime, System.Windows.Input.MouseButton.Right) { RoutedEvent = System.Windows.Input.Mouse.MouseDownEvent });
					break;
				case NativeMethods.WindowsMessage.WM_LBUTTONUP:
					DateTime now = DateTime.Now;

					// A double click is two left-button-ups within the system double-click time,
					// because the stamp is updated on every button-up. Double-click events are
					// raised directly on the window after focusing it if it is inactive.
					if (now.Subtract(app.m_LastWin32MouseDown) < TimeSpan.FromMilliseconds(NativeMethods.GetDoubleClickTime()))
					{
						if (app.IsActive == false || app.IsFocused == false)
						{
							SetFocusOnConnectWindow(false);
							FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Focusing this window due to config open", "UIWIND");
						}

						safeInjectInput = false;

						clickingOnPreview = true;
						mouseEvents.Add((System.Windows.Input.MouseEventArgs)new System.Windows.Input.MouseButtonEventArgs(System.Windows.Input.Mouse.PrimaryDevice, currentTime, System.Windows.Input.MouseButton.Left) { RoutedEvent = System.Windows.Controls.Control.PreviewMouseDoubleClickEvent });
						mouseEvents.Add((System.Windows.Input.MouseEventArgs)new System.Windows.Input.MouseButtonEventArgs(System.Windows.Input.Mouse.PrimaryDevice, currentTime, System.Windows.Input.MouseButton.Left) { RoutedEvent = System.Windows.Controls.Control.MouseDoubleClickEvent });
					}
					else
					{
						mouseEvents.Add((System.Windows.Input.MouseEventArgs)new System.Windows.Input.MouseButtonEventArgs(System.Windows.Input.Mouse.PrimaryDevice, currentTime, System.Windows.Input.MouseButton.Left) { RoutedEvent = System.Windows.Input.Mouse.PreviewMouseUpEvent });
						mouseEvents.Add((System.Windows.Input.MouseEventArgs)new System.Windows.Input.MouseButtonEventArgs(System.Windows.Input.Mouse.PrimaryDevice, currentTime, System.Windows.Input.MouseButton.Left) { RoutedEvent = System.Windows.Input.Mouse.MouseUpEvent });
					}

					app.m_LastWin32MouseDown = now;
					break;
				case NativeMethods.WindowsMessage.WM_RBUTTONUP:
					break;
				case NativeMethods.WindowsMessage.WM_MBUTTONDOWN:
					break;
				case NativeMethods.WindowsMessage.WM_MBUTTONUP:
					break;
			}

			// Messages with no synthesized events, such as middle-button messages, return
			// unhandled.
			if (mouseEvents.Count == 0)
				return IntPtr.Zero;

			// A click whose keyboard focus is not on the preview brings the top-level ancestor
			// window to the foreground first.
			if (clickingOnPreview && System.Windows.Input.Keyboard.FocusedElement != window)
			{
				IntPtr hWindow = m_WpfWindowHwnd;
				IntPtr hParent = IntPtr.Zero;

				while ((hParent = NativeMethods.GetParent(hWindow)) != IntPtr.Zero)
				{
					hWindow = hParent;
				}

				if (hWindow != IntPtr.Zero)
					NativeMethods.SetForegroundWindow(hWindow);
			}

			for (int ind = 0; ind < mouseEvents.Count; ind++)
			{
				eventArgs = mouseEvents[ind];
				// Each synthesized event names the preview area as its source. In the normal path
				// the input manager's result sets handled; after a double click, handled is set
				// only when the window's own handlers mark the event handled.
				eventArgs.Source = window.PreviewArea;

				if (safeInjectInput)
					handled = System.Windows.Input.InputManager.Current.ProcessInput(eventArgs);
				else
				{
					window.RaiseEvent(eventArgs);

					if (eventArgs.Handled)
						handled = true;
				}
			}

			if (msg == (int)NativeMethods.WindowsMessage.WM_MOUSEMOVE && (int)wParam >= 16384)
			{
				handled = true;
				return new IntPtr(1);
			}

			return IntPtr.Zero;
		}

		private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			// Static hook: handled starts false, the main window is resolved through the
			// application, and only six mouse messages are forwarded to it.
			handled = false;

			if (System.Windows.Application.Current == null || System.Windows.Application.Current.MainWindow == null)
				return IntPtr.Zero;

			MainWindow mainWindow = ((RemoteCaptureApp)System.Windows.Application.Current).Window as MainWindow;

			if (mainWindow == null)
				return IntPtr.Zero;

			if (msg == (int)NativeMethods.WindowsMessage.WM_MOUSEMOVE ||
				msg == (int)NativeMethods.WindowsMessage.WM_LBUTTONDOWN ||
				msg == (int)NativeMethods.WindowsMessage.WM_LBUTTONUP ||
				msg == (int)NativeMethods.WindowsMessage.WM_MBUTTONDOWN ||
				msg == (int)NativeMethods.WindowsMessage.WM_RBUTTONDOWN ||
				msg == (int)NativeMethods.WindowsMessage.WM_MBUTTONUP)
			{
				return mainWindow.OnPreviewWindowMouseMessage(msg, wParam, lParam, ref handled);
			}

			return IntPtr.Zero;
		}
		#endregion

		#region System logo handling

		public virtual void OnLogoMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
		}

		public virtual void OnLogoMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
		}
		#endregion

		protected override void ProcessVideoSourceChanged(ExternalInputSourceController controller)
		{
			// Don't adjust what we're not using
			int index = controller.SwitcherIn;

			// Make sure we have a valid external source
			if (controller.CurrentExternalSource is not ExternalSourceModel sourceModel)
				return;

			// Quality is adjusted for hardware inputs only when the source's exact type is
			// ExternalInputModel; derived types count as non-hardware.
			AdjustQualityForHardwareInputs(index, sourceModel.GetType() == typeof(ExternalInputModel));

			base.ProcessVideoSourceChanged(controller);
		}

		/// <summary>
		/// Intercept the base call to toggle other output buffers to none if src names match and output is BOTH
		/// </summary>
		/// <param name="controller"></param>
		protected override void ProcessOutputVideoSourceChanged(ExternalOutputSourceController controller)
		{
			if (IsWindowInitialized == true)
			{
				// Finds other outputs, with a different InputNum, that show the same source name,
				// ignoring "None". Example: outputs 0 and 1 both on "CamA" after output 1 changes
				// means output 0 is set to None.
				List<ExternalOutputSourceController> drainSources = m_App.ExtOutputVideoSourceControllerList.Where(x => 
											  x.SelectedSourceDisplayName != "None" &&
											  x.CurrentExternalSource != null &&
											  controller.CurrentExternalSource != null &&
											  (x.CurrentExternalSource as ExternalInputModel).InputNum != controller.InputNum &&
											  controller.SelectedSourceDisplayName != "None" &&
											  (x.CurrentExternalSource as ExternalInputModel).Name == (controller.CurrentExternalSource as ExternalInputModel).Name).ToList();

				for (int i = 0; i < drainSources.Count(); i++)
				{
					// The controller list is indexed by InputNum, so each drained output must sit
					// at its own InputNum position.
					m_App.ExtOutputVideoSourceControllerList[drainSources[i].InputNum].SetExtSourceToNone();
					base.ProcessOutputVideoSourceChanged(m_App.ExtOutputVideoSourceControllerList[drainSources[i].InputNum]);
				}
			}

			// The triggering controller is processed last, after any duplicates have been cleared.
			base.ProcessOutputVideoSourceChanged(controller);
		}

		public override void OnNetProgramInputLoaded(object sender, RoutedEventArgs e)
		{
			if (!(sender is NetInputVideoPreview netPreview))
				return;

			string name = netPreview.Tag as string;

			if (string.IsNullOrEmpty(name))
				return;

			int switcherNum = netPreview.GetSwitcherPreviewNum(name);

			// The switcher number derived from the preview's tag selects both the video and audio
			// controllers before the base handler runs.
			netPreview.NetInputVideoSourceController = m_App.ExtInputVideoSourceControllerList[switcherNum];
			netPreview.NetInputAudioSourceController = m_App.ExtInputAudioSourceControllerList[switcherNum];

			base.OnNetProgramInputLoaded(sender, e);
		}
	}
}
