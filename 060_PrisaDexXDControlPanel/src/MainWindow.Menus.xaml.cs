/*
 * Handles the main window's menu and list buttons: restoring sessions from zip backups, backing a
 * session up to a folder, launching the product, opening documentation, add-ons and licence
 * folders, confirming restart or shutdown, a reusable rename popup, and a background plug-in
 * download and install with an animated status label. The restore code keeps its choices in shared
 * window fields (m_SessionsDrive, m_MediaDrive, m_SessionsPath, m_Launcher, m_SessionName) and
 * sets them before calling RetrieveSessionsPath, DeleteSession and RestoreSession. Confirmations
 * are Popups centred on the window, with the window's hit testing turned off; the confirmed action
 * runs later in the popup's button handler, not in the method that opened it. The plug-in install
 * runs on a thread-pool task, while a one-second DispatcherTimer reads m_vizAIPluginStep to update
 * the button text.
 */
using Components.UI.Config;
using Components.UI.FileBrowsers;
using Components.UI.Styles;
using Components.UI.VideoControls;
using FrameWork.Versions.Base.CLR;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using Ionic.Zip;
using Microsoft.Win32;
using PrisaDex.XDControlPanel.CustomControls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using BackupAgent = XD300_Launcher.BackupAgent;
using Common_Dialog = XD300_Launcher.Common_Dialog;

namespace PrisaDex.XDControlPanel
{
	public partial class MainWindow : Window, System.ComponentModel.INotifyPropertyChanged, Framework.UI.Admin.ICancelsStartupEvents
	{
    #region Private Methods

