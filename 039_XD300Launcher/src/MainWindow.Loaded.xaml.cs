/*
 * Builds and drives the launcher's main window once it has loaded. MainWindow_Loaded arranges the
 * drive selector, window position, the splash windows on secondary screens, the two jewel rings,
 * the video format defaults, the keyboard indicator groups and the session lists, and then opens
 * either the new-session or the open-session panel. UpdateVolumesCombo is reused after drive
 * changes and after a session restore to keep the volume combo pointed at the current sessions
 * drive. Import and export handlers size their dialogs from saved user settings. A restore reads a
 * session name out of a zip backup, asks before overwriting an existing session, hands the archive
 * to a BackupAgent, and refreshes the session lists when the agent finishes.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Xml.XPath;
using System.Xml.Linq;
using System.Windows.Controls;
using System.IO;
using Ionic.Zip;
using System.Security.AccessControl;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Runtime.Versioning;
using System.Windows.Controls.Primitives;
using System.Linq;
using Components.UI.Styles;
using Components.UI.Config;
using Screen = System.Windows.Forms.Screen;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Admin;
using Microsoft.Win32.SafeHandles;
using Framework.UI.Graphics;

namespace XD300_Launcher
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {

        private void OnMainWindowExit(object sender, ExitEventArgs e)
        {
            // The exiting flag is set before SystemUtilities.KillAllPDFs is called, so other code
            // that checks m_IsExiting already sees the shutdown while that call runs.
            m_IsExiting = true;
            SystemUtilities.KillAllPDFs();
        }

        /// <summary>
        /// Window message hook, registered in MainWindow_Loaded once the window handle exists. It
        /// only acts on mouse activation while an application launch is in progress. Every other
        /// message returns zero with handled left false, so WPF still processes it normally.
        /// </summary>
        public IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_MOUSEACTIVATE && m_LaunchingApplication)
            {
                handled = true;
                // For WM_MOUSEACTIVATE, a return value of 3 (MA_NOACTIVATE) tells Windows not to
                // activate this window on the click, so the launcher does not take focus from the
                // program being started.
                return new IntPtr(3);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Scans a fixed Program Files folder for add-ons. A subdirectory counts only if it holds
        /// an executable with its own name; for example, a folder ending in "Tool" needs
        /// "Tool\Tool.exe". Each match is appended to AddonsList. The result decides whether the
        /// start ring gets a sixth jewel.
        /// </summary>
        private bool FindAddOns()
        {
            bool bFoundAddons = false;
            string addonPath = "C:\\Program Files\\ZennoNia\\ZennoNia 3Play\\AddOns";

            // If the folder is missing, the method returns false and neither AddonsList nor
            // HasAddons is touched.
            if(Directory.Exists(addonPath))
            {
                string[] files = Directory.GetDirectories(addonPath);
                foreach (string filePath in files)
                {
                    string fileName = Path.GetFileNameWithoutExtension(filePath);
                    string executablePath = filePath + "\\" + fileName + ".exe";
                    if(File.Exists(executablePath))
                    {
                        AddonsList.Add(fileName);
                        bFoundAddons = true;
                        // HasAddons is only ever set to true here, never cleared, so it reflects
                        // whether any add-on was found in this scan or in an earlier one.
                        HasAddons = true;
                    }
                }
            }
            return bFoundAddons;
        }

        private void Drives_CollectionChanged(object sender, EventArgs e)
        {
            UpdateVolumesCombo();
        }

        /// <summary>
        /// Fills the new-session volume combo. It shows a one-item placeholder and disables
        /// New_Stack when no drives exist, and otherwise binds the live drive list and selects the
        /// drive holding the sessions root. It returns early if the combo has not been created yet.
        /// </summary>
        private void UpdateVolumesCombo()
        {
            if (NewSessionVolumeCombo == null)
                return;
            if (LocalDrives.Drives.Count() < 1)
            {
                ObservableCollection<String> items = new ObservableCollection<String>();
                items.Add("No Available Drives");

                // The ItemsSource type check means the placeholder is assigned only when the combo
                // is not already showing a string list, so repeated calls do not rebuild the
                // source or reset its selection.
                if(NewSessionVolumeCombo.ItemsSource == null || NewSessionVolumeCombo.ItemsSource.GetType() != typeof(ObservableCollection<String>))
                {
                    NewSessionVolumeCombo.ItemsSource = items;
                    New_Stack.IsEnabled = false;
                }
                    
                // When no drives exist and an item is already selected, nothing more changes.
                // Otherwise the lone placeholder at index 0 is selected.
                if (NewSessionVolumeCombo.SelectedItem == null)
                {
                    NewSessionVolumeCombo.SelectedIndex = 0;
                    return;
                }
            }
            else
            {
                // Rebinding happens only when the current source is not already a drive
                // collection, for example when switching back from the placeholder. This is also
                // the only branch that re-enables New_Stack.
                if (NewSessionVolumeCombo.ItemsSource == null || NewSessionVolumeCombo.ItemsSource.GetType() != typeof(ObservableCollection<NTDriveInfo>))
                {
                    NewSessionVolumeCombo.ItemsSource = LocalDrives.Drives;
                    New_Stack.IsEnabled = true;
                }
                    
                foreach(NTDriveInfo drive in LocalDrives.Drives)
                {
                    // The drive letter char becomes a root path. For example, 'D' becomes "D:\\".
                    // If that root does not exist on this machine, the first drive's Name is used
                    // instead, so some drive still matches.
                    string sessionsRoot = m_SessionsDrive.ToString();
                    if (sessionsRoot != string.Empty)
                        sessionsRoot += ":\\";
                    if (Directory.Exists(sessionsRoot) == false)
                        sessionsRoot = LocalDrives.Drives[0].Name;
                    // Matching uses Contains on the drive name, so a drive named "D:\\" matches
                    // the root "D:\\". If several drives match, the last one in the loop ends up
                    // selected.
                    if (drive.Name.Contains(sessionsRoot))
                    {
                        NewSessionVolumeCombo.SelectedItem = drive;
                    }
                }

                // Falls back to the first drive when nothing matched, so the combo never sits with
                // no selection while drives exist.
                if(NewSessionVolumeCombo.SelectedItem == null && LocalDrives.Drives.Count() > 0)
                {
                    NewSessionVolumeCombo.SelectedItem = LocalDrives.Drives[0];
                }
            }
        }

        /// <summary>
        /// Loaded handler that sets up the whole launcher UI. DisplayManager.Initialize runs before
        /// the m_Loaded guard, so it runs on every Loaded event, while the rest is skipped once
        /// m_Loaded is set. Nothing below runs inside the designer.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            DisplayManager.Initialize();
            if (m_Loaded)
                return;
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                return;

            #region Setup Volume Selector
            // Multidrive products show the per-drive sessions control and the volume combo, and
            // hide the single open-session box. Other products get the reverse layout.
            if (m_ProductConfig.CanUseMultidrive())
            {
                DriveSessionsControl_850.Visibility = Visibility.Visible;

                OpenSession_300.Visibility = Visibility.Collapsed;
                TheOpenSessionBox.Visibility = Visibility.Collapsed;
                NewSessionVolumeCombo.Visibility = Visibility.Visible;
                NewSessionVolumeLabel.Visibility = Visibility.Visible;
            }
            else
            {
                DriveSessionsControl_850.Visibility = Visibility.Collapsed;

                OpenSession_300.Visibility = Visibility.Visible;
                NewSessionVolumeCombo.Visibility = Visibility.Collapsed;
                NewSessionVolumeLabel.Visibility = Visibility.Collapsed;
            }

            // Runs after the visibility is set, so the combo starts with a valid source and
            // selection whichever layout is in use.
            UpdateVolumesCombo();

            #endregion
            // If the window's top-left corner falls outside the primary display's current bounds,
            // the window is restored, moved to 0,0 and maximized again. Setting Normal first is
            // required, because Top and Left only move a window that is not maximized; maximizing
            // afterwards then happens on the primary screen.
            if (!DisplayManager.PrimaryDisplay.CurrentDisplayMode.Bounds.Contains(new System.Drawing.Point((int)Left, (int)Top)))
            {
                WindowState = WindowState.Normal;
                Top = 0;
                Left = 0;
                WindowState = WindowState.Maximized;
            }

            // The hook can only be added here because the window handle exists once the window has
            // loaded.
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            HwndSource.FromHwnd(hwnd).AddHook(WndProc);

            //create the list of splash screens
            m_appSplashList = new IxtezoSplashWindow[Screen.AllScreens.Count()];
            // Both arrays are sized to the current screen count, and index i in each matches
            // Screen.AllScreens[i].
            m_otherScreensSplashList = new IxtezoSplashWindow[Screen.AllScreens.Count()];
            for (int i = 0; i < Screen.AllScreens.Count(); i++)
            {
                Screen curScreen = Screen.AllScreens[i];
                if (m_otherScreensSplashList[i] != null)
                {
                    //Close if about anything was displayed there already
                    m_otherScreensSplashList[i].Close();
                    m_otherScreensSplashList[i] = null;
                }
                // Only non-primary screens get a splash window. The primary screen's slot stays
                // null because the main window covers that screen.
                if (!curScreen.Primary)
                {
                    IxtezoSplashWindow splashScreen = new IxtezoSplashWindow(true);
                    IxtezoSplashWindow.EnableSplashScreen(splashScreen, curScreen);
                    m_otherScreensSplashList[i] = splashScreen;
                }
            }
           
            this.Focus();

            //Display warning if resolution is too small
            DisplayManager.CheckResolutionAndShowWarning(this, m_ProductConfig.MinimumResX, m_ProductConfig.MinimumResY, WARNING_RESOLUTION_X, WARNING_RESOLUTION_Y);
            // Subscribes to application exit so that OnMainWindowExit runs at shutdown.
            System.Windows.Application.Current.Exit += new ExitEventHandler(OnMainWindowExit);

            #region New Session Controls set up

            // Both rings share the same select, unselect and execute handlers, so those handlers
            // must work out from the sender which ring raised the event.
            TheOpenSessionBox.RestoreSessionClicked += Restore_Session_Click;
            StartRing.JewelSelected += JewelSelected;
            StartRing.JewelUnselected += JewelUnselected;
            StartRing.JewelExecuted += JewelExecuted;
            ApplicationsRing.JewelSelected += JewelSelected;
            ApplicationsRing.JewelUnselected += JewelUnselected;
            ApplicationsRing.JewelExecuted += JewelExecuted;

            BitmapImage[] jewels;
            // FindAddOns decides the array size. With add-ons there are 6 slots and index 5 holds
            // the add-on jewel; otherwise there are 5 slots. Indices 0 to 4 are filled the same
            // way in both cases.
            if (FindAddOns())
            {
                jewels = new BitmapImage[6];
                jewels[5] = new BitmapImage(new Uri("pack://application:,,,/Application.XDControlPanel.Replay;component/Images/Jewel_AddOn.PNG"));
            }
            else
            {
                jewels = new BitmapImage[5];
            }
            jewels[0] = new BitmapImage(new Uri("pack://application:,,,/Application.XDControlPanel.Replay;component/Images/Jewel_New.PNG"));
            jewels[1] = new BitmapImage(new Uri("pack://application:,,,/Application.XDControlPanel.Replay;component/Images/Jewel_Open.PNG"));
            jewels[2] = new BitmapImage(new Uri("pack://application:,,,/Application.XDControlPanel.Replay;component/Images/Jewel_Shutdown.PNG"));
            jewels[3] = new BitmapImage(new Uri("pack://application:,,,/Application.XDControlPanel.Replay;component/Images/Jewel_Utilities.PNG"));
            jewels[4] = new BitmapImage(new Uri("pack://application:,,,/Application.XDControlPanel.Replay;component/Images/Jewel_Documentation.PNG"));

            StartRing.SetNewJewels(jewels);

            //Increases performance of Jewel rotation animation
            foreach (BitmapImage bmi in jewels)
            {
                // Freezing makes each BitmapImage read-only, so it can no longer be changed after
                // being handed to the ring.
                bmi.Freeze();
            }

            // For the product whose GenericName matches this string, the applications ring gets
            // only the first two jewels. All other products get four.
            if (m_ProductConfig.GenericName == "3Play")
            {
                jewels = new BitmapImage[2];
                jewels[0] = new BitmapImage(new Uri("pack://application:,,,/Application.XDControlPanel.Replay;component/Images/Jewel_Live.PNG"));
                jewels[1] = new BitmapImage(new Uri("pack://application:,,,/Application.XDControlPanel.Replay;component/Images/Jewel_Manage.PNG"));
            }
            else
            {
                jewels = new BitmapImage[4];
                jewels[0] = new BitmapImage(new Uri("pack://application:,,,/Application.XDControlPanel.Replay;component/Images/Jewel_Live.PNG"));
                jewels[1] = new BitmapImage(new Uri("pack://application:,,,/Application.XDControlPanel.Replay;component/Images/Jewel_Manage.PNG"));
                jewels[2] = new BitmapImage(new Uri("pack://application:,,,/Application.XDControlPanel.Replay;component/Images/Jewel_SpeedEDIT.PNG"));
                jewels[3] = new BitmapImage(new Uri("pack://application:,,,/Application.XDControlPanel.Replay;component/Images/Jewel_LiveText.PNG"));
            }

            //Increases performance of Jewel rotation animation
            foreach (BitmapImage bmi in jewels)
            {
                bmi.Freeze();
            }

            ApplicationsRing.SetNewJewels(jewels);
            this.Focus();

            // A saved last_new_session_format element restores the previous format choice. Without
            // one, the product configuration picks 4K p30 or HD as the default.
            XElement sessionVideoSettings = UserHandler.GetUserHandler().GetXmlElement("last_new_session_format");
            if (sessionVideoSettings != null)
                VideoFormat.LoadFromXml(sessionVideoSettings);
            else
            {
                if (m_ProductConfig.DefaultsTo4kp30)
                    VideoFormat.Is4kp30Selected = true;
                else
                    VideoFormat.IsHdSelected = true;
            }

            if (!m_ProductConfig.UsesTimecodePanel)
                ProductionTime_grid.Visibility = Visibility.Collapsed;
            if (!m_ProductConfig.CanUseMultidrive())
                Volume_grid.Visibility = Visibility.Collapsed;
            // The new-session panel's four keyboard indicators are grouped horizontally. The
            // live-text and speed-edit panels each get their own two-item group below.
            m_NewSessionKeyboardIndicators = new HorizontalIndicatorGroup();
            m_NewSessionKeyboardIndicators.Add(SessionNameIndicator);
            m_NewSessionKeyboardIndicators.Add(StartIndicator);
            m_NewSessionKeyboardIndicators.Add(Redundancy_4ch_Indicator);
            m_NewSessionKeyboardIndicators.Add(Redundancy_8ch_Indicator);

            // The redundancy options appear only when a base configuration exists and reports more
            // than four inputs. A null configuration hides them.
            if (ThreePlayBaseConfig != null && ThreePlayBaseConfig.NumInputs > 4)
                Redundancy_Config_grid.Visibility = Visibility.Visible;
            else
                Redundancy_Config_grid.Visibility = Visibility.Collapsed;

            m_LiveTextKeyboardIndicators = new KeyboardIndicatorGroup();
            m_LiveTextKeyboardIndicators.Add(LTNameIndicator);
            m_LiveTextKeyboardIndicators.Add(StartLiveTextIndicator);
            m_SpeedEditKeyboardIndicators = new KeyboardIndicatorGroup();
            m_SpeedEditKeyboardIndicators.Add(SENameIndicator);
            m_SpeedEditKeyboardIndicators.Add(StartSpeedEditIndicator);

            using (RegistryKey key = GetLocalMachineRegistryKey(ADMIN_SCREEN_REGISTRY_PATH_VIZ, ADMIN_SCREEN_REGISTRY_PATH_NT))
            {
                if (key != null)
                {
                    key.GetValue("format_name");
                }
            }

            if(m_ProductConfig.UsingMatroxSdiCard)
            {
                //Arrange Matrox based IO mapping groups
                RadioButton[] rdioBtnArray = new RadioButton[] { SixInTwoOut_RadioButton, FourInFourOut_RadioButton, EightInZeroOut_RadioButton };
                for (int index = 0; index < rdioBtnArray.Length; index++)
                {
                    // Each radio button's Tag must hold an integer input count, or int.Parse
                    // throws. The outputs take whatever is left: a tag of 6 gives MAX_NUM_CHANNELS
                    // minus 6 outputs. The array index is stored with each group.
                    int inputChannels = int.Parse(rdioBtnArray[index].Tag.ToString());
                    int outputChannels = MAX_NUM_CHANNELS - inputChannels;
                    m_matroxIOGroups.Add(new MatroxIOGroup(inputChannels, outputChannels, index, rdioBtnArray[index]));
                }
            }
            
            // Pairs each redundancy checkbox with its indicator, passing the value 2 in both
            // cases. The array is built before SetConnectorIOConfig is called.
            m_ControlIndicatorPairs = new ControlIndicatorPair[] { new ControlIndicatorPair(Redundancy_4ch_Checkbox, Redundancy_4ch_Indicator, 2),
                new ControlIndicatorPair(Redundancy_8ch_Checkbox, Redundancy_8ch_Indicator, 2)};
            SetConnectorIOConfig();
            

            // Fills the session name box with a name produced by GetUniqueDefaultSessionName,
            // meant to be unique.
            Session_Name1.Text = GetUniqueDefaultSessionName();

            // Both session lists are filled before the open-session item count is checked further
            // down, which decides the starting panel.
            TheOpenSessionBox.Populate(RetrieveSessionsPath());
            DriveSessionsControl_850.RefreshList();

            PopulateTemplates();

            if (m_ProductConfig.CanConfigureNDICodecQuality)
            {
                // A stored quality is applied only when it is non-blank and parses as a double. It
                // is then clamped to 100 through 200; for example, "250" becomes 200 and "50"
                // becomes 100. Unparseable text leaves the current value and the control
                // unchanged.
                string profile = UserHandler.GetUserHandler().GetAttribute(NDI_OUTPUT_QUALITY);
                if (Components.UI.Controls.ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(profile))
                {
                    double quality = 100;
                    if (double.TryParse(profile, out quality))
                    {
                        NDIOutCodecQuality = Math.Clamp(quality, 100, 200);
                        NDIOutCodecQualityCtrl.UpdateControls();
                    }
                }
                
            }

            //If format not selected... select the default format of the last session found or default to HD
            if (VideoFormat != null && 
                VideoFormat.IsSdSelected == false && 
                VideoFormat.IsHdSelected == false && 
                VideoFormat.Is4kp30Selected == false &&
                sessionVideoSettings == null)
            {
                // A final fallback: when nothing was restored from saved settings and no format
                // flag ended up set, HD is selected.
                VideoFormat.IsHdSelected = true;
            }
            UpdateDriveSessionVisibilityBinding();

            // The new-session panel opens when the open-session box lists one item or none, or for
            // the named product. Otherwise the open-session panel opens. m_HideNewMenu records
            // which case applied.
            if ((TheOpenSessionBox.Items.Count <= 1 || m_ProductConfig.GenericName == "3Play"))
            {
                NewSessionClicked(NewSessionButton, null);
                m_HideNewMenu = false;
            }
            else
            {
                OpenSessionClicked(OpenSessionButton, null);
                m_HideNewMenu = true;
            }

            // The startup splash is closed only after all setup above has finished, so it stays up
            // while the window is prepared.
            if (m_startupSplashScreen != null)
            {
                m_startupSplashScreen.Close();
                m_startupSplashScreen = null;
            }

            // Subscribed last, so display changes are not handled until setup has finished.
            SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;
            #endregion
        }

        /// <summary>
        /// Handles a change in display settings by hiding the window and showing it again, but only
        /// if it was visible. The hidden state is read before the dispatcher call, because HideThis
        /// changes it. Dispatcher.Invoke moves the work onto the UI thread, since SystemEvents may
        /// raise this event on another thread.
        /// </summary>
        private void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            bool wasMainWindowHidden = m_MainWindowIsHidden;
            Dispatcher.Invoke(new Action(() =>
            {
                HideThis(0);
                if (!wasMainWindowHidden)
                {
                    ActivateThis();
                }
            }));
        }

        private void Import_Media_Click(object sender, RoutedEventArgs e)
        {
            // Import needs an open session, so the click does nothing when no session name is set.
            if (string.IsNullOrEmpty(m_SessionName))
                return;
            if (m_ProductConfig.UsesImportMedia)
            {
                // The dialog's position and size come from the ImportMedia_Settings attributes.
                // Each attribute is applied only if present.
                Import_Media_Dialog dialog = new Import_Media_Dialog();
                bool left = false;
                bool top = false;

                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                if (!string.IsNullOrEmpty(UserHandler.GetUserHandler().GetAttribute("WindowLeft", "ImportMedia_Settings")))
                {
                    left = true;
                    dialog.Left = Framework.UI.FixedConvert.ToDouble(UserHandler.GetUserHandler().GetAttribute("WindowLeft", "ImportMedia_Settings"));
                }
                if (!string.IsNullOrEmpty(UserHandler.GetUserHandler().GetAttribute("WindowTop", "ImportMedia_Settings")))
                {
                    top = true;
                    dialog.Top = Framework.UI.FixedConvert.ToDouble(UserHandler.GetUserHandler().GetAttribute("WindowTop", "ImportMedia_Settings"));
                }
                // Manual placement is used only when both a saved left and a saved top exist. With
                // just one, the dialog stays centered on screen, and that single saved coordinate
                // has no effect.
                if (left && top)
                {
                    dialog.WindowStartupLocation = WindowStartupLocation.Manual;
                }
                if (!string.IsNullOrEmpty(UserHandler.GetUserHandler().GetAttribute("WindowWidth", "ImportMedia_Settings")))
                    dialog.Width = Framework.UI.FixedConvert.ToDouble(UserHandler.GetUserHandler().GetAttribute("WindowWidth", "ImportMedia_Settings"));
                if (!string.IsNullOrEmpty(UserHandler.GetUserHandler().GetAttribute("WindowHeight", "ImportMedia_Settings")))
                    dialog.Height = Framework.UI.FixedConvert.ToDouble(UserHandler.GetUserHandler().GetAttribute("WindowHeight", "ImportMedia_Settings"));

                dialog.Owner = this;
                dialog.ShowDialog();
            }
            else
            {
                // Without the import dialog, selected files are copied into the session through
                // BackupAgent. Files that already belong to the session are skipped, and so are
                // imports that return an empty path.
                OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                dialog.RestoreDirectory = true;
                dialog.Title = Framework.UI.Localization.LocalizedString.GetStringResource("ImportExternalMedia");
                dialog.Filter = "Media Files (*.*)|*.*";
                dialog.Multiselect = true;
                if (dialog.ShowDialog().Value)
                {
                    BackupAgent backupAgent = new BackupAgent(m_SessionName);
                    List<string> autoOpenedPaths = new List<string>();
                    foreach (string fileName in dialog.FileNames)
                    {
                        if (!backupAgent.IsFileInternalToSession(fileName))
                        {
                            string importedPath = backupAgent.Import(fileName);
                            if (string.IsNullOrEmpty(importedPath) == false)
                            {
                                string directoryPath = System.IO.Path.GetDirectoryName(importedPath);
                                //We want to open first one of each type of directory
                                if (!string.IsNullOrEmpty(directoryPath) && !autoOpenedPaths.Contains(directoryPath))
                                {
                                    OpenExplorerWindow(directoryPath); 
                                    autoOpenedPaths.Add(directoryPath);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the import dialog's placement rules using the ExportMedia_Settings attributes.
        /// It then passes the product configuration, the launcher path, the sessions path and the
        /// current session name to the dialog before showing it modally.
        /// </summary>
        private void Export_Media_Click(object sender, RoutedEventArgs e)
        {
            Export_Media_Dialog_3Play dialog = new Export_Media_Dialog_3Play();
            bool left = false;
            bool top = false;

            dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            if (!string.IsNullOrEmpty(UserHandler.GetUserHandler().GetAttribute("WindowLeft", "ExportMedia_Settings")))
            {
                left = true;
                dialog.Left = Framework.UI.FixedConvert.ToDouble(UserHandler.GetUserHandler().GetAttribute("WindowLeft", "ExportMedia_Settings"));
            }
            if (!string.IsNullOrEmpty(UserHandler.GetUserHandler().GetAttribute("WindowTop", "ExportMedia_Settings")))
            {
                top = true;
                dialog.Top = Framework.UI.FixedConvert.ToDouble(UserHandler.GetUserHandler().GetAttribute("WindowTop", "ExportMedia_Settings"));
            }
            if (left && top)
            {
                dialog.WindowStartupLocation = WindowStartupLocation.Manual;
            }
            if (!string.IsNullOrEmpty(UserHandler.GetUserHandler().GetAttribute("WindowWidth", "ExportMedia_Settings")))
                dialog.Width = Framework.UI.FixedConvert.ToDouble(UserHandler.GetUserHandler().GetAttribute("WindowWidth", "ExportMedia_Settings"));
            if (!string.IsNullOrEmpty(UserHandler.GetUserHandler().GetAttribute("WindowHeight", "ExportMedia_Settings")))
                dialog.Height = Framework.UI.FixedConvert.ToDouble(UserHandler.GetUserHandler().GetAttribute("WindowHeight", "ExportMedia_Settings"));

            dialog.ProductConfig = m_ProductConfig;
            dialog.LauncherPath = m_launcherPath;
            dialog.SessionPath = m_SessionsPath;
            dialog.SessionName = m_SessionName;

            dialog.Owner = this;
            dialog.ShowDialog();
        }

        private void TemplateSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The video and resolution grids are editable only when no template is chosen (index
            // -1) or the first entry is chosen (index 0). Picking any later template, index 1 or
            // higher, locks them.
            Video_grid.IsEnabled = Resolution_grid.IsEnabled = TemplateCombo.SelectedIndex < 1;
        }

        private void SessionSetting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no VideoFormat the warning is turned off instead of throwing.
            ShowNonstandardWarning = VideoFormat?.IsNonstandard ?? false;
        }

        /// <summary>
        /// Restores a session from a zip backup. When the sender is an OpenSessionBox with a drive
        /// letter, the sessions and media drives are switched to that drive first. If that drive's
        /// path does not exist, the click stops silently before any file dialog appears.
        /// </summary>
        private void Restore_Session_Click(object sender, EventArgs e)
        {
            OpenSessionBox openSessionBox = sender as OpenSessionBox;
            if(openSessionBox != null)
            {
                if(openSessionBox.DriveLetter != string.Empty)
                {
                    if(Directory.Exists(openSessionBox.DriveLetter))
                    {
                        // Both drives take the first character of the drive letter, in upper case,
                        // so the two low-space checks below test the same drive.
                        m_SessionsDrive = char.ToUpper(openSessionBox.DriveLetter[0]);
                        m_MediaDrive = char.ToUpper(openSessionBox.DriveLetter[0]);
                        #region Low Storage Warnings

                        // Warns when less than 60 megabytes are free. The warning does not stop
                        // the restore.
                        if (Components.UI.Config.DiskSpaceChecker.MegabytesOnDriveForPath(m_SessionsDrive + ":\\") < 60)
                            DialogModel.OpenDialog(new Components.UI.WindowedControls.DisplayWarningDialogNoCancel("Low Drive Space",
                                "Media Drive Disk Space is Very Low on " + m_SessionsDrive.ToString() + ":\\.  \nMany features of " + Framework.UI.Admin.ProductConfigRetriever.ProductName + " will not function with a full drive."), this);
                        if (Components.UI.Config.DiskSpaceChecker.MegabytesOnDriveForPath(m_MediaDrive + ":\\") < 60)
                            DialogModel.OpenDialog(new Components.UI.WindowedControls.DisplayWarningDialogNoCancel("Low Drive Space",
                                "Media Drive Disk Space is Very Low on " + m_MediaDrive.ToString() + ":\\.  \nMany features of " + Framework.UI.Admin.ProductConfigRetriever.ProductName + " will not function with a full drive."), this);

                        #endregion

                        // Settings are saved before the launcher XML and sessions path are
                        // reloaded with true, so the reloads see the new drive. The combo is then
                        // resynced to it.
                        SerializeSettings();
                        m_Launcher = RetrieveLauncherXML(true);
                        m_SessionsPath = RetrieveSessionsPath(true);
                        UpdateVolumesCombo();
                    }
                    else
                    {
                        return;
                    }
                }
            }
            OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.RestoreDirectory = true;
            dialog.Title = Framework.UI.Localization.LocalizedString.GetStringResource("RestoreSession");
            dialog.Filter = "Session Backup Files (*.Zip)|*.Zip";
            dialog.Multiselect = true;
            // Only the dialog's FileName, the first selected file, is used, and it must still
            // exist on disk.
            if (dialog.ShowDialog().Value && File.Exists(dialog.FileName))
            {
                Mouse.OverrideCursor = Cursors.Wait;
                m_SessionName = null;
                ZipFile zip = new ZipFile(dialog.FileName);
                foreach (ZipEntry entry in zip.Entries)
                {
                    // A session name is taken from an entry whose first path segment is
                    // "sessions", in any case, and whose last dot-separated part is "session". For
                    // example, "Sessions/Game1.session" gives "Game1". If several entries match,
                    // the last one wins.
                    string[] parts = entry.FileName.Split('/');
                    if (parts.Count() > 0 && parts[0].ToLower() == "sessions")
                    {
                        string[] subparts = parts[parts.Count()-1].Split('.');
                        if (subparts.Count() > 0 && subparts.Last().ToLower() == "session")
                        {
                            m_SessionName = subparts.First();
                        }
                    }
                }
                if(m_SessionName == null)
                {
                    DialogModel.OpenDialog(new Components.UI.WindowedControls.DisplayWarningDialogNoCancel("Session Error",
                        "No Session File Found in Backup Archive."), this);
                }
                else if (SessionExists(m_SessionName))
                {
                    // Overwrite prompt shown in a popup over this window. The window is disabled
                    // until either button is pressed. Only the Overwrite button goes on to
                    // restore.
                    Common_Dialog dialog1 = new Common_Dialog();
                    dialog1.Focusable = true;
                    dialog1.Dialog_Title.Content = Framework.UI.Localization.LocalizedString.GetStringResource("SessionExists");
                    dialog1.Dialog_Message.Text = m_SessionName;
                    dialog1.Dialog_Warning.Text = Framework.UI.Localization.LocalizedString.GetStringResource("SessionWithSameNameExistsCommaOverwriteQmark");
                    dialog1.Button_1.Content = Framework.UI.Localization.LocalizedString.GetStringResource("Cancel");
                    dialog1.Button_2.Content = Framework.UI.Localization.LocalizedString.GetStringResource("Overwrite");
                    Popup popup = new Popup();
                    IsEnabled = false;
                    dialog1.Button_1.Click += (sender2, e2) => 
                    {
                        IsEnabled = true;
                        popup.IsOpen = false;
                        e2.Handled = true;
                    };
                    dialog1.Button_2.Click += (sender2, e2) => 
                    {
                        IsEnabled = true;
                        popup.IsOpen = false;
                        e2.Handled = true;
                        // The handler reads m_SessionName when the button is clicked, not when the
                        // popup was built.
                        RestoreSession(m_SessionName, dialog.FileName);
                    };
                    popup.Placement = PlacementMode.Center;
                    popup.PlacementTarget = this;
                    popup.Child = dialog1;
                    popup.IsOpen = true;
                }
                else
                {
                    RestoreSession(m_SessionName, dialog.FileName);
                }
                // The popup is not modal, so the wait cursor is cleared right away, even while the
                // overwrite choice is still open.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// If CreateLauncherScript returns false, an out-of-disk-space warning is shown and nothing
        /// is restored. Otherwise the launcher configuration is parsed for the session, and the
        /// archive is restored by a BackupAgent. RestoreFinished runs when the agent raises
        /// Finished.
        /// </summary>
        private void RestoreSession(string sessionName, string fileName)
        {
            if(!CreateLauncherScript())
            {
                DialogModel.OpenDialog(new Components.UI.WindowedControls.DisplayWarningDialogNoCancel("Session Error",
                        "Operation Could Not Be Completed, Out of Disk Space."), this);
                return;
            }
            new ConfigParser(m_ProductConfig.Name, sessionName, null).Parse(m_Launcher, false);
            BackupAgent backupAgent = new BackupAgent(sessionName);
            backupAgent.Finished += RestoreFinished;
            backupAgent.Restore(fileName);
        }

        /// <summary>
        /// Refreshes both session lists and the template list, so the restored session shows up in
        /// them.
        /// </summary>
        private void RestoreFinished(object sender, EventArgs e)
        {
            TheOpenSessionBox.Populate(RetrieveSessionsPath());
            DriveSessionsControl_850.RefreshList();
            PopulateTemplates();
        }
    }
}
