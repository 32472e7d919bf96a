/*
 * Lets a switcher pane change which ME view model it shows, track DSK positioning, schedule preset
 * saves and run the composition bin window. SetupMETab unhooks the old model's events, delegates
 * and shortcuts, connects the chosen model and reloads its session XML. DSK positioning handlers
 * raise a layer's priority while it is being positioned and restore it on close. Both use
 * SwitcherOutXmlMsg brackets (IgnMinXml/StartMinXml, BeginChanges/FinishChanges) to group their
 * output. Saves are debounced through m_DeferSaveToPresetAction, and StartedSaveOnVirtualIndex
 * marks one as pending. The bin window shares _comp450CSIndex, m_CompItemPrevNextDirection and the
 * _CloseCompBinWindow timer across its shortcut, timer and selection handlers.
 */
#nullable enable
 using System;
 using System.Collections.Generic;
 using System.Linq;
 using System.Windows;
 using System.Windows.Media;
 using System.Windows.Controls;
 using System.Windows.Input;
 using System.Xml.Linq;
 using System.Threading.Tasks;
 using Components.UI.Controls;
 using Components.UI.Config;
 using Components.UI.FileBrowsers;
 using Components.UI.LiveSetControls;
 using Components.UI.Services.Views;
 using Components.UI.Shortcuts;
 using Components.UI.Switcher.Interfaces;
 using Components.UI.Switcher.Interfaces.Constants;
 using Components.UI.Switcher.Interfaces.Views;
 using Components.UI.Switcher.Models;
 using Components.UI.VideoControls;
 using Framework.UI;
 using Framework.UI.Localization;
 using Components.UI.Styles;
 using System.ComponentModel;
 using Components.UI.VideoControls.PresetDock;
 using QColumn = Components.UI.Switcher.Column;

               


