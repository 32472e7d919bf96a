/*
 * A WPF top bar for the live production window, built on TopBar, that turns menu clicks, shortcuts
 * and session data into actions on the switcher, streaming, timecode, drives and shares. The
 * constructor connects menu items to the shared menu controller, fills in the session name and
 * tag, and attaches the grab, timecode-panel, load, save-for-exit and shortcut handlers. OnLoaded
 * reads the tally and audio automation flags from the session and OnSaveForExit writes them back,
 * so the two must keep the same text format. Option changes reach HandleTcOptionChanged, which
 * hands automation options to OnAutomationOptionPropertyChanged. RequestExit refuses to exit while
 * streaming is on.
 */
using Components.UI.AudioMixer;
using Components.UI.Record;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Macros;
using Components.UI.PTZ;
using Components.UI.Publishing.Data;
using Components.UI.RemoteStreaming;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.WindowedControls;
using Framework.UI;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using Framework.UI.Video.Events;
using FrameWork.Versions.CLR;
using FrameWork.Win32Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Modules2.Replay.WPF;
using Cursor=System.Windows.Forms.Cursor;
using Keyboard = System.Windows.Input.Keyboard;
using Point = System.Windows.Point;
using Screen = System.Windows.Forms.Screen;
using Rectangle = System.Drawing.Rectangle;

namespace Modules.UI
{
	public partial class LorvolinTopBar : TopBar
	{
		/// <summary>
		/// Makes sure ShortcutManager is ready before any instance exists; the instance constructor
		/// checks again before it attaches shortcuts.
		/// </summary>
		static LorvolinTopBar()
		{
			if (!ShortcutManager.IsInitialized)
				ShortcutManager.Initialize();
		}

		public LorvolinTopBar()
		{
			InitializeComponent();

			// The designer has no session, shortcuts or network, so everything after this point
			// runs only at runtime.
			if (DesignerProperties.GetIsInDesignMode(this))
				return;

			// ShowWebTools opens this address in the shell.
			MachineUrl = "http://" + NetUtilities.GetLocalIPAddressString();

			if (!ShortcutManager.IsInitialized)
				ShortcutManager.Initialize();

			// Gives every TcMenuItem in the menu the same controller, so option reads and writes
			// from the menu and from this class share one state.
			ControlsHelper.FindAllCntrlsOfTypeTAndDoAction<TcMenuItem>(
				IxteZo_Menu, item => { item.MenuController = MenuController; });

			var sessionHandler = SessionHandler.GetSessionHandler();
	
			Session_Name.Text = sessionHandler.GetSessionName();
			Session_Tag.Text = sessionHandler.GetSessionTag();

			Grab_Button.Click += OnGrabButtonClicked;

			Grab_Config_popup.Opened += AsiaPopupFix.PopupOpened;
			// Detached again in OnSaveForExit, before the timecode is saved.
			theTcConfigPanel.TcConfigUpdate += TcC_MiscEvents;

			Loaded += OnLoaded;
			sessionHandler.SaveForExit += OnSaveForExit;

			// Streaming
			Shortcuts.GetShortcuts().AttachToShortcut("streaming_toggle", OnStreamToggle);

			// Program and Preview
			Shortcuts.GetShortcuts().AttachToShortcut(string.Format("mix{0}_output_source", 2),
				(s, e) =>
				{
					// Maps the shortcut value to an output source. A case-insensitive "program"
					// becomes "output" and "preview" passes through. Any other value is looked up
					// as a column name: a match sends that column's SwitcherModuleId, and no match
					// sends the raw string. For example, "Program" configures output 1 with
					// "output".
					var inputSourceStr = e.Value as string;
					Column inputSource = null;
					var isProgram = false;
					if (string.Compare(inputSourceStr, "program", true) == 0)
					{
						inputSourceStr = "output";
						isProgram = true;
					}
					else if (string.Compare(inputSourceStr, "preview", true) == 0)
					{
						inputSourceStr = "preview";
					}
					else
					{
						inputSource = ColumnList.GetColumnList().GetColumnByName(inputSourceStr);
					}

					OutputConfigPanel.ConfigVideoOutput(1, inputSource != null ? inputSource.SwitcherModuleId : inputSourceStr);

					// Echoes the original e.Value, not the rewritten string, so for "Program" the
					// reported state is "Program".
					Shortcuts.GetShortcuts().SetState(e.ShortcutName, e.Value);
				});
		}

