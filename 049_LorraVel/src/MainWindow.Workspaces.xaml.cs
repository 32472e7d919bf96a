/*
 * Keeps the web page dictionary in step with shortcut states, audio mixer inputs and network
 * output names, and builds the workspaces and workspace selector buttons for the primary and
 * secondary monitors. Property, genlock, settings and fader events are handled on the UI
 * dispatcher or pushed straight into shortcut states. Shortcut feedback from OnUpdateStateWebPage
 * goes onto a queue that ShortcutStatesProcessor drains one item at a time, publishing each state
 * page and recording it in a ShortcutStateConfiguration under a lock. InitWorkspacesButtons
 * collects one radio button per layout cell for each monitor and selects the saved workspace
 * index, falling back to index 0. SetWindowMode rewires the size-change handlers and greys out the
 * secondary-monitor rows when that display can't be used.
 */
using Components.UI.Ext;
using Components.UI.RemoteCapture;
using Components.UI.RemoteCapture.Workspaces;
using Components.UI.Shortcuts;
using Framework.UI;
using Framework.UI.Graphics;
using Framework.UI.Video;
using Framework.UI.Video.Network.Output;
using Framework.UI.Video.WebServer;
using OpenTelemetry;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Compression;
using System.Linq;
using System.Reactive.Concurrency;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using DpEventArgs = Components.UI.AudioMixer.DpEventArgs;
using SingleFaderControl = Components.UI.AudioMixer.SingleFaderControl;

namespace LorraVel
{
    using Application = System.Windows.Application;

