/*
 * Checks for, downloads and silently installs a streaming plugin, keeping version and install
 * state in a machine-wide registry key. One shared instance reads that key when it is created and
 * writes it back with StoreCurrentValues after each user choice or install. There are two flows.
 * In the first, GetVersionInfo fetches a three-line version text whose result raises a
 * notification, then StartPluginDownload downloads the setup file and runs it. In the second,
 * ShowDownloadPluginDialog fetches the text from a fixed address, then downloads and installs the
 * file and raises HLCDownloadComplete. Both flows share one WebClient field and one progress
 * dialog field, and each completion handler disposes and clears that client.
 */
using Components.UI.Config;
using static Components.UI.Controls.ControlsHelper;
using Components.UI.WindowedControls;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Localization;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Components.UI.StreamUpdate
{
  public class Updater : IDisposable
  {
    /// <summary>
    /// Backing field for Instance; it stays null until the first access creates the object.
    /// </summary>
    private static Updater _instance = null;
    /// <summary>
    /// Full path of the setup file the current download writes to; the completion handlers run and
    /// delete this file.
    /// </summary>
    private string pluginSetupPath = string.Empty;
    /// <summary>
    /// Key under HKEY_LOCAL_MACHINE that GetCurrentValues reads and StoreCurrentValues writes.
    /// </summary>
    private const string VERSION_REGISTRY_PATH = @"Software\ZennoNia\Version\StreamUpdate\";
    /// <summary>
    /// Raised only by HLCPluginDownloadCompleted, and only after the installer process has started
    /// and exited.
    /// </summary>
    public event EventHandler HLCDownloadComplete;
    /// <summary>
    /// Address of the three-line version text used by the ShowDownloadPluginDialog flow.
    /// </summary>
    private const string HlcPluginUrl = @"http://downloads.example/HLC7-1StreamPlugin";
    /// <summary>
    /// Address of the version text for GetVersionInfo; when it is null or empty, no request is
    /// made.
    /// </summary>
    public string PluginVersionURL { get; set; }
    public string DownloadUrl { get; set; }
    public string SetupPath { get; set; }
    /// <summary>
    /// Version parsed from the version text; the code sets it to 0 whenever the text is missing or
    /// cannot be parsed.
    /// </summary>
    public int AvailableVersion { get; set; }
    public int InstalledVersion { get; set; }
    /// <summary>
    /// Persisted as the registry value do_install: nonzero means true.
    /// </summary>
    public bool UserSelectedInstall { get; set; }

    /// <summary>
    /// Private so that instances come only from Instance. The constructor loads the stored values
    /// at once, so the properties reflect the registry from the first access.
    /// </summary>
    private Updater()
    {
      GetCurrentValues();
    }

    /// <summary>
    /// Creates the object lazily on first read and returns the same object on every later read.
    /// </summary>
    public static Updater Instance
    {
      get { return _instance ?? (_instance = new Updater()); }
    }

    /// <summary>
    /// Copies each registry value into its property only when the value exists with the expected
    /// type; otherwise the property keeps its current value.
    /// </summary>
    public void GetCurrentValues()
    {
      // Any registry failure, such as a missing permission, is swallowed and leaves every property
      // unchanged.
      try
      {
        Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(VERSION_REGISTRY_PATH);

        if (rk != null)
        {
          // A value stored as DWORD comes back as an int. The "as Int32?" cast gives null for any
          // other type, so a value of the wrong kind is skipped.
          var versionValue = rk.GetValue("installed_version") as Int32?;
          if (versionValue.HasValue)
          {
            InstalledVersion = versionValue.Value;
          }
          var availableVersionValue = rk.GetValue("available_version") as Int32?;
          if (availableVersionValue.HasValue)
          {
            AvailableVersion = availableVersionValue.Value;
          }
          var downloadUrlValue = rk.GetValue("download_url") as String;
          if (!String.IsNullOrEmpty(downloadUrlValue))
          {
            DownloadUrl = downloadUrlValue;
          }
          var setupPathValue = rk.GetValue("setup_path") as String;
          if (!String.IsNullOrEmpty(setupPathValue))
          {
            SetupPath = setupPathValue;
          }

          // Any positive stored number counts as true. For example, 1 gives true and 0 gives
          // false.
          var doInstallValue = rk.GetValue("do_install") as Int32?;
          if (doInstallValue.HasValue)
          {
            UserSelectedInstall = (doInstallValue > 0);
          }
        }
      }
      catch { }
    }

    /// <summary>
    /// Returns true only when the request has started. The result arrives later in
    /// VersionDownloadCompleted, which disposes the client.
    /// </summary>
    public bool GetVersionInfo()
    {
      bool retVal = true;
      if (!String.IsNullOrEmpty(PluginVersionURL))
      {
        try
        {
          // This reuses the single client field that the other downloads also use, so starting
          // this request replaces any client already held there.
          _pluginDownloadClient = new WebClient();
          _pluginDownloadClient.DownloadStringCompleted += VersionDownloadCompleted;
          _pluginDownloadClient.DownloadStringAsync(new Uri(PluginVersionURL));
        }
        catch
        {
          _pluginDownloadClient.Dispose();
          _pluginDownloadClient = null;
          retVal = false;
        }
      }
      else
      {
        retVal = false;
      }
      return retVal;
    }

    /// <summary>
    /// Each value is written in its own try, so one failed write does not stop the others.
    /// </summary>
    public void StoreCurrentValues()
    {
      // Opens the key writable. If the key is missing, the code tries to create it with the
      // security descriptor from the admin helper.
      Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(VERSION_REGISTRY_PATH, true);
      if (rk == null)
      {
        // We need to create it.
        try
        {
          rk = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(VERSION_REGISTRY_PATH, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree, Framework.UI.Admin.ZennoNiaRegistrySecurity.GetZennoNiaRegistrySecurity());
        }
        catch
        {
          // Someone else may have beaten us to the punch - try openning it again to see!
          try
          {
            // If creation failed, the key may now exist because another process created it, so the
            // code tries to open it again.
            rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(VERSION_REGISTRY_PATH);
          }
          catch
          {
            rk = null;
          }
        }
      }
      if (rk != null)
      {
        try
        {
          rk.SetValue("installed_version", InstalledVersion, Microsoft.Win32.RegistryValueKind.DWord);
        }
        catch { }
        try
        {
          rk.SetValue("available_version", AvailableVersion, Microsoft.Win32.RegistryValueKind.DWord);
        }
        catch { }
        try
        {
          rk.SetValue("download_url", DownloadUrl, Microsoft.Win32.RegistryValueKind.String);
        }
        catch { }
        try
        {
          rk.SetValue("setup_path", SetupPath, Microsoft.Win32.RegistryValueKind.String);
        }
        catch { }
        try
        {
          // UserSelectedInstall is a bool but is written with the DWord kind, so that
          // GetCurrentValues can read it back as an int.
          rk.SetValue("do_install", UserSelectedInstall, Microsoft.Win32.RegistryValueKind.DWord);
        }
        catch { }
      }
    }

    /// <summary>
    /// Asks the user to restart in order to install. The choice is persisted, and on Restart the
    /// main window is closed.
    /// </summary>
    public void ShowExitAndInstallDialog(IntPtr previewsWindow)
    {
      // A DialogModel is used here instead of a window, because a window's Owner is null at this point.
      var dialogModel = DialogModel.OpenDialog(new OkCancelDialog(LocalizedString.GetStringResource("StreamingDownloadRestartMsg"),
                                                       LocalizedString.GetStringResource("RestartSession"),
                                                       LocalizedString.GetStringResource("Restart"),
                                                       LocalizedString.GetStringResource("CancelInstallation")),
                                               null, default(ClickAwayMode), null, true, previewsWindow, true, false, false);
      // A null result, such as a dismissed dialog, counts as Cancel.
      UserSelectedInstall = dialogModel.DialogResult.HasValue && dialogModel.DialogResult.Value;
      // The choice is written before the main window closes, so do_install is already stored when
      // the window goes away.
      StoreCurrentValues();
      if (UserSelectedInstall == true)
      {
        try
        {
          // Closing can throw InvalidOperationException, for example when the window is already
          // closing; that exception is ignored.
          if(System.Windows.Application.Current?.MainWindow != null)
            System.Windows.Application.Current.MainWindow.Close();
        }
        catch (InvalidOperationException)
        {
        }

      }
    }

    /// <summary>
    /// The one WebClient shared by every request in this class. Each completion handler disposes it
    /// and sets it back to null.
    /// </summary>
    private WebClient _pluginDownloadClient;
    /// <summary>
    /// Progress dialog shown during a download. It is set to null whenever it is closed, and other
    /// methods check for null before they use it.
    /// </summary>
    CancelDialog pluginDownloadCancelDialog;

    /// <summary>
    /// Asks the user to confirm, persists the answer and, if confirmed, downloads SourceUrl to
    /// destPath and shows a progress dialog with Cancel.
    /// </summary>
    public void StartPluginDownload(string SourceUrl, string destPath)
    {
      pluginSetupPath = destPath;
      var dialog = new CancelDialog();

      dialog.Dialog_Title.Content = LocalizedString.GetStringResource("InstallPlugin");
      dialog.Dialog_Title.FontSize = 14;
      dialog.Dialog_Title.Foreground = Brushes.Orange;
      dialog.Dialog_Message.TextWrapping = TextWrapping.Wrap;
      dialog.Dialog_Message.Text = "\n\r" + LocalizedString.GetStringResource("ConfirmStreamInstallMsg");
      dialog.CancelButton.Width = 120;
      dialog.CancelButton.Content = LocalizedString.GetStringResource("CancelInstallation");
      dialog.OKButton.Content = LocalizedString.GetStringResource("Install");

      IntPtr ownerHandle = new WindowInteropHelper(Application.Current.MainWindow).Handle;
      SetWindowOwner(ownerHandle, dialog);

      // The answer is stored right away, so a declined install is also recorded in the registry.
      UserSelectedInstall = dialog.ShowDialog().Value;
      StoreCurrentValues();

      if (UserSelectedInstall == false)
      {
        return;
      }

      // Progress dialog: OK is hidden, so Cancel is the only action.
      pluginDownloadCancelDialog = new CancelDialog();

      pluginDownloadCancelDialog.Dialog_Title.Content = LocalizedString.GetStringResource("InstallingStreamingPluginTitle");
      pluginDownloadCancelDialog.Dialog_Title.FontSize = 14;
      pluginDownloadCancelDialog.Dialog_Title.Foreground = Brushes.Orange;
      pluginDownloadCancelDialog.Dialog_Message.TextWrapping = TextWrapping.NoWrap;
      pluginDownloadCancelDialog.Dialog_Message.Text = LocalizedString.GetStringResource("InstallingStreamingPluginContent");
      pluginDownloadCancelDialog.CancelButton.Content = LocalizedString.GetStringResource("Cancel");
      pluginDownloadCancelDialog.OKButton.Visibility = System.Windows.Visibility.Hidden;

      // Cancel aborts the transfer. PluginDownloadCompleted still runs, with Cancelled set, and
      // then skips the install.
      pluginDownloadCancelDialog.CancelButton.Click += delegate (object o, System.Windows.RoutedEventArgs a)
      {
        if (_pluginDownloadClient != null)
        {
          _pluginDownloadClient.CancelAsync();
        }
        pluginDownloadCancelDialog.Close();
        pluginDownloadCancelDialog = null;
      };


      // If the download cannot start, ShowPluginDownloadError closes the progress dialog and sets
      // it to null, which stops it from being shown below.
      try
      {
        _pluginDownloadClient = new WebClient();
        _pluginDownloadClient.DownloadFileCompleted += PluginDownloadCompleted;
        _pluginDownloadClient.DownloadFileAsync(new Uri(SourceUrl), destPath);
      }
      catch
      {
        // An error prevented the download from starting, show the error message.
        ShowPluginDownloadError();
      }

      // The dialog is shown only after the download has started, and only if no start error
      // cleared it.
      if (pluginDownloadCancelDialog != null)
      {
        SetWindowOwner(ownerHandle, pluginDownloadCancelDialog);
        pluginDownloadCancelDialog.Show();
      }

    }

    /// <summary>
    /// Parses the version text and updates AvailableVersion, DownloadUrl and SetupPath. It notifies
    /// the user when the version is newer than both this build and the installed version.
    /// </summary>
    private void VersionDownloadCompleted(object sender, DownloadStringCompletedEventArgs e)
    {
      // The client has done its work by this point, so it is released before the result is
      // inspected.
      _pluginDownloadClient.Dispose();
      _pluginDownloadClient = null;

      // A cancelled request changes nothing, including the stored values.
      if (!e.Cancelled)
      {
        int version = 0;
        string downloadUrl = string.Empty;
        string fileName = string.Empty;

        try
        {
          // Reading Result throws if the request failed, so both that failure and an empty text
          // set AvailableVersion to 0.
          if (String.IsNullOrEmpty(e.Result))
          {
            AvailableVersion = 0;
            return;
          }
        }
        catch
        {
          AvailableVersion = 0;
          return;
        }

        //
        // The content returned is a text file with three lines.
        // 1. The version
        // 2. The URL of the install file.
        // 3. The filename of the install file.

        //
        // Read the response, and parse it.
        using (StringReader reader = new StringReader(e.Result))
        {
          string currentLine = string.Empty;

          // Reads at most three lines and stops early at the first empty line. For example, "12",
          // a URL and "setup.exe" give version 12. A text with only two lines leaves fileName
          // empty, and the check below then rejects the result.
          for (int lineIndex = 0; lineIndex < 3; lineIndex++)
          {
            currentLine = reader.ReadLine();
            // Check if the current line is empty
            if (string.IsNullOrEmpty(currentLine))
            {
              break;
            }
            switch (lineIndex)
            {
              case 0:
                // If the line cannot be parsed, version stays 0, and the "version < 1" check below
                // rejects the result.
                int.TryParse(currentLine, out version);
                break;
              case 1:
                downloadUrl = currentLine;
                break;
              case 2:
              default:
                fileName = currentLine;
                break;
            }
          }
        }
        //
        // Did we parse all three lines without issue?
        if (version < 1 || String.IsNullOrEmpty(downloadUrl) || String.IsNullOrEmpty(fileName))
        {
          // Any missing part marks the update as unavailable. Nothing is stored in this case.
          AvailableVersion = 0;
          return;
        }
        //
        // Check the destination path to see if it is set up yet.
        if (String.IsNullOrEmpty(SetupPath) || !Directory.Exists(Path.GetDirectoryName(SetupPath)))
        {
          // We need to make the temporary directory and file name!!!
          string tempDir = Path.GetTempFileName();
          // GetTempFileName creates an empty file with a unique name. The file is then replaced by
          // a directory with the same name, and the setup file name is placed inside that
          // directory.
          string tempFile = Path.Combine(tempDir, Path.GetFileName(fileName));

          try
          {
            // The placeholder file must be deleted first, because a directory cannot be created
            // under a path that a file occupies.
            if (File.Exists(tempDir))
            {
              File.Delete(tempDir);
            }
            Directory.CreateDirectory(tempDir);
          }
          catch
          { AvailableVersion = 0; return; }
          SetupPath = tempFile;
        }
        // The build number is read as text and parsed. If parsing fails, it stays 0, so any valid
        // version counts as newer than the build.
        string strBuildNumber = BuildNumber.GetBuildNumber().ToString();

        int buildNumber = 0;
        Int32.TryParse(strBuildNumber, out buildNumber);

        AvailableVersion = version;
        DownloadUrl = downloadUrl;

        // Both checks must pass. For example, with version 9, build 8 and installed 9, no
        // notification is shown.
        if (AvailableVersion > buildNumber
          && AvailableVersion > InstalledVersion)
        {
          NotificationSystem.Instance.AddMessage(LocalizedString.GetStringResource("ThereIsAStreamingPluginUpdate"), PriorityLevel.Plugin, false, false);
        }
        // Stores the new available version, URL and setup path even when no notification was
        // shown.
        StoreCurrentValues();
      }
    }

    /// <summary>
    /// Handles the end of the StartPluginDownload transfer. It runs the setup silently, records the
    /// installed version on success and then removes the downloaded file.
    /// </summary>
    private void PluginDownloadCompleted(object sender, AsyncCompletedEventArgs e)
    {
      _pluginDownloadClient.Dispose();
      _pluginDownloadClient = null;

      // The directory is captured first, because a successful install clears SetupPath before the
      // cleanup below.
      var setupPath = Path.GetDirectoryName(SetupPath);

      // For a failed transfer that was not cancelled, the error is shown and the partial file is
      // removed.
      if (e.Error != null && !e.Cancelled)
      {
        ShowPluginDownloadError();
        try
        {
          File.Delete(pluginSetupPath);
        }
        catch { }
        return;
      }

      // A cancelled transfer skips the install but still falls through to the file cleanup below.
      if (File.Exists(pluginSetupPath))
      {
        if (!e.Cancelled)
        {
          // Disabling Cancel keeps the user from closing the dialog while the installer is
          // running.
          if (pluginDownloadCancelDialog != null && pluginDownloadCancelDialog.CancelButton != null)
          {
            pluginDownloadCancelDialog.CancelButton.IsEnabled = false;
          }

          bool successfulInstall = false;

          try
          {
            // The installer runs silent, with switches that ask it not to close or restart running
            // applications or the machine.
            ProcessStartInfo pluginProcess = new ProcessStartInfo(pluginSetupPath, "/VERYSILENT /NOCLOSEAPPLICATIONS /NOFORCECLOSEAPPLICATIONS /NORESTARTAPPLICATIONS /NORESTART");
            Process installTask = new Process();
            installTask.StartInfo = pluginProcess;
            // WaitForExit blocks the calling thread until the setup exits. Success here means only
            // that the process started and exited.
            if (installTask.Start())
            {
              installTask.WaitForExit();
              successfulInstall = true;
            }
          }
          catch
          {
            successfulInstall = false;
          }

          if (pluginDownloadCancelDialog != null)
          {
            pluginDownloadCancelDialog.Close();
            pluginDownloadCancelDialog = null;
          }

          // Recording InstalledVersion makes the check in VersionDownloadCompleted skip this
          // version next time.
          if (successfulInstall == true)
          {
            // Set the installed version so we don't try to install this version again.
            InstalledVersion = AvailableVersion;

            // We don't need to use this again until a new version is available and we are told to do so!
            UserSelectedInstall = false;
            DownloadUrl = string.Empty;
            SetupPath = string.Empty;
            StoreCurrentValues();
          }
          else
          {
            ShowPluginFailedError();
          }
        }
        // Deletes the setup file and then its directory. Failures are ignored, for example when
        // the directory still holds other files.
        try
        {
          File.Delete(pluginSetupPath);
          Directory.Delete(setupPath);
        }
        catch { }
      }
    }

    /// <summary>
    /// Sets the window's non-public _ownerHandle field by reflection, so that a native handle
    /// becomes the owner of the dialog. A zero handle leaves the dialog without an owner.
    /// </summary>
    private void SetWindowOwner(IntPtr handle, Window window)
    {
      if (handle != IntPtr.Zero)
      {
        typeof(Window).InvokeMember("_ownerHandle", System.Reflection.BindingFlags.Instance
        | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic
        | System.Reflection.BindingFlags.SetField, null, window, new object[] { handle });

        var owner = window.Owner;
      }
    }

    /// <summary>
    /// Closes any progress dialog, then shows a modal download-failed message. The message is owned
    /// by the main window's switcher handle when the window provides one.
    /// </summary>
    private void ShowPluginDownloadError()
    {
      if (pluginDownloadCancelDialog != null)
      {
        pluginDownloadCancelDialog.Close();
        pluginDownloadCancelDialog = null;
      }
      IntPtr parentWindow = IntPtr.Zero;

      // When the main window does not implement IHasSwitcherHwnd, the handle stays zero and the
      // message has no owner.
      var windowWithHWND = Application.Current.MainWindow as IHasSwitcherHwnd;
      if (windowWithHWND != null)
      {
        parentWindow = windowWithHWND.GetSwitcherHandle();
      }

      var dialog = new OKDialog();
      dialog.Dialog_Title.Content = LocalizedString.GetStringResource("DownloadFailed");
      dialog.Dialog_Message.Text = LocalizedString.GetStringResource("PluginFailedToDownload");
      dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      SetWindowOwner(parentWindow, dialog);
      dialog.ShowDialog();
    }

    /// <summary>
    /// Same steps as ShowPluginDownloadError, with the install-failed text instead.
    /// </summary>
    private void ShowPluginFailedError()
    {
      if (pluginDownloadCancelDialog != null)
      {
        pluginDownloadCancelDialog.Close();
        pluginDownloadCancelDialog = null;
      }
      IntPtr parentWindow = IntPtr.Zero;

      var windowWithHWND = Application.Current.MainWindow as IHasSwitcherHwnd;
      if (windowWithHWND != null)
      {
        parentWindow = windowWithHWND.GetSwitcherHandle();
      }

      var dialog = new OKDialog();
      dialog.Dialog_Title.Content = LocalizedString.GetStringResource("PluginInstallationFailed");
      dialog.Dialog_Message.Text = LocalizedString.GetStringResource("PluginFailedToInstall"); ;
      dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      SetWindowOwner(parentWindow, dialog);
      dialog.ShowDialog();
    }

    /// <summary>
    /// Starts the second flow: it asks the user, then fetches the version text from HlcPluginUrl.
    /// HLCVersionDownloadCompleted continues the flow. This flow never reads or writes the
    /// registry.
    /// </summary>
    public void ShowDownloadPluginDialog()
    {
      var dialog = new CancelDialog();

      dialog.Dialog_Title.Content = LocalizedString.GetStringResource("AStreamingPluginIsRequiredTitle"); //a streaming plugin is required
      dialog.Dialog_Title.FontSize = 14;
      dialog.Dialog_Title.Foreground = Brushes.Orange;
      dialog.Dialog_Message.TextWrapping = TextWrapping.NoWrap;
      dialog.Dialog_Message.Text = LocalizedString.GetStringResource("AStreamingPluginIsRequiredBody");
      dialog.CancelButton.Content = LocalizedString.GetStringResource("Cancel");
      dialog.OKButton.Content = LocalizedString.GetStringResource("Download");

      IntPtr parentWindow = IntPtr.Zero;

      var windowWithHWND = Application.Current.MainWindow as IHasSwitcherHwnd;
      if (windowWithHWND != null)
      {
        parentWindow = windowWithHWND.GetSwitcherHandle();
      }
      SetWindowOwner(parentWindow, dialog);

      // Anything other than an explicit OK, including closing the window, ends the flow.
      if (dialog.ShowDialog() != true)
      {
        return;
      }

      pluginDownloadCancelDialog = new CancelDialog();

      pluginDownloadCancelDialog.Dialog_Title.Content = LocalizedString.GetStringResource("InstallingStreamingPluginTitle");
      pluginDownloadCancelDialog.Dialog_Title.FontSize = 14;
      pluginDownloadCancelDialog.Dialog_Title.Foreground = Brushes.Orange;
      pluginDownloadCancelDialog.Dialog_Message.TextWrapping = TextWrapping.NoWrap;
      pluginDownloadCancelDialog.Dialog_Message.Text = LocalizedString.GetStringResource("InstallingStreamingPluginContent");
      pluginDownloadCancelDialog.CancelButton.Content = LocalizedString.GetStringResource("Cancel");
      pluginDownloadCancelDialog.OKButton.Visibility = System.Windows.Visibility.Hidden;

      // Cancel aborts whichever request is running at the moment: first the version text, and
      // later the setup file.
      pluginDownloadCancelDialog.CancelButton.Click += delegate (object o, System.Windows.RoutedEventArgs a)
      {
        if (_pluginDownloadClient != null)
        {
          _pluginDownloadClient.CancelAsync();
        }
        pluginDownloadCancelDialog.Close();
        pluginDownloadCancelDialog = null;
      };


      // If the request cannot start, the error dialog closes the progress dialog and sets it to
      // null.
      try
      {
        _pluginDownloadClient = new WebClient();
        _pluginDownloadClient.DownloadStringCompleted += HLCVersionDownloadCompleted;
        _pluginDownloadClient.DownloadStringAsync(new Uri(HlcPluginUrl));
      }
      catch
      {
        // An error prevented the download from starting, show the error message.
        _pluginDownloadClient.Dispose();
        _pluginDownloadClient = null;
        ShowPluginDownloadError();
      }

      // The progress dialog stays open across both steps, the version request and the file
      // download, and the last handler closes it.
      SetWindowOwner(parentWindow, pluginDownloadCancelDialog);
      pluginDownloadCancelDialog.Show();
    }

    /// <summary>
    /// Second step of the second flow, reached from HLCVersionDownloadCompleted. It downloads the
    /// setup file into the prepared temporary directory.
    /// </summary>
    private void StartHLCPluginDownload(string SourceUrl, string destPath)
    {
      pluginSetupPath = destPath;

      try
      {
        _pluginDownloadClient = new WebClient();
        _pluginDownloadClient.DownloadFileCompleted += HLCPluginDownloadCompleted;
        _pluginDownloadClient.DownloadFileAsync(new Uri(SourceUrl), destPath);
      }
      catch
      {
        // An error prevented the download from starting, show the error message.
        ShowPluginDownloadError();
      }

    }

    /// <summary>
    /// Parses the fixed version text as VersionDownloadCompleted does. On any problem it shows the
    /// download error instead of clearing AvailableVersion, and the version number is only checked
    /// to be positive.
    /// </summary>
    private void HLCVersionDownloadCompleted(object sender, DownloadStringCompletedEventArgs e)
    {
      _pluginDownloadClient.Dispose();
      _pluginDownloadClient = null;

      if (!e.Cancelled)
      {
        int version = 0;
        string downloadUrl = string.Empty;
        string fileName = string.Empty;

        // Reading Result throws if the request failed, so a failed request shows the same error as
        // an empty text.
        try
        {
          if (String.IsNullOrEmpty(e.Result))
          {
            ShowPluginDownloadError();
            return;
          }
        }
        catch
        {
          ShowPluginDownloadError();
          return;
        }

        //
        // The content returned is a text file with three lines.
        // 1. The version
        // 2. The URL of the install file.
        // 3. The filename of the install file.

        //
        // Read the response, and parse it.
        using (StringReader reader = new StringReader(e.Result))
        {
          string currentLine = string.Empty;

          // Same three-line parse as in VersionDownloadCompleted. A blank line ends the reading
          // early, and the fields it leaves empty make the check below fail.
          for (int lineIndex = 0; lineIndex < 3; lineIndex++)
          {
            currentLine = reader.ReadLine();
            // Check if the current line is empty
            if (string.IsNullOrEmpty(currentLine))
            {
              break;
            }
            switch (lineIndex)
            {
              case 0:
                int.TryParse(currentLine, out version);
                break;
              case 1:
                downloadUrl = currentLine;
                break;
              case 2:
              default:
                fileName = currentLine;
                break;
            }
          }
        }
        //
        // Did we parse all three lines without issue?
        if (version < 1 || String.IsNullOrEmpty(downloadUrl) || String.IsNullOrEmpty(fileName))
        {
          // Closes the progress dialog and reports a failure when any of the three parts is
          // missing.
          ShowPluginDownloadError();
          return;
        }

        // We need to make the temporary directory and file name!!!
        string tempDir = Path.GetTempFileName();
        // Every time, a fresh unique directory is created from a temp-file name, and SetupPath is
        // never used here.
        string tempFile = Path.Combine(tempDir, Path.GetFileName(fileName));

        try
        {
          if (File.Exists(tempDir))
          {
            File.Delete(tempDir);
          }
          Directory.CreateDirectory(tempDir);
        }
        catch
        {
          ShowPluginDownloadError();
          return;
        }

        // Passes the parsed URL on. The progress dialog stays open until
        // HLCPluginDownloadCompleted closes it.
        StartHLCPluginDownload(downloadUrl, tempFile);
      }
    }

    /// <summary>
    /// Runs the downloaded setup silently, confirms the result to the user and raises
    /// HLCDownloadComplete. The downloaded file is removed afterwards.
    /// </summary>
    private void HLCPluginDownloadCompleted(object sender, AsyncCompletedEventArgs e)
    {
      _pluginDownloadClient.Dispose();
      _pluginDownloadClient = null;

      // For a failed transfer that was not cancelled, the error is shown and the partial file is
      // removed.
      if (e.Error != null && !e.Cancelled)
      {
        ShowPluginDownloadError();
        try
        {
          File.Delete(pluginSetupPath);
        }
        catch { }
        return;
      }

      // The loop body always ends at break, so it runs at most once. It works as an if on the file
      // existing.
      while (File.Exists(pluginSetupPath))
      {
        if (!e.Cancelled)
        {
          if (pluginDownloadCancelDialog != null && pluginDownloadCancelDialog.CancelButton != null)
          {
            pluginDownloadCancelDialog.CancelButton.IsEnabled = false;
          }

          // Success means only that the process started and WaitForExit returned.
          bool successfulInstall = false;
          try
          {
            ProcessStartInfo pluginProcess = new ProcessStartInfo(pluginSetupPath, "/VERYSILENT /NOCLOSEAPPLICATIONS /NOFORCECLOSEAPPLICATIONS /NORESTARTAPPLICATIONS /NORESTART");
            Process installTask = new Process();
            installTask.StartInfo = pluginProcess;
            if (installTask.Start())
            {
              installTask.WaitForExit();
              successfulInstall = true;
            }
          }
          catch
          {
            successfulInstall = false;
          }

          if (pluginDownloadCancelDialog != null)
          {
            pluginDownloadCancelDialog.Close();
            pluginDownloadCancelDialog = null;
          }

          // The user is told that a restart is needed before the event fires, and the dialog has
          // no owner set.
          if (successfulInstall == true)
          {
            var dialog = new OKDialog();
            dialog.Dialog_Title.Content = LocalizedString.GetStringResource("StreamingPluginInstalled");
            dialog.Dialog_Message.Text = LocalizedString.GetStringResource("StreamingPluginNeedsRestart");
            dialog.ShowDialog();

            // Fires only when at least one handler is subscribed.
            if (HLCDownloadComplete != null)
            {
              HLCDownloadComplete(this, new EventArgs());
            }
          }
          else
          {
            ShowPluginFailedError();
          }
        }

        try
        {
          File.Delete(pluginSetupPath);
        }
        catch { }
        break;
      }
    }

    #region Disposable

    /// <summary>
    /// Standard dispose pattern: the cleanup runs once, and finalization is suppressed.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Makes a second Dispose call do nothing.
    /// </summary>
    private bool _Disposed;
    protected virtual void Dispose(bool disposing)
    {
      if (!_Disposed)
      {
        // Releases any request still in flight. Its completion handler will then find the client
        // field null.
        if (disposing && _pluginDownloadClient != null)
        {
          _pluginDownloadClient.Dispose();
          _pluginDownloadClient = null;
        }
        _Disposed = true;
      }
    }

    #endregion
  }
}