    /// <summary>
    /// Handles a restore request from a session drive control. It remembers that control so
    /// RestoreFinished can refresh it, points the session and media drive fields at the chosen
    /// drive, lets the user pick a zip, and finds the session name inside it. The restore then
    /// either runs at once or waits for an overwrite confirmation.
    /// </summary>
    void RestoreBackupRequested(object sender, NTDriveInfo drive)
    {
			// A null drive or a sender that is not a SessionDriveUserControl ends the request with
			// no effect.
			if (drive == null)
				return;

			if (!(sender is PrisaDex.XDControlPanel.CustomControls.SessionDriveUserControl))
				return;

			LastSelectedSessionControl = sender as PrisaDex.XDControlPanel.CustomControls.SessionDriveUserControl;
			SelectedSessionDetails = null;

			// Only the drive letter is kept; for a drive named "E:\" both fields become 'E'.
			m_SessionsDrive = m_MediaDrive = drive.Name[0];
			m_SessionsPath = RetrieveSessionsPath();
			// A length of 3 or less, such as a bare root like "E:\", skips creating the folder.
			if (m_SessionsPath != null && m_SessionsPath.Length > 3)
			{
				try
				{
					if (!Directory.Exists(m_SessionsPath))
						Directory.CreateDirectory(m_SessionsPath);
				}
				catch
				{
					OpenMsgBox("Error", "Could not create: " + m_SessionsPath);
					return;
				}
			}

      // Multiselect is on, but only dialog.FileName, the first selected file, is read below.
      OpenFileDialog dialog = new OpenFileDialog
      {
        Title = LocalizedString.GetStringResource("RestoreSession"),
        Filter = "Session Backup Files (*.Zip)|*.Zip",
        Multiselect = true
      };


      // The dialog icon follows the product name: the first substring match wins, and anything
      // unmatched gets the default icon.
      Uri iconUri = null;
      if (ProductConfigRetriever.ProductName.ToLower().Contains("verdi"))
      {
        iconUri = new Uri("pack://application:,,,/Application.XDControlPanel;component/Images/Verdi_icon.ico", UriKind.Absolute);
      }
      else if (ProductConfigRetriever.ProductName.ToLower().Contains("vectar") || ProductConfigRetriever.ProductName.ToLower().Contains("vpcr_sw"))
      {
        iconUri = new Uri("pack://application:,,,/Application.XDControlPanel;component/Images/Vectar_icon.ico", UriKind.Absolute);
      }
      else
      {
        iconUri = new Uri("pack://application:,,,/Application.XDControlPanel;component/VMC_Icon.ico", UriKind.Absolute);
      }
      // The restore goes ahead only if the dialog was accepted and the chosen file still exists.
      if (DialogManager.ShowDialogEx(dialog, iconUri) == true && File.Exists(dialog.FileName))
			{
				Mouse.OverrideCursor = Cursors.Wait;

				// Cleared so that, after the scan, null means no session file was found in the
				// archive.
				m_SessionName = null;

				try
				{
					ZipFile zipFile = new ZipFile(dialog.FileName);
					foreach (ZipEntry entry in zipFile.Entries)
					{
						// Zip entry names use '/'. For "Sessions/Show1/Show1.session" the split
						// gives ["Sessions","Show1","Show1.session"]; the first part matches
						// "sessions" case-insensitively, and the last part's final dot-segment is
						// "session", so the entry counts as a session file.
						string[] sessionsSplit = entry.FileName.Split('/');
						if (sessionsSplit.Count() > 0 && sessionsSplit[0].ToLower() == "sessions")
						{
							string[] splitter = sessionsSplit[sessionsSplit.Count() - 1].Split('.');
							if (splitter.Count() > 0 && splitter.Last().ToLower() == "session")
							{
								//found launcher file
								XElement xml = null;
								try
								{
									// The temp root is normalised to end in a separator, so the
									// StartsWith test below compares whole folder names. An entry
									// whose combined full path leaves the temp folder, for example
									// through "..", is skipped and not extracted.
									string tempRoot = System.IO.Path.GetFullPath(System.IO.Path.GetTempPath());
									if (!System.IO.Path.EndsInDirectorySeparator(tempRoot))
										tempRoot += System.IO.Path.DirectorySeparatorChar;
									string path = System.IO.Path.GetFullPath(System.IO.Path.Combine(tempRoot, entry.FileName));
									if (path.StartsWith(tempRoot, StringComparison.OrdinalIgnoreCase))
									{
										// A leftover copy from an earlier restore is deleted
										// before the entry is extracted into the temp folder and
										// read back as XML.
										if (File.Exists(path))
											File.Delete(path);
										entry.Extract(System.IO.Path.GetTempPath());
										using (System.IO.StreamReader reader = new System.IO.StreamReader(path))
										{
											xml = XElement.Parse(reader.ReadToEnd());
										}
									}
								}
								catch
								{
								}

								// Only a root element named "session" with a "name" attribute sets
								// the name. If several entries qualify, the last one in the
								// archive wins.
								if (xml != null && xml.Name == "session" && xml.Attribute("name") != null)
								{
									XAttribute nameAttribute = xml.Attribute("name");
									if (nameAttribute != null)
									{
										m_SessionName = nameAttribute.Value;
									}
								}
							}
						}
					}

					if (m_SessionName == null)
					{
						OpenMsgBox("Not Found", "No Session File Found in Backup Archive.");
					}
					else if (SessionExistsOnAnyDrive(m_SessionName) > 0) //session already exists so ask to overwrite
					{
						var msgbox = new Common_Dialog { Focusable = true };
						msgbox.Dialog_Title.Content = LocalizedString.GetStringResource("SessionExists");
						msgbox.Dialog_Message.Text = m_SessionName;
						msgbox.Dialog_Warning.Text = LocalizedString.GetStringResource("SessionWithSameNameExistsCommaOverwriteQmark");
						msgbox.Button_1.Content = LocalizedString.GetStringResource("Cancel");
						msgbox.Button_2.Content = LocalizedString.GetStringResource("Overwrite");
						var popup = new Popup();
						// Turning off hit testing blocks the window while the popup is open. Each
						// popup button must turn it back on, or the window stays unclickable.
						IsHitTestVisible = false;

						msgbox.Button_1.Click += (sender2, e2) =>
						{
							IsHitTestVisible = true;
							popup.IsOpen = false;
							e2.Handled = true;
						};
						msgbox.Button_2.Click += (sender2, e2) =>
						{
							IsHitTestVisible = true;
							popup.IsOpen = false;
							e2.Handled = true;

							// On overwrite, every local drive's copy of the session is deleted.
							// The loop points the drive, launcher and path fields at each drive in
							// turn, then puts back the saved drive and reloads launcher and path,
							// so the restore targets the drive chosen at the start.
							char save = m_SessionsDrive;
							foreach (Framework.UI.Admin.NTDriveInfo drive2 in LocalDrives.Drives)
							{
								m_SessionsDrive = drive2.Name[0];
								m_MediaDrive = drive2.Name[0];
								m_Launcher = RetrieveLauncherXML();
								m_SessionsPath = RetrieveSessionsPath();
								DeleteSession(m_SessionName);
							}
							m_SessionsDrive = save;
							m_MediaDrive = save;
							m_Launcher = RetrieveLauncherXML();
							m_SessionsPath = RetrieveSessionsPath();
							RestoreSession(m_SessionName, dialog.FileName, m_SessionsDrive);
						};

						// The popup opens without blocking, so this method, and its finally block,
						// finish before either button is clicked.
						popup.Placement = PlacementMode.Center;
						popup.PlacementTarget = this;
						popup.Child = msgbox;
						popup.IsOpen = true;
					}
					else
					{
						RestoreSession(m_SessionName, dialog.FileName, m_SessionsDrive);
					}

				}
				catch
				{
					// Any exception from reading the zip or starting the restore shows one generic
					// error; the finally always clears the wait cursor.
					OpenMsgBox("Error", "Restore Session Failed.");
				}
				finally
				{
					Mouse.OverrideCursor = null;
				}
			}
    }
		/// <summary>
		/// Restores a zip into the sessions folder on the given drive. It first writes the launcher
		/// script, then runs the BackupAgent restore, then parses the session's configuration from
		/// the new location.
		/// </summary>
		private void RestoreSession(string sessionName, string fileName, char newDriveLetter)
		{
			if (m_SessionsPath == null)
				m_SessionsPath = RetrieveSessionsPath();

			// The sessions path is moved to the target drive by swapping its first character. If
			// the path were "D:\Sessions" and the letter 'E', this gives "E:\Sessions".
			string newSessionPath = newDriveLetter + m_SessionsPath.Substring(1);

			if (!CreateLauncherScript(false))
			{
				OpenMsgBox("Error", "Operation Could Not Be Completed, Write to Drive Failed.");
				return;
			}

			BackupAgent backup = new BackupAgent(sessionName);
			// RestoreFinished is subscribed before Restore is called, so the session list refresh
			// runs once the agent raises Finished.
			backup.Finished += RestoreFinished;
			// The session configuration is parsed against m_Launcher only when Restore reports
			// success.
			if (backup.Restore(fileName, newDriveLetter))
			{
				ConfigParser parser = new ConfigParser(m_ProductConfig.Name, sessionName, newSessionPath);
				parser.Parse(m_Launcher, false);
			}
		}

