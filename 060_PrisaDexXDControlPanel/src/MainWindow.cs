/*
 * Manages part of the main control-panel window: local-machine registry access with primary and
 * fallback keys, default session naming and session start-up, display-layout checks, the KVM mode
 * and security menus, I/O connector card mapping, session management popups, codec quality,
 * license deactivation and launching an external configuration tool. The KVM handlers share
 * _kvmMode and persist it through the registry helpers above them. The connector handlers share
 * ConnectorChangesPending and m_CardChangeError, which SectionButtons_Click reads to keep the user
 * on the connectors tab until pending mapping changes are applied or reverted.
 */
using Components.UI;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;
using Framework.Licensing.TELDEVEL;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using Microsoft.Win32;
using PrisaDex.Updater;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Formatting = System.Xml.Formatting;
using VizLicCntlr = Framework.UI.Admin.GalvavikLicCntlr;
using BackupAgent = XD300_Launcher.BackupAgent;

#pragma warning disable CS0168
#pragma warning disable CS0219
#pragma warning disable 514

namespace PrisaDex.XDControlPanel
{
    public partial class MainWindow : Window, INotifyPropertyChanged, ICancelsStartupEvents
    {
        /// <summary>
        /// Opens a read-only key under HKEY_LOCAL_MACHINE, trying primary first and fallback only
        /// when primary cannot be opened and fallback is not blank; returns null when neither
        /// opens. The caller owns the returned key and must dispose it.
        /// </summary>
        public static RegistryKey GetLocalMachineRegistryKey(string primary, string fallback)
        {
            RegistryKey result = null;
            try
            {
                // Any exception, such as denied access, is treated the same as a missing key so
                // that the fallback still gets a chance.
                result = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(primary, false);
            }
            catch (Exception)
            {
                result = null;
            }
            if (result == null && fallback.IsNOTNullOrEmptyOrEmptySpace())
            {
                try
                {
                    result = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(fallback, false);
                }
                catch (Exception)
                {
                    result = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a writable key, preferring an existing primary key, then an existing fallback
        /// key, and finally creating primary. Primary is only opened here when the fallback key
        /// exists; otherwise control goes straight to creating primary.
        /// </summary>
        public static RegistryKey GetLocalMachineRegistryKeyWritable(string primary, string fallback)
        {
            RegistryKey result = null;
            if (fallback.IsNOTNullOrEmptyOrEmptySpace())
            {
                try
                {
                    RegistryKey fallbackKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(fallback, true);
                    if (fallbackKey != null)
                    {
                        try
                        {
                            // Primary wins when both keys exist, and the fallback handle is closed
                            // so that only the returned key is left open for the caller to
                            // dispose.
                            RegistryKey primaryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(primary, true);
                            if (primaryKey != null)
                            {
                                result = primaryKey;
                                fallbackKey.Close();
                            }
                            else
                            {
                                result = fallbackKey;
                            }
                        }
                        catch (Exception)
                        {
                            // If opening primary throws, the already-open fallback key is returned
                            // instead.
                            if (result == null)
                            {
                                result = fallbackKey;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    result = null;
                }
            }
            if (result == null)
            {
                try
                {
                    // Creates primary with the security descriptor from the registry security
                    // helper; if creation throws, a plain writable open of primary is tried before
                    // giving up with null.
                    result = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(primary, RegistryKeyPermissionCheck.ReadWriteSubTree, ZennoNiaRegistrySecurity.GetZennoNiaRegistrySecurity());
                }
                catch (Exception)
                {
                    try
                    {
                        result = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(primary, true);
                    }
                    catch (Exception)
                    {
                        result = null;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Static dependency-property change callback; it ignores senders that are not a MainWindow
        /// and forwards the change to that instance's codec quality setter.
        /// </summary>
        private static void NDIOutCodecQualityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is MainWindow window))
            {
                return;
            }
            window.SetNDIOutputCodecQuality();
        }

        /// <summary>
        /// Builds a session folder name from the current date in yyyy-MM-dd form that is not yet
        /// used on any local drive, adding a two-digit counter suffix when the date name is already
        /// present.
        /// </summary>
        private string GetUniqueDefaultSessionName()
        {
            string sessionName = DateTime.Now.ToString("yyyy-MM-dd");
            // Index starts at 1 and is pre-incremented, so the first suffix added is " (02)",
            // followed by " (03)" and so on.
            int index = 1;
            string sessionFolderName = sessionName;
            string possibleSessionPath = RetrieveSessionsPath() + sessionFolderName;
            // In this loop sessionExists == false means a clash was found; the loop repeats until
            // a full pass over all drives finds no folder with the candidate name.
            bool sessionExists = true;
            do
            {
                sessionExists = true;
                foreach (var drive in LocalDrives.Drives)
                {
                    // The drive root is removed from the candidate path and the rest is re-rooted
                    // on each drive. For example, with a sessions path of D:\S\, the candidate
                    // "D:\S\name" is also checked as C:\S\name, E:\S\name and so on.
                    if (Directory.Exists(System.IO.Path.Combine(drive.Name, possibleSessionPath.Substring(Path.GetPathRoot(possibleSessionPath).Length))))
                    {
                        sessionExists = false;

                        // Breaking right after a clash restarts the drive scan with the new
                        // candidate, so every drive is checked again for each suffix.
                        sessionFolderName = sessionName + " (" + (++index).ToString("D2") + ")";
                        possibleSessionPath = RetrieveSessionsPath() + sessionFolderName;

                        break;
                    }
                }
            } while (!sessionExists);

            return sessionFolderName;
        }
        
        /// <summary>
        /// Returns true when the layout is acceptable. Otherwise it shows a warning dialog and
        /// returns that dialog's result, so the caller can still proceed when the user accepts the
        /// warning.
        /// </summary>
        private bool validateDisplayLayout()
        {
            // Check for 4k displays
            bool has4k = false;
            DisplayWarningDialog warningDialog = null;

            // A session whose tag starts with "(4K)" counts as 4K even when no high-resolution
            // display is attached.
            if (Components.UI.Config.SessionHandler.GetSessionHandler().GetSessionTag().StartsWith("(4K)"))
            {
                has4k = true;
            }
            // A display counts as 4K when its width times height is more than 2764800 pixels. For
            // example, 3840 x 2160 = 8294400 counts, and 1920 x 1080 = 2073600 does not.
            int displays4k = DisplayManager.ActiveDisplays.Where(x => (x.CurrentDisplayMode.Width * x.CurrentDisplayMode.Height) > 2764800).Count();

            // live_call_connect Override
            bool allowMultipleDisplays = FrameWork.Versions.CLR.Access.Setting("/features/live_call_connect").Equals("true");

            // With the feature setting on, or a product limit of two, only more than two 4K
            // displays raise a warning.
            if (allowMultipleDisplays || m_ProductConfig.Maximum4KDisplaysSupported == 2)
            {
                if (displays4k > 2)
                {
                    warningDialog = new DisplayWarningDialog("Display Warning", "A maximum of two 4K monitors may be attached. Having more than two 4K monitors "
                        + "may cause performance issues; please detach or lower the resolution on all additional 4K monitors.");
                }
            }
            else if (!allowMultipleDisplays && m_ProductConfig.Maximum4KDisplaysSupported == 1)
            {
                // With a limit of one, the checks run from most to least specific. For example,
                // three displays with one of them 4K give displays4k = 1, so the first two tests
                // fail and the third branch warns about more than two monitors.
                if ((has4k || displays4k > 0) && DisplayManager.ActiveDisplays.Count > 2 && displays4k > 1)
                {
                    warningDialog = new DisplayWarningDialog("Display Warning", "A maximum of one 4K monitor may be attached. "
                        + "Please detach or lower the resolution on all additional 4K monitors. In addition, a maximum of 2 monitors may be used when using a 4K monitor.");
                }
                else if (displays4k > 1)
                {
                    warningDialog = new DisplayWarningDialog("Display Warning", "A maximum of one 4K monitor may be attached. "
                        + "Please detach or lower the resolution on all additional 4K monitors.");
                }
                else if (has4k || displays4k > 0)
                {
                    if (DisplayManager.ActiveDisplays.Count > 2)
                    {
                        warningDialog = new DisplayWarningDialog("Display Warning", "A maximum of 2 monitors may be used when using a 4K monitor or running a 4K session.");
                    }
                }
            }

            // This check runs after the branches above and replaces any warning they created, so a
            // product without 4K support always shows this message whenever a 4K display is
            // present.
            if (m_ProductConfig.Maximum4KDisplaysSupported == 0 && displays4k > 0)
            {
                // if 4k attached and not supported
                warningDialog = new DisplayWarningDialog("Display Warning", "Please detach or lower the resolution on all 4K monitors.");
            }

            if (warningDialog != null)
            {
                return DialogModel.OpenDialog(warningDialog).DialogResult.Value;
            }
            return true;
        }
        
        /// <summary>
        /// Records the session name and tag both in the window and in the application-wide
        /// properties, then initialises the shared session handler and the watch folders for that
        /// session.
        /// </summary>
        public void InitSession(string sessionName, string tagName)
        {
            m_SessionName = sessionName;
            Application.Current.Properties["Session"] = sessionName;
            Application.Current.Properties["SessionTag"] = tagName;

            // The sessions path is resolved from the directory shortcuts only once; a path already
            // set, for example by ProcessVolumeCombo, is kept.
            if (string.IsNullOrEmpty(m_SessionsPath))
            {
                m_SessionsPath = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.SessionBrowserPath);
            }
            SessionHandler.GetSessionHandler().InitSessionHandler(m_SessionsPath);

            // rebuild the search path
            string baseSearchPath = System.IO.Path.Combine(RetrieveSessionsPath(), m_SessionName);
            SetWatchFolders(baseSearchPath);
        }

        /// <summary>
        /// Writes the element as indented XML without the declaration line. It can write it under a
        /// different root name, which is set only for the write and restored afterwards, so
        /// callers' element names are not changed.
        /// </summary>
        private bool SaveWithoutXMLHeader(XElement element, string path, string topElementName = null)
        {
            string oldName = element.Name.LocalName;
            if (!string.IsNullOrEmpty(topElementName))
            {
                element.Name = topElementName;
            }
            bool wasSaved = true;
            // Less than 1 MB free on the target drive stops the save with a message and a false
            // return; the file is not touched.
            if (DiskSpaceChecker.MegabytesOnDriveForPath(path) < 1)
            {
                System.Windows.MessageBox.Show("XML Could Not Be Saved, Out of Disk Space.");
                wasSaved = false;
            }
            else
            {
                XmlWriterSettings writerSettings = new XmlWriterSettings();
                writerSettings.OmitXmlDeclaration = true;
                writerSettings.Indent = true;
                using (var writer = XmlWriter.Create(path, writerSettings))
                {
                    element.Save(writer);
                }
            }
            element.Name = oldName;
            return wasSaved;
        }

        private void TemplateSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The new-session settings are editable only when the first template entry (index 0)
            // is chosen or nothing is selected (index -1); choosing a real template locks them.
            NewSessionSettingsGrid.IsEnabled = SessionTemplateComboBox.SelectedIndex < 1;
        }

        /// <summary>
        /// Applies the drive picked in the volume combo as both the sessions drive and the media
        /// drive, warns when it is low on space, then rebuilds the cached launcher XML and sessions
        /// path so that later session paths point at the new drive.
        /// </summary>
        private void ProcessVolumeCombo()
        {
            if (NewSessionVolumeCombo is ComboBox combo)
            {
                if (combo.SelectedItem is NTDriveInfo selectedDrive)
                {
                    // Falls back to drive C when the selected drive has no name; otherwise the
                    // first character, in upper case, is used as the drive letter.
                    char driveRoot = 'C';
                    if (selectedDrive is not null && selectedDrive.Name is not null && !(selectedDrive.Name == String.Empty))
                    {
                        driveRoot = Char.ToUpper(selectedDrive.Name[0]);
                    }

                    m_SessionsDrive = driveRoot;
                    m_MediaDrive = driveRoot;

                    // Both drive fields were just set to the same letter, so the two checks test
                    // the same drive; below 60 MB free a warning is shown, but the drive is still
                    // applied.
                    if (DiskSpaceChecker.MegabytesOnDriveForPath(m_SessionsDrive+":\\") < 60)
                    {
                        System.Windows.MessageBox.Show(String.Concat("Media Drive Disk Space is Very Low on ", m_SessionsDrive,":\\.  Many features of ", ProductConfigRetriever.ProductName, " will not function with a full drive."));
                    }
                    if (DiskSpaceChecker.MegabytesOnDriveForPath(m_MediaDrive + ":\\") < 60)
                    {
                        System.Windows.MessageBox.Show(String.Concat("Media Drive Disk Space is Very Low on ", m_MediaDrive, ":\\.  Many features of ", ProductConfigRetriever.ProductName, " will not function with a full drive."));
                    }
                    // Force update the launcher cache
                    m_Launcher = RetrieveLauncherXML(true);
                    // Force update the sessions path
                    m_SessionsPath = RetrieveSessionsPath(true);
                }
            }
        }

        private void PreviewEjectMenuClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Launches the configuration tool command-line program in the background with the current
        /// frame rate and this machine's address, when the product configuration allows it. Nothing
        /// happens if no executable is found.
        /// </summary>
        private void LaunchVerdiConfigToolCli()
        {
            if (!m_ProductConfig.CanRunVerdiConfigTool)
            {
                return;   
            }
            
            var currentDirectory = "C:\\";
            DirectoryInfo getAppDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            if (getAppDir != null)
            {
                currentDirectory = getAppDir.FullName + "\\";
            }
            
            // Candidate locations are tried in order: the bare file name (resolved against the
            // process working directory), then the Utilities and cmd folders under the application
            // base directory, then a development build path relative to it.
            string applicationPath = "VizVerdi.ConfigurationTool.Cli.exe";

            if (!File.Exists(applicationPath))
            {
                applicationPath = currentDirectory + "Utilities\\VerdiConfigurationTool\\VizVerdi.ConfigurationTool.Cli.exe";;
            }

            if (!File.Exists(applicationPath))
            {
                applicationPath = currentDirectory + "cmd\\VizVerdi.ConfigurationTool.Cli.exe";;
            }

            if (!File.Exists(applicationPath))
            {
                applicationPath = currentDirectory + "..\\..\\Common\\Bin\\Debug\\Utilities\\VerdiConfigurationTool\\VizVerdi.ConfigurationTool.Cli.exe";
            }

            // The frame rate is rounded to two decimals before it is formatted; a rate of
            // 59.94005994 becomes "59.94".
            string framerate = Math.Round(VideoFormat.Framerate.DecimalValue, 2).ToString();
            string argsString = string.Format(" /frame_rate={0}", framerate);
            argsString += string.Format(" /vmc1_host={0}", NetUtilities.GetLocalIPAddressString());
            argsString += string.Format(" /vmc1_port={0}", 5951);

            // The process is started and waited on in a worker task, so the UI thread is not
            // blocked while the tool runs; any exception is only written to the debug output.
            Task.Run(() =>
            {
                try
                {
                    if (File.Exists(applicationPath))
                    {
                        ProcessStartInfo processStartInfo = new ProcessStartInfo()
                        {
                            FileName = applicationPath,
                            Arguments = argsString,
                            CreateNoWindow = true,
                            UseShellExecute = false,
                        };

                        var process = new Process() { StartInfo = processStartInfo };
                        process.Start();
                        process.WaitForExit();
                    }
                }
                catch
                {
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Verdi Configuration Tool Failed.");
                }
            });            
        }

        private void OnEjectDriveClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Maps the clicked menu item to a KVM mode, shows its header as the mode text, clears the
        /// toggle button and writes the mode to the registry. Clicks from senders that are not menu
        /// items are ignored.
        /// </summary>
        private void OnKvmMenuClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is MenuItem))
            {
                return;
            }

            if (sender == KvmMenuItem_Off)
            {
                _kvmMode = KvmMode.Off;
                KVMModeString = KvmMenuItem_Off.Header.ToString();
            }
            else if (sender == KvmMenuItem_MonitorOnly)
            {
                _kvmMode = KvmMode.MonitorOnly;
                KVMModeString = KvmMenuItem_MonitorOnly.Header.ToString();
            }
            else if (sender == KvmMenuItem_FullControl)
            {
                _kvmMode = KvmMode.FullControl;
                KVMModeString = KvmMenuItem_FullControl.Header.ToString();
            }
            KvmToggleButton.IsChecked = false;
            SyncKvmMode();
        }

        /// <summary>
        /// Reads the current group name from the KVM registry key, lets the user edit it in the
        /// security dialog and writes it back only when the dialog is confirmed.
        /// </summary>
        private void OnKvmSecurityClick(object sender, RoutedEventArgs e)
        {
            string group = string.Empty;
            // Read failures are swallowed, so the dialog still opens, using whatever group value
            // was read before the failure.
            try
            {
                using (var key = GetLocalMachineRegistryKey(KVM_REGISTRY_PATH_VIZ, KVM_REGISTRY_PATH_NT))
                {
                    if (key != null)
                    {
                        group = key.GetValue("Group") as string;
                    }
                }
            }
            catch (Exception exception)
            {
            }

            var ndidialog = new NdiSecurityDialog();
            ndidialog.Owner = this;
            ndidialog.Group = group;
            ndidialog.ShowDialog();

            if (ndidialog.DialogResult == true)
            {
                // A null group from the dialog is stored as an empty string, so the value written
                // is always a string.
                group = ndidialog.Group ?? string.Empty;
                using (var key = GetLocalMachineRegistryKeyWritable(KVM_REGISTRY_PATH_VIZ, KVM_REGISTRY_PATH_NT))
                {
                    if (key != null)
                    {
                        key.SetValue("Group", group, RegistryValueKind.String);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the check marks each time the menu opens so that exactly one item matches _kvmMode,
        /// whatever was clicked earlier.
        /// </summary>
        private void OnKvmMenuOpened(object sender, EventArgs e)
        {
            switch (_kvmMode)
            {
                case KvmMode.Off:
                    KvmMenuItem_Off.IsChecked = true;
                    KvmMenuItem_MonitorOnly.IsChecked = false;
                    KvmMenuItem_FullControl.IsChecked = false;
                    break;

                case KvmMode.MonitorOnly:
                    KvmMenuItem_Off.IsChecked = false;
                    KvmMenuItem_MonitorOnly.IsChecked = true;
                    KvmMenuItem_FullControl.IsChecked = false;
                    break;

                case KvmMode.FullControl:
                    KvmMenuItem_Off.IsChecked = false;
                    KvmMenuItem_MonitorOnly.IsChecked = false;
                    KvmMenuItem_FullControl.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Persists _kvmMode as the DWORD "Enable" value. When _kvmReg is false, the enum value is
        /// shifted right by three bits first; for example, 8 becomes 1 and any value below 8
        /// becomes 0.
        /// </summary>
        private void SyncKvmMode()
        {
            using (var key = GetLocalMachineRegistryKeyWritable(KVM_REGISTRY_PATH_VIZ, KVM_REGISTRY_PATH_NT))
            {
                if (key != null)
                {
                    key.SetValue("Enable", _kvmReg ? (int)_kvmMode : ((int)_kvmMode >> 3), RegistryValueKind.DWord);
                }
            }
        }

        private void OnNDIOutputQualityClick(object sender, RoutedEventArgs e)
        {
            NDICodecQualityPopup.IsOpen = true;
        }

        /// <summary>
        /// Closing the popup saves the chosen quality to the user attributes and then saves the
        /// user, so the setting survives a restart.
        /// </summary>
        private void NDICodecQualityPopup_Closed(object sender, RoutedEventArgs e)
        {
            NDICodecQualityPopup.IsOpen = false;
            // save state
            UserHandler.GetUserHandler().SetAttribute(NDI_OUTPUT_QUALITY, NDIOutCodecQuality.ToString(), false);
            UserHandler.GetUserHandler().SaveUser();
        }

        /// <summary>
        /// Sets the window as the dialog owner only while it is visible, since a hidden window
        /// cannot own a dialog.
        /// </summary>
        private void OpenMsgBox(string title,string message)
        {
             DialogModel.OpenDialog(new MessageDialogModel( title, message), IsVisible ? this : null);
        }

        /// <summary>
        /// Runs for every section radio button. While connector changes are pending on a machine
        /// with I/O cards, it forces the connectors tab and does not record the new page.
        /// </summary>
        private void SectionButtons_Click(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                if (m_MatroxCardCount > 0 && ConnectorChangesPending)
                {
                    // After a failed apply, the exit button returns here without redirecting, so
                    // it is not forced back to the connectors tab.
                    if (m_CardChangeError && sender == ExitIxteZoToggleButton)
                    {
                        return;
                    }
                    else
                    {
                        ConnectorsTab.IsSelected = true;
                        // The message appears only when the configuration section was not already
                        // open, so repeated clicks while on that section do not show it again.
                        if (ConfigurationToggleButton.IsChecked == false)
                        {
                            ConfigurationToggleButton.IsChecked = true;
                            OpenMsgBox("Pending Connector Changes", "Please Apply or Revert unsaved Connector map changes to continue.");
                        }
                        return;
                    }
                }
                else if (sender == HelpToggleButton &&
                         DocsList.Count == 0)
                {
                    DocsList.PopulateEntries(m_ProductConfig, IsZennoNiaProduct(), SupplementalCollection.Option.Documentation);
                    SupportList.PopulateEntries(m_ProductConfig, IsZennoNiaProduct(), SupplementalCollection.Option.Support);
                    LicenseList.PopulateEntries(m_ProductConfig, IsZennoNiaProduct(), SupplementalCollection.Option.Licencing);
                }

                // Records the page only when navigation was not blocked above.
                m_LastSelectedPage = sender as RadioButton;
            }
        }

        private void ManageSessionBackupClick(object sender, RoutedEventArgs e)
        {
            if (SelectedSessionDetails == null)
            {
                return;
            }
            Open_BackupSession_Dialog();
        }

        /// <summary>
        /// Asks for a new name, then renames the selected session behind a wait dialog, refreshes
        /// the session and template lists and reselects the session under its new name.
        /// </summary>
        private void ManageSessionRenameClick(object sender, RoutedEventArgs e)
        {
            if (SelectedSessionDetails == null)
            {
                return;
            }

            ManageSessionToggleButton.IsChecked = false;
            OpenNamingDialog(SelectedSessionDetails.Name, (dialogSender, newName) =>
            {
                // The name is trimmed before validation, so leading or trailing spaces never reach
                // the rename.
                string desiredName = newName.Trim();
                if (IsValidSessionName(desiredName))
                {
                    if (LastSelectedSessionControl != null)
                    {
                        var RenameSessionPleaseWait = new WaitDialogModel(
                            LocalizedString.GetStringResource("RenamingSession"), LocalizedString.GetStringResource("PleaseWaitEllipsis"));
                        
                        // The task only passes the work to Dispatcher.Invoke, so the rename runs
                        // on the UI thread. Queuing it this way lets the cursor change and the
                        // wait dialog below open first; the work closes that dialog with Ok when
                        // it finishes.
                        Task.Run(() =>
                        {
                            Dispatcher.Invoke(() =>
                            {
                                RenameSession(SelectedSessionDetails.Name, desiredName);

                                Mouse.OverrideCursor = null;
                                RenameSessionPleaseWait.Ok();

                                LastSelectedSessionControl.RefreshSessionList();

                                PopulateTemplates();

                                Mouse.OverrideCursor = null;
                                // If the renamed session cannot be selected in the list, both the
                                // selection control and the session details are cleared so that
                                // they do not point at a session that no longer exists.
                                if (!LastSelectedSessionControl.SelectSession(desiredName))
                                {
                                    LastSelectedSessionControl = null;
                                    SelectedSessionDetails = null;
                                }
                            });
                        });
                        
                        Mouse.OverrideCursor = Cursors.Wait;
                        DialogModel.OpenDialog(RenameSessionPleaseWait, this);
                    }
                }
            }, "Rename Session", "New Name", "Rename");
        }

        private void ManageSessionDataLinkKeysClick(object sender, RoutedEventArgs e)
        {
            if (SelectedSessionDetails == null)
            {
                return;
            }
            Open_ConfigureDatalinkKeys_Dialog();
        }

        private void ManageSessionBrowseClick(object sender, RoutedEventArgs e)
        {
            if (SelectedSessionDetails == null)
            {
                return;
            }

            // Opens the folder that contains the session file, not the session path itself.
            SystemUtilities.OpenExplorerWindow(Path.GetDirectoryName(SelectedSessionDetails.FullPath));
        }

        private void ManageSessionDeleteClick(object sender, RoutedEventArgs e)
        {
            if (SelectedSessionDetails == null)
            {
                return;
            }
            // Defers the confirmation to the dispatcher queue; the session is deleted only when
            // the dialog result is true, and templates are then repopulated because they are built
            // from sessions.
            Dispatcher.BeginInvoke(() =>
            {
                var ba = new BackupAgent(SelectedSessionDetails.Name);

                if (DialogModel.OpenDialog(new OkCancelDialog("Are you sure you want to delete " + SelectedSessionDetails.Name + " and all of its content?", "Delete Session?", LocalizedString.GetStringResource("Delete")), this).DialogResult == true )
                {
                    DeleteSession(SelectedSessionDetails.Name);
                    PopulateTemplates();
                }             
            });
        }

        private void ManageSessionPopup_Closed(object sender, EventArgs e)
        {
            // set placementmode to default
            ManageSessionPopupPlacement = PlacementMode.Bottom;
        }

        /// <summary>
        /// Enter moves focus to the next control instead of passing the key on; marking it handled
        /// stops further routing of the key press.
        /// </summary>
        private void LivePanelPasswordTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                e.Handled = true;
                LivePanelPasswordTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Sends the card mappings, keyed by card serial, to the helper in two steps, prepare then
        /// apply. The connectors grid ignores input until the apply callback reports a result.
        /// </summary>
        private void ChangeCardConfiguration(Dictionary<string, SDIConfigEntry> cardConfigs)
        {
            if (m_SdiConfigHelper == null)
            {
                return;
            }

            // A failed prepare is reported, and the apply does not run.
            if (!m_SdiConfigHelper.PrepareCardConfiguration(cardConfigs))
            {
                OpenMsgBox("Error", "Unable to prepare IO Card Configuration.");
                return;
            }

            ConnectorsTabContentsGrid.IsHitTestVisible = false;

            m_SdiConfigHelper.ApplyCardConfiguration((exitCode) =>
            {
                // Exit code -1 or lower, or 8675, is reported as missing hardware and the grid
                // becomes usable again.
                if (exitCode <= -1 || exitCode == 8675)
                {
                    OpenMsgBox("Hardware Not Detected", "Proper Hardware Not Detected. Please contact technical support.");

                    ConnectorsTabContentsGrid.IsHitTestVisible = true;
                }
                else if (exitCode == 1)
                {
                    if (ShowRebootWarningDialog())
                    {
                        PerformReboot();
                        Application.Current.Shutdown();
                    }
                }
                else
                {
                    ConnectorsTabContentsGrid.IsHitTestVisible = true;
                }
            });
        }

        /// <summary>
        /// Marks changes as pending when a combo's selected index differs from that card's current
        /// input count. For example, card A valid with an input count of 2 and index 3 selected
        /// gives true, while selecting index 2 again gives false.
        /// </summary>
        private void ConnectorCardComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_SdiConfigHelper == null)
            {
                return;
            }

            if (m_MatroxCardCount == 2)
            {
                // An invalid card is compared against -1, so any selection on it counts as a
                // change.
                ConnectorChangesPending = ConnectorCardAComboBox.SelectedIndex != (m_SdiConfigHelper.CardAIsValid ? m_SdiConfigHelper.CardAInputCount : -1)
                                          || ConnectorCardBComboBox.SelectedIndex != (m_SdiConfigHelper.CardBIsValid ? m_SdiConfigHelper.CardBInputCount : -1);
            }
            else if (m_MatroxCardCount == 1)
            {
                ConnectorChangesPending = ConnectorCardAComboBox.SelectedIndex != (m_SdiConfigHelper.CardAIsValid ? m_SdiConfigHelper.CardAInputCount : -1);
            }
        }

        /// <summary>
        /// Restores the combos to the current input counts only when every present card is valid;
        /// otherwise pending stays true and the user is told to apply a mapping instead.
        /// </summary>
        private void RevertConnectorChangesButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_SdiConfigHelper == null)
            {
                return;
            }

            if (m_MatroxCardCount == 2)
            {
                if(m_SdiConfigHelper.CardAIsValid && m_SdiConfigHelper.CardBIsValid)
                {
                    ConnectorCardAComboBox.SelectedIndex = m_SdiConfigHelper.CardAInputCount;
                    ConnectorCardBComboBox.SelectedIndex = m_SdiConfigHelper.CardBInputCount;
                    ConnectorChangesPending = false;
                }
            }
            else if (m_MatroxCardCount == 1)
            {
                if (m_SdiConfigHelper.CardAIsValid)
                {
                    ConnectorCardAComboBox.SelectedIndex = m_SdiConfigHelper.CardAInputCount;
                    ConnectorChangesPending = false;
                }
            }
            if (ConnectorChangesPending)
            {
                OpenMsgBox("Revert Error", "Current card configuration is unknown, please apply your desired mapping.");
            }
        }

        private void ApplyConnectorChangesButton_Click(object sender, RoutedEventArgs e)
        {
            // Starts as true so that a card count other than one or two, or a missing helper, is
            // treated as a mismatch.
            bool cardCountMismatch = true;
            if (m_MatroxCardCount == 2)
            {
                cardCountMismatch = string.IsNullOrEmpty(m_SdiConfigHelper?.CardASerial) || string.IsNullOrEmpty(m_SdiConfigHelper?.CardBSerial);
            }
            else if (m_MatroxCardCount == 1)
            {
                cardCountMismatch = string.IsNullOrEmpty(m_SdiConfigHelper?.CardASerial);
            }

            if (cardCountMismatch)
            {
                // This flag lets SectionButtons_Click allow the exit button without redirecting to
                // the connectors tab.
                m_CardChangeError = true;
                OpenMsgBox("Connector Map Error", "Unable to apply connector mapping. Make sure that the card drivers are correctly installed.");
                return;
            }

            if (ConnectorCardAComboBox.SelectedItem == null)
            {
                OpenMsgBox("Card A Selection", "Please select a valid mapping for Card A.");
                return;
            }

            if (m_MatroxCardCount == 2 && ConnectorCardBComboBox.SelectedItem == null)
            {
                OpenMsgBox("Card B Selection", "Please select a valid mapping for Card B.");
                return;
            }

            // Mappings are keyed by card serial; if both cards report the same serial,
            // Dictionary.Add throws an ArgumentException.
            Dictionary<string, SDIConfigEntry> cardConfigs = new Dictionary<string, SDIConfigEntry>();
            cardConfigs.Add(m_SdiConfigHelper.CardASerial, ConnectorCardAComboBox.SelectedItem as SDIConfigEntry);
           
            if (m_MatroxCardCount == 2)
            {
                cardConfigs.Add(m_SdiConfigHelper.CardBSerial, ConnectorCardBComboBox.SelectedItem as SDIConfigEntry);
            }
            ChangeCardConfiguration(cardConfigs);
            // Pending is cleared once the change has been handed on, whether or not prepare
            // succeeded inside ChangeCardConfiguration.
            ConnectorChangesPending = false;
        }

        private void ClearSearchBoxButton_Click(object sender, RoutedEventArgs e)
        {
            DriveSearchTextBox.Text = string.Empty;
            // Marking the click handled stops it from reaching parent elements.
            e.Handled = true;
        }

        /// <summary>
        /// Opens the updater window as a modal dialog centred on the screen, with this window
        /// passed to it.
        /// </summary>
        private void UpdateIxtezoButton_Click(object sender, RoutedEventArgs e)
        {
            var updater = new UpdaterProgressWindow(LocalizedString.GetStringResource("UpdateIxtezo"), this);
            updater.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            updater.ShowDialog();
        }

        /// <summary>
        /// Deactivates every license ticket held in local containers after confirmation. On success
        /// the application shuts down; on failure a message is shown and the application keeps
        /// running.
        /// </summary>
        private async void DeactivateProducts(object sender, RoutedEventArgs e)
        {
            var containers = GetContainers();

            var localContainers = containers.Where(x => x.IsLocal);
            // Where never returns null, so in practice the Count() check decides whether any local
            // container exists.
            if (localContainers == null || localContainers.Count() == 0)
            {
                DialogModel.OpenDialog(new MessageDialogModel(LocalizedString.GetStringResource("ProductRegistration"), LocalizedString.GetStringResource("ProductIsNotRegistered")), Application.Current.MainWindow);
                return;
            }

            // Collects ticket ids across all local containers; with no tickets there is nothing to
            // deactivate, so the user is told and the method stops.
            var ticketCodes = localContainers.SelectMany(x => x.AssociatedTicketIds);
            if (!ticketCodes.Any())
            {
                DialogModel.OpenDialog(new MessageDialogModel(LocalizedString.GetStringResource("ProductRegistration"), LocalizedString.GetStringResource("NoActiveLicensesFound")), Application.Current.MainWindow);
                return;
            }

            bool confirmed = DialogModel.OpenDialog(new OkCancelDialog(LocalizedString.GetStringResource("DeactivateAllLicensesOnThisMachineAndCloseTheApplication"), LocalizedString.GetStringResource("ProductRegistration")), Application.Current.MainWindow).DialogResult.Value;
            if (!confirmed)
            {
                return;
            }

            // The controller is built for the configured product type, with two false flags and
            // the default product category.
            var controller = new VizLicCntlr(m_ProductConfig.ProductType, false, false, default(ProductCategory));
            bool success = await controller.DeactivateLicenses(localContainers.Where(x => x.IsLocal).ToList());
            if (success)
            {
                DialogModel.OpenDialog(new MessageDialogModel(LocalizedString.GetStringResource("ProductRegistration"), LocalizedString.GetStringResource("LicensesWereDeactivatedSuccessfully")), Application.Current.MainWindow);
                Application.Current.Shutdown();
            }
            else
            {
                DialogModel.OpenDialog(new MessageDialogModel(LocalizedString.GetStringResource("ProductRegistration"), LocalizedString.GetStringResource("FailedToDeactivateLicenses")), Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// Loads the video format from the chosen preset. Comparing IsEmpty with false skips both a
        /// null payload, where ?. yields null, and an empty one.
        /// </summary>
        private void PresetComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (VideoFormat != null && SelectedSessionPreset != null)
            {
                if (SelectedSessionPreset.Payload?.IsEmpty == false)
                {
                    VideoFormat.LoadFromXml(SelectedSessionPreset.Payload);
                }
            }
        }
    }
}
