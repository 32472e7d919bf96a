using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using System.IO;
using System.Diagnostics;

using Framework.UI.Localization;
using Framework.UI.Graphics;
using Components.UI.Config;
using Components.UI.Ext;
using Components.UI.RemoteCapture;
using Components.UI.RemoteCapture.Workspaces;
using Components.UI.Shortcuts;


namespace LorraVel
{
    using API = Framework.UI.WindowManager;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RemoteCaptureWindow
    {
        #region Protected Methods

        #region Init & Load

        /// <summary>
        /// Sets the the App Window location and parent container size of the MasterGrid and the VGAContainer.
        /// Display masters can not exceed the bounds of the App Window.
        /// The Master container, VGAContainer, and the App Window are one element.
        /// </summary>
        private void SetupLayoutContainers()
        {
            // Display mode coordinates are divided by this factor to get window units; at a
            // primary DPI of 100 it is 1.0, so 1920 pixels stay 1920 units.
            double dpiConvert = Framework.UI.Graphics.Display.PrimaryDpi / 100.0;

            // Slot 0 is always the primary display and slot 1 the secondary, which is used only
            // when it is attached, there are more than four inputs and the app supports a second
            // monitor; otherwise slot 1 is null.
            Display [] displayContainers = {
                                            Framework.UI.Graphics.DisplayManager.PrimaryDisplay,
                                            (Framework.UI.Graphics.DisplayManager.SecondaryDisplay.IsAttached &&  m_App.NumInputs > 4 && m_App.SupportSecondaryMonitor) ?  Framework.UI.Graphics.DisplayManager.SecondaryDisplay : null
                                        };
            // Each grid lines up by index with displayContainers: MainGrid goes on the primary
            // display and VgaContainer on the secondary.
            Grid [] desktopContainers = { MainGrid, VgaContainer };

            // A null display sorts with key 0 and is removed further down; the sorts must run
            // before that removal so both arrays keep their shared indexing.
            List<Display> leftPosition = displayContainers.OrderBy(display => display == null ? 0 : display.CurrentDisplayMode.Left).ToList();
            List<Display> topPosition = displayContainers.OrderBy(display => display == null ? 0 : display.CurrentDisplayMode.Top).ToList();

            // Find the rightmost display
            List<Display> rightPosition = displayContainers.OrderBy(display => display == null ? 0 : display.CurrentDisplayMode.Left + display.CurrentDisplayMode.Width).ToList();

            // Find the bottommost display
            List<Display> bottomPosition = displayContainers.OrderBy(display => display == null ? 0 : display.CurrentDisplayMode.Top + display.CurrentDisplayMode.Height).ToList();

            // Remove any null displays from the lists
            leftPosition.RemoveAll(item => item == null);
            // With the nulls removed each list holds one or two displays, and the primary is
            // always present, so the [0] and Last() lookups below always find an element.
            topPosition.RemoveAll(item => item == null);
            rightPosition.RemoveAll(item => item == null);
            bottomPosition.RemoveAll(item => item == null);

            // The window starts at the leftmost and topmost display edges, so with a secondary
            // monitor to the left the window's Left is negative.
            this.Left = leftPosition[0].CurrentDisplayMode.Left / dpiConvert;
            this.Top = topPosition[0].CurrentDisplayMode.Top / dpiConvert;
            // The width runs from the window's left edge to the rightmost display edge; for
            // displays at 0..1920 and 1920..3840 the window is 3840 wide.
            this.Width = (rightPosition.Last().CurrentDisplayMode.Left + rightPosition.Last().CurrentDisplayMode.Width) / dpiConvert - this.Left;
            this.Height = (bottomPosition.Last().CurrentDisplayMode.Top + bottomPosition.Last().CurrentDisplayMode.Height) / dpiConvert - this.Top;

            // With two displays, the parent window may be smaller than the area both monitors
            // span, so the parent is resized to cover the full window.
            if (leftPosition.Count > 1)
            {
                // m_WpfWindowHwnd is treated here as a child window; its parent is the one that
                // gets moved and resized.
                IntPtr hWnd = NativeMethods.GetParent( this.m_WpfWindowHwnd);
                API.RECT drect = new API.RECT();
                API.RECT wrect = new API.RECT();
                API.GetWindowRect(this.m_WpfWindowHwnd, ref drect);
                API.GetWindowRect(hWnd, ref wrect);
                if (hWnd != IntPtr.Zero)
                {
                    // The parent is moved only when it is narrower or shorter than the window, so
                    // a parent that is already big enough is left in place.
                    if (((wrect.RIGHT - wrect.LEFT) < this.Width) || (wrect.BOTTOM - wrect.TOP < this.Height))
                    {

                        // The move target comes from the window's on-screen origin, so the parent
                        // lines up with the content.
                        Point p = this.PointToScreen(new Point(0, 0));
                        API.MoveWindow(hWnd, (int)p.X, (int)p.Y, (int)this.Width, (int)this.Height, true);
                    }
                }
            }

            // Both container slots are visited, and a slot with no display is collapsed so the
            // secondary grid takes no space.
            for (int i = 0; i < displayContainers.Count(); i++)
            {
                if (displayContainers[i] == null)
                {
                    desktopContainers[i].Visibility = System.Windows.Visibility.Collapsed;
                    continue;
                }

                // The grid column follows the left-to-right order of the displays, so a secondary
                // monitor on the left takes column 0.
                Grid.SetColumn(desktopContainers[i], leftPosition.IndexOf(displayContainers[i]));
                desktopContainers[i].Visibility = System.Windows.Visibility.Visible;
                desktopContainers[i].VerticalAlignment = VerticalAlignment.Top;
                desktopContainers[i].HorizontalAlignment = HorizontalAlignment.Left;

                //The top of each display is relative to the top of the App Window
                Thickness screenMargins = new Thickness(0d);
                // Both operands are already in window units, so dividing by dpiConvert again only
                // has no effect when the factor is 1.0.
                screenMargins.Top = (displayContainers[i].CurrentDisplayMode.Top - this.Top) / dpiConvert;

                double leftPosOffset = 0;
                // idx is the display's position from the left; the leftmost display keeps a zero
                // horizontal offset.
                int idx = leftPosition.IndexOf(displayContainers[i]);

                if (idx > 0)
                {
                    // The offset is the horizontal gap between this display and its left
                    // neighbour; for a neighbour at 0..1920 and this display at 1940 it is 20. It
                    // is left in display units and not divided by dpiConvert.
                    leftPosOffset = leftPosition[idx].CurrentDisplayMode.Left - (leftPosition[idx - 1].CurrentDisplayMode.Left + leftPosition[idx - 1].CurrentDisplayMode.Width);
                }

                double displayWidth = (displayContainers[i].CurrentDisplayMode.Width / dpiConvert);
                double displayHeight = (displayContainers[i].CurrentDisplayMode.Height / dpiConvert);


                screenMargins.Left = leftPosOffset;

                desktopContainers[i].Margin = screenMargins;

                // We need to fix the sizes because the WPF Grid is not setting width properly.
                // Everything is Relative to the monitor 1. 
                // Monitor 1 size is correct but the size of Monitor 2 gets set to Monitor 1 outer sizes?
                // Ugly fix that works. Set Width of one to differ the other by 0.01 d
                desktopContainers[i].Width = desktopContainers[i].Width == displayWidth ? displayWidth + 0.01 : displayWidth;
                // A container whose size already equals the display size gets 0.01 added, so the
                // value written is always different from the one already set.
                desktopContainers[i].Height = desktopContainers[i].Height == displayHeight ? displayHeight + 0.01 : displayHeight;

            }

        }
        #endregion //Init & Load

        #region Protected Overrides

        /// <summary>
        /// Runs when trying to toggle from dve to wipe. This will go through all the active popups
        /// and toggle the mouse over animations of each preview the popup is previewing.
        /// </summary>
        /// <param name="currentPreview">The preview that the user has just clicked. </param>
        protected override void TogglePreviewWindowStoryboards(Components.UI.RemoteCapture.PreviewWindow currentPreview)
        {
            // Null slots and previews that are not visible are skipped.
            foreach (Components.UI.RemoteCapture.PreviewWindow preview in m_App.InputPreviewWindows)
            {
                if (preview != null)
                {
                    // Only do this to the visible previews
                    if (preview.IsVisible)
                    {
                        // Only the currently toggled preview gets the mouse over animations enabled
                        Boolean toggleMouseStoryboard = preview == currentPreview ? true : false;

                        // Only the preview the user clicked gets its mouse-over animations turned
                        // on; every other visible preview has them turned off.
                        preview.ToggleMouseStoryboards(preview == currentPreview);

                        // The record, transport and overlay animations only exist on video
                        // previews, and they are toggled only for the lorravel product type.
                        if (m_App.LorraVelProductType == LorraVelProductType.lorravel)
                        {
                            InputVideoPreview videoPreview = preview as InputVideoPreview;

                            if (videoPreview != null)
                            {
                                videoPreview.ToggleRecordMouseStoryboards(toggleMouseStoryboard);
                                videoPreview.ToggleTransportMouseStoryboards(toggleMouseStoryboard);
                                videoPreview.ToggleOverlayMouseStoryboards(toggleMouseStoryboard);
                            }
                        }
                    }
                }
            }


        }

        #endregion //Protected Overrides

        #region Command Handlers

        /// <summary>
        /// Handles the onclick and onhover event of the help popup button
        /// </summary>
        /// <param name="sender"> The object that initiated the event</param>
        /// <param name="e">EventArgs</param>
        private void OnHelpPopupOpened(object sender, EventArgs e)
        {
            // The button text depends on the product type, while the enabled state depends on
            // whether the web server process is running.
            if (m_App.LorraVelProductType == LorraVelProductType.lorravel)
            {
                // Update the web view button to 1IO web page
                WebViewButton.Content = Strings.VisitZennoniaConnect1IOWebPage;
            }
            else
            {
                // Otherwise set the web view button to the Webserver webpage
                WebViewButton.Content = Strings.VisitZennoniaConnectWebserverPage;
            }

            // The web view button is enabled only when this handler is raised by a Popup and a
            // process with that exact name is running. Otherwise its enabled state is left as it
            // was.
            if (sender as Popup != null)
                WebViewButton.IsEnabled = IsProcessOpen("Application.Network.WebServer.x64") ? true : false;

        }

        /// <summary>
        /// Handles the event when the output audio is changed
        /// </summary>
        private void OnOutputAudioSourceChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // If the sender is not an ExternalOutputSourceController, null is passed on.
            ProcessOutputAudioSourceChanged(sender as ExternalOutputSourceController);
        }
        /// <summary>
        /// Handles the event when the output audio mute toggle button is pressed
        /// </summary>
        private void OnAudioMuteToggledClicked(object sender, RoutedEventArgs e)
        {         
            // Only a toggle button sender makes the VU setup run again.
            if (!(sender is ToggleButton))
                return;

            // Reset the Switcher VU XML to the proper values
            SetupSwitcherVuXML();
        }

