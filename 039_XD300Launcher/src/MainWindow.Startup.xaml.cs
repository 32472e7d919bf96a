/*
 * Startup side of the launcher window. The constructor settles the media and sessions drive
 * letters and blocks until the boot-timeout process finishes. Init loads the XAML only after the
 * admin screen is configured, then resolves the KVM mode on a worker task and updates the menus on
 * the UI thread. InitializeDisplays makes all monitors share one DPI. The launcher XML is parsed
 * once from an embedded resource, patched for product name, watermark and drive letters, and
 * cached in m_Launcher, which the session path lookup and the session create and delete flows then
 * read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.XPath;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Admin.SecureSettings;
using Framework.UI.Localization;
using Framework.UI.UnifiedDisplayManager;
using FrameWork.Versions.CLR;
using Microsoft.Win32;
using Components.UI.Config;

namespace XD300_Launcher
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window, INotifyPropertyChanged
	{
        #region AnimationStuff

		public Random randomized = new Random();
		public int pCount = 150;
		public List<MIConvexHull.Vertex> animPoints = new List<MIConvexHull.Vertex>();
		/// <summary>
		/// The animation area reaches 500 units past the left and top of a 1920x1080 screen, 500
		/// past the right and 600 past the bottom.
		/// </summary>
		public Vector screenMin = new Vector(-500, -500);
		public Vector screenMax = new Vector(1920+500, 1080+600);
        #endregion

		private List<string> AddonsList									= new List<string>();

		private string               m_launcherPath                     = "";
		private string               m_SessionsPath                     = "";
		private string               m_SessionName                      = "";
		private string               m_WatchRoot						= "";
		/// <summary>
		/// Both drive letters start as 'D' but the constructor overwrites them with the first non-C
		/// drive found.
		/// </summary>
		private char                 m_MediaDrive                       = 'D';
		private char                 m_SessionsDrive                    = 'D';

		private readonly List<FormatUIGroup> m_FormatUIGroups			= new List<FormatUIGroup>();
		private readonly List<MatroxIOGroup> m_matroxIOGroups			= new List<MatroxIOGroup>();

		private readonly object m_AppProcessLock						= new object();

		private LiveTabStatus m_LiveTabStatus							= LiveTabStatus.NotWaitingOnLiveTab;
		private KvmMode _kvmMode                                        = KvmMode.Off;

		#region constructors destructors
		public MainWindow()
		{
			Components.UI.Config.Config2.DiskManager.InitDiskManager(true, 32, true);

			LocalDrives = new DriveList();

			// Walks the drive list until a letter other than C turns up, so for drives C, E, F the
			// result is 'E'. An empty list or a list holding only C leaves 'C'.
			char drive = 'C';
			for (int i = 0; i < LocalDrives.Drives.Count && drive == 'C'; i++)
			{
				drive = char.ToUpper(LocalDrives.Drives[i].Name[0]);
			}

			m_SessionsDrive = m_MediaDrive = drive;

			// Drive list changes are routed to Drives_CollectionChanged for as long as the window
			// lives.
			LocalDrives.ListUpdated += new EventHandler<EventArgs>(Drives_CollectionChanged);

			if (!App.KVMLaunched)
			{
				DialogModel.OpenDialog(new DisplayWarningDialogNoCancel(LocalizedString.GetStringResource("KVMError"), LocalizedString.GetStringResource("KVMExecutableNotFound")), null);
			}

			// Blocks the constructor, and so window creation, until the returned process has
			// exited. A null or already exited process is not waited on.
			Process proc = SystemUtilities.SetBootTimeout(5);
			if (proc != null && !proc.HasExited)
			{
				proc.WaitForExit();
			}
		}

		//***********************************************************
		~MainWindow()
		{
			// Removing a new delegate still detaches the handler, because delegates with the same
			// target and method compare equal.
			SystemEvents.DisplaySettingsChanged -= new EventHandler(OnDisplaySettingsChanged);
		}
		#endregion

		//***********************************************************
		public void Init()
		{
			// When ConfigureAdminScreen returns false, InitializeComponent never runs, so no XAML
			// element (KvmMenu, OutputQualityMenuItem) may be touched from here.
			if (ConfigureAdminScreen())
			{
				InitializeComponent();

				if (m_ProductConfig.SupportsSessionCleanup)
				{
					SetSessionCleanupActive(null);
				}

				// Runs off the UI thread, so _kvmMode and _advancedAspectSupport are written from
				// a worker. Only the menu updates are marshalled back through InvokeIfNecessary.
				Task.Run
				(
					() =>
					{
						FeatureRegistration        f1 = new FeatureRegistration();
						f1.CheckOnInstalledFeatures();

						// Windows 7, 8 and 8.1 report major version 6, so a value above 6 is read
						// as Windows 10 or later.
						bool   win10Plus = Environment.OSVersion.Version.Major > 6;

						// Advanced aspect support is forced off here, so VideoFormat always
						// receives false while HDR options follow the product config.
						_advancedAspectSupport = false;
						if (VideoFormat != null)
						{
							VideoFormat.SupportsAdvancedAspectRatio = _advancedAspectSupport.Value;
							VideoFormat.SupportsHDROptions          = ProductConfig.SupportsHDROptions;
						}

						// KVM stays off unless the product supports it and the OS check passes,
						// and the menu visibility below uses the same condition.
						if (!m_ProductConfig.SupportsKvm || !win10Plus)
						{
							_kvmReg = false;
							_kvmMode = KvmMode.Off;
						}
						else
						{
							_kvmReg = true;

							try
							{
								using (RegistryKey key = GetLocalMachineRegistryKey(KVM_REGISTRY_PATH_VIZ, KVM_REGISTRY_PATH_NT))
								{
									if (key != null)
									{
										// Only a DWORD "Enable" value changes the mode. A missing
										// key or a value of another type leaves _kvmMode as it
										// was, while any registry exception resets it to Off.
										if (key.GetValue("Enable") is int value)
										{
											_kvmMode = (KvmMode)value;
										}
									}
								}
							}
							catch
							{
								_kvmMode = KvmMode.Off;
							}
						}

						// Runs after both branches have settled _kvmMode and _kvmReg.
						SyncKvmMode();

						NetUtilities.InvokeIfNecessary
						(
							() =>
							{
								KvmMenu.Visibility		= m_ProductConfig.SupportsKvm && win10Plus ? Visibility.Visible : Visibility.Collapsed;
								KvmMenu.IsEnabled		= m_ProductConfig.SupportsKvm && win10Plus;

								OutputQualityMenuItem.Visibility = m_ProductConfig.CanConfigureNDICodecQuality ? Visibility.Visible : Visibility.Collapsed;
							}
						);
					}
				);
			}
		}

		//***********************************************************
		#region DPI
		private bool TryAdjustDPI(DPI coerce = null)
		{
			// With a coerce value, each active display gets it in turn and the first failure stops
			// the loop. A failure, or no coerce value, falls back to the highest DPI that all
			// displays share at the product's minimum resolution. Returns true when at most one
			// distinct DPI remains, which includes an empty display list.
			bool dpiError = false;
			if (coerce != null)
			{
				foreach (var display in DisplayManager.GetActiveDisplays)
				{
					if (!display.SetDPI(coerce))
					{
						dpiError = true;
						break;
					}
				}
			}

			if (coerce == null || dpiError)
			{
				DPI max = DisplayManager.GetHighestCommonDPI(m_ProductConfig.MinimumResX, m_ProductConfig.MinimumResY);

				// Set the maximum DPI on all displays so they match
				DisplayManager.GetActiveDisplays.ForEach(x => x.SetDPI(max));
			}

			int countDPIS = DisplayManager.GetActiveDisplays.Select(x => x.CurrentDPI).Distinct().Count();
			return countDPIS <= 1;
		}

		private bool HasMultiviewsLessThan4K()
		{
			// True when at least one non-primary display is below 4K. With no secondary displays
			// it is false.
			return DisplayManager.GetActiveDisplays.Where((x) => !x.IsPrimary).Any((x) => !x.Is4KOrLarger);
		}

		private bool AnyDisplayNotAt100DPI()
		{
			// True if any active display is not at 100% scaling.
			return DisplayManager.GetActiveDisplays.Any((x) => x.CurrentDPI != DPI.DPI_100);
		}

		private void InitializeDisplays()
		{
			// Stays false when the display manager cannot be used, so callers see bad DPI in that
			// case.
			_IsDPIGood = false;

			if(DisplayManager.CanUseUdm)
			{
				var displays = DisplayManager.GetActiveDisplays;
				var count = displays.Count;

				// The feature setting must equal "true" exactly, because the comparison is
				// case-sensitive. This branch covers a 4K primary driving smaller multiviews,
				// where every display is forced to 100%.
				if (FrameWork.Versions.CLR.Access.Setting("/features/desktop_app_as_workspace").Equals("true") && DisplayManager.GetPrimaryDisplay.Is4KOrLarger && HasMultiviewsLessThan4K())
				{
					if (AnyDisplayNotAt100DPI())
					{
						DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Display Warning", "If using a 4K or UHD monitor as the primary, and lower resolutions for the multiviews, IxteZo requires that all the displays be set to 100% DPI scaling. This will now be automatically adjusted."), null);

						// Automatically reset all DPIS to 100 since display manager will would time out.
						_IsDPIGood = TryAdjustDPI(DPI.DPI_100);	
					}
					else
					{
						_IsDPIGood = true;
					}					
				}
				else if(DisplayManager.GetPrimaryDisplay.Is4KOrLarger)
				{
					// A 4K primary without the workspace feature aims for 150%, but only when
					// every display is the primary or itself 4K. For example, a 4K primary plus
					// one 1080p monitor gives adjusted4ks 1 against count 2, so nothing is changed
					// here and the fallback below runs.
					DPI fullDPI = DPI.DPI_150;					
					var adjusted4ks = displays.Where((x) => x.Equals(DisplayManager.GetPrimaryDisplay) || x.Is4KOrLarger).Count(); 

					_IsDPIGood = count == adjusted4ks; // Checked all monitors we need to change.

					// On the number of required monitors do modification
					for (int i = 0; i < count && _IsDPIGood; ++i)
					{
						Display displayCur = displays[i];
						if(displayCur.CurrentDPI != fullDPI)
						{
							// The &= together with the loop condition stops at the first display
							// that refuses the new DPI.
							_IsDPIGood &= displayCur.SetDPI(fullDPI);
						}
					}
				}

				if(_IsDPIGood == false)
				{
					DPI max = DisplayManager.GetHighestCommonDPI(m_ProductConfig.MinimumResX, m_ProductConfig.MinimumResY);
					// The product's DefaultDPI is used when it maps to a known DPI, otherwise
					// 100%. A target below 100% that differs from the shared maximum is replaced
					// by the maximum.
					DPI target = DPI.DPIFromUINT((uint)(m_ProductConfig?.DefaultDPI).Value) ?? DPI.DPI_100;

					// Try to change all to maximum DPI correct res multiview
					if(target != max && target.Value < DPI.DPI_100.Value)
					{
						target = max;
					}

					// Alright attempt to forcibly go through to get two  monitor max setups
					var adjust = new List<bool>();
					// Each display is moved to the target and its success is recorded in adjust.
					// If a non-maximum target fails, the loop restarts from the first display with
					// the maximum: i becomes -1 and continue increments it to 0. A failure at the
					// maximum sets i to count, which ends the loop after the failing display's
					// entry is recorded.
					for (int i = 0; i < count; ++i)
					{
						Display displayCur = displays[i];
						if (displayCur.CurrentDPI != target)
						{
							if (!displayCur.SetDPI(target))
							{
								if (target != max)
								{
									// always start with  max in the event things go awry
									target = max; i = -1;
									adjust.Clear();
									continue;
								}
								else
								{
									_IsDPIGood = false;
									i = count;
								}
							}
						}

						adjust.Add(displayCur.CurrentDPI == target);
					}

					// If all of the monitors are op
					if(adjust.All(b => b == true))
					{
						_IsDPIGood = true;
					}
				}
			}
		}
		#endregion

		//***********************************************************
		#region 3 Player Reg
		void ReadInputConfigFromRegistry()
		{
			// Only Matrox SDI products keep the input count in the registry. Without a DWORD
			// "num_inputs", DEFAULT_CONFIG_INDEX is used.
			if (m_ProductConfig.UsingMatroxSdiCard)
			{
				int inputConfig = DEFAULT_CONFIG_INDEX;

				using (RegistryKey KvmKey = GetLocalMachineRegistryKey(ADMIN_SCREEN_REGISTRY_PATH_VIZ, ADMIN_SCREEN_REGISTRY_PATH_NT))
				{
					if (KvmKey != null)
					{
						if (KvmKey.GetValue("num_inputs") is int value)
						{
							inputConfig = value;
						}
					}
				}

				if (ThreePlayBaseConfig != null)
				{
					ThreePlayBaseConfig.NumInputs = inputConfig;
				}
			}
		}
		

		void SaveInputConfigToRegistry()
		{
			// Writes the current NumInputs back to the same key ReadInputConfigFromRegistry reads.
			// Nothing is written when the key cannot be opened or ThreePlayBaseConfig is null.
			if (m_ProductConfig.UsingMatroxSdiCard)
			{
				using (RegistryKey KvmKey = GetLocalMachineRegistryKeyWritable(ADMIN_SCREEN_REGISTRY_PATH_VIZ, ADMIN_SCREEN_REGISTRY_PATH_NT))
				{
					if (KvmKey != null)
					{
						if (ThreePlayBaseConfig != null)
						{
							KvmKey.SetValue("num_inputs", ThreePlayBaseConfig.NumInputs);
						}
					}
				}
			}
		}

		private void SetNDIOutputCodecQuality()
		{
			try
			{
				// Works on the cached launcher XML, so the bandwidth_scale change also remains in
				// m_Launcher.
				XElement xml = RetrieveLauncherXML();
				if (xml != null)
				{
					foreach (XElement module in xml.Descendants("module"))
					{
						// Matches the network output module for either architecture, ignoring
						// case. Every parameters element in it gets the quality value, and the
						// whole document is rewritten to the temp launch config after each one.
						if (module.Attribute("filename").Value.ToLower() == "module.network.output.x64.dll" || module.Attribute("filename").Value.ToLower() == "module.network.output.x86.dll")
						{
							foreach (XElement parameter in module.Descendants("parameters"))
							{
								parameter.SetAttributeValue("bandwidth_scale", NDIOutCodecQuality.ToString());
								SaveWithoutXMLHeader(xml, System.IO.Path.GetTempPath() + LAUNCH_CONFIG_FILE_NAME);
							}
						}
					}
				}
			}
			catch {}
		}
		#endregion
		//***********************************************************
		#region session stuff
		private void NewSession(object sender, RoutedEventArgs e)
		{
			bool bGood = false;

			// Commits the session name text box before its text is read.
			LeaveSessionTextBox(KeyboardMenu.NewSession, false, true);

			string SessionName = Session_Name1.Text.Trim();

			// Index 0 is the empty template, and any higher index copies an existing session.
			if (TemplateCombo.SelectedIndex > 0)
			{
				ComboBoxItem selectedItem = TemplateCombo.SelectedItem as ComboBoxItem;
				string fromName = GetSessionNameFromTemplateCombo(selectedItem, SessionName);

				if (string.IsNullOrEmpty(fromName) == false)
				{
					// The template session's input count is applied before SetConnectorIOConfig
					// and the registry save, so both see the template's count. A non-numeric count
					// makes Int32.Parse throw.
					string inputCount = RetrieveInputCountFromSession(fromName);

					if (ThreePlayBaseConfig != null && !string.IsNullOrEmpty(inputCount))
					{
						ThreePlayBaseConfig.NumInputs = Int32.Parse(inputCount);
					}
					
				}
				SetConnectorIOConfig();
				SaveInputConfigToRegistry();
				ProcessVolumeCombo();//Multiple template selection-UI
				if (CreateSessionFromTemplate(selectedItem, SessionName))
				{
					string MediaFormat = RetrieveFormatFromSession(SessionName);

					// If the new session's format cannot be read, the method returns without
					// building a launcher script or leaving this menu.
					if (MediaFormat == null)
						return;

					InitSession(SessionName, MediaFormat);
					bGood = true;
				}				
			}
			else
			{
				SaveInputConfigToRegistry();
				ProcessVolumeCombo();//Multiple template selection-Empty Template
				if (CreateNewSession(SessionName))
				{
					bGood = true;
				}
			}

			if (bGood)
			{
				// The applications menu is shown only after the launcher script is built
				// successfully.
				if (CreateLauncherScript())
				{
					AdvanceToApplicationsMenu();

					// After 500 ms a background thread queues, at Background priority, a fresh
					// default name into the text box for the next session.
					new Thread(() =>
					{
						Thread.Sleep(500);
						Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
						{
							Session_Name1.Text = GetUniqueDefaultSessionName();
						}));
					})
					{ IsBackground = true }.Start();					
				}
			}
		}

		//***********************************************************
		private void BackClicked(object sender, RoutedEventArgs e)
		{
			ReturnToStartMenu();
		}

		private void FixLauncherDrives()
		{
			// A value of 0 would mean no drive letter, so the replacement is skipped.
			if (m_SessionsDrive != 0)
			{
				foreach (XElement directories in m_Launcher.Descendants("directories"))
				{
					foreach (XElement directory in directories.Descendants())
					{
						// Every descendant of a directories element must carry a tag attribute, or
						// this comparison throws.
						if (directory.Attribute("tag").Value.ToString() == "sessions" ||
							directory.Attribute("tag").Value.ToString() == "sessions_backups" ||
							directory.Attribute("tag").Value.ToString() == "livetext_projects" ||
							directory.Attribute("tag").Value.ToString() == "speededit_projects")
						{
							// Only the character just before the first colon is replaced, so
							// "D:\Sessions" with drive 'E' becomes "E:\Sessions". Paths with no
							// colon, or with a colon first, are left as they are.
							int DriveLetterIndex = directory.Attribute("path").Value.ToString().IndexOf(':');
							if (DriveLetterIndex > 0)
							{
								char[] CharArray = directory.Attribute("path").Value.ToCharArray();

								CharArray[DriveLetterIndex - 1] = m_SessionsDrive;

								directory.Attribute("path").Value = new string(CharArray);
							}
						}
					}
				}
			}

			if (m_MediaDrive != 0)
			{
				foreach (XElement directories in m_Launcher.Descendants("directories"))
				{
					foreach (XElement directory in directories.Descendants())
					{
						// Media folders (clips, titles, stills, audio) follow m_MediaDrive, while
						// the session and project folders above follow m_SessionsDrive.
						if (directory.Attribute("tag").Value.ToString() == "clips" ||
							directory.Attribute("tag").Value.ToString() == "titles" ||
							directory.Attribute("tag").Value.ToString() == "stills" ||
							directory.Attribute("tag").Value.ToString() == "audio")
						{
							int DriveLetterIndex = directory.Attribute("path").Value.ToString().IndexOf(':');
							if (DriveLetterIndex > 0)
							{
								char[] CharArray = directory.Attribute("path").Value.ToCharArray();

								CharArray[DriveLetterIndex - 1] = m_MediaDrive;

								directory.Attribute("path").Value = new string(CharArray);
							}
						}
					}
				}
			}
		}

		private void FixVerboseName()
		{
			// Applies only to software-only configs: the first product under each version gets the
			// product config's verbose name.
			if (ThreePlayBaseConfig != null && ThreePlayBaseConfig.IsSoftwareOnly)
			{
				foreach (XElement v in m_Launcher.Descendants("version"))
				{
					if (v != null)
					{
						XElement check = v.Descendants("product").First();

						if (check != null && check.Attribute("verbose_name") != null)
						{
							if (check.Attribute("verbose_name").Value != m_ProductConfig.VerboseName)
							{
								check.Attribute("verbose_name").SetValue(m_ProductConfig.VerboseName);
							}
						}
					}
				}
			}
		}

		private void FixWatermarkSetting()
		{
			// 2 is kept only for forced or unregistered-with-watermark cases, and 0 clears the
			// watermark.
			int num = 2; // <-- 2 means show Trial watermark

			// A forced watermark writes 2 and returns, skipping both the registration check and
			// the warning dialog.
			if (App._Force_WaterMark)
			{
				foreach (XElement switcher_config in m_Launcher.Descendants("switcher_config"))
				{
					if (switcher_config.Descendants("watermark").Count() > 0)
						switcher_config.Descendants("watermark").First().SetAttributeValue("num", num);
					else
					{
						XElement w = new XElement("watermark");
						w.SetAttributeValue("num", num);
						switcher_config.Add(w);
					}
				}
				return;
			}

			if (FrameWork.Versions.Base.CLR.Registration.GetRegistrationObject().IsRegistered() == true)
				num = 0;
			else if (m_ProductConfig.ShowWatermarkWhenUnregistered == false)
				num = 0;
			else if (m_HasShownWatermarkWarning == false)
			{
				ShowWatermarkWarningDialog();
				m_HasShownWatermarkWarning = true;
			}

			// Each switcher_config gets its first watermark element updated, or gets a new one if
			// it has none.
			foreach (XElement switcher_config in m_Launcher.Descendants("switcher_config"))
			{
				if (switcher_config.Descendants("watermark").Count() > 0)
					switcher_config.Descendants("watermark").First().SetAttributeValue("num", num);
				else
				{
					XElement w = new XElement("watermark");
					w.SetAttributeValue("num", num);
					switcher_config.Add(w);
				}
			}
		}

		private bool ShowWatermarkWarningDialog()
		{
			string message = LocalizedString.GetStringResource("AWatermarkWillBeDisplayedOnOutputPeriodOnceYourProductHasBeenRegisteredThisWillBePermanentlyRemovedPeriod");

			// The dialog result is returned, but FixWatermarkSetting ignores it.
			return DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Warning", message), null).DialogResult.Value;
		}
		#endregion
		//***********************************************************
		#region launcher
		private XElement RetrieveLauncherXML()
		{
			return RetrieveLauncherXML(false);
		}

		private XElement RetrieveLauncherXML(bool reload)
		{            
			// The parsed launcher is cached in m_Launcher, and the resource is only parsed again
			// when nothing is cached or reload is requested.
			if (m_Launcher == null || reload)
			{
				StreamReader reader = new StreamReader(
					Application.GetResourceStream(new Uri(System.IO.Path.Combine("pack://application:,,,/Framework.UI.Admin;component/", m_ProductConfig.LauncherScriptPath))).Stream);

				XElement launcher = XElement.Parse(reader.ReadToEnd());

				SecureSettings securesettings = new SecureSettings
				{
					NetworkSettings = new NetworkSettings()
					{
						EnableInsecureNetworking = true
					}
				};

				// The insecure-networking settings are appended to the first
				// product/message/config under the root before the product is selected.
				XElement secForChromeCEF = launcher.XPathSelectElement("./product/message/config");
				XElement settingToAdd = XElement.Parse(XmlUtil<SecureSettings>.Serialize(securesettings, new[] { typeof(SecureSettings) }));
				secForChromeCEF.Add(settingToAdd);

				try
				{
					// m_Launcher is cleared first, so the checks below can tell whether a matching
					// product was copied.
					m_Launcher = null;

					bool found = false;
					//iterate products
					if (launcher.Name == "products")
					{
						foreach (XElement products in launcher.Elements())
						{
							if (found)
								break;
							//select our product
							if (products.Name == "product" && products.Attribute("name").Value == m_ProductConfig.Name)
							{
								XElement version = products.Element("version");

								//iterate versions
								if (version != null && ThreePlayBaseConfig != null)
								{
									XElement check =version.Descendants("product").First();

									if (ThreePlayBaseConfig.UsingMatroxSdiCard)
									{
										if (check != null && 
											check.Attribute("name") != null && 
											check.Attribute("name").Value == ThreePlayBaseConfig.Name && 
											check.Attribute("num_inputs") != null && 
											int.Parse(check.Attribute("num_inputs").Value) == ThreePlayBaseConfig.NumInputs)
										{
											found = true;
										}
									}
									else
									{
										found = true;
									}

								}

								if (found)
								{
									m_Launcher = new XElement("product");

									//get decorations
									if (products.Attribute("dwm") != null && !string.IsNullOrEmpty(products.Attribute("dwm").Value))
									{
										m_Launcher.SetAttributeValue("dwm", products.Attribute("dwm").Value);

										if (products.Attribute("dwm").Value.ToLower() == "true")
											NativeMethods.DwmEnableComposition(true);
										else
											NativeMethods.DwmEnableComposition(false);
									}
									// The matching product's children are placed under a new
									// "product" root, so later lookups run on that subtree.
									m_Launcher.Add(products.Elements());

									// The last watch_folder entry with a non-empty path becomes
									// m_WatchRoot.
									foreach (XElement directory in m_Launcher.Descendants("directories").First().Descendants("dir"))
									{
										if (directory.Attribute("tag") != null && 
											directory.Attribute("tag").Value == "watch_folder" &&
											directory.Attribute("path") != null && !string.IsNullOrEmpty(directory.Attribute("path").Value))
										{
											m_WatchRoot = directory.Attribute("path").Value;
										}
									}
								}
							}
						}
					}

					// When no product matched, the whole parsed document is used as the launcher.
					if (m_Launcher == null)
					{
						m_Launcher = launcher;
					}
				}
				catch
				{
					// Returns whatever m_Launcher holds at the failure point, which is null if no
					// product was copied yet, and skips the fix-ups below.
					MessageBox.Show("Session malformed.  Please create a new session or call customer support.");
					return m_Launcher;
				}

				//close stream
				reader.Close();

				//Verbose Name Change
				FixVerboseName();

				//watermanrk fix
				FixWatermarkSetting();

				//handle drive swapping
				FixLauncherDrives();
			}

			return m_Launcher;
		}

		bool IsValidSessionName(string SessionName)
		{
			// Rejects characters that are invalid in file names, plus '&'.
			if (SessionName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0 || SessionName.Contains("&"))
			{
				DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", "Operation Could Not Be Completed, Session Name contains invalid characters."), this);
				return false;
			}

			if (SessionName.Length > MAX_SESSION_NAME_LENGTH)
			{
				DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", "Operation Could Not Be Completed, Session Name Too Long."), this);
				return false;
			}

			// Compares only with the current m_SessionName, using an exact, case-sensitive match.
			if (string.Equals(m_SessionName, SessionName))
			{
				DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", "Operation Could Not Be Completed, A Session Already Exists With that Name."), this);
				return false;
			}

			return true;
		}

		//***********************************************************
		private string RetrieveSessionsPath(bool forceReload)
		{
			// Clearing the cache makes the next call scan the launcher directories again.
			if (forceReload)
				m_SessionsPath = null;
			
			return RetrieveSessionsPath();
		}

		private string RetrieveSessionsPath()
		{
			XElement launcher = RetrieveLauncherXML();

			if (string.IsNullOrEmpty(m_SessionsPath) && launcher != null)
			{
				// Only sessions entries not marked dev_only count. Each one's folder is created if
				// needed, with errors ignored, and the last entry whose shortcut properties are
				// set becomes the cached path.
				foreach (XElement dir in launcher.Descendants("directories").First().Descendants("dir"))
				{
					if (dir.Attribute("tag") != null && dir.Attribute("tag").Value == "sessions" &&
						!string.Equals((string)dir.Attribute("dev_only"), "true", StringComparison.OrdinalIgnoreCase))
					{       
						var sessionPath = dir.Attribute("path").Value;

						try
						{
							if (Directory.Exists(sessionPath) == false)
								Directory.CreateDirectory(sessionPath);
						}
						catch { }

						if (Components.UI.Config.DirectoryProperties.SetProperties(Components.UI.Config.DirectoryProperties.ShortcutType.Session, sessionPath, ""))
						{
							m_SessionsPath = sessionPath; //<--- Save the actual path (forcePath == null)
						}						
					}
				}
			}

			// The drive letter is swapped on every call, so "D:\Sessions\" with m_SessionsDrive
			// 'E' returns "E:\Sessions\".
			if (!string.IsNullOrEmpty(m_SessionsPath))
				m_SessionsPath = m_SessionsDrive + m_SessionsPath.Substring(1);
			
			return m_SessionsPath;
		}

		private bool SessionExists(string SessionName)
		{
			if (string.IsNullOrEmpty(RetrieveSessionsPath()))
			{
				DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", "Error Creating Session.  Please check " + ProductConfigRetriever.ProductName + " installation."), this);
				return false;
			}
			// SessionExists joins the path directly to the session name, so the stored sessions
			// path must already end in a separator.
			return Directory.Exists(m_SessionsPath + SessionName + @"\");
		}

		private void DeleteSession(string sessionName)
		{
			if (!SessionExists(sessionName))
			{
				return;
			}

			// The launcher script is rebuilt before deletion, and a failure is reported as out of
			// disk space.
			if (!CreateLauncherScript())
			{
				DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", "Operation Could Not Be Completed, Out of Disk Space."), this);
				return;
			}

			// Parsing m_Launcher for the current session comes before the disk spanning checks and
			// path lookups below.
			new ConfigParser(m_ProductConfig.Name, m_SessionName, null).Parse(m_Launcher, false);			

			// The user can cancel when some spanned disks are missing. Otherwise the reachable
			// folders are deleted anyway.
			if (!m_ProductConfig.AreAllSpannedDisksMounted(m_SessionsPath, sessionName))
			{
				if (!Prompt_MissingDrives())
					return;
			}

			// Each spanning folder and each session search path is deleted recursively, and a
			// folder that fails is skipped without stopping the others.
			foreach (string fullPath in m_ProductConfig.GetDiskSpanningPaths(m_SessionsPath, sessionName))
			{
				string path = fullPath + @"\";

				try
				{
					if (System.IO.Directory.Exists(path))
						System.IO.Directory.Delete(path, true);
				}
				catch { }
			}

			foreach (string sessionPath in Components.UI.Config.DirectoryProperties.GetSessionSearchPaths(sessionName))
			{
				string fullPath = sessionPath + @"\";
				try
				{
					if (System.IO.Directory.Exists(fullPath))
						System.IO.Directory.Delete(fullPath, true);
				}
				catch { }
			}
		}
		#endregion
	}
}
