/*
 * Pushes the switcher's program/preview tally state to three consumers: local tallies on network
 * outputs, an NDI tally XML string queued for sending (with matching video source settings), and a
 * hardware tally XML sent to the input and output command channels. It also wires shortcuts when
 * the window initializes, shows the drive diagnostics window, hooks the M/E ghost buttons, and
 * tidies up when the title editor closes. The tally methods share the window's column lookups. The
 * hardware path depends on call order: SetHWTally first resets xeTally to zeros, then writes one
 * value per real source index through ProcessHWSources, and only then sends it. The two
 * settings-model updates run inside a ChangeBlock loop that repeats the whole pass until
 * ChangedAndSync accepts it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using FrameWork.Communication3.CLR;
using FrameWork.Win32Utilities;
using Framework.UI;
using Framework.UI.Video;
using Framework.Versions;
using Components.UI.Ext;
using Components.UI.LiveStory;
using Components.UI.Macros;
using Components.UI.Controls;
using Components.UI.Styles;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Switcher = Components.UI.Switcher;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.IsoMonitors;
using Components.UI.VideoControls;
using Components.UI.CG;
using Components.UI.WindowedControls;
using Components.UI.PTZ;
using Components.UI.AudioMixer;
using System.Collections.Generic;
using Components.UI.RemoteStreaming;
using System.Linq;
using Components.UI.Switcher.Interfaces;
using System.Collections.Concurrent;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Linq;
using Framework.Publishing;
using Framework.UI.Admin;
using Framework.UI.Video.Network.Input;
using Framework.UI.Video.Network.Output;
using Components.UI.Services.Entities;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using System.Xml.Serialization;
using System.Windows.Controls.Primitives;
using Framework.Licensing;
using System.Diagnostics.CodeAnalysis;
using System.Data;
using System.Windows.Controls.Ribbon;
using Framework.UI.Localization;
using Framework.UI.UnifiedDisplayManager;
using Modules.UI.Utilities.DriveDiagnostic.Controls;
using System.Windows.Documents;
using System.Windows.Interop;

namespace Modules.UI 
{
    /// <summary>
    /// Interaction logic for TCHDLive.xaml
    /// </summary>
    public partial class TCHDLive : Window, I_PreviewHandler, ITitleEditOwner, IMacroVarsDatalink,
                                        IShortcutProvider, ITCHDLiveService, IExtApp, ControlsHelper.IHasSwitcherHwnd
    {
        /// <summary>
        /// Copies the PGM/PVW bits of each active column onto the network output whose Id equals
        /// the column's DefaultName; columns or outputs with no match are skipped.
        /// </summary>
        private void SetupLocalTally(Dictionary<Switcher.eAllSwitcherSources, int> SourcesCurrentlyChanged, Dictionary<int, Switcher.SourceActive> ActiveColumnSources)
        {
            // Nothing is done unless AUX1 or AUX2 is among the sources that just changed.
            if ((SourcesCurrentlyChanged.ContainsKey(Switcher.eAllSwitcherSources.AUX2) == false)
                 && (SourcesCurrentlyChanged.ContainsKey(Switcher.eAllSwitcherSources.AUX1) == false)) return;

            var config = _TcModel.NetworkOutputConfiguration;
            if (config == null)
                return;

            // Each pass rewrites every flag from ActiveColumnSources, so a pass repeated because
            // ChangedAndSync returned false applies the same state again.
            using (var changeBlock = new RootViewModel.ChangeBlock(config))
            {
                do
                {
                    foreach (var kv in ActiveColumnSources)
                    {
                        var col = m_Columns.GetColumnByColumnIndex(kv.Key);
                        if (col == null)
                            continue;

                        // IP columns that carry a switcher input number are left out of this pass.
                        if (col.IsIPSource && col.SwitcherInputNumber != null)
                            continue;

                        var output = config.Outputs.FirstOrDefault(o => o.Id == col.DefaultName);
                        if (output == null)
                            continue;

                        // Each flag tests one bit on its own, so a value holding both the PGM and
                        // PVW bits sets both flags to true.
                        output.LocalTally.IsOnProgram = (kv.Value & SourceActive.PGM) == SourceActive.PGM;
                        output.LocalTally.IsOnPreview = (kv.Value & SourceActive.PVW) == SourceActive.PVW;
                    }
                } while (!config.Owner.ChangedAndSync(changeBlock));
            }
        }

        /// <summary>
        /// Maintains tallyXElement, one "column" element per active column, and keeps a
        /// VideoSources entry per column Id with matching tally flags. The XML string is queued
        /// only when this pass changed it, or when no tally has been queued yet.
        /// </summary>
        private void SetupNDITally(Dictionary<int, Switcher.SourceActive> ActiveColumnSources)
        {
            #region for NDI TALLY XML
            var activesources = ActiveColumnSources;

            using (var changeBlock = new RootViewModel.ChangeBlock(_TcModel.SettingsUi))
            {
                do
                {
                    // Holds a copy of the XML taken for comparison at the end of the pass, to tell
                    // whether this pass changed anything.
                    XElement referenceTallyXE = null;
                    if (tallyXElement == null)
                    {
                        // The tally element is built only once. Later passes just update the
                        // on_pgm/on_prev attributes of elements already present, matched by index.
                        tallyXElement = new XElement("tally");

                        ControlsHelper.ForEach(activesources,
                        kv =>
                        {
                            var Col = m_Columns.GetColumnByColumnIndex(kv.Key);

                            if (Col != null)
                            {
                                var PGM = ((kv.Value & SourceActive.PGM) == SourceActive.PGM) ? true : false;
                                var PVW = ((kv.Value & SourceActive.PVW) == SourceActive.PVW) ? true : false;

                                // The name is the lower-cased column Id and the index is the
                                // dictionary key. For example, key 2 for column "CAM3" on program
                                // only gives name="cam3" index="2" on_pgm="true" on_prev="false".
                                var tallyElement = new XElement("column",
                                    new XAttribute("name", Col.Id.ToLower()),
                                    new XAttribute("index", kv.Key),
                                    new XAttribute("on_pgm", PGM),
                                    new XAttribute("on_prev", PVW));

                                if (Col.IsIPSource)
                                {
                                    // ndi_id is written only for IP columns that have a switcher
                                    // input number.
                                    if (Col.SwitcherInputNumber != null)
                                    {
                                        tallyElement.Add(new XAttribute("ndi_id", Col.SwitcherInputNumber.Value));
                                    }
                                }

                                tallyXElement.Add(tallyElement);

                                if (String.IsNullOrEmpty(Col.Id) == false)
                                {
                                    // The check ignores case. When no entry matches, a default
                                    // item is appended to VideoSources and given the column's Id
                                    // and column index.
                                    if (_TcModel.SettingsUi.VideoSources.Select(ai => ai.DefaultName.ToLower()).Contains(Col.Id.ToLower()) == false)
                                    {
                                        _TcModel.SettingsUi.AddDefaultItemToList("VideoSources");

                                        _TcModel.SettingsUi.VideoSources.Last().DefaultName = Col.Id;
                                        _TcModel.SettingsUi.VideoSources.Last().SwitcherRowNumber = Col.ColumnIndex;
                                    }
                                }

                                // Matching ignores case, so Id "CAM1" finds the entry with
                                // DefaultName "cam1", including one appended just above.
                                var vidSource = _TcModel.SettingsUi.VideoSources.Where(vsource => vsource.DefaultName.ToLower().Equals(Col.Id.ToLower())).First();

                                vidSource.Tally.IsOnPreview = PVW;
                                vidSource.Tally.IsOnProgram = PGM;
                            }
                        });

                        // This copy is taken after the build, so the comparison below finds no
                        // difference on the first build. The send then relies on _process1stTally
                        // still being false.
                        referenceTallyXE = new XElement(tallyXElement);
                    }
                    else
                    {
                        // Snapshot taken before the attributes are updated, so the comparison
                        // below sees this pass's changes.
                        referenceTallyXE = new XElement(tallyXElement);

                        ControlsHelper.ForEach(activesources, kv =>
                        {
                            var Col = m_Columns.GetColumnByColumnIndex(kv.Key);

                            if (Col != null)
                            {
                                var PGM = ((kv.Value & SourceActive.PGM) == SourceActive.PGM) ? true : false;
                                var PVW = ((kv.Value & SourceActive.PVW) == SourceActive.PVW) ? true : false;

                                var xElements = tallyXElement.Elements();

                                // The key is compared as text with the index attribute, so key 3
                                // matches index="3"; an element without that attribute is treated
                                // as no match.
                                var theXElement = xElements.FirstOrDefault(xe => xe.Attribute("index")?.Value.Equals(kv.Key.ToString()) ?? false);
                                if (theXElement != null)
                                {
                                    theXElement.SetAttributeValue("on_pgm", PGM);
                                    theXElement.SetAttributeValue("on_prev", PVW);
                                }

                                if (String.IsNullOrEmpty(Col.Id) == false)
                                {
                                    if (_TcModel.SettingsUi.VideoSources.Select(ai => ai.DefaultName.ToLower()).Contains(Col.Id.ToLower()) == false)
                                    {
                                        _TcModel.SettingsUi.AddDefaultItemToList("VideoSources");

                                        _TcModel.SettingsUi.VideoSources.Last().DefaultName = Col.Id;
                                        _TcModel.SettingsUi.VideoSources.Last().SwitcherRowNumber = Col.ColumnIndex;
                                    }
                                }

                                var vidSource = _TcModel.SettingsUi.VideoSources.Where(vsource => vsource.DefaultName.ToLower().Equals(Col.Id.ToLower())).First();

                                vidSource.Tally.IsOnPreview = PVW;
                                vidSource.Tally.IsOnProgram = PGM;
                            }
                        });
                    }
                    // The comparison sorts by node name before comparing. _process1stTally
                    // guarantees the first tally is queued even when nothing differs.
                    if ((referenceTallyXE.XElementsEqual(tallyXElement, null, null, null, null, ControlsHelper.eCompareXML.SortByNodeName) == false) || (_process1stTally == false))
                    {
                        _process1stTally = true;

                        if (!_Disposed)
                        {
                            try
                            {
                                // The whole XML string is queued, not just the changed columns.
                                _TallyPageQueue.Add(tallyXElement.ToString());
                            }
                            catch (ObjectDisposedException)  // May be shutting down cleanly. Not important.
                            {
                            }
                        }
                    }
                } while (!_Disposed && !_TcModel.SettingsUi.Owner.ChangedAndSync(changeBlock));
            }
            #endregion for NDI TALLY XML
        }

        /// <summary>
        /// Sets the hardware tally from the active sources. Entries with neither the PGM nor the
        /// PVW bit become -1. Others keep their key, or are moved to the column index of the
        /// switcher source the notifier reports. Entries that share a target are grouped, and each
        /// target gets the strongest state in its group. The tally is then written to xeTally and
        /// to the external video inputs and sent.
        /// </summary>
        private void SetHWTally(Dictionary<int, Switcher.SourceActive> dictSources, ISourceNotifier IpSourceNotifier)
        {
            var activesources = dictSources;

            // Keeps only entries with the PGM or PVW bit set.
            var bitsFiltered = activesources.Where(kv => ((kv.Value & Switcher.SourceActive.PGM) == Switcher.SourceActive.PGM) ||
                                                         ((kv.Value & Switcher.SourceActive.PVW) == Switcher.SourceActive.PVW)).ToList();

            // One slot per dictionary entry in enumeration order, holding the real switcher index
            // or -1. Later steps use the slot position as the source index.
            var processed = new List<int>();

            // re-indexing sources if they are 10G bitmask(the tally index will reflect the actual source index on the switcher)
            foreach (var kv in activesources)
            {
                // Contains on KeyValuePair compares both key and value, so this picks out exactly
                // the filtered entries.
                if (!bitsFiltered.Contains(kv))
                {
                    // -1 marks an inactive entry but still takes a slot, so positions stay aligned
                    // with the enumeration.
                    processed.Add(-1);
                    continue;
                }
                var tallyIndex = kv.Key;
                if(IpSourceNotifier != null)
                {
                    // The reported source's name, with spaces removed and upper-cased, is matched
                    // to a column Id. For example, a source named "Cam 2" matches the column with
                    // Id "CAM2", and that column's ColumnIndex becomes the tally index.
                    var sourceOnSwth = IpSourceNotifier.GetSourceOnSwitcher(kv.Key)
                        ?? null;

                    if(sourceOnSwth != null)
                    {
                        var correctCol = m_ColumnList.FirstOrDefault(
                            Col => Col.Id.FastEquals(
                                sourceOnSwth.Name.Replace(" ", string.Empty).ToUpper()))
                                    ?? null;
                        if(correctCol != null)
                        {
                            tallyIndex = correctCol.ColumnIndex;
                        }                    
                    }
                }

                processed.Add(tallyIndex);
            }

            // Maps each set of slot positions that share one real index to the combined state of
            // that group.
            var displayedSources = ControlsHelper.CreateHashSetAsKeyDictionary<int, Switcher.SourceActive>();
            foreach (var hw in processed.Select((x, i) => new
            {
                Value = x,
                Index = i
            }))
            {
                // Collects every slot position whose real index equals this one.
                var matchingIndex = Enumerable.Range(0, processed.Count).Where(i => processed[i] == hw.Value).ToList();
                // A group is formed when an entry was moved or its index is shared, and -1 slots
                // are ignored. With processed = [-1, 4, -1, -1, 4], slot 1 starts the group {1,
                // 4}, and slot 4 yields the same positions.
                if ((hw.Value != hw.Index || matchingIndex.Count > 1) && hw.Value != -1)
                {
                    var hash = new HashSet<int>();

                    var src = Switcher.SourceActive.None;

                    matchingIndex.ForEach(x =>
                    {
                        var activeSrc = activesources[x];
                        // Enum values are compared by number, so the group keeps the highest
                        // SourceActive value among its members.
                        if (activeSrc > src)
                            src = activeSrc;

                        hash.Add(x);
                    });

                    // A group is added only when the dictionary does not already report that key.
                    if (hash.Count != 0 && !displayedSources.ContainsKey(hash))
                        displayedSources.Add(hash, src);
                }
            }

            var processedHW = new List<int>();

            // Every tally value is cleared first, so any index not set below is sent as 0.
            SetInOutTallyToDefaults();

            foreach (var hwInput in processed.Select((x, i) => new
            {
                RealIndex = x,
                Index = i
            }))
            {
                // A slot counts as single when it sits at its own index and no other slot shares
                // that index. For example, [0, -1, 2] makes slots 0 and 2 single.
                var isSingleSource = ((hwInput.Index == hwInput.RealIndex) &&
                    processed.Count(value => value == hwInput.RealIndex) == 1) ? true : false;
                var realIndex = (isSingleSource) ? hwInput.Index : hwInput.RealIndex;

                // Real indices of grouped slots are recorded in processedHW, so each group is
                // handled once; -1 slots are skipped.
                if (!processedHW.Contains(realIndex) && realIndex != -1)
                {
                    ExternalSourceModel extSrcModel;
                    var srcSuccess = RetrieveHWExtScrModel(hwInput.Index, out extSrcModel);
                    // For a grouped slot, the tally on the input at the slot's own position is
                    // cleared before the real index gets its state.
                    if (!isSingleSource && srcSuccess)
                    {
                        var currVdoInput = extSrcModel.CurrentVideoInput as Framework.UI.Video.External.VideoInput;
                        if (currVdoInput != null)
                        {
                            currVdoInput.TallyProgram = false;
                            currVdoInput.TallyPreview = false;
                        }

                        processedHW.Add(realIndex);
                    }

                    var srcActive = Switcher.SourceActive.None;
                    if (isSingleSource)
                    {
                        // A single source reads its own state straight from the dictionary, by
                        // position.
                        srcActive = activesources[realIndex];
                    }
                    else
                    {
                        // A grouped source takes the state of the group that contains its real
                        // index. If there is none, it stays None.
                        var fltSrcDis = displayedSources.FirstOrDefault(srcDis => srcDis.Key.Contains(realIndex));
                        if (ControlsHelper.IsKeyValuePairNotDefault(fltSrcDis))
                            srcActive = fltSrcDis.Value;
                    }

                    // Writes the mapped tally value into xeTally at the real index.
                    this.ProcessHWSources(realIndex, srcActive);

                    // Looks up the model at the real index and mirrors the same state onto its
                    // video input's tally flags.
                    srcSuccess = RetrieveHWExtScrModel(realIndex, out extSrcModel);
                    if (srcSuccess)
                    {
                        var vdoInput = extSrcModel.CurrentVideoInput as Framework.UI.Video.External.VideoInput;
                        if (vdoInput != null)
                        {
                            if (srcActive == Switcher.SourceActive.PGM_PVW)
                            {
                                vdoInput.TallyProgram = true;
                                vdoInput.TallyPreview = true;
                            }
                            else if (srcActive == Switcher.SourceActive.PGM)
                            {
                                vdoInput.TallyProgram = true;
                                vdoInput.TallyPreview = false;
                            }
                            else if (srcActive == Switcher.SourceActive.PVW)
                            {
                                vdoInput.TallyProgram = false;
                                vdoInput.TallyPreview = true;
                            }
                            else
                            {
                                vdoInput.TallyProgram = false;
                                vdoInput.TallyPreview = false;
                            }
                        }
                    }
                }
            }

            // Sent once, after every index has been set.
            this.SendInputOutputTally();
        }

        /// <summary>
        /// Maps the source state to a tally value: PGM_PVW gives 3, PGM gives 1, PVW gives 2, and
        /// anything else gives 0.
        /// </summary>
        private void ProcessHWSources(int TheRealIndex, Switcher.SourceActive srcActive)
        {
            if (srcActive == Switcher.SourceActive.PGM_PVW)
            {
                this.SetInOutTally(TheRealIndex, 3);
            }
            else if (srcActive == Switcher.SourceActive.PGM)
            {
                this.SetInOutTally(TheRealIndex, 1);
            }
            else if (srcActive == Switcher.SourceActive.PVW)
            {
                this.SetInOutTally(TheRealIndex, 2);
            }
            else
            {
                this.SetInOutTally(TheRealIndex, 0);
            }
        }

        /// <summary>
        /// The same xeTally XML goes to the hd_input and hd_output command targets. Each message
        /// wrapper is disposed by its using block.
        /// </summary>
        private void SendInputOutputTally()
        {
            using (var communicationXML = new FrameWork.Communication3.CLR.Xml(xeTally.ToString()))
            {
                communicationXML.Send("hd_input:command");
            }

            using (var communicationXML = new FrameWork.Communication3.CLR.Xml(xeTally.ToString()))
            {
                communicationXML.Send("hd_output:command");
            }
        }

        /// <summary>
        /// Sets every attribute of every child element to 0, not just "color". It does nothing when
        /// xeTally is null or has no children.
        /// </summary>
        private void SetInOutTallyToDefaults()
        {
            if (xeTally != null && xeTally.HasElements == true)
                xeTally.Elements().SelectMany(src => src.Attributes()).ToList().ForEach(tallyrow => tallyrow.SetValue(0));
        }

        /// <summary>
        /// The color attributes are taken in document order, and tallyIndex picks the nth one. For
        /// example, index 2 with 4 color attributes sets the third, and an index of 4 or more is
        /// ignored.
        /// </summary>
        private void SetInOutTally(int tallyIndex, int tallyValue)
        {
            if (xeTally != null && xeTally.HasElements == true)
                if (tallyIndex < xeTally.Elements().Attributes("color").Count())
                    xeTally.Elements().Attributes("color").ElementAt(tallyIndex).SetValue(tallyValue);
        }

        /// <summary>
        /// Looks in m_HW_ExternalInputModel by key first. If that fails, it falls back to the
        /// controller list by position, accepting only an ExternalInputModel. On failure it returns
        /// false with a null model.
        /// </summary>
        private bool RetrieveHWExtScrModel(int HWInputIndex, out ExternalSourceModel extSrcModel)
        {
            extSrcModel = null;

            var success = false;
            if (m_HW_ExternalInputModel != null)
                success = m_HW_ExternalInputModel.TryGetValue(HWInputIndex, out extSrcModel);
            if(!success)
                if (m_ExtInputVideoSourceControllerList != null)
                    if (HWInputIndex < this.m_ExtInputVideoSourceControllerList.Count)
                    {
                        var extInput = m_ExtInputVideoSourceControllerList[HWInputIndex].CurrentExternalSource as ExternalInputModel;
                        if (extInput != null)
                        {
                            extSrcModel = extInput;
                            success = true;
                        }
                    }
            return success;
        }

        /// <summary>
        /// When the title editor closes, its handlers are detached and the reference is cleared.
        /// This undoes SuppressAutoScroll on every DDR, forces a garbage collection, and gives
        /// keyboard focus back to the main window. The TitleEditWindow cleanup is skipped when
        /// _isHLC100 is set.
        /// </summary>
        private void TheTitleEditWindowClosed(object sender, EventArgs e)
        {
            if (m_TitleEditor != null)
            {
                if (!_isHLC100)
                {
                    TitleEditWindow titleEditWindow = m_TitleEditor as TitleEditWindow;
                    if (titleEditWindow != null)
                    {
                        titleEditWindow.CloseTitleEdit();
                        titleEditWindow.RequestClose -= RequestClose;
                    }
                }
                m_TitleEditor.Closed -= TheTitleEditWindowClosed;
                m_TitleEditor = null;

                foreach (var ddr in m_LowerTabPane.DdrList.Select(x => x.Ddr))
                {
                    ddr.SuppressAutoScroll = false;
                }

                GC.Collect();
            }

            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                Keyboard.Focus(Application.Current.MainWindow);
                Application.Current.MainWindow.Activate();
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            var shortcuts = Shortcuts.GetShortcuts();

            // A dynamic shortcut is added before a handler is attached to it.
            shortcuts.AddDynamicShortcut("open_diagnostics_panel");

            shortcuts.AttachToShortcut("me_pane_show", OnMEPaneShortcutTriggered);
            shortcuts.AttachToShortcut("me_pane_toggle", OnMEPaneShortcutTriggered);

            shortcuts.AttachToShortcut("show_preview_config", OnToggleInputConfig);
            shortcuts.AttachToShortcut("toggle_input_config", OnToggleInputConfig);
            shortcuts.AttachToShortcut("open_diagnostics_panel", OnDriveSpeedOpenDiagnosticsPanel);

            shortcuts.AttachToShortcut("show_ui", OnHideUiShortcutTriggered);
            shortcuts.AttachToShortcut("show_ui_toggle", OnHideUiShortcutTriggered);

            shortcuts.AttachToShortcut("surface_connected", OnSurfaceConnected);
            shortcuts.AttachToShortcut("surface_disconnected", OnSurfaceDisconnected);
            shortcuts.AttachToShortcut("display_version", OnDisplayVersion);
            shortcuts.AttachToShortcut(MePreviewManager.ME_PREVIEW_SHORTCUT, OnMEIndexChanged);
            shortcuts.AttachToShortcut("skype_tally_onair_toggle", OnToggleTallyWatermark);

            // A macro's external message: "ext" and "gpi" go to their servers, "netN" to the
            // network input numbered N, "netpvw" to the network inputs on preview.
            shortcuts.AttachToShortcut("ext", ProcessExtShortcut);
            shortcuts.AttachToShortcut("gpi", ProcessExtShortcut);
            // The net names are one-based, so a switcher input number of 0 gives "net1". "netpvw"
            // is always added, even with no IP columns.
            foreach (string netShortcut in m_ColumnList.Where(col => col.IsIPSource && col.SwitcherInputNumber.HasValue)
                         .Select(col => "net" + (col.SwitcherInputNumber.Value + 1)).Append("netpvw"))
            {
                shortcuts.AddDynamicShortcut(netShortcut);
                shortcuts.AttachToShortcut(netShortcut, ProcessExtShortcut);
            }

            // The diagnostics window is created only once and reused on later shortcut triggers.
            if (DiagnosticWindow == null)
            {
                DiagnosticWindow = new DriveSpeedResultsWindow();
            }
        }

        /// <summary>
        /// Hides the input config panel, then shows and activates the diagnostics window if it is
        /// not already visible. The window is centered on the primary display only the first time
        /// it is shown.
        /// </summary>
        private void OnDriveSpeedOpenDiagnosticsPanel(object sender, ShortcutEventArgs args)
        {
            if (InputConfigPanel.IsVisible)
                InputConfigPanel.Hide();

            if (DiagnosticWindow != null && DiagnosticWindow.Visibility != Visibility.Visible)
            {
                if (DiagnosticWindow.Owner == null)               
                {
                    // The owner is set only while the window has no Owner and the previews window
                    // handle is non-zero.
                    var hwndPrv = (nint) _TcModel.DisplaySettings.SwitcherWindows.HwndPreviews;

                    if (hwndPrv != IntPtr.Zero)
                    {
                        // Reflection writes the previews handle into Window's non-public
                        // _ownerHandle field on the diagnostics window.
                        typeof(Window).InvokeMember("_ownerHandle",
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.SetField,
                        null, DiagnosticWindow, new object[] { hwndPrv });
                    }
                }

                DiagnosticWindow.Show();
                DiagnosticWindow.Activate();

                if (DiagnosticWindow.FirstRun)
                {
                    DiagnosticWindow.FirstRun = false;
                    DisplayManager.CenterWindowOnPrimaryDisplay(DiagnosticWindow);
                }
            }
        }

        /// <summary>
        /// Hooks up the ghost buttons in the M/E expander template, and does nothing unless at
        /// least one VTR column exists. For each of eight slots, "MeNGhostButton" finds its column
        /// through the button's Tag. Slots below the VTR count get a click that opens the
        /// "show_vN_tab" tab and a bound caption; other slots are collapsed.
        /// </summary>
        private void AttachMeGhostButtons()
        {
            if (!m_Columns.Where(col => col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.VTR).Any())
            {
                return;
            }
            for (int i = 0; i < 8; i++)
            {
                if (ME_Pane_Expander_Button.Template.FindName("Me" + (i + 1).ToString() + "GhostButton", ME_Pane_Expander_Button) is OnyxButton)
                {
                    OnyxButton meViewerGhostButton = ME_Pane_Expander_Button.Template.FindName("Me" + (i + 1).ToString() + "GhostButton", ME_Pane_Expander_Button) as OnyxButton;

                    Column col = m_Columns.GetColumnByName((string)meViewerGhostButton.Tag);

                    if (meViewerGhostButton != null && col != null)
                    {
                        // The slot is used only when its position is below the number of VTR
                        // columns in the shared column list.
                        if (i < Switcher.Switcher.TheColumnList.CountOfType(ColumnType.VTR))
                        {
                            // The name is one-based: slot 0 triggers "show_v1_tab".
                            string scutName = "show_v" + (i + 1).ToString() + "_tab";
                            meViewerGhostButton.Click += (sender, args) =>
                            {
                                Shortcuts.GetShortcuts().TriggerShortcut(scutName);
                                // "me_pane_show" is queued at Background priority, so it runs
                                // after the tab shortcut and the current input processing finish.
                                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Shortcuts.GetShortcuts().TriggerShortcut("me_pane_show", true)));
                                args.Handled = true;
                            };

                            METabHeaderBinding(col, meViewerGhostButton);
                        }
                        else
                            meViewerGhostButton.Visibility = Visibility.Collapsed;
                    }
                    else
                        meViewerGhostButton.Visibility = Visibility.Collapsed;


                    // Now For out1 tab, because slot for VideoViewer
                    OnyxButton out1VTailyGhostButton = ME_Pane_Expander_Button.Template.FindName("OutGroup1GhostButton", ME_Pane_Expander_Button) as OnyxButton;
                    if (out1VTailyGhostButton != null)
                    {
                        out1VTailyGhostButton.Click += (sender, args) =>
                        {
                            Shortcuts.GetShortcuts().TriggerShortcut("show_out1_tab");
                            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Shortcuts.GetShortcuts().TriggerShortcut("me_pane_show", true)));
                        };
                    }

                    // Now For out2 tab, because slot for VideoViewer
                    OnyxButton out2VTailyGhostButton = ME_Pane_Expander_Button.Template.FindName("OutGroup2GhostButton", ME_Pane_Expander_Button) as OnyxButton;
                    if (out2VTailyGhostButton != null)
                    {
                        out2VTailyGhostButton.Click += (sender, args) =>
                        {
                            Shortcuts.GetShortcuts().TriggerShortcut("show_out2_tab");
                            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Shortcuts.GetShortcuts().TriggerShortcut("me_pane_show", true)));
                        };
                    }
                }
            }

            // The previz ghost button is wired only when ShowPrevizTab is set; otherwise it is
            // collapsed.
            if (Versioning.ShowPrevizTab)
            {
                OnyxButton previzGhostButton = ME_Pane_Expander_Button.Template.FindName("PrevizGhostButton", ME_Pane_Expander_Button) as OnyxButton;

                if (previzGhostButton != null)
                {
                    previzGhostButton.Click += (sender, args) =>
                    {
                        Shortcuts.GetShortcuts().TriggerShortcut("show_previz_tab");
                        Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Shortcuts.GetShortcuts().TriggerShortcut("me_pane_show", true)));
                    };
                }
            } else
            {
                OnyxButton previzGhostButton = ME_Pane_Expander_Button.Template.FindName("PrevizGhostButton", ME_Pane_Expander_Button) as OnyxButton;

                if (previzGhostButton!= null)
                {
                    previzGhostButton.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Binds the button's content one-way to the column's CustomLongName through the column
        /// list's indexer. For example, Id "V1" gives the path "[V1].CustomLongName", so renaming
        /// the column updates the caption.
        /// </summary>
        private void METabHeaderBinding(Column col, OnyxButton VITab)
        {
            if (col != null && VITab != null)
            {
                Binding theBinding = new Binding("[" + col.Id + "].CustomLongName")
                {
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Mode = BindingMode.OneWay,
                    Source = Switcher.Switcher.TheColumnList
                };
                VITab.SetBinding(ContentProperty, theBinding);
            }
        }
    }
}