namespace Components.UI.Switcher
{
    public sealed partial class SwitcherPaneView : BaseSwitcherPaneView, ISwitcherView, ISwitcherPaneShortCuts, IVirtualInput, ISwticherViewPane
    {
        /// <summary>
        /// Rebinds the pane to the view model at iMEIndex. Once all presets have loaded, it first
        /// detaches everything hooked to the current model so that model cannot call back into this
        /// view. It then picks the new model, renames non-main panes, connects the model, loads its
        /// session and, when the pane maps to the PREVIZ column, points MEFollow at the virtual
        /// input.
        /// </summary>
        private void SetupMETab(int iMEIndex)
        {
            // Min-XML output is suspended while the pane rebinds and resumed at the end under the
            // same bFinishedLoading check, so the pair stays matched.
            if (Switcher.bFinishedLoading)
                SwitcherOutXmlMsg.IgnMinXml();
            // An index equal to the count is accepted on purpose, because the next step maps it to
            // the PREVIZ model. For example, with 3 models index 3 selects PREVIZ and index 4
            // skips the whole rebind.
            if (Switcher.ListOfTheSwitcherViewModels.Count() > 0 && iMEIndex <= Switcher.ListOfTheSwitcherViewModels.Count())
            {
                // While presets are still loading this teardown is skipped and the new model is
                // connected directly.
                if (Switcher.bLoadedAllSwitcherPreset)
                {
                    //After this is done, the Preset Dock belongs to the new model and it will blow up
                    //when this saves, so remove the old event handler
                    this.ViewModel.TheSwitcherPaneData.CompActStatus = CompositionEventArgs.CompositionAction.None;
                    // Both the pane data copy and the Composition copy of the snapshot delegates
                    // are cleared, so neither keeps a snapshot that BinNotPopup_Loaded built from
                    // the old model.
                    this.ViewModel.TheSwitcherPaneData.SaveCurrentPresetStateWithNames = this.ViewModel.Composition.SaveCurrentPresetStateWithNames = null;
                    this.ViewModel.TheSwitcherPaneData.SaveCurrentPresetState = this.ViewModel.Composition.SaveCurrentPresetState = null;

                    this.ViewModel.MemPresetDockModel.MemPresetLoadRequest -= OnMemPresetLoad;
                    this.ViewModel.MemPresetDockModel.MemPresetRequestDefault -= OnMemPresetDefault;

                    // The Composition events have to be unhooked before Composition is set to
                    // null, because the -= lines dereference it.
                    m_ViewModel.TheSwitcherPaneData.Composition.CompBinItemUpdateRequestChanged -= CompBinItemUpdateRequestChanged;
                    m_ViewModel.TheSwitcherPaneData.Composition.OpenCompBinChanged -= OpenCompBin;
                    m_ViewModel.TheSwitcherPaneData.Composition.CloseCompBinChanged -= CloseCompBin;
                    m_ViewModel.TheSwitcherPaneData.Composition = null;

                    // These shortcut names are built from the current model's switcher name, so
                    // they have to be removed while that model is still bound.
                    m_ShortCuts.RemoveFromShortcut(m_ViewModel.TheSwitcherPaneData.SwitcherName.ToString() + "_comp_preset_focus_select", OnShortCutCompPresetFocusSelect);
                    m_ShortCuts.RemoveFromShortcut(m_ViewModel.TheSwitcherPaneData.SwitcherName.ToString() + "_comp_preset_select", OnShortCutCompPresetSelect);

                    // The background live set and toggle control exist only on non-simple panes;
                    // BackgroundLiveSet returns null when IsSimple is true.
                    if (!IsSimple)
                    {
                        BackgroundLiveSet.Model.InfoChanged -= LiveSet_InfoChanged;
                        LiveSet_BKGD_Toggle_Control.Model.ModeChanged -= ModeChanged;
                    }
                    m_ViewModel.ForcePresetSaveChanged -= ViewModelForcePresetSaveChanged;
                    m_ViewModel.NotifyViewToSave -= ViewModelNotifyToSave;
                    m_ViewModel.UnLoadPreset -= ViewModelUnLoadPreset;
                    // State-change handlers were registered under the switcher name and under
                    // three prefix-based names, and each registration is removed separately.
                    m_ShortCuts.RemoveFromStateChange(m_ViewModel.SwitcherName.ToString() + "_delegate", OnShortcutStateChanged);
                    m_ShortCuts.RemoveFromStateChange(m_ViewModel.ShortcutPrefix + "_delegate", OnShortcutStateChanged);
                    m_ShortCuts.RemoveFromStateChange(m_ViewModel.ShortcutPrefix + "_auto", OnShortcutStateChanged);
                    m_ShortCuts.RemoveFromStateChange(m_ViewModel.ShortcutPrefix + "_reversed_auto", OnShortcutStateChanged);
                    //Turn off color group
                    UnSubscribeToBKGDEvents();
                    FXViewClearShortCutsMacroLogging();
                    DsksEventUnSubsribeSetup();
                    m_ViewModel.TheSwitcherPaneData.SaveUIExtraInfo = null;
                    m_ViewModel.TheSwitcherPaneData.IncSimInpData.SimulatedInputDataChanged -= IncSimInpData_SimulatedInputDataChanged;
                    m_ViewModel.TheSwitcherPaneData.OutSimInpData.SimulatedInputDataChanged -= OutSimInpData_SimulatedInputDataChanged;
                    // The look-ahead parent links are cleared before the LookAheadPreview objects
                    // are dropped, because they can no longer be reached once set to null.
                    m_ViewModel.TheSwitcherPaneData.OutSimInpData.LookAheadPreview.LookAheadMAMEPreviewParent = null;
                    m_ViewModel.TheSwitcherPaneData.IncSimInpData.LookAheadPreview.LookAheadMAMEPreviewParent = null;
                    m_ViewModel.TheSwitcherPaneData.OutSimInpData.LookAheadPreview = null;
                    m_ViewModel.TheSwitcherPaneData.IncSimInpData.LookAheadPreview = null;
                }
                // An index inside the list selects that model. An index equal to the count, which
                // the check above still allows, selects the PREVIZ model.
                var switVM = iMEIndex < Switcher.ListOfTheSwitcherViewModels.Count ? Switcher.ListOfTheSwitcherViewModels[iMEIndex] : Switcher.PREVIZSwitcherVIewModel;
                // Non-main panes take their identity from the new model. PreViz uses its switcher
                // name. Other panes use the virtual input index, so index 2 gives the Name
                // "V2SwitcherPane" and the shortcut prefix and view-state name "v2".
                if (!IsMain)
                {
                    Name = switVM.SwitcherPaneType == eSwitcherPaneType.PreViz ? switVM.SwitcherName.ToString().UppercaseFirstChar() : $"V{switVM.VirtualInputIndex.ToString()}SwitcherPane";
                    ShortcutsManager.SetPrefix(this, switVM.SwitcherPaneType == eSwitcherPaneType.PreViz ? switVM.SwitcherName.ToString() : $"v{switVM.VirtualInputIndex.ToString()}");
                    ViewStateManager.SetName(this, switVM.SwitcherPaneType == eSwitcherPaneType.PreViz ? switVM.SwitcherName.ToString() : $"v{switVM.VirtualInputIndex.ToString()}");
                    VirtualInputIndex = switVM.VirtualInputIndex;
                }
                // LoadSession reads through m_ViewModel, so it has to run after the view is
                // connected to the new model.
                ConnectViewToViewModel(switVM);

                LoadSession();


                var switcherPaneName = m_ViewModel.SwitcherName.ToString();
                // The condition needs two things. First, either a VirtualInput column whose module
                // id is "v" plus SwitInpNum, or any column at the simulated input index. Second,
                // the column for that simulated input number must have the Id "PREVIZ".
                if (((m_ColumnList.GetColumnByInternalSwitcherModuleId($"{"v"}{SwitInpNum}") is QColumn col
                && col.Type == ColumnType.VirtualInput) || m_ColumnList.GetColumnByColumnIndex(m_ViewModel.TheSwitcherPaneData.iSimulatedInputNumber) is QColumn cl)
                    && m_ColumnList.GetColumnBySwitcherInputNumber(m_ViewModel.TheSwitcherPaneData.iSimulatedInputNumber, SwitcherType.Simulated) is QColumn qc && qc.Id.Equals("PREVIZ"))
                {
                    m_ViewModel.TheSwitcherPaneData.MEFollow.SourceASource = $"{"v"}{SwitInpNum}";
                    m_ViewModel.TheSwitcherPaneData.MEFollow.BCKDEffect = string.Empty;
                    m_ViewModel.TheSwitcherPaneData.MEFollow.BCKDDefaultEffect = "fade"; // Gotta go somewhere


                }

                // The live set handler is called directly with a null sender so the background UI
                // is refreshed from the newly bound model.
                LiveSet_InfoChanged(null, EventArgs.Empty);
            }
            // The flag is set on the first call and never cleared here.
            if (!Switcher.bMETabOpenedFirstTime)
                Switcher.bMETabOpenedFirstTime = true;
            if (Switcher.bFinishedLoading)
                SwitcherOutXmlMsg.StartMinXml();
        }
        /// <summary>
        /// The sender must be a DskModel, or the cast throws. Work happens only when the incoming
        /// T-bar for this DSK is at 0. It records ForcedDSKIndex, sets up the look-ahead key and
        /// lifts the layer to MAX_ZINDEX in the PREVIEW data (main pane) or ME_PREVIEW data (other
        /// panes), so the layer is drawn on top while it is being positioned.
        /// </summary>
        private void DSK_PositioningOpened(object sender, EventArgs e)
        {
            DskModel dskm = (DskModel)sender;
            var DskPrefix = dskm.LayerPrefix.ToString();
            var DSKNum = dskm.LayerIndex;
            //Check if the DSK popped up simulated input sources is shown on Output/Preview box
            if (m_ViewModel.TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(DSKNum) == 0) //only for OnAir DSK, otherwise look ahead DSK will freeze
            { //Sets simulatedinput LookAheadPreview for on 4 of 5 DSKs, DSK index 1 will be set for opened on T-Bar mouseUp
                m_ViewModel.ForcedDSKIndex = DSKNum;
                SwitcherOutXmlMsg.BeginChanges();
                m_ViewModel.TheSwitcherPaneData.OutSimInpData.SetupLookAheadPreview4DskKey(DskPrefix, DSKNum, true);
                var simDataForDsk = (IsMain) ? Switcher.AllSimulatedInputData[eSimInpDataType.PREVIEW] : Switcher.AllSimulatedInputData[eSimInpDataType.ME_PREVIEW];
                simDataForDsk.SetDskLayerPriorityByIndex(DSKNum, PositioningHandler.MAX_ZINDEX);
                SwitcherOutXmlMsg.FinishChanges();
            }
        }
        /// <summary>
        /// The layer priority is restored from the DSK's own positioning ZIndex. If the DSK is one
        /// of the selected delegates, the look-ahead stays as it is. Otherwise the look-ahead key
        /// is torn down, ForcedDSKIndex tells it whether the open handler forced it, and
        /// ForcedDSKIndex is then reset to -1.
        /// </summary>
        private void DSK_PositioningClosed(object sender, EventArgs e)
        {
            DskModel dskm = (DskModel)sender;
            string DSKsDelegate = m_ViewModel.GetPipedSelectedDelegates();
            var DskPrefix = dskm.LayerPrefix.ToString();
            var DSKNum = dskm.LayerIndex;
            SwitcherOutXmlMsg.BeginChanges();
            var simDataForDsk = (IsMain) ? Switcher.AllSimulatedInputData[eSimInpDataType.PREVIEW] : Switcher.AllSimulatedInputData[eSimInpDataType.ME_PREVIEW];
            simDataForDsk.SetDskLayerPriorityByIndex(DSKNum, dskm.Positioning.ZIndex);
            // Contains is a substring test on the pipe-joined delegate string. FinishChanges is
            // called on this early path too, so BeginChanges stays matched.
            if (DSKsDelegate.Contains(DskPrefix))
            {
                SwitcherOutXmlMsg.FinishChanges();
                return;
            }
            var DSKDelegate = Components.UI.Shortcuts.Shortcuts.GetShortcuts().GetState(SwitcherName + "_delegate");
            m_ViewModel.TheSwitcherPaneData.OutSimInpData.SetupLookAheadPreview4DskKey(DskPrefix, DSKNum, false, m_ViewModel.ForcedDSKIndex != -1 ? true : false);
            SwitcherOutXmlMsg.FinishChanges();
            m_ViewModel.ForcedDSKIndex = -1;
        }