		/// <summary>
		/// Options in this list skip the general handling in HandleTcOptionChanged and go to
		/// OnAutomationOptionPropertyChanged.
		/// </summary>
		private List<MenuOption> AutomationOptionCollection = new List<MenuOption>()
		{
			MenuOption.IncapacitateAllHotspotsAutomation,
			MenuOption.AudioLevelsAutomation,
			MenuOption.DDRAutomation,
			MenuOption.OutputOnlyHotspots,
			MenuOption.TallyAutomation,
		};

		public void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Detaches at once, so the setup below runs only on the first Loaded even if the
			// control is loaded again.
			Loaded -= OnLoaded;

			if (DesignerProperties.GetIsInDesignMode(this))
				return;

			theTcConfigPanel.LoadTimecode();

			// The timecode controllers come from the nearest TCHDLive ancestor; without one the
			// panel keeps whatever it had.
			var hdLive = ControlsHelper.FindSpecificParent<TCHDLive>(this);
			if (hdLive != null)
			{
				theTcConfigPanel.ExternalAudioTimeCodeController = hdLive.ExternalAudioTimeCodeController;
				theTcConfigPanel.TimecodeController = hdLive.TimecodeController;
			}

			// Both automation flags default to on when the session has no value. A stored value
			// enables a flag only if it is exactly "true", so "True" or "1" turns it off.
			// OnSaveForExit writes lowercase "true" or "false", which keeps this check in step.
			var tallyAutomation = true;
			var audioAutomation = true;
			SessionHandler sessionHandler = SessionHandler.GetSessionHandler();
			if (!string.IsNullOrEmpty(sessionHandler.GetAttribute("TallyAutomationEnabled")))
			{
				tallyAutomation = sessionHandler.GetAttribute("TallyAutomationEnabled").Equals("true");
			}
			if (!string.IsNullOrEmpty(sessionHandler.GetAttribute("AudioLevelsAutomationEnabled")))
			{
				audioAutomation = sessionHandler.GetAttribute("AudioLevelsAutomationEnabled").Equals("true");
			}

			MenuController.SetOption(MenuOption.TallyAutomation, tallyAutomation);
			MenuController.SetOption(MenuOption.AudioLevelsAutomation, audioAutomation);