    /// <summary>
    /// Refreshes the remembered drive control, selects the session named in m_SessionName, and
    /// reloads templates. It does nothing to the control if no control was remembered.
    /// </summary>
    private void RestoreFinished(object sender, EventArgs e)
    {
			LastSelectedSessionControl?.RefreshSessionList();
			LastSelectedSessionControl?.SelectSession(m_SessionName, true);

			PopulateTemplates(); //refresh templates from restored session, if prents.
		}

    /// <summary>
    /// Backs up the current session to a folder the user picks, starting from the virtual desktop
    /// folder. If the agent returns a file path, Explorer opens on that file's folder.
    /// </summary>
    private void Open_BackupSession_Dialog()
    {
			// Without a current session name there is nothing to back up, so no dialog is shown.
			if (string.IsNullOrEmpty(m_SessionName))
				return;

			BackupAgent backupAgent = new BackupAgent(m_SessionName);

			System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
			dialog.SelectedPath = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.VirtualDesktop);
			dialog.Description = $"Backup {m_SessionName} to...";
			if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// A trailing backslash is added to both the target folder and the source session
				// folder before they are passed to Backup.
				string path = dialog.SelectedPath + '\\';
				if (Directory.Exists(path))
				{
					string source = Path.Combine(m_SessionsPath, m_SessionName) + '\\';
					string ret = backupAgent.Backup(path, source);
					if (!string.IsNullOrEmpty(ret) && !string.IsNullOrEmpty(Path.GetDirectoryName(ret)))
					{
						SystemUtilities.OpenExplorerWindow(Path.GetDirectoryName(ret));
					}
				}
			}
		}

    /// <summary>
    /// Loads the product configuration from the registry "product" value if it has not been loaded
    /// yet, except in the designer. It then launches, first checking the display layout when the
    /// product's 4K display limit is zero or more.
    /// </summary>
    private void LaunchAndGoLive()
    {
			if(!DesignerProperties.GetIsInDesignMode(this) && m_ProductConfig == null)
			{
				using (
					RegistryKey configPath = GetLocalMachineRegistryKey(VERSION_REGISTRY_PATH_NT, string.Empty)
				)
				{
					if (configPath != null)
					{
						string productName = configPath.GetValue("product") as string;
						m_ProductConfig = ProductConfigRetriever.GetProductConfig(productName);
					}
				}
			}

			//if product supports 4K displays then check the validity of the selection of the display configuration
			if (m_ProductConfig.Maximum4KDisplaysSupported >= 0)
			{
				if (validateDisplayLayout() == true)
				{
					LaunchXD300();
				}
			}
			else
			{
				// A negative Maximum4KDisplaysSupported skips layout validation and launches
				// directly.
				LaunchXD300();
			}

    }

		/// <summary>
		/// Passes the add-on's executable path to LaunchAddon; a null entry passes a null path.
		/// </summary>
		private void HandleAddOn(AddOnEntry entry)
		{
			LaunchAddon(entry?.ExePath);
		}

		/// <summary>
		/// Opens the documentation, web page, licence folder or About dialog for a supplemental
		/// menu entry. Most PDFs are taken from the product's configuration folder, whose variant
		/// depends on IsZennoNiaProduct.
		/// </summary>
		private void HandleDocumention(SupplementalEntry entry)
		{
			string productPath = IsZennoNiaProduct() ? ProductPaths.GetConfigurationPath(ProductCategory.IxteZo, true): ProductPaths.GetConfigurationPath(ProductCategory.IxteZo, false);
			// The registry value "is_software_only" is read as a nullable int. A missing value, a
			// value of another type, or a registry error leaves it null, which the checks below
			// treat as not software-only.
			int? isSoftwareOnly = null;
			try
			{
				using(var xmlSettings = GetLocalMachineRegistryKey(VERSION_REGISTRY_PATH_NT, string.Empty))
				{
					isSoftwareOnly = xmlSettings?.GetValue("is_software_only") as int?;
				}
			}
			catch
			{
				isSoftwareOnly = null;
			}

			switch (entry.Option)
			{
				// The product-name checks run in order and the first substring match picks the
				// PDF, so reordering them can change which guide opens. Names that match none of
				// them get the final default.
				case SupplementalCollection.Option.Live:
					if (ProductConfigRetriever.ProductName.ToLower().Contains("vmc"))
					{
						SystemUtilities.OpenPDFWindow(productPath + @"\web\Documentation\" + (isSoftwareOnly != null && isSoftwareOnly > 0 ? "VMCs.pdf" : "VMC.pdf"));
					}
					else if (m_ProductConfig != null && m_ProductConfig.Name.ToLower().Contains("tc1pro"))
					{
						SystemUtilities.OpenPDFWindow(productPath + @"\web\Documentation\VizTCStudio.pdf");
					}
					else if (m_ProductConfig != null && m_ProductConfig.Name.ToLower().Contains("tc2"))
					{
						SystemUtilities.OpenPDFWindow(productPath + @"\web\Documentation\VizTCStudio.pdf");
					}
					else if (m_ProductConfig != null && m_ProductConfig.Name.ToLower().Contains("tcminix"))
					{
						SystemUtilities.OpenPDFWindow(productPath + @"\web\Documentation\VizTCMini.pdf");
					}
					else if (m_ProductConfig != null && m_ProductConfig.Name.ToLower().Contains("tcminigo"))
					{
						SystemUtilities.OpenPDFWindow(productPath + @"\web\Documentation\VizTCMini.pdf");
					}
					else if (m_ProductConfig != null && m_ProductConfig.Name.ToLower().Contains("tcmini4k"))
					{
						SystemUtilities.OpenPDFWindow(productPath + @"\web\Documentation\VizTCMini.pdf");
					}
					else if (m_ProductConfig != null && m_ProductConfig.Name.ToLower().Contains("tcminis"))
					{
						SystemUtilities.OpenPDFWindow(productPath + @"\web\Documentation\VizTCMini.pdf");
					}
					else if (ProductConfigRetriever.ProductName.ToLower().Contains("verdi"))
					{
						SystemUtilities.OpenPDFWindow(productPath + @"\web\Documentation\Verdi.pdf");
					}
					else if (ProductConfigRetriever.ProductName.ToLower().Contains("vectar"))
					{
						if (isSoftwareOnly != null && isSoftwareOnly > 0)
						{
							// Is Software Only, Open it.
							SystemUtilities.OpenPDFWindow(productPath + @"\web\Documentation\VizTCStudio.pdf");
						}
						else
						{
							SystemUtilities.OpenPDFWindow(productPath + @"\web\Documentation\VizTCStudio.pdf");
						}
					}
					else
						SystemUtilities.OpenPDFWindow(productPath + @"\web\Documentation\VizTCStudio.pdf");
					return;

				case SupplementalCollection.Option.Graphics:
					SystemUtilities.OpenPDFWindow(productPath + @"\web\Documentation\LiveText.pdf");
					break;

				case SupplementalCollection.Option.AutomationAdminGuide:
					SystemUtilities.OpenPDFWindow(productPath + @"\web\Documentation\Viz Zalviria Admin Guide-4.0.pdf");
					break;
				case SupplementalCollection.Option.AutomationUserGuide:
					SystemUtilities.OpenPDFWindow(productPath + @"\web\Documentation\Viz Zalviria Users Guide-4.0.pdf");
					break;
				case SupplementalCollection.Option.NdiWebPage:
					{
						Process.Start(new ProcessStartInfo
						{
							FileName = "http://ndi.example",
							UseShellExecute = true
						});
						break;
					}

				case SupplementalCollection.Option.LicenceAgreement:
					SystemUtilities.OpenPDFWindow(productPath + @"\web\Documentation\License Agreement.pdf");
					break;
				case SupplementalCollection.Option.AdditionalLicenses:
					string licensesPath = ProductPaths.GetApplicationPath(ProductCategory.IxteZo, IsZennoNiaProduct() ? true : false) + @"\Licenses\";
					if (Directory.Exists(licensesPath))
					{
						SystemUtilities.OpenExplorerWindow(licensesPath);
					}
					break;

				case SupplementalCollection.Option.AboutBox:
					// An About dialog that is still active is shown again rather than rebuilt.
					// Otherwise a new one is created, and its feature flags are false when no
					// product config is loaded.
					if (m_AboutPopup == null || !m_AboutPopup.IsActive)
					{
						m_AboutPopup = new About_Dialog(IsZennoNiaProduct()) { Width = 800, Height = 1000 };
						if (m_AboutPopup is About_Dialog)
						{
							(m_AboutPopup as About_Dialog).SupportsVizAI = (m_ProductConfig != null && m_ProductConfig.SupportsVizAI);
							(m_AboutPopup as About_Dialog).SupportsHevc = (m_ProductConfig != null && m_ProductConfig.SupportsHevc);
						}
					}
					m_AboutPopup.Show();

					break;
				case SupplementalCollection.Option.AddOnDoc:
					// An add-on document opens only when its path is non-empty and the file
					// exists; otherwise nothing happens.
					if (string.IsNullOrEmpty(entry.DocPath))
						break;
					if (!File.Exists(entry.DocPath))
            break;
					SystemUtilities.OpenPDFWindow(entry.DocPath); // Open the PDF that's issued from the add-on page.
					break;
				case SupplementalCollection.Option.Separator:
					break;

				default:
					break;
			}
		}

    /// <summary>
    /// Compares the clicked button's Tag with the Tags of the exit, restart and shutdown items.
    /// Exit quits the application immediately, while restart and shutdown first ask for
    /// confirmation in a popup.
    /// </summary>
    private void SimpleListButtonClicked(object sender, RoutedEventArgs e)
    {
			// Restart & shutdown
			if (sender == null || !(sender is Button))
				return;

			Button button = sender as Button;

			if (!(button.Tag is string))
				return;

			// The Tag has already been checked to be a string, so it is compared with each menu
			// item's Tag in turn.
			if (button.Tag == ExitTC_Exit.Tag)
				Application.Current.Shutdown();
			else if (button.Tag == ExitTC_Restart.Tag)
			{
				var confrimMsg = new Common_Dialog { Focusable = true };
				confrimMsg.Dialog_Title.Content = LocalizedString.GetStringResource("RestartIxteZo");
				confrimMsg.Dialog_Warning.Text = LocalizedString.GetStringResource("RestartIxteZo01");
				confrimMsg.Dialog_Message.Text = LocalizedString.GetStringResource("Restart_Confirm_Message");
				confrimMsg.Button_1.Content = LocalizedString.GetStringResource("Cancel");
				confrimMsg.Button_2.Content = LocalizedString.GetStringResource("Restart");

				var popup = new Popup();
				popup.AllowsTransparency = true;
				IsHitTestVisible = false;

				confrimMsg.Button_1.Click += (sender2, e2) =>
				{
					IsHitTestVisible = true;
					popup.IsOpen = false;
					e2.Handled = true;
				};
				confrimMsg.Button_2.Click += (sender2, e2) =>
				{
					IsHitTestVisible = true;
					popup.IsOpen = false;
					e2.Handled = true;
					// The true argument is used for restart here, and false for shutdown below.
					SystemUtilities.ShutDownIxteZo(true);
				};

				popup.Placement = PlacementMode.Center;
				popup.PlacementTarget = this;
				popup.Child = confrimMsg;
				popup.IsOpen = true;
				// Keyboard focus starts on the Cancel button, so a stray key press does not
				// confirm.
				Keyboard.Focus(confrimMsg.Button_1);
			}
			else if (button.Tag == ExitTC_Shutdown.Tag)
			{
				var confrimMsg = new Common_Dialog { Focusable = true };
				confrimMsg.Dialog_Title.Content = LocalizedString.GetStringResource("ShutdownIxteZo");
				confrimMsg.Dialog_Warning.Text = LocalizedString.GetStringResource("ShutdownIxteZo01");
				confrimMsg.Dialog_Message.Text = LocalizedString.GetStringResource("Shutdown_Confirm_Message");
				confrimMsg.Button_1.Content = LocalizedString.GetStringResource("Cancel");
				confrimMsg.Button_2.Content = LocalizedString.GetStringResource("Shutdown");

				var popup = new Popup();
				popup.AllowsTransparency = true;
				IsHitTestVisible = false;

				confrimMsg.Button_1.Click += (sender2, e2) =>
				{
					IsHitTestVisible = true;
					popup.IsOpen = false;
					e2.Handled = true;
				};
				confrimMsg.Button_2.Click += (sender2, e2) =>
				{
					IsHitTestVisible = true;
					popup.IsOpen = false;
					e2.Handled = true;
					SystemUtilities.ShutDownIxteZo(false);
				};

				popup.Placement = PlacementMode.Center;
				popup.PlacementTarget = this;
				popup.Child = confrimMsg;
				popup.IsOpen = true;
				Keyboard.Focus(confrimMsg.Button_1);
			}

		}

		/// <summary>
		/// Decides whether the plug-in installer must be downloaded again: always when the file is
		/// missing, otherwise by its last-access age in whole days. With DaysToKeepDownloadPlugin =
		/// 7, a file last accessed 8 days 3 hours ago (Days = 8) is downloaded again, but one
		/// accessed 7 days 23 hours ago (Days = 7) is kept. A setting of 0 always downloads.
		/// </summary>
		private bool DownloadNewPlugin(string pluginPath)
		{
			bool download = false;
			if (File.Exists(pluginPath))
			{
				DateTime fileLastAccessDate = File.GetLastAccessTime(pluginPath);
				TimeSpan elapsedDays = DateTime.Now.ToLocalTime() - fileLastAccessDate; // TC uses the local time, not UTC(Coordinated Universal Time).
				//when DaysToKeepDownloadPlugin equals 0, we will always redownload the new plug-in installer.
				download = m_vizAIPluginInstaller.DaysToKeepDownloadPlugin == 0 || elapsedDays.Days > m_vizAIPluginInstaller.DaysToKeepDownloadPlugin;
			}
			else
			{
				download = true;
			}

			return download;
		}

		/// <summary>
		/// Runs on a thread-pool task. It sets m_vizAIPluginStep before each phase, so the
		/// dispatcher timer can show what is happening. The installer runs whether or not a new
		/// download was needed, and any exception is caught and ignored.
		/// </summary>
		private void InstallVizAIPlugins()
		{
			try
			{
				if (DownloadNewPlugin(m_vizAIPluginInstaller.PluginFullPath) || m_vizAIPluginInstaller.PluginExecutableIsCorrupted)
				{
					m_vizAIPluginStep = VizAIPluginStep.DownloadingPlugin;
					// The old installer is deleted before downloading, so a partial file from a
					// failed download is not reused as the old one.
					if (File.Exists(m_vizAIPluginInstaller.PluginFullPath))
						File.Delete(m_vizAIPluginInstaller.PluginFullPath);

					m_vizAIPluginInstaller.DownloadPluginInstaller();
				}
				m_vizAIPluginStep = VizAIPluginStep.InstallingPlugin;
				m_vizAIPluginInstaller.RunPluginInstaller();

			}
			catch
			{
			}
		}

		/// <summary>
		/// this function animates the status messages with up to 3 dots, like this:
		/// Downloading Plug-in...
		/// Installing Plug-in...
		/// when downloading or installing vizAI Plug-in, to
		/// inform user that the installer is still doing something.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void VizAITimerElapsed(object sender, EventArgs e)
		{
			// The counter cycles 0, 1, 2, 3, adding that many dots. When it reaches 4 it resets to
			// 0, so the text goes "Downloading", "Downloading.", "Downloading..", "Downloading..."
			// and starts over. With the step at None, the button is left alone.
			if (m_vizAIPluginStep != VizAIPluginStep.None)
			{
				if (m_vizAITimerAnimation > 3)
					m_vizAITimerAnimation = 0;

				string dots = String.Empty;
				string message = String.Empty;
				if (m_vizAITimerAnimation > 0)
				{
					dots = new String('.', m_vizAITimerAnimation);
				}
				if (m_vizAIPluginStep == VizAIPluginStep.DownloadingPlugin)
				{
					message = m_vizAIDownloadingMsg + dots;
				}
				else if (m_vizAIPluginStep == VizAIPluginStep.InstallingPlugin)
				{
					message = m_vizAIInstallingMsg + dots;
				}

				m_vizAIPluginInstallerButton.Content = message;

				m_vizAITimerAnimation++;
			}
		}

		/// <summary>
		/// Dispatches a click on an add-on or documentation list button, choosing by the type of
		/// the button's Content. The plug-in entry, engine configuration entries and driver add-on
		/// are handled here; every other add-on goes to HandleAddOn.
		/// </summary>
		private void ListButtonClicked(object sender, RoutedEventArgs e)
    {
			if (sender == null || !(sender is Button))
				return;

			Button button = sender as Button;
			if (button.Content is AddOnEntry)
			{
				//pressed a button with a LaunchEntry
				AddOnEntry entry = button.Content as AddOnEntry;
				// The plug-in path is taken only when the product supports it and the entry's text
				// contains the plug-in marker. The button stays disabled while the plug-in
				// installs.
				if (entry != null && m_ProductConfig.SupportsVizAI && entry.ToString().Contains(m_vizAI))//if this product supports VizAI and it is a VizAI product, go install the Viz Artist plugins
				{
					button.IsEnabled = false;
					// Version information is fetched at most until it succeeds. If it is still
					// missing after one try, the button is re-enabled and nothing is installed.
					if (!m_vizAIPluginInstaller.VersionInformationRetrieved)
					{
						m_vizAIPluginInstaller.RetrievePluginVersionFromCDN();
						if (!m_vizAIPluginInstaller.VersionInformationRetrieved)
						{
							button.IsEnabled = true;
							return;
						}
					}

					// A new one-second timer drives the dots animation on the UI thread, while the
					// install itself runs on a background task.
					m_vizAITimer = new System.Windows.Threading.DispatcherTimer();
					m_vizAITimer.Tick += VizAITimerElapsed;
					m_vizAITimer.Interval = TimeSpan.FromSeconds(1);
					m_vizAITimer.Start();

					Task.Run(() => InstallVizAIPlugins());
				}
				// Configure Selroto Engine
				else if (entry.Name == LocalizedString.GetStringResource("ConfigureVizEngine1"))
				{
					Framework.UI.Admin.SystemUtilities.RunCommandLine(Environment.ExpandEnvironmentVariables(@"%ProgramFiles%") + "\\Selroto\\VizEngine\\Viz.exe", @"-c -C -u1");
				}
				else if (entry.Name == LocalizedString.GetStringResource("ConfigureVizEngine2"))
				{
					Framework.UI.Admin.SystemUtilities.RunCommandLine(Environment.ExpandEnvironmentVariables(@"%ProgramFiles%") + "\\Selroto\\VizEngine\\Viz.exe", @"-c -C -u2");
				}
				// Install FTDI add-on
				else if (entry.Name.Contains(LocalizedString.GetStringResource("FTDIAddOn")))
				{
					// After a successful install the button's content is replaced with the
					// "installed" string, and this check turns a later click into a message
					// instead of a reinstall.
					if (entry.Name == LocalizedString.GetStringResource("FTDIAddOnInstalled"))
					{
						MessageBox.Show(LocalizedString.GetStringResource("FTDIAddOnAlreadyInstalled"), LocalizedString.GetStringResource("AddOns"));
						return;
					}

					button.IsEnabled = false;

					// The driver installer is saved in the user's Downloads folder, and any
					// earlier copy there is deleted first.
					string userProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
					string path = System.IO.Path.Combine(userProfilePath, "Downloads");
					path = System.IO.Path.Combine(path, "CDM21228_Setup.exe");

					if (File.Exists(path))
						File.Delete(path);

					HttpClient client = new HttpClient();
					try
					{
						Task<Stream> stream = client.GetStreamAsync("https://downloads.vendor.example/Utilities/ControlSurfaceDrivers/CDM21228_Setup.exe");
						// Reading Result blocks the UI thread until the download stream is
						// available, and the copy to disk also runs on this thread.
						using (Stream streamToReadFrom = stream.Result)
						{
							using (Stream fileStream = System.IO.File.Create(path))
							{
								streamToReadFrom.CopyTo(fileStream);
							}
						}
					}
					catch
					{
						button.IsEnabled = true;
					}



					bool ok = false;
					try
					{
						// The installer is started through the shell, and the click handler waits
						// until it exits, so the window does not respond while the installer is
						// open.
						Process process = new Process();

						process.StartInfo.FileName = path;
						process.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
						process.StartInfo.UseShellExecute = true;
						process.StartInfo.WorkingDirectory = System.IO.Path.Combine(userProfilePath, "Downloads");

						process.Start();
						if (process != null && !process.HasExited)
						{
							process.WaitForExit();
						}
						ok = true;

						process.Dispose();
					}
					catch
					{
						button.IsEnabled = true;
					}

					if (ok)
					{
						// On success the button keeps its disabled state and shows the installed
						// text.
						button.Content = LocalizedString.GetStringResource("FTDIAddOnInstalled");
					}
					else
						button.IsEnabled = true;
				}
				else if (entry.Name.Contains("LiveText"))
				{
					HandleAddOn(entry);
				}
				else
				{
					HandleAddOn(entry);
				} 
			}
			else if(button.Content is SupplementalEntry)
			{
				HandleDocumention(button.Content as SupplementalEntry);
			}
		}

    /// <summary>
    /// Opens the shared rename popup with the given texts and pre-selects the existing name. The
    /// handler is stored and called only when the user accepts; a null handler means the popup is
    /// not opened.
    /// </summary>
    private void OpenNamingDialog(string existingName, EventHandler<string> eventHandler, string titleText = "Rename", string labelText = "New Name", string acceptText = "Rename")
    {
      if (eventHandler == null)
        return;

			RenamePopupWindowTitleTextBlock.Text = titleText;
			RenamePopupNewNameLabel.Text = labelText;
			RenamePopupRenameButton.Content = acceptText;

			RenamePopupNewNameTextBox.Text = existingName;

			m_renamingEventHandler = eventHandler;
			RenamePopup.IsOpen = true;

			RenamePopupNewNameTextBox.SelectAll();
			RenamePopupNewNameTextBox.Focus();
    }

		private void RenamePopupCancelButton_Click(object sender, RoutedEventArgs e)
		{
			RenamePopup.IsOpen = false;
		}

		private void RenamePopupNewNameTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Enter raises the rename button's Click event, so accepting by keyboard takes the
			// same path as clicking; Escape closes without calling the handler.
			if (e.Key == Key.Enter || e.Key == Key.Return)
				RenamePopupRenameButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
			else if (e.Key == Key.Escape)
				RenamePopup.IsOpen = false;
		}

		/// <summary>
		/// Closes the popup and passes the trimmed new name to the stored handler. The handler is
		/// then cleared, so a second accept does nothing until OpenNamingDialog sets a new one.
		/// </summary>
		private void RenamePopupRenameButton_Click(object sender, RoutedEventArgs e)
		{
			RenamePopup.IsOpen = false;

			if (m_renamingEventHandler != null)
			{
				m_renamingEventHandler(this, RenamePopupNewNameTextBox.Text.Trim());
				m_renamingEventHandler = null;
			}
		}

		/// <summary>
		/// Counts the local drives that hold the same folder path, reattached to each drive's root.
		/// For "D:\Sessions\Show" with drives C:\ and D:\, it checks C:\Sessions\Show and
		/// D:\Sessions\Show; 0 means the path exists on none of them.
		/// </summary>
		private int PathExistsOnAnyDrive(string path)
		{
			int count = 0;
			foreach (Framework.UI.Admin.NTDriveInfo drive in LocalDrives.Drives)
			{
				if (Directory.Exists(Path.Combine(drive.Name, path.Substring(Path.GetPathRoot(path).Length))))
					count++;
			}
			return count;
		}
		#endregion
	}
}