        #region INameInput
        public string RowNamedInputSuffix { get; set; } = "_named_input";
        #endregion

        #region IRowActiveInput

        public string RowInputSuffix { get; set; } = "_active_input";

        #endregion

        #region RowAlias
        /// <summary>
        /// Each read builds a new list of the four row controls in row order 1 to 4, so the loops
        /// below that index it inside their body create a fresh list on every pass.
        /// </summary>
        public List<RowOptions_Control> AllRowOptions { get { return new()
        { _rowOptions1, _rowOptions2, _rowOptions3, _rowOptions4}; } }
        /// <summary>
        /// These are attached-property accessors for the per-row foreground brushes A to D. The
        /// getters cast to Brush, so a stored value of another type throws InvalidCastException.
        /// DebuggerStepThrough stops the debugger from stepping into them.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public static Brush GetRowAForeground(DependencyObject obj)
        {
            return (Brush)obj.GetValue(RowAForegroundProperty);
        }
        [System.Diagnostics.DebuggerStepThrough]
        public static void SetRowAForeground(DependencyObject obj, Brush value)
        {
            obj.SetValue(RowAForegroundProperty, value);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static Brush GetRowBForeground(DependencyObject obj)
        {
            return (Brush)obj.GetValue(RowBForegroundProperty);
        }
        [System.Diagnostics.DebuggerStepThrough]
        public static void SetRowBForeground(DependencyObject obj, Brush value)
        {
            obj.SetValue(RowBForegroundProperty, value);
        }
        [System.Diagnostics.DebuggerStepThrough]
        public static Brush GetRowCForeground(DependencyObject obj)
        {
            return (Brush)obj.GetValue(RowCForegroundProperty);
        }
        [System.Diagnostics.DebuggerStepThrough]
        public static void SetRowCForeground(DependencyObject obj, Brush value)
        {
            obj.SetValue(RowCForegroundProperty, value);
        }
        [System.Diagnostics.DebuggerStepThrough]
        public static Brush GetRowDForeground(DependencyObject obj)
        {
            return (Brush)obj.GetValue(RowDForegroundProperty);
        }
        [System.Diagnostics.DebuggerStepThrough]
        public static void SetRowDForeground(DependencyObject obj, Brush value)
        {
            obj.SetValue(RowDForegroundProperty, value);
        }
        #endregion
        #region ISwitcherPaneShortcuts
        public string ShortcutPrefix => m_ViewModel.ShortcutPrefix;
        #endregion
        #region ISwitcherView implementation
        /// <summary>
        /// Returns null on simple panes, which have no background toggle control.
        /// </summary>
        public LiveSet_Control BackgroundLiveSet => IsSimple ? null : LiveSet_BKGD_Toggle_Control.LiveSet;
        /// <summary>
        /// The first DSK in the pane data is treated as the background. First() throws if the
        /// collection is empty.
        /// </summary>
        public IDsk BackgroundDsk => m_ViewModel.TheSwitcherPaneData.DSKs.First();
        public IDsk[] AllDsks => m_ViewModel.TheSwitcherPaneData.DSKs.ToArray();
        /// <summary>
        /// Overlays are every DSK except the first one, which BackgroundDsk returns.
        /// </summary>
        public IDsk[] OverlayDsks => m_ViewModel.TheSwitcherPaneData.DSKs.Skip(1).ToArray();
        public IFTB FTB => ftb_Control;
        public IDsk GetDskByIndex(int layerIndex)
        {
            throw new NotImplementedException();
        }
        public XElement GetXML(int SimInpNum) { throw new NotImplementedException(); }
        public bool bSwitcherPanelFinishedLoading { get; set; }
        public void SetTBar(bool holdAtBottom, params KeyValuePair<string, double>[] plist)
        {
            throw new NotImplementedException(
                 "This method will eventually be removed and handled on the ViewModel side");
        }
        /// <summary>
        /// Schedules a save only when loading has finished and nothing is in progress that could
        /// capture a partial state: no ME tab change, drag, preset load, mode change or PreViz
        /// transfer. The deferred action runs after 3000 ms. Recording the virtual input index
        /// marks the save as pending, and -1 means none is pending.
        /// </summary>
        internal void DeferSaveToPreset() //Save timer to start only when loaded (for example, when Comp started but aborted, the Composition model clears some data which triggers save with empty data) 
        {
            if (Switcher.bLoadedAllSwitcherPreset && Switcher.bFinishedLoading && m_DeferSaveToPresetAction != null && !_ignoreSaveToPreset && !SwitcherViewModel.IsMETabIndexChanging && !m_ViewModel.TheSwitcherPaneData.bDragModeEnabled &&
                !m_ViewModel.TheSwitcherPaneData.IsLoadingPreset && !m_ViewModel.TheSwitcherPaneData.IsModeChanging && !m_ViewModel.IsPreparingToSendPreViz && !m_ViewModel.IsSendingToPreViz && !m_ViewModel.IsTakingFromPreViz)
            {
                m_DeferSaveToPresetAction?.Defer(TimeSpan.FromMilliseconds(3000));
                m_ViewModel.TheSwitcherPaneData.StartedSaveOnVirtualIndex = m_ViewModel.VirtualInputIndex;
            }
        }
        private void ViewModelNotifyToSave(object? sender, EventArgs e)
        {
            DeferSaveToPreset();
        }

        /// <summary>
        /// True while a deferred save started by DeferSaveToPreset has not yet been forced through
        /// ForcePresetSaveIfPending.
        /// </summary>
        public bool IsCurrentlySavingPreset()
        {
            return m_ViewModel.TheSwitcherPaneData.StartedSaveOnVirtualIndex != -1;
        }

    /// <summary>
    /// Dock animation is suppressed while the comp bin window holds special keyboard focus.
    /// Otherwise the dock animates only while the pointer is over the slide-out, and any other
    /// position clears the animation.
    /// </summary>
    public void VIMouseMove(object sender, MouseEventArgs e)
    {
        if (CompBinNotPopup != null)
                if (CompBinNotPopup.SpecialKeyBoardFocusOn)
                    return;
            if (PresetDock_Slideout_02.IsMouseOver)
                Preset_Dock.OnPresetBinMouseMove(sender, e);
            else
                Preset_Dock.ClearDockAnim();

    }
    public void VIMouseLeave(object sender, MouseEventArgs e)
        {
            Preset_Dock.ClearDockAnim();
        }

        /// <summary>
        /// Restores the stored undo/redo preset only when it has child elements. It then
        /// reprocesses the current look-ahead delegate and clears the stored element so it is
        /// applied just once, with min-XML output suspended around the load.
        /// </summary>
        private void ViewModelUnLoadPreset(object? sender, EventArgs e)
        {
            if (m_ViewModel.xeUndoRedoPreset != null && m_ViewModel.xeUndoRedoPreset.HasElements)
            {
                SwitcherOutXmlMsg.IgnMinXml();
                LoadSwitcherXML(SwitcherViewModel.LoadSwitcherXml.FromUndoRedo, m_ViewModel.xeUndoRedoPreset, true);
                m_ViewModel.ProcessLookAheadCurrentDelegate();
                m_ViewModel.xeUndoRedoPreset = null;
                SwitcherOutXmlMsg.StartMinXml();
            }
        }
        /// <summary>
        /// Does nothing unless a save is pending. It then saves synchronously and resets
        /// StartedSaveOnVirtualIndex to -1, so a second call returns without saving.
        /// </summary>
        public void ForcePresetSaveIfPending()
        {
            if (Switcher.bFinishedLoading && m_ViewModel.TheSwitcherPaneData.StartedSaveOnVirtualIndex != -1)
            {
                if (m_DeferSaveToPresetAction != null)
                    m_DeferSaveToPresetAction.Defer(TimeSpan.FromMilliseconds(-1));
                DirectPresetSave(); //This is the closing routine
                m_ViewModel.TheSwitcherPaneData.StartedSaveOnVirtualIndex = -1;
            }
        }
        #endregion ISwitcherView implementation
        private void DirectPresetSave()
        {
            m_ViewModel.SaveToSessionAndMaybeToMemPreset(null, SwitcherViewModel.IsNewPreset.No); //Save to Session file but no further
        }

        private void ViewModelForcePresetSaveChanged(object? sender, EventArgs e)
        {
            ForcePresetSaveIfPending();
        }

        /// <summary>
        /// When the session XML is missing or has no children, the current state is built with
        /// input names and wrapped in an element named after the switcher. In both cases the first
        /// child element is what gets loaded, so for a switcher named X the fresh element &lt;X&gt;
        /// yields the built state itself.
        /// </summary>
        public void LoadSession(SwitcherViewModel.LoadSwitcherXml lsx = SwitcherViewModel.LoadSwitcherXml.FromTCStart)
        {
            var sessionXml = m_ViewModel.RetrieveSessionXml();
            if (sessionXml == null || !sessionXml.HasElements)
            {
                var switcherPaneName = m_ViewModel.SwitcherName.ToString();
                var xeOut = m_ViewModel.SaveNewStateToPreset(SimulatedInputData.SaveSourceAsInputName.Yes);
                sessionXml = new XElement(switcherPaneName, xeOut);
                //save to session happens on mouseup or dropdown close
            }
            LoadSwitcherXML(lsx, sessionXml.Elements().FirstOrDefault(), true);
        }

        /// <summary>
        /// PreViz panes get color groups and macro logging turned off and HasColorGroup cleared on
        /// all four rows. Every other pane type gets the reverse.
        /// </summary>
        private void SetupColorGroupAndMacroLogging()
        {
            if (m_ViewModel.SwitcherPaneType == eSwitcherPaneType.PreViz)
            {
                FXViewDisableColorGroupsForCurrent();
                FXViewDisableMacroLogging();
                for (int row = 0; row < AllRowOptions.Count(); row++)
                    AllRowOptions[row].HasColorGroup = false;
                return;
            }
            FXViewEnableColorGroupsForCurrent();
            FXViewEnableMacroLogging();
            for (int row = 0; row < AllRowOptions.Count(); row++)
                AllRowOptions[row].HasColorGroup = true;
        }

        /// <summary>
        /// Replaces the toggle button text with the localized preset caption once its content
        /// differs from _preset, then unsubscribes itself so the check stops after the first
        /// change.
        /// </summary>
        private void bimbo_LayoutUpdated(object? sender, EventArgs e)
        {
            if (CompTglBtn != null)
            if (ControlsHelper.NotEquals((string)CompTglBtn.Content, _preset))
            {
                CompTglBtn.Content = LocalizedString.GetStringResource("PresetAllCaps");
                CompTglBtn.LayoutUpdated -= bimbo_LayoutUpdated;
            }
        }

        /// <summary>
        /// Only the transition to visible matters. The bin combo is made focusable and given
        /// keyboard focus so shortcut navigation reaches it.
        /// </summary>
        private void bimbo_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue) return;
            if (sender is BinCombo lv)
            {
                lv.Focusable = true;
                Keyboard.Focus(lv);
            }
        }

