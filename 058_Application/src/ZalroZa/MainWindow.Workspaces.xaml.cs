/*
 * Builds and drives the main window's workspace UI: it creates the input workspaces and the radio
 * buttons that select them, places the window over the primary display, and mirrors selections and
 * shortcut states to web pages. The workspace Tag strings set in PopulateNDI4KWorkSpaces are what
 * OnSelectWorkspace matches against button tags, and the same tag, prefixed with "interface_", is
 * sent as the "select_workspace" shortcut and written to the "display_workspace_states" page.
 * SetWindowMode, AdjustDisplaySizes and SetupLayoutContainers run as one chain that sizes the
 * window and MainGrid from the primary display mode. The remaining handlers cover the machine name
 * editor, grab and record folders, and snapshot shortcuts.
 */
using Components.UI.RemoteCapture;
using Components.UI.Shortcuts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Framework.UI.Graphics;
using FrameWork.Win32Utilities;
using System.Xml.Linq;
using Components.UI.RemoteCapture.Workspaces;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Framework.UI.Video;
using Framework.UI.Video.WebServer;
using Components.UI.Ext;

using SingleFaderControl = Components.UI.AudioMixer.SingleFaderControl;

namespace ZalroZa
{
    using Utilities = FrameWork.Win32Utilities.Utilities;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : RemoteCaptureWindow
    {
        #region Fader Control

        /// <summary>
        /// Build a list of controls to use for volume control. Subscribe to the VolumeChanged event.
        /// </summary>
        protected void  HandleFaderControlVolumeChanges()
        {
            // Find all the SingleFaderControls.
            foreach (var child in (m_App.SupportsSmpte2110 ? FaderControlGridIP : FaderControlGrid).Children.Cast<UIElement>() )
            {
                if (child != null && child is SingleFaderControl)
                {
                    SingleFaderControl control = child as SingleFaderControl;
                    if (control != null)
                    {
                        control.VolumeChanged += OnFaderControlVolumeChanged;
                        _faderControls.Add(control);
                    }
                }
            }
        }
        #endregion Fader Control
        #region UI Intialization

        private void SetNetworkOutputCheckBoxes()
        {
            // With four displays the extra output items are left untouched; otherwise the
            // configuration must hold outputs at indexes 4 through 7.
            if(NumDisplays == 4)
            {
                return;
            }
            cboItem4.Content = this.theApp.NetworkOutputConfiguration.Outputs[4].Id;
            cboItem5.Content = this.theApp.NetworkOutputConfiguration.Outputs[5].Id;
            cboItem6.Content = this.theApp.NetworkOutputConfiguration.Outputs[6].Id;
            cboItem7.Content = this.theApp.NetworkOutputConfiguration.Outputs[7].Id;
        }

        private void SetNDIRecorderListData()
        {
            // For more than four displays, buttons 4 to 7 mirror recorder state: checked while
            // recording, enabled only while the recorder can record. NDIRecorderList must then
            // have entries up to index 7.
            if (NumDisplays == 4)
            {
                return;
            }
            btnNDIRecorder4.IsChecked = this.theApp.NDIRecorderList[4].NDIRecordModel.IsRecording;
            btnNDIRecorder4.IsEnabled = this.theApp.NDIRecorderList[4].NDIRecordModel.CanRecord;

            btnNDIRecorder5.IsChecked = this.theApp.NDIRecorderList[5].NDIRecordModel.IsRecording;
            btnNDIRecorder5.IsEnabled = this.theApp.NDIRecorderList[5].NDIRecordModel.CanRecord;

            btnNDIRecorder6.IsChecked = this.theApp.NDIRecorderList[6].NDIRecordModel.IsRecording;
            btnNDIRecorder6.IsEnabled = this.theApp.NDIRecorderList[6].NDIRecordModel.CanRecord;

            btnNDIRecorder7.IsChecked = this.theApp.NDIRecorderList[7].NDIRecordModel.IsRecording;
            btnNDIRecorder7.IsEnabled = this.theApp.NDIRecorderList[7].NDIRecordModel.CanRecord;
        }

        protected void InitWorkspacesButtons()
        {
            // Buttons are collected row by row, in the order of DisplayRow1 to DisplayRow4 and of
            // each row's children, so a button's position in m_PrimaryMonitorButtons is its
            // workspace index. Elements without a RadioButton in their visual tree are skipped.
            var panels = new List<StackPanel>();
            panels.Add(DisplayRow1);
            panels.Add(DisplayRow2);
            panels.Add(DisplayRow3);
            panels.Add(DisplayRow4);

            for (int i = 0; i < panels.Count; ++i)
            {
                foreach (var child in panels[i].Children.Cast<UIElement>())
                {
                    var button = UiUtils.GetVisualChild<RadioButton>(child);

                    if (button != null)
                        m_PrimaryMonitorButtons.Add(button);
                }
            }

            if (m_PrimaryMonitorButtons.Count > 0)
            {
                int pmIndex = SerializedSettings.PrimaryMonitorWorkspace;
                // A saved index outside the collected range falls back to the first button; for
                // example, a saved 12 with 10 buttons selects button 0.
                int selectedWorkspaceIndex = (pmIndex >= 0 && pmIndex < m_PrimaryMonitorButtons.Count) ? pmIndex : 0;
                // OnSelectWorkspace ignores its event argument, so null is passed here.
                OnSelectWorkspace(m_PrimaryMonitorButtons[selectedWorkspaceIndex], null); //select the Input 1 as the primary workspace.
            }
        }

        protected void InitWorkspaces()
        {
            // Both lists must exist before anything is added, although only m_InputWorkspaces is
            // filled here.
            if (m_InputWorkspaces == null || m_VgaWorkspaces == null)
            {
                return;
            }
            PopulateNDI4KWorkSpaces(m_InputWorkspaces);
        }

        protected void PopulateNDI4KWorkSpaces(List<WorkspaceBase> workspaces)
        {
            if (workspaces == null)
            {
                return;
            }

            // One full-screen workspace per input, tagged with its zero-based number, so with 8
            // inputs the tags run "0" to "7".
            for (int i = 0; i < m_App.NumInputs; ++i)
            {
                InputWorkspace_FullScreen fullScreenWorkspace = new InputWorkspace_FullScreen(this);
                fullScreenWorkspace.Tag = i.ToString();
                fullScreenWorkspace.SetInputPreviewTag(i);
                workspaces.Add(fullScreenWorkspace);
            }
     
            InputWorkspace_1_4 inputWorkspace14 = new InputWorkspace_1_4(this);
            inputWorkspace14.Tag = "Quad";
            workspaces.Add(inputWorkspace14);

            // The second argument gives the quad workspace an offset of 4, and its tag "Quad_5_8"
            // marks it as covering inputs 5 to 8.
            InputWorkspace_1_4 inputWorkspace15 = new InputWorkspace_1_4(this,4);
            inputWorkspace15.Tag = "Quad_5_8";
            workspaces.Add(inputWorkspace15);

            InputWorkspace_1_8 inputWorkspace18 = new InputWorkspace_1_8(this);
            inputWorkspace18.Tag = "All_1_8";
            workspaces.Add(inputWorkspace18);

            // Only the dual quad link workspaces receive this flag; every other workspace is built
            // the same way whatever the input count.
            bool is4InputSystem = (m_App.NumInputs == 4);

            // On the named product, two split workspaces are created in place of the dual quad
            // link pair, and the tags "DualQL1" and "DualQL2" are reused so the same buttons still
            // match them.
            if (m_App.ProductName == SELROTO_CONNECT_TETRA)
            {
                InputWorkSpace_1_2 workspaceObj = new InputWorkSpace_1_2(this);
                workspaceObj.Tag = "DualQL1";
                workspaces.Add(workspaceObj);

                InputWorkSpace_3_4 workspaceObj2 = new InputWorkSpace_3_4(this);
                workspaceObj2.Tag = "DualQL2";
                workspaces.Add(workspaceObj2);

            }
            else
            {

                DualQuadLinkWorkspace_1_2 workspace12 = new DualQuadLinkWorkspace_1_2(this, false, is4InputSystem);
                workspace12.Tag = "DualQL1";
                workspaces.Add(workspace12);

                workspace12 = new DualQuadLinkWorkspace_1_2(this, true, is4InputSystem);
                workspace12.Tag = "DualQL2";
                workspaces.Add(workspace12);

            }

            // The boolean picks between the two QuadLink layouts, with the tags recording which
            // input range each one shows.
            InputWorkspace_1_4_QuadLink_1 workspace13 = new InputWorkspace_1_4_QuadLink_1(this, false);
            workspace13.Tag = "QL1_Inputs5_8";
            workspaces.Add(workspace13);

            workspace13 = new InputWorkspace_1_4_QuadLink_1(this, true);
            workspace13.Tag = "QL2_Inputs1_4";
            workspaces.Add(workspace13);
            

            VectorscopeWorkspace retVal = new VectorscopeWorkspace(this);
            retVal.Tag = "Scopes";
            workspaces.Add(retVal);
        }
       
        /// <summary>
        /// Adjust the size of the various windows.
        /// </summary>
        private void AdjustDisplaySizes()
        {
            // Layout is invalidated and flushed before the window is resized, so
            // SetupLayoutContainers runs after a completed layout pass.
            this.InvalidateMeasure();
            this.InvalidateVisual();
            this.UpdateLayout();

            // set the size of the container for the image container.
            this.SetupLayoutContainers();
        }

        private void SetWindowMode(bool windowMode)
        {
            m_IsInWindowMode = windowMode;

            // Both handlers are removed first so that repeated calls, such as from
            // OnDisplaySettingsChanged, never leave a handler subscribed twice.
            this.SizeChanged -= this.OnSizeChanged;
            this.SizeChanged -= this.OnWindowModeSizeChanged;

            // Window and full-screen mode both end with a borderless, non-resizable window in
            // Normal state, positioned by hand by SetupLayoutContainers.
            this.WindowStartupLocation = WindowStartupLocation.Manual;
            this.ResizeMode = System.Windows.ResizeMode.NoResize;
            this.WindowStyle = WindowStyle.None;
            this.WindowState = WindowState.Normal;

            AdjustDisplaySizes();

            // OnSizeChanged is reattached after the resize, so the size change made by
            // AdjustDisplaySizes does not reach it; OnWindowModeSizeChanged is added only in
            // window mode.
            this.SizeChanged += this.OnSizeChanged;

            if (windowMode)
            {
                this.SizeChanged += this.OnWindowModeSizeChanged;
            }

            // A second layout pass applies the sizes set during AdjustDisplaySizes before the
            // deferred refresh is scheduled.
            this.InvalidateMeasure();
            this.InvalidateVisual();
            this.UpdateLayout();

            DeferRefresh(100);
        }
        #endregion UI Initialization

        private bool IsInWindowMode()
        {
            return m_IsInWindowMode;
        }

        private void SetupLayoutContainers()
        {
            // The DPI value is divided by 100 to give a scale factor; for example, with PrimaryDpi
            // 150 the scale is 1.5, and a 3840 by 2160 mode becomes a 2560 by 1440 window in
            // device-independent units.
            double primaryDpiScale = Display.PrimaryDpi / 100.0;

            var primaryDisplay = DisplayManager.PrimaryDisplay;

            this.Left = primaryDisplay.CurrentDisplayMode.Left / primaryDpiScale;
            this.Top = primaryDisplay.CurrentDisplayMode.Top / primaryDpiScale;
            this.Width = primaryDisplay.CurrentDisplayMode.Width / primaryDpiScale;
            this.Height = primaryDisplay.CurrentDisplayMode.Height / primaryDpiScale;

            MainGrid.Visibility = System.Windows.Visibility.Visible;
            MainGrid.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            MainGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            var newWidth = primaryDisplay.CurrentDisplayMode.Width / primaryDpiScale;
            var newHeight = primaryDisplay.CurrentDisplayMode.Height / primaryDpiScale;
            // When the computed size equals the current one, 0.01 is added so the assignment still
            // changes the value and MainGrid is measured again; for example, a width already at
            // 2560 is set to 2560.01.
            MainGrid.Width = (MainGrid.Width == newWidth) ? newWidth+0.01 : newWidth;
            MainGrid.Height = (MainGrid.Height == newHeight) ? newHeight+0.01 : newHeight;
        }

        protected override void TogglePreviewWindowStoryboards(PreviewWindow currentPreview)
        {
            // Only visible windows are updated: the window equal to currentPreview gets its mouse
            // storyboards turned on and all others turned off.
            foreach (var w in m_App.InputPreviewWindows)
            {
                if (w != null && w.IsVisible)
                {
                    bool isCurrent = (w == currentPreview);
                    w.ToggleMouseStoryboards(isCurrent);

                    // Input previews have three further storyboard groups, for record, transport
                    // and overlay, which follow the same on or off state.
                    InputVideoPreview inputPreview = w as InputVideoPreview;

                    if (inputPreview != null)
                    {
                        inputPreview.ToggleRecordMouseStoryboards(isCurrent);
                        inputPreview.ToggleTransportMouseStoryboards(isCurrent);
                        inputPreview.ToggleOverlayMouseStoryboards(isCurrent);
                    }
                }
            }
        }

        private void OnOutputAudioSourceChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A sender that is not an ExternalOutputSourceController is passed on as null.
            ProcessOutputAudioSourceChanged(sender as ExternalOutputSourceController);
        }


