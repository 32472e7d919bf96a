/*
 * Drives a WPF top bar for a live-production switcher. It reads feature settings to hide or rename
 * menus, binds its record and streaming buttons to their models, and turns menu option changes
 * into shortcut triggers, network shares, cursor clipping, automation switches and stills-duration
 * updates. The constructor wires handlers and default menu choices. OnLoaded runs once: it
 * restores saved session attributes and builds the publishing and import windows, and
 * OnSaveForExit writes those attributes back. MenuController, looked up as a resource, holds the
 * option states that most handlers read and write. The publish gear menu is rebuilt from the
 * account and site lists on every click, and preset edits go through a copied account that reaches
 * the original only when the dialog returns true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Linq;
using Components.UI.AudioMixer;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Macros;
using Components.UI.Publishing;
using Components.UI.Publishing.Data;
using Components.UI.Record;
using Components.UI.Record.Models;
using Components.UI.RemoteStreaming;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.VideoControls.GlobalHelp;
using Components.UI.WindowedControls;
using FrameWork.Versions.Base.CLR;
using FrameWork.Versions.CLR;
using Framework.Publishing;
using Framework.Publishing.Descriptors;
using Framework.UI;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using Framework.UI.UnifiedDisplayManager;
using Framework.UI.Video.Events;
using Modules.UI.Importing.Controls;

namespace Modules.UI;
using Modules2.Replay.WPF;

public partial class ZennoniaTopBar : TopBar, IComponentConnector
{
	/// <summary>
	/// Network share names for the media folders that HandleTcOptionChanged and
	/// ShareMediaFolder_Checked share and unshare. Those handlers pass the same text as string
	/// literals, so any rename has to be made in both places.
	/// </summary>
	public const string FRAME_BUFFER_SHARE_NAME = "Frame Buffer";

	public const string CLIPS_SHARE_NAME = "Clips";

	public const string TITLES_SHARE_NAME = "Titles";

	public const string STILLS_SHARE_NAME = "Stills";

	public const string AUDIO_SHARE_NAME = "Audio";

	public const string DATALINK_SHARE_NAME = "DataLink Watch";

	private const string m_TimecodeResponse = "UI|timecode:response";

	private const string m_TimecodeCommand = "timecode:command";

	/// <summary>
	/// Milliseconds that SetDefaultStillsDuration waits before sending the duration when the
	/// switcher presets are not all loaded yet.
	/// </summary>
	private const int DelaySettingDefStillDuration = 3333;

	private GlobalHelpLauncherWindow helpWindow;

	/// <summary>
	/// Read once when the bar is built. Only the exact string "true" turns help on, so a
	/// differently cased or other value leaves it off. The constructor copies it into
	/// globalHelpEnabled.
	/// </summary>
	private readonly bool m_globalHelpEnabled = Access.Setting("/features/global_help").Equals("true");

	/// <summary>
	/// Like the help flag, this is evaluated once per instance from the exact string "true". The
	/// private setter keeps outside code from changing it afterwards.
	/// </summary>
	public bool SupportsExportMedia { get; private set; } = Access.Setting("/features/share_social_media").Equals("true");


	/// <summary>
	/// Evaluated once per instance. It is separate from the LockMouseToPrimaryMonitor menu option,
	/// which OnLoaded and HandleTcOptionChanged read to clip the cursor.
	/// </summary>
	public bool EnableLockMouseToPrimary { get; private set; } = Access.Setting("/features/lock_mouse_primary_monitor").Equals("true");


	public static readonly DependencyProperty MachineUrlProperty = DependencyProperty.Register("MachineUrl", typeof(string), typeof(ZennoniaTopBar), new PropertyMetadata(""));

	/// <summary>
	/// Gain in dB chosen by the BoostNonNative radio items in HandleTcOptionChanged: 0, 6, 10 or
	/// 20. Other code can watch it through AddValueChangedToBoostNonNative.
	/// </summary>
	public static readonly DependencyProperty BoostNonNativeClipsDbProperty = DependencyProperty.Register("BoostNonNativeClipsDb", typeof(double), typeof(ZennoniaTopBar), new PropertyMetadata(0.0));

	/// <summary>
	/// Every change of UIVisible, whether set directly or through a binding, fires the "show_ui"
	/// shortcut with the new bool.
	/// </summary>
	public static readonly DependencyProperty UIVisibleProperty = DependencyProperty.Register("UIVisible", typeof(bool), typeof(ZennoniaTopBar), new PropertyMetadata(true, UIVisibleChanged));

	/// <summary>
	/// Set in the constructor from m_globalHelpEnabled. It defaults to false, so help stays off in
	/// design mode, where the constructor returns early.
	/// </summary>
	public static readonly DependencyProperty globalHelpEnabledProperty = DependencyProperty.Register("globalHelpEnabled", typeof(bool), typeof(ZennoniaTopBar), new PropertyMetadata(false));

	/// <summary>
	/// Options in this list go to OnAutomationOptionPropertyChanged on every toggle, checked or
	/// unchecked, and never reach the other branches of HandleTcOptionChanged.
	/// </summary>
	private List<MenuOption> AutomationOptionCollection = new List<MenuOption>
	{
		MenuOption.IncapacitateAllHotspotsAutomation,
		MenuOption.AudioLevelsAutomation,
		MenuOption.DDRAutomation,
		MenuOption.OutputOnlyHotspots,
		MenuOption.TallyAutomation
	};

	private IAudioMixer _Audiomixer;

	public static readonly DependencyProperty StreamFramerateProperty = DependencyProperty.Register("StreamFramerate", typeof(double), typeof(ZennoniaTopBar), new UIPropertyMetadata(0.0, OnFramerateChanged));

	/// <summary>
	/// The constructor binds this one way to TheRecordConfig.Framerate, so it follows the record
	/// configuration and does not feed values back.
	/// </summary>
	public static readonly DependencyProperty RecordFramerateProperty = DependencyProperty.Register("RecordFramerate", typeof(double), typeof(ZennoniaTopBar), new UIPropertyMetadata(0.0, OnFramerateChanged));

	/// <summary>
	/// The default brush is an opaque RGB colour (0, 72, 133). Because it is one shared instance in
	/// the metadata, every ZennoniaTopBar starts with the same brush object.
	/// </summary>
	public static readonly DependencyProperty SwitcherIndicatorColorProperty = DependencyProperty.Register("SwitcherIndicatorColor", typeof(SolidColorBrush), typeof(ZennoniaTopBar), new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(byte.MaxValue, 0, 72, 133))));

	/// <summary>
	/// Stays null until media sharing is first turned on while the file_notifications feature is
	/// "true". After that, the service notifier callback assigns it once.
	/// </summary>
	private IFileNotificationService FileNotificationService;

	/// <summary>
	/// File locations already announced to NotificationSystem. The set is created in the same
	/// callback as FileNotificationService and filled from a background task in
	/// OnRecentFilesChanged.
	/// </summary>
	private HashSet<string> RecentlyChangedFiles;

	/// <summary>
	/// Found in the MacrosMenu template on the first macros state change, because template parts
	/// exist only after the template has been applied.
	/// </summary>
	private OnyxIndicatorButton Macro_Toggle;

	private ProcessAutoPlay _procAutoPlay;

	private SwitcherEventsServer _switEventServer;

	/// <summary>
	/// Created in InitializePublishing during OnLoaded and shown from
	/// OnOpenPublishWindowButtonClicked.
	/// </summary>
	private PublishBinWindow m_PublishingWindow;

	/// <summary>
	/// Also created in InitializePublishing. OnImportMediaButtonClicked builds a new one only if
	/// this is still null when it runs.
	/// </summary>
	private ImportBinWindow m_ImportBin;

	private GlobalVariablesConfiguration m_globalVariablesConfiguration;

	/// <summary>
	/// Set once the import window's owner handle has been assigned in OnImportMediaButtonClicked,
	/// so the reflection call runs only once.
	/// </summary>
	private bool _InputWinSet;

	/// <summary>
	/// Set once OnOpenPublishWindowButtonClicked has given the publishing window the switcher
	/// window as owner. It stays false if no TCHDLive parent is found, so the next click tries
	/// again.
	/// </summary>
	private bool _PublishWinSet;

	/// <summary>
	/// Still duration in seconds. OnLoaded sets it from the session (5 when nothing is saved), the
	/// still-duration radio items and the custom text entry change it, and OnSaveForExit stores it.
	/// </summary>
	public double DefaultStillDuration;

	/// <summary>
	/// Looked up with FindResource on every access rather than cached. It is null if the resource
	/// is missing or of another type.
	/// </summary>
	public override TcMenuController MenuController => FindResource("TheMenuController") as TcMenuController;

	public override RecordConfiguration RecordConfig => TheRecordConfig;

	public override MenuItem WorkspacesMenu => TheWorkspacesMenu;

	public override OnyxToggleButton RecordButton => TheRecordButton;

	public override StreamingButton StreamingButton => TheStreamingButton;

	public double StreamFramerate
	{
		get
		{
			return (double)GetValue(StreamFramerateProperty);
		}
		set
		{
			SetValue(StreamFramerateProperty, value);
		}
	}

	public double RecordFramerate
	{
		get
		{
			return (double)GetValue(RecordFramerateProperty);
		}
		set
		{
			SetValue(RecordFramerateProperty, value);
		}
	}

	public string MachineUrl
	{
		get
		{
			return (string)GetValue(MachineUrlProperty);
		}
		set
		{
			SetValue(MachineUrlProperty, value);
		}
	}

	public override double BoostNonNativeClipsDb
	{
		get
		{
			return (double)GetValue(BoostNonNativeClipsDbProperty);
		}
		set
		{
			SetValue(BoostNonNativeClipsDbProperty, value);
		}
	}

	public override bool UIVisible
	{
		get
		{
			return (bool)GetValue(UIVisibleProperty);
		}
		set
		{
			SetValue(UIVisibleProperty, value);
		}
	}

	private static void UIVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		Shortcuts.GetShortcuts().TriggerShortcut("show_ui", e.NewValue);
	}

	public bool globalHelpEnabled
	{
		get
		{
			return (bool)GetValue(globalHelpEnabledProperty);
		}
		set
		{
			SetValue(globalHelpEnabledProperty, value);
		}
	}

	public override ProcessAutoPlay ProcAutoPlay
	{
		get
		{
			return _procAutoPlay;
		}
		set
		{
			// The setter reads the new value at once, so it expects a non-null ProcessAutoPlay.
			// The menu stores "enabled" while the processor stores "disabled", so the value is
			// inverted here.
			_procAutoPlay = value;
			_procAutoPlay.IsOptionEnableAutoplayOutOnMEsDisabled = !MenuController.GetOption(MenuOption.EnableMeAutoplayOut);
			_procAutoPlay.ExtendPlay = MenuController.GetOption(MenuOption.ExtendPlay);
		}
	}

	public override SwitcherEventsServer SwitEventServer
	{
		get
		{
			return _switEventServer;
		}
		set
		{
			_switEventServer = value;
			// OutputOnly is set through the type name, so it applies to SwitcherEventsServer as a
			// whole, not only to the instance just assigned.
			SwitcherEventsServer.OutputOnly = MenuController.GetOption(MenuOption.OutputOnlyHotspots);
		}
	}

	public override IAudioMixer Audiomixer
	{
		get
		{
			return _Audiomixer;
		}
		set
		{
			_Audiomixer = value;
		}
	}

	public SolidColorBrush SwitcherIndicatorColor
	{
		get
		{
			return (SolidColorBrush)GetValue(SwitcherIndicatorColorProperty);
		}
		set
		{
			SetValue(SwitcherIndicatorColorProperty, value);
		}
	}

	static ZennoniaTopBar()
	{
		// Runs before the first instance exists, so shortcut lookups made during construction find
		// an initialized manager.
		if (!ShortcutManager.IsInitialized)
		{
			ShortcutManager.Initialize();
		}
	}

	public ZennoniaTopBar()
	{
		InitializeComponent();
		// In the designer the bar only builds its XAML tree. No settings, session or shortcut
		// wiring happens there.
		if (DesignerProperties.GetIsInDesignMode(this))
		{
			return;
		}
		MachineUrl = "http://" + NetUtilities.GetLocalIPAddressString();
		if (!ShortcutManager.IsInitialized)
		{
			ShortcutManager.Initialize();
		}
		// Each feature check below compares the setting with "true" or "false". A missing or
		// unexpected value therefore hides the first two items but keeps the trigger menu and
		// instant replay visible.
		if (!Access.Setting("/features/macro_variables").Equals("true"))
		{
			mi_ComfigureGlobalVariables.Visibility = Visibility.Collapsed;
		}
		if (!"true".Equals(Access.Setting("/features/macros_automation")))
		{
			mi_SchduleMacros.Visibility = Visibility.Collapsed;
		}
		else
		{
			// The scheduler's listening event is subscribed only when macro automation is on, the
			// same case in which its menu item stays visible.
			SchedulerController.IsListeningChanged += OnAutomationListeningChanged;
		}
		if (!Access.Setting("/features/enable_macros").Equals("true"))
		{
			// With macros disabled the menu keeps working but carries the "Commands" wording, and
			// the trigger submenu is hidden.
			MacrosMenu.Header = LocalizedString.GetStringResource("Commands");
			mi_ComfigureMacros.Header = LocalizedString.GetStringResource("ConfigureCommandsellipsis");
			MacroTriggersMenu.Visibility = Visibility.Collapsed;
		}
		if (Access.Setting("/features/enable_macro_triggers").Equals("false"))
		{
			MacroTriggersMenu.Visibility = Visibility.Collapsed;
		}
		// When instant replay is off, the record gear is hidden and the label is centred with no
		// margin, since there is no gear beside it.
		if (Access.Setting("/recording/instant_replay").Equals("false"))
		{
			Record_Gear.Visibility = Visibility.Collapsed;
			RecordLabel.Text = LocalizedString.GetStringResource("RecordAllCaps");
			RecordLabel.Margin = new Thickness(0.0);
			RecordLabel.HorizontalAlignment = HorizontalAlignment.Center;
		}
		// Binding is by path "Framerate" on TheRecordConfig, so RecordFramerate follows the record
		// configuration.
		Binding binding = new Binding("Framerate");
		binding.Source = TheRecordConfig;
		SetBinding(RecordFramerateProperty, binding);
		// Every TcMenuItem inside the main menu gets this bar's MenuController. Without it their
		// option state would not reach the controller that the handlers read.
		Components.UI.Controls.ControlsHelper.FindAllCntrlsOfTypeTAndDoAction(IxteZo_Menu, delegate(TcMenuItem item)
		{
			item.MenuController = MenuController;
		});
		// The session name and tag are read once here. Later session changes do not update these
		// text blocks.
		SessionHandler sessionHandler = SessionHandler.GetSessionHandler();
		Session_Name.Text = sessionHandler.GetSessionName();
		SessionResolution.Text = sessionHandler.GetSessionTag();
		// Macro play and record state changes both go to OnMacrosStateChanged, which marshals onto
		// the UI thread.
		ConfigurationManager.IsPlayingChanged += OnMacrosStateChanged;
		ConfigurationManager.IsRecordingChanged += OnMacrosStateChanged;
		Grab_Button.Click += OnGrabButtonClicked;
		// Both configuration popups get the same opened handler from AsiaPopupFix.
		Grab_Config_popup.Opened += AsiaPopupFix.PopupOpened;
		Record_Config_popup.Opened += AsiaPopupFix.PopupOpened;
		ProductType productType = Access.ProductType();
		// If the XAML or a restored state left no still-duration item checked, 5 seconds is
		// checked. This matches the 5.0 default that OnLoaded uses when nothing is saved.
		if (!DefaultStillsDurationMenu.Items.OfType<TcMenuItem>().Any((TcMenuItem item) => item.IsChecked))
		{
			DefaultStillsDuration5SEC.IsChecked = true;
		}
		// Likewise, the 0 dB boost becomes the checked choice when none is, matching the
		// property's default of 0.0.
		if (!BoostNonNativeMenu.Items.OfType<TcMenuItem>().Any((TcMenuItem item) => item.IsChecked))
		{
			BoostNonNative0.IsChecked = true;
		}
		theTcConfigPanel.TcConfigUpdate += TcC_MiscEvents;
		// OnLoaded detaches itself on its first run, so the later setup happens once even if the
		// control is loaded again.
		Loaded += OnLoaded;
		sessionHandler.SaveForExit += OnSaveForExit;
		Shortcuts.GetShortcuts().AttachToShortcut("streaming_toggle", OnStreamToggle);
		// Each flag tells NotificationSystem whether a column of that name exists: four ddr
		// columns, then four gfx columns, in that order.
		NotificationSystem.Instance.NotificationSystemConfig = new NotificationSystemConfig(Switcher.TheColumnList.GetColumnByName("ddr1") != null, Switcher.TheColumnList.GetColumnByName("ddr2") != null, Switcher.TheColumnList.GetColumnByName("ddr3") != null, Switcher.TheColumnList.GetColumnByName("ddr4") != null, Switcher.TheColumnList.GetColumnByName("gfx1") != null, Switcher.TheColumnList.GetColumnByName("gfx2") != null, Switcher.TheColumnList.GetColumnByName("gfx3") != null, Switcher.TheColumnList.GetColumnByName("gfx4") != null);
		// The edit-mode controls are shown only for the media server product type and otherwise
		// keep their XAML visibility.
		if (productType == ProductType.TvStudio_Media_Server)
		{
			EditModeGrid.Visibility = Visibility.Visible;
		}
		// On high-DPI primary displays the resolution tag is hidden, to save room in the bar.
		if (TestResolutonForSessionTag())
		{
			SessionResolution.Visibility = Visibility.Collapsed;
		}
		// These three shortcuts let macros toggle, enable or disable a publishing preset by ID or
		// by preset name.
		Shortcuts.GetShortcuts().AttachToShortcut("preset_account_toggle", OnPresetAccountToggle);
		Shortcuts.GetShortcuts().AttachToShortcut("preset_account_enable", OnPresetAccountEnable);
		Shortcuts.GetShortcuts().AttachToShortcut("preset_account_disable", OnPresetAccountDisable);
		globalHelpEnabled = m_globalHelpEnabled;
		// One help window is built here and reused. HelpToggleButton_Click only shows or hides it.
		helpWindow = new GlobalHelpLauncherWindow();
	}

	private bool TestResolutonForSessionTag()
	{
		// True when the display manager is usable, the primary display is 4K or larger, and its
		// DPI is at least 175. A 4K screen at 150 fails this test.
		if (Framework.UI.UnifiedDisplayManager.DisplayManager.CanUseUdm && Framework.UI.UnifiedDisplayManager.DisplayManager.GetPrimaryDisplay != null && Framework.UI.UnifiedDisplayManager.DisplayManager.GetPrimaryDisplay.Is4KOrLarger && Framework.UI.UnifiedDisplayManager.DisplayManager.GetPrimaryDisplay.CurrentDPI.Value >= 175)
		{
			return true;
		}
		// Below 4K the limit drops to 125. For example, a 1080p screen at 150 passes and hides the
		// tag, and the same screen at 100 does not.
		if (Framework.UI.UnifiedDisplayManager.DisplayManager.CanUseUdm && Framework.UI.UnifiedDisplayManager.DisplayManager.GetPrimaryDisplay != null && !Framework.UI.UnifiedDisplayManager.DisplayManager.GetPrimaryDisplay.Is4KOrLarger && Framework.UI.UnifiedDisplayManager.DisplayManager.GetPrimaryDisplay.CurrentDPI.Value >= 125)
		{
			return true;
		}
		return false;
	}

	public void OnAutomationListeningChanged(object sender, EventArgs e)
	{
	}

	public void OnLoaded(object sender, RoutedEventArgs e)
	{
		// Detaching first makes this body run at most once per instance.
		Loaded -= OnLoaded;
		if (DesignerProperties.GetIsInDesignMode(this))
		{
			return;
		}
		// The publishing and import windows are created here rather than in the constructor,
		// because they take the main window as owner.
		InitializePublishing();
		theTcConfigPanel.LoadTimecode();
		// The timecode controllers come from the enclosing TCHDLive. Without one, the panel keeps
		// whatever controllers it already had.
		TCHDLive tchdLive = Components.UI.Controls.ControlsHelper.FindSpecificParent<TCHDLive>(this);
		if (tchdLive != null)
		{
			theTcConfigPanel.ExternalAudioTimeCodeController = tchdLive.ExternalAudioTimeCodeController;
			theTcConfigPanel.TimecodeController = tchdLive.TimecodeController;
		}
		bool tallyAutomation = true;
		bool audioLevelsAutomation = true;
		SessionHandler sessionHandler = SessionHandler.GetSessionHandler();
		// Both automations default to on. A saved attribute overrides the default only when it is
		// not empty, and anything other than "true" turns the option off.
		if (!string.IsNullOrEmpty(sessionHandler.GetAttribute("TallyAutomationEnabled")))
		{
			tallyAutomation = sessionHandler.GetAttribute("TallyAutomationEnabled").Equals("true");
		}
		if (!string.IsNullOrEmpty(sessionHandler.GetAttribute("AudioLevelsAutomationEnabled")))
		{
			audioLevelsAutomation = sessionHandler.GetAttribute("AudioLevelsAutomationEnabled").Equals("true");
		}
		MenuController.SetOption(MenuOption.TallyAutomation, tallyAutomation);
		MenuController.SetOption(MenuOption.AudioLevelsAutomation, audioLevelsAutomation);
		// FixedConvert reads the text that OnSaveForExit wrote with the invariant culture. With no
		// saved text the duration falls back to 5 seconds.
		string savedStillDuration = sessionHandler.GetAttribute("DefaultStillDuration");
		if (savedStillDuration != null && !string.IsNullOrEmpty(savedStillDuration))
		{
			DefaultStillDuration = FixedConvert.ToDouble(savedStillDuration);
		}
		else
		{
			DefaultStillDuration = 5.0;
		}
		// Nothing more is needed unless the mouse-lock option is already set when loading.
		if (!MenuController.GetOption(MenuOption.LockMouseToPrimaryMonitor))
		{
			return;
		}
		// The clip is applied after the dispatcher goes idle and then a further 1.5 second
		// one-shot timer. The handler stops the timer and unhooks itself before clipping to the
		// primary monitor, so it fires once.
		Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(delegate
		{
			EventHandler handler = null;
			DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.ContextIdle);
			handler = delegate
			{
				timer.Stop();
				timer.Tick -= handler;
				MenuController.SetOption(MenuOption.LockMouseToPrimaryMonitor, true);
				ClipToPrimary(turnOn: true);
			};
			timer.Interval = TimeSpan.FromSeconds(1.5);
			timer.Tick += handler;
			timer.Start();
		}));
	}

	private void OnImportMediaButtonClicked(object sender, RoutedEventArgs e)
	{
		// The switcher handle stays zero when no TCHDLive parent is found. SetWindowOwner then
		// skips the owner change.
		TCHDLive tchdLive = Components.UI.Controls.ControlsHelper.FindSpecificParent<TCHDLive>(this);
		IntPtr switcherHandle = IntPtr.Zero;
		if (tchdLive != null)
		{
			switcherHandle = tchdLive.GetSwitcherHandle();
		}
		if (m_ImportBin == null)
		{
			int top = Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Top;
			int left = Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Left;
			int windowWidth = 796;
			int windowHeight = 396;
			// The window is centred on the primary display. For a 1920x1080 display at 0,0 that
			// gives top 540-198=342 and left 960-398=562.
			float windowTop = (float)top + (float)Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Height / 2f;
			float windowLeft = (float)left + (float)Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Width / 2f;
			windowTop -= (float)windowHeight / 2f;
			windowLeft -= (float)windowWidth / 2f;
			Point point = new Point(windowLeft, windowTop);
			m_ImportBin = new ImportBinWindow
			{
				Left = point.X,
				Top = point.Y,
				Width = windowWidth,
				Height = windowHeight,
				AllowsTransparency = false
			};
			if (switcherHandle != IntPtr.Zero)
			{
				SetWindowOwner(switcherHandle, m_ImportBin);
			}
			m_ImportBin.Show();
			// On load, the window is centred again by the unified display manager through
			// M_ImportBin_Loaded.
			m_ImportBin.Loaded += M_ImportBin_Loaded;
		}
		// This runs on the first click even when InitializePublishing already created the window.
		// The flag then stops the owner from being set again.
		if (!_InputWinSet)
		{
			SetWindowOwner(switcherHandle, m_ImportBin);
			_InputWinSet = true;
		}
		// Clicking again shows a collapsed window and does not build a new one.
		if (m_ImportBin.Visibility == Visibility.Collapsed)
		{
			m_ImportBin.Visibility = Visibility.Visible;
		}
	}

	private void M_ImportBin_Loaded(object sender, RoutedEventArgs e)
	{
		Framework.UI.UnifiedDisplayManager.DisplayManager.CenterWindowOnPrimaryDisplay(m_ImportBin);
	}

	public override void AddValueChangedToBoostNonNative(object sender, EventHandler handler)
	{
		// The handler is called whenever BoostNonNativeClipsDb changes on the given sender, which
		// should be a ZennoniaTopBar.
		DependencyPropertyDescriptor.FromProperty(BoostNonNativeClipsDbProperty, typeof(ZennoniaTopBar)).AddValueChanged(sender, handler);
	}

	public override void ClipToPrimary(bool turnOn)
	{
		System.Drawing.Rectangle rectangle;
		if (turnOn)
		{
			// Turning on records "clip_to_primary" in the application properties. If the primary
			// display is not attached, the display list is refreshed before its bounds are read.
			Application.Current.Properties["clip_to_primary"] = true;
			if (!Framework.UI.Graphics.DisplayManager.PrimaryDisplay.IsAttached)
			{
				Framework.UI.Graphics.DisplayManager.UpdateDisplays();
			}
			rectangle = Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Bounds;
		}
		else if (Framework.UI.Graphics.DisplayManager.AttachedDisplays.Where((Framework.UI.Graphics.Display display) => display.IsCaseDisplay()).Count() == 0)
		{
			// With no case display attached, the clip becomes an empty rectangle. WinForms treats
			// an empty Cursor.Clip as removing the restriction.
			rectangle = default(System.Drawing.Rectangle);
		}
		else
		{
			// With a case display present, the clip is the union of the primary screen and every
			// non-primary display that is not a case display. For example, a primary at 0,0
			// 1920x1080 and a second screen at 1920,0 1920x1080 give 0,0 3840x1080.
			IEnumerable<Framework.UI.Graphics.Display> nonCaseDisplays = Framework.UI.Graphics.DisplayManager.AttachedDisplays.Where((Framework.UI.Graphics.Display display) => !display.IsCaseDisplay());
			System.Drawing.Rectangle bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
			foreach (Framework.UI.Graphics.Display item in nonCaseDisplays)
			{
				if (!item.IsPrimaryDisplay)
				{
					int left = ((item.CurrentDisplayMode.Bounds.Left < bounds.Left) ? item.CurrentDisplayMode.Bounds.Left : bounds.Left);
					int right = ((item.CurrentDisplayMode.Bounds.Right > bounds.Right) ? item.CurrentDisplayMode.Bounds.Right : bounds.Right);
					int top = ((item.CurrentDisplayMode.Bounds.Top < bounds.Top) ? item.CurrentDisplayMode.Bounds.Top : bounds.Top);
					int bottom = ((item.CurrentDisplayMode.Bounds.Bottom > bounds.Bottom) ? item.CurrentDisplayMode.Bounds.Bottom : bounds.Bottom);
					bounds = new System.Drawing.Rectangle(left, top, right - left, bottom - top);
				}
			}
			rectangle = bounds;
		}
		// The resulting edges are also published in application properties, so other components
		// can read the current clip.
		System.Windows.Forms.Cursor.Clip = rectangle;
		Application.Current.Properties["cursor_clip_left"] = rectangle.Left;
		Application.Current.Properties["cursor_clip_right"] = rectangle.Right;
		Application.Current.Properties["cursor_clip_top"] = rectangle.Top;
		Application.Current.Properties["cursor_clip_bottom"] = rectangle.Bottom;
	}

	private void LaunchMacroScheduler(object sender, RoutedEventArgs e)
	{
		// The same menu item shows the scheduler or hides it, depending on its current visibility.
		if (SchedulerController.IsVisible)
		{
			SchedulerController.Hide();
		}
		else
		{
			SchedulerController.Show();
		}
	}

	private void LaunchMacroConfiguration(object sender, RoutedEventArgs e)
	{
		// When the TCHDLive cannot create its editor (the call returns false), the configuration
		// manager is made visible instead.
		if (!Components.UI.Controls.ControlsHelper.FindSpecificParent<TCHDLive>(this).CreateMacroConfigurationEditor())
		{
			ConfigurationManager.SetVisibility(Visibility.Visible);
		}
	}

	private void LaunchGlobalMacroVariableConfiguration(object sender, RoutedEventArgs e)
	{
		// The variables window is created once and opened on the primary monitor. Later clicks
		// only make it visible again if it was collapsed.
		if (m_globalVariablesConfiguration == null)
		{
			Window mainWindow = Application.Current.MainWindow;
			m_globalVariablesConfiguration = new GlobalVariablesConfiguration();
			DisplayUtilities.OpenWindowOnPrimaryMonitor(m_globalVariablesConfiguration, mainWindow);
			m_globalVariablesConfiguration.FixOwner();
		}
		else if (m_globalVariablesConfiguration.Visibility == Visibility.Collapsed)
		{
			m_globalVariablesConfiguration.Visibility = Visibility.Visible;
		}
	}

	private void IxteZo_Close(object sender, RoutedEventArgs e)
	{
		try
		{
			// Window.Close throws InvalidOperationException in some states, such as while the
			// window is already closing. That case is ignored so the menu click has no effect.
			Application.Current?.MainWindow?.Close();
		}
		catch (InvalidOperationException)
		{
		}
	}

	private void OnSaveForExit(object sender, EventArgs e)
	{
		SessionHandler sessionHandler = SessionHandler.GetSessionHandler();
		// Bools are written as "true" or "false" in lower case, the form OnLoaded compares
		// against. With saveToDisk set to false the session handler is left to persist them.
		sessionHandler.SetAttribute("TallyAutomationEnabled", MenuController.GetOption(MenuOption.TallyAutomation).ToString().ToLower(), saveToDisk: false);
		sessionHandler.SetAttribute("AudioLevelsAutomationEnabled", MenuController.GetOption(MenuOption.AudioLevelsAutomation).ToString().ToLower(), saveToDisk: false);
		// The duration is saved with the invariant culture. It is read back with FixedConvert.
		sessionHandler.SetAttribute("DefaultStillDuration", DefaultStillDuration.ToString(CultureInfo.InvariantCulture), saveToDisk: false);
		// The config panel handler is removed before the timecode is saved, so no more panel
		// events reach this bar during exit.
		theTcConfigPanel.TcConfigUpdate -= TcC_MiscEvents;
		theTcConfigPanel.SaveTimecode();
	}

	private void EjectMenuMouseEnter(object sender, RoutedEventArgs e)
	{
		MenuItem menuItem = e.Source as MenuItem;
		if (menuItem == null)
		{
			return;
		}
		// The eject submenu is rebuilt on each hover, so it reflects the drives present at that
		// moment.
		if (menuItem == DriveEject_Menu_XD1)
		{
			List<int> projectDriveNumbers = new List<int>();
			DriveInfo[] drives = DriveInfo.GetDrives();
			string projectsDrive = DirectoryProperties.GetDrive(DirectoryProperties.ShortcutType.Projects).ToLower();
			// If no projects drive can be resolved, the old submenu items are kept and nothing is
			// rebuilt.
			if (string.IsNullOrEmpty(projectsDrive))
			{
				return;
			}
			projectDriveNumbers.Add(FrameWork.Win32Utilities.Utilities.GetDriveNumber(projectsDrive[0]));
			menuItem.Items.Clear();
			// The system drive (or C when the variable is missing) and the application's own drive
			// are never offered for ejection.
			int systemDriveNumber = FrameWork.Win32Utilities.Utilities.GetDriveNumber(Environment.GetEnvironmentVariable("SystemDrive")?[0] ?? 'C');
			int appDriveNumber = FrameWork.Win32Utilities.Utilities.GetDriveNumber(new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Root.ToString()?[0] ?? 'C');
			foreach (DriveInfo driveInfo in drives)
			{
				// Only ready removable or fixed drives are listed. Network drives, drives that are
				// not ready and every other type are skipped.
				if (driveInfo.DriveType == DriveType.Network || !driveInfo.IsReady || (driveInfo.DriveType != DriveType.Removable && driveInfo.DriveType != DriveType.Fixed))
				{
					continue;
				}
				int driveNumber = FrameWork.Win32Utilities.Utilities.GetDriveNumber(driveInfo.Name[0]);
				if (driveNumber == systemDriveNumber || driveNumber == appDriveNumber)
				{
					continue;
				}
				// Reading a volume label can throw for some drives. Such a drive is left out and
				// the loop continues.
				try
				{
					MenuItem driveMenuItem = new MenuItem();
					driveMenuItem.Header = driveInfo.VolumeLabel + " (" + driveInfo.Name + ")";
					driveMenuItem.Tag = driveInfo.Name;
					// The projects drive is listed but disabled, so it shows as present but cannot
					// be ejected.
					if (projectDriveNumbers.Contains(driveNumber))
					{
						driveMenuItem.IsEnabled = false;
					}
					menuItem.Items.Add(driveMenuItem);
				}
				catch
				{
				}
			}
			// An empty list gets a placeholder item with a null Tag. OnEjectDriveClick ignores it
			// because the Tag is empty.
			if (menuItem.Items.Count < 1)
			{
				MenuItem placeholderMenuItem = new MenuItem();
				placeholderMenuItem.Header = LocalizedString.GetStringResource("NoDrivesToEject");
				placeholderMenuItem.Tag = null;
				menuItem.Items.Add(placeholderMenuItem);
			}
		}
	}

	private void OnEjectDriveClick(object sender, RoutedEventArgs e)
	{
		MenuItem menuItem = e.Source as MenuItem;
		if (menuItem == null)
		{
			return;
		}
		if (menuItem != DriveEject_Menu_XD1)
		{
			// Clicks on the parent menu and on items without a drive-name Tag do nothing.
			string driveName = menuItem.Tag as string;
			if (!string.IsNullOrEmpty(driveName))
			{
				string appDirectory = "C:\\";
				DirectoryInfo directoryInfo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
				if (directoryInfo != null)
				{
					appDirectory = directoryInfo.FullName + "\\";
				}
				// The helper is searched in the working directory first, then under Utilities and
				// cmd below the application folder, then in a development output path. The last
				// path is used even if it does not exist.
				string removeDrivePath = "RemoveDrive.exe";
				if (!File.Exists(removeDrivePath))
				{
					removeDrivePath = appDirectory + "Utilities\\RemoveDrive.exe";
				}
				if (!File.Exists(removeDrivePath))
				{
					removeDrivePath = appDirectory + "cmd\\RemoveDrive.exe";
				}
				if (!File.Exists(removeDrivePath))
				{
					removeDrivePath = appDirectory + "..\\..\\Common\\Bin\\Debug\\Utilities\\RemoveDrive.exe";
				}
				// The wait cursor covers the whole eject, because WaitForExit below blocks the UI
				// thread until the helper ends.
				Mouse.OverrideCursor = Cursors.Wait;
				ProcessStartInfo processStartInfo = new ProcessStartInfo();
				processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				processStartInfo.RedirectStandardOutput = true;
				processStartInfo.UseShellExecute = false;
				processStartInfo.CreateNoWindow = true;
				// Backslashes are removed from the drive name. For example, "E:\" becomes "E:",
				// the form passed to the helper.
				processStartInfo.Arguments = driveName.Replace("\\", "");
				processStartInfo.FileName = removeDrivePath;
				processStartInfo.WindowStyle = ProcessWindowStyle.Normal;
				Process process = null;
				try
				{
					process = Process.Start(processStartInfo);
				}
				catch (Win32Exception)
				{
				}
				if (process != null && !process.HasExited)
				{
					process.WaitForExit();
				}
				// Only exit code 0 counts as success. A process that could not be started counts
				// as -1 and produces the error message.
				if ((process?.ExitCode ?? (-1)) == 0)
				{
					NotificationSystem.Instance.AddMessage("Your external device can now be safely removed from the system.", PriorityLevel.Info);
				}
				else
				{
					NotificationSystem.Instance.AddMessage("Your external device could not be ejected.  Please check that it is not in use.", PriorityLevel.Error);
				}
				Mouse.OverrideCursor = null;
			}
		}
	}

	private void About_Popup_Click(object sender, RoutedEventArgs e)
	{
	}

	private void ShareMediaFolder_Checked(object sender, RoutedEventArgs e)
	{
		MenuItem menuItem = sender as MenuItem;
		if (menuItem != null && menuItem.IsChecked)
		{
			// This is an explicit false from the dialog, not a cancel with no result. In that case
			// sharing is turned off and every media share name is removed.
			bool? dialogResult = DialogModel.OpenDialog(new WarningDialogModel("Warning", "Large file transfers consume significant system resources, and may result in dropped frames or other issues if performed during live production.  See the User Guide for more detail.", "OK", Visibility.Visible), Application.Current.MainWindow).DialogResult;
			if (dialogResult.GetValueOrDefault() == false && dialogResult.HasValue)
			{
				MenuController.SetOption(MenuOption.ShareMediaBuffersFolder, false);
				ShareUtilities.UnshareShareName("Frame Buffer");
				ShareUtilities.UnshareShareName("Clips");
				ShareUtilities.UnshareShareName("Stills");
				ShareUtilities.UnshareShareName("Titles");
				ShareUtilities.UnshareShareName("Audio");
				ShareUtilities.UnshareShareName("DataLink Watch");
			}
		}
	}

	private void HandleTcOptionChanged(object sender, TcMenuOptionChangedArgs args)
	{
		TcMenuItem item = args.Item;
		// Automation options are handled by their own method whatever their checked state.
		if (AutomationOptionCollection.Contains(item.Option))
		{
			OnAutomationOptionPropertyChanged(item);
		}
		else if (item.IsChecked)
		{
			if (item.Option == MenuOption.ShareMediaBuffersFolder)
			{
				// Existing shares are removed before the folders are shared again, so each name
				// points at the current directory.
				ShareUtilities.UnshareShareName("Frame Buffer");
				ShareUtilities.UnshareShareName("Clips");
				ShareUtilities.UnshareShareName("Stills");
				ShareUtilities.UnshareShareName("Titles");
				ShareUtilities.UnshareShareName("Audio");
				ShareUtilities.UnshareShareName("DataLink Watch");
				ShareUtilities.SharePath(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Cache), "Frame Buffer");
				ShareUtilities.SharePath(DirectoryProperties.GetShareDirectory(DirectoryProperties.ShortcutType.Clips), "Clips");
				ShareUtilities.SharePath(DirectoryProperties.GetShareDirectory(DirectoryProperties.ShortcutType.Stills), "Stills");
				ShareUtilities.SharePath(DirectoryProperties.GetShareDirectory(DirectoryProperties.ShortcutType.Title), "Titles");
				ShareUtilities.SharePath(DirectoryProperties.GetShareDirectory(DirectoryProperties.ShortcutType.Audio), "Audio");
				ShareUtilities.SharePath(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.DataLinkWatch), "DataLink Watch");
				// The file notification service is hooked at most once. The callback creates the
				// de-duplication set before it subscribes, so OnRecentFilesChanged never sees it
				// null.
				if (FileNotificationService == null && Access.Setting("/features/file_notifications") == "true")
				{
					ServiceResolver.AddServiceNotifier(delegate(IFileNotificationService service)
					{
						RecentlyChangedFiles = new HashSet<string>();
						FileNotificationService = service;
						FileNotificationService.RecentFilesChanged += OnRecentFilesChanged;
					});
				}
			}
			else
			{
				switch (item.Option)
				{
				case MenuOption.TabsFollow:
					// TabsFollow and TabsFollowVirtualInputs are kept exclusive by clearing the
					// second when the first is checked.
					MenuController.SetOption(MenuOption.TabsFollowVirtualInputs, false);
					break;
				case MenuOption.LockMouseToPrimaryMonitor:
					ClipToPrimary(turnOn: true);
					break;
				case MenuOption.EnableMeAutoplayOut:
					if (ProcAutoPlay != null)
					{
						ProcAutoPlay.IsOptionEnableAutoplayOutOnMEsDisabled = false;
					}
					break;
				case MenuOption.ExtendPlay:
					if (ProcAutoPlay != null)
					{
						ProcAutoPlay.ExtendPlay = true;
					}
					break;
				case MenuOption.TabsFollowAllDelegates:
					Shortcuts.GetShortcuts().SetState("virtualinputs_me_preview_current", true);
					break;
				// The four boost items act as a radio group. Each checked item clears the other
				// three and sets the dB value. For example, checking 10 unchecks 0, 6 and 20 and
				// sets BoostNonNativeClipsDb to 10.
				case MenuOption.BoostNonNative0:
					if (BoostNonNative6 != null)
					{
						BoostNonNative6.IsChecked = false;
					}
					if (BoostNonNative10 != null)
					{
						BoostNonNative10.IsChecked = false;
					}
					if (BoostNonNative20 != null)
					{
						BoostNonNative20.IsChecked = false;
					}
					BoostNonNativeClipsDb = 0.0;
					break;
				case MenuOption.BoostNonNative6:
					if (BoostNonNative0 != null)
					{
						BoostNonNative0.IsChecked = false;
					}
					if (BoostNonNative10 != null)
					{
						BoostNonNative10.IsChecked = false;
					}
					if (BoostNonNative20 != null)
					{
						BoostNonNative20.IsChecked = false;
					}
					BoostNonNativeClipsDb = 6.0;
					break;
				case MenuOption.BoostNonNative10:
					if (BoostNonNative0 != null)
					{
						BoostNonNative0.IsChecked = false;
					}
					if (BoostNonNative6 != null)
					{
						BoostNonNative6.IsChecked = false;
					}
					if (BoostNonNative20 != null)
					{
						BoostNonNative20.IsChecked = false;
					}
					BoostNonNativeClipsDb = 10.0;
					break;
				case MenuOption.BoostNonNative20:
					if (BoostNonNative0 != null)
					{
						BoostNonNative0.IsChecked = false;
					}
					if (BoostNonNative6 != null)
					{
						BoostNonNative6.IsChecked = false;
					}
					if (BoostNonNative10 != null)
					{
						BoostNonNative10.IsChecked = false;
					}
					BoostNonNativeClipsDb = 20.0;
					break;
				// The still-duration items form a radio group in the same way. Each one sets
				// DefaultStillDuration in seconds (1, 5, 10, 30 or 60) and pushes it through
				// SetDefaultStillsDuration.
				case MenuOption.DefaultStillsDuration1SEC:
					if (DefaultStillsDuration5SEC != null)
					{
						DefaultStillsDuration5SEC.IsChecked = false;
					}
					if (DefaultStillsDuration10SEC != null)
					{
						DefaultStillsDuration10SEC.IsChecked = false;
					}
					if (DefaultStillsDuration30SEC != null)
					{
						DefaultStillsDuration30SEC.IsChecked = false;
					}
					if (DefaultStillsDuration1MIN != null)
					{
						DefaultStillsDuration1MIN.IsChecked = false;
					}
					if (DefaultStillsDurationCUSTOM != null)
					{
						DefaultStillsDurationCUSTOM.IsChecked = false;
					}
					DefaultStillDuration = Convert.ToDouble("1.0", CultureInfo.InvariantCulture);
					SetDefaultStillsDuration(DefaultStillDuration);
					break;
				case MenuOption.DefaultStillsDuration5SEC:
					if (DefaultStillsDuration1SEC != null)
					{
						DefaultStillsDuration1SEC.IsChecked = false;
					}
					if (DefaultStillsDuration10SEC != null)
					{
						DefaultStillsDuration10SEC.IsChecked = false;
					}
					if (DefaultStillsDuration30SEC != null)
					{
						DefaultStillsDuration30SEC.IsChecked = false;
					}
					if (DefaultStillsDuration1MIN != null)
					{
						DefaultStillsDuration1MIN.IsChecked = false;
					}
					if (DefaultStillsDurationCUSTOM != null)
					{
						DefaultStillsDurationCUSTOM.IsChecked = false;
					}
					DefaultStillDuration = Convert.ToDouble("5.0", CultureInfo.InvariantCulture);
					SetDefaultStillsDuration(DefaultStillDuration);
					break;
				case MenuOption.DefaultStillsDuration10SEC:
					if (DefaultStillsDuration1SEC != null)
					{
						DefaultStillsDuration1SEC.IsChecked = false;
					}
					if (DefaultStillsDuration5SEC != null)
					{
						DefaultStillsDuration5SEC.IsChecked = false;
					}
					if (DefaultStillsDuration30SEC != null)
					{
						DefaultStillsDuration30SEC.IsChecked = false;
					}
					if (DefaultStillsDuration1MIN != null)
					{
						DefaultStillsDuration1MIN.IsChecked = false;
					}
					if (DefaultStillsDurationCUSTOM != null)
					{
						DefaultStillsDurationCUSTOM.IsChecked = false;
					}
					DefaultStillDuration = Convert.ToDouble("10.0", CultureInfo.InvariantCulture);
					SetDefaultStillsDuration(DefaultStillDuration);
					break;
				case MenuOption.DefaultStillsDuration30SEC:
					if (DefaultStillsDuration1SEC != null)
					{
						DefaultStillsDuration1SEC.IsChecked = false;
					}
					if (DefaultStillsDuration5SEC != null)
					{
						DefaultStillsDuration5SEC.IsChecked = false;
					}
					if (DefaultStillsDuration10SEC != null)
					{
						DefaultStillsDuration10SEC.IsChecked = false;
					}
					if (DefaultStillsDuration1MIN != null)
					{
						DefaultStillsDuration1MIN.IsChecked = false;
					}
					if (DefaultStillsDurationCUSTOM != null)
					{
						DefaultStillsDurationCUSTOM.IsChecked = false;
					}
					DefaultStillDuration = Convert.ToDouble("30.0", CultureInfo.InvariantCulture);
					SetDefaultStillsDuration(DefaultStillDuration);
					break;
				case MenuOption.DefaultStillsDuration1MIN:
					if (DefaultStillsDuration1SEC != null)
					{
						DefaultStillsDuration1SEC.IsChecked = false;
					}
					if (DefaultStillsDuration5SEC != null)
					{
						DefaultStillsDuration5SEC.IsChecked = false;
					}
					if (DefaultStillsDuration10SEC != null)
					{
						DefaultStillsDuration10SEC.IsChecked = false;
					}
					if (DefaultStillsDuration30SEC != null)
					{
						DefaultStillsDuration30SEC.IsChecked = false;
					}
					if (DefaultStillsDurationCUSTOM != null)
					{
						DefaultStillsDurationCUSTOM.IsChecked = false;
					}
					DefaultStillDuration = Convert.ToDouble("60.0", CultureInfo.InvariantCulture);
					SetDefaultStillsDuration(DefaultStillDuration);
					break;
				// CUSTOM only clears the fixed choices. Its value comes from
				// Optional_Text_Entry_KeyDown, which sets the duration and then checks this item.
				case MenuOption.DefaultStillsDurationCUSTOM:
					if (DefaultStillsDuration1SEC != null)
					{
						DefaultStillsDuration1SEC.IsChecked = false;
					}
					if (DefaultStillsDuration5SEC != null)
					{
						DefaultStillsDuration5SEC.IsChecked = false;
					}
					if (DefaultStillsDuration10SEC != null)
					{
						DefaultStillsDuration10SEC.IsChecked = false;
					}
					if (DefaultStillsDuration30SEC != null)
					{
						DefaultStillsDuration30SEC.IsChecked = false;
					}
					if (DefaultStillsDuration1MIN != null)
					{
						DefaultStillsDuration1MIN.IsChecked = false;
					}
					break;
				}
			}
		}
		else
		{
			// Unchecking reverses the checked actions: shares are removed, the cursor clip is
			// released, and the autoplay flags and shortcut state are turned off. Options not
			// listed do nothing when unchecked.
			switch (item.Option)
			{
			case MenuOption.ShareMediaBuffersFolder:
				ShareUtilities.UnshareShareName("Frame Buffer");
				ShareUtilities.UnshareShareName("Clips");
				ShareUtilities.UnshareShareName("Stills");
				ShareUtilities.UnshareShareName("Titles");
				ShareUtilities.UnshareShareName("Audio");
				ShareUtilities.UnshareShareName("DataLink Watch");
				break;
			case MenuOption.LockMouseToPrimaryMonitor:
				ClipToPrimary(turnOn: false);
				break;
			case MenuOption.EnableMeAutoplayOut:
				if (ProcAutoPlay != null)
				{
					ProcAutoPlay.IsOptionEnableAutoplayOutOnMEsDisabled = true;
				}
				break;
			case MenuOption.ExtendPlay:
				if (ProcAutoPlay != null)
				{
					ProcAutoPlay.ExtendPlay = false;
				}
				break;
			case MenuOption.TabsFollowAllDelegates:
				Shortcuts.GetShortcuts().SetState("virtualinputs_me_preview_current", false);
				break;
			}
		}
	}

	private static void SetDefaultStillsDuration(double still_duration)
	{
		// When all switcher presets are loaded, the shortcut fires at once.
		if (Switcher.bLoadedAllSwitcherPreset)
		{
			Shortcuts.GetShortcuts().TriggerShortcut("set_default_still_duration", still_duration);
			return;
		}
		// Otherwise it fires once after 3333 ms on a task continuation, without checking the
		// preset state again.
		Task.Delay(DelaySettingDefStillDuration).ContinueWith((Task x) => Shortcuts.GetShortcuts().TriggerShortcut("set_default_still_duration", still_duration));
	}

	private void Optional_Text_Entry_Loaded(object sender, RoutedEventArgs e)
	{
		// The duration is shown as timecode at the switcher's frame rate, so the same number of
		// seconds can read differently at another frame rate.
		Optional_Text_Entry.Text = TimeCodeUtilities.ConvertSecondsToString(DefaultStillDuration, SwitcherProperties.Framerate).Trim();
	}

	private void Optional_Text_Entry_KeyDown(object sender, KeyEventArgs e)
	{
		// Enter and Tab commit the text: it is converted back to seconds at the switcher frame
		// rate, sent to the shortcut, and the custom item is checked. The synthetic left mouse-up
		// is then raised on MainOptionsMenu.
		if (e.Key == Key.Enter || e.Key == Key.Return || e.Key == Key.Tab)
		{
			e.Handled = true;
			double stillDuration = TimeCodeUtilities.ConvertStringToSeconds(Optional_Text_Entry.Text, SwitcherProperties.Framerate);
			DefaultStillDuration = stillDuration;
			Shortcuts.GetShortcuts().TriggerShortcut("set_default_still_duration", stillDuration);
			DefaultStillsDurationCUSTOM.IsChecked = true;
			MainOptionsMenu.RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
			{
				RoutedEvent = Mouse.MouseUpEvent
			});
		}
		else if (e.Key == Key.Escape)
		{
			// Escape is marked handled, so it does not travel on to the menu while the text box
			// has focus.
			e.Handled = true;
		}
	}

	private void Optional_Text_Entry_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
	{
		// While focus stays inside the options menu, the text box keeps keyboard focus, so moving
		// within the menu does not take input away from the entry.
		if (MainOptionsMenu.IsKeyboardFocusWithin)
		{
			e.Handled = true;
		}
	}

	private void Optional_Text_Entry_GotFocus(object sender, RoutedEventArgs e)
	{
		// Text is selected on focus so that typing replaces the old duration instead of appending
		// to it.
		Keyboard.Focus(Optional_Text_Entry);
		Optional_Text_Entry.SelectAll();
	}

	private void ActivateMainWindowOnPopupClosed(object sender, EventArgs e)
	{
		if (Application.Current != null && Application.Current.MainWindow != null)
		{
			Application.Current.MainWindow.Activate();
		}
	}

	private void OnRecentFilesChanged(object sender, EventArgs e)
	{
		if (FileNotificationService != null)
		{
			// The file list is read on a thread-pool task. The HashSet makes sure each location is
			// announced only once, with the clip flag and its inverse telling the notification
			// whether the file is a clip or a still.
			Task.Run(delegate
			{
				foreach (IRecentFile recentlyChangedFile in FileNotificationService.GetRecentlyChangedFiles())
				{
					if (!RecentlyChangedFiles.Contains(recentlyChangedFile.FileLocation))
					{
						NotificationSystem.Instance.AddMessage(recentlyChangedFile.FileLocation, recentlyChangedFile.FileLocation, new Thumbnail(recentlyChangedFile.FileLocation), recentlyChangedFile.IsClip, !recentlyChangedFile.IsClip);
						RecentlyChangedFiles.Add(recentlyChangedFile.FileLocation);
					}
				}
			});
		}
	}

	public override bool GetOption(MenuOption option)
	{
		// All option reads go to the shared MenuController, so callers see the same state as the
		// menu items.
		return MenuController.GetOption(option);
	}

	public override bool RequestExit()
	{
		if (Framework.UI.Graphics.DisplayManager.PrimaryDisplay != null)
		{
			Framework.UI.Graphics.DisplayMode currentDisplayMode = Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode;
		}
		// The macro configuration is hidden before the check, whether or not the exit is allowed.
		ConfigurationManager.SetVisibility(Visibility.Collapsed);
		// With neither streaming nor recording active, exit is allowed at once.
		if (!(TheStreamingButton.IsChecked == true) && TheRecordButton.IsChecked != true)
		{
			return true;
		}
		string activities = LocalizedString.GetStringResource("ExitWarningActionAll");
		string operations = LocalizedString.GetStringResource("ExitWarningMultipleOperations");
		// When both are active, the warning uses the all-activities and multiple-operations
		// resources.
		if (TheStreamingButton.IsChecked == true && TheRecordButton.IsChecked == true)
		{
			activities = LocalizedString.GetStringResource("ExitWarningActionAll");
			operations = LocalizedString.GetStringResource("ExitWarningMultipleOperations");
		}
		else if (TheStreamingButton.IsChecked != true && TheRecordButton.IsChecked == true)
		{
			// Recording alone pairs the recording label with the social-media label, joined by " /
			// ".
			activities = $"{LocalizedString.GetStringResource("ExitWarningActionRecording")} / {LocalizedString.GetStringResource("ExitWarningActionSocialMedia")}";
			operations = LocalizedString.GetStringResource("ExitWarningMultipleOperations");
		}
		else if (TheStreamingButton.IsChecked == true && TheRecordButton.IsChecked != true)
		{
			// Streaming alone pairs the streaming label with the social-media label in the same
			// way.
			activities = $"{LocalizedString.GetStringResource("ExitWarningActionStreaming")} / {LocalizedString.GetStringResource("ExitWarningActionSocialMedia")}";
			operations = LocalizedString.GetStringResource("ExitWarningMultipleOperations");
		}
		else if (TheStreamingButton.IsChecked == true && TheRecordButton.IsChecked == true)
		{
			activities = $"{LocalizedString.GetStringResource("ExitWarningActionRecording")} / {LocalizedString.GetStringResource("ExitWarningActionStreaming")}";
			operations = LocalizedString.GetStringResource("ExitWarningMultipleOperations");
		}
		else if (TheRecordButton.IsChecked == true)
		{
			activities = LocalizedString.GetStringResource("ExitWarningActionRecording");
			operations = LocalizedString.GetStringResource("ExitWarningThisOperation");
		}
		else if (TheStreamingButton.IsChecked == true)
		{
			activities = LocalizedString.GetStringResource("ExitWarningActionStreaming");
			operations = LocalizedString.GetStringResource("ExitWarningThisOperation");
		}
		// The message adds the product name to the chosen labels. Exit is refused, with false
		// returned, after the dialog is opened.
		string message = "Currently " + activities + ".\nPlease halt " + operations + " before exiting " + Access.ProductName() + ".";
		DialogModel.OpenDialog(new MessageDialogModel(Access.ProductName(), message), Application.Current.MainWindow);
		return false;
	}

	private void OnMacrosStateChanged(object sender, EventArgs e)
	{
		// Macro state events can arrive off the UI thread, so the indicator is updated through
		// Dispatcher.Invoke.
		Dispatcher.Invoke((Action)delegate
		{
			if (Macro_Toggle == null)
			{
				Macro_Toggle = (OnyxIndicatorButton)MacrosMenu.Template.FindName("Macro_Toggle", MacrosMenu);
			}
			Macro_Toggle.IsRecording = ConfigurationManager.IsRecording;
			Macro_Toggle.IsPlaying = ConfigurationManager.IsPlaying;
			Macro_Toggle.IsListening = SchedulerController.IsListening;
			// The indicator animates while any one of recording, playing or scheduler listening is
			// true.
			Macro_Toggle.Animate = ConfigurationManager.IsRecording || ConfigurationManager.IsPlaying || SchedulerController.IsListening;
			Storyboard enterStoryboard = FindResource("Menu_Rollover_Enter") as Storyboard;
			Storyboard exitStoryboard = FindResource("Menu_Rollover_Exit") as Storyboard;
			// The rollover storyboard follows macroBar.IsPlaying: the enter animation plays while
			// macros play, and the exit animation otherwise.
			if (macroBar.IsPlaying)
			{
				exitStoryboard?.Stop();
				if (enterStoryboard != null)
				{
					enterStoryboard.Begin();
				}
			}
			else
			{
				enterStoryboard?.Stop();
				exitStoryboard?.Begin();
			}
		});
	}

	private void OnAutomationOptionPropertyChanged(TcMenuItem menuItem)
	{
		// The option's current value is read back from the controller, so this method works the
		// same for a check and an uncheck.
		bool option = MenuController.GetOption(menuItem.Option);
		switch (menuItem.Option)
		{
		case MenuOption.IncapacitateAllHotspotsAutomation:
			// Turning on "incapacitate all" disables hotspots and the events server. If
			// output-only was set, it is cleared, so the two options never both end up on.
			ColumnList.InputSettings.AreHotSpotsEnabled = !option;
			if (option && SwitcherEventsServer.OutputOnly)
			{
				MenuController.SetOption(MenuOption.OutputOnlyHotspots, !option);
			}
			SwitcherEventsServer.Disable = option;
			break;
		case MenuOption.OutputOnlyHotspots:
			// When hotspots are disabled, toggling output-only writes the opposite value to the
			// incapacitate option. Checking output-only therefore turns off "incapacitate all".
			if (!ColumnList.InputSettings.AreHotSpotsEnabled)
			{
				MenuController.SetOption(MenuOption.IncapacitateAllHotspotsAutomation, !option);
			}
			SwitcherEventsServer.OutputOnly = option;
			break;
		case MenuOption.AudioLevelsAutomation:
			// Audio level and tally automations are switched globally through their event
			// triggers. DDR automation has no action here.
			AudioMixerEventTrigger.SetGloballyEnabled(option);
			break;
		case MenuOption.DDRAutomation:
			break;
		case MenuOption.TallyAutomation:
			InputTallyEventTrigger.SetGloballyEnabled(option);
			break;
		}
	}

	public virtual void OnLogoMouseLeave(object sender, MouseEventArgs e)
	{
	}

	public virtual void OnMenuMouseEnter(object sender, MouseEventArgs e)
	{
		// Any running exit animation is stopped before the enter animation starts, so the two do
		// not fight over the same properties.
		Storyboard storyboard = FindResource("Menu_Rollover_Enter") as Storyboard;
		(FindResource("Menu_Rollover_Exit") as Storyboard)?.Stop();
		if (storyboard != null)
		{
			storyboard.Begin();
		}
	}

	public virtual void OnMenuMouseLeave(object sender, MouseEventArgs e)
	{
		// While macros are playing, the menu stays in its rolled-over look on mouse leave.
		// OnMacrosStateChanged plays the exit animation when playing stops.
		if (!macroBar.IsPlaying)
		{
			Storyboard storyboard = FindResource("Menu_Rollover_Enter") as Storyboard;
			Storyboard storyboard2 = FindResource("Menu_Rollover_Exit") as Storyboard;
			storyboard?.Stop();
			if (storyboard2 != null)
			{
				storyboard2.Begin();
			}
		}
	}

	public virtual void LogoStopAnimate()
	{
		Task.Delay(1200).ContinueWith(delegate
		{
			Dispatcher.Invoke((Action)delegate
			{
			});
		});
	}

	public virtual void LogoStartAnimate()
	{
	}

	public virtual void OnLogoMouseEnter(object sender, MouseEventArgs e)
	{
	}

	protected static void OnFramerateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
	{
	}

	private void OnPresetAccountToggle(object sender, ShortcutEventArgs e)
	{
		Guid accountId = default(Guid);
		try
		{
			// A value that is not a GUID string leaves accountId empty, and toggling then does
			// nothing.
			accountId = new Guid(e.Value as string);
		}
		catch
		{
		}
		if (accountId != default(Guid))
		{
			IEnumerable<Account> matchingAccounts = Framework.Publishing.AccountManager.Accounts.Where((Account x) => x.ID == accountId);
			if (matchingAccounts.Any())
			{
				// The first account with that ID has its IsDefault flag flipped.
				matchingAccounts.First().IsDefault = !matchingAccounts.First().IsDefault;
			}
		}
	}

	private void OnPresetAccountEnable(object sender, ShortcutEventArgs e)
	{
		Guid accountId = default(Guid);
		try
		{
			// When the value is not a GUID, enabling falls back to matching by preset name.
			accountId = new Guid(e.Value as string);
		}
		catch
		{
		}
		if (accountId != default(Guid))
		{
			IEnumerable<Account> matchingAccounts = Framework.Publishing.AccountManager.Accounts.Where((Account x) => x.ID == accountId);
			if (matchingAccounts.Any())
			{
				matchingAccounts.First().IsDefault = true;
			}
		}
		else
		{
			// The name match takes the first preset with that name that is not already default.
			// For example, with two presets named "News", one of them default, the other one is
			// enabled.
			IEnumerable<Account> namedAccounts = Framework.Publishing.AccountManager.Accounts.Where((Account x) => x.PresetName == e.Value as string && !x.IsDefault);
			if (namedAccounts.Any())
			{
				namedAccounts.First().IsDefault = true;
			}
		}
	}

	private void OnPresetAccountDisable(object sender, ShortcutEventArgs e)
	{
		Guid accountId = default(Guid);
		try
		{
			// Disabling parses the value the same way. A failed parse leads to the name match
			// below.
			accountId = new Guid(e.Value as string);
		}
		catch
		{
		}
		if (accountId != default(Guid))
		{
			IEnumerable<Account> matchingAccounts = Framework.Publishing.AccountManager.Accounts.Where((Account x) => x.ID == accountId);
			if (matchingAccounts.Any())
			{
				matchingAccounts.First().IsDefault = false;
			}
		}
		else
		{
			// Mirrors the enable path: the first default preset with the given name is turned off.
			IEnumerable<Account> namedAccounts = Framework.Publishing.AccountManager.Accounts.Where((Account x) => x.PresetName == e.Value as string && x.IsDefault);
			if (namedAccounts.Any())
			{
				namedAccounts.First().IsDefault = false;
			}
		}
	}

	private void OnStreamToggle(object sender, ShortcutEventArgs e)
	{
		// The shortcut is ignored when the streaming button can neither be clicked nor configured.
		if (!TheStreamingButton.CanClick && !TheStreamingButton.CanConfigure)
		{
			return;
		}
		// Only int values are acted on. 1 means turn streaming on, and any other int means turn it
		// off.
		if (e.Value != null && e.Value.GetType() == typeof(int))
		{
			bool turnOn = (e.Value as int?) == 1;
			bool onWhileStreaming = turnOn && TheStreamingButton.IsStreaming;
			// Bit value 2 is set when an "on" request arrives while already streaming. For
			// example, state 1 with such a request becomes 3.
			TheStreamingButton.Streaming_Toggle_State |= (onWhileStreaming ? 2 : 0);
			// ANDing with -3 clears only bit value 2 and leaves the other bits alone. ANDing with
			// -1 keeps every bit. For example, state 3 with onWhileStreaming false becomes 1.
			TheStreamingButton.Streaming_Toggle_State &= (onWhileStreaming ? (-1) : (-3));
			if (turnOn && !TheStreamingButton.IsStreaming)
			{
				// Starting returns success, which sets both IsStreaming and the button's checked
				// state. A failed start leaves the button unchecked.
				TheStreamingButton.IsChecked = (TheStreamingButton.IsStreaming = TheStreamingButton.StartStreaming());
			}
			if (!turnOn && TheStreamingButton.IsStreaming)
			{
				TheStreamingButton.StopStreaming();
			}
			// State 3 is first reported as 1, then the full state is set on the next line.
			if (TheStreamingButton.Streaming_Toggle_State == 3)
			{
				Shortcuts.GetShortcuts().SetState("streaming_toggle", 1);
			}
			Shortcuts.GetShortcuts().SetState("streaming_toggle", TheStreamingButton.Streaming_Toggle_State);
		}
	}

	private void OnGrabButtonClicked(object sender, RoutedEventArgs e)
	{
		ShortcutEventArgs shortcutEventArgs = new ShortcutEventArgs();
		// An empty "sources" value is passed with the grab_still shortcut.
		shortcutEventArgs.SetValue("sources", string.Empty);
		Shortcuts.GetShortcuts().TriggerShortcut("grab_still", shortcutEventArgs);
	}

	private void GrabHappeningHandler(object sender = null, EventArgs e = null)
	{
		// The button is shown as checked and made unclickable right away, on the UI thread if
		// needed.
		NetUtilities.InvokeIfNecessary(delegate
		{
			Grab_Button.IsChecked = true;
			Grab_Button.IsHitTestVisible = false;
		});
		// After 500 ms the button is unchecked again, and its hit testing is bound to the inverse
		// of the grab popup's IsOpen, so it stays unclickable while that popup is open.
		DeferredAction.Create(delegate
		{
			NetUtilities.InvokeIfNecessary(delegate
			{
				Grab_Button.IsChecked = false;
				Grab_Button.SetBinding(UIElement.IsHitTestVisibleProperty, new Binding("IsOpen")
				{
					Source = Grab_Config_popup,
					Mode = BindingMode.OneWay,
					Converter = new Framework.UI.Converters.InvertedBoolConverter()
				});
			});
		}).Defer(TimeSpan.FromMilliseconds(500.0));
	}

	private void TheRecordButton_Unchecked(object sender, RoutedEventArgs e)
	{
		if (e != null)
		{
			e.Handled = true;
		}
		Shortcuts shortcuts = Shortcuts.GetShortcuts();
		// The stop shortcut is sent only while the record config reports recording, and it goes
		// out as a plugin-sourced trigger.
		if (RecordConfig.IsRecording)
		{
			shortcuts.TriggerShortcut("record_stop", new ShortcutEventArgs(), asPlugin: true);
		}
		// The click-driven IsChecked value is replaced with a one-way binding to IsRecording, so
		// the button shows the real recorder state, not the click.
		TheRecordButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsRecording")
		{
			Source = RecordConfig,
			Mode = BindingMode.OneWay
		});
	}

	internal void TheRecordButton_PreviewMouseBtnDown(object sender, RoutedEventArgs e)
	{
		// Shift+press runs the stop path first, then falls through to the start check below.
		if (Keyboard.Modifiers == ModifierKeys.Shift)
		{
			TheRecordButton_Unchecked(sender, e);
		}
		if (e != null)
		{
			e.Handled = true;
		}
		Shortcuts shortcuts = Shortcuts.GetShortcuts();
		// Recording is started only if the config is not already recording. The rebinding
		// afterwards makes the button show the real state.
		if (!RecordConfig.IsRecording)
		{
			shortcuts.TriggerShortcut("record_start", new ShortcutEventArgs(), asPlugin: true);
		}
		TheRecordButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsRecording")
		{
			Source = RecordConfig,
			Mode = BindingMode.OneWay
		});
	}

	private void TcC_GearClicked(object sender, RoutedEventArgs e)
	{
		TimecodeConfig_popup.IsOpen = true;
		// The handler is removed before being added, so repeated gear clicks do not subscribe it
		// more than once.
		TimecodeConfig_popup.Closed -= OnTimecodeConfigPopupClosed;
		TimecodeConfig_popup.Closed += OnTimecodeConfigPopupClosed;
		TimeConfig_Gear.IsChecked = true;
	}

	private void OnTimecodeConfigPopupClosed(object sender, EventArgs e)
	{
		// Closing the popup reactivates the main window and puts focus back on the bar.
		Application.Current?.MainWindow?.Activate();
		Focus();
	}

	private void TcC_MiscEvents(object sender, TcConfigEventArgs e)
	{
		// The mask 0xFE clears the lowest bit, so event codes 2 and 3 both close the timecode
		// popup.
		switch (e.whatEvent & 0xFE)
		{
		case 2:
			TimecodeConfig_popup.IsOpen = false;
			break;
		}
	}

	private void PopupClosing(object sender, EventArgs e)
	{
		// Both gear toggles are unchecked whenever a bound popup closes.
		TimeConfig_Gear.IsChecked = false;
		Publish_gear.IsChecked = false;
	}

	private void RecordConfiguration_ReachedToWarningLevel(object sender, EventArgs e)
	{
		// The flash runs only while recording. It is begun as controllable, so
		// RecordConfiguration_StoppedRecording can stop it.
		if (RecordConfig.IsRecording)
		{
			(TheRecordButton.FindResource("Record_Flash") as Storyboard)?.Begin(TheRecordButton, TheRecordButton.Template, true);
		}
	}

	private void RecordConfiguration_StoppedRecording(object sender, EventArgs e)
	{
		(TheRecordButton.FindResource("Record_Flash") as Storyboard)?.Stop(TheRecordButton);
	}

	private void ReplayItemButtonClicked(object sender, RoutedEventArgs e)
	{
		e.Handled = true;
		OnyxToggleButton onyxToggleButton = sender as OnyxToggleButton;
		if (onyxToggleButton == null)
		{
			return;
		}
		// The toggle is rebound to its row's Recorder.IsRecording, so its look follows the
		// recorder and not the click.
		onyxToggleButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding("Recorder.IsRecording")
		{
			Source = onyxToggleButton.DataContext,
			Mode = BindingMode.OneWay
		});
		// Nothing is sent unless the clicked element's DataContext is a RecordRow that has a
		// recorder.
		if (!(((sender as FrameworkElement)?.DataContext is RecordRow recordRow) && recordRow.Recorder != null))
		{
			return;
		}
		// With Ctrl held, the shortcut stops the row's recording; otherwise it starts and chops.
		// The value is the row's index in ReplayRecordRows, or -1 if the row is not in that array.
		ShortcutEventArgs shortcutArgs = new ShortcutEventArgs
		{
			ShortcutName = ((Keyboard.Modifiers == ModifierKeys.Control) ? "record_stop_index" : "record_start_and_chop"),
			Value = Array.IndexOf(RecordConfig.ReplayRecordRows, recordRow)
		};
		Shortcuts.GetShortcuts().TriggerShortcut(shortcutArgs.ShortcutName, shortcutArgs, asPlugin: true);
	}

	protected void ShowWebTools(object sender, EventArgs e)
	{
		// The machine address is opened through the shell, so the default handler for http
		// addresses opens it.
		Process.Start(new ProcessStartInfo
		{
			FileName = MachineUrl,
			UseShellExecute = true
		});
	}

	protected void VisitZennoNiaStore(object sender, RoutedEventArgs e)
	{
		// A fixed address is opened through the shell's default handler.
		Process.Start(new ProcessStartInfo
		{
			FileName = "https://store.vendor.example",
			UseShellExecute = true
		});
	}

	protected void VisitSupport(object sender, RoutedEventArgs e)
	{
		// Same as VisitZennoNiaStore, with another fixed address.
		Process.Start(new ProcessStartInfo
		{
			FileName = "http://support.vendor.example/help",
			UseShellExecute = true
		});
	}

	private void InitializePublishing()
	{
		// The start position uses the same centring as the import window: 796x396 centred on the
		// primary display mode, for example 562,342 on a 1920x1080 display at 0,0.
		int top = Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Top;
		int left = Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Left;
		int windowWidth = 796;
		int windowHeight = 396;
		float windowTop = (float)top + (float)Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Height / 2f;
		float windowLeft = (float)left + (float)Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Width / 2f;
		windowTop -= (float)windowHeight / 2f;
		windowLeft -= (float)windowWidth / 2f;
		Point point = new Point(windowLeft, windowTop);
		m_PublishingWindow = new PublishBinWindow
		{
			Left = point.X,
			Top = point.Y,
			Width = windowWidth,
			Height = windowHeight,
			AllowsTransparency = false,
			Topmost = false
		};
		m_PublishingWindow.Owner = Application.Current.MainWindow;
		// After load, the window is activated, its owner handle is switched to the switcher's
		// preview window when that handle is not zero, and it is repositioned using the primary
		// display's DPI.
		m_PublishingWindow.Loaded += delegate
		{
			m_PublishingWindow.Activate();
			m_PublishingWindow.Focus();
			if (Application.Current.MainWindow is TCHDLive tchdLive)
			{
				IntPtr hwndPreviews = (IntPtr)tchdLive._TcModel.DisplaySettings.SwitcherWindows.HwndPreviews;
				if (hwndPreviews != IntPtr.Zero)
				{
					typeof(Window).InvokeMember("_ownerHandle", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetField, null, m_PublishingWindow, new object[1] { hwndPreviews });
				}
				if (Framework.UI.Graphics.DisplayManager.PrimaryDisplay != null)
				{
					Framework.UI.Graphics.DisplayMode currentDisplayMode = Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode;
					if (currentDisplayMode != null && m_PublishingWindow.Owner != null)
					{
						// PrimaryDpi is divided by 100 to get the scale. For example, 150 gives
						// 1.5, so a 3840x2160 mode at 0,0 becomes 2560x1440, and Left becomes 1280
						// minus half the window's actual width.
						float dpiScale = (float)Framework.UI.Graphics.Display.PrimaryDpi / 100f;
						float displayLeft = (float)currentDisplayMode.Left / dpiScale;
						float displayTop = (float)currentDisplayMode.Top / dpiScale;
						float displayWidth = (float)currentDisplayMode.Width / dpiScale;
						float displayHeight = (float)currentDisplayMode.Height / dpiScale;
						m_PublishingWindow.Left = (displayLeft + displayWidth) / 2f - m_PublishingWindow.ActualWidth / 2.0;
						m_PublishingWindow.Top = (displayTop + displayHeight) / 2f - m_PublishingWindow.ActualHeight / 2.0;
					}
				}
				else
				{
					// Without a primary display, the window falls back to centring on its owner.
					m_PublishingWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				}
			}
		};
		// The import window is built here too, with the same size and position, so
		// OnImportMediaButtonClicked usually finds it already present.
		m_ImportBin = new ImportBinWindow
		{
			Left = point.X,
			Top = point.Y,
			Width = windowWidth,
			Height = windowHeight,
			AllowsTransparency = false,
			Topmost = false
		};
		m_ImportBin.Owner = Application.Current.MainWindow;
		// The toggle states start from the current publishing state, and the handlers below keep
		// them in step afterwards.
		Publish_Toggle_button.IsChecked = PublishingServices.IsProcessing;
		Publish_gear.IsChecked = PublishingServices.IsProcessingItems;
		if (m_PublishingWindow != null)
		{
			Publish_Toggle_button.Click += m_PublishingWindow.OnPublishButtonClicked;
		}
		Publish_gear_toggle.Click += OnPublishGearButtonClicked;
		PublishingServices.ProcessingItemsChanged += delegate(object sender, EventArgs args)
		{
			// The sender carries the new processing-items flag as a boxed bool. A null sender is
			// read as false. The whole main window is then redrawn with fixed RedrawWindow flags.
			Publish_gear.IsChecked = sender != null && (bool)sender;
			Publish_gear.InvalidateVisual();
			WindowDragger.RedrawWindow(Process.GetCurrentProcess().MainWindowHandle, IntPtr.Zero, IntPtr.Zero, 1409u);
		};
		PublishingServices.ProcessingStateChanged += delegate
		{
			Publish_Toggle_button.IsChecked = PublishingServices.IsProcessing;
		};
		PublishingServices.AccountErrorsChanged += delegate
		{
			// Account errors can be reported off the UI thread, so the error control's visibility
			// is set through the dispatcher.
			Dispatcher.Invoke((Func<Visibility>)(() => publish_error_control.Visibility = (PublishingServices.HasAccountErrors ? Visibility.Visible : Visibility.Collapsed)));
		};
	}

	private void OnPublishGearButtonClicked(object sender, RoutedEventArgs e)
	{
		GenerateMenuItems();
	}

	private void GenerateMenuItems()
	{
		// Click handlers are detached before the items are cleared, so rebuilt menus do not stack
		// handlers on old items.
		foreach (object item in PublishConfiguration_menu.Items)
		{
			if (item is MenuItem menuItem)
			{
				menuItem.Click -= OnOpenPublishWindowButtonClicked;
			}
		}
		PublishConfiguration_menu.Items.Clear();
		MenuItem exportMediaItem = new MenuItem
		{
			Name = "publish_bin",
			Header = LocalizedString.GetStringResource("ExportMediaEllipsis")
		};
		exportMediaItem.Click += OnOpenPublishWindowButtonClicked;
		PublishConfiguration_menu.Items.Add(exportMediaItem);
		PublishConfiguration_menu.Items.Add(new Separator
		{
			IsHitTestVisible = false
		});
		// The account list is copied before the loop because the handlers built here can change
		// AccountManager.Accounts.
		List<Account> presets = new List<Account>(Framework.Publishing.AccountManager.Accounts);
		foreach (Account preset in presets)
		{
			// The built-in export account, when it is default, cannot change its media type.
			if (preset.IsDefault && preset.ID == PublishingServices.DefaultExportID)
			{
				preset.CanSetMediaType = false;
			}
			PresetAccountMenuItem presetAccountMenuItem = new PresetAccountMenuItem
			{
				DataContext = preset,
				Margin = new Thickness(-16.0, -1.0, -20.0, -1.0),
				OnConfigureEventHandler = delegate
				{
					Site site = Framework.Publishing.SiteManager.Find(preset.SiteID);
					int top = Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Top;
					int left = Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Left;
					int dialogWidth = 390;
					int dialogHeight = 234;
					float dialogTop = (float)top + (float)Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Height / 2f;
					float dialogLeft = (float)left + (float)Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Width / 2f;
					dialogTop -= (float)dialogHeight / 2f;
					dialogLeft -= (float)dialogWidth / 2f;
					Point point = new Point(dialogLeft, dialogTop);
					if (site != null)
					{
						DialogModel dialogModel = null;
						// The dialog edits a serialized copy with auth flags set, so cancelling
						// leaves the real preset untouched. Its encoding is matched again by name
						// within the copied group.
						Account presetCopy = new Account();
						presetCopy.Reload(preset.Serialize());
						presetCopy.IsAuthenticated = true;
						presetCopy.IsAuthorized = true;
						presetCopy.SelectedEncodingGroup = preset.SelectedEncodingGroup;
						presetCopy.SelectedEncoding = preset.SelectedEncoding;
						if (preset.SelectedEncoding != null)
						{
							presetCopy.SelectedEncoding = presetCopy.SelectedEncodingGroup.Collection.FirstOrDefault((RenderPreset item) => item.Name == preset.SelectedEncoding.Name);
						}
						// The dialog is chosen in this order: SMTP, then a site that is neither
						// export nor FTP, then export, then FTP.
						if (site.Metadata.SMTPSupported)
						{
							dialogModel = new SMTPConfigurationDialogModel(site, presetCopy);
						}
						else if (!site.IsExportPlugin && !site.IsFTPPlugin)
						{
							dialogModel = new PresetConfigurationDialogModel(site, presetCopy);
						}
						else if (site.IsExportPlugin)
						{
							dialogModel = new FilecopyConfigurationDialogModel(site, presetCopy);
						}
						else if (site.IsFTPPlugin)
						{
							dialogModel = new FtpConfigurationDialogModel(site, presetCopy);
						}
						// Only an OK result copies the edits back, raises the accounts change and
						// saves the publishing settings.
						if (DialogModel.OpenDialog(dialogModel, Application.Current.MainWindow, ClickAwayMode.TransparentTouchAndClick, point, receiveAllMouseMoves: false, (IntPtr)Components.UI.Controls.ControlsHelper.FindSpecificParent<TCHDLive>(this).TcModel.DisplaySettings.SwitcherWindows.HwndPreviews).DialogResult == true)
						{
							preset.Reload(presetCopy.Serialize());
							Framework.Publishing.AccountManager.TriggerAccountsPropertyChanged();
							PublishingServices.Save();
						}
					}
				}
			};
			presetAccountMenuItem.OnDeletedEventHandler = delegate
			{
				Site site = Framework.Publishing.SiteManager.Find(preset.SiteID);
				// Deleting the last account of a regular plugin site also deletes its stored
				// token. Sites with web authentication ask through a browser prompt which deletion
				// mode to use.
				if (site != null && site.IsRegularPlugin && Framework.Publishing.AccountManager.Accounts.Where((Account item) => item.SiteName == site.Name).ToList().Count == 1)
				{
					DirectoryInfo directoryInfo = new DirectoryInfo(AssemblyResolver.BaseDirectory);
					string appDir = Path.GetFullPath(Path.Combine(AssemblyResolver.BaseDirectory, directoryInfo.Name, site.AppLocation));
					Plugin plugin = new Plugin();
					if (site.Metadata.UseWebAuthentication)
					{
						if (DialogModel.OpenDialog(new BrowserPrompt(), Application.Current.MainWindow).DialogResult == true)
						{
							plugin.DeleteToken(appDir, preset.ID.ToString(), fromBrowser: true);
						}
						else
						{
							plugin.DeleteToken(appDir, preset.ID.ToString(), fromBrowser: false);
						}
					}
					else
					{
						plugin.DeleteToken(appDir, preset.UserName);
					}
				}
				Framework.Publishing.AccountManager.Accounts.Remove(preset);
				PublishingServices.Save();
				// The menu is rebuilt right after the delete, so the removed preset disappears.
				GenerateMenuItems();
			};
			PublishConfiguration_menu.Items.Add(presetAccountMenuItem);
		}
		// The built-in export account is created when there are no presets or none has the default
		// export ID.
		if (presets.Count == 0 || !(Framework.Publishing.AccountManager.Find(PublishingServices.DefaultExportID) != null))
		{
			Account defaultAccount = new Account
			{
				PresetName = "Export Media File",
				IsDefault = true,
				IsReadOnly = true,
				ID = PublishingServices.DefaultExportID
			};
			defaultAccount.RemoteMediaLocation = Path.GetFullPath(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Projects) + "/Export");
			defaultAccount.SiteName = "Transcode";
			defaultAccount.SiteID = new Guid("ABF11F03-D5B5-4B85-BCB7-EA4451D95579");
			defaultAccount.IsReadOnly = true;
			defaultAccount.IsAuthenticated = true;
			defaultAccount.IsAuthorized = true;
			defaultAccount.IsDefault = true;
			defaultAccount.CanSetMediaType = false;
			defaultAccount.RemoteMediaLocation = PublishingServices.DefaultExportLocation;
			// The default encoding group is the one named "M4V (H.264)", with its "5 Mbps" preset
			// when that group exists. Otherwise both stay null.
			defaultAccount.SelectedEncodingGroup = PublishingServices.RenderPresets.Where((RenderPresetGroup rPreset) => rPreset.Name == "M4V (H.264)").FirstOrDefault();
			if (defaultAccount.SelectedEncodingGroup != null)
			{
				defaultAccount.SelectedEncoding = defaultAccount.SelectedEncodingGroup.Collection.FirstOrDefault((RenderPreset selection) => selection.Name == "5 Mbps");
			}
			PresetAccountMenuItem presetAccountMenuItem2 = new PresetAccountMenuItem
			{
				DataContext = defaultAccount,
				Margin = new Thickness(-16.0, -1.0, -20.0, -1.0)
			};
			presetAccountMenuItem2.OnConfigureEventHandler = delegate
			{
				int top = Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Top;
				int left2 = Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Left;
				int dialogWidth = 390;
				int dialogHeight = 234;
				float dialogTop = (float)top + (float)Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Height / 2f;
				float dialogLeft = (float)left2 + (float)Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Width / 2f;
				dialogTop -= (float)dialogHeight / 2f;
				dialogLeft -= (float)dialogWidth / 2f;
				Point point2 = new Point(dialogLeft, dialogTop);
				Account account = new Account();
				account.Reload(defaultAccount.Serialize());
				// The copy is made writable for the dialog. On OK its location becomes the default
				// export location before the built-in account is reloaded from it.
				account.IsReadOnly = false;
				account.PresetName = defaultAccount.PresetName;
				account.RemoteMediaLocation = defaultAccount.RemoteMediaLocation;
				account.SelectedEncodingGroup = defaultAccount.SelectedEncodingGroup;
				if (defaultAccount.SelectedEncodingGroup != null && defaultAccount.SelectedEncoding != null)
				{
					account.SelectedEncoding = defaultAccount.SelectedEncoding;
				}
				FilecopyConfigurationDialogModel dialogModel = new FilecopyConfigurationDialogModel(null, account);
				if (DialogModel.OpenDialog(dialogModel, Application.Current.MainWindow, ClickAwayMode.TransparentTouchAndClick, point2, receiveAllMouseMoves: false, (IntPtr)Components.UI.Controls.ControlsHelper.FindSpecificParent<TCHDLive>(this).TcModel.DisplaySettings.SwitcherWindows.HwndPreviews).DialogResult == true)
				{
					XElement value = account.Serialize();
					PublishingServices.DefaultExportLocation = account.RemoteMediaLocation;
					defaultAccount.Reload(value);
					Framework.Publishing.AccountManager.TriggerAccountsPropertyChanged();
					PublishingServices.Save();
				}
			};
			// The new default account is added to the manager and saved at once, so the next
			// rebuild finds it by ID.
			Framework.Publishing.AccountManager.Accounts.Add(defaultAccount);
			Framework.Publishing.AccountManager.TriggerAccountsPropertyChanged();
			PublishingServices.Save();
			if (presets.Count == 0)
			{
				PublishConfiguration_menu.Items.Add(presetAccountMenuItem2);
			}
			else
			{
				// If other presets exist, the default account's item goes first in the menu,
				// before the export item and the separator.
				PublishConfiguration_menu.Items.Insert(0, presetAccountMenuItem2);
			}
		}
		PublishConfiguration_menu.Items.Add(new Separator
		{
			IsHitTestVisible = false
		});
		MenuItem newPreset = new MenuItem
		{
			Header = LocalizedString.GetStringResource("NewPreset"),
			IsCheckable = false
		};
		// The new-preset submenu opens on hover, and its left-button presses are swallowed so
		// clicking the header does not close the menu.
		newPreset.MouseEnter += delegate(object sender, MouseEventArgs args)
		{
			if (!newPreset.IsSubmenuOpen)
			{
				newPreset.IsSubmenuOpen = true;
			}
		};
		newPreset.PreviewMouseLeftButtonDown += delegate(object sender, MouseButtonEventArgs args)
		{
			args.Handled = true;
		};
		List<Site> sites = new List<Site>(Framework.Publishing.SiteManager.Sites);
		// Sites are listed sorted by name, ignoring case.
		sites.Sort((Site left, Site right) => string.Compare(left.Name, right.Name, ignoreCase: true));
		foreach (Site site in sites)
		{
			MenuItem newPresetMenuItem = new MenuItem();
			newPresetMenuItem.Header = $"{site.Name} ...";
			newPresetMenuItem.Click += delegate
			{
				Account account = new Account();
				account.PresetName = GetUniquePresetName(site.Name);
				account.SiteID = site.Identifier;
				account.SiteName = site.Name;
				// A site that supports both clips and stills lets the user choose, with both as
				// the default. Otherwise the type is fixed to clips if supported, else stills.
				account.CanSetMediaType = site.Formats.ClipsSupported && site.Formats.StillsSupported;
				account.MediaType = ((!account.CanSetMediaType) ? (site.Formats.ClipsSupported ? MediaType.Clips : MediaType.Stills) : MediaType.ClipsAndStills);
				int top2 = Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Top;
				int left2 = Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Left;
				int dialogWidth = 390;
				int dialogHeight = 234;
				float dialogTop = (float)top2 + (float)Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Height / 2f;
				float dialogLeft = (float)left2 + (float)Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Width / 2f;
				dialogTop -= (float)dialogHeight / 2f;
				dialogLeft -= (float)dialogWidth / 2f;
				DialogModel dialogModel = null;
				Point point2 = new Point(dialogLeft, dialogTop);
				if (site.Metadata.ExportSupported || site.Metadata.FTPSupported || site.Metadata.SMTPSupported)
				{
					// Export, FTP and SMTP sites start with the "same as source" encoding group,
					// found ignoring case, and its first preset.
					RenderPresetGroup renderPresetGroup = PublishingServices.RenderPresets.FirstOrDefault((RenderPresetGroup pSet) => pSet.Name.ToLower() == "same as source");
					if (renderPresetGroup != null)
					{
						account.SelectedEncodingGroup = renderPresetGroup;
						account.SelectedEncoding = renderPresetGroup.Collection[0];
					}
					if (site.Metadata.ExportSupported)
					{
						account.RemoteMediaLocation = PublishingServices.DefaultExportLocation;
						dialogModel = new FilecopyConfigurationDialogModel(site, account);
					}
					else if (site.Metadata.SMTPSupported)
					{
						// The SMTP dialog is placed 240 above and 180 left of the display centre
						// instead of using the normal 390x234 centring.
						dialogTop = (float)top2 + (float)Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Height / 2f - 240f;
						dialogLeft = (float)left2 + (float)Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode.Width / 2f - 180f;
						point2 = new Point(dialogLeft, dialogTop);
						dialogModel = new SMTPConfigurationDialogModel(site, account);
					}
					else if (site.Metadata.FTPSupported)
					{
						dialogModel = new FtpConfigurationDialogModel(site, account);
					}
				}
				else
				{
					dialogModel = new PresetConfigurationDialogModel(site, account);
				}
				// The account is added only when the dialog returns true and the account is
				// authenticated.
				if (DialogModel.OpenDialog(dialogModel, Application.Current.MainWindow, ClickAwayMode.TransparentTouchAndClick, point2, receiveAllMouseMoves: false, (IntPtr)Components.UI.Controls.ControlsHelper.FindSpecificParent<TCHDLive>(this).TcModel.DisplaySettings.SwitcherWindows.HwndPreviews).DialogResult == true && account.IsAuthenticated)
				{
					bool autoUploadStills = QueueManager.AutoUploadStills && site.Formats.StillsSupported;
					bool autoUploadClips = QueueManager.AutoUploadClips && site.Formats.ClipsSupported;
					// A new preset becomes default when auto-upload is on for a media type that
					// the site supports.
					account.IsDefault = autoUploadStills || autoUploadClips;
					PublishingServices.AddAccount(site.Identifier, ref account);
				}
			};
			if (site.IsExportPlugin)
			{
				// Export plugin items go to the top of the submenu, each followed by a separator.
				// Other sites keep their sorted order below.
				newPreset.Items.Insert(0, newPresetMenuItem);
				newPreset.Items.Insert(1, new Separator
				{
					IsHitTestVisible = false
				});
			}
			else
			{
				newPreset.Items.Add(newPresetMenuItem);
			}
		}
		PublishConfiguration_menu.Items.Add(newPreset);
	}

	private string GetUniquePresetName(string siteName)
	{
		int presetNumber = 1;
		string result = siteName + " Preset";
		ObservableCollection<Account> accounts = Framework.Publishing.AccountManager.Accounts;
		// The plain name is tried first, then numbered ones. For example, with "Mail Preset"
		// taken, the result is "Mail Preset 1", and with that taken as well, "Mail Preset 2".
		while (accounts.Where((Account account) => account.PresetName == result).FirstOrDefault() != null)
		{
			result = $"{siteName} Preset {presetNumber++}";
		}
		return result;
	}

	private void OnOpenPublishWindowButtonClicked(object sender, RoutedEventArgs e)
	{
		if (!_PublishWinSet)
		{
			TCHDLive tchdLive = Components.UI.Controls.ControlsHelper.FindSpecificParent<TCHDLive>(this);
			if (tchdLive != null)
			{
				SetWindowOwner(tchdLive.GetSwitcherHandle(), m_PublishingWindow);
				_PublishWinSet = true;
			}
		}
		// The window is shown, the publish menu popup closes, and keyboard focus moves to the
		// window.
		m_PublishingWindow.Visibility = Visibility.Visible;
		PublishMenu_pu.IsOpen = false;
		Keyboard.Focus(m_PublishingWindow);
	}

	private void SetWindowOwner(IntPtr handle, Window window)
	{
		if (handle != IntPtr.Zero)
		{
			// Reflection sets Window's non-public "_ownerHandle" field to a native handle, so a
			// WPF window can be owned by a non-WPF switcher window. A zero handle leaves the owner
			// unchanged.
			typeof(Window).InvokeMember("_ownerHandle", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetField, null, window, new object[1] { handle });
			_ = window.Owner;
		}
	}

	private void GrabMenu_Initialized(object sender, EventArgs e)
	{
		Menu menu = sender as Menu;
		if (menu == null)
		{
			return;
		}
		// GrabConfiguration fills the menu first, then a separator and a "Configure..." item that
		// opens the Grab source setup are appended.
		GrabConfiguration.InitGrabMenu(menu);
		menu.Items.Add(new Separator());
		MenuItem menuItem = new MenuItem
		{
			IsCheckable = false
		};
		menuItem.Header = "Configure...";
		menuItem.Click += GrabConfigMenu_Click;
		menu.Items.Add(menuItem);
	}

	private void GrabConfigMenu_Click(object sender, RoutedEventArgs e)
	{
		StreamingButton.OpenSourceSetupWindow("Grab", null);
	}

	private void MenuItem_MouseEnter(object sender, MouseEventArgs e)
	{
		MenuItem menuItem = sender as MenuItem;
		if (menuItem != null)
		{
			menuItem.IsSubmenuOpen = true;
		}
	}

	private void OnEditModeButtonClicked(object sender, RoutedEventArgs e)
	{
		if (sender is Control)
		{
			Control reference = sender as Control;
			// Each click flips the EditModeEnabled attached property on the clicked control.
			bool editModeEnabled = !(bool)reference.GetValue(EditModeExtensions.EditModeEnabledProperty);
			EditModeExtensions.SetEditModeEnabled(reference, editModeEnabled);
		}
	}

	private void RecordMenuConfigure_Click(object sender, RoutedEventArgs e)
	{
		StreamingButton.OpenSourceSetupWindow("Record", null);
	}

	private void ReplayDurationClicked(object sender, RoutedEventArgs e)
	{
		// These four handlers send the current replay setting to the macro recorder. The DDR name
		// is sent in lower case.
		Shortcuts.GetShortcuts().SendShortcutToMacro("replay_clip_duration", TheRecordConfig.ReplayDuration);
	}

	private void ReplaySpeedClicked(object sender, RoutedEventArgs e)
	{
		Shortcuts.GetShortcuts().SendShortcutToMacro("replay_clip_speed", TheRecordConfig.ReplaySpeed);
	}

	private void ReplayDDRClicked(object sender, RoutedEventArgs e)
	{
		Shortcuts.GetShortcuts().SendShortcutToMacro("replay_clip_destination", TheRecordConfig.ReplayDdr.ToLower());
	}

	private void AddToExportMediaClicked(object sender, RoutedEventArgs e)
	{
		Shortcuts.GetShortcuts().SendShortcutToMacro("record_add_export", TheRecordConfig.AddToExport);
	}

	private void HelpToggleButton_Click(object sender, RoutedEventArgs e)
	{
		if (sender is ToggleButton)
		{
			// The help window is shown or hidden according to the global help model. Its owner is
			// reset to this bar's window each time it opens.
			if (Components.UI.VideoControls.GlobalHelp.GlobalHelpModel.Instance.IsHelpEnabled)
			{
				helpWindow.WindowState = WindowState.Normal;
				helpWindow.Owner = Window.GetWindow(this);
				helpWindow.Show();
			}
			else
			{
				helpWindow.Hide();
			}
		}
	}

	private void StopRecordingButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
	{
		// Only Shift+mouse-up stops recording from this button. A plain mouse-up is left for other
		// handlers.
		if (Keyboard.Modifiers == ModifierKeys.Shift)
		{
			TheRecordButton_Unchecked(sender, e);
			if (e != null)
			{
				e.Handled = true;
			}
		}
	}

	private void OpenSetupWindowButton_Click(object sender, RoutedEventArgs e)
	{
		// An empty name is passed to the source setup window.
		StreamingButton.OpenSourceSetupWindow("", null);
	}
}