        /// <summary>
        /// Handles the event when changing formats for the ext. input. If its input is a background 
        /// source being created at runtime (alpha matte) with alpha enabled this will
        /// assign the proper value to the alpha sources format no. A user can change the ext. input's combobox at runtime which is 
        /// why this is implemented.
        /// </summary>
        private void OnExtInputVideoFormatComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox formatCombo = sender as ComboBox;

            if ((formatCombo == null) || (formatCombo.SelectedItem == null))
                return;

            // Get the data context
            ExternalInputModel inputModel = formatCombo.DataContext as ExternalInputModel;

            if (inputModel == null)
                return;

            // InputNum is used directly as an index into AlphaMatteSourceInputList, so it has to
            // fall inside that list.
            int switcherInput = inputModel.InputNum;

            // Return if the output at the switcher's input is an instance of an alpha matte
            AlphaMatteSourceInput alphaInput = m_App.AlphaMatteSourceInputList[switcherInput];

            // Only an input with an alpha matte and alpha enabled needs its alpha source format
            // kept in step.
            if (alphaInput == null || !alphaInput.HasAlphaEnabled)
                return;

            // Get the alpha sources
            ExternalInputModel alphaSource = alphaInput.CurrentAlphaSource as ExternalInputModel;

            if (alphaSource == null)
                return;