        /// <summary>
        /// Loads a bin only after the view has loaded and while the left mouse button is down, so
        /// keyboard or programmatic selection changes do not load anything. SelectedIndex is
        /// zero-based and the shortcut is one-based, so row 0 loads bin 1. The load is bracketed by
        /// the switcher begin and finish change shortcuts.
        /// </summary>
        private void BinCombo_SelectionChanged(object? sender, EventArgs e)
        {
            if (!m_Loaded) return;
            var lv = sender as ListView;
            bool IsLeftMousePressed = Mouse.LeftButton == MouseButtonState.Pressed;
            if (lv != null && lv.SelectedIndex != -1 && IsLeftMousePressed)
            {
                var index = lv.SelectedIndex + 1;
                var shortcut = ShortcutPrefix + "_load_compbin";
                m_ShortCuts.TriggerShortcut(Components.UI.Shortcuts.Delegate.SWITCHER_BEGIN_CHANGES, new ShortcutEventArgs());
                m_ShortCuts.TriggerShortcut(shortcut, new ShortcutEventArgs(shortcut, index), !SwitcherViewModel.IsMETabIndexChanging);
                m_ShortCuts.TriggerShortcut(Components.UI.Shortcuts.Delegate.SWITCHER_FINISH_CHANGES, new ShortcutEventArgs());
            }

            // After 555 ms the selection is cleared on the UI thread so the same row can be
            // clicked again. The SelectionChanged this raises does nothing, because SelectedIndex
            // is then -1.
            Task.Delay(TimeSpan.FromMilliseconds(555)).ContinueWith(x =>
                NetUtilities.InvokeIfNecessary(() => (lv.SelectedIndex = -1)));
        }

