namespace Modules2.Replay.WPF
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows;
	using System.Windows.Threading;
	using System.Xml.Linq;
	using Components.UI.Config;
	using Components.UI.Config.Config2;
	using Components.UI.DDR;
	using Components.UI.Macros;
	using Components.UI.FileBrowsers;
	using Components.UI.PTZ;
	using Components.UI.Publishing.Data;
	using Components.UI.Services;
	using Components.UI.WindowedControls;
	using Framework.Publishing;
	using Framework.UI;
	using Framework.UI.Graphics;
	using Framework.UI.Localization;
	using Framework.UI.Video;
	using Microsoft.Win32;
	public partial class App : Application
	{
		/// <summary>
		/// Handles all exceptions thrown by the C#.NET executable.
		/// </summary>
		public class ExceptionHandler
		{
			/// <summary>
			/// Constructor for ExceptionHandler.
			/// </summary>
			public ExceptionHandler()
			{
				this.m_cpp_exception_handler = new FrameWork.Win32Utilities.UnhandledExceptionHandler();
				AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(HandleWorkerExceptions);
				Application.Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(HandleUIExceptions);
			}

			/// <summary>
			/// Gets called when the executable catches an unhandled .NET thread exception.
			/// </summary>
			/// <param name="sender"></param>
			/// <param name="args"></param>
			private void HandleWorkerExceptions(object sender, UnhandledExceptionEventArgs args)
			{
				Exception e = (Exception)args.ExceptionObject;
				if (e != null)
				{
					FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Bad exception caught : " + e.Message + "\nStack Trace: " + e.StackTrace, "ReUI");
				}
				Process current = Process.GetCurrentProcess();
				current.Kill();
			}

			/// <summary>
			/// Gets called when the executable catches an unhandled WPF dispatcher thread exception.
			/// </summary>
			/// <param name="sender"></param>
			/// <param name="e"></param>
			private void HandleUIExceptions(object sender, DispatcherUnhandledExceptionEventArgs e)
			{
				Components.UI.Config.NotificationSystem.Instance.AddMessage(e.Exception.ToString(), PriorityLevel.Critical);
				e.Handled = true;
			}

			private FrameWork.Win32Utilities.UnhandledExceptionHandler m_cpp_exception_handler;
		}

		/// <summary>
		/// Launches the ZennoNia executable.
		/// </summary>
		[STAThread]
		public static void zennonia_launch(string param)
		{
			// make sure display manager is initialized
			DisplayManager.Initialize();

			m_StartupParams = param;
			Thread thread = null;

			try
			{
				thread = new Thread(new ThreadStart(App.AppLaunch));
				thread.SetApartmentState(ApartmentState.STA);
				thread.Name = "UI.MainThread";
				thread.Start();
			}
			catch
			{
			}

			if (thread != null)
			{
				while (thread.IsAlive)
				{
					Thread.Sleep(500);
				}
			}
		}

		/// <summary>
		/// Runs the WPF App.
		/// </summary>
		public static void AppLaunch()
		{
			App app = new App();
			app.ShutdownMode = ShutdownMode.OnExplicitShutdown;

			App.SetLocale();
			app.InitializeComponent();
			app.Run();
		}

		/// <summary>
		/// The WPF app's constructor.
		/// </summary>
		private App()
		{
			this.m_exception_handler = new ExceptionHandler();
			this.m_settings = null;
			this.m_model = null;
			this.m_controller = null;
			this.m_show = null;
			this.m_window = null;
			this.m_hw_out_config = null;
		}

		/// <summary>
		/// Gets the settings associated with the app.
		/// </summary>
		public SessionSettings Settings
		{
			get { return m_settings; }
		}

		/// <summary>
		/// Gets the model associated with the app.
		/// </summary>
		public MainModel Model
		{
			get { return m_model; }
		}

		/// <summary>
		/// Gets the controller associated with the app.
		/// </summary>
		public MainController Controller
		{
			get { return m_controller; }
		}

		/// <summary>
		/// Gets the show to open.
		/// </summary>
		public Show Show
		{
			get { return m_show; }
		}

		/// <summary>
		/// Gets the window associated with the app.
		/// </summary>
		public MainWindow Window
		{
			get { return m_window; }
		}

		/// <summary>
		/// Gets the name of the server the output proxy listens on.
		/// </summary>
		public string ProxyServerName
		{
			get { return m_svr_name_output_proxy; }
		}

		/// <summary>
		/// Gets the name of the server the file importer listens on.
		/// </summary>
		public string FileImporterServerName
		{
			get { return m_svr_name_file_importer; }
		}

		public HWOutputConfig HWOutputConfig
		{
			get { return m_hw_out_config; }
		}

		/// <summary>
		/// Strings to physical directories lookup for shares for each drive letter.
		/// </summary>
		public static Dictionary<string, string> GetShares
		{
			get { return App.ms_shares; }
		}

		/// <summary>
		/// Strings to physical directories lookup for shares for each drive letter.
		/// </summary>
		public static Dictionary<string, string> GetRecordingShares
		{
			get { return App.ms_recording_shares; }
		}

		/// <summary>
		/// Sets the UI locale, if it can find it in the registry.
		/// </summary>
		private static void SetLocale()
		{
			string inst = "Software\\ZennoNia\\Version\\";
			RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(inst);
			if (key != null)
			{
				string locale = key.GetValue("locale") as string;
				if (locale != null)
				{
					NetUtilities.SetApplicationLocale(locale);
				}
			}
		}

		private void OnStartup(object sender, StartupEventArgs e)
		{
			Thread.Sleep(2500);

			// but re-initializing here doesn't really cost us anything
			// because if it was already initialized above, this will do nothing
			DisplayManager.Initialize();

			int num_outputs = 2;
			int num_collections = App.DefaultNumCollections;
			int num_collections_on_shares = App.DefaultNumCollections;
			string playback_svr_name = "playback:command";
			string svr_name = "UI|local:command";

			// default to number of collections DefaultNumCollections, but use the registry if available.
			try
			{
				RegistryKey app_key = Registry.LocalMachine.OpenSubKey(@"Software\ZennoNia\3Play\");
				if (app_key != null)
				{
					int def = App.DefaultNumCollections;
					object o_ncl = app_key.GetValue("NCL");
					num_collections = Math.Max(def, o_ncl == null ? App.DefaultNumCollections : (int)o_ncl);

					App.MaxNumClipsLists = num_collections;
				}
			}
			catch
			{
			}

			// xml
			XElement xe = null;
			try
			{
				xe = XElement.Parse(App.m_StartupParams);
			}
			catch (System.Exception)
			{
				// 3_play.exe might send no parameters
			}

			if (xe != null)
			{
				foreach (XElement n in xe.Elements())
				{
					if (n.Name.LocalName != null)
					{
						if (n.Name.LocalName.Equals("input"))
						{
							XAttribute att_type = n.Attribute("type");
							if (att_type != null && att_type.Value != null && att_type.Value.Equals("command"))
							{
								XAttribute att_name = n.Attribute("name");
								if (att_name != null && att_name.Value != null)
								{
									svr_name = att_name.Value;
								}
							}
						}
						else if (n.Name.LocalName.Equals("settings"))
						{
							XAttribute att_no_outputs = n.Attribute("no_outputs");
							if (att_no_outputs != null && att_no_outputs.Value != null)
							{
								num_outputs = Convert.ToInt32(att_no_outputs.Value);
							}

							XAttribute att_no_inputs = n.Attribute("no_inputs");
							if (att_no_inputs != null && att_no_inputs.Value != null)
							{
								m_no_inputs = Convert.ToInt32(att_no_inputs.Value);
							}
						}
					}
				}

				// make UI
				this.m_model = new MainModel(m_no_inputs, num_outputs, num_collections, num_collections_on_shares);
				this.m_controller = new MainController(this, this.m_model, m_svr_name_output_proxy, playback_svr_name, xe);
				this.m_controller.EventConfigured += new EventHandler(Event_ControllerMainConfigured);
				this.m_controller.Init(svr_name);
			}
			else
			{
				// make UI
				this.m_model = new MainModel(m_no_inputs, num_outputs, num_collections, num_collections_on_shares);
				this.m_controller = new MainController(this, this.m_model, m_svr_name_output_proxy, playback_svr_name, null);
				this.m_controller.Init(svr_name);
				this.OpenWindow();
			}
		}

		/// <summary>
		/// Gets called when all components are successfully configured.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Event_ControllerMainConfigured(object sender, EventArgs e)
		{
			this.OpenWindow();
		}

		private void OpenWindow()
		{
			if (m_window == null)
			{
				FormatResourceStrings();
				CreateSettings();
				this.m_model.CreateSettings();

				SwitcherConfig switcher_config = m_controller.GetSwitcherConfig();
				if (switcher_config != null)
				{
					switcher_config.CreateSettings();
				}

				this.m_controller.InitExternalSourceControllers();
				AudioMixer mixer = this.m_controller.GetAudioMixer();
				if (mixer != null)
				{
					mixer.CreateSettings();
				}

				// configure drives for recorded clips
				ConfigureLauncherXmlRecordPaths(base.Properties["session_dir"] as string, base.Properties["session_name"] as string, m_model.RecordPaths);
				m_show = Show.Load((string)base.Properties["session_dir"], (string)base.Properties["session_name"]);
				if(m_show == null)
				{
					if (m_showDrives.Count > 0)
					{
						this.m_show = Show.New(base.Properties["session_dir"] as string, base.Properties["session_name"] as string,
												this.m_showDrives, this.m_model.Constants.GetConstantIntValue("#DEDICATED_THUMB_VOLUME"), m_show == null);
					}
				}
				else if(m_show.IsDebug)
				{
					if (m_showDrives.Count > 0)
					{
						this.m_show.ReconfigureShowDrives(this.m_showDrives, this.m_model.Constants.GetConstantIntValue("#DEDICATED_THUMB_VOLUME"));
					}
				}

				// enable sharing of recording paths
				if (FrameWork.Versions.CLR.Access.Setting("/features/enable_shared_playlists_to_tc").Equals("true"))
				{
					this.ShareRecordingPaths();
					this.CheckForPasswordProtectedSharing();
				}

				Framework.UI.Video.Macros.MacrosWebInterface.Initialize();

				// Initialize publishing
				this.InitializePublishing();

				m_window = new MainWindow(m_no_inputs, m_show);
				m_window.Show();

				// Set variable link handler
				if (FrameWork.Versions.CLR.Access.Setting("/features/macro_variables").Equals("true")
					&& ConfigurationManager.DatalinkHandler == null)
				{
					ConfigurationManager.DatalinkHandler = this.m_window;
				}

				// NDI GENLOCK, check if genlock and frame locked and update the timecode text color accordingly
				m_hw_out_config = new HWOutputConfig(this.m_model, "UI|hw_output:response");
				m_hw_out_config.GenlockFrameLockedChanged += OnExtGenlockFrameLockedChanged;

				// check if genlock setting config was initialized
				if (this.m_model.SwitcherInputSettings != null
					&& this.m_model.SwitcherInputSettings.SyncSetting != null)
				{
					this.m_model.SwitcherInputSettings.SyncSetting.NDIGenlockFrameLockedChanged += OnNDIGenlockFrameLockedChanged;
				}

				// switcher control
				{
					switcher_config = this.m_controller.GetSwitcherConfig();
					if (switcher_config != null)
					{
						switcher_config.Refresh();
					}
				}

				// share effects folder for animation store creator
				this.ShareEffectsFolder_ForAnimationStoreCreator();

				// change to allow making configuration requests
				m_controller.IsInitialized = true;
			}
		}

		private void InitializePublishing()
		{
			if (!ShortcutManager.IsInitialized)
			{
				ShortcutManager.Initialize();
			}

			PublishingServices.Initialize();
		}

		/// <summary>
		/// Creates global application program settings.
		/// </summary>
		private void CreateSettings()
		{
			if (m_settings == null)
			{
				string frame_rate_numerator = base.Properties["frame_rate_numerator"] as string;
				string frame_rate_denominator = base.Properties["frame_rate_denominator"] as string;
				string xres = base.Properties["xres"] as string;
				string yres = base.Properties["yres"] as string;
				string aspect = base.Properties["aspect_ratio"] as string;
				string interlaced = base.Properties["interlaced"] as string;
				string encoding_system = (base.Properties["encoding_system"] as string).ToLower();
				string timecode_offset = base.Properties["timecode_offset"] as string;
				string start_time_str = base.Properties["start_time"] as string;
				string end_time_str = base.Properties["end_time"] as string;

				TimeSpan start_time = String.IsNullOrEmpty(start_time_str) ? TimeSpan.MinValue : TimeUtilities.ConvertStringToTimeSpan(start_time_str);
				TimeSpan end_time = String.IsNullOrEmpty(end_time_str) ? TimeSpan.MinValue : TimeUtilities.ConvertStringToTimeSpan(end_time_str);

				int frame_rate_num = Convert.ToInt32(frame_rate_numerator);
				int frame_rate_den = Convert.ToInt32(frame_rate_denominator);

				double frame_rate = ((double)frame_rate_num) / ((double)frame_rate_den);
				int width = Convert.ToInt32(xres);
				int height = Convert.ToInt32(yres);
				int aspect_width = 16; int aspect_height = 9;
				if (aspect.Equals("4:3"))
				{
					aspect_width = 4; aspect_height = 3;
				}

				double aspect_ratio = ((double)aspect_width) / ((double)aspect_height);
				bool is_interlaced = interlaced.Equals("true") ? true : false;
				string sample_rate_str = base.Properties["sample_rate"] as string;
				string channels_str = base.Properties["no_channels"] as string;

				int sample_rate = Convert.ToInt32(sample_rate_str);
				int channels = Convert.ToInt32(channels_str);

				int timecode_offset_int = String.IsNullOrEmpty(timecode_offset) ? 0 : Convert.ToInt32(timecode_offset);

				bool is_pal = false;
				bool is_ntsc_i = true;
				bool is_ntsc_u = true;

				if (encoding_system == "ntsc")
				{
					is_pal = false;
					is_ntsc_i = true;
					is_ntsc_u = true;
				}
				if (encoding_system == "ntscj" ||
					encoding_system == "ntsc-j" ||
					encoding_system == "ntsc_j")
				{
					is_pal = false;
					is_ntsc_i = true;
					is_ntsc_u = false;
				}
				if (encoding_system == "pal")
				{
					is_pal = true;
					is_ntsc_i = false;
					is_ntsc_u = false;
				}

				string stills_duration_str = base.Properties["stills.duration"] as string;
				string transitions_duration_str = base.Properties["transitions.duration"] as string;

				double stills_duration = FixedConvert.ToDouble(stills_duration_str);
				double transitions_duration = FixedConvert.ToDouble(transitions_duration_str);

				SessionHandler.GetSessionHandler().InitSessionHandler(base.Properties["session_dir"] as string);

				AudioProperties.SetProperties(sample_rate, channels);
				SwitcherProperties.SetProperties(frame_rate_num, frame_rate_den, width, height,
												 is_interlaced, aspect_width, aspect_height,
												 timecode_offset_int, is_pal, is_ntsc_u, is_ntsc_i);

				// initialize settings files
				UserHandler.GetUserHandler().InitUserHandler();

				// initialize master timecode
				MasterTimecode master_timecode = MasterTimecode.CurrentMasterTimecode;
				master_timecode.Framerate = frame_rate;
				master_timecode.StartTime = start_time;
				master_timecode.EndTime = end_time;

				// look for attributes we've saved in the session handler

				SessionHandler.GetSessionHandler().SaveForExit += new EventHandler(App_SaveForExit);

				 // default transition length
				string transition_length = SessionHandler.GetSessionHandler().GetAttribute("ReplayApp_TransitionLength");
				if (!string.IsNullOrEmpty(transition_length))
				{
					transitions_duration = FixedConvert.ToDouble(transition_length);
				}
				// default still duration
				string still_duration = SessionHandler.GetSessionHandler().GetAttribute("ReplayApp_StillsLength");
				if (!string.IsNullOrEmpty(still_duration))
				{
					stills_duration = FixedConvert.ToDouble(still_duration);
				}

				// default markout preroll
				string preroll = SessionHandler.GetSessionHandler().GetAttribute("ReplayApp_MarkOutPreroll");
				if (!string.IsNullOrEmpty(preroll))
				{
					this.m_controller.MarkOutPreroll = FixedConvert.ToDouble(preroll);
				}

				// get tabs from user.config
				string autoTabs = UserHandler.GetUserHandler().GetAttribute("ReplayApp_TabsFollowOutput");
				if (!string.IsNullOrEmpty(autoTabs))
				{
					this.m_model.TabsFollowOutput = Convert.ToBoolean(autoTabs);
				}

				// from user.config
				string pad_out_enabled = UserHandler.GetUserHandler().GetAttribute("ReplayApp_OutPointPaddingEnabled");
				if (!string.IsNullOrEmpty(pad_out_enabled))
				{
					this.m_model.OutPointPaddingEnabled = Convert.ToBoolean(pad_out_enabled);
				}

				// get out padding from user.config
				string pad_out = UserHandler.GetUserHandler().GetAttribute("ReplayApp_OutPointPadding");
				if (!string.IsNullOrEmpty(pad_out))
				{
					this.m_model.OutPointPadding = FixedConvert.ToDouble(pad_out);
				}

				this.m_settings = new SessionSettings(frame_rate_num,
													  frame_rate_den,
													  width,
													  height,
													  aspect_ratio,
													  is_interlaced,
													  sample_rate,
													  channels,
													  stills_duration,
													  transitions_duration
													  );

				ConfigurationManager.Load();
			}
		}

		/// <summary>
		/// Returns a share name, given a drive letter
		/// </summary>
		/// <param name="letter"></param>
		private string MakeShareNameFromRecording(string letter)
		{
			return $"Recordings {letter}";
		}

		private void ShareRecordingPaths()
		{
			try
			{
				string link_dir = Path.GetFullPath(DirectoryProperties.GetShareDirectory(DirectoryProperties.ShortcutType.Recording_Folder)).Substring(1);
				List<string> shared_letters = new List<string>();
				foreach (List<string> group in m_model.RecordPaths)
				{
					foreach (string path in group)
					{
						if (path.Length > 2)
						{
							string letter = path.Substring(0, 1).ToUpper();
							if (!shared_letters.Contains(letter))
							{
								string fullname = Path.GetFullPath(path);
								if (fullname.IndexOf(link_dir, StringComparison.OrdinalIgnoreCase) >= 0)
								{
									SharePath(letter + link_dir, MakeShareNameFromRecording(letter), true);
								}
								else
								{
									fullname = Path.GetDirectoryName(fullname);
									if (fullname.Length > 3)
									{
										fullname = $@"{fullname}{Path.DirectorySeparatorChar}";
									}
									SharePath(fullname, MakeShareNameFromRecording(letter), true);
								}
								shared_letters.Add(letter);
							}
						}
					}
				}
			}
			catch
			{
				// we don't care if it fails
			}
		}

		/// <summary>
		/// Attempts to determine if the Guest account is enabled.
		/// If the Guest account is enabled, then we can see password-protected sources without being prompted for a password.
		/// This is a known issue and this function attempts to detect and warn the user if this is the case...
		/// Default windows setting is to have the Guest account disabled
		/// NOTE: This function will likely only work on English, for now...
		/// </summary>
		private void CheckForPasswordProtectedSharing()
		{
			bool guest_is_active = true;
			Task.Run(() =>
			{
				// check the guest account
				int line_num = 0;
				try
				{
					Process net = new Process()
					{
						StartInfo = new ProcessStartInfo
						{
							FileName = "net.exe",
							Arguments = "user Guest",
							WindowStyle = ProcessWindowStyle.Hidden,
							UseShellExecute = false,
							RedirectStandardOutput = true
						}
					};
					net.OutputDataReceived += (object sender, DataReceivedEventArgs e) =>
					{
						if (++line_num == 6)
						{
							if (!string.IsNullOrEmpty(e.Data)
								&& e.Data.EndsWith("No"))
							{
								guest_is_active = false;
							}
						}
					};
					net.Start();
					net.BeginOutputReadLine();
					net.WaitForExit();
				}
				catch
				{
					// if something goes wrong, we just won't warn the user (Not critical)
				}

				if (!guest_is_active)
				{
					NotificationSystem.Instance.AddMessage(LocalizedString.GetStringResource("PlaylistSharing_PasswordProtectedSharing"),
															PriorityLevel.Critical);
					// the user has been warned, exit early
					return;
				}

				// look for the guest account in "SeDenyNetworkLogonRight" of the exported local security policy
				// export local security policy:  secedit /export /areas USER_RIGHTS /cfg outputfilename.inf /log logfile.txt
				bool SeDenyNetworkLogonRight_has_guest = false;
				try
				{
					string out_file = Path.GetTempFileName();
					Process secedit = new Process()
					{
						StartInfo = new ProcessStartInfo
						{
							FileName = "secedit.exe",
							Arguments = $"/export /areas USER_RIGHTS /cfg {out_file} /log {out_file}.log",
							WindowStyle = ProcessWindowStyle.Hidden,
						}
					};
					secedit.Start();
					secedit.WaitForExit(2000); // 2 seconds should be plenty
					if (File.Exists(out_file))
					{
						// UTF-16 LE
						string[] lines = File.ReadAllLines(out_file, System.Text.Encoding.Unicode);
						foreach (string line in lines)
						{
							if (line.Contains("SeDenyNetworkLogonRight")
								&& line.Contains("Guest"))
							{
								SeDenyNetworkLogonRight_has_guest = true;
								break;
							}
						}

						if (SeDenyNetworkLogonRight_has_guest)
						{
							NotificationSystem.Instance.AddMessage(LocalizedString.GetStringResource("PlaylistSharing_PasswordProtectedSharing"),
																	PriorityLevel.Critical);
						}

						File.Delete(out_file);
						if (File.Exists(out_file + ".log"))
						{
							File.Delete(out_file + ".log");
						}
					}
				}
				catch
				{
					// if something goes wrong, we just won't warn the user (Not critical)
				}
			});
		}

		/// <summary>
		/// Share out main Asset folder for AS Creator
		/// </summary>
		private void ShareEffectsFolder_ForAnimationStoreCreator()
		{
			Task.Run(() =>
			{
				string share_name = "Animation Stores";
				UnshareShareNameAndWait(share_name);
				SharePath(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Animation_Effect_Stores_Folder), share_name);
			});
		}

		/// <summary>
		/// Unshared / Closes all shared folders
		/// </summary>
		public static void UnshareAll()
		{
			Task.Run(() =>
			{
				lock (App.ms_lockshares)
				{
					foreach (KeyValuePair<string, string> kvp in new Dictionary<string, string>(ms_shares))
					{
						App.UnshareShareName(kvp.Key);
					}
				}
			});
		}

		/// <summary>
		/// Shares a windows folder.
		/// </summary>
		/// <param name="Path"></param>
		/// <param name="shareName"></param>
		/// <param name="isRecordingPath"></param>
		public static void SharePath(string Path, string shareName, bool isRecordingPath = false)
		{
			Task.Run(() =>
			{
				lock (App.ms_lockshares)
				{
					string actual_share_name = System.IO.Path.GetDirectoryName(Path) ?? Path.Substring(0, 2);

					if (string.IsNullOrEmpty(Path)
						|| string.IsNullOrEmpty(shareName))
					{
						return;
					}

					if (Path.Contains('"') || shareName.Contains('"'))
					{
						return;
					}

					try
					{
						// make sure we can rebuild it if errant removed
						if (!Directory.Exists(Path))
						{
							Directory.CreateDirectory(Path);
						}
					}
					catch (Exception e)
					{
						FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"Failed to share {shareName} at {Path} due to exception: {e.Message}", "SHARE");
						return; // use old shared name (disk might have been removed)
					}

					var p = new Process()
					{
						StartInfo = new ProcessStartInfo()
						{
							UseShellExecute = false,
							CreateNoWindow = true,
							FileName = "net.exe",
							Arguments = $"share \"{shareName}\"=\"{actual_share_name}\" /Grant:Everyone,Change /unlimited"
						}
					};
					p.Start();
					p.WaitForExit(1000);

					// Grant permissions to share folder for evaluation
					var provision = new Process()
					{
						StartInfo = new ProcessStartInfo()
						{
							UseShellExecute = false,
							CreateNoWindow = true,
							FileName = "Icacls.exe",
							Arguments = $"\"{actual_share_name}\" /grant Everyone:(OI)(CI)M /inheritance:e /T /C"
						}
					};
					provision.Start();

					// keep a list of shared clip drives
					if(!isRecordingPath)
					{
						App.ms_shares.Add(shareName, actual_share_name);
					}
					else
					{
						App.ms_recording_shares.Add(shareName, actual_share_name);
					}
				}
			});
		}

		/// <summary>
		/// Closes a shared folder via the share name
		/// </summary>
		/// <param name="shareName"></param>
		public static void UnshareShareName(string shareName)
		{
			Task.Run(() => UnshareShareNameAndWait(shareName));
		}

		private static void UnshareShareNameAndWait(string shareName)
		{
			if (shareName != null && shareName.Contains('"'))
			{
				return;
			}

			Process p = new Process();
			p.StartInfo.UseShellExecute = false;
			p.StartInfo.CreateNoWindow = true;
			p.StartInfo.FileName = "net.exe";
			p.StartInfo.Arguments = $"share \"{shareName}\" /d /y";
			p.Start();
			p.WaitForExit();

			lock (App.ms_lockshares)
			{
				App.ms_shares.Remove(shareName);
			}
		}

		public static void CreateLink(string sourcePath, string destPath)
		{
			try
			{
				if (sourcePath?.Contains('"') == true || destPath?.Contains('"') == true)
				{
					return;
				}

				string cmd = "mklink /J " +
					"\"" + destPath + "\"" +
					" " +
					"\"" + sourcePath + "\"";
				ProcessStartInfo procStartInfo = new ProcessStartInfo()
				{
					RedirectStandardOutput = true,
					UseShellExecute = false,
					CreateNoWindow = true,
					Arguments = " /C " + cmd,
					FileName = "cmd.exe"
				};
				Process.Start(procStartInfo);

				// Grant permissions to share folder for evaluation
				var provision = new Process()
				{
					StartInfo = new ProcessStartInfo()
					{
						UseShellExecute = false,
						CreateNoWindow = true,
						FileName = "Icacls.exe",
						Arguments = $"\"{Path.GetDirectoryName(sourcePath)}\" /grant Everyone:(OI)(CI)M /inheritance:e /T /C"
					}
				};
				provision.Start();
			}
			catch
			{
				NotificationSystem.Instance.AddMessage("Could not Create Clips Directory Links");
			}
		}

		private void App_SaveForExit(object sender, EventArgs e)
		{
			SessionHandler.GetSessionHandler().SetAttribute("ReplayApp_TransitionLength", FixedConvert.ToString(this.m_settings.DefaultLengthTransitions), false);
			SessionHandler.GetSessionHandler().SetAttribute("ReplayApp_StillsLength", FixedConvert.ToString(this.m_settings.DefaultLengthStills), false);
			SessionHandler.GetSessionHandler().SetAttribute("ReplayApp_MarkOutPreroll", FixedConvert.ToString(this.m_controller.MarkOutPreroll), true);

			// save out padded checkbox checked state and out point padding value, into user-dependent settings
			UserHandler.GetUserHandler().SetAttribute("ReplayApp_OutPointPaddingEnabled", this.m_model.OutPointPaddingEnabled.ToString(), false);
			UserHandler.GetUserHandler().SetAttribute("ReplayApp_TabsFollowOutput", this.m_model.TabsFollowOutput.ToString(), false);
			UserHandler.GetUserHandler().SetAttribute("ReplayApp_OutPointPadding", FixedConvert.ToString(this.m_model.OutPointPadding), true);
		}

		public void FormatResourceStrings()
		{
			// Formatting to 1-based using TimeCodeInputNum to reduce confusion.
			string lineTimeCode = Resources["txt_Timecode_LTC_Line"] as string;
			if (lineTimeCode != null)
			{
				lineTimeCode = string.Format(lineTimeCode, m_model.TimeCodeInputNum + 1);
				Resources["txt_Timecode_LTC_Line"] = lineTimeCode;
			}

			string micTimeCode = Resources["txt_Timecode_LTC_Mic"] as string;
			if (micTimeCode != null)
			{
				micTimeCode = string.Format(micTimeCode, m_model.TimeCodeInputNum + 1);
				Resources["txt_Timecode_LTC_Mic"] = micTimeCode;
			}
		}

		public static string ReplacePathVars(string path, bool isDirectory)
		{
			if (path == null)
			{
				return null;
			}

			// Replace supported variables with the path at runtime instead
			// ex: "%AppDir%/Quicktime/CoreAVC/CoreAVCDecoder.ax" will became "C:/Program Files (x86)/ZennoNia/3PlayApp/Quicktime/CoreAVC/CoreAVCDecoder.ax"
			if (path.Contains("%AppDir%"))
			{
				// Replace with the full path
				path = path.Replace("%AppDir%", Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory));

				// Make sure path uses backslashes instead of forward slashes. Then, remove duplicated backslashes "\\" for the split logic
				path = path.Replace(@"/", @"\").Replace(@"\\", @"\");

				// If directory, then make sure the path ends in "\". (For user assets)
				if (isDirectory && !path.EndsWith(@"\"))
					path += @"\";
			}
			else if (path.Contains("%ProgramData%"))
			{
				// Get the short path
				string data_path = Environment.GetEnvironmentVariable("ProgramData");
				Environment.CurrentDirectory = data_path;
				string temp = data_path;
				temp = Path.Combine(temp, "ZennoNia");

				// Successfully found the path
				if (!string.IsNullOrEmpty(temp))
				{
					path = path.Replace("%ProgramData%", temp);

					// Make sure path uses backslashes instead of forward slashes. Then, remove duplicated backslashes "\\" for the split logic
					path = path.Replace(@"/", @"\").Replace(@"\\", @"\");

					// Directory should end in "\"
					if (isDirectory && !path.EndsWith(@"\"))
						path += @"\";
				}
			}

			return path;
		}

		private void ConfigureLauncherXmlRecordPaths(string sessions_path, string session_name, List<List<string>> record_paths)
		{
			try
			{
				// Convert the list of record paths to enumerable array
				List<object[]> full_list = new List<object[]>();
				for (int i = 0; i < record_paths.Count; i++)
				{
					full_list.AddRange(record_paths[i].Select(x => new object[] { x, i }));
				}

				// Group the paths into like drives and convert them to arrays for easier manipulation
				var record_group_words = full_list.GroupBy(x => ((string)x[0])[0].ToString(), x => (int)x[1]).ToArray();
				if (record_group_words != null)
				{
					foreach (var v in record_group_words)
					{
						var a = v.ToArray();
						// Put run through the array linearly and find matching pairs of numbers
						for (int j = 0; j < (a.Length + 1) / 2; j++)
						{
							var show_drive = new ShowDrive();
							// 1 based
							show_drive.m_camA = a[j * 2] + 1;
							if ((j * 2 + 1) < a.Length)
							{
								show_drive.m_camB = a[j * 2 + 1] + 1;
							}
							show_drive.m_drive_name = v.Key.ToLower() + ":\\";
							this.m_showDrives.Add(show_drive);
						}
					}
				}
			}
			catch
			{
				// we don't care if it fails--not found?
			}
		}

		/// <summary>
		/// NDI Genlock, Set texture depending on the device locked status.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnNDIGenlockFrameLockedChanged(object sender, EventArgs e)
		{
			if (m_window != null)
			{
				m_window.SetNDIGenlockTimecodeColor();
			}
		}

		/// <summary>
		/// External Genlock, Set texture depending on the device locked status.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnExtGenlockFrameLockedChanged(object sender, EventArgs e)
		{
			if (m_window != null)
			{
				m_window.SetGenlockTimecodeColor();
			}
		}

		private Int32 m_no_inputs = 3;

		private App.ExceptionHandler m_exception_handler;

		private SessionSettings m_settings;

		private MainModel m_model;
		private MainController m_controller;
		private Show m_show;
		private MainWindow m_window;
		private HWOutputConfig m_hw_out_config;

		private string m_svr_name_output_proxy = "UI|proxy:command";
		private string m_svr_name_file_importer = "playback|import:command";

		private List<ShowDrive> m_showDrives = new List<ShowDrive>();

		private static object ms_lockshares = new object();
		private static Dictionary<string, string> ms_shares = new Dictionary<string, string>();
		private static Dictionary<string, string> ms_recording_shares = new Dictionary<string, string>();

		public static int OldDefaultNumCollections = 16;
		public static int DefaultNumCollections = 10;
		public static int MaxNumClipsLists = 10;

		private static string m_StartupParams = string.Empty;
	}

	public static class AudioLevelUtils
	{
		/// <summary>
		/// If the file has been recorded, we need to look for NTK_Audio_Level alternate steam, and read it to get the database recorded level
		/// </summary>
		/// <param name="fn"></param>
		/// <returns></returns>
		private static double? LookupRecordLevel(string fn)
		{
			string stream_path = FrameWork.Win32Utilities.Utilities.GetHiddenStream(fn);
			if (String.IsNullOrEmpty(stream_path))
			{
				return null; // not recorded
			}

			float val = FrameWork.Win32Utilities.Utilities.GetRecordLevel(fn);
			if (val >= 0.0f)
			{
				return 20 * Math.Log10(val);
			}
			else
			{
				return null;
			}
		}

		public static double? GetRecordedAudioLevelFromFile(string filepath)
		{
			// Default to not recorded
			double? leveldB = null;

			if (Framework.UI.IoPathUtilities.PathIsUNC(filepath))
			{
				// on network paths the lookup runs in the background and is not waited for
				Task.Run(() =>
				{
					string streamPath = Framework.UI.AlternateStreams.GetNtkStreamPath(filepath, "NTK_Audio_Level");

					leveldB = LookupRecordLevel(streamPath);
				});
			}
			else
			{
				string streamPath = Framework.UI.AlternateStreams.GetNtkStreamPath(filepath, "NTK_Audio_Level");

				leveldB = LookupRecordLevel(streamPath);
			}

			return leveldB;
		}
	}
}