            Framework.UI.Video.External.Input alphaExtInput = alphaSource.CurrentVideoInput as Framework.UI.Video.External.Input;

            if (alphaExtInput == null)
                return;

            // A user has changed the combobox, which is why this check is done
            if (string.Equals(alphaExtInput.FormatNamesList[alphaExtInput.FormatNo], formatCombo.SelectedItem as string))
                return;

            if (alphaInput != null)
            {
                alphaInput.UpdateAlphaSourceFormatNo();
            }

        }
        /// <summary>
        /// Handle preview keydown events for things like escape to leave a full frame preview
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {     


              // Escape closes every open popup, then leaves any selected full-frame workspace and
              // returns to that workspace's monitor.
              if (e.Key == Key.Escape)
              {
                    // Close any popups that are open
                    CloseAllOpenedPopups(null);


                    // Have any full frame preview toggle on multto workspace
                    foreach (WorkspaceBase workspace in m_FullFrameWorkspaces)
                {
                        FullFrameWorkspace fullWorkspace = workspace as  FullFrameWorkspace;

                        if ((fullWorkspace != null) && (fullWorkspace.IsSelected))
                    {
                        // The full-frame workspace's primary flag decides which monitor gets its
                        // normal workspace back.
                        SetDisplayWorkspace(fullWorkspace.IsPrimaryWorkspace);
                        ShowFullFramePreview = false;
                    }
                }

            }

        }

        /// <summary>
        /// Handles working space button onclick events.
        /// </summary>
        private void OnSelectWorkspace(object sender, RoutedEventArgs e)
        {
            RadioButton button = sender as RadioButton;

            if (button == null)
                return;

            // The radio button group decides the target monitor: "DisplayMonitor1" is the main
            // monitor and any other group is the VGA screen.
            Boolean primaryMonitor = button.GroupName == "DisplayMonitor1";

            if (m_InputWorkspaces == null)
                return;

            foreach (WorkspaceBase workspaceBase in m_InputWorkspaces)
            {
                // Button and workspace are matched by their tag text; a null Tag on either one
                // throws here.
                if (button.Tag.ToString() == workspaceBase.Tag.ToString())
                {
                    button.IsChecked = true;

                    //Setting this to false for monitor 1 button or true for monitor 2 button allows the same workspace to be used on multiple monitors.
                    workspaceBase.IsPrimaryWorkspace = primaryMonitor;

                    // The primary monitor shows the workspace in InputsContainer, while the second
                    // monitor assigns it to the VGA screen.
                    if (primaryMonitor)
                        InputsContainer.Content = workspaceBase as WorkspaceBase;
                    else
                        m_VgaScreen.Workspace = workspaceBase;

                    break;
                }
            }

            {
                // The shortcut and the saved page state are sent even when no workspace tag
                // matched, because this block is outside the loop.
                string source = button.Tag.ToString();
                // The workspace tag is prefixed with "interface_", so a tag of "quad" becomes
                // "interface_quad".
                string value = String.Format("interface_{0}", source);

                ShortcutEventArgs eventArgs = new ShortcutEventArgs();
                eventArgs.Value = value;
                Shortcuts.GetShortcuts().TriggerShortcut("select_workspace", eventArgs);

                XElement el = new XElement("display_workspace");
                XElement cel = new XElement("workspace_selection", new XAttribute("tag", value));

                el.Add(cel);

                // The selected workspace is stored as <display_workspace><workspace_selection
                // tag="..."/></display_workspace>, and nothing is stored when the page dictionary
                // is null.
                m_shortcut_pgDic?.UpdatePage("display_workspace_states", el.ToString());


                Display_widget_popup.IsOpen = false;
            }
        }

        /// <summary>
        /// Occurs when the right click MessageBox popup menu for toggling display is clicked
        /// </summary>
        private void SystemConfigDialogCloseClicked(object sender, RoutedEventArgs e)
        {
            SystemConfigurationGear_toggle.IsChecked = false;
        }


        /// <summary>
        /// Handles changes to the app window in windowed mode.
        /// </summary>
        private void OnWindowModeSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The main grid is resized to follow the window only in window mode.
            if (IsInWindowMode())
            {
                this.MainGrid.Width = e.NewSize.Width;
                this.MainGrid.Height = e.NewSize.Height;
            }
        }

        /// <summary>
        /// Handles when the display settings (aka resolution) are changed, typically from an update call;
        /// </summary>
        private void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            // The current window mode is applied again so the layout matches the new display
            // settings.
            this.SetWindowMode(this.IsInWindowMode());
        }

        /// <summary>
        /// Handles the PopupOpened event for the double click control panel popup.
        /// Counts all the images thats have LayoutUpdated triggered after being opened.
        /// </summary>
        private void OnOpened(object sender, EventArgs e)
        {
            // The count covers the images that reported since the last time the popup opened, and
            // it is reset right after it is logged.
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(String.Format("Images Loaded = " + m_ImagesLoaded.Count().ToString()), "CFGPANEL");
            m_ImagesLoaded.Clear();
        }

        /// <summary>
        /// Handles the LayoutUpdated event of all the images of the Control Panel.
        /// Adds the image if it isnt already clicked as it animates after being opened.
        /// Used for debugging.
        /// </summary>
        private void OnImageSizeChanged(object sender, EventArgs e)
        {
            //Check to see if the image has already been added as its not need to count it more than once
            if (!m_ImagesLoaded.Contains((sender as Image)))
                m_ImagesLoaded.Add(sender as Image);
        }

        #region Machine Display Name

        /// <summary>
        /// Handles when the KeyDown event fires in the Machine display name textbox.
        /// Enter and Return re-enables the binding and saves the binding to the text box
        /// Escape restores the display name to its previous value.
        /// </summary>
        private void OnMachineDisplayNamePreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

            // Return saves the name and Escape restores it; both end the editing state, and every
            // other key is left alone.
            TextBox tb = sender as TextBox;

            if (tb == null)
                return;

            BindingExpression bindingExpr = BindingOperations.GetBindingExpression(tb, TextBox.TextProperty);

            if (bindingExpr == null)
                return;

            if (e.Key == Key.Return)
            {
                // An empty name is never saved; the old name is put back.
                if (!String.IsNullOrEmpty(tb.Text))
                {
                    // The name is renamed and saved only when the reboot warning is accepted; a
                    // false or null answer puts the old name back.
                    if (ShowRebootWarningDialog() == true)
                    {
                        bindingExpr.UpdateSource();
                        MachineInfo.SetComputerName(tb.Text);
                    }
                    else
                    {
                        // Let the system know that the name hasnt changed.
                        bindingExpr.UpdateTarget();
                    }
                }
                else
                {
                    //If text box is empty, restore the previous name
                    bindingExpr.UpdateTarget();
                }


                // Editing ends after Return, whether or not the name was saved.
                this.m_MachineInfo.IsMachineEditable = false;
            }
            else if (e.Key == Key.Escape)
            {
                bindingExpr.UpdateTarget();
                this.m_MachineInfo.IsMachineEditable = false;

            }

        }

        /// <summary>
        /// Handles when the the left mouse button is pressed inside of the Machine 
        /// display name textbox.
        /// </summary>
        private void OnMachineDisplayNameMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A non-element sender does nothing; otherwise the click always targets the machine
            // name textbox, not the sender.
            FrameworkElement el = sender as FrameworkElement;

            if (el == null)
                return;

            FrameworkElement textBoxElement = MachineDisplayNameText;

            if (textBoxElement == null)
                return;

            //Set the IsMachineReadOnly to false to allow changes to the machine display name.
            if (this.m_MachineInfo != null)
                this.m_MachineInfo.IsMachineEditable = true;

            //Set the focus to the TextBox
            textBoxElement.Focus();

            //See if its the correct type
            TextBox tb = textBoxElement as TextBox;

            if (tb != null)
                //Select all the text
                tb.SelectAll();

        }
        /// <summary>
        /// Handles when LostFocus event in the Machine display name textbox is fired
        /// </summary>
        private void OnMachineDisplayNameLostFocus(object sender, RoutedEventArgs e)
        {
            //Hide the display name textbox
            this.m_MachineInfo.IsMachineEditable = false;

            // Clearing keyboard focus keeps keystrokes from going to the hidden textbox.
            Keyboard.ClearFocus();
        }
        #endregion //Machine Display Name

        #region File Menu Collaboration
        public override void OnNetworkSnapShotClicked(object sender, EventArgs e)
        {

            InputVideoPreview preview = sender as InputVideoPreview;

            if (preview == null)
                return;
            // The preview's Tag holds the direction that is used to find its switcher input
            // number; a missing tag means no grab.
            string direction = preview.Tag as string; 
            if(String.IsNullOrEmpty(direction))
                return;
            int switchIn = preview.GetSwitcherPreviewNum(direction);
            ShortcutEventArgs eventArgs = new ShortcutEventArgs();
            eventArgs.Value = switchIn;
			// The shortcut names are 1-based, so switcher input 0 triggers the shortcut for input
			// 1.
			string inputString = String.Format(ShortcutManager.InputPrefixFormat, (switchIn + 1)) + "_grab_still";
			Shortcuts.GetShortcuts().TriggerShortcut(inputString, eventArgs);
        }
        #endregion File Menu Collaboration
        #region OS Input Config

        /// <summary>
        /// Handles the event when the Browse button to set the grab path is pressed
        /// </summary>
        private void OnSetGrabPathButtonClicked(object sender, RoutedEventArgs e)
        {
            
            // A direct cast throws when the sender is not a Button, so the null check below only
            // covers a null sender.
            Button button = (Button)sender;

            if (button == null)
                return;

            ExtInputConfigViewModel inputVM = button.DataContext as ExtInputConfigViewModel;

            // A negative InputNum means there is no real input to configure.
            if (inputVM == null || inputVM.InputNum < 0)
                return;

            try
            {
                System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
                folderBrowserDialog1.Description = "Select the directory that you want to use for recording.";
                folderBrowserDialog1.RootFolder = Environment.SpecialFolder.MyComputer;

                // The dialog opens at the last grab folder only if that folder still exists.
                if ((String.IsNullOrEmpty(m_GrabFolder) == false))
                    folderBrowserDialog1.SelectedPath = System.IO.Directory.Exists(m_GrabFolder) ? m_GrabFolder : string.Empty;

                if (folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The chosen folder is kept for the next browse and set on this input.
                    m_GrabFolder = folderBrowserDialog1.SelectedPath;
                    inputVM.GrabFolder = folderBrowserDialog1.SelectedPath;
                }
            }
            catch { }
        }

        /// <summary>
        /// Handles the event when the grab path looses focus. This updates the grab folder with the 
        /// text inside the grab path text box.
        /// </summary>
        private void OnGrabPathLostFocus(object sender, RoutedEventArgs e)
        {

            FrameworkElement el = sender as FrameworkElement;

            if (el == null)
                return;

            // The text binding is written back only when focus leaves; the source is not updated
            // on every keystroke.
            BindingExpression bindingExpr = BindingOperations.GetBindingExpression(el, TextBox.TextProperty);

            if (bindingExpr == null)
                return;

            bindingExpr.UpdateSource();
            // Keyboard focus is cleared after the binding is saved.
            System.Windows.Input.Keyboard.ClearFocus();

        }
        /// <summary>
        /// Handles the event when the Browse button to set the record path is pressed
        /// </summary>
        private void OnSetRecordPathButtonClicked(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;

            if (button == null)
                return;

            ExtInputConfigViewModel inputVM = button.DataContext as ExtInputConfigViewModel;

            if (inputVM == null || inputVM.InputNum < 0)
                return;

            String fileName = string.Empty;

            try
            {
                System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
                folderBrowserDialog1.Description = "Select the directory that you want to use for recording.";
                folderBrowserDialog1.RootFolder = Environment.SpecialFolder.MyComputer;

                if ((String.IsNullOrEmpty(m_RecordFolder) == false))
                    folderBrowserDialog1.SelectedPath = System.IO.Directory.Exists(m_RecordFolder) ? m_RecordFolder : string.Empty;

                if (folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    fileName = folderBrowserDialog1.SelectedPath;

                    m_RecordFolder = fileName;

                    // The previous path is read before the new folder is set, so that old folder
                    // can be unshared later.
                    string oldRecordFolder = inputVM.NDIRecorder.NDIRecordModel.RecordPath;

                    // Set the record folder directory
                    inputVM.RecordFolder = folderBrowserDialog1.SelectedPath;

                    // The record target is the chosen folder combined with the input's record file
                    // name.
                    fileName = System.IO.Path.Combine(folderBrowserDialog1.SelectedPath, inputVM.RecordFileName);

                    // Default to a .mov file when no extension is given
                    if (String.IsNullOrEmpty(System.IO.Path.GetExtension(fileName)))
                        fileName += ".mov";

                    //Set the path and file
                    inputVM.NDIRecorder.SetRecordPath(fileName);

                    // Sharing is moved from the old folder to the new one, and only when local
                    // recorder folders are shared.
                    if (this.ShareLocalRecorderFolders)
                    {
                        this.UnShareRecordFolder(oldRecordFolder);
                        this.ShareRecordFolder(folderBrowserDialog1.SelectedPath);
                    }
                }
            }
            catch { }


        }

        /// <summary>
        /// Handles the event when the grab path text box has text inside of it and the user hits
        /// the enter key.
        /// </summary>
        private void OnGrabPathPreviewKeyDown(object sender, KeyEventArgs e)
        {

            TextBox tb = sender as TextBox;

            if (tb == null)
                return;

            BindingExpression bindingExpr = BindingOperations.GetBindingExpression(tb, TextBox.TextProperty);


            if (bindingExpr == null)
                return;

            // Return writes the path back only if the folder exists; otherwise the bound value is
            // put back. Empty text is ignored.
            if (e.Key == Key.Return)
            {
                String folderPath = tb.Text;

                if (String.IsNullOrEmpty(folderPath))
                {
                    return;
                }

                try
                {
                    // Check if the folder exists
                    if (System.IO.Directory.Exists(folderPath))
                    {
                        bindingExpr.UpdateSource();
                    }
                    else
                    {
                        bindingExpr.UpdateTarget();
                    }
                }
                catch
                {
                    // If the existence check throws, the text box is left as typed.
                    return;
                }
            }

            if (e.Key == Key.Escape)
            {
                bindingExpr.UpdateTarget();
            }
        }

        #endregion //OS Input Config

        #region Recording Configuration Panel

        /// <summary>
        /// Handles the onclick event of the record toggle
        /// </summary>
        private void OnRecordToggleClicked(object sender, RoutedEventArgs e)
        {
            ToggleButton toggle = sender as ToggleButton;

            if (toggle == null)
                return;

            // The toggle's Tag must hold an integer switcher index; Parse throws if it does not.
            int switcherIn = Int32.Parse(toggle.Tag.ToString());

            // An indeterminate toggle (null) counts as on.
            bool? recordToggle = toggle.IsChecked;

            // Check if the record path has been set yet
            if ((m_App.NDIRecorderList[switcherIn].NDIRecordModel != null) && m_App.NDIRecorderList[switcherIn].NDIRecordModel.RecordPath != string.Empty)
            {
                // Start recording if we can
                if (m_App.NDIRecorderList[switcherIn].NDIRecordModel.CanRecord && (recordToggle ?? true))
                {
                    // Recording starts only when the recorder can record and the toggle is on or
                    // indeterminate; every other case stops it.
                    SmartDriveMonitor.Instance.StartRecording(switcherIn);
                }
                else
                {
                    SmartDriveMonitor.Instance.StopRecording(switcherIn);
                }

            }
                    else
                    { 
                        // Show Warning that the record path needs to be set
                        if ((ShowRecordPathNotSetWarningDialog(switcherIn) ?? true))
                        {
                            // The configuration panel opens unless the warning dialog returns
                            // false. A null answer counts as yes.
                            Configuration_panel_popup.IsOpen = true;
                        }

                        // Set the toggle back off
                        toggle.IsChecked = false;
                    }

            // Set the popup record button storyboard
            if ((switcherIn >= 0) && (switcherIn < m_App.InputPreviewWindows.Count))
            {
                // Get the input video preview
                InputVideoPreview previewPopup = m_App.InputPreviewWindows[switcherIn] as InputVideoPreview;

                // The record animation starts only when the recorder can record, whatever the
                // toggle state.
                if (previewPopup != null && previewPopup.NDIRecorderConfig != null)
                {
                    if (previewPopup.NDIRecorderConfig.NDIRecordModel.CanRecord)
                    {
                        // Get the storyboard and start it
                        previewPopup.ToggleRecordMouseStoryboards(true);
                    }
                }
            }

        }

        /// <summary>
        /// Handles the event when the start/stop recording button is clicked
        /// </summary>
        private void OnStartStopRecordingClicked(object sender, RoutedEventArgs e)
        {
            // A "Record" tag starts recording and any other tag stops it; the -1 index is passed
            // in both cases.
            Button button = sender as Button;

            if (button == null)
                return;

            // See if its a start or stop record
            if (button.Tag.ToString() == "Record")
                SmartDriveMonitor.Instance.StartRecording(-1);
            else
                SmartDriveMonitor.Instance.StopRecording(-1);

            //Show the recording storyboards for the popups
            foreach (PreviewWindow preview in m_App.InputPreviewWindows)
            {
                if (preview != null)
                {
                    // Only do this to the visible previews
                    if (preview.IsVisible)
                    {
                        InputVideoPreview videoPreview = preview as InputVideoPreview;

                        if (videoPreview != null && videoPreview.NDIRecorderConfig != null)
                        {
                            if (videoPreview.NDIRecorderConfig.NDIRecordModel.CanRecord)
                            {
                                // Get the storyboard and start it
                                videoPreview.ToggleRecordMouseStoryboards(true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the event when IsRecording changed for the NDI recorder model.
        /// </summary>
        private void OnNDIRecorder_IsRecordingChanged(object sender, EventArgs e)
        {
            // The counter goes up or down on every change event, so it stays correct only if each
            // start is matched by one stop event.
            NDIRecorderModel record = sender as NDIRecorderModel;

            if (record != null)
            {
                if (record.IsRecording)
                    m_num_sources_recording++;
                else
                    m_num_sources_recording--;

                NotifyPropertyChanged("IsAnySourceRecording");
            }

            // The recorder's index is used to adjust quality for that input; a sender that is not
            // in the list changes only the counter.
            for (int i=0; i< m_App.NDIRecorderList.Count; i++)
            {
                NDIRecorderModel recorderModel = m_App.NDIRecorderList[i].NDIRecordModel;
                
                if (sender == recorderModel)
                {
                    AdjustQualityForRecordingState(i, recorderModel.IsRecording);
                    break;
                }
            }

        }
        #endregion //Recording Status

        /// <summary>
        /// Hides/Shows the task bar when switching between full frame/quad preview
        /// </summary>
        private void HideTaskBar(Nullable<bool> hide)
        {
            // The taskbar is hidden only when the window is on the primary screen and hide is true
            // or null; in every other case it is shown.
            if ((System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle((int)this.Left, (int)this.Top, (int)this.Width, (int)this.Height)).Primary) && ((hide ?? true) == true))
            {
                Framework.UI.WindowManager.Taskbar.Hide();
            }
            else
            {
                Framework.UI.WindowManager.Taskbar.Show();
            }
        }

        /// <summary>
        /// Handles the event when the browse media option on an inputs right click menu is choosen.
        /// This will show the Media Browser looking for clips that can be added to the current input.
        /// </summary>
        private void OnBrowseMediaClicked(object sender, ComboActionEventArgs e)
        {
            // Only selection changes open the browser.
            if (e.Action == ComboAction.SelectionChange)
            {

                Components.UI.Ext.Controls.ExtSourcesMenu comboBox = sender as Components.UI.Ext.Controls.ExtSourcesMenu;

                if (comboBox == null)
                    return;

                ExternalInputSourceController extInput = comboBox.DataContext as ExternalInputSourceController;

                if (extInput == null)
                    return;


                // If a media browser is already showing, no second one is opened.
                if (m_MediaBrowser != null)
                    return;

                // The browser allows one item and offers clips, stills, audio and websites.
                m_MediaBrowser = new MediaBrowser(this);

                m_MediaBrowser.AllowMultiple = false;
                m_MediaBrowser.Clips = true;
                m_MediaBrowser.Stills = true;
                m_MediaBrowser.Audio = true;
                m_MediaBrowser.WebSites = true;

                // Only the first selected item is used.
                if (m_MediaBrowser.Show() && (m_MediaBrowser.SelectedClips.Count > 0))
                {
                    // Get the Clip path to load
                    String filePath = m_MediaBrowser.SelectedClips[0] as String;

                    // When the source list is null m_MediaBrowser is cleared and nothing is added.
                    if (extInput.ExtInputVM.ExtInSourceList == null)
                    {
                        m_MediaBrowser = null;
                        return;
                    }

                    // Add the shortcut key to open the file. The shortcut used depends on if its 
                    // a URL (website)
                    if (Components.UI.WebBrowser.Utilities.IsValidUrl(filePath))
                        extInput.AddOrUpdateHtmlSource(filePath, true, 0, null);
                    else
                    {
                        ShortcutEventArgs eventArgs = new ShortcutEventArgs();
                        eventArgs.Value = filePath;
                        string addMediaShortcut = String.Format(ShortcutManager.InputPrefixFormat, extInput.SwitcherIn + 1) + "_add_media";

                        Shortcuts.GetShortcuts().TriggerShortcut(addMediaShortcut, eventArgs);
                    }
                }

                // clean up memory
                m_MediaBrowser = null;
            }
        }

        /// <summary>
        /// Handles the onclick event on the Config button on OS Inputs. Launches the Connector
        /// Input UI.
        /// </summary>
        private void OnOpenConnectorConfigPanelClicked(object sender, RoutedEventArgs e)
        {

            Process sourceManager;
            try
            {
                // Check if the Source Manager panel is already open
                if (m_IsConnectorConfigPanelOpen)
                    return;

                sourceManager = null;

                // If we are on a lorravel machine check if we have a 12G card. If so check for the path to 
                // the correct configurator
                if (m_App.HasDeltacast12GCard)
                {
                    var sourceManagerFile = "NC2 IO Configurator\\NC2 IO Configurator.exe";
                    var sourceManagerFolder = Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles") + "\\ZennoNia\\ZennoNia NC2 IO\\AddOns\\", sourceManagerFile);

                    sourceManager = Process.Start(sourceManagerFolder, "-Deltacast12G");
                }
                else
                {
                    // start quad 6G App
                    var sourceManagerFile = "NC1 IO Configurator\\NC1 IO Configurator.exe";
                    var sourceManagerFolder = Path.Combine(Environment.GetEnvironmentVariable("ProgramFiles") + "\\ZennoNia\\ZennoNia NC1 IO\\AddOns\\", sourceManagerFile);

                    sourceManager = Process.Start(sourceManagerFolder);
                }

                if (sourceManager == null)
                    return;

                // Set the bool to note that the panel is open
                m_IsConnectorConfigPanelOpen = true;

                IntPtr hWnd = new WindowInteropHelper(this).Handle;

                // Start a new thread
                System.Threading.Tasks.Task.Run(() =>
                {
                    if (sourceManager != null)
                    {
                        IntPtr smHandle = sourceManager.MainWindowHandle;

                        int currWaitTime;
                        int waitTimeOut = 1000;
                        currWaitTime = 0;
                        // The main window handle is checked every 10 ms for up to 1000 ms; after
                        // that the handle may still be zero.
                        while (smHandle == IntPtr.Zero && currWaitTime < waitTimeOut)
                        {
                            System.Threading.Thread.Sleep(10);
                            currWaitTime += 10;
                            smHandle = sourceManager.MainWindowHandle;
                        }


                        //Set the source manager window always ontop of DVE Paint
                        Framework.UI.WindowManager.SetWindowTopmost(smHandle);

                        // Wait for the SM to close
                        sourceManager.WaitForExit();

                        // Set the bool to note that the panel is close
                        m_IsConnectorConfigPanelOpen = false;

                        // 1 is when the source manager has made changes to the xml, which requires
                        // lorravel to restart.
                        if (sourceManager.ExitCode == 1)
                        {
                            NotificationSystem.Instance.AddMessage("For IO Configuration to apply, please restart the application.", PriorityLevel.Medium, false, false);
                        }
                    }
                });
            }
            catch
            {
                // Any launch failure is only logged, and the open flag stays false.
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Couldn't resolve the path for the Configurator app", "WPF");
            }
        }

        #endregion //Command Handlers


        #endregion //Methods





    }
}