        /// <summary>
        /// Opening the preset dock closes a visible comp bin window so the two are not shown
        /// together.
        /// </summary>
        private void Preset_Dock_DockOpening(object sender, EventArgs e)
        {
            if (CompBinNotPopup != null)
                if (CompBinNotPopup.IsVisible)
                    CompBinNotPopup.Close();
        }

        #region binNotPopup
        /// <summary>
        /// On load, the current state is captured twice, with and without input names, into both
        /// the pane data and the Composition, and then the composition starts. Closing the window
        /// and SetupMETab clear these snapshots.
        /// </summary>
        private void BinNotPopup_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_ViewModel != null)
            {
                m_ViewModel.TheSwitcherPaneData.SaveCurrentPresetStateWithNames = m_ViewModel.Composition.SaveCurrentPresetStateWithNames = m_ViewModel.BuildAndGetCurrentPresetState(SimulatedInputData.SaveSourceAsInputName.Yes, false);
                m_ViewModel.TheSwitcherPaneData.SaveCurrentPresetState = m_ViewModel.Composition.SaveCurrentPresetState = m_ViewModel.BuildAndGetCurrentPresetState(SimulatedInputData.SaveSourceAsInputName.No, false);
                m_ViewModel.Composition.CompStart();
            }
        }
        /// <summary>
        /// If the composition is still in the Start state, neither apply nor abort has run, so it
        /// is aborted and the Composition snapshots are dropped. Selection animations and the pane
        /// data snapshots are cleared in every case.
        /// </summary>
        private void BinNotPopup_Closing(object sender, CancelEventArgs e)
        {
            if (m_ViewModel != null)
            {
                //Need to check whether this was from ABORT or APPLY buttons before removing the SaveToPresetData
                if (m_ViewModel.Composition.CompositionActinStatus == CompositionEventArgs.CompositionAction.Start)
                {
                    m_ViewModel.Composition.CompAbort();
                    m_ViewModel.Composition.SaveCurrentPresetStateWithNames = null;
                    m_ViewModel.Composition.SaveCurrentPresetState = null;
                }
                m_ViewModel.TheSwitcherPaneData.CompDataItems.ForEach(cdi => cdi.AnimateSelection = false);
                m_ViewModel.TheSwitcherPaneData.SaveCurrentPresetStateWithNames = null;
                m_ViewModel.TheSwitcherPaneData.SaveCurrentPresetState = null;
            }
        }
        private void BinCombo_ContextMenuOpening(object sender, RoutedEventArgs e)
        {
        }

        private void BinCombo_ContextMenuClosing(object sender, CancelEventArgs e)
        {
        }

        private void BinCombo_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_ViewModel != null)
            {
                _ = m_ViewModel.TheSwitcherPaneData.CompWithKeys;
            }
        }
        private void BinCombo_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (m_ViewModel != null)
            {
                _ = m_ViewModel.TheSwitcherPaneData.CompWithKeys;
            }
        }
        /// <summary>
        /// Senders that are not CompDataItem are ignored. Otherwise the item's Index is passed to
        /// the save_compbin shortcut.
        /// </summary>
        private void SaveToCompBinItem(object sender)
        {
            if (!(sender is CompDataItem cdi))
                return;
            m_ShortCuts.TriggerShortcut(ShortcutPrefix + "_save_compbin", cdi.Index);
        }
        /// <summary>
        /// The rename is only sent to macro recording with the index and the alias. A preset save
        /// is then scheduled so the new alias is persisted.
        /// </summary>
        private void BinCombo_AliasEdited(object sender)
        {
            if (!(sender is CompDataItem cdi))
                return;

            // Currently aliases are commited directly from the BinItem control.

            var se = new ShortcutEventArgs
            {
                ShortcutName = ShortcutPrefix + "_rename_compbin"
            };
            se.SetValue("index", cdi.Index);
            se.SetValue("alias", cdi.Alias);
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutPrefix + "_rename_compbin", se);
            DeferSaveToPreset();
        }

        /// <summary>
        /// A Composition request to update a bin item is handled as a save of that item.
        /// </summary>
        private void CompBinItemUpdateRequestChanged(object? sender, CompBinItemUpdateRequestEventArgs e)
        {
            var cdi = e.cdi;
            SaveToCompBinItem(cdi);
        }

        /// <summary>
        /// The timer's Elapsed event may run off the UI thread, so closing the window and clearing
        /// its focus flag are marshalled through InvokeIfNecessary.
        /// </summary>
        private void OnTimedEvent(Object? source, System.Timers.ElapsedEventArgs e)
        {
            static void Discret(CompBinWindow e)
            {
                if (e.IsVisible) //Close if Opened and popup is activated
                    e.Close();
                e.SpecialKeyBoardFocusOn = false;
            }

            if (CompBinNotPopup == null)
                return;
            NetUtilities.InvokeIfNecessary(() => Discret(CompBinNotPopup));
        }
        #endregion
        #region CompShortCutsAndEvents
        /// <summary>
        /// Opens the window only when none exists, or when the existing one is set to show
        /// activated but has not loaded yet. BeginInvoke defers the opening until the current
        /// handler returns.
        /// </summary>
        private void OpenCompBin(object? sender, EventArgs e)
        {
            if (CompBinNotPopup == null || (CompBinNotPopup.ShowActivated && CompBinNotPopup.IsLoaded == false))
                Dispatcher.BeginInvoke(() => OpenCompBinNotPopup());
        }

        private void CloseCompBin(object? sender, EventArgs e)
        {
            if (CompBinNotPopup != null)
                if (CompBinNotPopup.IsVisible)
                    CompBinNotPopup.Close();
        }

        /// <summary>
        /// e.Value is a step direction. Null or 0 is ignored, and the sign of any other value picks
        /// forward or backward. The bin is opened through its shortcut if it is not loaded, then
        /// the selection steps and the close timer starts.
        /// </summary>
        private void OnShortCutCompPresetFocusSelect(object sender, ShortcutEventArgs e)
        {
            if (e.Value == null || (int)e.Value == 0)
                return; //No -1 or +1

            if (CompBinNotPopup != null && !(CompBinNotPopup.SpecialKeyBoardFocusOn))
                CompBinNotPopup.SpecialKeyBoardFocusOn = true;
            m_CompItemPrevNextDirection = (int)e.Value;
            if (CompBinNotPopup == null || (CompBinNotPopup.IsLoaded == false))
                m_ShortCuts.TriggerShortcut(SwitcherName.ToString() + "_open_compbin");
            TraverseCompBins();
            _CloseCompBinWindow.Start(); //start 3sec timer to close after reset
        }

        /// <summary>
        /// Steps the highlighted bin through a fixed ring of 16 slots, 0 to 15, whatever the item
        /// count is. An unset index of -1 is first treated as 0, so the first forward press selects
        /// 1 and the first backward press selects 15. After that, 15 plus 1 wraps to 0 and 0 minus
        /// 1 wraps to 15.
        /// </summary>
        private void TraverseCompBins()
        {
            if (CompBinNotPopup == null || CompBinNotPopup.IsLoaded == false)
                return;

            if (!CompBinNotPopup.IsKeyboardFocused)
                CompBinNotPopup.Focusable = true;

            ListView? lv = CompBinNotPopup.TheItemsControl;
            if (lv != null)
            {

                lv.UpdateLayout();
                ItemCollection? icol = lv.Items;
                if (icol != null)
                {
                    if (_comp450CSIndex == -1) _comp450CSIndex = 0;

                    if (Math.Sign(m_CompItemPrevNextDirection) == -1)  //-1, go backwards
                        _comp450CSIndex--;
                    else
                        _comp450CSIndex++;

                    if (_comp450CSIndex > 15)
                        _comp450CSIndex = 0;
                    else if (_comp450CSIndex < 0)
                        _comp450CSIndex = 15;

                    // The selection is applied only when the item collection has a current item.
                    if (icol.CurrentItem != null && lv.ItemContainerGenerator != null)
                    {
                        lv.SelectedIndex = _comp450CSIndex; //sets and jumps automatically
                        // Setting SelectedIndex alone does not move keyboard focus, so the
                        // generated container is selected and focused to show the highlight.
                        if (lv.ItemContainerGenerator.ContainerFromItem(lv.SelectedItem) is ListViewItem item) //to set focus
                        { //Highlighted when focus exist
                            item.IsSelected = true;
                            item.Focus();
                            lv.UpdateLayout();
                        }
                    }
                }

                // The close timer is stopped here and started again by the caller after traversal,
                // so each press restarts the countdown.
                _CloseCompBinWindow.Stop();
            }
        }

        /// <summary>
        /// Works only while the window is visible and a slot has been traversed. It loads that slot
        /// as a one-based bin number, restarts the close timer and gives up special keyboard focus.
        /// </summary>
        private void OnShortCutCompPresetSelect(object sender, ShortcutEventArgs e)
        {
            if (CompBinNotPopup != null && CompBinNotPopup.IsVisible)
            {
                ListView? lv = CompBinNotPopup.TheItemsControl;
                if (lv != null && lv.Items != null && _comp450CSIndex != -1)
                {
                    m_ShortCuts.TriggerShortcut(SwitcherName.ToString() + "_load_compbin", _comp450CSIndex + 1); //C# Zero based
                    _CloseCompBinWindow.Start();
                    CompBinNotPopup.SpecialKeyBoardFocusOn = false;
                }
            }
        }
        #endregion

        /// <summary>
        /// The toggle button opens the comp bin window directly, without the checks that
        /// OpenCompBin applies.
        /// </summary>
        private void CompTglBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenCompBinNotPopup();
        }
    }
}
