/*
 * Handles the launcher window's keyboard navigation, its inline name boxes, connector channel
 * setup, and housekeeping such as hiding, the splash screen and closing. MainWindow_PreviewKeyDown
 * turns arrow, Tab, Enter and Back keys into movement values. It picks the most opaque visible
 * list box for the current m_AdminState as the focus, then moves that box's selection, rotates a
 * ring, or executes the selected item. EnterTextBox and LeaveSessionTextBox share one mapping from
 * KeyboardMenu to a grid, text box, button and indicator group, and work as a pair.
 * AdvanceToApplicationsMenu and ReturnToStartMenu switch m_AdminState, run storyboards and
 * repopulate lists, while SetSessionCleanupActive talks to a helper process on a background task
 * and posts the result back through the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Components.UI.Config;
using Components.UI.Config.Config2;
using Components.UI.Controls;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;
using Framework.Licensing;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Localization;
using Framework.UI.UnifiedDisplayManager;
using Framework.UI.Video;
using MIConvexHull;

namespace XD300_Launcher
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Hides the window after an optional delay without blocking the caller; the sleep runs on
		/// a pool thread and only the Hide call is marshalled to the UI thread.
		/// </summary>
		private void HideThis(int delayMilliseconds = 0)
		{
			// The flag is set at once, on the calling thread, so other code sees the window as
			// hidden before Hide actually runs.
			m_MainWindowIsHidden = true;
			Task.Run(() =>
			{
				// A negative delay skips the sleep entirely; the default of zero still goes
				// through Sleep(0).
				if (delayMilliseconds >= 0) { Thread.Sleep(delayMilliseconds); }
				// Both flags are checked again on the UI thread because either can change during
				// the delay; e.g. if m_MainWindowIsHidden is cleared 200 ms into a 500 ms delay,
				// this hide is dropped.
				Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { if (!m_IsExiting && m_MainWindowIsHidden) { Hide(); } }));
			});
		}

		/// <summary>
		/// The animation key is the product config name in lower case, with "3p1" as the fallback
		/// when there is no config or the name is empty.
		/// </summary>
		private void CreateAppSplashScreen()
		{
			var animType = String.Empty;
			if (m_ProductConfig != null)
				animType = m_ProductConfig.Name.ToLower();

			if (String.IsNullOrEmpty(animType))
				animType = "3p1";

			m_AppSplashScreen = new PrisaDex.XDControlPanel.AnimatedSplashScreen(animType);
			m_AppSplashScreen.Show();
		}

		/// <summary>
		/// Ends the running splash animation if one exists; the null-conditional call makes calls
		/// with no splash do nothing but clear the field.
		/// </summary>
		private void DestroyAppSplashScreen()
		{
			m_AppSplashScreen?.EndAnimation();

			// Set this to null so we can possibly recreate it if we need to
			m_AppSplashScreen = null;
		}

		/// <summary>
		/// Runs synchronously on the UI thread, so a background caller waits until the clock
		/// updater is switched; if the "TheClockUpdater" resource is not a TimeClient, nothing
		/// changes.
		/// </summary>
		private void SetClockUpdaterEnabled(bool enabled)
		{
			Dispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
			{
				var timeClient = TheTimecodeConfig.FindResource("TheClockUpdater") as TimeClient;
				if (timeClient != null) { timeClient.IsEnabled = enabled; }
			}));


		}

		/// <summary>
		/// The popup is closed only while it exists and is active; otherwise the call does nothing.
		/// </summary>
		private void CloseBrowser()
		{
			if (m_BrowserPopup != null && m_BrowserPopup.IsActive)
				m_BrowserPopup.Close();
		}

		/// <summary>
		/// Settings are saved first, then drive monitoring stops. When the display manager is
		/// usable, each active display gets its OriginalDPI back before the browser popup is
		/// closed.
		/// </summary>
		private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			SerializeSettings();
            DiskManager.Inst.DriveMonitoring_Stop();
            if (DisplayManager.CanUseUdm)
            {
                DisplayManager.GetActiveDisplays.ForEach(x => x.SetDPI(x.OriginalDPI));
            }
            CloseBrowser();
        }

		/// <summary>
		/// Each activation of this window closes an active browser popup.
		/// </summary>
		private void MainWindow_Activated(object sender, EventArgs e)
		{
			CloseBrowser();
		}

		/// <summary>
		/// Swaps a menu's button for its text box and starts editing. Any menu other than SpeedEdit
		/// or LiveText falls back to the new-session controls.
		/// </summary>
		private void EnterTextBox(KeyboardMenu menu)
		{
			KeyboardIndicatorGroup keyboardIndicatorGroup = m_NewSessionKeyboardIndicators;
			var textBoxGrid = TextBox_grid;
			var textBox = Session_Name1;
			var button = EnterSession_Button;
			if (menu == KeyboardMenu.SpeedEdit)
			{
				keyboardIndicatorGroup = m_SpeedEditKeyboardIndicators;
				textBoxGrid = SETextBox_grid;
				textBox = New_Speededit_Textbox;
				button = EnterSEProject_Button;
			}
			else if (menu == KeyboardMenu.LiveText)
			{
				keyboardIndicatorGroup = m_LiveTextKeyboardIndicators;
				textBoxGrid = LTTextBox_grid;
				textBox = New_LiveText_Textbox;
				button = EnterLTProject_Button;
			}

			textBoxGrid.Visibility = Visibility.Visible;
			textBox.Focus();
			textBox.SelectAll();
			// The button is hidden, not collapsed, so it keeps its layout space while the text box
			// is shown.
			button.Visibility = Visibility.Hidden;

			// Every indicator in the group is deselected so no keyboard highlight stays lit while
			// typing.
			for (int i = 0; i < keyboardIndicatorGroup.Count(); ++i)
			{
				keyboardIndicatorGroup[i].IsSelected = false;
			}
		}

		/// <summary>
		/// Leaves without copying the typed text and moves the indicator selection backwards.
		/// </summary>
		private void LeaveSessionTextBox(KeyboardMenu menu)
		{
			LeaveSessionTextBox(menu, false, false);
		}

		/// <summary>
		/// Reverses EnterTextBox using the same menu-to-control mapping. It hides the text box,
		/// optionally copies its text onto the button, shows the button again and moves the
		/// indicator selection.
		/// </summary>
		private void LeaveSessionTextBox(KeyboardMenu menu, bool continueDown, bool setButtonName)
		{
			KeyboardIndicatorGroup keyboardIndicatorGroup = m_NewSessionKeyboardIndicators;
			var textBoxGrid = TextBox_grid;
			var textBox = Session_Name1;
			var button = EnterSession_Button;
			if (menu == KeyboardMenu.SpeedEdit)
			{
				keyboardIndicatorGroup = m_SpeedEditKeyboardIndicators;
				textBoxGrid = SETextBox_grid;
				textBox = New_Speededit_Textbox;
				button = EnterSEProject_Button;
			}
			else if (menu == KeyboardMenu.LiveText)
			{
				keyboardIndicatorGroup = m_LiveTextKeyboardIndicators;
				textBoxGrid = LTTextBox_grid;
				textBox = New_LiveText_Textbox;
				button = EnterLTProject_Button;
			}

			textBoxGrid.Visibility = Visibility.Hidden;

			if (setButtonName)
			{
				// E.g. finishing with "Game1" typed sets the new-session button label to "Game1";
				// ReturnToStartMenu later resets that label.
				button.Content = textBox.Text;
			}

			button.Visibility = Visibility.Visible;

			// continueDown selects the next indicator, as after Tab; otherwise the previous one is
			// selected.
			if (continueDown)
			{
				keyboardIndicatorGroup.SelectNext();
			}
			else
			{
				keyboardIndicatorGroup.SelectPrevious();
			}
		}

		/// <summary>
		/// Reports whether the menu's text box is currently visible; WPF IsVisible is also false
		/// when any ancestor is hidden.
		/// </summary>
		private bool IsInTextBox(KeyboardMenu menu)
		{
			var textBox = Session_Name1;
			if (menu == KeyboardMenu.SpeedEdit)
			{
				textBox = New_Speededit_Textbox;
			}
			else if (menu == KeyboardMenu.LiveText)
			{
				textBox = New_LiveText_Textbox;
			}

			if (textBox.IsVisible)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Scrolls the format list inside the presenter's first visual child to its selected item,
		/// then updates the nonstandard-format warning.
		/// </summary>
		private void AfterFormatButtonClick(object sender, RoutedEventArgs e)
		{
			if (VisualTreeHelper.GetChild(TheFormatContentPresenter, 0) is FrameworkElement header)
			{
				var listView = header.FindName("DetailListView") as ListView;
				listView?.ScrollIntoView(listView.SelectedItem);
			}

			// With no VideoFormat the warning is turned off.
			ShowNonstandardWarning = VideoFormat?.IsNonstandard ?? false;
		}

		/// <summary>
		/// Picks the first I/O group whose input count equals the configured NumInputs and whose
		/// standard radio button is visible, and applies it as a click would. With NumInputs at 0,
		/// or with no match, nothing changes.
		/// </summary>
		private void SetConnectorIOConfig()
		{
			// Set this up so we don't need to hard code values because we don't know
			// cards will be in the system (ie: LiveText3P16 vs 300)
			foreach (MatroxIOGroup ioGrp in m_matroxIOGroups)
			{
				if ((ThreePlayBaseConfig.NumInputs > 0) &&
					(ThreePlayBaseConfig.NumInputs == ioGrp.NumInChannels) &&
					(ioGrp.StandardRadioButton.Visibility == Visibility.Visible))
				{
					// Do the same things as if they actually hit this radio button
					OnConnectorConfigCheckBoxClicked(ioGrp.StandardRadioButton, null);
					// Only the first matching group is applied.
					break;
				}
			}
		}

		/// <summary>
		/// Applies an I/O layout chosen by a radio button. Non-radio senders are ignored.
		/// </summary>
		private void OnConnectorConfigCheckBoxClicked(object sender, RoutedEventArgs e)
		{
			RadioButton rdBtn = sender as RadioButton;
			if (rdBtn == null)
			{
				return;
			}

			// The button's Tag must hold an integer string; Int32.Parse throws otherwise.
			Int32 numChans = Int32.Parse((rdBtn.Tag).ToString());

			//finding the matching IOGroup instance and applying its channel counts
			for (int i = 0; i < m_matroxIOGroups.Count; i++)
			{
				if (numChans == m_matroxIOGroups[i].NumInChannels)
				{
					// Outputs get the channels left over from MAX_NUM_CHANNELS; e.g. with a total
					// of 8 and 6 inputs, out_chans is 2.
					var out_chans = MAX_NUM_CHANNELS - numChans;

					if (ThreePlayBaseConfig != null)
						ThreePlayBaseConfig.NumInputs = numChans;

					SetProcessToLaunchOnIOConfig(numChans, out_chans);

					if (RedundancyDrivesPanel != null)
					{
						RedundancyDrivesPanel.NumInputs = numChans;
						// Redundancy and backup are offered only above four inputs: 4 inputs gives
						// false for both, 6 gives true.
						RedundancyDrivesPanel.SupportsRedundancy = (numChans > 4);
						RedundancyDrivesPanel.SupportsBackup = (numChans > 4);
					}

					// Checking the button here matters when SetConnectorIOConfig calls in, since
					// no real click has checked it.
					rdBtn.IsChecked = true;
					break;
				}
			}
		}

		private void EnterSession_ButtonClicked(object sender, RoutedEventArgs e)
		{
			EnterTextBox(KeyboardMenu.NewSession);
		}

		private void EnterSEProject_ButtonClicked(object sender, RoutedEventArgs e)
		{
			EnterTextBox(KeyboardMenu.SpeedEdit);
		}

		private void EnterLTProject_ButtonClicked(object sender, RoutedEventArgs e)
		{
			EnterTextBox(KeyboardMenu.LiveText);
		}

        private void SetStartTime_ButtonClicked(object sender, RoutedEventArgs e)
		{
        }

        private void SetEndTime_ButtonClicked(object sender, RoutedEventArgs e)
		{
        }

		private void PalChecked(object sender, RoutedEventArgs e)
        {
            // Only the labels change to the 50 Hz-family resource strings; the check boxes keep
            // their checked state.
            HD1080i_Resolution_Checkbox.Content = LocalizedString.GetStringResource("ControlPanel_1080_50i");
            HD1080_60p_Resolution_Checkbox.Content = LocalizedString.GetStringResource("ControlPanel_1080_50p");
            HD1080_30p_Resolution_Checkbox.Content = LocalizedString.GetStringResource("ControlPanel_1080_25p");
            HD720_30p_Resolution_Checkbox.Content = LocalizedString.GetStringResource("ControlPanel_720_25p");
            SD169_Resolution_Checkbox.Content = LocalizedString.GetStringResource("ControlPanel_576i");
            SD43_Resolution_Checkbox.Content = LocalizedString.GetStringResource("ControlPanel_576i_4_3");

            //This is the untranslated version of the Simul and we have 2 of the 4 reserved translations for the Simul
            SDp169_Resolution_Checkbox.Content = LocalizedString.GetStringResource("ControlPanel_576_50p");
        }

		private void NtscChecked(object sender, RoutedEventArgs e)
		{
            // Mirrors PalChecked with the 60 Hz-family resource strings for the same check boxes.
            HD1080i_Resolution_Checkbox.Content = LocalizedString.GetStringResource("ControlPanel_1080_60i");
            HD1080_60p_Resolution_Checkbox.Content = LocalizedString.GetStringResource("ControlPanel_1080_60p");
            HD1080_30p_Resolution_Checkbox.Content = LocalizedString.GetStringResource("ControlPanel_1080_30p");
            HD720_30p_Resolution_Checkbox.Content = LocalizedString.GetStringResource("ControlPanel_720_30p");
            SD169_Resolution_Checkbox.Content = LocalizedString.GetStringResource("ControlPanel_480i");
            SD43_Resolution_Checkbox.Content = LocalizedString.GetStringResource("ControlPanel_480i_4_3");

            //This is the untranslated version of the Simul and we have 2 of the 4 reserved translations for the Simul
            SDp169_Resolution_Checkbox.Content = LocalizedString.GetStringResource("ControlPanel_480_60p");
        }

        /// <summary>
        /// A null argument queries the helper with --get-enabled, and a value sets it. The whole
        /// exchange runs on a pool thread, so the caller returns at once, and the check box is
        /// updated later on the UI thread.
        /// </summary>
        private void SetSessionCleanupActive(bool? set_state)
        {
            try
            {
                Task.Run(() =>
                {
                    // Pessimistically assume that it will not set to the state
                    bool state = false;
                    bool requires_setup = false;

                    const string appName = "Application.SessionCleanup.exe";
                    string path = appName;

                    // The helper executable is resolved in the application's base directory.
                    var programDirectory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                    if (programDirectory != null)
                    {
                        path = System.IO.Path.Combine(programDirectory.FullName, appName);
                    }

                    // Interpolating the nullable bool yields "True" or "False", e.g.
                    // --set-enabled=True.
                    ProcessStartInfo start_info = new ProcessStartInfo(   path,
                                                                          !(set_state.HasValue) ? "--get-enabled" : 
                                                                           ($"--set-enabled={set_state}"))
                                                                            {   UseShellExecute = false,
                                                                                RedirectStandardOutput = true
                                                                            };

                    var process = new Process() { StartInfo = start_info };
                    // Output lines are matched without regard to case. Any other "enabled=" value
                    // counts as false, and "error=invalid_setup" asks for the setup warning. Blank
                    // lines are skipped.
                    process.OutputDataReceived += (sender, e) =>
                    {
                        if (!String.IsNullOrEmpty(e.Data))
                        {
                            if (e.Data.StartsWith("enabled=", StringComparison.OrdinalIgnoreCase))
                            {
                                state = (e.Data.Equals("enabled=True", StringComparison.OrdinalIgnoreCase));
                            }
                            else if (e.Data.Equals("error=invalid_setup", StringComparison.OrdinalIgnoreCase))
                            {
                                requires_setup = true;
                            }
                        }
                    };

                    if (process != null)
                    { 
                        process.Start();

                        // Work around to get the main window handle to 
                        // come up so that we can set it to a topmost window
                        IntPtr mainWindowHandle = process.MainWindowHandle;
                        // Polls every 10 ms for up to 300 ms, about 30 tries. The loop then ends
                        // even if no window handle has appeared.
                        int time_ms = 300;
                        int current_time_ms = 0;
                        while (mainWindowHandle == IntPtr.Zero && current_time_ms < time_ms)
                        {
                            Thread.Sleep(10);
                            current_time_ms += 10;
                            mainWindowHandle = process.MainWindowHandle;
                        }

                        // Set our removal window as a topmost so that it is not hidden behind
                        // the Control Panel
                        WindowManager.SetWindowTopmost(mainWindowHandle);

                        // Output is read asynchronously after the window is raised. The
                        // parameterless WaitForExit also waits for redirected output to finish, so
                        // state and requires_setup are final before they are read.
                        process.BeginOutputReadLine();
                        process.WaitForExit();
                    }

                    // Update the check box based on what local state stored sets it to
                    this.Dispatcher.Invoke(() =>
                    {
                        SessionCleanupActiveCheckbox.IsChecked = state;

                        // Also update the label
                        if (state)
                        {
                            SessionCleanupActiveCheckbox.Content = LocalizedString.GetStringResource("SessionCleanupActive");
                        }
                        else
                        {
                            SessionCleanupActiveCheckbox.Content = LocalizedString.GetStringResource("SessionCleanupInactive");
                        }

                        // Warn the user that the file was not found and they may need to run the setup.bat
                        if (requires_setup)
                        {
                            DialogModel svelobj = new DisplayWarningDialogNoCancel(LocalizedString.GetStringResource("SessionCleanup"),
                                                            LocalizedString.GetStringResource("SessionCleanupUseSetup"));

                            DialogModel.OpenDialog(svelobj, this);
                        }
                    });
                });
            }
            catch { }
        }

        private void SessionCleanupActiveClicked(object sender, RoutedEventArgs e)
        {
            CheckBox check_box = sender as CheckBox;
            if (check_box == null)
                return;

            // An indeterminate check box counts as false, so a click always passes a value and
            // never takes the query path.
            SetSessionCleanupActive(check_box.IsChecked.GetValueOrDefault());
        }

		private void SessionNameFinishedEditing(object sender, FinishedEditingEventArgs e)
		{
			// Finishing forward, as with Tab, continues down to the next indicator; any other
			// direction goes back. Both paths copy the typed name onto the button.
			if (e.Direction == FocusNavigationDirection.Next)
			{
				LeaveSessionTextBox(KeyboardMenu.NewSession, true, true);
			}
			else
			{
				LeaveSessionTextBox(KeyboardMenu.NewSession, false, true);
			}
		}
		private void SEProjectFinishedEditing(object sender, FinishedEditingEventArgs e)
		{
			if (e.Direction == FocusNavigationDirection.Next)
			{
				LeaveSessionTextBox(KeyboardMenu.SpeedEdit, true, true);
			}
			else
			{
				LeaveSessionTextBox(KeyboardMenu.SpeedEdit, false, true);
			}
		}
		private void LTProjectFinishedEditing(object sender, FinishedEditingEventArgs e)
		{
			if (e.Direction == FocusNavigationDirection.Next)
			{
				LeaveSessionTextBox(KeyboardMenu.LiveText, true, true);
			}
			else
			{
				LeaveSessionTextBox(KeyboardMenu.LiveText, false, true);
			}
		}

		private void SessionNameGotKeyboardFocus(object sender, RoutedEventArgs e)
		{
			// Selecting all on focus lets typing replace the previous name.
			Session_Name1.SelectAll();
		}
		private void LT_TextboxGotKeyboardFocus(object sender, RoutedEventArgs e)
		{
			New_LiveText_Textbox.SelectAll();
		}
		private void SE_TextboxGotKeyboardFocus(object sender, RoutedEventArgs e)
		{
			New_Speededit_Textbox.SelectAll();
		}

		private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Key repeats are ignored, so holding a key moves only one step.
			if(e.IsRepeat)
			{
				return;
			}

			Int32 horizontalMovement = 0;
			Int32 verticalMovement = 0;
			bool executeCurrent = false;

			// If we are in a text box do not capture the enter buttons!
			if ((Keyboard.FocusedElement.GetType() == typeof(TextBox)) ||
				(Keyboard.FocusedElement.GetType().IsSubclassOf(typeof(TextBox))))
			{
				return;
			}

			// 3P-731 - Syskey + F10 pressed, eat it and do nothing.
			if (e.Key == Key.System && e.SystemKey == Key.F10)
			{
				e.Handled = true;
			}

			// 3P-731 - Alt + F4 pressed, eat it and go back to the start menu.
			if (e.Key == Key.System && e.SystemKey == Key.F4 && Keyboard.Modifiers == ModifierKeys.Alt)
			{
				e.Handled = true;
				if (m_AdminState != AdminStateType.StartMenu)
				{
					ReturnToStartMenu();
				}
				StartRing.ChangeJewelTarget(2);
			}

			// Any key other than the arrows, System or Tab, Enter included, opens a visible name
			// box. The key is marked handled and the method stops there.
			if((e.Key != Key.Up) &&
			   (e.Key != Key.Left) &&
			   (e.Key != Key.Right) &&
			   (e.Key != Key.Down) &&
			   (e.Key != Key.System) &&
			   (e.Key != Key.Tab))
			{
				//if we are on the start screen and the create new session text field is up, auto-enter text
				if((m_AdminState == AdminStateType.StartMenu) &&
					(StartRing.SelectedJewel == 0) &&
					(SessionNameIndicator.IsVisible))
				{
					EnterTextBox(KeyboardMenu.NewSession);
					e.Handled = true;
					return;
				}
				else if((m_AdminState == AdminStateType.ApplicationsMenu) &&
						(ApplicationsRing.SelectedJewel == 3) &&
						(LTNameIndicator.Visibility == Visibility.Visible))
				{
					EnterTextBox(KeyboardMenu.LiveText);
					e.Handled = true;
					return;
				}
			}

			// Only one action is taken per key. Tab is treated as Down, and Enter is the only key
			// that executes.
			if(e.Key == Key.Down)
			{
				verticalMovement = 1;
			}
			else if(e.Key == Key.Up)
			{
				verticalMovement = -1;
			}
			else if(e.Key == Key.Right)
			{
				horizontalMovement = 1;
			}
			else if(e.Key == Key.Left)
			{
				horizontalMovement = -1;
			}
			else if((e.Key == Key.Enter) ||
					(e.Key == Key.Return))
			{
				executeCurrent = true;
				e.Handled = true;
			}
			else if(e.Key == Key.Back)
			{
				// Back and Alt+Left both go back, and only from the applications menu.
				if(m_AdminState == AdminStateType.ApplicationsMenu)
				{
					BackClicked(new Object(), new RoutedEventArgs());
				}
			}
			else if(e.Key == Key.System && e.SystemKey == Key.Left && Keyboard.Modifiers == ModifierKeys.Alt)
			{
				//This is the same as the back button
				if (m_AdminState == AdminStateType.ApplicationsMenu)
				{
					BackClicked(new Object(), new RoutedEventArgs());
				}
			}
			else if(e.Key == Key.Tab)
			{
				verticalMovement = 1;
				e.Handled = true;
			}

			AdminScreenListBox currentlyFocusedBox = null;

			// The focused box is the visible one with the highest opacity, using a strict
			// greater-than. E.g. browse at 0.4 and projects at 1.0 picks projects, an equal
			// opacity keeps the earlier box, and a box at 0 is never chosen.
			if(((verticalMovement != 0) ||
				(horizontalMovement != 0)) || executeCurrent)
			{
				double greatestFocus = 0.0;

				//check for current focus
				if(m_AdminState == AdminStateType.ApplicationsMenu)
				{
					if((TheBrowseMediaBox.IsVisible) &&
					   (TheBrowseMediaBox.Opacity > greatestFocus))
					{
						currentlyFocusedBox = TheBrowseMediaBox;
						greatestFocus = TheBrowseMediaBox.Opacity;
					}

					if((TheLTProjectsBox.IsVisible) &&
					   (TheLTProjectsBox.Opacity > greatestFocus))
					{
						currentlyFocusedBox = TheLTProjectsBox;
						greatestFocus = TheLTProjectsBox.Opacity;
					}

					// Launching needs Enter. Live_Button must also be more opaque than any box
					// chosen above, so arrow keys never launch.
					if (((Live_Button.IsVisible) || (StartBtn_300.IsVisible)) &&
						((Live_Button.Opacity > greatestFocus) && (executeCurrent != false)))
                    {
						LaunchXD300();
						return;
                    }
				}
				else if (m_AdminState == AdminStateType.StartMenu)
				{
					if ((DriveSessionsControl_850.IsVisible) &&
						(DriveSessionsControl_850.Opacity > greatestFocus))
					{
						// The drive sessions control supplies its inner list as the box but its
						// own opacity for the comparison.
						currentlyFocusedBox = DriveSessionsControl_850.AllDriveSessions;
						greatestFocus = DriveSessionsControl_850.Opacity;
					}

					if ((TheShutdownBox.IsVisible) &&
						(TheShutdownBox.Opacity > greatestFocus))
					{
						currentlyFocusedBox = TheShutdownBox;
						greatestFocus = TheShutdownBox.Opacity;
					}

					if ((TheDocsBox.IsVisible) &&
						(TheDocsBox.Opacity > greatestFocus))
					{
						currentlyFocusedBox = TheDocsBox;
						greatestFocus = TheDocsBox.Opacity;
					}

					if ((TheAddonsBox.IsVisible) &&
						(TheAddonsBox.Opacity > greatestFocus))
					{
						currentlyFocusedBox = TheAddonsBox;
						greatestFocus = TheAddonsBox.Opacity;
					}
				}

				IKeyboardSelectable currentlyFocusedBoxAsKeyboardSelectable = currentlyFocusedBox;
				// Keyboard moves go to the drive sessions container instead of its inner list,
				// while execution below still checks the inner list's type.
				if (currentlyFocusedBox == DriveSessionsControl_850.AllDriveSessions)
				{
					currentlyFocusedBoxAsKeyboardSelectable = DriveSessionsControl_850;
				}

				// Horizontal keys move within a box that handles them. Otherwise they rotate the
				// current ring: Left increments the jewel target and Right decrements it.
				if ((horizontalMovement != 0) && currentlyFocusedBoxAsKeyboardSelectable != null && currentlyFocusedBoxAsKeyboardSelectable.HandlesHorizontalKeyboard == true)
                {
					if (horizontalMovement == 1)
					{
						currentlyFocusedBoxAsKeyboardSelectable.SelectNext();
					}
					else if (horizontalMovement == -1)
					{
						currentlyFocusedBoxAsKeyboardSelectable.SelectPrevious();
					}
				}
				else if(horizontalMovement < 0)
				{
					if (m_AdminState == AdminStateType.ApplicationsMenu)
					{
						ApplicationsRing.IncrementJewelTarget();
					}

					if (m_AdminState == AdminStateType.StartMenu)
					{
						StartRing.IncrementJewelTarget();
					}
				}
				else if(horizontalMovement > 0)
				{
					if (m_AdminState == AdminStateType.ApplicationsMenu)
					{
						ApplicationsRing.DecrementJewelTarget();
					}
					
					if (m_AdminState == AdminStateType.StartMenu)
					{
						StartRing.DecrementJewelTarget();
					}
				}

				// Vertical moves wrap around: when SelectNext reports false, Down goes to the
				// first item, and when SelectPrevious reports false, Up goes to the last.
				if((verticalMovement != 0) && (currentlyFocusedBoxAsKeyboardSelectable != null))
				{
					if(verticalMovement == 1)
					{
						if(!currentlyFocusedBoxAsKeyboardSelectable.SelectNext())
						{
							currentlyFocusedBoxAsKeyboardSelectable.SelectFirst();
						}
					}
					else if(verticalMovement == -1)
					{
						if(!currentlyFocusedBoxAsKeyboardSelectable.SelectPrevious())
						{
							currentlyFocusedBoxAsKeyboardSelectable.SelectLast();
						}
					}
				}

				if(executeCurrent)
				{
					// On the start ring's first jewel, Enter creates a session when the start
					// indicator shows, or opens the name box when the name indicator shows. This
					// comes before any focused box.
					if((m_AdminState == AdminStateType.StartMenu) &&
					   (StartRing.SelectedJewel == 0))
					{
						if(StartIndicator.Visibility == Visibility.Visible)
						{
							NewSession(this, new RoutedEventArgs());
						}
						else if(SessionNameIndicator.Visibility == Visibility.Visible)
						{
							EnterTextBox(KeyboardMenu.NewSession);
						}

						e.Handled = true;
					}
					else if(currentlyFocusedBox != null)
					{
						// A multi-drive box runs the open-session item of its current drive. Other
						// boxes run their selected item, or, for the projects box, open the name
						// box or start a new project.
						if(currentlyFocusedBox.GetType() == typeof(MultiDriveSessionsBox) && DriveSessionsControl_850.currentdrive != null)
						{
							DriveSessionsControl_850.currentdrive.TheOpenSessionBox.ExecuteCurrentItem();
						}
                        else if (currentlyFocusedBox.SelectedItem != null)
                        {
                            currentlyFocusedBox.ExecuteCurrentItem();
                        }
                        else if(currentlyFocusedBox == TheLTProjectsBox && LTNameIndicator.Visibility == Visibility.Visible)
						{
							EnterTextBox(KeyboardMenu.LiveText);
						}
						else if (currentlyFocusedBox == TheLTProjectsBox && StartLiveTextIndicator.Visibility == Visibility.Visible)
						{
							NewLiveTextProject(null, new RoutedEventArgs());
						}

						e.Handled = true;
					}
				} //end if(executeCurrent)
			} //end if(horizontalMovement != 0 || verticalMovement != 0 || executeCurrent)
		}

		/// <summary>
		/// The state is switched first, so later key presses follow applications-menu rules. Both
		/// project indicator groups are then deselected and the project lists reloaded.
		/// </summary>
		private void AdvanceToApplicationsMenu()
		{
			m_AdminState = AdminStateType.ApplicationsMenu;

			for(int i = 0; i < m_LiveTextKeyboardIndicators.Count(); ++i)
			{
				m_LiveTextKeyboardIndicators[i].IsSelected = false;
			}
			for (int i = 0; i < m_SpeedEditKeyboardIndicators.Count(); ++i)
			{
				m_SpeedEditKeyboardIndicators[i].IsSelected = false;
			}

			// The directory and session name are joined by plain concatenation; e.g. "D:\Export\"
			// and "Game1" give "D:\Export\Game1".
			TheLTProjectsBox.Populate(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.ExportDir) + m_SessionName);
			TheSEProjectsBox.Populate(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.ReviewDir) + m_SessionName);

			var storyboard = FindResource("Applications_Menu_Live_ON") as Storyboard;
			if (storyboard != null)
			{
                // The browse box is filled only when the storyboard resource is a Storyboard.
                TheBrowseMediaBox.Populate();
                storyboard.Begin();
			}
			
			BACK_Button.Visibility = Visibility.Visible;
			Home_Button.IsEnabled = true;

			// A UsesTimecodePanel that is null or false hides the timecode panel and swaps in the
			// other start grid.
			if (m_ProductConfig.UsesTimecodePanel != true)
			{
				TheTimecodeConfig.Visibility = Visibility.Collapsed;
				StartBtn_grid_2.Visibility = Visibility.Collapsed;
				StartBtn_300_Grid.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Restores the start menu: it resets the session button label and state, runs the
		/// storyboard, and reloads sessions, drives and templates.
		/// </summary>
		private void ReturnToStartMenu()
		{
			// As per 3P-463: Reset this back to the original
			EnterSession_Button.Content = LocalizedString.GetStringResource("EnterSessionName");

			m_AdminState = AdminStateType.StartMenu;
			var storyboard = FindResource("Start_Menu_ON") as Storyboard;
			
			if (storyboard != null)
			{
				storyboard.Begin();
			}

			BACK_Button.Visibility = Visibility.Collapsed;
			Home_Button.IsEnabled = false;

			TheOpenSessionBox.Populate(m_SessionsPath);
            DriveSessionsControl_850.RefreshList();
            PopulateTemplates();
            // TheOpenSessionBox accepts input again 800 ms later. The wait runs on a background
            // thread that does not keep the process alive, and the flag change is marshalled to
            // the UI thread.
            new Thread(() => { Thread.Sleep(800); Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { TheOpenSessionBox.IgnoreInput = false; })); }) { IsBackground = true }.Start();
		}

		/// <summary>
		/// Rebuilds the template list in a fixed order: an empty-session entry tagged "?", a
		/// disabled separator, then one entry per available session.
		/// </summary>
		private void PopulateTemplates()
		{
            TemplateCombo.Items.Clear();
			ComboBoxItem item = new ComboBoxItem();
			item.Content = LocalizedString.GetStringResource("EmptySession");
			item.VerticalContentAlignment = VerticalAlignment.Center;
			item.VerticalAlignment = VerticalAlignment.Center;
			item.Tag = "?";
			TemplateCombo.Items.Add(item);
			string title;

			ComboBoxItem separatorItem = new ComboBoxItem();
			separatorItem.Content = new Separator();
			separatorItem.Height = 14;
			// Disabling the separator keeps it from being selected.
			separatorItem.IsEnabled = false;
			separatorItem.Margin = new Thickness(-7, 0, 0, 0);
			TemplateCombo.Items.Add(separatorItem);

			foreach (var kv in DriveSessionsControl_850.GetAvailableSessions())
			{
				item = new ComboBoxItem();
				// This should be fixed if the drive letter is ever something other than a single character.
				title = kv.Value[0] + ": " + kv.Key;
				item.Content = title;
				item.Tag = kv.Value;
				item.VerticalContentAlignment = VerticalAlignment.Center;
				item.VerticalAlignment = VerticalAlignment.Center;
				TemplateCombo.Items.Add(item);
			}

			// Index 0 selects the empty-session entry after every rebuild.
			TemplateCombo.SelectedIndex = 0;
		}
	} //end class MainWindow
} //end namespace XD300_Launcher