			if (MenuController.GetOption(MenuOption.LockMouseToPrimaryMonitor))
			{
				// Workaround: The cursor is initially unclipped, it doesn't
				//    go unclipped then clipped on its own
				Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
				{
					const double sec = 1.5;
					var timer = new DispatcherTimer(DispatcherPriority.ContextIdle);
					EventHandler handler = null;

					handler = (owner, args) =>
					{
						timer.Stop();
						timer.Tick -= handler;

						this.MenuController.SetOption(MenuOption.LockMouseToPrimaryMonitor, true);
						this.ClipToPrimary(true);
					};

					timer.Interval = TimeSpan.FromSeconds(sec);
					timer.Tick += handler;
					timer.Start();
				}));
			}
		}

		/// <summary>
		/// Looks the resource up on every access. The "as" cast gives null if the resource has
		/// another type, and FindResource throws if the resource is missing.
		/// </summary>
		public override TcMenuController MenuController => FindResource("TheMenuController") as TcMenuController;


		/// <summary>
		/// Both framerate properties default to 0 and share one change callback.
		/// </summary>
		public static readonly DependencyProperty StreamFramerateProperty =
		  DependencyProperty.Register("StreamFramerate", (typeof(double)), typeof(LorvolinTopBar), new UIPropertyMetadata((double)0, OnFramerateChanged));

		public static readonly DependencyProperty RecordFramerateProperty =
		  DependencyProperty.Register("RecordFramerate", (typeof(double)), typeof(LorvolinTopBar), new UIPropertyMetadata((double)0, OnFramerateChanged));

		public static readonly DependencyProperty SwitcherIndicatorColorProperty =
		  DependencyProperty.Register("SwitcherIndicatorColor", typeof(SolidColorBrush), typeof(LorvolinTopBar), new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 0, 72, 133))));

		/// <summary>
		/// This bar has no record configuration or record button, so both overrides return null and
		/// callers get null.
		/// </summary>
		public override RecordConfiguration RecordConfig { get { return null; } }

		public override MenuItem WorkspacesMenu { get { return TheWorkspacesMenu; } }
		public override OnyxToggleButton RecordButton { get { return null; } }
		public override StreamingButton StreamingButton { get { return TheStreamingButton; } }

		public double StreamFramerate { get { return (double)GetValue(StreamFramerateProperty); } set { SetValue(StreamFramerateProperty, value); } }
		public double RecordFramerate { get { return (double)GetValue(RecordFramerateProperty); } set { SetValue(RecordFramerateProperty, value); } }

		public string MachineUrl { get { return (string)GetValue(MachineUrlProperty); } set { SetValue(MachineUrlProperty, value); } }
		public override double BoostNonNativeClipsDb { get { return (double)GetValue(BoostNonNativeClipsDbProperty); } set { SetValue(BoostNonNativeClipsDbProperty, value); } }

		public SolidColorBrush SwitcherIndicatorColor { get { return (SolidColorBrush)GetValue(SwitcherIndicatorColorProperty); } set { SetValue(SwitcherIndicatorColorProperty, value); } }

		private ProcessAutoPlay _procAutoPlay;
		public override ProcessAutoPlay ProcAutoPlay
		{
			get { return _procAutoPlay; }
			// The setter dereferences the new value, so it must not be null. Each assignment
			// copies the current menu options onto the instance. EnableMeAutoplayOut is inverted
			// because the target property holds the disabled state.
			set
			{
				_procAutoPlay = value;
				_procAutoPlay.IsOptionEnableAutoplayOutOnMEsDisabled = !MenuController.GetOption(MenuOption.EnableMeAutoplayOut);
				_procAutoPlay.ExtendPlay = MenuController.GetOption(MenuOption.ExtendPlay);
			}
		}

		private SwitcherEventsServer _switEventServer;
		public override SwitcherEventsServer SwitEventServer
		{
			get { return _switEventServer; }
			// OutputOnly is static, so this sets it for the SwitcherEventsServer type and not only
			// for the assigned instance.
			set
			{
				_switEventServer = value;
				SwitcherEventsServer.OutputOnly = MenuController.GetOption(MenuOption.OutputOnlyHotspots);
			}
		}

		private IAudioMixer _Audiomixer;
		public override IAudioMixer Audiomixer { get { return _Audiomixer; } set { _Audiomixer = value; } }

		/// <summary>
		/// Registers a handler that runs when BoostNonNativeClipsDb changes on the given sender,
		/// which should be a LorvolinTopBar.
		/// </summary>
		public override void AddValueChangedToBoostNonNative(object sender, EventHandler handler)
		{
			DependencyPropertyDescriptor.FromProperty(BoostNonNativeClipsDbProperty, typeof(LorvolinTopBar))
				.AddValueChanged(sender, handler);
		}

		/// <summary>
		/// Turning on clips the cursor to the primary display, refreshing the display list first if
		/// the primary is not attached. Turning off with no case displays uses an empty rectangle,
		/// which WinForms treats as no clip. Otherwise the clip is the bounding box of the primary
		/// screen and every attached display that is neither a case display nor the primary. This
		/// keeps the cursor off the case displays, though the box can include areas that no display
		/// covers.
		/// </summary>
		public override void ClipToPrimary(bool turnOn)
		{
			Rectangle bounds;
			if (turnOn)
			{
				Application.Current.Properties["clip_to_primary"] = true;

				if (!DisplayManager.PrimaryDisplay.IsAttached)
				{
					DisplayManager.UpdateDisplays(0);
				}

				bounds = DisplayManager.PrimaryDisplay.CurrentDisplayMode.Bounds;
			}
			else
			{
				var displays = DisplayManager.AttachedDisplays.Where(display => !display.IsCaseDisplay());
				var amtCaseDisplays = DisplayManager.AttachedDisplays.Count(display => display.IsCaseDisplay());

				if (amtCaseDisplays == 0)
				{
					bounds = new Rectangle();
				}
				else
				{
					var primaryScreenBounds = Screen.PrimaryScreen.Bounds;
					foreach (var display in displays)
					{
						if (display.IsPrimaryDisplay) continue;
						// Grows the box one display at a time. For example, a primary at
						// (0,0,1920x1080) and a display at (1920,0,1920x1080) give left 0, right
						// 3840, top 0 and bottom 1080, which is Rectangle(0,0,3840,1080).
						var clipLeft = display.CurrentDisplayMode.Bounds.Left < primaryScreenBounds.Left
							? display.CurrentDisplayMode.Bounds.Left
							: primaryScreenBounds.Left;

						var clipRight = display.CurrentDisplayMode.Bounds.Right > primaryScreenBounds.Right
							? display.CurrentDisplayMode.Bounds.Right
							: primaryScreenBounds.Right;

						var clipTop = display.CurrentDisplayMode.Bounds.Top < primaryScreenBounds.Top
							? display.CurrentDisplayMode.Bounds.Top
							: primaryScreenBounds.Top;

						var clipBottom = display.CurrentDisplayMode.Bounds.Bottom > primaryScreenBounds.Bottom
							? display.CurrentDisplayMode.Bounds.Bottom
							: primaryScreenBounds.Bottom;

						primaryScreenBounds = new Rectangle(clipLeft, clipTop, clipRight - clipLeft, clipBottom - clipTop);
					}

					bounds = primaryScreenBounds;
				}
			}

			System.Windows.Forms.Cursor.Clip = bounds;
			// Publishes the applied clip edges to the application. When the clip is released they
			// are all zero.
			Application.Current.Properties["cursor_clip_left"] = bounds.Left;
			Application.Current.Properties["cursor_clip_right"] = bounds.Right;
			Application.Current.Properties["cursor_clip_top"] = bounds.Top;
			Application.Current.Properties["cursor_clip_bottom"] = bounds.Bottom;
		}

		void LaunchMacroScheduler(object sender, RoutedEventArgs e)
		{
			if (SchedulerController.IsVisible)
			{
				SchedulerController.Hide();
			}
			else
			{
				SchedulerController.Show();
			}
		}

		/// <summary>
		/// Assumes a TCHDLive ancestor exists. If it cannot create the macro editor, the
		/// configuration manager is shown instead.
		/// </summary>
		void LaunchMacroConfiguration(object sender, RoutedEventArgs e)
		{
			var hdLive = ControlsHelper.FindSpecificParent<TCHDLive>(this);
			var launchSuccessful = hdLive.CreateMacroConfigurationEditor();
			if (!launchSuccessful)
			{
				ConfigurationManager.SetVisibility(Visibility.Visible);
			}
		}

		void ExitToWindows(object sender, RoutedEventArgs e)
		{
			try
			{
				// An InvalidOperationException from closing the main window is ignored, so the
				// click simply has no further effect.
				Application.Current?.MainWindow?.Close();
			}
			catch (InvalidOperationException) { }
		}

		void ExitToAdmin(object sender, RoutedEventArgs e)
		{
			var hdLive = ControlsHelper.FindSpecificParent<TCHDLive>(this);
			// The path is built from the current working directory, not the application base
			// directory, so it depends on where the process was started.
			hdLive.SetProcessToLaunchOnExit(
				Environment.CurrentDirectory + "\\Application.HlcAdmin.exe",
				null);

			try
			{
				Application.Current?.MainWindow?.Close();
			}
			catch (InvalidOperationException) { }
		}

		void ExitAndShutdown(object sender, RoutedEventArgs e)
		{
			var hdLive = ControlsHelper.FindSpecificParent<TCHDLive>(this);
			hdLive.SetProcessToLaunchOnExit(
				Environment.SystemDirectory + "\\shutdown.exe",
				"shutdown.exe /p");

			try
			{
				Application.Current?.MainWindow?.Close();
			}
			catch (InvalidOperationException) { }
		}

		private AudioMixerDialog _AudioMixerDialog = null;
		/// <summary>
		/// The field is non-null only from the dialog's creation until OpenDialog returns, and a
		/// click that arrives in that time is ignored.
		/// </summary>
		private void OnAudiomixerClicked(object sender, RoutedEventArgs e)
		{
			if (_AudioMixerDialog == null)
			{
				_AudioMixerDialog = new AudioMixerDialog(Audiomixer);
				// Passes the preview window handle of the nearest TCHDLive as hwndPrevious for the
				// dialog.
				var hwnd = (IntPtr)ControlsHelper.FindSpecificParent<TCHDLive>(this).TcModel.DisplaySettings.SwitcherWindows.HwndPreviews;
				_AudioMixerDialog.OpenDialog(Application.Current.MainWindow, ClickAwayMode.NoClickaway,
					hwndPrevious: hwnd);
				_AudioMixerDialog = null;
			}
		}

		private void OnSaveForExit(object sender, EventArgs e)
		{
			SessionHandler sessionHandler = SessionHandler.GetSessionHandler();
			// Writes "true" or "false" in lowercase, the only form OnLoaded accepts as enabled.
			sessionHandler.SetAttribute("TallyAutomationEnabled",
				MenuController.GetOption(MenuOption.TallyAutomation).ToString().ToLower(),
				false);
			sessionHandler.SetAttribute("AudioLevelsAutomationEnabled",
				MenuController.GetOption(MenuOption.AudioLevelsAutomation).ToString().ToLower(),
				false);

			theTcConfigPanel.TcConfigUpdate -= TcC_MiscEvents;
			theTcConfigPanel.SaveTimecode();
		}

		/// <summary>
		/// Rebuilds the eject submenu each time the pointer enters it, so the list matches the
		/// drives present at that moment. Only the DriveEject_Menu_XD1 item is handled.
		/// </summary>
		private void EjectMenuMouseEnter(object sender, RoutedEventArgs e)
		{
			var EjectMenu = e.Source as MenuItem;
			if (EjectMenu == null)
				return;

			if (EjectMenu == DriveEject_Menu_XD1)
			{
				var driveNumsToExclude = new List<int>();

				var drives = DriveInfo.GetDrives();
				var str = DirectoryProperties.GetDrive(DirectoryProperties.ShortcutType.Sessions).ToLower();

				// With no sessions drive the method returns before clearing, so the previous items
				// stay in place.
				if (String.IsNullOrEmpty(str)) { return; }

				// The drive holding the sessions is listed but disabled, so it cannot be ejected.
				driveNumsToExclude.Add(FrameWork.Win32Utilities.Utilities.GetDriveNumber(str[0]));

				EjectMenu.Items.Clear();

				// Falls back to 'C' when SystemDrive is unset. The system drive and the drive
				// holding the application folder are never offered.
				var systemDriveNum = FrameWork.Win32Utilities.Utilities.GetDriveNumber(Environment.GetEnvironmentVariable("SystemDrive")?[0] ?? 'C');
				var systemBaseDriveNum = FrameWork.Win32Utilities.Utilities.GetDriveNumber(new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Root.ToString()?[0] ?? 'C');


				foreach (var dri in drives)
				{
					// Skips network drives and drives that are not ready. Of the rest, only
					// removable and fixed drives are listed.
					if (dri.DriveType == DriveType.Network || !dri.IsReady)
						continue;

					if (dri.DriveType == DriveType.Removable || dri.DriveType == DriveType.Fixed)
					{
						var driNum = FrameWork.Win32Utilities.Utilities.GetDriveNumber(dri.Name[0]);
						if (driNum == systemDriveNum || driNum == systemBaseDriveNum)
							continue;

						// Reading VolumeLabel can throw for some drives; such a drive is left out
						// and the loop continues.
						try
						{
							var anew = new MenuItem();
							// For example, a volume "DATA" on E:\ shows as "DATA (E:\)" with Tag
							// "E:\", which OnEjectDriveClick uses.
							anew.Header = string.Format("{0} ({1})", dri.VolumeLabel, dri.Name);
							anew.Tag = dri.Name;
							if (driveNumsToExclude.Contains(driNum))
								anew.IsEnabled = false;
							EjectMenu.Items.Add(anew);
						}
						catch
						{
						}
					}
				}

				// The placeholder has a null Tag, so OnEjectDriveClick ignores clicks on it.
				if (EjectMenu.Items.Count < 1)
				{
					var anew = new MenuItem();
					anew.Header = LocalizedString.GetStringResource("NoDrivesToEject");
					anew.Tag = null;
					EjectMenu.Items.Add(anew);
				}
			}
		}
		
		private void OnEjectDriveClick(object sender, RoutedEventArgs e)
		{
			var mi = e.Source as MenuItem;
			if (mi == null)
				return;

			// Clicks bubble up from the drive items, so the parent menu itself and untagged items
			// are ignored.
			if(mi == DriveEject_Menu_XD1)
				return;
			
			var drive = mi.Tag as string;
			if (string.IsNullOrEmpty(drive))
				return;

			// attempt to locate the utility in a couple different possible locations
			var pathToExe = @"C:\";

			var di = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
			if (di != null)
				pathToExe = $"{di.FullName}\\";

			var filename = @"RemoveDrive.exe";
			// The first candidate is relative to the working directory. After that come the
			// Utilities and cmd folders under the base directory, and then a build output path.
			// The last candidate is used even if it is missing; Process.Start then throws a
			// Win32Exception, which leads to the failure message.
			if (!File.Exists(filename))
				filename = pathToExe + @"Utilities\RemoveDrive.exe";
			if (!File.Exists(filename))
				filename = pathToExe + @"cmd\RemoveDrive.exe";
			if (!File.Exists(filename))
				filename = $"{pathToExe}..\\..\\Common\\Bin\\Debug\\Utilities\\RemoveDrive.exe";

			Mouse.OverrideCursor = Cursors.Wait;
			var psi = new ProcessStartInfo();
			psi.WindowStyle = ProcessWindowStyle.Hidden;
			psi.RedirectStandardOutput = true;
			psi.UseShellExecute = false;
			psi.CreateNoWindow = true;
			// The tool gets the drive without the backslash, so "E:\" becomes "E:".
			psi.Arguments = drive.Replace("\\", "");
			psi.FileName = filename;
			psi.WindowStyle = ProcessWindowStyle.Normal;

			// Process-Start a built in program
			Process process = null;
			try
			{
				process = Process.Start(psi);
			}
			catch (Win32Exception)
			{
			}
			// Waits on the UI thread under a wait cursor until the tool exits. Exit code 0 means
			// success. Any other code, or no process at all, which counts as -1, reports failure.
			if ((process != null) && !process.HasExited)
			{
				process.WaitForExit();
			}
			if ((process?.ExitCode ?? -1) == 0)
			{
				NotificationSystem.Instance.AddMessage("Your external device can now be safely removed from the system.", PriorityLevel.Alert);
			}
			else
			{
				NotificationSystem.Instance.AddMessage("Your external device could not be ejected.  Please check that it is not in use.",
					PriorityLevel.Warning);
			}
			Mouse.OverrideCursor = null;
		}

		private void About_Popup_Click(Object sender, RoutedEventArgs e)
		{
		}

		private void ShareMediaFolder_Checked(object sender, RoutedEventArgs e)
		{
			var menuItem = sender as MenuItem;
			if (menuItem == null)
				return;

			if (menuItem.IsChecked)
			{
				var result = new WarningDialogModel("Warning", "Large file transfers consume significant system resources, and may result in dropped frames or other issues if performed during live production.  See the User Guide for more detail.", "OK", Visibility.Visible).OpenDialog(Application.Current.MainWindow).DialogResult;

				// Only an explicit false unchecks the item; a null dialog result leaves it
				// checked.
				if (result == false)
				{
					menuItem.IsChecked = false;
				}
			}
		}

		private void HandleTcOptionChanged(object sender, TcMenuOptionChangedArgs args)
		{
			var tcMenuItem = args.Item;
			if (AutomationOptionCollection.Contains(tcMenuItem.Option))
			{
				OnAutomationOptionPropertyChanged(tcMenuItem);
				return;
			}

			// The two default aux outputs exclude each other: checking one clears the other and
			// raises the static DefaultOutputChanged with the chosen output.
			if (tcMenuItem.IsChecked)
			{
				if (tcMenuItem.Option == MenuOption.AuxDefaultPreview)
				{
					MenuController.SetOption(MenuOption.AuxDefaultProgram, false);
					OnDefaultOutputChanged(
						new DefaultOutputChangedEventArgs(DefaultOutputChangedEventArgs.Output.Preview));
				}
				else if (tcMenuItem.Option == MenuOption.AuxDefaultProgram)
				{
					MenuController.SetOption(MenuOption.AuxDefaultPreview, false);
					OnDefaultOutputChanged(
						new DefaultOutputChangedEventArgs(DefaultOutputChangedEventArgs.Output.Program));
				}
				else if (tcMenuItem.Option == MenuOption.ShareMediaBuffersFolder)
				{
					// Removes all four shares before creating them again, so each name ends up
					// pointing at the current share directory. Unchecking only removes them.
					ShareUtilities.UnshareShareName(CLIPS_SHARE_NAME);
					ShareUtilities.UnshareShareName(STILLS_SHARE_NAME);
					ShareUtilities.UnshareShareName(TITLES_SHARE_NAME);
					ShareUtilities.UnshareShareName(AUDIO_SHARE_NAME);

					ShareUtilities.SharePath(DirectoryProperties.GetShareDirectory(DirectoryProperties.ShortcutType.Media), CLIPS_SHARE_NAME);
					ShareUtilities.SharePath(DirectoryProperties.GetShareDirectory(DirectoryProperties.ShortcutType.Stills), STILLS_SHARE_NAME);
					ShareUtilities.SharePath(DirectoryProperties.GetShareDirectory(DirectoryProperties.ShortcutType.Titles), TITLES_SHARE_NAME);
					ShareUtilities.SharePath(DirectoryProperties.GetShareDirectory(DirectoryProperties.ShortcutType.Audio), AUDIO_SHARE_NAME);
				}
			}
			else
			{
				if (tcMenuItem.Option == MenuOption.ShareMediaBuffersFolder)
				{
					ShareUtilities.UnshareShareName(CLIPS_SHARE_NAME);
					ShareUtilities.UnshareShareName(STILLS_SHARE_NAME);
					ShareUtilities.UnshareShareName(TITLES_SHARE_NAME);
					ShareUtilities.UnshareShareName(AUDIO_SHARE_NAME);
				}
			}
		}

		private void OnDefaultOutputChanged(DefaultOutputChangedEventArgs e)
		{
			DefaultOutputChanged?.Invoke(this, e);
		}

		public override bool GetOption(MenuOption option)
		{
			return MenuController.GetOption(option);
		}

		public override bool RequestExit()
		{
			// Reads the primary display's current mode and throws the value away.
			if (Framework.UI.Graphics.DisplayManager.PrimaryDisplay != null)
			{
				_ = Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode;
			}

			// The configuration manager is hidden even when the exit is refused below.
			ConfigurationManager.SetVisibility(Visibility.Collapsed);

			if (this.TheStreamingButton.IsChecked)
			{
				string thingStreaming = LocalizedString.GetStringResource("ExitWarningActionStreaming");
				string deactivateThing = LocalizedString.GetStringResource("ExitWarningThisOperation");
				// Returning false after the message cancels the exit while the streaming button is
				// checked.
				string message = String.Format("Currently {0}.\nPlease halt {1} before exiting {2}.",
					thingStreaming, deactivateThing, FrameWork.Versions.CLR.Access.ProductName());

				new MessageDialogModel(FrameWork.Versions.CLR.Access.ProductName(), message).OpenDialog(Application.Current.MainWindow);
				return false;
			}

			return true;
		}

		private void OnAutomationOptionPropertyChanged(TcMenuItem menuItem)
		{
			var tcMenuItem = menuItem;
			// The enabled state is read from the controller, not from menuItem.IsChecked.
			var enabled = MenuController.GetOption(menuItem.Option);

			switch (tcMenuItem.Option)
			{
				case MenuOption.IncapacitateAllHotspotsAutomation:
					// Turning incapacitation on disables hotspots and switcher events, and it also
					// clears output-only hotspots if they were on. In the other case, enabling
					// output-only while hotspots are disabled clears incapacitation, so the two
					// options cannot both stay on.
					ColumnList.InputSettings.AreHotSpotsEnabled = !enabled;
					if (enabled && SwitcherEventsServer.OutputOnly)
					{
						MenuController.SetOption(MenuOption.OutputOnlyHotspots, !enabled);
					}
					SwitcherEventsServer.Disable = enabled;
					break;

				case MenuOption.OutputOnlyHotspots:
					if (!ColumnList.InputSettings.AreHotSpotsEnabled)
					{
						MenuController.SetOption(MenuOption.IncapacitateAllHotspotsAutomation, !enabled);
					}
					SwitcherEventsServer.OutputOnly = enabled;
					break;

				case MenuOption.AudioLevelsAutomation:
					AudioMixerEventTrigger.SetGloballyEnabled(enabled);
					break;

				case MenuOption.TallyAutomation:
					InputTallyEventTrigger.SetGloballyEnabled(enabled);
					break;
			}
		}

		public virtual void OnLogoMouseLeave(object sender, MouseEventArgs e)
		{
		}

		public virtual void OnLogoMouseEnter(object sender, MouseEventArgs e)
		{
		}

		/// <summary>
		/// The event is static: subscribers hear changes from any instance and are held by the type
		/// until they unsubscribe.
		/// </summary>
		public static event EventHandler<DefaultOutputChangedEventArgs> DefaultOutputChanged;

		/// <summary>
		/// These names are used both to share and to unshare, so a renamed constant leaves any
		/// share made under the old name in place.
		/// </summary>
		public const string CLIPS_SHARE_NAME = "Clips";
		public const string TITLES_SHARE_NAME = "Titles";
		public const string STILLS_SHARE_NAME = "Stills";
		public const string AUDIO_SHARE_NAME = "Audio";
		public const string DATALINK_SHARE_NAME = "DataLink Watch";

		public static readonly DependencyProperty MachineUrlProperty =
			DependencyProperty.Register("MachineUrl", typeof(String), typeof(LorvolinTopBar), new PropertyMetadata(""));

		public static readonly DependencyProperty BoostNonNativeClipsDbProperty =
			DependencyProperty.Register("BoostNonNativeClipsDb", typeof(double), typeof(LorvolinTopBar), new PropertyMetadata(0d));

		protected static void OnFramerateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
		}

		const string m_TimecodeResponse = "UI|timecode:response";
		const string m_TimecodeCommand = "timecode:command";

		private void OnStreamToggle(object sender, ShortcutEventArgs e)
		{
			// Only a boxed int is acted on, and only 1 counts as enabled. Any other type or a null
			// value is ignored.
			if (e.Value != null && e.Value.GetType() == typeof(int))
			{
				var enabled = ((int?)e.Value).GetValueOrDefault() == 1;

				// Bit 2 of Streaming_Toggle_State ends up equal to stoping. An enable request
				// while already streaming sets it; otherwise the AND with ~2 clears it. For
				// example, a state of 1 with value 1 while streaming becomes 3, and value 0 brings
				// it back to 1.
				var stoping = enabled && TheStreamingButton.IsStreaming;
				TheStreamingButton.Streaming_Toggle_State |= stoping ? 2 : 0;
				TheStreamingButton.Streaming_Toggle_State &= stoping ? ~0 : ~2;

				if (enabled && !TheStreamingButton.IsStreaming)
				{
					TheStreamingButton.IsChecked = true;

					// IsStreaming takes the result of StartStreaming, so a failed start leaves the
					// bar not streaming.
					TheStreamingButton.IsStreaming = TheStreamingButton.StartStreaming();
				}
				if (!enabled && TheStreamingButton.IsStreaming)
				{
					TheStreamingButton.StopStreaming();
				}

				// When both bits are set, state 1 is published first and then 3 on the next line.
				if (TheStreamingButton.Streaming_Toggle_State == (1 | 2))
				{
					Shortcuts.GetShortcuts().SetState("streaming_toggle", 1);
				}

				Shortcuts.GetShortcuts().SetState("streaming_toggle", TheStreamingButton.Streaming_Toggle_State);
			}
		}
		private void OnGrabButtonClicked(object sender, RoutedEventArgs e)
		{
			var args = new ShortcutEventArgs();
			// The grab button fires the "grab_still" shortcut with empty sources.
			args.SetValue("sources", string.Empty);
			Shortcuts.GetShortcuts().TriggerShortcut("grab_still", args);
		}

		private void GrabHappeningHandler(object sender = null, EventArgs e = null)
		{
			NetUtilities.InvokeIfNecessary(() =>
			{
				// Shows the button as pressed and blocks clicks. After 500 ms it releases the
				// button, and a binding to the inverse of the config popup's IsOpen replaces the
				// local value, so the button cannot be clicked while the popup is open.
				Grab_Button.IsChecked = true;
				Grab_Button.IsHitTestVisible = false;
			});

			DeferredAction.Create(() =>
			{
				NetUtilities.InvokeIfNecessary(() =>
				{
					Grab_Button.IsChecked = false;
					Grab_Button.SetBinding(UIElement.IsHitTestVisibleProperty,
						new Binding("IsOpen") { Source = Grab_Config_popup, Mode = BindingMode.OneWay, Converter = new Framework.UI.Converters.InvertedBoolConverter() });
				});
			})
			.Defer(TimeSpan.FromMilliseconds(500));
		}

		private void TcC_GearClicked(object sender, RoutedEventArgs e)
		{
			this.TimecodeConfig_popup.IsOpen = true;
			// Removing before adding keeps the closed handler attached only once, however often
			// the gear is clicked.
			this.TimecodeConfig_popup.Closed -= OnTimecodeConfigPopupClosed;
			this.TimecodeConfig_popup.Closed += OnTimecodeConfigPopupClosed;

			TimeConfig_Gear.IsChecked = true;
		}

		private void OnTimecodeConfigPopupClosed(object sender, EventArgs e)
		{
			(Application.Current?.MainWindow)?.Activate();
			this.Focus();
		}

		private void TcC_MiscEvents(object sender, TcConfigEventArgs e)
		{
			// Closes the popup only when the bits under ClosingMask equal ClosePanel; other events
			// leave it open.
			var closeIfOpen = (e.whatEvent & (int)TcConfigEventArgs.TcConfigOps.ClosingMask) == (int)TcConfigEventArgs.TcConfigOps.ClosePanel;

			if (closeIfOpen)
			{
				TimecodeConfig_popup.IsOpen = false;
			}
		}

		private void PopupClosing(object sender, EventArgs e)
		{
			TimeConfig_Gear.IsChecked = false;
		}

		protected void ShowWebTools(Object sender, EventArgs e)
		{
			// With shell execute, the address opens in the system's default handler.
			var target = new ProcessStartInfo
			{
				FileName = MachineUrl,
				UseShellExecute = true,
			};
			Process.Start(target);
		}

		protected void VisitZennoNiaStore(Object sender, RoutedEventArgs e)
		{
			var target = new ProcessStartInfo
			{
				FileName = "https://store.vendor.example",
				UseShellExecute = true
			};
			Process.Start(target);
		}

		protected void VisitSupport(Object sender, RoutedEventArgs e)
		{
			var target = new ProcessStartInfo
			{
				FileName = "http://support.vendor.example/help",
				UseShellExecute = true
			};
			Process.Start(target);
		}

		private void SetWindowOwner(IntPtr handle, Window window)
		{
			// A zero handle leaves the window unchanged. Otherwise reflection writes Window's
			// private _ownerHandle field, and InvokeMember throws MissingFieldException if the
			// field does not exist.
			if (handle != IntPtr.Zero)
			{
				typeof(Window).InvokeMember(
					"_ownerHandle",
					BindingFlags.Public
						| BindingFlags.NonPublic
						| BindingFlags.Instance
						| BindingFlags.SetField,
					null,
					window,
					new object[] { handle }
				);
				var owner = window.Owner;
			}
		}
	}
}
