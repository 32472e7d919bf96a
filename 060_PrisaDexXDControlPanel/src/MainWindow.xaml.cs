/*
 * Backs the control panel's main window, which sets up local drives, display DPI, KVM and feature
 * state, the VizAI add-on entry and session creation or opening before a product is launched. The
 * constructor runs first and only prepares drives, the boot timeout and the installer event, while
 * Init builds the add-on list and the XAML tree, then fills feature, KVM and menu state from a
 * background task that sends each UI change back through InvokeIfNecessary. Opening a session goes
 * through a format lookup, a launcher script, config parsing and, when IO cards are present, a
 * card-configuration step before LaunchAndGoLive or a system restart.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.IO;
using System.Management;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Ionic.Zip;
using Microsoft.Win32;
using PrisaDex.XDControlPanel.CustomControls;
using Components.UI.Config;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;
using FrameWork.Win32Utilities;
using FrameWork.Versions.CLR;
using Framework.Licensing;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Localization;
using Framework.UI.UnifiedDisplayManager;
using System.Windows.Markup;
using System.Xaml;
using System.Security.Cryptography;
using Components.UI.VideoControls.AppDesktop;
using static Components.UI.Config.Config2.DiskManager;
using Components.UI.Macros;
using System.Windows.Resources;

using System.Windows.Interop;
using Config2 = Components.UI.Config.Config2;
using Framework.UI.Admin.SecureSettings;

namespace PrisaDex.XDControlPanel
{
    public partial class MainWindow : Window, INotifyPropertyChanged, ICancelsStartupEvents
    {
        /// <summary>
        /// Its InstallationFinished event is wired in the constructor to
        /// VizAIPluginInstallationFinished.
        /// </summary>
        VizAIPluginsInstaller m_vizAIPluginInstaller = new VizAIPluginsInstaller();

        #region Publics

        private ObservableCollection<SessionPreset> m_SessionPresets = new ObservableCollection<SessionPreset>();

        private string m_launcherPath = "";
        private string m_SessionsPath = "";
        private string m_SessionName = "";
        private List<string> m_ValidProducts = new List<string>();
        private string m_WatchRoot = "";
        /// <summary>
        /// Starts at -1 before any scroll offset is set.
        /// </summary>
        private int m_AutoLaunchScrollOffsetItems = -1;
        /// <summary>
        /// Both drive letters default to 'D' but are always overwritten in the constructor by the
        /// first listed local drive that is not C.
        /// </summary>
        private char m_MediaDrive = 'D';
        private char m_SessionsDrive = 'D';

        /// <summary>
        /// Loaded once when the window is built, and used as a substring to find the VizAI entry in
        /// AddOnsList by name.
        /// </summary>
        string m_vizAI = LocalizedString.GetStringResource("VizAI");
        string m_vizAICDNMsg = LocalizedString.GetStringResource("VizAICDNNotRetrieved");
        string m_vizAIDownloadingMsg = LocalizedString.GetStringResource("VizAIDownloading");
        string m_vizAIInstallingMsg = LocalizedString.GetStringResource("VizAIInstalling");
        string m_vizAICurrentVersionMsg = LocalizedString.GetStringResource("VizAICurrentVersion");
        string m_vizAICurrentVersionCDNMsg = LocalizedString.GetStringResource("VizAICurrentVersionCDNNotRetrieved");

        private bool m_AutoOpenOnStartup = true;
        private object m_AppProcessLock = new object();
        private LiveTabStatus m_LiveTabStatus = LiveTabStatus.NotWaitingOnLiveTab;
        private KvmMode _kvmMode = KvmMode.Off;

        /// <summary>
        /// The installer may raise this event off the UI thread, so the timer is stopped here and
        /// all list and button changes run through Dispatcher.Invoke.
        /// </summary>
        void VizAIPluginInstallationFinished(object? sender, PluginInstallationFinishedEventArgs e)
        {
            m_vizAITimer.Stop();
            this.Dispatcher.Invoke(() =>
            {
                // The button stays enabled after a failed install so the user can retry, and is
                // disabled once the install succeeds.
                m_vizAIPluginInstallerButton.IsEnabled = e.InstallationResult != InstallationResult.Successful;
                // The corruption flag is cleared on every result and set again below only for
                // FileIsCorrupted.
                m_vizAIPluginInstaller.PluginExecutableIsCorrupted = false;

                if (e.InstallationResult == InstallationResult.Successful)
                {
                    // Only the first add-on whose name contains the VizAI text is renamed; if none
                    // matches, pos stays -1 and the list is left alone.
                    var radioAddOn = AddOnsList.Where(x => x.Name.Contains(m_vizAI)).FirstOrDefault();
                    int pos = radioAddOn != null ? AddOnsList.IndexOf(radioAddOn) : -1;
                    if (pos > -1)
                    {
                        radioAddOn.Name = string.Format(m_vizAICurrentVersionMsg, e.PluginCurrVersion);
                        // The item is removed and put back at the same index so the
                        // ObservableCollection raises change notifications and bound lists show
                        // the new name.
                        AddOnsList.RemoveAt(pos);
                        AddOnsList.Insert(pos, radioAddOn);
                    }
                }
                else
                {
                    if (e.InstallationResult == InstallationResult.FileIsCorrupted)
                        m_vizAIPluginInstaller.PluginExecutableIsCorrupted = true;

                    var radioAddOn = AddOnsList.Where(x => x.Name.Contains(m_vizAI)).FirstOrDefault();
                    int pos = radioAddOn != null ? AddOnsList.IndexOf(radioAddOn) : -1;
                    if (pos > -1)
                    {
                        // After a failed install the entry still shows the installed version when
                        // one is known, meaning not empty and not "0"; otherwise it shows the bare
                        // VizAI name.
                        radioAddOn.Name = (VizAIPluginsInstaller.PluginCurrVersion != "" && VizAIPluginsInstaller.PluginCurrVersion != "0") ? string.Format(m_vizAICurrentVersionMsg, VizAIPluginsInstaller.PluginCurrVersion) : m_vizAI;
                        AddOnsList.RemoveAt(pos);
                        AddOnsList.Insert(pos, radioAddOn);
                    }
                }

                // The step is reset whatever the result, ending the installer's current step.
                m_vizAIPluginStep = VizAIPluginStep.None;
            });
        }
        #endregion

        public MainWindow()
        {
            #region disk reporting setup
            
            // The disk manager must be set up before the drive list is built and drive letters are
            // read from it.
            Config2.DiskManager.InitDiskManager(true, 32);

            LocalDrives = new Framework.UI.Admin.DriveList(true);
            char driveLetter = 'C';
            
            // Reads drive names in order until one does not start with C. For drives C:\ and E:\
            // the loop reads C, keeps going, reads E and stops, so both session and media drive
            // become 'E'. With only C:\, or no drives at all, both stay 'C'.
            for (int i = 0; i < LocalDrives.Drives.Count && driveLetter=='C'; i++)
                driveLetter=char.ToUpper(LocalDrives.Drives[i].Name[0]);
            
            m_SessionsDrive = m_MediaDrive = driveLetter;


            // Later drive list changes are passed to Drives_CollectionChanged.
            LocalDrives.ListUpdated += Drives_CollectionChanged;


            // The constructor blocks until the boot-timeout process exits, so the window is not
            // built while that process is still running; a null process is skipped.
            Process bootConfigUpdateProcess = Framework.UI.Admin.SystemUtilities.SetBootTimeout(5);
            if (bootConfigUpdateProcess != null && !bootConfigUpdateProcess.HasExited)
                bootConfigUpdateProcess?.WaitForExit();

            RunSilentSurfaceConfig();

            #endregion

            m_vizAIPluginInstaller.InstallationFinished += VizAIPluginInstallationFinished;

        }


        /// <summary>
        /// Applies the product's default DPI only when DefaultDPI is positive and maps to a known
        /// DPI value. It returns TryAdjustDPI's result, or false when no default applies.
        /// </summary>
        private bool SetDefaultDPIForProduct()
        {
            if (m_ProductConfig.DefaultDPI > 0)
            {
                var desiredDPI = DPI.DPIFromUINT((uint)m_ProductConfig.DefaultDPI);
                if (desiredDPI != null)
                    return TryAdjustDPI(desiredDPI);
            }

            return false;
        }

        /// <summary>
        /// With a DPI given, each active display is set to it, and the first display that refuses
        /// stops the loop. With no DPI, or after a refusal, every display is set to the highest
        /// common DPI for the product's minimum resolution. Returns true when all active displays
        /// end on one DPI, which includes the case of no active displays.
        /// </summary>
        private bool TryAdjustDPI(DPI coerce = null)
        {
            bool needsSetAll = false;
            if (coerce != null)
            {
                var displays = DisplayManager.GetActiveDisplays;
                foreach (var display in displays)
                {
                    if (!display.SetDPI(coerce))
                    {
                        needsSetAll = true;
                        break;
                    }
                }
            }

            if (coerce == null || needsSetAll)
            {
                var targetDPI = DisplayManager.GetHighestCommonDPI(m_ProductConfig.MinimumResX, m_ProductConfig.MinimumResY);
                DisplayManager.GetActiveDisplays.ForEach(x => x.SetDPI(targetDPI));
            }
            return DisplayManager.GetActiveDisplays.Select(x => x.CurrentDPI).Distinct().Count() <= 1;
        }

        /// <summary>
        /// Runs on a pool thread and is not awaited by callers, so it returns at its first await.
        /// Any exception is swallowed, and then no validation file is written.
        /// </summary>
        private async void ValidateAppDesktopApps(string path)
        {
            await Task.Run(() =>
            {
                try
                {
                    if (m_ProductConfig.ValidateAppDesktopApps)
                    {
                        var settings = ProcessOrchestrator.ValidateAppInstallations();
                        // The XML is written only when validation finds at least one app, and the
                        // folder is created first if it does not exist.
                        if (settings.Apps.Any())
                        {
                            var val = XmlUtil<AppSettings>.Serialize(settings, Type.EmptyTypes);
                            if (!System.IO.Directory.Exists(path + @"\\External Apps"))
                                System.IO.Directory.CreateDirectory(path + @"\\External Apps");


                            System.IO.File.WriteAllText(path + @"\\External Apps\\validation.xml", val);
                        }
                    }
                }
                catch
                { }
            });
        }

        /// <summary>
        /// Does nothing unless ConfigureAdminScreen succeeds. DataContext is set before
        /// InitializeComponent so bindings created while parsing the XAML resolve against this
        /// window.
        /// </summary>
        public void Init()
        {
            if (ConfigureAdminScreen())
            {
                m_AddOns = new AddOnCollection(m_ProductConfig.SupportsVizAI, m_ProductConfig.SupportLiveText);

                // Primarily wanted to time window init and populate.
                Utilities.FrameworkDebugOutput("H: " + DateTime.Now.TimeOfDay.Seconds.ToString() + "." + DateTime.Now.TimeOfDay.Milliseconds.ToString(), "XDC");
                DataContext = this;
                InitializeComponent();

                Utilities.FrameworkDebugOutput("I: " + DateTime.Now.TimeOfDay.Seconds.ToString() + "." + DateTime.Now.TimeOfDay.Milliseconds.ToString(), "XDC");

                // populate static feature lists
                Task.Run(() =>
                {
                    // Checks installed features off the UI thread; everything after this that
                    // touches controls is sent back to the UI thread through InvokeIfNecessary.
                    FeatureRegistration featureRegCheck = new FeatureRegistration();
                    featureRegCheck.CheckOnInstalledFeatures();

                    if (RequiresPremiumAccessFeatureKey)
                        NetUtilities.InvokeIfNecessary(new Action(() => {FeatureKeyInformationTextBlock.Text = featureRegCheck.FeatureListString;}));

                    NetUtilities.InvokeIfNecessary(new Action(() =>
                    {
                        if (ShowDHCPGrid)
                            ((Grid)this.DHCPGrid).Visibility = Visibility.Visible;
                    }));

                    // Treats an OS major version above 6 as Windows 10 or later for the KVM check.
                    bool win10Plus = System.Environment.OSVersion.Version.Major > 6;
                    

                    // Advanced aspect support comes from the installed feature bundle, or from
                    // premium access being enabled in the launcher when no premium feature key is
                    // required.
                    bool obtainedFeatureForTrial = !RequiresPremiumAccessFeatureKey && ProductConfig.EnablePremiumAccessInLauncher;
                    bool advancedAspect = featureRegCheck.IsFeatureInstalled("feature_bundle_2018_q1") || obtainedFeatureForTrial;

                    _advancedAspectSupport = advancedAspect;
                    // VideoFormat may not exist yet, in which case only _advancedAspectSupport
                    // keeps the flag.
                    if(VideoFormat != null) {
                        VideoFormat.SupportsAdvancedAspectRatio = _advancedAspectSupport.Value;
                        VideoFormat.SupportsHDROptions = ProductConfig.SupportsHDROptions;
                    }

                    // KVM is marked unsupported and forced Off unless the product supports it and
                    // the OS passed the version check.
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
                            // The registry value "Enable" is used only when it is stored as an
                            // int, and is cast straight to KvmMode. A missing key or a non-int
                            // value keeps the current mode, and a registry exception forces Off.
                            using (RegistryKey? key = GetLocalMachineRegistryKey(KVM_REGISTRY_PATH_VIZ, KVM_REGISTRY_PATH_NT))
                            {
                                if (key != null)
                                {
                                    // kvm mode value gets reset to original value if changed directly in registry. kvm state change must be explicitly set in thise launcher ui
                                    if (key.GetValue("Enable") is int kvmModeInt)
                                        _kvmMode = (KvmMode)kvmModeInt;
                                }
                            }
                        }
                        catch
                        {
                            _kvmMode = KvmMode.Off;
                        }
                    }
                    // Runs after the mode is read from the registry, so it sees the final
                    // _kvmMode.
                    SyncKvmMode();

                    NetUtilities.InvokeIfNecessary(new Action(() =>
                    {
                        if (!(m_ProductConfig.SupportsKvm && win10Plus))
                        {
                            // Hides every KVM mode item when KVM is unsupported; the toggle button
                            // check below depends on this.
                            KvmMenuItem_Off.Visibility = KvmMenuItem_Security.Visibility = KvmMenuItem_MonitorOnly.Visibility = KvmMenuItem_FullControl.Visibility = Visibility.Collapsed;
                            KVMModeString = string.Empty;
                        }

                        if (KvmMode.Off == _kvmMode)                        
                            KVMModeString = KvmMenuItem_Off.Header.ToString(); // without locale support, just using this to force setup of state correctly on startup            
                        else if (KvmMode.MonitorOnly == _kvmMode)                        
                            KVMModeString = KvmMenuItem_MonitorOnly.Header.ToString(); // without locale support, just using this to force setup of state correctly on startup            
                        else if (KvmMode.FullControl == _kvmMode)                        
                            KVMModeString = KvmMenuItem_FullControl.Header.ToString(); // without locale support, just using this to force setup of state correctly on startup
                        
                        // The NDI quality item is shown when the product config allows it or the
                        // override property is set.
                        NDIOutputQualityMenuItem.Visibility = m_ProductConfig.CanConfigureNDICodecQuality || CanConfigureNdiCodecQualityOverride ? Visibility.Visible : Visibility.Collapsed;

                        // The toggle button is hidden only when both the KVM items and the NDI
                        // item are collapsed, since they share it as their menu.
                        if(KvmMenuItem_Off.Visibility == Visibility.Collapsed && NDIOutputQualityMenuItem.Visibility == Visibility.Collapsed)
                            KvmToggleButton.Visibility = Visibility.Collapsed;
                    }));
                });
            }
        }


        /// <summary>
        /// Implements ICancelsStartupEvents, and here only stops the auto-open countdown.
        /// </summary>
        public void CancelStartupEvents()
        {
            StopAutoOpenCountdown();
        }

        #region MainWindowInterface
        /// <summary>
        /// True when at least one non-primary display is below 4K; with only a primary display it
        /// is false.
        /// </summary>
        private bool HasMultiviewsLessThan4K()
        {
            return DisplayManager.GetActiveDisplays.
                Where(x => !x.IsPrimary).
                Any(x => !x.Is4KOrLarger);
        }

        private bool AnyDisplayNotAt100DPI()
        {
            return DisplayManager.GetActiveDisplays.
                Any(x => x.CurrentDPI != DPI.DPI_100);
        }



        /// <summary>
        /// Sets _IsDPIGood for the active displays. It stays false when the display manager cannot
        /// be used. When the manager can be used, the first matching rule picks a target, and if
        /// that fails a fallback pass tries again. A missing KVM executable is reported before any
        /// DPI work.
        /// </summary>
        private void InitializeDisplays()
        {
            _IsDPIGood = false;

            if (!App.KVMLaunched)
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel(LocalizedString.GetStringResource("KVMError"), LocalizedString.GetStringResource("KVMExecutableNotFound")));

            if (DisplayManager.CanUseUdm)
            {
                var displays = DisplayManager.GetActiveDisplays;
                var count = displays.Count;
                   
                // First rule: with the workspace feature setting exactly "true", a 4K primary and
                // at least one smaller multiview, all displays must be at 100%. A display at
                // another DPI brings up a warning and an adjustment.
                if (FrameWork.Versions.CLR.Access.Setting("/features/desktop_app_as_workspace").Equals("true")
                        && DisplayManager.GetPrimaryDisplay.Is4KOrLarger && HasMultiviewsLessThan4K())
                    {
                        if (AnyDisplayNotAt100DPI())
                        {
                            DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Display Warning", "If using a 4K or UHD monitor as the primary, and lower resolutions for the multiviews, IxteZo requires that all the displays be set to 100% DPI scaling. This will now be automatically adjusted."));
                            _IsDPIGood = TryAdjustDPI(DPI.DPI_100); // best guess
                        }
                        else
                        {
                            _IsDPIGood = true;
                        }
                    }
                    else if (DisplayManager.GetPrimaryDisplay.Is4KOrLarger)
                    {
                        var fullDPI = DPI.DPI_150;

                        // _IsDPIGood starts true, and only displays not yet at 150% are changed by
                        // the loop. If any change fails, the loop stops and the fallback below runs.
                        _IsDPIGood = true;

                        // no dpi warning for 4k

                        for (int i = 0; i < count && _IsDPIGood; i++)
                        {
                            var current = displays[i];
                            if (current.CurrentDPI != fullDPI)
                                _IsDPIGood &= current.SetDPI(fullDPI);
                        }
                    }

                if (!_IsDPIGood)
                {
                    // The fallback starts from the product's default DPI, or 100% when that does
                    // not map. When that default's Value is below 100 and differs from the highest
                    // common DPI, the common DPI is used instead.
                    var targetDPI = DisplayManager.GetHighestCommonDPI(m_ProductConfig.MinimumResX, m_ProductConfig.MinimumResY);
                    var idealDPI = DPI.DPIFromUINT((uint)m_ProductConfig?.DefaultDPI) ?? DPI.DPI_100;
                    if (targetDPI != idealDPI && idealDPI.Value < 100)
                        idealDPI = targetDPI;
                    
                    var results = new List<bool>();
                    // Example: three displays, ideal 125%, and the second refuses. The ideal
                    // becomes the common target, the results are cleared, and i is set to -1 so
                    // the loop restarts at index 0. If a display then refuses the target as well,
                    // _IsDPIGood is set false and i is pushed past count, so that display's result
                    // is the last one recorded.
                    for (int i = 0; i < count; i++)
                    {
                        var display = displays[i];

                        if (display.CurrentDPI != idealDPI && !display.SetDPI(idealDPI))
                        {
                            if (idealDPI != targetDPI)
                            {
                                idealDPI = targetDPI;
                                results.Clear();
                                i = -1; // start over
                                continue;
                            }
                            else
                            {
                                _IsDPIGood = false;
                                i = i + count;
                            }
                        }

                        results.Add(display.CurrentDPI == idealDPI);
                    }
                    // True only when every recorded display reached the ideal DPI. With no
                    // displays the list is empty and All returns true.
                    if (results.All(x => x))
                        _IsDPIGood = true;
                }
            }
        }
        #endregion

        #region Callbacks 
        /// <summary>
        /// Always returns true after opening the dialog, so the caller's reboot branch runs
        /// whenever it is reached.
        /// </summary>
        private bool ShowRebootWarningDialog()
        {
            DialogModel dialogModel = new DisplayWarningDialogNoCancel("Warning", "The system must restart for the new IO configuration to be in effect")
            {
                OkLabel = "Restart Now"
            };

            DialogModel.OpenDialog(dialogModel, this);
            return true;
        }

        private void PerformReboot()
        {
            bool success = false;
            try
            {
                // We are starting with a delay of 15 seconds to try to give the CP chance to send a few more logs
                ProcessStartInfo psi = new ProcessStartInfo()
                {
                    FileName = "shutdown.exe",
                    Arguments = "-r -t 15",
                    CreateNoWindow = true,
                    UseShellExecute = true
                };

                Process p = new Process() { StartInfo = psi };
                p.Start();
                // Waits at most two seconds for shutdown.exe. Success needs the process to exit in
                // that time with code 0; a timeout, a non-zero code or an exception all lead to
                // the manual-restart message.
                success = p.WaitForExit(2000);

                if (success && p.ExitCode != 0)
                    success = false;
            }
            catch
            {
                success = false;
            }

            if (!success)
                OpenMsgBox("Restart Required", "System restart failure. Manually restart the system as soon as possible.");
        }

        private void PreLaunchCardConfiguration()
        {
            // Entries are keyed by card serial, and the second card is added only when exactly two
            // cards are counted. A duplicate or null serial makes Add throw, and then the entries
            // are cleared so preparation gets an empty dictionary.
            Dictionary<string, SDIConfigEntry> entries = new Dictionary<string, SDIConfigEntry>();
            try
            {
                entries.Add(m_SdiConfigHelper.CardASerial, new SDIConfigEntry(m_SdiConfigHelper.CardAInputCount, m_SdiConfigHelper.CardAOutputCount));
                if (m_MatroxCardCount == 2) entries.Add(m_SdiConfigHelper.CardBSerial, new SDIConfigEntry(m_SdiConfigHelper.CardBInputCount, m_SdiConfigHelper.CardBOutputCount));

            }
            catch(Exception ex) 
            {
                ExceptionLogger.LogException(ex);
                entries.Clear();
            }


            if (!m_SdiConfigHelper.PrepareCardConfiguration(entries))
            {
                OpenMsgBox("Error", "Unable to prepare IO Card Configuration.");
                return;
            }

            // Both session option grids stop taking clicks while the card configuration is
            // applied, and are re-enabled at the end of the callback.
            NewSessionOptionsGrid.IsHitTestVisible = OpenSessionOptionsGrid.IsHitTestVisible = false;

            m_SdiConfigHelper.ApplyCardConfiguration(exitCode =>
            {
                if (exitCode == 0)
                {
                    LaunchAndGoLive();
                }
                else if (exitCode <= -1 || exitCode == 8675)
                {
                    OpenMsgBox("Hardware Not Detected", "Proper Hardware Not Detected. Please contact technical support.");
                    LaunchAndGoLive();
                }
                else if (ShowRebootWarningDialog())
                {
                    PerformReboot();
                    Application.Current.Shutdown();
                }

                NewSessionOptionsGrid.IsHitTestVisible = OpenSessionOptionsGrid.IsHitTestVisible = true;
            });
        }

        /// <summary>
        /// Saves the current card counts to the selected session only when one valid card is
        /// counted, or two with both valid. Any other case, or no selected session, changes
        /// nothing.
        /// </summary>
        private void UpdateSelectedSessionIOCounts()
        {
            if (SelectedSessionDetails == null) return;

            var configs = new List<SDIConfigEntry>();
            try
            {
                if (m_MatroxCardCount == 1 && m_SdiConfigHelper.CardAIsValid)
                {
                    configs.Add(new SDIConfigEntry(m_SdiConfigHelper.CardAInputCount, m_SdiConfigHelper.CardAOutputCount));

                    SelectedSessionDetails.UpdateIOCounts(configs);
                }
                else if (m_MatroxCardCount == 2 && m_SdiConfigHelper.CardAIsValid && m_SdiConfigHelper.CardBIsValid)
                {
                    configs.Add(new SDIConfigEntry(m_SdiConfigHelper.CardAInputCount, m_SdiConfigHelper.CardAOutputCount));
                    configs.Add(new SDIConfigEntry(m_SdiConfigHelper.CardBInputCount, m_SdiConfigHelper.CardBOutputCount));
                    SelectedSessionDetails.UpdateIOCounts(configs);
                }
            }
            catch (Exception ex) 
            {
                ExceptionLogger.LogException(ex);
            }
        }

        /// <summary>
        /// Starts opening into startup sequence
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CreateNewSessionClick(object sender, RoutedEventArgs e)
        {
            // The template list, name box and drive list are refreshed only after the session was
            // created. LastLaunchedSession takes m_SessionName as it stands after creation.
            if (PrepareNewSession())
            {
                PopulateTemplates();

                SessionNameTextBox.Text = string.Empty;

                PrisaDex.XDControlPanel.CustomControls.SessionDriveUserControl.LastLaunchedSession = m_SessionName;

                OpenSessionDrivesStackPanelControl.Items.Refresh();
                OpenSessionToggleButton.IsChecked = true;
            }
        }

        /// <summary>
        /// Checks run in order: sessions path, default name, forbidden characters, length, free
        /// space, then whether the name already exists. The first failure shows a dialog and
        /// returns false.
        /// </summary>
        private bool PrepareNewSession()
        {
            bool retVal = false;
            ProcessVolumeCombo();
            string sessionName = SessionNameTextBox.Text.Trim();
            if (string.IsNullOrEmpty(RetrieveSessionsPath()))
            {
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", "Error Creating Session.  Please check " + ProductConfigRetriever.ProductName + " installation."), this);
                return false;
            }
            if (string.IsNullOrEmpty(sessionName))
                sessionName = GetUniqueDefaultSessionName();

            // File-name characters that the OS forbids and '&' are refused; for example "Show:1"
            // and "A&B" both fail here.
            if (sessionName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ||
                sessionName.Contains("&"))
            {
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", "Operation Could Not Be Completed, Session Name contains invalid characters."), this);
                return false;
            }

            // The name is cut to MAX_SESSION_NAME_LENGTH after the character check. The existence
            // check below therefore tests the shortened name.
            if (sessionName.Length > MAX_SESSION_NAME_LENGTH)
                sessionName = sessionName.Substring(0, MAX_SESSION_NAME_LENGTH);

            // Refuses when less than 1 MB is free on the sessions drive.
            if (DiskSpaceChecker.MegabytesOnDriveForPath(m_SessionsPath) < 1)
            {
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", "Operation Could Not Be Completed, Out of Disk Space."), this);
                return false;
            }
            // The session folder path is the sessions path, then the name, then a backslash, and
            // it is checked on every drive.
            if (PathExistsOnAnyDrive(m_SessionsPath + sessionName + @"\") > 0)
            {
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", "Operation Could Not Be Completed, Session already exists with this name."), this);
                return false;
            }

            // Index 0 means no template and goes to CreateNewSession. Any other item uses the
            // first character of its Tag as the template's drive letter, and the first character
            // of the sessions path as the target drive letter.
            if (SessionTemplateComboBox.SelectedIndex > 0)
            {
                ComboBoxItem? combo = SessionTemplateComboBox.SelectedItem as ComboBoxItem;
                string tag = combo?.Tag as string;
                if (!string.IsNullOrWhiteSpace(tag) && !string.IsNullOrWhiteSpace(m_SessionsPath))
                {
                    if (CreateSessionFromTemplate(combo.Content as string, tag[0], sessionName, m_SessionsPath[0]))
                    {
                        // restart the new session
                        var initialFormat = RetrieveFormatFromSession(sessionName);
                        // A template session whose format cannot be read is not opened, and the
                        // method reports failure.
                        if (initialFormat == null)
                            return false;

                        InitSession(sessionName, initialFormat);
                        retVal = true;
                    }
                }

            }
            else if (CreateNewSession(sessionName))
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Starts opening into startup sequence
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenExistingSessionClick(object sender, RoutedEventArgs e)
        {
            // Does nothing without a selected session or when its format cannot be read.
            // InitSession runs before the existence check, which uses the m_SessionName it leaves
            // behind.
            if (SelectedSessionDetails == null) return;

            var format = RetrieveFormatFromSession(SelectedSessionDetails.Name);
            if (format == null)
                return;

            InitSession(SelectedSessionDetails.Name, format);

            if (SessionExists(m_SessionName))
            {
                
                // The scroll offset and last session are saved to the user profile only for a real
                // click; a call with a null sender skips saving.
                if (sender != null)
                {
                    UserHandler.GetUserHandler().SetAttribute("LastOpenOffset", this.DrivesScrollViewer.VerticalOffset.ToString(), false);
                    UserHandler.GetUserHandler().SetAttribute("LastOpenSession", m_SessionName, false);
                    UserHandler.GetUserHandler().SaveUser();
                }

                if (CreateLauncherScript(false))
                {
                    Components.UI.Config.ConfigParser cP = new Components.UI.Config.ConfigParser(m_ProductConfig.Name, this.m_SessionName, null);
                    cP.Parse(m_Launcher, false);

                    // With IO cards present, the session's stored card layout is compared with the
                    // current cards before launch. Without cards the session launches directly.
                    if (m_MatroxCardCount > 0)
                    {
                        bool changed = false;

                        // A different card count, or different input or output counts on card A or
                        // (with two cards) card B, marks the layout changed. A session with no
                        // stored layout takes the current counts and is treated as unchanged.
                        if (SelectedSessionDetails.SDICardConfigs != null)
                        {
                            if (SelectedSessionDetails.SDICardConfigs.Count != m_MatroxCardCount)
                                changed = true;
                            else if (SelectedSessionDetails.SDICardConfigs[0].InCount != m_SdiConfigHelper.CardAInputCount || SelectedSessionDetails.SDICardConfigs[0].OutCount != m_SdiConfigHelper.CardAOutputCount)
                                changed = true;
                            else if (m_MatroxCardCount == 2 && (SelectedSessionDetails.SDICardConfigs[1].InCount != m_SdiConfigHelper.CardBInputCount || SelectedSessionDetails.SDICardConfigs[1].OutCount != m_SdiConfigHelper.CardBOutputCount))
                                changed = true;
                        }
                        else
                            UpdateSelectedSessionIOCounts();

                        if (changed)
                        {
                            // Open keeps the current hardware layout and saves it to the session.
                            // ReconfigureAndReboot applies the session's stored layout instead,
                            // adding card B only when both sides have two cards.
                            Open_SDIConnectorWarning_Dialog((choice) =>
                            {
                                if (choice == SDIConnectorWarning.Choice.Open)
                                {
                                    UpdateSelectedSessionIOCounts();
                                    PreLaunchCardConfiguration();
                                }
                                else if (choice == SDIConnectorWarning.Choice.ReconfigureAndReboot)
                                {
                                    Dictionary<string, SDIConfigEntry> entries = new Dictionary<string, SDIConfigEntry>();
                                    entries.Add(m_SdiConfigHelper.CardASerial, SelectedSessionDetails.SDICardConfigs[0]);
                                    if (m_MatroxCardCount == 2 && SelectedSessionDetails.SDICardConfigs.Count == 2)
                                        entries.Add(m_SdiConfigHelper.CardBSerial, SelectedSessionDetails.SDICardConfigs[1]);

                                    ChangeCardConfiguration(entries);
                                }
                            });
                        }
                        else
                            PreLaunchCardConfiguration();
                    }
                    else
                        LaunchAndGoLive();
                }
            }
        }

        #endregion

        /// <summary>
        /// Defaults to true and becomes false only when the registry "product" value matches one of
        /// three names, ignoring case. A missing key or value is read as an empty string and gives
        /// true, as does a registry exception.
        /// </summary>
        public static bool IsZennoNiaProduct()
        {
            bool isZennoNiaProduct = true;

            try
            {
                using (RegistryKey key = GetLocalMachineRegistryKey(VERSION_REGISTRY_PATH_NT, String.Empty))
                {
                    object productTag = key?.GetValue("product");
                    if (string.Equals((productTag ?? string.Empty).ToString(), "Verdi", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals((productTag ?? string.Empty).ToString(), "Vectar", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals((productTag ?? string.Empty).ToString(), "vPCR_SW", StringComparison.OrdinalIgnoreCase)) isZennoNiaProduct = false;
                }
            }
            catch
            {
                return isZennoNiaProduct;
            }

            return isZennoNiaProduct;
        }
    }
}
