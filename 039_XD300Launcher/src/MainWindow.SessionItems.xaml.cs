/*
 * Provides the launcher window's session and menu interactions: a shared popup text entry used to
 * rename a session or to choose the media or sessions drive, deletion of a session after a
 * confirmation that lists its internal media, hover and click handling that keeps the keyboard
 * indicators in step with the mouse, and the menu buttons' storyboards. OpenTextEntryDialog keeps
 * the dialog, the popup and the original text in fields and attaches the caller's key handler.
 * That handler reads those fields on Enter or Escape, closes the popup and re-enables the window.
 * Drive changes and deletions persist settings with SerializeSettings and then refresh the
 * launcher XML, the sessions path and the affected lists. The IO configurator path and arguments
 * must be set by SetProcessToLaunchOnIOConfig before the launch method runs the configurator off
 * the UI thread and starts the main application back through NetUtilities.InvokeIfNecessary.
 */
namespace XD300_Launcher
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media.Animation;
    using Components.UI.Config;
    using Components.UI.WindowedControls;
    using FrameWork.Win32Utilities;
    using Framework.UI;
    using Framework.UI.Admin;
    using Microsoft.Win32;

    public partial class MainWindow : Window, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Shows a centred popup text entry over placementTarget, prefilled with originalText, and
        /// disables the window until the handler passed in re-enables it on Enter or Escape. The
        /// handler decides what Enter does: OnSessionRenameKeyPressed, OnMediaDriveKeyPressed and
        /// OnSessionDriveKeyPressed all read the fields set here.
        /// </summary>
        void OpenTextEntryDialog(KeyEventHandler handler, string originalText, SessionListBoxItem placementTarget, bool fromPopup)
        {
            // Each call replaces the shared dialog, popup and original-name fields, so only one
            // text entry can be in progress at a time.
            m_CurrentTextEntryDialog = new Rename_Dialog();
            m_CurrentTextEntryDialog.Focusable = true;
            m_CurrentTextEntryDialog.Optional_Text_Entry.Visibility = Visibility.Visible;
            m_CurrentTextEntryDialog.Optional_Text_Entry.Text = originalText;
            // Kept separately from the text box because the rename handler needs the name the
            // session had before the user edited it.
            m_CurrentTextEntryOriginalName = originalText;
            m_CurrentTextEntryPopup = new Popup();
            m_CurrentTextEntryPopup.PlacementTarget = placementTarget;
            // The key handler is attached to the dialog, not the window, so it only sees keys
            // pressed while the entry has focus.
            m_CurrentTextEntryDialog.KeyDown += handler;

            // lock the main window controls while we are entering the new name
            if (fromPopup)
            {
                this.IsEnabled = false;
            }

            m_CurrentTextEntryPopup.Placement = PlacementMode.Center;
            // The popup is as wide as the item it covers, so the entry lines up with the row being
            // edited.
            m_CurrentTextEntryPopup.Width = placementTarget.ActualWidth;
            m_CurrentTextEntryPopup.Child = m_CurrentTextEntryDialog;
            // The popup has to be open before focusing, because an element that is not yet shown
            // cannot take keyboard focus.
            m_CurrentTextEntryPopup.IsOpen = true;

            Keyboard.Focus(m_CurrentTextEntryDialog.Optional_Text_Entry);
            // Selecting all the text lets the first keystroke replace the prefilled value instead
            // of appending to it.
            m_CurrentTextEntryDialog.Optional_Text_Entry.SelectAll();

            // in either case disable this window
            this.IsEnabled = false;
        }

        /// <summary>
        /// Handles Enter and Escape in the rename popup. On Enter the session is renamed only if
        /// the trimmed text passes IsValidSessionName and the popup's target is a
        /// SessionListBoxItem inside an OpenSessionBox. Any other key is left unhandled, so normal
        /// typing reaches the text box.
        /// </summary>
        void OnSessionRenameKeyPressed(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                // The window is re-enabled first, so it is usable again even when the name is
                // rejected and nothing is renamed.
                this.IsEnabled = true;

                // Surrounding spaces are dropped before validation, so an entry of "  Show A "
                // becomes "Show A".
                string newName = m_CurrentTextEntryDialog.Optional_Text_Entry.Text.Trim();
                if (IsValidSessionName(newName))
                {
                    // The popup's placement target was set in OpenTextEntryDialog, and it is the
                    // only way this handler can find the list item that was edited.
                    SessionListBoxItem item = m_CurrentTextEntryPopup.PlacementTarget as SessionListBoxItem;
                    if (item != null)
                    {
                        OpenSessionBox box = item.Parent as OpenSessionBox;
                        if (box != null)
                        {
                            // The old name comes from the field captured when the popup opened,
                            // not from the list item.
                            RenameSession(m_CurrentTextEntryOriginalName, newName);
                            // The box is rebuilt from disk so it shows the renamed folder.
                            box.Populate(m_SessionsPath);
                        }
                    }
                }

                // close the text entry control
                m_CurrentTextEntryPopup.IsOpen = false;
                e.Handled = true;
                return;
            }

            // Escape closes the entry and discards the text without any change.
            if (e.Key == Key.Escape)
            {
                this.IsEnabled = true;

                // close the text entry control
                m_CurrentTextEntryPopup.IsOpen = false;
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Handles Enter and Escape in the media drive popup. Only the first character of the entry
        /// counts, and it is upper-cased, so "e:" and "E" both give 'E'. An empty entry gives '\0',
        /// which fails the range check and shows the invalid-drive warning.
        /// </summary>
        void OnMediaDriveKeyPressed(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                this.IsEnabled = true;

                char newDrive = '\0';
                if (m_CurrentTextEntryDialog.Optional_Text_Entry.Text.Length > 0)
                {
                    newDrive = Char.ToUpperInvariant(m_CurrentTextEntryDialog.Optional_Text_Entry.Text[0]);
                }

                // Only letters D through Z are accepted, so "c" or "1" is rejected with a warning
                // and no setting changes.
                if (newDrive >= 'D' && newDrive <= 'Z')
                {
                    // The drive must report more than 60 megabytes for its root. A drive that
                    // reports less, or that has no space at all, gets the space warning instead.
                    if (DiskSpaceChecker.MegabytesOnDriveForPath(newDrive + ":\\") > 60)
                    {
                        m_MediaDrive = Char.ToUpper(newDrive);
                        // Launcher XML is re-read for the new media drive before the settings are
                        // written, and the utilities box is then rebuilt with both drive letters.
                        m_Launcher = RetrieveLauncherXML(true);
                        SerializeSettings();
                        TheUtilitiesBox.Populate(m_SessionsDrive, m_MediaDrive);
                    }
                    else
                    {
                        DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Drive Space Error", "No space found on Drive " + newDrive + "."), this);
                    }
                }
                else
                {
                    DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Invalid Drive", "Please enter a valid Drive letter D through Z."), this);
                }

                // close the text entry control
                m_CurrentTextEntryPopup.IsOpen = false;
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Escape)
            {
                this.IsEnabled = true;

                // close the text entry control
                m_CurrentTextEntryPopup.IsOpen = false;
                e.Handled = true;
                return;
            }
        }


        /// <summary>
        /// Same entry rules as OnMediaDriveKeyPressed, with D through Z and more than 60 megabytes,
        /// but this one changes the sessions drive. It also re-reads the sessions path, so lists
        /// that call RetrieveSessionsPath afterwards use the new drive.
        /// </summary>
        void OnSessionDriveKeyPressed(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                this.IsEnabled = true;

                char newDrive = '\0';
                if (m_CurrentTextEntryDialog.Optional_Text_Entry.Text.Length > 0)
                {
                    newDrive = Char.ToUpperInvariant(m_CurrentTextEntryDialog.Optional_Text_Entry.Text[0]);
                }

                if (newDrive >= 'D' && newDrive <= 'Z')
                {
                    if (DiskSpaceChecker.MegabytesOnDriveForPath(newDrive + ":\\") > 60)
                    {
                        m_SessionsDrive = Char.ToUpper(newDrive);
                        // Here settings are written before the launcher XML and the sessions path
                        // are re-read. This is the same order as in OnSessionDeleteClicked.
                        SerializeSettings();
                        m_Launcher = RetrieveLauncherXML(true);
                        m_SessionsPath = RetrieveSessionsPath(true);
                        TheUtilitiesBox.Populate(m_SessionsDrive, m_MediaDrive);
                    }
                    else
                    {
                        DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Drive Space Error", "No space found on Drive " + newDrive + "."), this);
                    }
                }
                else
                {
                    DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Invalid Drive", "Please enter a valid Drive letter D through Z."), this);
                }

                // close the text entry control
                m_CurrentTextEntryPopup.IsOpen = false;
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Escape)
            {
                this.IsEnabled = true;

                // close the text entry control
                m_CurrentTextEntryPopup.IsOpen = false;
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Asks for confirmation and deletes the session named in e. When the sender is an
        /// OpenSessionBox with a drive letter, both drives first switch to that letter, the
        /// settings are saved and the paths are refreshed. If that drive path does not exist, the
        /// method returns without deleting anything.
        /// </summary>
        void OnSessionDeleteClicked(object sender, ItemEventArgs e)
        {
            OpenSessionBox sessionBox = sender as OpenSessionBox;
            if (sessionBox != null && sessionBox.DriveLetter != string.Empty)
            {
                if (Directory.Exists(sessionBox.DriveLetter))
                {
                    // The first character of DriveLetter sets both the sessions drive and the
                    // media drive, so deleting from another drive also moves the media drive
                    // there.
                    m_SessionsDrive = Char.ToUpper((sessionBox.DriveLetter)[0]);
                    m_MediaDrive = Char.ToUpper((sessionBox.DriveLetter)[0]);

                    SerializeSettings();
                    m_Launcher = RetrieveLauncherXML(true);
                    m_SessionsPath = RetrieveSessionsPath(true);
                    // The volumes combo is updated so it shows the newly selected drive.
                    UpdateVolumesCombo();
                }
                else
                {
                    return;
                }
            }

            // A wait cursor is shown while the backup agent searches the session for internal
            // media.
            Mouse.OverrideCursor = Cursors.Wait;

            BackupAgent backupAgent = new BackupAgent(e.Name);

            DeleteSessionDialog deleteSessionDialog = new DeleteSessionDialog();
            {
                // A null result is treated as an empty list, so a session without internal media
                // still reaches the confirmation dialog.
                System.Collections.ArrayList InternalMediaArrayList = backupAgent.SearchForInternalMedia();
                if (InternalMediaArrayList == null)
                {
                    InternalMediaArrayList = new System.Collections.ArrayList();
                }
                int iFileCount = 0;
                if (InternalMediaArrayList != null)
                {
                    foreach (string filePath in InternalMediaArrayList)
                    {
                        deleteSessionDialog.AddInternalContentString(Path.GetFileName(filePath));
                        ++iFileCount;
                        // After the 29th file name an extra "..." entry is added and listing
                        // stops, so the dialog lists at most 29 names plus the ellipsis.
                        if (iFileCount >= 29)
                        {
                            deleteSessionDialog.AddInternalContentString("...");
                            break;
                        }
                    }
                    // With no internal media the dialog shows a plain confirmation instead of its
                    // own default text.
                    if (InternalMediaArrayList.Count < 1)
                    {
                        deleteSessionDialog.SetDialogText("Are you sure you would like to delete the session?");
                    }
                    WindowInteropHelper owner = new WindowInteropHelper(this);
                    WindowInteropHelper mine = new WindowInteropHelper(this);
                    // The wait cursor is cleared before the dialog opens, so the user gets a
                    // normal pointer to answer it.
                    Mouse.OverrideCursor = null;

                    //now open the window
                    IsEnabled = false;
                    // The window is disabled around the dialog call, and the user's choice is read
                    // only after the call returns.
                    deleteSessionDialog.OpenAsDialog();
                    IsEnabled = true;

                    NativeMethods.SetParent(mine.Handle, owner.Handle);
                    // Only an explicit Delete choice removes the session. The open-session box,
                    // the drive session list and the templates are then rebuilt so none of them
                    // still show it.
                    if (deleteSessionDialog.UserSelection == DeleteSessionDialog.UserSelectionState.Delete)
                    {
                        DeleteSession(e.Name);
                        TheOpenSessionBox.Populate(m_SessionsPath);
                        DriveSessionsControl_850.RefreshList();
                        PopulateTemplates();
                    }
                }
            }
        }

        /// <summary>
        /// Clicking an SE project first leaves the SE text box, so keyboard input stops going to
        /// it, then selects the project and starts the editor.
        /// </summary>
        void OnSEProjectClicked(object sender, ItemEventArgs e)
        {
            LeaveSessionTextBox(KeyboardMenu.SpeedEdit);
            SetSpeedEditProject(e.Name);
            LaunchSpeedEdit();
        }

        /// <summary>
        /// Same sequence as the SE handler, for the LT menu.
        /// </summary>
        void OnLTProjectClicked(object sender, ItemEventArgs e)
        {
            LeaveSessionTextBox(KeyboardMenu.LiveText);
            SetLiveTextProject(e.Name);
            LaunchLiveText();
        }

        /// <summary>
        /// Marked handled so the click does not bubble further. The radio-style checking is done by
        /// HandleControlIndicatorOnCheckboxes.
        /// </summary>
        void OnCheckboxClicked(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            CheckBox cb = e.Source as CheckBox;

            HandleControlIndicatorOnCheckboxes(cb);
        }

        /// <summary>
        /// Moves the new-session keyboard selection to the indicator paired with the hovered
        /// checkbox, so keyboard and mouse highlight the same option.
        /// </summary>
        void OnCheckboxMouseOver(object sender, MouseEventArgs e)
        {
            // bail if we are on the wrong menu
            if (IsInTextBox(KeyboardMenu.NewSession))
                return;

            // first we have to map the event.source to a item in m_ControlIndicatorPairs
            CheckBox cb = e.Source as CheckBox;

            // now try to find a ControlIndicatorPair that contains it
            IKeyboardSelectable indicator = null;
            // The loop does not stop at the first match, so if a checkbox appears in more than one
            // pair the last pair's indicator is used.
            foreach (ControlIndicatorPair item in m_ControlIndicatorPairs)
            {
                if (item.Control == cb)
                {
                    indicator = item.KeyboardIndicator;
                }
            }

            // bail if we could not find a indicator for the cb
            if (indicator == null)
                return;

            for (int i = 0; i < m_NewSessionKeyboardIndicators.Count(); i++)
            {
                if (m_NewSessionKeyboardIndicators[i] == indicator)
                {
                    // The start and name indicators are deselected directly, so after a hover only
                    // the checkbox's indicator stays highlighted.
                    m_NewSessionKeyboardIndicators.SelectChild(i);

                    StartIndicator.IsSelected = false;
                    SessionNameIndicator.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Highlights the name-entry indicator of the menu whose button is hovered. The sender
        /// picks the menu, and any other sender falls back to the new-session name indicator. For
        /// the SE and LT buttons the project list selection is cleared, so no list item stays
        /// highlighted next to the indicator.
        /// </summary>
        void OnEnterTextBoxNameMouseOver(object sender, MouseEventArgs e)
        {
            IKeyboardSelectable indicator = SessionNameIndicator;
            KeyboardIndicatorGroup keyboardIndicators = m_NewSessionKeyboardIndicators;
            if (sender == EnterSEProject_Button)
            {
                TheSEProjectsBox.SelectedItem = null;
                indicator = SENameIndicator;
                keyboardIndicators = m_SpeedEditKeyboardIndicators;
            }
            else if (sender == EnterLTProject_Button)
            {
                TheLTProjectsBox.SelectedItem = null;
                indicator = LTNameIndicator;
                keyboardIndicators = m_LiveTextKeyboardIndicators;
            }

            keyboardIndicators.ClearSelection();
            indicator.IsSelected = true;
        }

        /// <summary>
        /// Highlights the start indicator of the hovered button's menu. Nothing changes while that
        /// menu's text box is active, so a stray hover does not pull the keyboard selection away
        /// from text entry.
        /// </summary>
        void OnStartButtonMouseOver(object sender, MouseEventArgs e)
        {
            IKeyboardSelectable indicator = StartIndicator;
            KeyboardIndicatorGroup keyboardIndicators = m_NewSessionKeyboardIndicators;
            if (sender == New_SE_Button)
            {
                if (IsInTextBox(KeyboardMenu.SpeedEdit))
                    return;

                TheSEProjectsBox.SelectedItem = null;
                keyboardIndicators = m_SpeedEditKeyboardIndicators;
                indicator = StartSpeedEditIndicator;
            }
            else if (sender == New_LT_Button)
            {
                if (IsInTextBox(KeyboardMenu.LiveText))
                    return;

                TheLTProjectsBox.SelectedItem = null;
                keyboardIndicators = m_LiveTextKeyboardIndicators;
                indicator = StartLiveTextIndicator;
            }
            else if (IsInTextBox(KeyboardMenu.NewSession))
                return;

            keyboardIndicators.ClearSelection();
            indicator.IsSelected = true;
        }

        /// <summary>
        /// Acts only when the hovered project list already has a selected item. If that menu's text
        /// box is active, the list selection is dropped instead. Otherwise the text box is left and
        /// all of the menu's keyboard indicators are cleared, so the list item is the only
        /// highlight.
        /// </summary>
        void OnProjectsListMouseOver(object sender, MouseEventArgs e)
        {
            if (sender == TheSEProjectsBox && TheSEProjectsBox.SelectedItem != null)
            {
                if (IsInTextBox(KeyboardMenu.SpeedEdit))
                {
                    TheSEProjectsBox.SelectedItem = null;
                    return;
                }
                LeaveSessionTextBox(KeyboardMenu.SpeedEdit);
                for (int i = 0; i < m_SpeedEditKeyboardIndicators.Count(); i++)
                {
                    m_SpeedEditKeyboardIndicators[i].IsSelected = false;
                }
            }
            else if (sender == TheLTProjectsBox && TheLTProjectsBox.SelectedItem != null)
            {
                if (IsInTextBox(KeyboardMenu.LiveText))
                {
                    TheLTProjectsBox.SelectedItem = null;
                    return;
                }
                LeaveSessionTextBox(KeyboardMenu.LiveText);
                for (int i = 0; i < m_LiveTextKeyboardIndicators.Count(); i++)
                {
                    m_LiveTextKeyboardIndicators[i].IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Opens a local-machine key read-only, trying fallback only when primary cannot be opened
        /// and fallback is not blank. Any exception counts as "not opened", so the result may be
        /// null. A non-null key is open, and the caller should dispose it.
        /// </summary>
        public static RegistryKey GetLocalMachineRegistryKey(string primary, string fallback)
        {
            RegistryKey key = null;

            try
            {
                key = Registry.LocalMachine.OpenSubKey(primary, false);
            }
            catch
            {
                key = null;
            }

            if (key == null && Components.UI.Controls.ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(fallback))
            {
                try
                {
                    key = Registry.LocalMachine.OpenSubKey(fallback, false);
                }
                catch
                {
                    key = null;
                }
            }
            return key;
        }

        /// <summary>
        /// Returns a writable local-machine key. When fallback is not blank and opens, primary is
        /// preferred if it also opens, otherwise the fallback key is returned. When fallback is
        /// blank or cannot be opened, primary is created, or opened if it already exists, and as a
        /// last resort opened directly. The result can still be null.
        /// </summary>
        public static RegistryKey GetLocalMachineRegistryKeyWritable(string primary, string fallback)
        {
            RegistryKey key = null;

            if (Components.UI.Controls.ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(fallback))
            {
                try
                {
                    RegistryKey fallbackKey = Registry.LocalMachine.OpenSubKey(fallback, true);
                    if (fallbackKey != null)
                    {
                        try
                        {
                            // Primary is only tried once fallback has opened. With a blank
                            // fallback, primary is reached only through the creation path below.
                            RegistryKey primaryKey = Registry.LocalMachine.OpenSubKey(primary, true);
                            if (primaryKey != null)
                            {
                                key = primaryKey;
                                // The unused fallback key is closed so that only the returned key
                                // stays open.
                                fallbackKey.Close();
                            }
                            else
                            {
                                key = fallbackKey;
                            }
                        }
                        catch
                        {
                            // If opening primary throws, the already opened fallback key is
                            // returned instead of nothing.
                            if (key == null)
                            {
                                key = fallbackKey;
                            }
                        }
                    }
                }
                catch
                {
                    key = null;
                }
            }

            if (key == null)
            {
                try
                {
                    // Reached when the fallback is blank, could not be opened, or opening failed.
                    // The key is then created under the primary path with the security returned by
                    // ZennoNiaRegistrySecurity, so later writes have a key to go to.
                    key = Registry.LocalMachine.CreateSubKey(primary, RegistryKeyPermissionCheck.ReadWriteSubTree, ZennoNiaRegistrySecurity.GetZennoNiaRegistrySecurity());
                }
                catch
                {
                    // if creating the key fails, try to open it before giving up
                    try
                    {
                        key = Registry.LocalMachine.OpenSubKey(primary, true);
                    }
                    catch
                    {
                        key = null;
                    }
                }
            }

            return key;
        }

        /// <summary>
        /// Builds a session name from today's date in yyyy-MM-dd form that does not yet exist as a
        /// folder under the sessions path. If the plain date folder exists the next try adds "
        /// (02)", then " (03)", and so on, so the first suffixed name uses 02.
        /// </summary>
        string GetUniqueDefaultSessionName()
        {
            string defaultName = DateTime.Now.ToString("yyyy-MM-dd");
            int suffix = 1;
            string name = defaultName;
            string fullPath = RetrieveSessionsPath() + name;
            // The sessions path is concatenated directly with the name, so this relies on
            // RetrieveSessionsPath returning a path that ends in a separator.
            while (Directory.Exists(fullPath))
            {
                suffix = suffix + 1;
                name = defaultName + " (" + suffix.ToString("D2") + ")";
                fullPath = RetrieveSessionsPath() + name;
            }

            return name;
        }
        /// <summary>
        /// Resolves where exe_name should be started from and returns the first candidate that
        /// exists on disk.
        /// </summary>
        private string FindLauncherApp(string exe_name)
        {
            string baseLocation = @"C:\";

            // The fallback base is the parent of the application's base directory, or C:\ when
            // there is no parent.
            DirectoryInfo parentLocation = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent;
            if (parentLocation != null)
            {
                baseLocation = parentLocation.FullName + @"\";
            }

            // Candidates are tried in order. First Bin64\exe relative to the current working
            // directory, then under the app base directory. Then the exe directly in the base
            // directory, then the exe directly in baseLocation. If
            // none exists, the bare exe name is returned, so Process.Start falls back to its
            // normal PATH lookup.
            string app32Location = string.Format(@"Bin64\{0}", exe_name);

            if (!File.Exists(app32Location))
            {
                app32Location = AppDomain.CurrentDomain.BaseDirectory + @"\" + app32Location;
            }

            if (!File.Exists(app32Location))
            {
                app32Location = AppDomain.CurrentDomain.BaseDirectory + @"\" + exe_name;
            }

            if (!File.Exists(app32Location))
            {
                app32Location = baseLocation + exe_name;
            }

            if (!File.Exists(app32Location))
            {
                app32Location = exe_name;
            }
            return app32Location;
        }

        /// <summary>
        /// Runs the configurator stored by SetProcessToLaunchOnIOConfig on a thread-pool task, so
        /// the UI stays responsive while it works. Whatever its exit code, the main application is
        /// launched afterwards through NetUtilities.InvokeIfNecessary.
        /// </summary>
        private void LaunchMatroxIOConfig()
        {
            Process connectorConfig = null;

            Task.Run(() =>
            {
                try
                {
                    // m_UpdateRunning keeps a second call from starting another configurator while
                    // one is running. With no configured path nothing runs and the main
                    // application is not launched from here.
                    if (m_UpdateRunning || m_ProcessToLaunchOnIOConfig == null)
                        return;
                    Utilities.FrameworkDebugOutput("Setting up the SDI board IO configuration : " + m_ProcessToLaunchOnIOConfig);
                    connectorConfig = new Process();
                    connectorConfig.StartInfo.FileName = m_ProcessToLaunchOnIOConfig;
                    connectorConfig.StartInfo.Arguments = m_ProcessArgs;
                    connectorConfig.StartInfo.UseShellExecute = false;
                    connectorConfig.StartInfo.CreateNoWindow = false;
                    connectorConfig.Start();
                    if (connectorConfig == null)
                    {
                        return;
                    }
                    m_UpdateRunning = true;
                    if (connectorConfig != null)
                    {
                        // The exit is found by polling every 100 milliseconds, which keeps this
                        // background thread busy until the configurator ends.
                        while (!connectorConfig.HasExited)
                        {
                            System.Threading.Thread.Sleep(100);
                        }
                        m_UpdateRunning = false;
                        NetUtilities.InvokeIfNecessary(new System.Action(() =>
                        {
                            // Exit code 0 launches the main application directly. Any other code
                            // first shows a hardware warning and then launches it anyway.
                            if (connectorConfig.ExitCode == 0)
                            {
                                LaunchXD300();
                                return;
                            }

                            MessageBox.Show("Proper Hardware Not Detected. Please contact ZennoNia technical support.", "Hardware Not Detected");
                            LaunchXD300();
                        }));
                    }
                }
                catch
                {
                    Utilities.FrameworkDebugOutput("Couldn't resolve the path for the Configurator app", "WPF");
                    // The main application is still launched, as after a configurator that reports
                    // a hardware problem.
                    NetUtilities.InvokeIfNecessary(new System.Action(() =>
                    {
                        MessageBox.Show("The SDI board IO configurator could not be started. Please contact ZennoNia technical support.", "IO Configuration Not Run");
                        LaunchXD300();
                    }));
                }
            });
        }

        /// <summary>
        /// Stores the configurator path and arguments for the later launch. For 4 input and 2
        /// output channels the arguments are "-4in2out -Silent -ForceFpgaUpdateIfNeeded".
        /// </summary>
        private void SetProcessToLaunchOnIOConfig(int numInChannels, int numOutChannels)
        {
            string matroxConfigAppPath = string.Empty;
            string matroxConfigAppArgs = string.Format(@"-{0}in{1}out -Silent -ForceFpgaUpdateIfNeeded", numInChannels, numOutChannels);
            try
            {
                String executableName = "mvConnectorConfig.exe";
                // The configurator is expected next to the launcher executable that
                // FindLauncherApp resolves. If path resolution throws, the path is left empty, and
                // LaunchMatroxIOConfig then fails to start it, tells the user and launches the main
                // application.
                matroxConfigAppPath = Path.Combine(Path.GetDirectoryName(FindLauncherApp("Application.Launcher.x64.exe")) + @"\", executableName);
            }
            catch
            {
                matroxConfigAppPath = string.Empty;
            }
            // These fields are read later on the background task, so they must be set before that
            // launch runs.
            m_ProcessToLaunchOnIOConfig = matroxConfigAppPath;
            m_ProcessArgs = matroxConfigAppArgs;

        }

        /// <summary>
        /// Makes the checkboxes in m_ControlIndicatorPairs behave like radio buttons within each
        /// RadioGroup. The clicked box is checked, and every other box with the same group number
        /// is unchecked.
        /// </summary>
        private void HandleControlIndicatorOnCheckboxes(CheckBox checkBox)
        {
            CheckBox radioControl = null;

            // Both values stay -1 when the checkbox is not in any pair. The second pass then
            // unchecks nothing, because it requires selectedGroup to be 0 or more.
            int selectedGroup = -1;
            int newSelectedIndex = -1;

            // first pass to get the selected control, and set it as checked visually
            for (int i = 0; i < m_ControlIndicatorPairs.Count(); i++)
            {
                ControlIndicatorPair item = m_ControlIndicatorPairs[i];
                CheckBox cb = item.Control as CheckBox;
                if (cb == checkBox)
                {
                    radioControl = cb;
                    if (radioControl != null)
                    {
                        selectedGroup = item.RadioGroup;
                        radioControl.IsChecked = true;
                        newSelectedIndex = i;
                    }
                }
            }

            // second pass to uncheck all but the selected control
            for (int i = 0; i < m_ControlIndicatorPairs.Count(); i++)
            {
                ControlIndicatorPair item = m_ControlIndicatorPairs[i];
                CheckBox cb = item.Control as CheckBox;
                // Boxes in other groups keep their state. For example, clicking the second box of
                // group 1 unchecks the other group 1 boxes and leaves group 2 alone.
                if (i != newSelectedIndex && selectedGroup >= 0 && item.RadioGroup == selectedGroup)
                {
                    radioControl = cb;
                    if (radioControl != null)
                    {
                        radioControl.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Clears m_HideNewMenu as soon as any jewel other than New is selected, then plays that
        /// jewel's "on" storyboard.
        /// </summary>
        private void JewelSelected(object sender, JewelEventArgs e)
        {
            if (m_HideNewMenu && e.SelectedJewel != Jewel.New)
            {
                m_HideNewMenu = false;
            }

            // The storyboard is queued on the dispatcher, so it runs after the current event has
            // finished instead of inside it.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                ActivateJewelStoryboard(sender, e.SelectedJewel, true);
            }));
        }

        private void JewelExecuted(object sender, JewelEventArgs e)
        {
            // not used, but I'll need a handler
        }

        /// <summary>
        /// Plays the "off" storyboard for the jewel being left, queued on the dispatcher like the
        /// selection case.
        /// </summary>
        private void JewelUnselected(object sender, JewelEventArgs e)
        {
            // Before switching to another jewel, ensure no pdfs are present.
            SystemUtilities.KillAllPDFs();
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                ActivateJewelStoryboard(sender, e.UnselectedJewel, false);
            }));
        }

        /// <summary>
        /// Makes sessionName and tagName the current session. They are stored on the window and in
        /// Application.Current.Properties under "Session" and "SessionTag", so other parts of the
        /// application can read them there. The session and user handlers are initialised, the name
        /// labels are set, and the session folder is watched for file changes.
        /// </summary>
        public void InitSession(string sessionName, string tagName)
        {
            m_SessionName = sessionName;

            Application.Current.Properties["Session"] = sessionName;
            Application.Current.Properties["SessionTag"] = tagName;

            SessionHandler.GetSessionHandler().InitSessionHandler(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.SESSIONROOT));
            // User data is kept in a fixed subfolder of the local application data folder.
            UserHandler.GetUserHandler().InitUserHandler(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\3Play\");

            // The watched folder is the sessions path combined with the session name.
            String sessionPath = Path.Combine(RetrieveSessionsPath(), m_SessionName);

            TheSessionNameTextBlock.Text = sessionName;
            TheFormatNameTextBlock.Text = tagName;

            // set up file watching on the session
            SetWatchFolder(sessionPath);
        }

        // click handler for the new session button
        public void NewSessionClicked(object sender, RoutedEventArgs e)
        {
            // Only the new-session button stays checked, so the menu buttons act as a single
            // choice.
            NewSessionButton.IsChecked = true;
            OpenSessionButton.IsChecked = false;
            AddonsButton.IsChecked = false;
            UtilitiesButton.IsChecked = false;
            HelpButton.IsChecked = false;
            ShutdownButton.IsChecked = false;

            //find required animation resource
            Storyboard new_ON = this.FindResource("Start_New_ON") as Storyboard;
            Storyboard open_OFF = this.FindResource("Start_Open_OFF") as Storyboard;
            Storyboard shutdown_OFF = this.FindResource("Start_Shutdown_OFF") as Storyboard;
            Storyboard docs_OFF = this.FindResource("Start_Docs_OFF") as Storyboard;
            Storyboard addons_OFF = this.FindResource("Start_Addons_OFF") as Storyboard;
            Storyboard utils_OFF = this.FindResource("Start_Utilities_OFF") as Storyboard;

            //fire the animations for a jewel click
            if (open_OFF != null)
                open_OFF.Begin();
            if (shutdown_OFF != null)
                shutdown_OFF.Begin();
            if (docs_OFF != null)
                docs_OFF.Begin();
            if (addons_OFF != null)
                addons_OFF.Begin();
            if (utils_OFF != null)
                utils_OFF.Begin();

            // The ON storyboard is begun after all the OFF ones. A missing resource, or one that
            // is not a Storyboard, is simply skipped.
            if (new_ON != null)
                new_ON.Begin();

            // The keyboard selection starts on the session name entry each time this menu opens.
            m_NewSessionKeyboardIndicators.ClearSelection();
            SessionNameIndicator.IsSelected = true;
        }

        // click handler for the open session button
        public void OpenSessionClicked(object sender, RoutedEventArgs e)
        {
            // Same button and storyboard pattern as NewSessionClicked, with the open-session jewel
            // on.
            NewSessionButton.IsChecked = false;
            OpenSessionButton.IsChecked = true;
            AddonsButton.IsChecked = false;
            UtilitiesButton.IsChecked = false;
            HelpButton.IsChecked = false;
            ShutdownButton.IsChecked = false;

            //find required animation resource
            Storyboard open_ON = FindResource("Start_Open_ON") as Storyboard;
            Storyboard new_OFF = FindResource("Start_New_OFF") as Storyboard;
            Storyboard shutdown_OFF = FindResource("Start_Shutdown_OFF") as Storyboard;
            Storyboard docs_OFF = FindResource("Start_Docs_OFF") as Storyboard;
            Storyboard addons_OFF = FindResource("Start_Addons_OFF") as Storyboard;
            Storyboard utils_OFF = FindResource("Start_Utilities_OFF") as Storyboard;

            //fire the animations for a jewel click
            if (new_OFF != null)
                new_OFF.Begin();
            if (shutdown_OFF != null)
                shutdown_OFF.Begin();
            if (docs_OFF != null)
                docs_OFF.Begin();
            if (addons_OFF != null)
                addons_OFF.Begin();
            if (utils_OFF != null)
                utils_OFF.Begin();
            if (open_ON != null)
                open_ON.Begin();

            // set the various control values
            TheOpenSessionBox.Populate(RetrieveSessionsPath());
            DriveSessionsControl_850.RefreshList();
            PopulateTemplates();
        }

        // click handler for the help button
        public void HelpClicked(object sender, RoutedEventArgs e)
        {
            // Same button and storyboard pattern, with the docs jewel on.
            NewSessionButton.IsChecked = false;
            OpenSessionButton.IsChecked = false;
            AddonsButton.IsChecked = false;
            UtilitiesButton.IsChecked = false;
            HelpButton.IsChecked = true;
            ShutdownButton.IsChecked = false;

            //find required animation resource
            Storyboard docs_ON = FindResource("Start_Docs_ON") as Storyboard;
            Storyboard open_OFF = FindResource("Start_Open_OFF") as Storyboard;
            Storyboard new_OFF = FindResource("Start_New_OFF") as Storyboard;
            Storyboard shutdown_OFF = FindResource("Start_Shutdown_OFF") as Storyboard;
            Storyboard addons_OFF = FindResource("Start_Addons_OFF") as Storyboard;
            Storyboard utils_OFF = FindResource("Start_Utilities_OFF") as Storyboard;

            //fire the animations for a jewel click
            if (open_OFF != null)
                open_OFF.Begin();
            if (new_OFF != null)
                new_OFF.Begin();
            if (shutdown_OFF != null)
                shutdown_OFF.Begin();
            if (addons_OFF != null)
                addons_OFF.Begin();
            if (utils_OFF != null)
                utils_OFF.Begin();
            if (docs_ON != null)
                docs_ON.Begin();

            // load the docs
            TheDocsBox.Populate();
            Replay_TheDocsBox.Populate();
        }
    }
}
