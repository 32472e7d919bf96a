/*
 * Starts a WPF control panel that locks out Windows while it runs. The static constructor sets DPI
 * awareness and forwards licensing objects to debug output. Main checks content and driver pack
 * versions in the registry, then builds App and runs it only if the constructor did not set the
 * abort flag. The constructor launches a companion executable, applies locale, styles and a splash
 * screen, resolves the product config from the registry product name, enforces a single instance
 * and locks out Windows. OnStartup then runs the license checks, builds the main window and runs
 * post-show checks. Static fields carry the config, the abort flag and the lockout result from the
 * constructor to OnStartup and App_Exit, and App_Exit undoes the lockout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.StreamUpdate;
using Components.UI.WindowedControls;
using FrameWork.Debug.CLR;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using Framework.Licensing;
using Framework.Licensing.Data;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using Microsoft.Win32;
using VizLicCntlr = Framework.UI.Admin.GalvavikLicCntlr;

namespace PrisaDex.XDControlPanel
{
	using Utilities = FrameWork.Win32Utilities.Utilities;

	public class App : Application
	{
		/// <summary>
		/// Resolved through ControlPanelUtilities.FindFilePath by LaunchKvmExe; when the file is
		/// not found, KVMLaunched ends up false.
		/// </summary>
		public const string KVM_FILENAME = "Application.Network.KVM.x64.exe";		

		/// <summary>
		/// Win32 code that GetLastWin32Error reports after CreateEvent opens an event name that
		/// already exists; CheckSingletonProcess treats it as another running instance.
		/// </summary>
		public const int ERROR_ALREADY_EXISTS = 183;
		public const int SW_RESTORE = 9;
		public const int DaysToWarnAboutSubscription = 50;
		
		/// <summary>
		/// Subscription created in the static constructor and disposed in the finalizer.
		/// </summary>
		private static ISubscription _licenseDebug;

		[DllImport("User32.dll",EntryPoint="SetForegroundWindow")]
		private static extern IntPtr SetForegroundWindow(IntPtr hWnd);

		[DllImport("User32.dll", EntryPoint = "ShowWindow")]
		private static extern IntPtr ShowWindow(IntPtr hWnd , int nCmdShow );
		
		/// <summary>
		/// Values match the digit stored in "GpuPreference=N;" registry strings; the regex in
		/// GetGpuPreference accepts only 0, 1 or 2, so its cast always lands on a defined member.
		/// </summary>
		enum DXGI_GPU_PREFERENCE
		{
			DXGI_GPU_PREFERENCE_UNSPECIFIED = 0,
			DXGI_GPU_PREFERENCE_MINIMUM_POWER = 1,
			DXGI_GPU_PREFERENCE_HIGH_PERFORMANCE = 2,
		};

		/// <summary>
		/// SetLastError must stay true, or Marshal.GetLastWin32Error would not report
		/// ERROR_ALREADY_EXISTS for CheckSingletonProcess.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "CreateEvent", SetLastError = true)]		
		private static extern IntPtr CreateEvent( IntPtr lpSecurityAttributes,bool isManualReset, bool initialState, string name );

		/// <summary>
		/// Set in the constructor just before CheckForKey, which reads it.
		/// </summary>
		public string RegistrationKey { get; set; }

		public ProductType ProductType => m_ProductType;

		/// <summary>
		/// Set in Main before CheckPackVersions runs; when false, the pack version checks are
		/// skipped.
		/// </summary>
		public static bool ProductSupportsWindowsLocking = true;
		/// <summary>
		/// Stays null until the constructor resolves it; HandleStartupAsync and StartLicenseMonitor
		/// dereference it without a check and rely on the abort flag to keep them from running
		/// without a config.
		/// </summary>
		private static ProductConfig m_ProductConfig = null;
		private static ProductType m_ProductType = ProductType.Invalid;
		/// <summary>
		/// Set by each early return in the constructor; Main then skips Run, and OnStartup shuts
		/// down with exit code 1 if it sees the flag.
		/// </summary>
		private static bool ms_AbortingStartup = false;
		/// <summary>
		/// Starts true and is cleared only when LockOutWindows(true) throws; OnStartup then shuts
		/// down, and App_Exit skips the unlock.
		/// </summary>
		private static bool ms_HasAdministratorPermissions = true;
		private static LicenseMonitor _licenseMonitor;	

		public static bool KVMLaunched { get; set; } = false;

		/// <summary>
		/// When true and the config shows a watermark for unregistered use, StartLicenseMonitor
		/// creates no monitor.
		/// </summary>
		public static bool _Force_WaterMark { get; set; } = false;

		/// <summary>
		/// Runs once before the first App instance exists. On newer Windows builds it tries
		/// per-monitor-v2 DPI awareness through a separately loaded assembly. It falls back to the
		/// standard setting when that call returns false or when loading or reflection throws.
		/// </summary>
		static App()
		{
			if (Framework.UI.UnifiedDisplayManager.DisplayManager.IsCreatorsUpdateOrLater())
			{
				try
				{
					// Reflection is used so the assembly is touched only on systems where the
					// version check passed.
					Assembly Win10UtilLoaded = System.Reflection.Assembly.LoadFrom("FrameWork.Win10Utilities.CLR.x64.dll");
					AppDomain.CurrentDomain.Load(Win10UtilLoaded.GetName());

					// use any public method to force loaded assembly to evaluate - so we don't call any inadvertent code
					if (!(bool)Win10UtilLoaded.GetType("FrameWork.Win10Utilities.DpiUtil").GetMethod("_SET_DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).Invoke(null, null))
					{
						DpiUtil._SET_DPI_AWARENESS_STD();
					}
				}
				catch
				{
					DpiUtil._SET_DPI_AWARENESS_STD();
				}
			}
			else
			{
				DpiUtil._SET_DPI_AWARENESS_STD();
			}

			// Every LicenseObject published on the licensing server is written to debug output as
			// text.
			_licenseDebug = LicensingCommunicationServer.Subscribe<LicenseObject>(obj => Utilities.FrameworkDebugOutput(obj.ToString(), "VIZ_LIC"), null);

		}

		/// <summary>
		/// The order of steps matters: styles must be merged before any window is created, the
		/// product config must exist before the splash screen and licensing subscription, and the
		/// single-instance check runs before Windows is locked. Each early return sets
		/// ms_AbortingStartup so that Main does not run the application.
		/// </summary>
		public App()
		{
			// Closing the splash screen or dialogs does not end the application; only explicit
			// Shutdown or Environment.Exit calls do.
			ShutdownMode = ShutdownMode.OnExplicitShutdown;

			// Runs before any other check, so the companion executable is launched even when
			// startup is later aborted, for example by a second instance.
			KVMLaunched = LaunchKvmExe();
			
			LocalizationStuff();

			// Default splash screen
			string splashScreenPath = "Images/GenericAppSplashScreen.bmp";
			// If deploy agent reports Verdi, use Verdi UI
			string productName = GetProductNameFromRegistry();
			// Both branches use the same palette; only the splash image differs for the matched
			// product name.
			string userPalette = "Neo";

			if (string.Equals(productName, "Verdi", StringComparison.OrdinalIgnoreCase))
			{
				splashScreenPath = "Images/VizVerdiSplashScreen.bmp";
				userPalette = "Neo";
			}

			var culture = Thread.CurrentThread.CurrentUICulture;
			var localizedSplashScreenPath = Path.Combine(Path.GetDirectoryName(splashScreenPath), Path.GetFileNameWithoutExtension(splashScreenPath)) + "." + culture.Name + Path.GetExtension(splashScreenPath);

			// Loaded into Application.Current, which at this point is the instance being
			// constructed.
			IncludeResourceDictionaries(userPalette);

			// One specific registry product value is replaced by the ProductIDManager product type
			// name, so the config lookup below uses that type name instead.
			productName = GetProductNameFromRegistry();

			 if (!string.IsNullOrEmpty(productName) && productName.Equals("TCNOW"))
			 {
				 productName = ProductIDManager.GetProductType().ToString();
			 }

			// See if we do not have a valid product name
			if (string.IsNullOrEmpty(productName))
			{
				// Startup is aborted so Main does not run the app with a null product config.
				ms_AbortingStartup = true;
				return;
			}

			// Do we have a valid configuration?
			m_ProductConfig = Framework.UI.Admin.ProductConfigRetriever.GetProductConfig(productName);

			// A config of this product type is discarded, so the null check below aborts startup
			// for it.
			if (m_ProductConfig?.ProductType == FrameWork.Versions.Base.CLR.ProductType.IxteZoLE)   // use "Clear and Simple" variant, which has no SDK or any php server support
				m_ProductConfig = null;

			if (m_ProductConfig == null)
			{
				ms_AbortingStartup = true;
				return;
			}

			SplashScreen splash = new SplashScreen((NetUtilities.ResourceExists(Assembly.GetExecutingAssembly(), localizedSplashScreenPath) ? localizedSplashScreenPath : splashScreenPath));
			Stopwatch sw = null;

			// With this licensing enabled, the splash stays up until a LicenseCheckComplete
			// message arrives and is shown for at least 2.5 seconds in total. If the check
			// finishes after 1.0 s, the handler waits a further 1.5 s; after 3 s the span is
			// negative and it closes at once.
			if (m_ProductConfig.SelrotoLicensing)
			{
				sw = new Stopwatch();

				// The handler is dispatched on this Dispatcher, so the delay and the splash close
				// run on the UI thread; sw is captured before it is started below.
				LicensingCommunicationServer.Subscribe<LicenseCheckComplete>(
					async obj =>
					{
						sw.Stop();

						var span = TimeSpan.FromSeconds(2.5) - sw.Elapsed;

						if (span.TotalMilliseconds > 0)
						{
							await Task.Delay((int)span.TotalMilliseconds);
						}

						splash?.Close(TimeSpan.Zero);
					}, Dispatcher
				);

				sw.Start();

				// Show(false) turns off WPF's automatic close once the application has loaded,
				// leaving the close to the license handler above.
				splash.Show(false);
			}
			else
			{
				// Without this licensing, WPF closes the splash automatically when the application
				// has loaded.
				splash.Show(true);
			}

			// A second instance brings every other process with the same executable name to the
			// foreground, maximizes each match's main window, then aborts its own startup.
			if (!CheckSingletonProcess())
			{
				Process[] p = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location));
				for (int i = 0; i < p.Count(); i++)
				{
					if (p[i].Id != Process.GetCurrentProcess().Id)
					{
						SetForegroundWindow(p[i].MainWindowHandle);
					}
					ShowWindow(p[i].MainWindowHandle, SW_MAXIMIZE);
				}
				ms_AbortingStartup = true;
				return;
			}

			// A debug registry value equal to one specific number makes this process launch
			// another executable through WindowsLock and abort, so the panel never locks the
			// system. Any exception here, such as a non-numeric value in Convert.ToInt32, is
			// swallowed and startup continues.
			bool adminFlag = false;
			try
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\ZennoNia\Debugging\"))
				{
					if (key != null)
					{
						object regValue = key.GetValue("AdministratorMode", null);
						if (regValue != null)
						{
							adminFlag = Convert.ToInt32(regValue) == 51083321;
						}
					}

					if (adminFlag)
					{
						WindowsLock.LaunchZennoniaIxtezoExe();
						ms_AbortingStartup = true;
						return;
					}
				}
			}
			catch
			{
			}

			// CheckForKey creates this key with the product's registry security when it is
			// missing; this must happen before the lockout below.
			RegistrationKey = @"Software\ZennoNia\ZennoNiaInstallInfo\InstallInfo\qufhh01\";
			CheckForKey();

			Registry.LocalMachine.OpenSubKey(RegistrationKey); 
			// We have a chicken and the egg problem here. This program is the program that locks out the system, so before the system has been locked out we need to try to read and create this
			// registry entry.

			try
			{
				// Throws when the process lacks the rights to lock the system; the message is
				// shown and startup continues, and OnStartup then shuts the application down.
				WindowsLock.LockOutWindows(true);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ControlsHelper.FlattenException(ex));
				ms_HasAdministratorPermissions = false;
			}

			// Attached only when startup was not aborted; App_Exit reverses the lockout applied
			// above.
			Application.Current.DispatcherUnhandledException += HandleUnhandledException;
			Application.Current.Exit += App_Exit;
		
		}

		/// <summary>
		/// Runs on the finalizer thread at a time set by the garbage collector. It disposes both
		/// license subscriptions and restores the normal Explorer priority.
		/// </summary>
		~App()
		{
			_licenseMonitor?.Dispose();
			_licenseDebug?.Dispose();
			SystemUtilities.SetExplorerPriority(ProcessPriorityClass.Normal);
		}

		/// <summary>
		/// Custom entry point. If the pack versions fail, it returns before App is constructed, so
		/// no splash, companion launch or lockout happens.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			// Exact, case-sensitive comparison against one product name; a missing registry value
			// also leaves locking supported.
			ProductSupportsWindowsLocking = GetProductNameFromRegistry() != "TCMINIS_SW";

			if (CheckPackVersions() < 0)
			{
				return;
			}

			var app = new App();

			if (!ms_AbortingStartup)
			{
				app.Run();
			}
		}

		/// <summary>
		/// async void, so exceptions after the first await surface through the catch block below.
		/// Each early return shuts down with code 1; otherwise the main window is built,
		/// initialized and shown before the modal post-show checks, which need it as their owner.
		/// </summary>
		protected override async void OnStartup(StartupEventArgs e)
		{
			try
			{
				// Together with HandleUnhandledException, every dispatcher exception is logged and
				// marked handled, so the UI keeps running.
				Application.Current.DispatcherUnhandledException += AppDispatcherUnhandledException;

				await HandleStartupAsync();

				if (ms_AbortingStartup)
				{
					Shutdown(1);
					return;
				}

				if (!ms_HasAdministratorPermissions)
				{
					if (!Debugger.IsAttached)
					{
						MessageBox.Show("Administrator privileges required to run.");
					}

					Shutdown(1);
					return;
				}

				// The user handler is initialized before MainWindow is constructed.
				UserHandler.GetUserHandler().InitUserHandler();

				var main = new MainWindow();
				MainWindow = main;

				if (!Debugger.IsAttached)
				{
					// Explorer is lowered to idle priority only when no debugger is attached;
					// App_Exit, HandleUnhandledException and the finalizer set it back to normal.
					SystemUtilities.SetExplorerPriority(ProcessPriorityClass.Idle);
				}

				main.Init();

				// TimeOfDay.Seconds is the 0–59 seconds component, so entries read like "K:
				// 12.345" and only compare within the same minute.
				Utilities.FrameworkDebugOutput("K: " + DateTime.Now.TimeOfDay.Seconds + "." + DateTime.Now.TimeOfDay.Milliseconds, "XDC");
				// for debugging purposes of calculating startup time
				main.Show();
				// Each of these checks can open a modal dialog, and they run one after another in
				// this order.
				GettingStartedCheck();
				CheckIEUpdate();				
				IssueWarningIfNoNonSystemDrives();
				MainWindow = main;
				Utilities.FrameworkDebugOutput("U: " + DateTime.Now.TimeOfDay.Seconds + "." + DateTime.Now.TimeOfDay.Milliseconds, "XDC");
				base.OnStartup(e);
				Utilities.FrameworkDebugOutput("V: " + DateTime.Now.TimeOfDay.Seconds + "." + DateTime.Now.TimeOfDay.Milliseconds, "XDC");

				// A failed license validation closes the main window and calls App_Exit directly
				// to unlock Windows and restore Explorer priority. It then shows a message on the
				// default desktop and ends the process with code 0.
				LicensingCommunicationServer.Subscribe<LicenseValidationCheckResult>(
						obj =>
						{
							if (obj.IsValid) return;

							MainWindow.Close();
							App_Exit(this, null);

							MessageBox.Show(
								"License validation failed. Make sure your license is up to date and has not expired.",
								"Licensing Error", MessageBoxButton.OK,
								MessageBoxImage.Error, MessageBoxResult.None,
								MessageBoxOptions.DefaultDesktopOnly);

							Environment.Exit(0);

						}, Dispatcher
					);

			}
			catch (Exception ex)
			{
				// Shuts down with code 1 and rethrows the original exception through the
				// dispatcher.
				Shutdown(1);
				Dispatcher.Invoke(() => { throw ex; });
			}		
		}

		/// <summary>
		/// Builds the license controller on a thread pool thread so the UI thread is not blocked. A
		/// controller that fails to initialize counts as a successful floating license check.
		/// </summary>
		private static async Task HandleStartupAsync()
		{
			// see if we have valid floating license
			var floatingVerificationSuccessful = await Task.Run(() =>
			{
				var licenseCntrl = new VizLicCntlr(m_ProductConfig.ProductType,
					m_ProductConfig.SelrotoLicensingLocalOnly, m_ProductConfig.UseSelrotoTestEnvironment,
					m_ProductConfig.IsVZTC ? ProductCategory.VZTC : ProductCategory.NotVZTC);

				if (!licenseCntrl.Initialized) return true;

				return licenseCntrl.VerifyFloatingLicense();
			});
			// end floating license

			// need to check license IO after UI's dispatcher started:

			if (m_ProductConfig.SelrotoLicensingArclessCheck)
				Application.Current.Dispatcher.Invoke(StartLicenseMonitor);
			 
		}


		private void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			e.Handled = true;
			Utilities.FrameworkDebugOutput(e.Exception.ToString(), "XDC");
		}

		/// <summary>
		/// Creates no monitor when the config turns off runtime checks, or when the watermark is
		/// forced and the config shows a watermark for unregistered use.
		/// </summary>
		private static void StartLicenseMonitor()
		{
			if (m_ProductConfig.SelrotoLicensingNoRuntimeChecks) return;

			if (_Force_WaterMark && m_ProductConfig.ShowWatermarkWhenUnregistered) return;
							
			_licenseMonitor = new LicenseMonitor(typeof(App).Assembly.FullName,		m_ProductConfig.CoreProductCodes,
					m_ProductConfig.AdditionalProductCodes, m_ProductConfig.SelrotoLicensingLocalOnly, m_ProductConfig.UseSelrotoTestEnvironment);

			// The legacy controller is always local-only, outside the test environment and not
			// VZTC, whatever the product config says.
			_licenseMonitor.VizLicCntlrForLegacy = new VizLicCntlr(m_ProductConfig.ProductType, true, false, ProductCategory.NotVZTC);
		}

		/// <summary>
		/// Skipped for one product family, matched by name or product type. If the version key is
		/// missing, the dialog is shown. If the key exists, the dialog is shown only when
		/// show_gettingstarted is an integer above 0; a missing or non-integer value suppresses it.
		/// </summary>
		private static void GettingStartedCheck()
		{
			// Only do this if we have a main window because the dialog uses the main window as its owner
			if ((Application.Current == null) || (Application.Current.MainWindow == null) || !(Application.Current.MainWindow is MainWindow))
				return;

			//No getting started document in Vectar release
			if (!ProductConfigRetriever.ProductName.ToLower().Contains(@"vectar") &&
				!(ProductConfigRetriever.GetProductConfig()?.ProductType.Equals(FrameWork.Versions.Base.CLR.ProductType.VectarLE) == true))
			{
				bool shouldCheckForGettingStartedPdf = true;

				var versionKey = Registry.LocalMachine.OpenSubKey(@"Software\ZennoNia\Version", false);

				if (versionKey != null)
				{
					try
					{
						object regValue = versionKey.GetValue("show_gettingstarted");

						if (regValue is int)
						{
							int intValue = (int)regValue;
							shouldCheckForGettingStartedPdf = (intValue > 0);
						}
						else
						{
							shouldCheckForGettingStartedPdf = false;
						}
					}
					catch
					{
						shouldCheckForGettingStartedPdf = false;
					}
				}

				if (shouldCheckForGettingStartedPdf)
				{
					try
					{
						((Application.Current.MainWindow) as MainWindow).CancelStartupEvents();
						// The flag chooses which PDF name is opened from the configuration path
						// when the dialog is accepted.
						bool IsIxtezo = !ProductConfigRetriever.ProductName.ToLower().Contains(@"verdi");
						Window gsDlg = new GettingStartedDialog(IsIxtezo);
						gsDlg.Owner = Application.Current.MainWindow;
						Framework.UI.UnifiedDisplayManager.DisplayManager.CenterWindowOnPrimaryDisplay(gsDlg);

						// The main window stays disabled while the modal dialog is open and is
						// enabled again after it closes.
						Application.Current.MainWindow.IsEnabled = false;

						if (gsDlg.ShowDialog().GetValueOrDefault())
						{
							String PdfUrl = ProductPaths.GetConfigurationPath(ProductCategory.NotVZTC, IsIxtezo) +
							                string.Format(@"\web\Documentation\{0}",
								                IsIxtezo ? "Whats New.pdf" : "Verdi Intro.pdf");
							SystemUtilities.OpenPDFWindow(PdfUrl);
						}

						Application.Current.MainWindow.IsEnabled = true;
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Acts when SystemUtilities.GetIEVersion returns 10001 or less. Hit testing on the main
		/// window is off while the warning is shown. If the user accepts, the browser opens the
		/// installer page and each of its frame windows is minimized and then maximized, which
		/// brings it to the front; the finally block turns hit testing back on.
		/// </summary>
		private static void CheckIEUpdate()
		{
			if ((Application.Current == null) || (Application.Current.MainWindow == null))
				return;

			if (SystemUtilities.GetIEVersion() <= 10001)
			{


				Application.Current.MainWindow.IsHitTestVisible = false;

				if (!DialogModel.OpenDialog(new WarningDialogModel(LocalizedString.GetStringResource(@"Update_IE_Title"),
					LocalizedString.GetStringResource(@"Update_IE_Msg"),
					" " + LocalizedString.GetStringResource(@"Update_Now") + " ", Visibility.Hidden)
				, Application.Current.MainWindow).DialogResult.Value)
				{
					Application.Current.MainWindow.IsHitTestVisible = true;
					return;
				}

				ProcessStartInfo pi = new ProcessStartInfo();
				pi.WindowStyle = ProcessWindowStyle.Normal;
				pi.FileName = @"iexplore.exe";
				pi.Arguments = @"https://support.microsoft.com/en-us/help/18520/download-internet-explorer-11-offline-installer";

				try
				{
					Process p = Process.Start(pi);
					if (p != null)
					{
						p.WaitForInputIdle();
					}

					// Short pause after the browser becomes idle, before its frame windows are
					// looked up.
					System.Threading.Thread.Sleep(100);

					IntPtr[] hWnds = WindowEnumerater.FindIEFrameWindows(p);
					foreach (IntPtr h in hWnds)
					{
						if (h != IntPtr.Zero)
						{
							ShowWindow(h, SW_MINIMIZE);
							ShowWindow(h, SW_MAXIMIZE);
						}
					}
				}
				catch
				{
					//Don't care if could not open browser;
				}
				finally
				{
					if(Application.Current != null)
						Application.Current.MainWindow.IsHitTestVisible = true;
				}
			}
		}

		/// <summary>
		/// Returns true only when the file exists and StartBreakawayProcess returns normally; an
		/// exception from it propagates out of the App constructor.
		/// </summary>
		private bool LaunchKvmExe()
		{
			string strExePath = ControlPanelUtilities.FindFilePath(KVM_FILENAME);
			if (File.Exists(strExePath))
			{
				WindowsLock.StartBreakawayProcess(strExePath, null);
			}
			else return false;

			return true;
		}

		/// <summary>
		/// Uses the registry "locale" value, or "en-US" when it is missing or empty; if the version
		/// key is missing, no locale is set.
		/// </summary>
		private void LocalizationStuff()
		{
			string regPath = @"Software\ZennoNia\Version\";

			using (var key = Registry.LocalMachine.OpenSubKey(regPath))
			{
				if (key != null)
				{
					var locale = key.GetValue("locale") as string;
					if (string.IsNullOrEmpty(locale))
						locale = "en-US";
					NetUtilities.SetApplicationLocale(locale);
				}
			}
		}


		// If we can't get a 'valid' product name from the registry, we will return an empty product name.
		public static string GetProductNameFromRegistry()
		{
			// Callers can receive an empty string (key missing or an exception) or null (value
			// missing or not a string), which is why they test with string.IsNullOrEmpty.
			string productName = string.Empty;

			try
			{
				RegistryKey versionKey = Registry.LocalMachine.OpenSubKey(@"Software\ZennoNia\Version\");
				if (versionKey != null)
				{
					productName = versionKey.GetValue("product") as string;
				}
			}
			catch
			{
				return productName;
			}

			return productName;
		}

		/// <summary>
		/// Returns 0 on success or when no check applies. It returns -1 or -2 for a missing or
		/// mismatched content pack and -3 or -4 for the driver pack; Main aborts on any negative
		/// value. Versions compare as exact strings, so "1.2" against "1.2.0" gives -2, and each
		/// check is skipped when its required value is absent.
		/// </summary>
		private static int CheckPackVersions()
		{
			if (!ProductSupportsWindowsLocking)
			{
				return 0;
			}

			if (!WindowsLock.ShouldWindowsBeLocked())
			{
				return 0;
			}

			RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\ZennoNia\Version\");
			if (key == null)
				return 0;

			string contentVersionCurrent = (string)key.GetValue("ixtezo_content_version_current");
			string contentVersionRequired = (string)key.GetValue("ixtezo_content_version_required");
			if (contentVersionRequired != null)
			{
				if (contentVersionCurrent == null)
				{
					MessageBox.Show("Content pack is not installed.\n Please install the matching content pack\n for this build and run again.");
					return -1;
				}
				if (contentVersionCurrent != contentVersionRequired)
				{
					MessageBox.Show("Incorrect content pack is installed for this product version.\n Please install the matching content pack and run again.");
					return -2;
				}
			}

			string driverVersionCurrent = (string)key.GetValue("ixtezo_driver_version_current");
			string driverVersionRequired = (string)key.GetValue("ixtezo_driver_version_required");
			if (driverVersionRequired != null)
			{
				if (driverVersionCurrent == null)
				{
					MessageBox.Show("Driver pack is not installed.\n Please install the matching driver pack\n for this build and run again.");
					return -3;
				}
				if (driverVersionCurrent != driverVersionRequired)
				{
					MessageBox.Show("Incorrect driver pack is installed for this product version.\n Please install the matching driver pack and run again.");
					return -4;
				}
			}

			return 0;
		}

		/// <summary>
		/// Scans dism feature output; when a line names one of three virtualization features, the
		/// following line is tested for "State" and "Enabled". If that next line is null at the end
		/// of the stream, Contains throws, and the catch sets probablyVirtual.
		/// </summary>
		private static bool IsRunningOnVirtualMachine(out string virtualMachine)
		{
			virtualMachine = null;
			var probablyVirtual = false;

			try
			{
				var process = new Process
				{
					StartInfo = new ProcessStartInfo
					{
						FileName = "dism.exe",
						Arguments = "/online /get-features /format:list",
						UseShellExecute = false,
						RedirectStandardOutput = true,
						CreateNoWindow = true
					}
				};

				if (process.Start())
				{	
					while (!process.StandardOutput.EndOfStream)
					{
						var line = process.StandardOutput.ReadLine();

						if (line.Contains("Microsoft-Hyper-V", StringComparison.OrdinalIgnoreCase) ||
						    line.Contains("HypervisorPlatform", StringComparison.OrdinalIgnoreCase) ||
						    line.Contains("VirtualMachinePlatform", StringComparison.OrdinalIgnoreCase)
						   )
						{
							line = process.StandardOutput.ReadLine();

							if (line.Contains("State", StringComparison.OrdinalIgnoreCase) &&
							    line.Contains("Enabled", StringComparison.OrdinalIgnoreCase)
							   )
							{
								probablyVirtual = true;
							}
						}
					}

					process.WaitForExit();
				}
			}
			catch { probablyVirtual = true; }

			// Check if we determined this is running on a virtual machine or if a given product is blacklisted (XI-21131)
			VMSoftwareType vmSoftwareType = default;
			// True only when dism found none of those features, Utilities reports a virtual
			// machine, and its software type is in the config's blacklist.
			return !probablyVirtual &&
				   Utilities.IsRunningOnVirtualMachine(ref virtualMachine, ref vmSoftwareType) &&
				   m_ProductConfig.VirtualMachineBlacklist.Contains(vmSoftwareType);
		}

		/// <summary>
		/// Logs the exception and restores Explorer priority, but leaves the Windows lockout in
		/// place and keeps the application running.
		/// </summary>
		private void HandleUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			Utilities.FrameworkDebugOutput("Unhandled Exception: " + e.Exception.ToString());
			Utilities.FrameworkDebugOutput("Stack Trace: " + e.Exception.StackTrace);
			Utilities.FrameworkDebugOutput("Message: " + e.Exception.Message);
			if (e.Exception.InnerException != null)
			{
				if (e.Exception.InnerException.Message != null)
				{
					Utilities.FrameworkDebugOutput("Inner Exception Message: " + e.Exception.InnerException.Message);
				}
			}


			SystemUtilities.SetExplorerPriority(ProcessPriorityClass.Normal);
			e.Handled = true;
		}

		/// <summary>
		/// The event handle is never closed, so the name stays registered for the life of this
		/// process; a later instance with the same executable name gets ERROR_ALREADY_EXISTS.
		/// </summary>
		private bool CheckSingletonProcess()
		{
			string eventName = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
			CreateEvent(IntPtr.Zero, true, false, eventName);

			if (Marshal.GetLastWin32Error() == ERROR_ALREADY_EXISTS)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Also called directly by the license failure handler, so it can run twice; the unlock is
		/// attempted only if the lockout in the constructor succeeded.
		/// </summary>
		public void App_Exit(object sender, System.Windows.ExitEventArgs e)
		{
			Utilities.FrameworkDebugOutput("XD Launcher exiting");
			SystemUtilities.SetExplorerPriority(ProcessPriorityClass.Normal);
			if (ms_HasAdministratorPermissions)
			{
				WindowsLock.LockOutWindows(false);
			}
		}
		
		public static void OpenMsgBox(string title, string message)
		{
			// Opened with a null owner, so the dialog is not tied to the main window.
			Framework.UI.DialogModel.OpenDialog(new MessageDialogModel(title, message), null);
		}

		/// <summary>
		/// Only the brush dictionary depends on the palette; the rest are fixed files. In WPF,
		/// dictionaries merged later take precedence in lookups, so the order here decides which
		/// definitions win.
		/// </summary>
		private static void IncludeResourceDictionaries(string userPalette)
		{
			Current.Resources.MergedDictionaries.Add(LoadComponent(new Uri($@"/Components.UI.Styles;Component/{userPalette}/Brushes-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
			Current.Resources.MergedDictionaries.Add(LoadComponent(new Uri(@"/Components.UI.Styles;Component/Onyx/Defaults-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
			Current.Resources.MergedDictionaries.Add(LoadComponent(new Uri(@"/Components.UI.Styles;Component/Onyx/Defaults-3play.xaml", UriKind.Relative)) as ResourceDictionary);
			Current.Resources.MergedDictionaries.Add(LoadComponent(new Uri(@"/Components.UI.Styles;Component/Onyx/Buttons-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
		    Current.Resources.MergedDictionaries.Add(LoadComponent(new Uri(@"/Components.UI.Styles;Component/Onyx/Buttons-3play.xaml", UriKind.Relative)) as ResourceDictionary);
		    Current.Resources.MergedDictionaries.Add(LoadComponent(new Uri(@"/Components.UI.Styles;Component/Onyx/Tabs-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
			Current.Resources.MergedDictionaries.Add(LoadComponent(new Uri(@"/Components.UI.Styles;Component/Onyx/Textboxes-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
            Current.Resources.MergedDictionaries.Add(LoadComponent(new Uri(@"/Components.UI.Styles;Component/Onyx/AnalogSwitcherButtons-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
			Current.Resources.MergedDictionaries.Add(LoadComponent(new Uri(@"/Components.UI.Styles;component/Onyx/AudioMixers-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
            Current.Resources.MergedDictionaries.Add(LoadComponent(new Uri(@"/Components.UI.Styles;component/Onyx/Ddrs-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
			Current.Resources.MergedDictionaries.Add(LoadComponent(new Uri(@"/Components.UI.Styles;component/Onyx/ScrollBars-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
            Current.Resources.MergedDictionaries.Add(LoadComponent(new Uri(@"/Components.UI.Styles;component/Onyx/Sliders-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
            Current.Resources.MergedDictionaries.Add(LoadComponent(new Uri(@"/Components.UI.Styles;component/Onyx/Menus-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
			Current.Resources.MergedDictionaries.Add(LoadComponent(new Uri(@"/Components.UI.Styles;component/Onyx/Misc-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
		    Current.Resources.MergedDictionaries.Add(LoadComponent(new Uri(@"/Components.UI.Styles;component/Onyx/Misc-3play.xaml", UriKind.Relative)) as ResourceDictionary);
            Current.Resources.MergedDictionaries.Add(LoadComponent(new Uri(@"/Components.UI.Styles;component/Onyx/TimeCode-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
        }

		/// <summary>
		/// Logs each attached display. It returns true only when a primary display exists;
		/// otherwise it shows AttachDisplayDialog if any display is a case display, and returns
		/// false either way.
		/// </summary>
		private static bool CheckForAttachedScreen()
		{
			foreach (Display display in DisplayManager.AttachedDisplays)
			{
				Utilities.FrameworkDebugOutput("Adapter Name: " + display.AdapterName + ". Display Name: " + display.DisplayName + ". # supported display modes: " + display.SupportedDisplayModes.Count(), "CASEDISP");
			}
			if (DisplayManager.PrimaryDisplay != null)
			{
				return true;
			}
			if (DisplayManager.AttachedDisplays.Any(display => display.IsCaseDisplay()))
			{
				AttachDisplayDialog dlg = new AttachDisplayDialog();

				dlg.ShowDialog();
			}
			return false;
		}

		/// <summary>
		/// Reads this executable path's per-user DirectX preference; e.g. "GpuPreference=2;" yields
		/// HIGH_PERFORMANCE, while a missing key, a missing value or no match yields UNSPECIFIED.
		/// </summary>
		private static DXGI_GPU_PREFERENCE GetGpuPreference(string appPath)
		{
			using (var key = Registry.CurrentUser.OpenSubKey(UserGpuPreferencesRegKeyStr, true))
			{
				if (key == null)
					return DXGI_GPU_PREFERENCE.DXGI_GPU_PREFERENCE_UNSPECIFIED;

				var value = key.GetValue(appPath) as string;
				if (value == null)
					return DXGI_GPU_PREFERENCE.DXGI_GPU_PREFERENCE_UNSPECIFIED;

				var match = Regex.Match(value, "GpuPreference=(0|1|2);");
				if (!match.Success)
					return DXGI_GPU_PREFERENCE.DXGI_GPU_PREFERENCE_UNSPECIFIED;

				return (DXGI_GPU_PREFERENCE)int.Parse(match.Groups[1].Value);
			}
		}

		/// <summary>
		/// Overwrites the whole value for appPath with the single "GpuPreference=N;" entry; returns
		/// false when the parent key does not exist.
		/// </summary>
		private static bool SetGpuPreference(string appPath, DXGI_GPU_PREFERENCE GpuPreference)
		{
			using (var key = Registry.CurrentUser.OpenSubKey(UserGpuPreferencesRegKeyStr, true))
			{
				if (key == null)
					return false;

				key.SetValue(appPath, $"GpuPreference={(int)GpuPreference};");
				return true;
			}
		}

		/// <summary>
		/// Joins all command-line arguments with no separator, uppercases them and searches for the
		/// product type's code as a substring. A product type with no entry makes the dictionary
		/// lookup throw KeyNotFoundException, which is caught and yields false.
		/// </summary>
		private static bool HasValidVztcCode()
		{
			string cmdLine = string.Join(string.Empty, Environment.GetCommandLineArgs()).ToUpperInvariant();

			try
			{
				var groupsOfExceptions = new Dictionary<ProductType, string>
				{
					// more than one unique VZTC code for a given ProductType:
					// keep the ProductType key and add another entry here
					{FrameWork.Versions.Base.CLR.ProductType.IxteZoVectar, @"VZTC_TCVECTAR_ENG_INTERNAL"},
					{FrameWork.Versions.Base.CLR.ProductType.IxteZoVectarLE, @"VZTC_TCVECTAR_ENG_INTERNAL"}
				};
				
				var productTypeKey = m_ProductConfig.ProductType;
				var vztcCode = groupsOfExceptions[productTypeKey].ToUpperInvariant();
				var result = cmdLine.Contains(vztcCode);

				if (result)
					FrameWork.Debug.CLR.DebugOut.FrameworkDebugOutput($@"Valid VZTC detected: {productTypeKey} : {vztcCode}", "VIZ_LIC");

				return result;
			}
			catch
			{
			}

			return false;
		}

		/// <summary>
		/// Works in a UserInfo subkey nested inside the UserInfo key under HKLM and creates either
		/// key as needed. On first use it stores NvidiaGpuCheck = 1, so the warning shows once
		/// until disabled. Any exception, such as missing rights or a non-integer value in the
		/// cast, yields false.
		/// </summary>
		private static bool showNvidiaGpuWarning()
		{
			try
			{
				RegistryKey ZennoNiaSubKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ZennoNia\UserInfo", true);
				if (ZennoNiaSubKey == null)
				{
					ZennoNiaSubKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ZennoNia\UserInfo", true);
					if (ZennoNiaSubKey == null)
					{
						return false;
					}
				}

				RegistryKey UserInfoSubKey = ZennoNiaSubKey.OpenSubKey(@"UserInfo", true);
				if (UserInfoSubKey == null)
				{
					UserInfoSubKey = ZennoNiaSubKey.CreateSubKey(@"UserInfo", true);
					if (UserInfoSubKey == null)
					{
						return false;
					}

				}

				object showVal = UserInfoSubKey.GetValue(@"NvidiaGpuCheck");
				if (showVal == null)
				{
					UserInfoSubKey.SetValue(@"NvidiaGpuCheck", 1);
					showVal = UserInfoSubKey.GetValue(@"NvidiaGpuCheck");
				}
				if (showVal != null && (int)showVal == 1)
				{
					return true;
				}
			}
			catch
			{
				return false;
			}

			return false;
		}

		/// <summary>
		/// Stores 0 in the same nested key read by showNvidiaGpuWarning; if the outer key is
		/// missing, the resulting NullReferenceException is caught and nothing is written.
		/// </summary>
		private static void disableNvidiaGpuWarning()
		{
			try
			{
				RegistryKey ZennoNiaSubKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ZennoNia\UserInfo", true);
				RegistryKey UserInfoSubKey = ZennoNiaSubKey.OpenSubKey(@"UserInfo", true);
				if (UserInfoSubKey == null)
				{
					UserInfoSubKey = ZennoNiaSubKey.CreateSubKey(@"UserInfo", true);
				}
				UserInfoSubKey.SetValue(@"NvidiaGpuCheck", 0);
			}
			catch
			{
				return;
			}

		}

		/// <summary>
		/// Creates the registration key with the product's registry security only when it is
		/// absent; failures are ignored, and the constructor continues to the lockout.
		/// </summary>
		private void CheckForKey()
		{
			try
			{
				using (var key = Registry.LocalMachine.OpenSubKey(RegistrationKey))
				{
					if (key == null)
						using (Registry.LocalMachine.CreateSubKey(RegistrationKey, RegistryKeyPermissionCheck.ReadWriteSubTree, ZennoNiaRegistrySecurity.GetZennoNiaRegistrySecurity())) { }
				}
			}
			catch { }
		}

		// show a warning if windows drives exist but all drive types are system
		private static void IssueWarningIfNoNonSystemDrives()
		{
			// Fetches the config again if it is null, and returns silently if none is found.
			if (m_ProductConfig == null)
			{
				m_ProductConfig = Framework.UI.Admin.ProductConfigRetriever.GetProductConfig();
				if (m_ProductConfig == null)
					return;
			}

			bool drivesOK = false;
			// A drive counts only when it is ready, is removable, fixed or network, and is either
			// off the system root or allowed by AllowsSessionsOnSystemDrive. With only a fixed C:
			// holding Windows and that flag false, the warning is shown.
			foreach (DriveInfo drive in DriveInfo.GetDrives())
			{
				if (drive.IsReady)
				{
					var systemDrive = new DirectoryInfo(Environment.SystemDirectory);

					// Roots are lowercased before comparing, so "C:\" and "c:\" match.
					if (drive.RootDirectory.Root.FullName.ToLower() != systemDrive.Root.FullName.ToLower() || m_ProductConfig.AllowsSessionsOnSystemDrive)
					{
						if (drive.DriveType == DriveType.Removable || drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Network)
						{
							drivesOK = true;
						}
					}
				}
			}

			if (!drivesOK)
			{
				// Boot drive is not drive type removable, fixed, or network
				Framework.UI.DialogModel.OpenDialog(new MessageDialogModel("System Information", m_ProductConfig.GenericName + " requires a writeable, non-system drive to run."), Application.Current.MainWindow);
			}
		   
		}

		/// <summary>
		/// ShowWindow command values used when raising existing instances and browser windows.
		/// </summary>
		const int SW_NORMAL = 1;
		const int SW_MAXIMIZE = 3;
		const int SW_MINIMIZE = 6;

		const int HWND_TOP = 0;
		const int HWND_BOTTOM = 1;
		const int HWND_TOPMOST = -1;
		const int HWND_NOTOPMOST = -2;
		const uint SWP_NOSIZE = 0x0001;
		const uint SWP_NOMOVE = 0x0002;

		/// <summary>
		/// Per-user DirectX GPU preference key, with one value per application path, read by
		/// GetGpuPreference and written by SetGpuPreference.
		/// </summary>
		const string UserGpuPreferencesRegKeyStr = @"Software\Microsoft\DirectX\UserGpuPreferences";
	}
}
