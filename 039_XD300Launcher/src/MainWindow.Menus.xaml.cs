/*
 * Handles the launcher window's menu actions: backing up a session, browsing session media,
 * utilities, documentation, restart and shutdown, add-ons, and opening or renaming sessions. Most
 * handlers take an ItemEventArgs whose Index is checked against the menu's option enum before the
 * cast, so out-of-range indexes are ignored or, in the replay docs menu, treated as a document
 * name. Confirmation prompts share one pattern: a Common_Dialog is placed in a centered Popup, the
 * whole window is disabled while it is open, and each button handler re-enables the window, closes
 * the popup and marks the click handled. The session handlers update shared state
 * (m_SessionsDrive, m_MediaDrive, m_Launcher, m_SessionsPath, m_SessionName) before configuration
 * is parsed, and OpenExplorerWindow is reused by backup and media browsing to show results.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Components.UI.Config;
using Components.UI.WindowedControls;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Localization;
using FrameWork.Versions.Base.CLR;
using PrisaDex.XDControlPanel;

namespace XD300_Launcher
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window, INotifyPropertyChanged
	{

		#region error handling

		/// <summary>
		/// Backs up the open session. It lists external-media files found by the backup agent, asks
		/// whether to import them, then asks for a destination folder and opens Explorer on the
		/// result. It returns at once when no session name is set.
		/// </summary>
		private void Backup_Session_Click( object sender, RoutedEventArgs e )
		{
			if( string.IsNullOrEmpty( m_SessionName ) )
				return;

			BackupAgent backup = new BackupAgent( m_SessionName );

			Backup_Dialog bd = new Backup_Dialog();

			// Called with false here to get the list shown in the dialog; the call with true is
			// made later, only when the user picked Import and confirmed a destination.
			ArrayList restoreCandidates = backup.SearchForExternalMedia( false );

			int count = 0;
			
			foreach( string foundFile in restoreCandidates )
			{
				bd.AddExternalContentString( Path.GetFileName( foundFile ) );

				// Caps the dialog list: once 29 file names have been added, "..." is appended and
				// the loop stops, so 40 candidates show 29 names followed by "...".
				count++;
				if( count >= 29 )
				{
					bd.AddExternalContentString( "..." );
					break;
				}
			}

			// Cancel is the starting value, so a dialog that leaves no other choice ends the
			// backup.
			Backup_Dialog.UserSelectionState userSelection = Backup_Dialog.UserSelectionState.Cancel;

			// With no candidates the dialog is skipped and the flow goes straight to the folder
			// prompt, as if the user had declined import.
			if( restoreCandidates.Count == 0 ) userSelection = Backup_Dialog.UserSelectionState.DoNotImport;

			else
			{
				WindowInteropHelper thisIntPtr = new WindowInteropHelper(this);
                WindowInteropHelper dialogIntPtr = new WindowInteropHelper( this );
                // UserSelection is read right after this call, so the user's choice must be set by
                // the time it returns.
                bd.OpenAsDialog();
				NativeMethods.SetParent( dialogIntPtr.Handle, thisIntPtr.Handle );
                userSelection = bd.UserSelection;
            }

            // Import and DoNotImport both lead to the folder prompt; any other selection, such as
            // Cancel, ends here.
            if ( userSelection == Backup_Dialog.UserSelectionState.Import || userSelection == Backup_Dialog.UserSelectionState.DoNotImport )
			{
				// open a folder browser dialog

				System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
				// The browser starts at the first configured backups directory.
				fbd.SelectedPath = DirectoryProperties.GetFirstDirectory( DirectoryProperties.ShortcutType.Backups );
				fbd.Description = "Backup " + m_SessionName + " to...";

				if( fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					if( userSelection == Backup_Dialog.UserSelectionState.Import )
						backup.SearchForExternalMedia( true );

					// A trailing backslash is added so the agent receives a directory path.
					string destinationPath = fbd.SelectedPath + @"\";

					if( Directory.Exists( destinationPath ) )
					{
						// Backup returns a path. Its directory is opened in Explorer only when
						// both the path and its directory part are non-empty.
						string success = backup.Backup( destinationPath );

						if( !string.IsNullOrEmpty(success) && !string.IsNullOrEmpty(Path.GetDirectoryName( success ) ) )
						{
							OpenExplorerWindow( Path.GetDirectoryName( success ) );
						}
					}
				}
			}
		}

		/// <summary>
		/// Opens the session's clips, stills or sound folder in Explorer, or shows an in-window
		/// notice when that folder does not exist. It returns when no session is set.
		/// </summary>
		private void OnBrowseMediaClicked( object sender, ItemEventArgs e )
		{
			if (m_SessionName == null) return;

			// Indexes at or beyond Option.Max are ignored, so the cast below only sees defined
			// options.
			if (e.Index >= (int)BrowseMediaBox.Option.Max)
				return;

			BrowseMediaBox.Option mediaFolderToOpen = (BrowseMediaBox.Option)e.Index;
			string targetFolder = null;
			// The session name plus a backslash is appended directly to the first directory of the
			// chosen media type.
			string sessionName = m_SessionName + @"\";

			// Any other in-range option leaves targetFolder null; Directory.Exists returns false
			// for null, so the notice is shown.
			switch( mediaFolderToOpen )
			{
				case BrowseMediaBox.Option.Clips:
					targetFolder = DirectoryProperties.GetFirstDirectory( DirectoryProperties.ShortcutType.Clips )  + sessionName;
					break;

				case BrowseMediaBox.Option.Stills:
					targetFolder = DirectoryProperties.GetFirstDirectory( DirectoryProperties.ShortcutType.Stills ) + sessionName;
					break;

				case BrowseMediaBox.Option.SoundAndMusic:
					targetFolder = DirectoryProperties.GetFirstDirectory( DirectoryProperties.ShortcutType.SoundAndMusic ) + sessionName;
					break;
			}

			if (Directory.Exists( targetFolder ))
			{
				OpenExplorerWindow( targetFolder );
			}
			else
			{
				// show error popup that requested media does not exist
				Common_Dialog warningDlg = new Common_Dialog();

				// Hiding Button_2 leaves OK as the only button.
				warningDlg.Button_2.Visibility = Visibility.Hidden;
				warningDlg.Focusable = true;
				warningDlg.Dialog_Title.Content = string.Empty;
				warningDlg.Dialog_Warning.Text = string.Empty; 
				// e.Name is the menu label, so the message names the kind of media the user
				// picked.
				warningDlg.Dialog_Message.Text = "No " + e.Name + " Found Within Session: " + m_SessionName + ".";
				warningDlg.Button_1.Content = "OK";

				Popup warningDlgPopup = new Popup();
				warningDlgPopup.AllowsTransparency = true;

				// The window stays disabled until the OK handler below re-enables it.
				IsEnabled = false;

				// Re-enables the window, closes the popup and marks the click handled so it does
				// not route further.
				warningDlg.Button_1.Click += delegate ( object sender2, RoutedEventArgs e2 )
				{
					IsEnabled = true;
					warningDlgPopup.IsOpen = false;
					e2.Handled = true;
				};

				warningDlgPopup.Placement = PlacementMode.Center;
				warningDlgPopup.PlacementTarget = this;
				warningDlgPopup.Child = warningDlg;
				warningDlgPopup.IsOpen = true;

				// Keyboard focus goes to OK so the notice can be dismissed from the keyboard.
				Keyboard.Focus( warningDlg.Button_1 );
			}
		}

		/// <summary>
		/// Opens a directory in a new Explorer process and brings Explorer windows to the top. It
		/// does nothing when the directory does not exist.
		/// </summary>
		private void OpenExplorerWindow( string directoryToOpen )
		{
			if (!Directory.Exists( directoryToOpen )) return;

			// "/separate" asks Explorer to use a separate process; the path is wrapped in quotes
			// so spaces in it survive.
			ProcessStartInfo expInfo = new ProcessStartInfo()
			{
				FileName = "explorer.exe",
				Arguments = "/separate, " + '\"' + directoryToOpen + '\"',
				WindowStyle = ProcessWindowStyle.Normal
			};

			Process exp = Process.Start( expInfo );
			// Waits until the started process is ready for input before the fixed pause and the
			// window search below.
			exp.WaitForInputIdle();

			//since the "original" explorer windows open as background windows to the desktop,
			//we need to pause to let the new explorer process start up so we can catch it's MainWindowHandle
			Thread.Sleep( 600 );

            // Get all "explorer" processes
            Process[] allExpProcesses = Process.GetProcessesByName( "explorer" );
            foreach ( Process ep in allExpProcesses )
            {
                // Skips the oldest explorer process, which is taken to be the desktop shell, and
                // any process without a top-level window. Every other explorer window gets focus,
                // not only the one just started. SetWindowPos with HWND_TOPMOST and
                // SWP_NOSIZE | SWP_NOMOVE makes it topmost without moving or resizing it.
                if ( ep.MainWindowHandle != GetOriginalExplorerProcessWindowHandle() && ep.MainWindowHandle != IntPtr.Zero )
                {
                    NativeMethods.SetFocus( ep.MainWindowHandle );
                    //set the newly-created explorer window to be topmost
                    NativeMethods.SetWindowPos( ep.MainWindowHandle, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE );
                }
            }
        }

		/// <summary>
		/// Returns the main window handle of the explorer process with the earliest StartTime. Any
		/// exception, such as when no explorer process is found and parentProcess stays null, or
		/// when StartTime cannot be read, yields IntPtr.Zero.
		/// </summary>
		private IntPtr GetOriginalExplorerProcessWindowHandle()
		{
			try
			{
                System.Diagnostics.Process[] expProc = System.Diagnostics.Process.GetProcessesByName( "explorer" );

				Process parentProcess = null;
				foreach( var process in expProc )
				{
					// Keeps whichever process started first; the first process seen seeds the
					// comparison.
					if (parentProcess == null || process.StartTime < parentProcess.StartTime)
						parentProcess = process;
				}
				return parentProcess.MainWindowHandle;
			}
			catch
			{
				return IntPtr.Zero;
			}

		}

		/// <summary>
		/// When the product configuration reports the SDI card flag, the I/O configuration step
		/// runs instead of the direct launch.
		/// </summary>
		private void OnLiveButtonClicked( object sender, RoutedEventArgs e )
		{
			if( m_ProductConfig.UsingMatroxSdiCard )
				LaunchMatroxIOConfig();
			else
				LaunchXD300();
		}

		/// <summary>
		/// Shows the updater progress window modally and returns its dialog result, so true means
		/// the updater window closed with success.
		/// </summary>
		private bool OpenUpdateDialog()
		{
			var dialog = new PrisaDex.Updater.UpdaterProgressWindow(LocalizedString.GetStringResource( "Update3Play" ), this);

			
			dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			return (bool)dialog.ShowDialog();
		}

		/// <summary>
		/// Dispatches the Utilities menu. Indexes at or beyond Option.Count, and options without a
		/// case, return without action.
		/// </summary>
		private void OnUtilityClicked( object sender, ItemEventArgs e )
		{
			if( e.Index >= (int)UtilitiesBox.Option.Count )
				return;

			UtilitiesBox.Option utility = (UtilitiesBox.Option)e.Index;


			switch( utility )
			{
				default: return;

				case UtilitiesBox.Option.Update:
					{
						// Proceeds only when the OK/Cancel prompt returns true. A successful
						// updater window shuts the application down; otherwise it falls back to
						// the admin update dialog when a product configuration exists, or to the
						// registration window when it does not.
						if (DialogModel.OpenDialog(
						new OkCancelDialog("3Play needs to exit to run the updater application.\n\nAre you sure you want to update 3Play now?",
							LocalizedString.GetStringResource("Update"),
							"Exit to 3Play Updater",
							LocalizedString.GetStringResource("Cancel")), this).DialogResult == true)
						{
							if(OpenUpdateDialog())
							{
								System.Windows.Application.Current.Shutdown();
							}
							else if (m_ProductConfig != null)
							{
								Framework.UI.Admin.SystemUtilities.OpenUpdateDialog(m_ProductConfig);
							}
							else
							{
								Framework.UI.Admin.SystemUtilities.OpenRegistrationWindow(false);
							}
						}

					}
					break;
				case UtilitiesBox.Option.EnterFeatureKey:
					DialogModel.OpenDialog( new FeatureRegistration(), this );
					break;

				case UtilitiesBox.Option.Defrag:
					{

						// The defrag dialog is modal and centered on screen.
						Defrag_Dialog defragDlg = new Defrag_Dialog();
						defragDlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
						defragDlg.ShowDialog();
					}

					break;

				case UtilitiesBox.Option.Restore:
					{
						// Uses the same popup pattern as the media notice, with Button_1 as Cancel
						// and Button_2 to continue into the maintenance mode.
						Common_Dialog restoreDlg = new Common_Dialog();

						restoreDlg.Focusable = true;
						restoreDlg.Dialog_Title.Content = LocalizedString.GetStringResource("ThreePlayRestoreMode");
						restoreDlg.Dialog_Warning.Text = LocalizedString.GetStringResource("NotificationDialog_Dialog_Title");
						restoreDlg.Dialog_Message.Text = $"Clicking the Backup or Restore button exits the {ProductConfigRetriever.ProductName} enviroment, and restarts the system in a special mode providing system hard drive (C:) maintenance features.  \n\nNotes:  \n1.  Restore operations are time consuming. Be sure to allow sufficient time (30-45 minutes) for operations to be completed before your 3Play is needed for live production use. \n2.  Operations which restore Factory Defaults result in the loss of system updates, and any third party software or custom content installed after your 3Play left the factory.";
						restoreDlg.Button_1.Content = LocalizedString.GetStringResource("Cancel");
						restoreDlg.Button_2.Content = "Backup or Restore ";
						restoreDlg.Warning_Border.Visibility = Visibility.Visible;

						Popup restoreDlgPopup = new Popup();
						restoreDlgPopup.AllowsTransparency = true;

						IsEnabled = false;

						restoreDlg.Button_1.Click += delegate (object sender2, RoutedEventArgs e2)
						{
							IsEnabled = true;
							restoreDlgPopup.IsOpen = false;
							e2.Handled = true;
						};

						// Continue passes 300 to SetBootTimeout. The shutdown with true follows
						// only when a process is returned, after waiting on the UI thread for that
						// process to exit if it is still running.
						restoreDlg.Button_2.Click += delegate (object sender2, RoutedEventArgs e2)
						{
							IsEnabled = true;
							restoreDlgPopup.IsOpen = false;
							e2.Handled = true;

							Process proc = SystemUtilities.SetBootTimeout( 300 );

							if (proc != null)
							{
								if (proc.HasExited == false)
									proc.WaitForExit();

								SystemUtilities.ShutDownIxteZo( true );
							}
						};

						restoreDlgPopup.Placement = PlacementMode.Center;
						restoreDlgPopup.PlacementTarget = this;
						restoreDlgPopup.Child = restoreDlg;
						restoreDlgPopup.IsOpen = true;

						Keyboard.Focus( restoreDlg.Button_1 );
					}
					break;

				// When the product supports session cleanup, the cleanup executable runs on a
				// background task; otherwise this option opens the same password dialog as
				// SetLivePanelPassword.
				case UtilitiesBox.Option.SetSessionCleanup:
					if (m_ProductConfig.SupportsSessionCleanup)
					{
						try
						{
							string exePath = "Application.SessionCleanup.exe";
							
							// The executable name is resolved against the application's base
							// directory.
							DirectoryInfo parentDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
							if (parentDir != null)
								exePath = Path.Combine(parentDir.FullName, exePath);

							ProcessStartInfo info = new ProcessStartInfo(exePath);
							// UseShellExecute is false, so the process is started directly from
							// the resolved file path.
							info.UseShellExecute = false;

							var sessionCleanupProcess = new Process();
							sessionCleanupProcess.StartInfo = info;

							// Runs on a thread-pool task so waiting for the process does not block
							// the UI; the window is only touched through Dispatcher.Invoke. The
							// surrounding catch covers only the setup before the task starts.
							Task.Run(() =>
							{
								if (sessionCleanupProcess != null)
								{
									sessionCleanupProcess.Start();
									var sessionCleanupWindow = sessionCleanupProcess.MainWindowHandle;

									// Polls MainWindowHandle every 10 ms while the counter is
									// under 300. That is at most 30 polls, about 300 ms, and the
									// handle may still be zero afterwards.
									int retries = 300;
									int retryIntervalMS = 0;
									while (sessionCleanupWindow == IntPtr.Zero && retryIntervalMS < retries)
									{
										Thread.Sleep(10);
										retryIntervalMS += 10;
										sessionCleanupWindow = sessionCleanupProcess.MainWindowHandle;
									}

									// Makes the cleanup window topmost so it stays above the
									// launcher.
									Framework.UI.WindowManager.SetWindowTopmost(sessionCleanupWindow);

									// disable control panel while SessionCleanup is running
									Dispatcher.Invoke( () => Window.IsEnabled = false );

									// The launcher stays disabled for the whole run of the cleanup
									// process.
									sessionCleanupProcess.WaitForExit();	// wait for the session cleanup process to exit

									// reenable control panel
									Dispatcher.Invoke(() => Window.IsEnabled = true);

									// Called once the window is re-enabled, after the process has
									// exited.
									SetSessionCleanupActive(null);
								}
							});
						}
						catch { }
					}
					else
					{
						DialogModel.OpenDialog(new LivePanelPasswordDialogModel(), this);
					}
					break;

				case UtilitiesBox.Option.SetLivePanelPassword:
					DialogModel.OpenDialog( new LivePanelPasswordDialogModel(), this );
					break;

			}
		}

		/// <summary>
		/// Dispatches the replay documentation menu. In-range indexes go through the option enum;
		/// out-of-range indexes are treated as add-on documents named by e.Name.
		/// </summary>
		private void Replay_OnDocsClicked( object sender, ItemEventArgs e )
		{
			if( e.Index < (int)Replay_DocsBox.Option.Count)
			{
				
				Replay_DocsBox.Option item = (Replay_DocsBox.Option)e.Index;
				switch( item )
				{
					case Replay_DocsBox.Option.Manual:
						// The manual is chosen by product type, and the two 3P2 types share one
						// file. Other types, or a null configuration, open nothing.
						if (m_ProductConfig != null && m_ProductConfig.ProductType == ProductType.ThreePlayHD)
						{
							Framework.UI.Admin.SystemUtilities.OpenPDFWindow(ProductPaths.GetConfigurationPath(ProductCategory.Web, true) + @"\web\Documentation\3PLAY.pdf");
						}
						else if ( m_ProductConfig != null && m_ProductConfig.ProductType == ProductType.ThreePlayHD3P2)
						{
							Framework.UI.Admin.SystemUtilities.OpenPDFWindow(ProductPaths.GetConfigurationPath(ProductCategory.Web, true) + @"\web\Documentation\3PLAY 3P2.pdf");
						}
						else if (m_ProductConfig != null && m_ProductConfig.ProductType == ProductType.ThreePlayHDX_3P2)
						{
							Framework.UI.Admin.SystemUtilities.OpenPDFWindow(ProductPaths.GetConfigurationPath(ProductCategory.Web, true) + @"\web\Documentation\3PLAY 3P2.pdf");
						}

						break;
					case Replay_DocsBox.Option.AutomationIntegrationControlGuide:
						Framework.UI.Admin.SystemUtilities.OpenPDFWindow(ProductPaths.GetConfigurationPath( ProductCategory.Web, true ) + @"\web\Documentation\Automation and Integration Guide.pdf" );
						break;
					case Replay_DocsBox.Option.LicenceAgreement:
						Framework.UI.Admin.SystemUtilities.OpenPDFWindow(ProductPaths.GetConfigurationPath( ProductCategory.Web, true ) + @"\web\Documentation\License Agreement.pdf" );
						break;
					case Replay_DocsBox.Option.AboutBox:
						{
							// Reuses the About window only while it is the active window;
							// otherwise a new 800 by 1000 window is created before Show.
							if( m_AboutPopup == null || m_AboutPopup.IsActive == false )
							{
								m_AboutPopup = new About_Dialog();
								m_AboutPopup.Width = 800;
								m_AboutPopup.Height = 1000;
							}
							m_AboutPopup.Show();
						}
						break;

					default:
						{
							// Other in-range options open a PDF named after the menu label from
							// the add-ons documentation folder, and nothing happens if the file is
							// missing.
							const string docPath = @"C:\Program Files\ZennoNia\ZennoNia 3Play\AddOns\Documentation\";
							string path = docPath + e.Name + ".pdf";
							
							if( File.Exists( path ) )
							{
								Framework.UI.Admin.SystemUtilities.OpenPDFWindow( path );
							}
						}
						break;
				}
			}
			else
			{
				// An empty name is ignored; otherwise the same label-to-PDF lookup as the default
				// case is used.
				if (string.IsNullOrEmpty( e.Name )) return;

				const string docPath = @"C:\Program Files\ZennoNia\ZennoNia 3Play\AddOns\Documentation\";
				string path = docPath + e.Name + ".pdf";
							
				if (File.Exists( path ))
				{
					Framework.UI.Admin.SystemUtilities.OpenPDFWindow( path );
				}
			}


		}

		/// <summary>
		/// Dispatches the general documentation menu. About opens or reuses the About window;
		/// options without a case open a PDF named after the menu label from the add-ons
		/// documentation folder when it exists.
		/// </summary>
		private void OnDocsClicked( object sender, ItemEventArgs e )
		{
			if( e.Index >= (int)DocsBox.Option.Max)
				return;
			DocsBox.Option item = (DocsBox.Option)e.Index;
			switch (item)
			{
				case DocsBox.Option.AboutBox:
				{
					if( m_AboutPopup == null || m_AboutPopup.IsActive == false )
					{
						m_AboutPopup = new About_Dialog();
						m_AboutPopup.Width = 800;
						m_AboutPopup.Height = 1000;
					}
					m_AboutPopup.Show();
				}
				break;
				case DocsBox.Option.Live:
					break;
				case DocsBox.Option.Edit:
					break;
				case DocsBox.Option.Graphics:
					break;
				case DocsBox.Option.LicenceAgreement:
					break;
				default:
					{
						const string docPath = @"C:\Program Files\ZennoNia\ZennoNia 3Play\AddOns\Documentation\";
						string path = docPath + e.Name + ".pdf";

						if (File.Exists( path ))
						{
							
							Framework.UI.Admin.SystemUtilities.OpenPDFWindow( path );
						}
					}
					break;
			}
		}

		/// <summary>
		/// Restart, Shutdown and ExitToWindows each show a confirmation popup, and only the affirm
		/// button (Button_2) acts. Indexes at or beyond Option.Count are ignored.
		/// </summary>
		private void OnShutdownClicked( object sender, ItemEventArgs e )
		{
			if( e.Index >= (int)ShutdownBox.Option.Count)
				return;

			ShutdownBox.Option shutdownOption = (ShutdownBox.Option)e.Index;

        switch ( shutdownOption )
        {
            default:
                return;

				case ShutdownBox.Option.Restart:
					{
						var popup = new Popup();

						var restartDlg = new Common_Dialog();
						restartDlg.Focusable = true;
						restartDlg.Dialog_Title.Content = Properties.Resource.Restart_Confirm_Title;
						restartDlg.Dialog_Warning.Text = Properties.Resource.Restart_Confirm_Warning;
						restartDlg.Dialog_Message.Text = Properties.Resource.Restart_Confirm_Message;
						restartDlg.Button_1.Content = Properties.Resource.Restart_Cancel;
						restartDlg.Button_2.Content = Properties.Resource.Restart_Affirm;

						popup.AllowsTransparency = true;

						this.IsEnabled = false;

						restartDlg.Button_1.Click += ( sender2, e2 ) =>
							{
								this.IsEnabled = true;
								popup.IsOpen = false;
								e2.Handled = true;
							};

						restartDlg.Button_2.Click += ( sender2, e2 ) =>
							{
								this.IsEnabled = true;
								popup.IsOpen = false;
								e2.Handled = true;

								// When the main application process is running, it is quit instead
								// and no restart is scheduled.
								if( NativeMethods.DoesProcessExist( AppProcessInfo.ZennoNia3Play ) )
								{
									QuitWith3Play();
									return;
								}

								// Schedules a restart in 30 seconds, blocks the calling thread for
								// 15 seconds, then issues an immediate forced restart with /f.
								Process.Start( "shutdown", "/r /t 30" );	// start a 30 second timer
								// giving the user 30 seconds to kill IxteZo (if necessary)
								Thread.Sleep( 15000 );
								Process.Start( "shutdown", "/r /f" );
							};

						popup.Placement = PlacementMode.Center;
						popup.PlacementTarget = this;
						popup.Child = restartDlg;
						popup.IsOpen = true;

						Keyboard.Focus( restartDlg.Button_1 );
					}
					break;

				case ShutdownBox.Option.Shutdown:
					{
						var popup = new Popup();

						var restartDlg = new Common_Dialog();
						restartDlg.Focusable = true;
						restartDlg.Dialog_Title.Content = Properties.Resource.Shutdown_Confirm_Title;
						restartDlg.Dialog_Warning.Text = Properties.Resource.Shutdown_Confirm_Warning;
						restartDlg.Dialog_Message.Text = Properties.Resource.Shutdown_Confirm_Message;
						restartDlg.Button_1.Content = Properties.Resource.Shutdown_Cancel;
						restartDlg.Button_2.Content = Properties.Resource.Shutdown_Affirm;

						popup.AllowsTransparency = true;

						this.IsEnabled = false;

						restartDlg.Button_1.Click += ( sender2, e2 ) =>
							{
								this.IsEnabled = true;
								popup.IsOpen = false;
								e2.Handled = true;
							};

						restartDlg.Button_2.Click += ( sender2, e2 ) =>
							{
								this.IsEnabled = true;
								popup.IsOpen = false;
								e2.Handled = true;

								// Unlike Restart, quitting the running application does not stop
								// the shutdown here; both shutdown commands are issued either way.
								if( NativeMethods.DoesProcessExist( AppProcessInfo.ZennoNia3Play ) == true )
									QuitWith3Play();

								// Same sequence as Restart: a 30-second timed shutdown, a
								// 15-second pause, then a forced shutdown with -f.
								Process.Start( "shutdown", "-s -t 30" );	// start a 30 second timer
								System.Threading.Thread.Sleep( 15000 );
								Process.Start( "shutdown", "-s -f" );
							};

						popup.Placement = PlacementMode.Center;
						popup.PlacementTarget = this;
						popup.Child = restartDlg;
						popup.IsOpen = true;

						Keyboard.Focus( restartDlg.Button_1 );
					}
					break;

				case ShutdownBox.Option.ExitToWindows:
					{
						var popup = new Popup();

						var restartDlg = new Common_Dialog();
						restartDlg.Focusable = true;
						restartDlg.Dialog_Title.Content = Properties.Resource.Exit_Title;
						restartDlg.Dialog_Warning.Text = Properties.Resource.Exit_Warning;
						// The message is prefixed with the product's verbose name.
						restartDlg.Dialog_Message.Text = ProductConfig.VerboseName + " " + Properties.Resource.Exit_Message;
						restartDlg.Button_1.Content = Properties.Resource.Exit_Cancel;
						restartDlg.Button_2.Content = Properties.Resource.Exit_Affirm;
						restartDlg.Warning_Border.Visibility = Visibility.Visible;

						popup.AllowsTransparency = true;

						this.IsEnabled = false;

						restartDlg.Button_1.Click += (sender2, e2) =>
						{
							this.IsEnabled = true;
							popup.IsOpen = false;
							e2.Handled = true;
						};

						// Exit only quits the main application when it is running; no shutdown
						// command is issued.
						restartDlg.Button_2.Click += (sender2, e2) =>
						{
							this.IsEnabled = true;
							popup.IsOpen = false;
							e2.Handled = true;

							// unified/current installation of ixteZo do not run with user account control enabled / as admin
							//  but, they are warned that they cannot start the product untill after the next boot (or after they
							//  turn off UAC and reboot the computer)
							// because of this restriction, we cannot safely call the SwitchUserButton exe to switch users
							// we will have to kill ZennoNia 3Play and exit any addons manually

							if (NativeMethods.DoesProcessExist(AppProcessInfo.ZennoNia3Play) == true)
								QuitWith3Play();
						};

						popup.Placement = PlacementMode.Center;
						popup.PlacementTarget = this;
						popup.Child = restartDlg;
						popup.IsOpen = true;

						Keyboard.Focus(restartDlg.Button_1);
					}
					break;
			}
		}


        /// <summary>
        /// Runs a pending updater from the add-on's folder when one is found; otherwise it launches
        /// the add-on executable named after the menu label. The folder and file names are both
        /// derived from e.Name.
        /// </summary>
        private void OnAddonsClicked( object sender, ItemEventArgs e )
		{
			string appPath = @"C:\Program Files\ZennoNia\ZennoNia 3Play\AddOns\" + $@"{e.Name}\{e.Name}.exe";

			DirectoryInfo parentDir = new DirectoryInfo( @"C:\Program Files\ZennoNia\ZennoNia 3Play\AddOns\" + $@"{e.Name}\" );

			// search for any updates to the existing product addon
			FileInfo[] updateFiles = parentDir.GetFiles( $@"{e.Name} Update*.exe" );

			// run the addon update instead of launching the addon when one is found
			if( updateFiles.Length > 0 )
			{
				// When several update files match, the first entry returned by GetFiles is used.
				appPath = updateFiles[0].FullName;

				ProcessStartInfo updaterInfo = new ProcessStartInfo
				{
					RedirectStandardOutput = true,
					UseShellExecute = false,
					CreateNoWindow = true,
					FileName = appPath,
					WindowStyle = ProcessWindowStyle.Normal
				};

				Process updateProcess = Process.Start( updaterInfo );

				// Waiting is skipped when the process could not be started or has already exited.
				if( updateProcess != null && !updateProcess.HasExited )
				{
					// Standard output is redirected, so it is read to the end before WaitForExit;
					// this keeps the updater from stalling on a full output pipe.
					updateProcess.StandardOutput.ReadToEnd();
					updateProcess.WaitForExit();
				}
			}

			// launch product addon
			else if( File.Exists( appPath ) )
			{
				// a ProductAddon is launchable, write our launcher.xml to temp before launching the addon
				CreateLauncherScript();
				// Runs only after CreateLauncherScript has written the launcher file that the
				// add-on reads.
				LaunchAddon( appPath );
			}
		}

		/// <summary>
		/// Shows a registration window modally when none is active. It is centered and 550 by 350,
		/// and m_BrowserPopup is cleared once it closes.
		/// </summary>
		bool Registration( bool bAppShutdown )
		{
			if( m_BrowserPopup == null || m_BrowserPopup.IsActive == false )
			{
				m_BrowserPopup = new RegistrationWindow(bAppShutdown);

				// Topmost is forced on while the modal window is shown, then restored to its
				// earlier value.
				var oldTop = m_BrowserPopup.Topmost;
				m_BrowserPopup.Topmost = true;
				m_BrowserPopup.Width = 550;
				m_BrowserPopup.Height = 350;
				m_BrowserPopup.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				m_BrowserPopup.ShowDialog();
				m_BrowserPopup.Topmost = oldTop;

				m_BrowserPopup = null;

			}
			// Returns true only when m_BrowserPopup still holds a RegistrationWindow, which after
			// the block above is the case only if an active one was already open.
			if (m_BrowserPopup is RegistrationWindow == false) return false;

			return true;
		}

		/// <summary>
		/// Opens a session. The restore label is handled separately. Otherwise the drive comes from
		/// the session box, low disk space triggers a warning, settings and registry are updated,
		/// launcher data is reloaded and spanned disks are checked. The scroll position is then
		/// saved, the session is initialised and its configuration parsed before advancing to the
		/// applications menu.
		/// </summary>
		void OnSessionClicked( object sender, ItemEventArgs e )
		{
			if (e.Name == @"Restore Backup Session...")
			{
				Restore_Session_Click( null, new EventArgs() );
				return;
			}

			OpenSessionBox openBox = sender as OpenSessionBox;
			if( openBox != null && openBox.DriveLetter != string.Empty )
			{
				if( System.IO.Directory.Exists( openBox.DriveLetter ) == true )
				{


					// Both drive fields take the first character of the box's drive letter,
					// upper-cased, so "d:\" gives 'D'.
					m_SessionsDrive = Char.ToUpper( openBox.DriveLetter[0] );
					m_MediaDrive = Char.ToUpper( openBox.DriveLetter[0] );

					// Warns when less than 60 megabytes are free on the drive root, for example
					// "D:\".
					if (DiskSpaceChecker.MegabytesOnDriveForPath( m_SessionsDrive + @":\" ) < 60)
					{
                            DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Low Drive Space", "Media Drive Disk Space is Very Low on " +
                                    m_SessionsDrive + @":\.  " + '\n' + "Many features of " + ProductConfigRetriever.ProductName + " will not function with a full drive."), this);
                        }

                        if (DiskSpaceChecker.MegabytesOnDriveForPath( m_MediaDrive + @":\" ) < 60)
					{
							DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Low Drive Space", "Media Drive Disk Space is Very Low on " +
									m_MediaDrive + @":\.  " + '\n' + "Many features of " + ProductConfigRetriever.ProductName + " will not function with a full drive."), this);
					}

						string inputCountString = RetrieveInputCountFromSession( e.Name );
						if( ThreePlayBaseConfig != null && !string.IsNullOrEmpty( inputCountString ) )
						{
							// int.Parse only sees non-empty text read from the session, and only
							// when a base configuration exists.
							ThreePlayBaseConfig.NumInputs = int.Parse( inputCountString );
						}

						SerializeSettings();

					SaveInputConfigToRegistry();
					
					// Make sure that we set the Connectors appropriately BEFORE the RemoveChild functions are
					// called in the ConfigParse.Parse method.  
					SetConnectorIOConfig();

					// Launcher XML and sessions path are reread with true after the drive change,
					// so they follow the newly selected drive.
					m_Launcher = RetrieveLauncherXML( true );
					m_SessionsPath = RetrieveSessionsPath( true );
					UpdateVolumesCombo();

					if (m_ProductConfig.AreAllSpannedDisksMounted( m_SessionsPath, e.Name ) == false)
					{
						// Declining the missing-drives prompt abandons the open.
						if ( Prompt_MissingDrives() == false ) return;

					}
				}
				else
				{
					// A drive letter whose path does not exist abandons the open.
					return;
				}
			}

			// Saves the list's scroll offset and the session name to the user profile so the last
			// position can be restored.
			var parentScrollviewer = FindVisualParent<ScrollViewer>( DriveSessionsControl_850.currentdrive.TheOpenSessionBox );
			if( parentScrollviewer != null )
			{
				UserHandler.GetUserHandler().SetAttribute( "LastOpenOffset", parentScrollviewer.VerticalOffset.ToString(), false );
				UserHandler.GetUserHandler().SetAttribute( "LastOpenSession", e.Name , false);
				UserHandler.GetUserHandler().SaveUser();

			}

			string sessionFormat = RetrieveFormatFromSession( e.Name );
			// A session without a readable format is not opened.
			if( sessionFormat == null )
				return;

			InitSession( e.Name, sessionFormat );

			if( SessionExists( m_SessionName ) )
			{
				SerializeSettings();
                // Further input to the session box is ignored once opening has begun.
                TheOpenSessionBox.IgnoreInput = true;

				// The configuration is parsed only after the launcher script has been written
				// successfully.
				if( CreateLauncherScript() )
				{
					ConfigParser parser = new ConfigParser( m_ProductConfig.Name, m_SessionName );
					parser.Parse( m_Launcher, false );
                   
                    TheSessionNameTextBlock.Text = m_SessionName;
					TheFormatNameTextBlock.Text = VideoFormat.ShortTag;

					AdvanceToApplicationsMenu();
				}
			}
		}

        /// <summary>
        /// Walks up the visual tree one parent at a time, recursing until an ancestor of type T is
        /// found; it returns null when the root is reached first.
        /// </summary>
        public static T FindVisualParent<T>( DependencyObject child ) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent( child );

            if( parent == null ) return null;

            T parentObject = parent as T;
            if( parentObject != null )
            {
                return parentObject;
            }
            else
            {
                return FindVisualParent<T>( parent );
            }
        }

        /// <summary>
        /// Renames the selected session. It refreshes drive state like an open, then shows a text
        /// entry dialog seeded with e.Name, with OnSessionRenameKeyPressed handling the input.
        /// </summary>
        void OnSessionRenameClicked( object sender, ItemEventArgs e )
		{
			OpenSessionBox openBox = sender as OpenSessionBox;
			if( openBox == null )
				return;

			SessionListBoxItem selectedItem = openBox.SelectedItem as SessionListBoxItem;
			if( selectedItem == null )
				return;

			// With a drive letter whose path does not exist the rename is abandoned; an empty
			// drive letter skips the refresh and goes straight to the dialog.
			if( openBox.DriveLetter != string.Empty )
			{
				if( System.IO.Directory.Exists( openBox.DriveLetter ) == true )
				{
					m_SessionsDrive = Char.ToUpper( openBox.DriveLetter[0] );
					m_MediaDrive = Char.ToUpper( openBox.DriveLetter[0] );

					
					SerializeSettings();

					m_Launcher = RetrieveLauncherXML( true );
					m_SessionsPath = RetrieveSessionsPath( true );
					UpdateVolumesCombo();
				}
				else
				{
					return;
				}
			}

			if( selectedItem != null )
			{
				OpenTextEntryDialog( OnSessionRenameKeyPressed, e.Name, selectedItem, true );
			}
		}
	}
	#endregion
}