        private void OnAudioMuteToggledClicked(object sender, RoutedEventArgs e)
        {
            // Only toggle buttons trigger a rebuild of the switcher VU XML.
            if (!(sender is ToggleButton))
                return;
            SetupSwitcherVuXML();
        }

        private void OnExtInputVideoFormatComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb == null || cb.SelectedItem == null)
            {
                return;
            }

            ExternalInputModel model = cb.DataContext as ExternalInputModel;
            if (model == null)
            {
                return;
            }

            int inputNum = model.InputNum;
            // The alpha matte entry is looked up by the model's input number, and the handler
            // stops unless alpha is enabled for that input and its alpha source is an external
            // input with a current video input.
            AlphaMatteSourceInput alphaSourceInput = m_App.AlphaMatteSourceInputList[inputNum];
            if (alphaSourceInput == null || !alphaSourceInput.HasAlphaEnabled)
            {
                return;
            }

            ExternalInputModel alphaSourceModel = alphaSourceInput.CurrentAlphaSource as ExternalInputModel;
            if (alphaSourceModel == null)
            {
                return;
            }

            Framework.UI.Video.External.Input source = alphaSourceModel.CurrentVideoInput as Framework.UI.Video.External.Input;
            if (source == null)
            {
                return;
            }

            Framework.UI.Video.External.Input extInput = source as Framework.UI.Video.External.Input;
            if (extInput == null)
            {
                return;
            }

            // When the selected item already names the alpha source's current format, nothing
            // changes; otherwise the alpha source format number is updated.
            if (String.Equals(extInput.FormatNamesList[extInput.FormatNo], cb.SelectedItem as string))
            {
                return;
            }

            if (alphaSourceInput != null)
            {
                alphaSourceInput.UpdateAlphaSourceFormatNo();
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape first closes every open popup, then leaves full-frame view for each
                // selected full-frame workspace, returning to its primary or secondary display
                // workspace.
                CloseAllOpenedPopups(null);

                foreach (var wb in m_FullFrameWorkspaces)
                {
                    FullFrameWorkspace ffWrkSp = wb as FullFrameWorkspace;
                    if (ffWrkSp != null && ffWrkSp.IsSelected)
                    {
                        SetDisplayWorkspace(ffWrkSp.IsPrimaryWorkspace);
                        ShowFullFramePreview = false;
                    }
                }
            }
        }

        private void OnSelectWorkspace(object sender, RoutedEventArgs e)
        {
            RadioButton selectWorkspace = sender as RadioButton;
            if (selectWorkspace == null)
            {
                return;
            }

            List<WorkspaceBase> inputWorkspaces = m_InputWorkspaces;
            if (inputWorkspaces == null)
            {
                return;
            }

            // Display the right button as selected.
            foreach (WorkspaceBase workspace in inputWorkspaces)
            {
                // The button is marked checked only when its tag matches a workspace tag; the
                // selection is exported below whether or not a match is found.
                if (selectWorkspace.Tag.ToString() == workspace.Tag.ToString())
                {
                    selectWorkspace.IsChecked = true;
                    break;
                }
            }

            // export workspace selection.
            string selectWorkspaceTag = selectWorkspace.Tag.ToString();
            // For example, the tag "Quad" becomes "interface_Quad", which is both the shortcut
            // value and the tag attribute of the page XML.
            string tagSentViz = string.Format("interface_{0}", selectWorkspaceTag);

            ShortcutEventArgs fargs = new ShortcutEventArgs();
            fargs.Value = tagSentViz;

            Shortcuts.GetShortcuts().TriggerShortcut("select_workspace", fargs);

            // The page content takes the form <display_workspace><workspace_selection
            // tag="interface_Quad" /></display_workspace>.
            XElement xmlpg = new XElement("display_workspace");
            XElement workspaceInfo = new XElement("workspace_selection",
                                                  new XAttribute("tag", tagSentViz));

            xmlpg.Add(workspaceInfo);
            m_shortcut_pgDic?.UpdatePage("display_workspace_states", xmlpg.ToString());

            // The workspace selection popup is closed after every selection, including the initial
            // one made by InitWorkspacesButtons.
            this.Display_widget_popup.IsOpen = false;
        }

        #region webpage

        private void ProcessUpdateStateWebPage(FeedbackEventArgs fargs)
        {
            if (m_shortcut_pgDic == null)
            {
                return;
            }

            // The web page is updated before the persisted state, and without the lock; the lock
            // guards only the shared configuration object.
            m_shortcut_pgDic.UpdatePage("state." + fargs.ShortcutName, ShortcutsServer.GenerateShortcutStateTag(fargs));

            lock (_ShortcutStatesFc4Lock)
            {
                if (_shortcutStateConfiguration == null)
                {
                    // The configuration is created on first use and reused afterwards.
                    _shortcutStateConfiguration = new ShortcutStateConfiguration("ShortcutState.configuration");
                }

                using (var cb = new RootViewModel.ChangeBlock(_shortcutStateConfiguration))
                {
                    // Inside the change block the entry for this shortcut is found by name or
                    // appended as a new default item, then overwritten; the whole step repeats
                    // while ChangedAndSync reports false. Duplicate names resolve to the first
                    // match.
                    do
                    {
                        var entry =
                        _shortcutStateConfiguration.Entries.ToList()
                            .Where(entry => entry != null && entry.Name != null && entry.Name.Equals(fargs.ShortcutName))
                            .FirstOrDefault();

                        if (entry == null)
                        {
                            _shortcutStateConfiguration.AddDefaultItemToList("Entries", null);
                            entry = _shortcutStateConfiguration.Entries.Last();
                        }

                        entry.Name = fargs.ShortcutName;
                        // A null sender is stored as the text "null", and a null value gives an
                        // empty type and an empty value.
                        entry.Sender = (fargs.SenderName == null) ? "null" : fargs.SenderName;
                        entry.Type = (fargs.Value == null) ? "" : fargs.Value.GetType().ToString();
                        entry.Value = (fargs.Value == null) ? "" : fargs.Value.ToString();
                    }
                    while (!_shortcutStateConfiguration.Owner.ChangedAndSync(cb));
                }
            }
        }

        private void AddShortcutStatestoWebPage()
        {
            Shortcuts shortcuts = Shortcuts.GetShortcuts();
            // The states XML is kept in a field; each child element's name attribute is used to
            // attach OnShortcutStateChanged, and a missing attribute gives a null name that is
            // passed on as it is.
            m_shortcut_states_xml = shortcuts.GetShortcutStatesInfo();
            if (m_shortcut_states_xml != null)
            {
                foreach (XElement xml in m_shortcut_states_xml.Elements())
                {
                    var name = xml.Attribute("name")?.Value;
                    shortcuts.AttachToStateChange(name, OnShortcutStateChanged);
                }
            }
        }

        private void UpdateAudioMixerConfigXMLtoWebPage()
        {
            if (m_shortcut_pgDic != null)
            {
                // The "audiomixer" page receives the XML built by CreateWebAudioConfigXml.
                m_shortcut_pgDic.UpdatePage("audiomixer", CreateWebAudioConfigXml().ToString());
            }
        }

        private void UpdateNetworkOutputsConfigXMLtoWebPage()
        {
            if (m_shortcut_pgDic != null)
            {
                m_shortcut_pgDic.UpdatePage("network_output_sources", CreateWebNetworkOutputSourcesConfigXML().ToString());
            }
        }


        /// <summary>
        /// Builds one netout element per external input model; if any model is null the method
        /// returns null instead of a partial element.
        /// </summary>
        private XElement CreateWebNetworkOutputSourcesConfigXML()
        {
            XElement audio_mixer_config = new XElement("network_output_sources");
            for (int i = 0; i < ExternalInputViewModels.Count; i++)
            {
                var model = ExternalInputViewModels[i];
                if (model == null)
                {
                    return null;
                }

                // The index comes from the model's InputNum, while input_name comes from the list
                // position; for example, position 0 with InputNum 0 gives index "0" and input_name
                // "input1".
                audio_mixer_config.Add(new XElement("netout",
                                            new XAttribute("index", model.InputNum.ToString()),
                                            new XAttribute("input_name", String.Format("input{0}", (i + 1).ToString())),
                                            new XAttribute("display_name", model.NetworkOutput.Id))
                );
            }

            return audio_mixer_config;
        }

        /// <summary>
        /// Produces an audiomixer element with a num_channels attribute and an inputs child holding
        /// one input element per model; like the network output builder, it returns null as soon as
        /// one model is null.
        /// </summary>
        public XElement CreateWebAudioConfigXml()
        {
            XElement inputs = new XElement("inputs");
            for (int i = 0; i < ExternalInputViewModels.Count; i++)
            {
                var model = ExternalInputViewModels[i];
                if (model == null)
                {
                    return null;
                }

                inputs.Add(new XElement("input",
                                new XAttribute("index", model.InputNum.ToString()),
                                new XAttribute("name", String.Format("input{0}", (i + 1).ToString())),
                                new XAttribute("display_name", model.NetworkOutput.Id))
                );
            }

            return new XElement("audiomixer",
                        new XAttribute("num_channels", m_App.NumChannels),
                        inputs);
        }

        #endregion webpage
        private void SystemConfigGearClicked(object sender, RoutedEventArgs e)
        {
            // The bridge running state is refreshed only when the gear toggle becomes checked, not
            // when it is unchecked.
            if ((sender as ToggleButton)?.IsChecked == true)
            {
                IsBridgeRunningAggregate = IsNDIToolBridgeRunning();
            }
        }

        private void SystemConfigDialogCloseClicked(object sender, RoutedEventArgs e)
        {
            // Unchecking the gear toggle is how the configuration dialog is closed.
            SystemConfigurationGear_toggle.IsChecked = false;
        }

        private void OnWindowModeSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // In window mode MainGrid follows the window's new size.
            if (IsInWindowMode())
            {
                MainGrid.Width = e.NewSize.Width;
                MainGrid.Height = e.NewSize.Height;
            }
        }

        private void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            // A display settings change applies the current mode again, so the window is resized
            // to the primary display's new mode.
            SetWindowMode(IsInWindowMode());
        }

        private void OnOpened(object sender, EventArgs e)
        {
            // Logs how many distinct images changed size since the last opening, then clears the
            // list for the next one.
            Utilities.FrameworkDebugOutput("Images Loaded = " + m_ImagesLoaded.Count().ToString(), "CFGPANEL");
            m_ImagesLoaded.Clear();
        }

        private void OnImageSizeChanged(Object sender, EventArgs e)
        {
            // An image is recorded only once, however often its size changes.
            if (!m_ImagesLoaded.Contains(sender as Image))
                m_ImagesLoaded.Add(sender as Image);
        }

        #region
        private void OnMachineDisplayNamePreviewKeyDown(object sender, KeyEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            // The text box must have a binding on its Text property, because the binding is used
            // both to commit an edit and to revert it.
            BindingExpression exp = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);
            if (exp == null)
                return;

            if (e.Key == Key.Enter)
            {
                // Enter commits only when the text is not empty and the reboot warning returns
                // true; the binding source is updated and the computer name is set. Otherwise the
                // box is reset from the source. In both cases editing mode ends.
                if (!string.IsNullOrEmpty(textBox.Text) && ShowRebootWarningDialog() == true)
                {
                    exp.UpdateSource();
                    MachineInfo.SetComputerName(textBox.Text);
                }
                else
                {
                    exp.UpdateTarget();
                }
                m_MachineInfo.IsMachineEditable = false;
            }
            else if (e.Key == Key.Escape)
            {
                // Escape discards the typed text by reloading it from the binding source.
                exp.UpdateTarget();
                m_MachineInfo.IsMachineEditable = false;
            }
       }

        private void OnMachineDisplayNameMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is FrameworkElement))
                return;
            // The named MachineDisplayNameText element is used whatever the sender is; the sender
            // check only requires a FrameworkElement.
            FrameworkElement blockUsed = MachineDisplayNameText;
            if (blockUsed == null)
                return;
            // first enable it
            if (m_MachineInfo != null)
                m_MachineInfo.IsMachineEditable = true;

            blockUsed.Focus();
            var textBox = blockUsed as TextBox;
            if (textBox != null)
                textBox.SelectAll();
        }

        private void OnMachineDisplayNameLostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the box ends editing without committing; only Enter writes the name.
            m_MachineInfo.IsMachineEditable = false;
            Keyboard.ClearFocus();
        }
        #endregion
        public override void OnNetworkSnapShotClicked(object sender, EventArgs e)
        {
            var msgHandler = sender as InputVideoPreview;
            if (msgHandler == null)
                return;

            string tag = msgHandler.Tag as string;
            if (string.IsNullOrEmpty(tag))
                return;

            // The preview number is zero-based and is sent as the value, while the shortcut name
            // uses it plus one; for example, index 2 gives InputPrefixFormat applied to 3,
            // followed by "_grab_still".
            int index =  msgHandler.GetSwitcherPreviewNum(tag);
            //send shortcut event
            var args = new ShortcutEventArgs();
            args.Value = index;
            var shortCutName = string.Format(ShortcutManager.InputPrefixFormat, (index + 1)) + "_grab_still";
            Shortcuts.GetShortcuts().TriggerShortcut(shortCutName, args);

        }
        private void OnSetGrabPathButtonClicked(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            if (btn == null)
                return;

            var model = btn.DataContext as ExtInputConfigViewModel;
            if (model == null || model.InputNum < 0)
                return;

            try
            {
                var folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
                folderBrowser.Description = "Select the directory that you want to use for recording.";
                folderBrowser.RootFolder = System.Environment.SpecialFolder.MyComputer;
                // The last chosen grab folder is shared across all inputs and is preselected only
                // if it still exists.
                if (!String.IsNullOrEmpty(m_GrabFolder))
                {
                    folderBrowser.SelectedPath = System.IO.Directory.Exists(m_GrabFolder) ? m_GrabFolder : String.Empty;
                }

                // Only OK stores the path, both in m_GrabFolder and in the input's model;
                // exceptions are caught and discarded.
                if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    m_GrabFolder = folderBrowser.SelectedPath;
                    model.GrabFolder = folderBrowser.SelectedPath;
                }
            }
            catch
            {
            }
        }
        private void OnGrabPathLostFocus(object sender, RoutedEventArgs e)
        {
            var elm = sender as FrameworkElement;
            if (elm == null)
                return;

            // The Text binding is pushed to its source when focus is lost, then keyboard focus is
            // cleared.
            BindingExpression expr = BindingOperations.GetBindingExpression(elm, TextBox.TextProperty);
            if (expr == null)
                return;

            expr.UpdateSource();
            Keyboard.ClearFocus();
        }

        private void OnSetRecordPathButtonClicked(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            if (button == null)
                return;
            var model = button.DataContext as ExtInputConfigViewModel;
            if (model == null || model.InputNum < 0)
                return;
          
            string path = string.Empty;
            try
            {
                var folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
                folderBrowser.Description = "Select the directory that you want to use for recording.";
                folderBrowser.RootFolder = System.Environment.SpecialFolder.MyComputer;
                if (!String.IsNullOrEmpty(m_RecordFolder))
                {
                    folderBrowser.SelectedPath = System.IO.Directory.Exists(m_RecordFolder) ? m_RecordFolder : String.Empty;
                }

                if (folderBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    path = folderBrowser.SelectedPath;
                    m_RecordFolder = path;
                    // The recorder's previous path is read before the model changes, so it can be
                    // unshared once the new folder is shared.
                    var prevRecordFolder = model.NDIRecorder.NDIRecordModel.RecordPath;
                    model.RecordFolder = folderBrowser.SelectedPath;
                    // The file name is joined to the chosen folder and given a .mov extension when
                    // it has none; for example, folder D:\Rec and file name cam1 give
                    // D:\Rec\cam1.mov, while cam1.mp4 is kept as it is.
                    path = System.IO.Path.Combine(folderBrowser.SelectedPath, model.RecordFileName);
                    if (string.IsNullOrEmpty(System.IO.Path.GetExtension(path)))
                    {
                        path += ".mov";
                    }
                    model.NDIRecorder.SetRecordPath(path);
                    // Folder sharing changes only when ShareLocalRecorderFolders is set: the
                    // previous location is unshared first, then the new folder is shared.
                    if (ShareLocalRecorderFolders)
                    {
                        UnShareRecordFolder(prevRecordFolder);
                        ShareRecordFolder(folderBrowser.SelectedPath);
                    }
                }
            }
            catch
            {
            }
        }

    }
}
