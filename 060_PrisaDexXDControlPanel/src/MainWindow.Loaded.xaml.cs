/*
 * Runs the main window's one-time startup once it has loaded, then provides the helpers that stop
 * the auto-open countdown and open the data-link and SDI warning dialogs. Startup first restores
 * the saved video format and reads the registry and user settings. It then probes the SDI cards,
 * decides whether to auto-open the last session after a countdown, fills in the licensing panel,
 * loads the session presets and finds the web password file. The flags and the SDI helper it sets
 * up are used later by the countdown timer and the dialog methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.VideoControls;
using Framework.Licensing.TELDEVEL;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using FrameWork.Versions.Base.CLR;
using Microsoft.Win32;
using PrisaDex.XDControlPanel.CustomControls;

namespace PrisaDex.XDControlPanel
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window, INotifyPropertyChanged, ICancelsStartupEvents
	{
		#region Startup Events
		private void MainWindow_Loaded(object sender, RoutedEventArgs e)
		{
			// Runs on every Loaded event, even repeated ones, because it sits before the guard
			// below.
			DisplayManager.Initialize();
			// WPF can raise Loaded again when the window is put back into the visual tree, so this
			// flag keeps the rest of the setup to the first time only.
			if (m_Loaded) { return; }
			if (DesignerProperties.GetIsInDesignMode(this)) { return; }

            // The timing markers N through T log seconds and milliseconds at each stage, so the
            // log shows how long each part of startup takes.
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"N: {DateTime.Now.TimeOfDay.Seconds}.{DateTime.Now.TimeOfDay.Milliseconds}", "XDC");
            m_Loaded = true;
			this.SetUserBackdrop(false);
			DisplayManager.DisplaySettingChanged += OnDisplaySettingsChanged;

			//Populate UI with Available AddOn Choices.
			this.AddOnsList.UsesAnimationStores = this.m_ProductConfig.UsesAnimationStoreCreator;
			this.UpdateVolumesCombo();
			// If the window's top-left corner is outside the primary display, it is moved to 0,0
			// and maximized there. Setting Normal first lets the new Top and Left take effect
			// before the window is maximized again.
			if (!DisplayManager.PrimaryDisplay.CurrentDisplayMode.Bounds.Contains(new System.Drawing.Point((int)this.Left, (int)this.Top)))
			{
				this.WindowState = WindowState.Normal;
				this.Top = 0.0;
				this.Left = 0.0;
				this.WindowState = WindowState.Maximized;
			}
			// The HwndSource exists only once the window has a native handle, which it has by
			// Loaded. The hook sends native window messages to WndProc.
			HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
			if (source != null) { source.AddHook(WndProc); }
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"O: {DateTime.Now.TimeOfDay.Seconds}.{DateTime.Now.TimeOfDay.Milliseconds}", "XDC");

            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"P: {DateTime.Now.TimeOfDay.Seconds}.{DateTime.Now.TimeOfDay.Milliseconds}", "XDC");

			this.Focus();
			//Check to see if resolution is low and popup if needed.
			DisplayManager.CheckResolutionAndShowWarning(this, m_ProductConfig.MinimumResX, m_ProductConfig.MinimumResY, WARNING_RESOLUTION_X, WARNING_RESOLUTION_Y, m_ProductConfig.ProductType.ToString());

            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"Q: {DateTime.Now.TimeOfDay.Seconds}.{DateTime.Now.TimeOfDay.Milliseconds}", "XDC");
			// Subscribed once here because of the m_Loaded guard, so the exit handler is never
			// attached twice.
			System.Windows.Application.Current.Exit += OnMainWindowExit;
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"R: {DateTime.Now.TimeOfDay.Seconds}.{DateTime.Now.TimeOfDay.Milliseconds}", "XDC");

            this.Focus();

			// Get the default window format & video standard settings
			XElement newSessionFormat = UserHandler.GetUserHandler().GetXmlElement("last_new_session_format");
			string lastSessionPresetName = string.Empty;
			if (newSessionFormat != null)
			{
				this.VideoFormat.LoadFromXml(newSessionFormat);
				if (newSessionFormat.HasAttribute("SessionPresetName"))
				{
					// The preset name is stored in XML-name-encoded form, so it is decoded back;
					// for example _x0020_ becomes a space. The result is used further down to
					// select the matching session preset.
					lastSessionPresetName = XmlConvert.DecodeName(newSessionFormat.Attribute("SessionPresetName").Value);
				}
			}
			else
			{
				// if the config does not exist pick HD 
				// if they have chosen to default to 4Kp30 in the config, then use that instead
				if (this.m_ProductConfig.DefaultsTo4kp30)
				{
					this.VideoFormat.Is4kp30Selected = true;
				}
				else
				{
					this.VideoFormat.IsHdSelected = true;
				}
			}

            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"S: {DateTime.Now.TimeOfDay.Seconds}.{DateTime.Now.TimeOfDay.Milliseconds}", "XDC");

			RegistryKey adminScreenRegVIZ = Registry.LocalMachine.OpenSubKey(ADMIN_SCREEN_REGISTRY_PATH_VIZ);
			if (adminScreenRegVIZ != null)
			{
				string formatName = (string)adminScreenRegVIZ.GetValue("format_name");
			}
			else
			{
				RegistryKey adminScreenReg = Registry.LocalMachine.OpenSubKey(ADMIN_SCREEN_REGISTRY_PATH_NT);
				if (adminScreenReg != null)
				{
					string formatName = (string)adminScreenReg.GetValue("format_name");
				}
			}

			this.PopulateTemplates();

			// Restores the saved codec quality only when the config or the override allows it. A
			// value that does not parse leaves the current setting unchanged.
			if (this.m_ProductConfig.CanConfigureNDICodecQuality || this.CanConfigureNdiCodecQualityOverride)
			{
				string ndiCodecQualityValue = UserHandler.GetUserHandler().GetAttribute(NDI_OUTPUT_QUALITY);
				if (ndiCodecQualityValue.IsNOTNullOrEmptyOrEmptySpace())
				{
					double value = 100.0;
					if (double.TryParse(ndiCodecQualityValue, out value))
					{
						// Keeps the value within 100 to 300, so a saved "450" becomes 300 and "50"
						// becomes 100.
						this.NDIOutCodecQuality = Math.Clamp(value, 100.0, 300.0);
						this.NDIOutCodecQualityCtrl.UpdateControls();
					}
				}
			}

			using (var tempCodeKey = GetLocalMachineRegistryKey(@"Software\ZennoNia\Debugging", string.Empty))
			{
				if (tempCodeKey != null)
				{
					// A missing or non-integer value becomes 0 through the as-int? cast, so the
					// test flag is set only when the stored integer equals this exact constant.
					this.m_tempLimitTest = ((tempCodeKey.GetValue("LimitTest", 0) as int?) ?? 0) == 0x41344B;
				}
			}

			// Passes both the NT and VIZ version paths; the value read from this key gives the
			// number of cards, and a missing value counts as 0.
			using (var regKey = GetLocalMachineRegistryKey(VERSION_REGISTRY_PATH_NT, VERSION_REGISTRY_PATH_VIZ))
			{
				if (regKey != null)
				{
					this.m_MatroxCardCount = (regKey.GetValue(MATROX_CARD_COUNT, 0) as int?) ?? 0;
					
					// Without cards, the connector and settings tabs are hidden entirely.
					this.ConnectorsTab.Visibility = this.m_MatroxCardCount > 0 ? Visibility.Visible : Visibility.Collapsed;
					this.SettingsTab.Visibility = this.m_MatroxCardCount > 0 ? Visibility.Visible : Visibility.Collapsed;
					
					// With a single card, only card A's controls stay visible.
					if (this.m_MatroxCardCount == 1)
					{
						this.CardBTitleDividerGrid.Visibility = Visibility.Collapsed;
						this.CardBControlGrid.Visibility = Visibility.Collapsed;
					}
				}
			}

			FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"MV Set Count: {this.m_MatroxCardCount}", "XDC");

			if (this.m_MatroxCardCount > 0)
			{
				// Reads the genlock setting only when cards exist. The stored text must equal
				// "True" exactly; any other non-blank value sets it to false.
				string value = UserHandler.GetUserHandler().GetAttribute(MATROX_GENLOCK_BLACKBURST);
				if (value.IsNOTNullOrEmptyOrEmptySpace())
				{
					this.MatroxGenlockBlackburst = value == bool.TrueString;
				}
			}

			//Determine if a command line override took place. Don't auto-open regardless if this is so.
			bool launchWithAutoOpen = this.m_AutoOpenOnStartup;

			// Interrogate Matrox Cards
			int sdiCardConfigCount = 0;
			if (this.m_MatroxCardCount > 0)
			{
				// Adds nine entries counting down: (0,8), (1,7) and so on up to (8,0), so the two
				// arguments always add up to 8.
				for (int rv = 8; rv >= 0; rv--)
				{
					m_SdiCardConfigs.Add(new SDIConfigEntry(8 - rv, rv));
				}

				FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("MV Polling Card(s)", "XDC");
				this.m_SdiConfigHelper = new SDIConfigHelper(this.m_MatroxCardCount);

				if (this.m_SdiConfigHelper.CardAIsValid)
				{
					// Selects the connector combo entry whose index equals card A's detected input
					// count.
					this.ConnectorCardAComboBox.SelectedIndex = this.m_SdiConfigHelper.CardAInputCount;
				}
				else
				{
					// sdiCardConfigCount counts the cards that failed validation. A value of 1 or
					// 2 triggers the error path below.
					sdiCardConfigCount = 1;
				}

				if (this.m_MatroxCardCount == 2)
				{
					if (this.m_SdiConfigHelper.CardBIsValid)
					{
						this.ConnectorCardBComboBox.SelectedIndex = this.m_SdiConfigHelper.CardBInputCount;
					}
					else
					{
						sdiCardConfigCount += 1;
					}
				}

				// If any card fails, auto-open is cancelled, a blocking message is shown, and the
				// card count is set to 0 so later code treats the system as having no cards.
				if (sdiCardConfigCount > 0)
				{
					FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("MV Polling Failed!", "XDC");
					launchWithAutoOpen = false;
					this.OpenMsgBox("SDI Card Error", "SDI hardware not found. If you open a session in this state, SDI inputs and outputs may not be available. Should this message re-appear after a system restart, please contact Selroto Support for help.");
					FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("MV Error Dismissed", "XDC");
					this.ConnectorsTab.IsEnabled = false;
					this.m_MatroxCardCount = 0;
				}
				else
				{
					// Builds a log line with each card's serial and input/output counts, for
					// example " SN:123 IO:4/4".
					string output = string.Format(" SN:{0} IO:{1}/{2}", this.m_SdiConfigHelper.CardASerial, this.m_SdiConfigHelper.CardAInputCount, this.m_SdiConfigHelper.CardAOutputCount);

					if (this.m_MatroxCardCount == 2)
					{
						output += string.Format(" SN:{0} IO:{1}/{2}", this.m_SdiConfigHelper.CardBSerial, this.m_SdiConfigHelper.CardBInputCount, this.m_SdiConfigHelper.CardBOutputCount);
					}

					FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"MV Polling Found:{output}", "XDC");
				}
			}

			string lastSession = string.Empty;
			if (launchWithAutoOpen)
			{
				double launchOffset_Items = -1.0;
				// The saved scroll offset stays at -1 if it is missing or does not parse. A
				// negative offset means the list index found below is used instead.
				Framework.UI.FixedConvert.ToDoubleTry(UserHandler.GetUserHandler().GetAttribute("LastOpenOffset"), ref launchOffset_Items);
				lastSession = UserHandler.GetUserHandler().GetAttribute("LastOpenSession");
				string adminScreenKey = IsZennoNiaProduct() ? ADMIN_SCREEN_REGISTRY_PATH_NT : ADMIN_SCREEN_REGISTRY_PATH_VIZ;
				// A session name stored under the registry auto-launch value overrides the last
				// opened session from user settings.
				using (RegistryKey testKey = GetLocalMachineRegistryKeyWritable(ADMIN_SCREEN_REGISTRY_PATH_VIZ, adminScreenKey))
				{
					if (testKey != null)
					{
						string testName = testKey.GetValue(AUTO_LAUNCH_VALUE_NAME) as string;
						if (testName.IsNOTNullOrEmptyOrEmptySpace())
						{
							//If the names are different the offset may not work
							if (lastSession != testName)
							{
								launchOffset_Items = -1.0;
							}
							lastSession = testName;
							launchWithAutoOpen = true;
						}
					}
				}
				if ((launchWithAutoOpen) && (lastSession.IsNullEmptyEmptySpace()))
				{
					launchWithAutoOpen = false;
				}
				// Auto-open goes ahead only if the session name matches the text of an item in the
				// session template combo. On a match with no saved offset, that item's index
				// becomes the scroll offset.
				if (launchWithAutoOpen)
				{
					bool testNameIsPresent = false;
					int index = 0;
					foreach (var xamlObj in SessionTemplateComboBox.Items)
					{
						var cbItem = xamlObj as ComboBoxItem;
						if ((cbItem != null) && (cbItem.Content.ToString() == lastSession))
						{
							testNameIsPresent = true;
							if (launchOffset_Items < 0.0)
							{
								this.m_AutoLaunchScrollOffsetItems = index;
							}
							break;
						}
						++index;
					}
					launchWithAutoOpen = testNameIsPresent;
				}
			}

			if (launchWithAutoOpen)
			{
				SessionDriveUserControl.LastLaunchedSession = lastSession;
				this.OpenSessionToggleButton.IsChecked = true;

				// The countdown starts at 15, and the message shows the session name and the
				// seconds left. Each one-second tick lowers the count and updates the text; after
				// 15 ticks the timer stops, the message is hidden and the session opens as if the
				// user had clicked.
				int countdownSecsRemaining = 15;
				this.AutoLaunchSessionMessage.Visibility = Visibility.Visible;
				this.CountdownTextBlock.Text = string.Format(AUTO_OPEN_WARNING_STRING, lastSession, countdownSecsRemaining);
				m_autoOpenTimer = new System.Windows.Threading.DispatcherTimer();
				m_autoOpenTimer.Interval = System.TimeSpan.FromSeconds(1.0);
				// The lambda captures countdownSecsRemaining and lastSession, so each tick works
				// on the same counter. StopAutoOpenCountdown can halt the timer before it reaches
				// zero.
				m_autoOpenTimer.Tick +=
					((object tickSender, EventArgs tickArgs) =>
					{
						if (--countdownSecsRemaining == 5)
						{
							this.CountdownTextBlock.Text = string.Format(AUTO_OPEN_WARNING_STRING, lastSession, countdownSecsRemaining);
						}
						else if (countdownSecsRemaining == 0)
						{
							m_autoOpenTimer.Stop();
							this.AutoLaunchSessionMessage.Visibility = Visibility.Collapsed;
							this.OpenExistingSessionClick(null, new RoutedEventArgs());
						}
						else
						{
							this.CountdownTextBlock.Text = string.Format(AUTO_OPEN_WARNING_STRING, lastSession, countdownSecsRemaining);
						}
					}
				);
				m_autoOpenTimer.Start();
			}
			else if (sdiCardConfigCount == 0)
			{
				this.NewSessionToggleButton.IsChecked = true;
			}

            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"T: {DateTime.Now.TimeOfDay.Seconds}.{DateTime.Now.TimeOfDay.Milliseconds}", "XDC");

			// If VideoFormat is null, every null-conditional comparison is false, so this fallback
			// to HD applies only to an existing format with nothing selected.
			if (VideoFormat?.IsSdSelected == false && VideoFormat?.IsHdSelected == false && VideoFormat?.Is4kp30Selected == false)
			{
				this.VideoFormat.IsHdSelected = true;
			}

			if (this.m_ProductConfig == null)
			{
				this.m_ProductConfig = ProductConfigRetriever.GetProductConfig(ProductIDManager.GetProductType());
			}
			if (!this.IsNtscOtherSupported)
			{
				this.VideoStandardComboBox.Items.Remove(this.OtherVideoStandardItem);
			}

			// The licensing panel is filled in for every product type except XD_STUDIO and XD_PRO,
			// which hide it instead.
			if ((this.m_ProductConfig != null)
				&& (this.m_ProductConfig.ProductType != ProductType.XD_STUDIO)
				&& (this.m_ProductConfig.ProductType != ProductType.XD_PRO)
				)
			{
				bool legacyRegistrationFound = false;
				bool isValidLicense = false;
				Registration registration = Registration.GetRegistrationObject();
				if (registration == null)
				{
					registration = Registration.InitRegistrationObject(ProductCategory.DEFAULT);
				}
				// An unknown product type triggers a new registration fetch using this product's
				// category before the registration is checked.
				if (registration.ProductType() == ProductType.PRODUCT_UNKNOWN)
				{
					registration.RefetchRegistration(this.m_ProductConfig.Category);
				}
				// A legacy registration with a serial number shows only that serial and hides the
				// license lines. The checks below then skip their own branches.
				if ((this.m_ProductConfig.SupportLegacyRegistration)
					&& (registration != null)
					&& (registration.IsRegistered())
					&& (string.IsNullOrEmpty(registration.SerialNumber()) == false)
					)
				{
					this.LicensesLabelTextBlock.Visibility = Visibility.Collapsed;
					this.LicensesTextBlock.Visibility = Visibility.Collapsed;
					this.SerialTextBlock.Text = registration.SerialNumber();
					legacyRegistrationFound = true;
				}
				// With no legacy registration and no core or additional product codes, the product
				// is shown as not registered.
				if ((legacyRegistrationFound == false)
					&& (this.m_ProductConfig.CoreProductCodes.Count == 0)
					&& (this.m_ProductConfig.AdditionalProductCodes.Count == 0)
					)
				{
					this.LicensesLabelTextBlock.Visibility = Visibility.Collapsed;
					this.LicensesTextBlock.Visibility = Visibility.Collapsed;
					this.SerialTextBlock.Text = LocalizedString.GetStringResource("ProductIsNotRegistered");
				}
				if ((legacyRegistrationFound == false)
					&& (this.m_ProductConfig.SelrotoLicensing)
					)
				{
					// When the config enables container licensing, licenses come from the
					// containers. A null result means not registered.
					IEnumerable<Framework.Licensing.TELDEVEL.Container> result = GetContainers();
					if (result == null)
					{
						this.LicensesLabelTextBlock.Visibility = Visibility.Collapsed;
						this.LicensesTextBlock.Visibility = Visibility.Collapsed;
						this.SerialTextBlock.Text = LocalizedString.GetStringResource("ProductIsNotRegistered");
					}
					else
					{
						// Distinct IDs from all containers are joined with a comma and a line
						// break to form the serial text; an empty set leaves the serial text as it
						// was.
						var allTicketIds = result.SelectMany(x => x.AssociatedTicketIds);
						if (allTicketIds.Any())
						{
							allTicketIds = allTicketIds.Distinct();
							SerialTextBlock.Text = string.Join(",\n", allTicketIds.Select(x => x ?? ""));
						}
						
						// Available products are de-duplicated, sorted by product code and listed
						// one per line. Only a non-empty list counts as a valid license.
						var allEntries = result.SelectMany(x => x.AvailableProducts);
						if (allEntries.Any())
						{
							this.LicensesLabelTextBlock.Visibility = Visibility.Visible;
							this.LicensesTextBlock.Visibility = Visibility.Visible;
							allEntries = allEntries.Distinct();
							this.LicensesTextBlock.Text = string.Join(",\n", allEntries.OrderBy(x => x.ProductCode).Select(x => x.VerboseString() ?? ""));
							isValidLicense = true;
						}
						else
						{
							this.LicensesLabelTextBlock.Visibility = Visibility.Collapsed;
							this.LicensesTextBlock.Visibility = Visibility.Collapsed;
							this.SerialTextBlock.Text = LocalizedString.GetStringResource("ProductIsNotRegistered");
						}
					}
				}
				// The deactivate button appears only when the config allows deactivation and a
				// container license was found in the step above.
				if ((this.m_ProductConfig.SelrotoLicensingAllowDeactivation)
					&& (isValidLicense)
					)
				{
					this.DeactivateProductButton.Visibility = Visibility.Visible;
				}
			}
			else
			{
				this.LicensingGrid.Visibility = Visibility.Collapsed;
			}

			try
			{
				FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Loading Session Presets", "XDC");

				// LoadPresetsFromDisk returns the presets together with the index of the custom
				// preset. The custom preset is selected by default and replaced only by a preset
				// whose title equals the saved preset name.
				var (presets, index) = SessionPreset.LoadPresetsFromDisk(m_ProductConfig.SupportsHDROptions, m_ProductConfig.Supports4kp60);
				m_SessionPresets.AddRange(presets);
				this.m_CustomPreset = m_SessionPresets.ElementAt(index);

				this.SelectedSessionPreset = this.m_CustomPreset;

				if (!string.IsNullOrEmpty(lastSessionPresetName))
				{
					var foundPreset = this.m_SessionPresets.FirstOrDefault(x => x.Title == lastSessionPresetName);
					if (foundPreset != null)
					{
						this.SelectedSessionPreset = foundPreset;
					}
				}
				FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Session Presets Loaded", "XDC");
			}
			catch { }

			// Always load web_passwords from the xd viz or nt config directory
			var passwordFile = string.Empty;
			try
			{
				var relevantDirectories = DirectoryProperties.GetDirectories(DirectoryProperties.ShortcutType.COMMON_CONFIGURATION);
				var cycledDirectories = new List<string>();
				// For each config directory, a second candidate is made by swapping one
				// folder-name segment for the other. When only one of the pair exists it is probed
				// first; otherwise the original directory comes first for the second segment and
				// the swapped one first for the first segment.
				foreach (var directory in relevantDirectories)
				{
					if (directory.Contains(@"\ZennoNia\"))
					{
						var nextDirectory = directory.Replace(@"\ZennoNia\", @"\selroto\", StringComparison.OrdinalIgnoreCase);
						if(Directory.Exists(directory) && !Directory.Exists(nextDirectory))
						{
							cycledDirectories.Add(directory);
							cycledDirectories.Add(nextDirectory);
						}
						else
						{
							cycledDirectories.Add(nextDirectory);
							cycledDirectories.Add(directory);
						}
					}
					else
					{
						var nextDirectory = directory.Replace(@"\selroto\", @"\ZennoNia\", StringComparison.OrdinalIgnoreCase);
						if(Directory.Exists(nextDirectory) && !Directory.Exists(directory))
						{
							cycledDirectories.Add(nextDirectory);
							cycledDirectories.Add(directory);
						}
						else
						{
							cycledDirectories.Add(directory);
							cycledDirectories.Add(nextDirectory);
						}
					}
				}

				// The first directory that contains a web_passwords file wins. Any exception
				// during the probe clears the path.
				foreach (var directory in cycledDirectories)
				{
					var testPath = System.IO.Path.Join(directory,"web_passwords");
					if (File.Exists(testPath))
					{
						passwordFile = testPath;
						break;
					}
				}
			}
			catch
			{
				passwordFile = string.Empty;
			}

			// If no file was found, the path falls back to web_passwords in the first common
			// configuration directory.
			if (passwordFile.IsNullEmptyEmptySpace())
			{
				// If a probe for an existing passwords filepath failed, then assume a new installation. 
				// Force the new password file to match the installation type of the this zennonia instance.
				passwordFile = System.IO.Path.Join(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.COMMON_CONFIGURATION), @"web_passwords");
			}

            // The view model reports its messages through a message box titled "LivePanel
            // Password".
            LivePanelModel = new LivePanelPasswordViewModel(passwordFile,
				(o, msg) =>
				{
					OpenMsgBox("LivePanel Password", msg);
				});
		}

		/// <summary>
		/// Returns true whenever a countdown timer was ever created, even one that has already
		/// stopped after firing. It returns false when auto-open never started.
		/// </summary>
		private bool StopAutoOpenCountdown()
		{
			bool cancelEventReceived = false;
			if (m_autoOpenTimer != null)
			{
				m_autoOpenTimer.Stop();
				cancelEventReceived = true;
			}
			if (this.CountdownTextBlock != null)
			{
				this.AutoLaunchSessionMessage.Visibility = Visibility.Collapsed;
			}
			return cancelEventReceived;
		}
		#endregion

		#region Command Dispatch
		/// <summary>
		/// Does nothing without a current session name. The session handler is initialized with the
		/// sessions path before the dialog is built.
		/// </summary>
		void Open_ConfigureDatalinkKeys_Dialog()
		{
			if (string.IsNullOrEmpty(this.m_SessionName))
			{
				return;
			}
			SessionHandler.GetSessionHandler().InitSessionHandler(this.m_SessionsPath);
			ConfigDataLinkPanel configDialog = new ConfigDataLinkPanel();
			bool useLeft = false;
			bool useTop = false;
			configDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			// The dialog is centered on screen unless both a left and a top value were saved. In
			// that case it is placed manually, using the centering math below instead of the saved
			// values.
			if (!string.IsNullOrEmpty(UserHandler.GetUserHandler().GetAttribute("WindowLeft", "ConfigDataLinkDialog_Settings")))
			{
				useLeft = true;
				configDialog.Left = Framework.UI.FixedConvert.ToDouble(UserHandler.GetUserHandler().GetAttribute("WindowLeft", "ConfigDataLinkDialog_Settings"));
			}
			if (!string.IsNullOrEmpty(UserHandler.GetUserHandler().GetAttribute("WindowTop", "ConfigDataLinkDialog_Settings")))
			{
				useTop = true;
				configDialog.Top = Framework.UI.FixedConvert.ToDouble(UserHandler.GetUserHandler().GetAttribute("WindowTop", "ConfigDataLinkDialog_Settings"));
			}
			if (useLeft && useTop)
			{
				configDialog.WindowStartupLocation = WindowStartupLocation.Manual;
				DisplayMode mode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
				// Centers on the primary display: at 0,0 with a 1920x1080 mode and an 800x600
				// dialog, Left becomes 560 and Top becomes 240.
				configDialog.Left = (mode.Left + ((mode.Width / 2) - (configDialog.Width / 2)));
				configDialog.Top = (mode.Top + ((mode.Height / 2) - (configDialog.Height / 2)));
			}

			configDialog.Owner = this;
			// BeginInvoke queues the modal dialog, so this method returns before the dialog opens
			// and closes.
			base.Dispatcher.BeginInvoke((System.Action)(() =>
			{
				configDialog.ShowDialog();
			}));
		}

		/// <summary>
		/// Uses m_SdiConfigHelper, which startup creates only when at least one card is reported,
		/// so this needs that earlier setup.
		/// </summary>
		void Open_SDIConnectorWarning_Dialog(System.Action<SDIConnectorWarning.Choice> selectionHandler)
		{
			SDIConnectorWarning sdiWarningDialog = new SDIConnectorWarning();
			sdiWarningDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			sdiWarningDialog.Owner = this;

			// Shows card A's input and output counts alone when card B is not valid, and both
			// cards otherwise.
			if (!this.m_SdiConfigHelper.CardBIsValid)
			{
				sdiWarningDialog.HardwareSetup = string.Format("{0} IN | {1} OUT", this.m_SdiConfigHelper.CardAInputCount, this.m_SdiConfigHelper.CardAOutputCount);
			}
			else
			{
				sdiWarningDialog.HardwareSetup = string.Format("Card A: {0} IN | {1} OUT    Card B: {2} IN | {3} OUT", this.m_SdiConfigHelper.CardAInputCount, this.m_SdiConfigHelper.CardAOutputCount, this.m_SdiConfigHelper.CardBInputCount, this.m_SdiConfigHelper.CardBOutputCount);
			}

			// The session side reads "Not Configured" when there are no card configs. With more
			// than two configs, SessionSetup is left unset.
			if (this.SelectedSessionDetails.SDICardConfigs == null || this.SelectedSessionDetails.SDICardConfigs.Count == 0)
			{
				sdiWarningDialog.SessionSetup = "Not Configured";
			}
			else if (this.SelectedSessionDetails.SDICardConfigs.Count == 1)
			{
				sdiWarningDialog.SessionSetup = this.SelectedSessionDetails.SDICardConfigs[0].ToString();
			}
			else if (this.SelectedSessionDetails.SDICardConfigs.Count == 2)
			{
				sdiWarningDialog.SessionSetup = string.Format("Card A: {0}    Card B: {1}", this.SelectedSessionDetails.SDICardConfigs[0].ToString(), this.SelectedSessionDetails.SDICardConfigs[1].ToString());
			}

			// The handler gets the choice only after the queued modal dialog closes, and a null
			// handler is skipped.
			base.Dispatcher.BeginInvoke((System.Action)(() =>
			{
				sdiWarningDialog.ShowDialog();
				selectionHandler?.Invoke(sdiWarningDialog.SelectedChoice);
			}));
		}
		#endregion
	}
}
