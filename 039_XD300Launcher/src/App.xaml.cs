/*
 * Starts a WPF launcher from a custom Main, which waits for a display, shows a splash image and
 * builds App. The App constructor merges style dictionaries, starts the KVM executable if it is
 * found, applies the registry locale and loads localized strings. If another instance is running,
 * it focuses that instance's windows instead. The static flag ms_AbortingStartup is shared by
 * Main, the constructor and OnStartup; once set, Run is skipped or the app shuts down with exit
 * code 1. OnStartup awaits HandleStartupAsync (registration, product config, GPU preference
 * checks), then shows MainWindow and starves explorer of CPU. The exit and unhandled-exception
 * handlers restore explorer's priority, and exit also releases the Windows lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Runtime.Versioning;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Components.UI.WindowedControls;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using Framework.Licensing;
using Framework.Licensing.Data;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using MIConvexHull;
using Microsoft.Win32;
using Utilities.HardwareInfo.CLR.GpuInfo;

namespace XD300_Launcher
{
  public class App : Application
  {

    // Subscription handle for debugging license messages.
    private static ISubscription _licenseDebug;
    /// <summary>
    /// The values 0, 1 and 2 match the digit stored in the DirectX GpuPreference string, and
    /// GetGpuPreference casts the parsed digit straight to this enum, so their order must not
    /// change.
    /// </summary>
    private enum DXGI_GPU_PREFERENCE {
      DXGI_GPU_PREFERENCE_UNSPECIFIED,
      DXGI_GPU_PREFERENCE_MINIMUM_POWER,
      DXGI_GPU_PREFERENCE_HIGH_PERFORMANCE
    }

    /// <summary>
    /// A per-user DirectX key whose value names are executable paths and whose data are strings
    /// such as "GpuPreference=2;".
    /// </summary>
    private const string UserGpuPreferencesRegKeyStr = "Software\\Microsoft\\DirectX\\UserGpuPreferences";

    public const string KVM_FILENAME = "Application.Network.KVM.x64.exe";
    /// <summary>
    /// The Win32 error code that CheckSingletonProcess compares with after CreateEvent, to detect a
    /// named event already created by another instance.
    /// </summary>
    public const int ERROR_ALREADY_EXISTS = 183;
    public const int SW_RESTORE = 9;

    public const int DaysToWarnAboutSubscription = 50;

    /// <summary>
    /// Looks the key up in the main window's resources rather than the application's, so MainWindow
    /// must already be set; it returns null when the key is missing or its value is not a string.
    /// </summary>
    public static string GetLocalized(string key)
    {
      var appResources = Current.MainWindow.Resources;
      return appResources[key] as string;
    }

    public static bool _Force_WaterMark = false;
    public string RegistrationKey { get; set; }
    /// <summary>
    /// Set by LaunchKvmExe; it is true only when the KVM file was found and started.
    /// </summary>
    public static bool KVMLaunched { get; set; } = false;

    /// <summary>
    /// Shown by Main, then closed by Main or OnStartup when startup aborts, or by a 3-second timer
    /// after a successful start.
    /// </summary>
    private static SplashScreen m_AppSplash = null;
    /// <summary>
    /// Filled from the product type by Registration and HandleStartupAsync;
    /// IssueWarningIfNoNonSystemDrives fetches a default config if this is still null.
    /// </summary>
    private static ProductConfig m_ProductConfig = null;
    /// <summary>
    /// Stays None unless the registration window is confirmed.
    /// </summary>
    private static FrameWork.Versions.Base.CLR.ProductType m_ProductType = ProductType.None;
    private static string m_ProductName = "";
    public string ProductName
    {
      get { return m_ProductName; }
    }
    public FrameWork.Versions.Base.CLR.ProductType ProductType
    {
      get { return m_ProductType; }
    }

    /// <summary>
    /// Runs before any App member is used, so DPI awareness is chosen before any window exists. On
    /// Creators Update or later, it loads the Win10 utility assembly from disk and calls its
    /// per-monitor-v2 setter by reflection. If that call returns false, or anything throws (a
    /// missing DLL or method, or a non-bool result), it falls back to standard awareness. It also
    /// routes every license message to debug output under the VIZ_LIC tag, and keeps the
    /// subscription handle in a static field.
    /// </summary>
    static App()
    {
      if (Framework.UI.UnifiedDisplayManager.DisplayManager.IsCreatorsUpdateOrLater())
      {
        try
        {
          var assembly = Assembly.LoadFrom(@"FrameWork.Win10Utilities.CLR.x64.dll");
          AppDomain.CurrentDomain.Load(assembly.GetName());
          bool success = (bool)assembly.GetType("FrameWork.Win10Utilities.DpiUtil").GetMethod("_SET_DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2", BindingFlags.Static | BindingFlags.Public).Invoke(null, null);
          if (!success)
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

      _licenseDebug = LicensingCommunicationServer.Subscribe<LicenseObject>(obj => FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(obj.ToString(), "VIZ_LIC"), null);
    }

    /// <summary>
    /// Sets the priority class of every process named explorer. A failure on one process (access
    /// denied, process already exited) is swallowed, so the rest are still changed. OnStartup calls
    /// this with Idle, and the exit handler, the unhandled-exception handler and the finalizer call
    /// it with Normal.
    /// </summary>
    public static void SetExplorerPriority(ProcessPriorityClass priority)
    {
      var procs = Process.GetProcessesByName("explorer");
      foreach (var proc in procs)
      {
        try
        {
          proc.PriorityClass = priority;
        }
        catch { }
      }
    }

    public App()
    {
      // With explicit shutdown, closing the registration window or a dialog before MainWindow
      // exists does not end the app; only the Shutdown calls do.
      ShutdownMode = ShutdownMode.OnExplicitShutdown;

      IncludeResourceDictionaries();
      // Runs before the singleton check, so a second instance still starts the KVM executable
      // before it aborts.
      LaunchKvmExe();
      LocalizationStuff();

			LoadRsrcStrings(Assembly.GetExecutingAssembly(), @"XD300_Launcher.Properties.Resource.resources");

			// When another instance exists, every other process with the same executable name is
			// brought to the foreground. ShowWindow with 3 is applied to each match, this process
			// included. The abort flag then makes Main skip Run.
			if (!CheckSingletonProcess())
			{
				var procs = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location));
				for (int i = 0; i < procs.Count(); i++)
				{
					if (procs[i].Id != Process.GetCurrentProcess().Id)
					{
						NativeMethods.SetForegroundWindow(procs[i].MainWindowHandle);
					}
					NativeMethods.ShowWindow(procs[i].MainWindowHandle, 3);
				}

        ms_AbortingStartup = true;
        return;
			}

      // This HKLM path is what CheckForKey creates if it is absent.
      RegistrationKey = @"Software\ZennoNia\ZennoNiaInstallInfo\InstallInfo\qufhh01\";

      CheckForKey();

      RegistryKey rkApp = Registry.LocalMachine.OpenSubKey(RegistrationKey);

      // These handlers are attached only when this process is the single instance.
      Current.DispatcherUnhandledException += HandleUnhandledException;
      Current.Exit += App_Exit;

      // The flag may already be true from WaitForMonitors in Main; the lock is taken only when
      // startup proceeds, and App_Exit releases it.
      if (!ms_AbortingStartup)
      {
        WindowsLock.LockOutWindows(true);
      }
    }

    /// <summary>
    /// If the App object is finalized, explorer goes back to normal priority.
    /// </summary>
    ~App()
    {
      SetExplorerPriority(ProcessPriorityClass.Normal);
    }

    /// <summary>
    /// Copies each entry of a .resources stream into Application.Current.Resources, replacing keys
    /// that already exist. It prefers the satellite assembly for the current UI culture. If loading
    /// that assembly throws, or it has no manifest resources, the main assembly is used. The first
    /// manifest name that starts with strmName is used, so a longer name with that prefix also
    /// matches. It returns the number of entries copied, or -1 when the assembly is null or no
    /// matching stream exists. Values that are not strings are stored as null.
    /// </summary>
    public static int LoadRsrcStrings(Assembly currAssem, string strmName)
		{
      if (currAssem == null)
			{
				return -1;
			}

			// locate the satellite assembly
			Assembly currResource;
			try
			{
				currResource = currAssem.GetSatelliteAssembly(System.Threading.Thread.CurrentThread.CurrentUICulture);
			}
			catch
			{
				currResource = currAssem;
			}

			if (currResource.GetManifestResourceNames().Length < 1)
			{
				currResource = currAssem;
			}

			string bestResource = null;
			foreach (string s in currResource.GetManifestResourceNames())
			{
				if (s.StartsWith(strmName))
				{
					bestResource = s;
					break;
				}
			}

			// load the resource strings from the stream
			var resStrmName = bestResource;
			var resStrm = resStrmName == null ? null : currResource.GetManifestResourceStream(resStrmName);
			if (resStrm == null)
			{
				return -1;
			}
			var resRdr = new System.Resources.ResourceReader(resStrm);
			var resEnum = resRdr.GetEnumerator();
			int iCount = 0;
			while (resEnum.MoveNext())
			{
				var strRsrcKey = resEnum.Key as string;
				var strObjValue = resEnum.Value as string;
				// ResourceDictionary.Add throws on a duplicate key, so the key is removed first;
				// this lets a second load overwrite the first.
				Application.Current.Resources.Remove(strRsrcKey);
				Application.Current.Resources.Add(strRsrcKey, strObjValue);
				iCount++;
      }
			resRdr.Close();
			resStrm.Close();

			return iCount;
		}

    /// <summary>
    /// WPF requires an STA thread. If WaitForMonitors fails, only the flag is set: the splash still
    /// shows and App is still constructed, with its side effects. Only Run is then skipped, and the
    /// splash is closed.
    /// </summary>
    [STAThread]
    private static void Main()
    {
      DisplayManager.Initialize(false, 0);

			if (!WaitForMonitors())
      {
        ms_AbortingStartup = true;
      }

      var registryView = Registry.LocalMachine.OpenSubKey("Software\\ZennoNia\\Version\\");
      // A REG_DWORD value boxes as int; a missing value or one of another type gives null, and
      // then the else branch is taken. Both branches choose the same image.
      var rSoft = registryView?.GetValue("is_software_only") as int?;
      var splash = string.Empty;
      if (rSoft is >0)
      {
        splash = "Images/3Play_3PV_SplashScreen.png";
      }
      else
      {
        splash = "Images/3Play_3PV_SplashScreen.png";
      }

      m_AppSplash = new SplashScreen(splash);
      // Passing false turns off auto-close, so the splash stays up until Close is called.
      m_AppSplash.Show(false);
      App app = new App();

      // Normal app launch...
      if (!ms_AbortingStartup)
      {
        app.Run();
      }
      else
      {
        m_AppSplash.Close(TimeSpan.FromMilliseconds(0));
      }
    }

    /// <summary>
    /// Because this is async void and the awaited task runs on the dispatcher, the code after the
    /// await continues on the UI thread. The abort flag is checked after the await because
    /// Registration can set it.
    /// </summary>
    protected override async void OnStartup(StartupEventArgs e)
    {
      try
      {
        await HandleStartupAsync();
        if (ms_AbortingStartup)
        {
          if (m_AppSplash != null)
          {
            m_AppSplash.Close(TimeSpan.FromMilliseconds(0));
          }
          Shutdown(1);
        }
        else
        {
          if (m_AppSplash != null)
          {
            // At background priority, the timer closes the splash about 3000 ms after it starts,
            // giving the main window time to render first.
            DispatcherTimer splashCloser = new DispatcherTimer(DispatcherPriority.Background)
            {
              Interval = TimeSpan.FromMilliseconds(3000)
            };
            splashCloser.Tick += (sndr, ee) =>
            {
              m_AppSplash.Close(TimeSpan.FromMilliseconds(0));
            };
            splashCloser.Start();
          }

          var mainWindow = new MainWindow();

          if (!Debugger.IsAttached)
          {
            // this is a hack to force explorer to be starved for CPU to prevent it from grabbing the computed keyboard hook.
            SetExplorerPriority(ProcessPriorityClass.Idle);
          }

          // MainWindow is assigned before Init and Show, so code that reads Current.MainWindow
          // (GetLocalized, dialog owners) finds it.
          MainWindow = mainWindow;
          mainWindow.Init();
          mainWindow.Show();

          // Now that the main window is visible, close any other windows.
					if (ms_splashWindows != null)
					{
						foreach (var splashWindow in ms_splashWindows)
						{
							splashWindow.Close();
						}

            ms_splashWindows.Clear();
					}

          // Runs after Show because the drive warning dialog uses Current.MainWindow as its owner.
          GettingStartedCheck(mainWindow);
          IssueWarningIfNoNonSystemDrives();

          MainWindow = mainWindow;
          base.OnStartup(e);
        }
      }
      catch (Exception ex)
      {
        // Shutdown with code 1 is requested first; the exception is then rethrown through a
        // Dispatcher.Invoke callback.
        Shutdown(1);
        Dispatcher.Invoke(() =>
        {
          throw ex;
        });
      }
    }

		/// <summary>
		/// Looks for at least one ready removable, fixed or network drive whose root differs from
		/// the system directory's root, compared case-insensitively. If the config allows sessions
		/// on the system drive, any such drive counts. Example: with only C: fixed, a system
		/// directory of C:\Windows\System32 and the allowance false, the flag stays false and the
		/// dialog opens. If no config can be obtained, it returns silently.
		/// </summary>
		private static void IssueWarningIfNoNonSystemDrives()
		{
			if (m_ProductConfig == null)
			{
				m_ProductConfig = ProductConfigRetriever.GetProductConfig();
				if (m_ProductConfig == null)
				{
					return; // ignore
				}
			}

      bool nonSystemDrives = false;
      DriveInfo[] allDrives = DriveInfo.GetDrives();

      foreach (DriveInfo d in allDrives)
      {
        if (d.IsReady == true)
        {
          DirectoryInfo info = new DirectoryInfo(Environment.SystemDirectory);

          if (d.RootDirectory.Root.FullName.ToLower() != info.Root.FullName.ToLower() || m_ProductConfig.AllowsSessionsOnSystemDrive)
          {
            if (d.DriveType == DriveType.Removable || d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Network)
            {
              nonSystemDrives = true;
            }
          }
        }
      }

      if (!nonSystemDrives)
      {
        DialogModel.OpenDialog(new MessageDialogModel("System Information", string.Format("{0} requires a writeable, non-system drive to run.", m_ProductConfig.GenericName)), Current.MainWindow);
      }
    }

    /// <summary>
    /// Returns Unspecified when the key, the value for appPath or the pattern is missing. The regex
    /// accepts only 0, 1 or 2 followed by a semicolon, so the cast always lands on a defined value;
    /// for example, "GpuPreference=2;" gives HIGH_PERFORMANCE.
    /// </summary>
    private static DXGI_GPU_PREFERENCE GetGpuPreference(string appPath)
		{
			// HKEY_CURRENT_USER\Software\Microsoft\DirectX\UserGpuPreferences
			using (RegistryKey directXKey = Registry.CurrentUser.OpenSubKey(UserGpuPreferencesRegKeyStr, true))
			{
				if (directXKey == null)
				{
					return DXGI_GPU_PREFERENCE.DXGI_GPU_PREFERENCE_UNSPECIFIED;
				}

				var appEntry = directXKey.GetValue(appPath) as string;
				if (appEntry == null)
				{
					return DXGI_GPU_PREFERENCE.DXGI_GPU_PREFERENCE_UNSPECIFIED;
				}

				var match = Regex.Match(appEntry, "GpuPreference=(0|1|2);");
				if (!match.Success)
				{
					return DXGI_GPU_PREFERENCE.DXGI_GPU_PREFERENCE_UNSPECIFIED;
				}

				return (DXGI_GPU_PREFERENCE)int.Parse(match.Groups[1].Value);
			}
		}

		/// <summary>
		/// Writes, for example, "GpuPreference=2;" for HIGH_PERFORMANCE. It returns false only when
		/// the key is absent, because the key is not created here; exceptions from SetValue
		/// propagate.
		/// </summary>
		private static bool SetGpuPreference(string appPath, DXGI_GPU_PREFERENCE GpuPreference)
		{
			// HKEY_CURRENT_USER\Software\Microsoft\DirectX\UserGpuPreferences
			using (RegistryKey directXKey = Registry.CurrentUser.OpenSubKey(UserGpuPreferencesRegKeyStr, true))
			{
				if (directXKey == null)
				{
					return false;
				}

        directXKey.SetValue(appPath, $"GpuPreference={(int)GpuPreference};");
        return true;
      }
		}

    /// <summary>
    /// Opens or creates HKLM SOFTWARE\...\UserInfo and then a nested UserInfo subkey inside it.
    /// NvidiaGpuCheck defaults to 1 when absent. It returns true only when that value reads back as
    /// int 1; any exception, such as no write access to HKLM, gives false.
    /// </summary>
    private static bool showNvidiaGpuWarning()
		{
      try
      {
        RegistryKey teklmKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ZennoNia\UserInfo", true);
        if (teklmKey == null)
        {
          teklmKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ZennoNia\UserInfo", true);
          if (teklmKey == null)
          {
            return false;
          }
        }

        var userInfoKey = teklmKey.OpenSubKey(@"UserInfo", true);
        if (userInfoKey == null)
        {
          userInfoKey = teklmKey.CreateSubKey(@"UserInfo", true);
          if (userInfoKey == null)
          {
            return false;
          }
        }

        object gpucheck = userInfoKey.GetValue("NvidiaGpuCheck");
        if (gpucheck == null)
        {
          userInfoKey.SetValue("NvidiaGpuCheck", 1);
          gpucheck = userInfoKey.GetValue("NvidiaGpuCheck");
        }

        // The int cast throws for non-DWORD data, and the catch then turns that into false.
        if ((gpucheck == null) || ((int)gpucheck != 1))
        {
          return false;
        }
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Writes 0 to NvidiaGpuCheck in the same nested key, so later calls to showNvidiaGpuWarning
    /// return false. The outer key is not created here; if it is missing, the resulting exception
    /// is swallowed and nothing is written.
    /// </summary>
    private static void disableNvidiaGpuWarning()
		{
      try
      {
        RegistryKey teklmKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ZennoNia\UserInfo", true);
        var userInfoKey = teklmKey.OpenSubKey(@"UserInfo", true);
        if (userInfoKey == null)
        {
          userInfoKey = teklmKey.CreateSubKey(@"UserInfo", true);
        }

        userInfoKey.SetValue("NvidiaGpuCheck", 0);
      }
      catch { }
    }

    /// <summary>
    /// Nothing in this method is awaited, so it runs to completion synchronously on the UI thread.
    /// </summary>
    private static async Task HandleStartupAsync()
    {
			// The product type comes from the registration window; unless the user confirms a
			// registered product there, the start stops here.
			if (!Registration())
			{
				ms_AbortingStartup = true;
				return;
			}
			m_ProductConfig = ProductConfigRetriever.GetProductConfig(m_ProductType);

            // disable the 3.1.43 warning every time 3play launches (admin request)
            DialogModel.OpenDialog(new MessageDialogModel("Application Information", "It is best to install the video driver from this computer's vendor to avoid application conflicts this may cause. NOTE: If using DualGPU, you will need to install the AMD Graphics driver and associated"+
                                                                                     " control panel as well."), Current.MainWindow);
            // Because this runs before the GPU checks below, the NvidiaVendorId warning there
            // stays off whenever this write succeeds.
            disableNvidiaGpuWarning();

      NvGpuNetEnabler.NetEnable();

      // verify if path/appID key exists and is proper, if not, set to high performance
      if (NvGpuNetEnabler.IsEnabled())
      {
        GpuInfo gi = new GpuInfo();
        // hasDedicatedGpus counts only adapters outside NvidiaVendorId that have dedicated memory.
        // The block below runs only when such an adapter and a NvidiaVendorId adapter are both
        // present.
        bool hasDedicatedGpus = gi.Adapters.Any(desc => desc.VendorId != AdapterDesc.NvidiaVendorId && desc.DedicatedVideoMemory != 0);
        bool hasNvidiaGpus = gi.Adapters.Any(desc => desc.VendorId == AdapterDesc.NvidiaVendorId);
        if (hasDedicatedGpus && hasNvidiaGpus)
        {
          var appPath = Assembly.GetExecutingAssembly().Location;
          var gpupref = GetGpuPreference(appPath);

          if (gpupref != DXGI_GPU_PREFERENCE.DXGI_GPU_PREFERENCE_HIGH_PERFORMANCE)
          {
            // NVidia adapters won't support high-performance preference, so let the user know.
            if (gi.Adapters.Any(desc => desc.VendorId == AdapterDesc.NvidiaVendorId && desc.DedicatedVideoMemory != 0))
            {
              if (showNvidiaGpuWarning())
              {
                string warningMsg = "Having an Nvidia Graphics card will limit performance capability with multiple input/output formats in a session. " +
                  "We suggest using the Intel Graphics with operating system settings.";

                // Dispatcher.Invoke marshals to the UI thread; this method already runs there, so
                // the dialog opens directly.
                Application.Current.Dispatcher.Invoke(() => OpenMsgBox("IMPORTANT NOTE", warningMsg));
              }
            }
            else
            {
              // The preference is written only when no NvidiaVendorId adapter has dedicated
              // memory; if the DirectX key is absent, the localized STR_NO_DXGI note is shown
              // instead.
              if (!SetGpuPreference(appPath, DXGI_GPU_PREFERENCE.DXGI_GPU_PREFERENCE_HIGH_PERFORMANCE))
              {
                // Couldn't set registry key. Throw up a warning message.
                Application.Current.Dispatcher.Invoke(() => OpenMsgBox("IMPORTANT NOTE", XD300_Launcher.Properties.Resource.STR_NO_DXGI));
              }
            }
          }
        }
      }
	}

	private static void OpenMsgBox(string title, string message)
	{
		// The null owner leaves the dialog without an owner window.
		DialogModel.OpenDialog(new MessageDialogModel(title, message), null);
	}

	/// <summary>
	/// Reads show_gettingstarted from the HKLM Version key, treating a missing value as 1; a value
	/// of another type makes the cast throw, which is ignored. A null window returns at once.
	/// </summary>
	private static void GettingStartedCheck(MainWindow mainWindow)
	{
		if (mainWindow == null)
		{
			return;
		}

        var licenseKey = Registry.LocalMachine;
        var key = licenseKey.OpenSubKey(@"Software\ZennoNia\Version", false);
        if (key != null)
        {
            try
            {
                var getStarted = (int)(key.GetValue("show_gettingstarted") ?? 1);
            }
            catch
            {
                // ignore
            }
        }
    }

	/// <summary>
	/// Initializes the Replay registration object, then shows the modal registration window with
	/// its mask disabled. It returns true, and updates m_ProductType, only when ShowDialog returns
	/// true. The product config is loaded either way, for None when the dialog was cancelled.
	/// </summary>
	private static bool Registration()
	{
		bool rslt = false;
		// The registration object that the window reads: the replay product's.
		FrameWork.Versions.Base.CLR.Registration.InitRegistrationObject(ProductCategory.Replay);
		using (RegistrationWindow rw = new RegistrationWindow())
		{
			rw.SetMaskEnabled(false);
			if (rw.ShowDialog().GetValueOrDefault())
			{
				rslt = true;
				m_ProductType = rw.Product;
			}

			m_ProductConfig = ProductConfigRetriever.GetProductConfig(m_ProductType);
			return rslt;
		}
	}

    /// <summary>
    /// File.Exists returns false for a null or missing path, so KVMLaunched records whether the
    /// breakaway start was attempted.
    /// </summary>
    private void LaunchKvmExe()
    {
      var filePath = ControlPanelUtilities.FindFilePath(KVM_FILENAME);
      if (File.Exists(filePath))
      {
        WindowsLock.StartBreakawayProcess(filePath, null);
        KVMLaunched = true;
      }
      else
      {
        KVMLaunched = false;
      }
    }

    /// <summary>
    /// Reads "locale" from the HKLM Version key and falls back to en-US when it is empty. If the
    /// key itself is missing, the locale is left unchanged.
    /// </summary>
    void LocalizationStuff()
    {
      var subKey = @"Software\ZennoNia\Version\";
      var rKeyXTConfig = Registry.LocalMachine.OpenSubKey(subKey);
      if (rKeyXTConfig != null)
      {
        var localeName = rKeyXTConfig.GetValue(@"locale") as string;
        if (String.IsNullOrEmpty(localeName))
        {
          localeName = "en-US";
        }
        NetUtilities.SetApplicationLocale(localeName);
      }
    }

    /// <summary>
    /// In MergedDictionaries, later dictionaries win for duplicate keys, so each product-specific
    /// file is added after its Shared counterpart in order to override it.
    /// </summary>
    private static void IncludeResourceDictionaries()
    {
      Current.Resources.MergedDictionaries.Add(LoadComponent(new Uri(@"/Components.UI.Styles;Component/Neo/Brushes-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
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
		/// Polls every 100 ms for up to 20000 ms. Example: a display appearing after 1.5 s ends the
		/// loop after 15 sleeps with timewaited at 1500, and the method returns true.
		/// </summary>
		private static bool WaitForMonitors()
		{
			// wait until at least one monitor is attached, no more than 20 seconds
			int timewaited = 0;
			while (DisplayManager.AttachedDisplays.Count() == 0 && timewaited < (20 * 1000))
			{
				System.Threading.Thread.Sleep(100);
				timewaited += 100;
			}

			if (timewaited >= (20 * 1000))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Logs every attached display. It returns true when a primary display exists; otherwise it
		/// opens AttachDisplayDialog if a case display is attached, and returns false.
		/// </summary>
		private static bool CheckForAttachedScreen()
		{
			foreach (Display display in DisplayManager.AttachedDisplays)
			{
				FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Adapter Name: " + display.AdapterName +
					". Display Name: " + display.DisplayName +
					". # supported display modes: " + display.SupportedDisplayModes.Count(), "CASEDISP");
			}

			if (DisplayManager.PrimaryDisplay != null)
			{
				return true;
			}
			else
			{
				// if there are any secondard displays which are "case displays" detected (some indication of fake display setup)
				if (DisplayManager.AttachedDisplays.Any(display => display.IsCaseDisplay()))
				{
					new AttachDisplayDialog().ShowDialog();
				}

				return false;
			}
		}

		/// <summary>
		/// Undoes the startup side effects: explorer goes back to normal priority and the Windows
		/// lock is released.
		/// </summary>
		private void App_Exit(object sender, ExitEventArgs e)
		{
			FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("XD Launcher exiting");
			SetExplorerPriority(ProcessPriorityClass.Normal);
			WindowsLock.LockOutWindows(false);
		}

		/// <summary>
		/// Logs the exception, its stack and any inner message, restores explorer's priority, and
		/// marks the exception handled so the dispatcher keeps running.
		/// </summary>
		private void HandleUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Unhandled Exception: " + e.Exception.ToString());
			FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Stack Trace: " + e.Exception.StackTrace);
			FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Message: " + e.Exception.Message);
			if (e.Exception.InnerException != null && e.Exception.InnerException.Message != null)
			{
				FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Inner Exception Message: " + e.Exception.InnerException.Message);
			}

			SetExplorerPriority(ProcessPriorityClass.Normal);

			e.Handled = true;
		}

		/// <summary>
		/// Creates a named manual-reset event using the executable name; error 183 means another
		/// process already created it. The handle is neither kept nor closed, so the event stays
		/// open until this process exits, which is what lets a later instance detect it.
		/// </summary>
		private bool CheckSingletonProcess()
		{
			string appName = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);

			NativeMethods.CreateEvent(IntPtr.Zero, true, false, appName);
			if (Marshal.GetLastWin32Error() == App.ERROR_ALREADY_EXISTS)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Creates the registration key with the product's registry security when it is missing;
		/// any failure, such as no write access to HKLM, is ignored. The empty using block only
		/// closes the new key.
		/// </summary>
		private void CheckForKey()
		{
			try
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistrationKey))
				{
					if (key == null)
					{
						using (RegistryKey newKey = Registry.LocalMachine.CreateSubKey(RegistrationKey,
							RegistryKeyPermissionCheck.ReadWriteSubTree, ZennoNiaRegistrySecurity.GetZennoNiaRegistrySecurity()))
						{
						}
					}
				}
			}
			catch
			{
				// ignore
			}
		}

    /// <summary>
    /// Set by Main, the constructor or HandleStartupAsync; read by Main and OnStartup to skip or
    /// stop startup.
    /// </summary>
    private static bool ms_AbortingStartup = false;


    /// <summary>
    /// OnStartup closes and clears these windows once the main window is visible; when the list is
    /// null, that step is skipped.
    /// </summary>
    private static List<IxtezoSplashWindow> ms_splashWindows = null;
  }
}