    public partial class MainWindow : RemoteCaptureWindow
    {
        /// <summary>
        /// Only an Id change on an Output matters here. Other senders and other properties return
        /// at once. The empty catch at the end discards any exception thrown in the handler, so it
        /// doesn't reach the object raising the event.
        /// </summary>
        private void OnNetworkOutputIdPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            try
            {
                var networkOutput = sender as Output;

                if (networkOutput == null || e.PropertyName != "Id")
                {
                    return;
                }

                NetUtilities.InvokeIfNecessary(() =>
                {
                    // The loop looks for the external input whose NetworkOutput is this sender,
                    // and only acts if the new Id is non-empty. Both pages are rebuilt in full on
                    // each match, so an output shared by two inputs republishes them twice.
                    for (int i = 0; i < m_ExternalInputViewModels.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(networkOutput.Id) && networkOutput == m_ExternalInputViewModels[i].NetworkOutput)
                        {
                            UpdateNetworkOutputsConfigXMLtoWebPage();
                            UpdateAudioMixerConfigXMLtoWebPage();
                        }
                    }
                }
                );
            }
            catch { }
        }

        /// <summary>
        /// Copies the NDI genlock lock flag from the switcher input sync settings into the
        /// TheClockUpdater resource. The copy runs inside a change block on the switcher input
        /// settings and is repeated until ChangedAndSync returns true for that block.
        /// </summary>
        private void OnNDIGenlockFrameLockedChanged(object? sender, EventArgs e)
        {
            NetUtilities.BeginInvokeIfNecessary(() =>
            {
                using (RootViewModel.ChangeBlock changeBlock = new((RootViewModel)m_App.SwitcherInputSettings))
                {
                    do
                    {
                        // WPF FindResource throws when the key can't be found at all. If the key
                        // resolves to something other than a TimeClient, nothing is set, but the
                        // loop still calls ChangedAndSync.
                        if (FindResource("TheClockUpdater") is TimeClient TheClockUpdater)
                        {
                            TheClockUpdater.IsGenlockFrameLocked = m_App.SwitcherInputSettings.SyncSetting.NdiGenlockLocked;
                        }
                    } while (!m_App.SwitcherInputSettings.Owner.ChangedAndSync(changeBlock));
                }
            });
        }

        /// <summary>
        /// Only enqueues the feedback. The page and configuration work happens later in
        /// ShortcutStatesProcessor, so whoever raises this event isn't held up by it.
        /// </summary>
        private void OnUpdateStateWebPage(object? sender, FeedbackEventArgs fargs)
        {
            _ShortcutStatesFc4Queue.Add(fargs);
        }

        /// <summary>
        /// Both the states XML and the page dictionary must exist, otherwise the change is dropped.
        /// </summary>
        private void OnShortcutStateChanged(object? sender, FeedbackEventArgs e)
        {
            if (m_shortcut_states_xml == null)
            {
                return;
            }

            if (m_shortcut_pgDic == null)
            {
                return;
            }

            bool modified = false;

            // Only the first element whose name attribute equals the shortcut name gets the new
            // value. If nothing matches, the page is left as it is.
            foreach (XElement child in m_shortcut_states_xml.Elements())
            {
                string? name = child.Attribute("name")?.Value;

                if (!string.IsNullOrEmpty(name) && e.ShortcutName == name)
                {
                    child.SetAttributeValue("value", e.Value);
                    modified = true;
                    break;
                }
            }

            if (modified)
            {
                // The whole states document is republished, not just the changed element.
                m_shortcut_pgDic.UpdatePage("shortcut_states", m_shortcut_states_xml.ToString());
            }
        }

        /// <summary>
        /// BeginInvoke only posts ConfigureExtOutputSources to the UI dispatcher and does not wait
        /// for it. Nothing is posted when there is no application or dispatcher, or when dispatcher
        /// shutdown has begun, and a TaskCanceledException from posting is ignored.
        /// </summary>
        private void OnExtOutputSettingsDataChanged(object? sender, EventArgs e)
        {
            if (Application.Current != null && Application.Current.Dispatcher != null && !Application.Current.Dispatcher.HasShutdownStarted)
            {
                try
                {
                    Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ConfigureExtOutputSources();
                    });
                }
                catch (TaskCanceledException)
                {
                }
            }

        }

        /// <summary>
        /// Follows the same dispatcher guard and posting pattern as the output handler, but
        /// reconfigures the external inputs.
        /// </summary>
        private void OnExtInputSettingsDataChanged(object sender, EventArgs e)
        {
            if (Application.Current != null && Application.Current.Dispatcher != null && !Application.Current.Dispatcher.HasShutdownStarted)
            {
                try
                {
                    Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ConfigureExtInputSources();
                    });
                }
                catch (TaskCanceledException)
                {
                }
            }
        }

        /// <summary>
        /// Reacts only when the sender is a SingleFaderControl whose DataContext is an
        /// ExtInputConfigViewModel with an AudioStream.
        /// </summary>
        private void OnFaderControlVolumeChanged(object? sender, DpEventArgs e)
        {
            SingleFaderControl? faderControl = sender as SingleFaderControl;
            if (faderControl == null)
                return;

            ExtInputConfigViewModel? viewModel = faderControl.DataContext as ExtInputConfigViewModel;
            if (viewModel != null && viewModel.AudioStream != null)
            {
                // The prefix is formatted with a 1-based input number: InputNum 0 gives the prefix
                // for input 1. The loop then writes the current value of every registered fader,
                // not just the one that moved. With three faders, the states are prefix_gain_0,
                // prefix_gain_1 and prefix_gain_2, numbered by their position in _faderControls.
                string inputAudioStream = string.Format(ShortcutManager.InputPrefixFormat, (viewModel.InputNum + 1));
                for (int i = 0; i < _faderControls.Count; ++i)
                    Shortcuts.GetShortcuts().SetState(inputAudioStream + "_gain_" + i.ToString(), _faderControls[i].Value);
            }
        }

        /// <summary>
        /// Consumer loop for the feedback queue. Shutdown is only checked before each Take, so a
        /// loop waiting inside Take stays there until another item is added.
        /// </summary>
        private void ShortcutStatesProcessor()
        {
            while (!Application.Current.Dispatcher.HasShutdownStarted)
            {
                // Wait until fargs arrives
                FeedbackEventArgs fargs = _ShortcutStatesFc4Queue.Take();
                // Process fargs
                ProcessUpdateStateWebPage(fargs);
            }
        }

        /// <summary>
        /// Publishes a per-shortcut page named "state." plus the shortcut name, then records the
        /// latest state in the shortcut state configuration. The configuration is created on first
        /// use.
        /// </summary>
        private void ProcessUpdateStateWebPage(FeedbackEventArgs fargs)
        {
            if (m_shortcut_pgDic == null)
            {
                return;
            }

            m_shortcut_pgDic.UpdatePage("state." + fargs.ShortcutName, ShortcutsServer.GenerateShortcutStateTag(fargs));

            // The lock covers both the lazy creation and the edit, so these two steps never
            // overlap between callers that take the same lock.
            lock (_ShortcutStatesFc4Lock)
            {
                _shortcutStateConfiguration ??= new ShortcutStateConfiguration("ShortcutState.configuration");

                using var lClockChanges = new RootViewModel.ChangeBlock(_shortcutStateConfiguration);
                // The lookup and the field assignments repeat on every pass until ChangedAndSync
                // returns true for this change block.
                do
                {
                    // The entries are snapshotted with ToList before filtering. If several entries
                    // share a name, only the first one is updated.
                    ShortcutEntry? entryModel = _shortcutStateConfiguration.Entries.ToList()
                                                    .Where(entry => entry is not null
                                                            && entry.Name is not null
                                                            && entry.Name.Equals(fargs.ShortcutName))
                                                    .FirstOrDefault();
                    // An unknown shortcut gets a default entry appended through
                    // AddDefaultItemToList. The code then relies on the new entry being the last
                    // one in Entries.
                    if (entryModel == null)
                    {
                        _shortcutStateConfiguration.AddDefaultItemToList(nameof(ShortcutStateConfiguration.Entries), null);
                        entryModel = _shortcutStateConfiguration.Entries.Last();
                    }

                    entryModel.Name = fargs.ShortcutName;
                    // A null sender is stored as the text "null", and a null value becomes empty
                    // Type and Value strings. For example, a bool value true gives Type
                    // "System.Boolean" and Value "True".
                    entryModel.Sender = fargs.SenderName == null ? "null" : fargs.SenderName;
                    entryModel.Type = fargs.Value == null ? "" : fargs.Value.GetType().ToString();
                    entryModel.Value = fargs.Value == null ? "" : fargs.Value.ToString();

                } while (!_shortcutStateConfiguration.Owner.ChangedAndSync(lClockChanges));
            }
        }

        /// <summary>
        /// Stores the shortcut states XML that OnShortcutStateChanged later edits, and subscribes
        /// that handler once per element. An element without a name attribute is attached with a
        /// null name. Each call attaches the handlers again.
        /// </summary>
        private void AddShortcutStatestoWebPage()
        {
            Shortcuts shortcuts = Shortcuts.GetShortcuts();
            m_shortcut_states_xml = shortcuts.GetShortcutStatesInfo();

            if (m_shortcut_states_xml != null)
            {
                foreach (XElement element in m_shortcut_states_xml.Elements())
                {
                    string? shortcutName = element.Attribute("name") != null ? element.Attribute("name")!.Value : null;
                    shortcuts.AttachToStateChange(shortcutName, new EventHandler<FeedbackEventArgs>(OnShortcutStateChanged));
                }
            }
        }

        /// <summary>
        /// Both publishers do nothing when the page dictionary is null, and replace the whole named
        /// page with freshly built XML.
        /// </summary>
        private void UpdateAudioMixerConfigXMLtoWebPage()
        {
            m_shortcut_pgDic?.UpdatePage("audiomixer", CreateWebAudioConfigXml().ToString());
        }

        private void UpdateNetworkOutputsConfigXMLtoWebPage()
        {
            m_shortcut_pgDic?.UpdatePage("network_output_sources", CreateWebNetworkOutputSourcesConfigXML().ToString());
        }

        /// <summary>
        /// Builds one netout element per external input. Index comes from InputNum, while
        /// input_name comes from the list position, so the two can differ. Example: the second
        /// entry with InputNum 1 gives index "1", input_name "input2", and display_name set to its
        /// network output Id.
        /// </summary>
        private XElement? CreateWebNetworkOutputSourcesConfigXML()
        {
            XElement NetworkOutputSourcesElement = new("network_output_sources");

            for (int nInput = 0; nInput < ExternalInputViewModels.Count; ++nInput)
            {
                ExtInputConfigViewModel? inputModel = ExternalInputViewModels[nInput];
                // A single null view model discards everything built so far and makes the method
                // return null.
                if (inputModel == null)
                {
                    return null;
                }

                NetworkOutputSourcesElement.Add(
                    new XElement("netout",
                        new XAttribute("index", inputModel.InputNum.ToString()),
                        new XAttribute("input_name", string.Format("input{0}", (nInput + 1).ToString())),
                        new XAttribute("display_name", inputModel.NetworkOutput.Id)
                    )
                );
            }

            return NetworkOutputSourcesElement;
        }


        /// <summary>
        /// Uses the same per-input rows as the network output XML, with the attribute name instead
        /// of input_name. It wraps them in an audiomixer root that carries the application's
        /// channel count, and also returns null as soon as one view model is null.
        /// </summary>
        public XElement? CreateWebAudioConfigXml()
        {
            XElement InputsElement = new("inputs");

            for (int nInput = 0; nInput < ExternalInputViewModels.Count; ++nInput)
            {
                ExtInputConfigViewModel? inputModel = ExternalInputViewModels[nInput];
                if (inputModel == null)
                {
                    return null;
                }

                InputsElement.Add(
                    new XElement("input",
                        new XAttribute("index", inputModel.InputNum.ToString()),
                        new XAttribute("name", string.Format("input{0}", (nInput + 1).ToString())),
                        new XAttribute("display_name", inputModel.NetworkOutput.Id)
                    )
                );
            }

            XElement AudioMixerElement = new(
                            "audiomixer",
                            new XAttribute("num_channels", m_App.NumChannels),
                            InputsElement);

            return AudioMixerElement;
        }

        /// <summary>
        /// Subscribes each SingleFaderControl that is a direct child of FaderControlGrid and
        /// appends it to _faderControls. Grid child order therefore fixes the gain index used in
        /// OnFaderControlVolumeChanged. Each call subscribes and appends again.
        /// </summary>
        protected void HandleFaderControlVolumeChanges()
        {
            foreach (UIElement? child in FaderControlGrid.Children.Cast<UIElement>())
            {
                if (child == null)
                    continue;

                if (child is SingleFaderControl)
                {
                    SingleFaderControl? faderControl = child as SingleFaderControl;
                    if (faderControl != null)
                    {
                        faderControl.VolumeChanged += new EventHandler<DpEventArgs>(OnFaderControlVolumeChanged);
                        _faderControls.Add(faderControl);
                    }
                }
            }
        }

        protected void InitWorkspacesButtons()
        {
            List<StackPanel> PrimaryDisplayRows = [];

            // Row choice by input count: more than 8 inputs uses three rows, 5 to 8 inputs use two
            // rows, and up to 4 inputs use the single small row.
            if (m_App.NumInputs > 4)
            {
                PrimaryDisplayRows.Add(DisplayRow1_8_16_Mon1);
                PrimaryDisplayRows.Add(DisplayRow2_8_16_Mon1);
                if (m_App.NumInputs > 8)
                {
                    PrimaryDisplayRows.Add(DisplayRow3_8_16_Mon1);
                }
            }
            else
            {
                PrimaryDisplayRows.Add(DisplayRow1_2_4_Mon1);
            }

            for (int nRow = 0; nRow < PrimaryDisplayRows.Count; ++nRow)
            {
                // Buttons are gathered row by row in child order. Position in
                // m_PrimaryMonitorButtons is the workspace index that SerializedSettings stores.
                // Children for which GetVisualChild returns no RadioButton are skipped.
                foreach (UIElement? child in PrimaryDisplayRows[nRow].Children.Cast<UIElement>())
                {
                    RadioButton? button = UiUtils.GetVisualChild<RadioButton>(child);
                    if (button != null)
                    {
                        m_PrimaryMonitorButtons.Add(button);
                    }
                }
            }

            // Secondary buttons are only collected when the application supports a secondary
            // monitor, so m_SecondaryMonitorButtons otherwise stays as it was.
            if (m_App.SupportSecondaryMonitor)
            {
                List<StackPanel> SecondaryDisplayRows = [];

                if (m_App.NumInputs > 4)
                {
                    SecondaryDisplayRows.Add(DisplayRow1_8_16_Mon2);
                    SecondaryDisplayRows.Add(DisplayRow2_8_16_Mon2);
                    if (m_App.NumInputs > 8)
                    {
                        SecondaryDisplayRows.Add(DisplayRow3_8_16_Mon2);
                    }
                }
                else
                {
                    SecondaryDisplayRows.Add(DisplayRow1_2_4_Mon2);
                }

                for (int nRow = 0; nRow < SecondaryDisplayRows.Count; ++nRow)
                {
                    foreach (UIElement? child in SecondaryDisplayRows[nRow].Children.Cast<UIElement>())
                    {
                        RadioButton? button = UiUtils.GetVisualChild<RadioButton>(child);
                        if (button != null)
                        {
                            m_SecondaryMonitorButtons.Add(button);
                        }
                    }
                }
            }

            if (m_PrimaryMonitorButtons.Count > 0)
            {
                int workspace = SerializedSettings.PrimaryMonitorWorkspace;
                // An out-of-range saved index falls back to the first button. With 5 buttons, a
                // saved value of 7 or -1 selects index 0. OnSelectWorkspace is called with null
                // event args.
                int AutoStartWorkSpaceIndex = (workspace < 0 || workspace >= m_PrimaryMonitorButtons.Count) ? 0 : workspace;
                OnSelectWorkspace(m_PrimaryMonitorButtons[AutoStartWorkSpaceIndex], null);
            }

            if (m_SecondaryMonitorButtons.Count > 0)
            {
                int workspace = SerializedSettings.SecondaryMonitorWorkspace;
                int AutoStartWorkSpaceIndex = (workspace < 0 || workspace >= m_SecondaryMonitorButtons.Count) ? 0 : workspace;
                OnSelectWorkspace(m_SecondaryMonitorButtons[AutoStartWorkSpaceIndex], null);
            }
        }

        /// <summary>
        /// Does nothing unless both workspace lists exist. The input list is filled for the primary
        /// monitor and the VGA list for the secondary one.
        /// </summary>
        protected void InitWorkspaces()
        {
            if (m_InputWorkspaces == null || m_VgaWorkspaces == null)
            {
                return;
            }

            PopulateConnectKWorkSpaces(m_InputWorkspaces, false);
            PopulateConnectKWorkSpaces(m_VgaWorkspaces, true);
        }
        /// <summary>
        /// Appends workspaces in a fixed order, gated by input count and program-return flags. For
        /// 8 inputs without program return on the primary monitor, the list holds 8 full-screen
        /// workspaces tagged "0" to "7", then Quad, then Quad_5_8, All_1_8, DualQL1, DualQL2,
        /// QL1_Inputs5_8 and QL2_Inputs1_4, and finally Scopes: 16 in all.
        /// </summary>
        protected void PopulateConnectKWorkSpaces(List<WorkspaceBase> workspaces, bool secondaryMonitor)
        {
            // For the secondary list, nothing at all is added when the application has no
            // secondary monitor support.
            if (secondaryMonitor == true && m_App.SupportSecondaryMonitor == false)
            {
                return;
            }

            for (int Input = 0; Input < m_App.NumInputs; ++Input)
            {
                var InputFullScreenWorkSpace = new InputWorkspace_FullScreen(this);
                InputFullScreenWorkSpace.Tag = (Input).ToString();
                InputFullScreenWorkSpace.SetInputPreviewTag(Input);
                workspaces.Add(InputFullScreenWorkSpace);
            }

            // A 3-input setup gets no Quad workspace, and only exactly 2 inputs add the Dual and
            // Landscape layouts.
            if (m_App.NumInputs >= 4)
            {
                var AllInputsWorkspace = new InputWorkspace_1_4(this);
                AllInputsWorkspace.Tag = "Quad";
                workspaces.Add(AllInputsWorkspace);
            }

            // The offset arguments used here and below (4, 8, 12) select which block of inputs a
            // four- or eight-cell workspace shows.
            if (m_App.NumInputs > 4)
            {
                var AllInputsWorkspace_5_8 = new InputWorkspace_1_4(this, 4);
                AllInputsWorkspace_5_8.Tag = "Quad_5_8";
                workspaces.Add(AllInputsWorkspace_5_8);

                var AllInputsWorkspace_1_8 = new InputWorkspace_1_8(this);
                AllInputsWorkspace_1_8.Tag = "All_1_8";
                workspaces.Add(AllInputsWorkspace_1_8);

                var DualSticksWorkspaceP1 = new DualQuadLinkWorkspace_1_2(this, false);
                DualSticksWorkspaceP1.Tag = "DualQL1";
                workspaces.Add(DualSticksWorkspaceP1);

                var DualSticksWorkspaceP2 = new DualQuadLinkWorkspace_1_2(this, true);
                DualSticksWorkspaceP2.Tag = "DualQL2";
                workspaces.Add(DualSticksWorkspaceP2);

                var Stick1InputWorkspace = new InputWorkspace_1_4_QuadLink_1(this, false);
                Stick1InputWorkspace.Tag = "QL1_Inputs5_8";
                workspaces.Add(Stick1InputWorkspace);

                var Stick2InputWorkspace = new InputWorkspace_1_4_QuadLink_1(this, true);
                Stick2InputWorkspace.Tag = "QL2_Inputs1_4";
                workspaces.Add(Stick2InputWorkspace);
            }

            if (m_App.NumInputs > 8)
            {
                var AllInputsWorkspace_9_12 = new InputWorkspace_1_4(this, 8);
                AllInputsWorkspace_9_12.Tag = "Quad_9_12";
                workspaces.Add(AllInputsWorkspace_9_12);

                var AllInputsWorkspace_9_16 = new InputWorkspace_1_8(this, 8);
                AllInputsWorkspace_9_16.Tag = "All_9_16";
                workspaces.Add(AllInputsWorkspace_9_16);
            }

            if (m_App.NumInputs > 12)
            {
                var AllInputsWorkspace_13_16 = new InputWorkspace_1_4(this, 12);
                AllInputsWorkspace_13_16.Tag = "Quad_13_16";
                workspaces.Add(AllInputsWorkspace_13_16);
            }

            if (m_App.NumInputs == 2)
            {
                var InputDualWorkSpace = new InputWorkSpace_1_2(this);
                InputDualWorkSpace.Tag = "Dual";
                workspaces.Add(InputDualWorkSpace);

                var InputLandscapeWorkSpace = new InputWorkspace_1_2_LandScape(this);
                InputLandscapeWorkSpace.Tag = "Landscape";
                workspaces.Add(InputLandscapeWorkSpace);
            }

            // Both program-return variants use the tag "NetInputs": the four-cell one for more
            // than 2 inputs and the two-cell one otherwise.
            if (m_App.HasPgmReturn)
            {
                if (m_App.NumInputs > 2)
                {
                    var NetworOutputWorkSpace = new NetProgramInputWorkspace_1_4(this);
                    NetworOutputWorkSpace.Tag = "NetInputs";
                    workspaces.Add(NetworOutputWorkSpace);
                }
                else
                {
                    var NetworOutputWorkSpace = new NetProgramInputWorkspace_1_2(this);
                    NetworOutputWorkSpace.Tag = "NetInputs";
                    workspaces.Add(NetworOutputWorkSpace);
                }
            }

            // These extra network input pages depend on combined flags read from m_App, not on
            // NumInputs in this method.
            if (m_App.HasPgmReturnAndMoreThanFourInputs == true)
            {
                var NetworOutputWorkSpace5_8 = new NetProgramInputWorkspace_1_4(this, 4);
                NetworOutputWorkSpace5_8.Tag = "NetInputs_5_8";
                workspaces.Add(NetworOutputWorkSpace5_8);
            }

            if (m_App.HasPgmReturnAndMoreThanEightInputs == true)
            {
                var NetworOutputWorkSpace9_12 = new NetProgramInputWorkspace_1_4(this, 8);
                NetworOutputWorkSpace9_12.Tag = "NetInputs_9_12";
                workspaces.Add(NetworOutputWorkSpace9_12);

                var NetworOutputWorkSpace13_16 = new NetProgramInputWorkspace_1_4(this, 12);
                NetworOutputWorkSpace13_16.Tag = "NetInputs_13_16";
                workspaces.Add(NetworOutputWorkSpace13_16);
            }

            // PgmOut is only added to the secondary monitor's list, just before Scopes, which
            // every list ends with.
            if (secondaryMonitor == true)
            {
                var VgaWorkspace = new VgaWorkspace_Net(this);
                VgaWorkspace.Tag = "PgmOut";
                workspaces.Add(VgaWorkspace);
            }

            var ScopesWorkspace = new VectorscopeWorkspace(this);
            ScopesWorkspace.Tag = "Scopes";
            workspaces.Add(ScopesWorkspace);
        }

        /// <summary>
        /// Invalidates the window's measure and render, then UpdateLayout runs a layout pass at
        /// once. SetupLayoutContainers therefore works with the updated sizes.
        /// </summary>
        private void AdjustDisplaySizes()
        {
            InvalidateMeasure();
            InvalidateVisual();
            UpdateLayout();

            SetupLayoutContainers();
        }


        /// <summary>
        /// m_IsInWindowMode is set first, so IsInWindowMode already reports the new mode when the
        /// secondary rows are evaluated below.
        /// </summary>
        private void SetWindowMode(bool windowMode)
        {
            m_IsInWindowMode = windowMode;
            // Both handlers are removed before the window properties change, so those changes
            // don't trigger them. Removing a handler that isn't attached has no effect, and
            // re-adding afterwards can't create duplicates.
            SizeChanged -= OnSizeChanged;
            SizeChanged -= OnWindowModeSizeChanged;

            // Both modes end up borderless, non-resizable and in the normal window state. Only the
            // extra size handler distinguishes window mode.
            WindowStartupLocation = WindowStartupLocation.Manual;
            ResizeMode = ResizeMode.NoResize;
            WindowStyle = WindowStyle.None;
            WindowState = WindowState.Normal;
            AdjustDisplaySizes();

            SizeChanged += OnSizeChanged;

            if (windowMode == true)
            {
                SizeChanged += OnWindowModeSizeChanged;
            }

            InvalidateMeasure();
            InvalidateVisual();
            UpdateLayout();
            // A second layout pass runs after the handlers are back in place, followed by a
            // deferred refresh.
            DeferRefresh(100);

            if (m_App.SupportSecondaryMonitor)
            {
                // Secondary workspace rows are usable only when a secondary display is attached,
                // reports a display mode list, and the window is not in window mode. Otherwise
                // they are disabled and drawn at half opacity.
                bool enabled = DisplayManager.SecondaryDisplay.IsAttached && DisplayManager.SecondaryDisplay.SupportedDisplayModes != null && !IsInWindowMode();
                DisplayRow1_2_4_Mon2.IsEnabled = enabled;
                DisplayRow1_2_4_Mon2.Opacity = enabled ? 1.0 : 0.5;
                DisplayRow1_8_16_Mon2.IsEnabled = enabled;
                DisplayRow1_8_16_Mon2.Opacity = enabled ? 1.0 : 0.5;
                DisplayRow2_8_16_Mon2.IsEnabled = enabled;
                DisplayRow2_8_16_Mon2.Opacity = enabled ? 1.0 : 0.5;
                DisplayRow3_8_16_Mon2.IsEnabled = enabled;
                DisplayRow3_8_16_Mon2.Opacity = enabled ? 1.0 : 0.5;
            }
        }

        private bool IsInWindowMode()
        {
            return m_IsInWindowMode;
        }
    }
}
