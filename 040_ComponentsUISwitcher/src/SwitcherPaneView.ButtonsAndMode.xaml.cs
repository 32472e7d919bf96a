/*
 * Handles mouse input on the switcher buttons and the layout of the switcher pane's rows. A right
 * click is mapped by its horizontal position onto a button in the first row, and that button's
 * template context menu is opened. A left click either starts a recording shortcut (Ctrl without
 * Alt) or sends the row's input shortcuts, wrapped in begin/finish change shortcuts. A mode change
 * runs UpdateMode, which updates the view model, swaps the zoom and take grids and calls
 * AdjustMargin4RowsGrid to size rows A–D by mode, source count and IsMain. Effect-load events
 * toggle loading animations on transitions whose effect path matches, and ME index shortcuts hold
 * IsMETabIndexChanging and AbortUndoRedo set until the queued SetupMETab work has run.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Linq;
using Framework.UI;
using Framework.UI.Video;
using Components.UI;
using Components.UI.FileBrowsers;
using Components.UI.LiveSetControls;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Models;
using Components.UI.Switcher.Interfaces.Views;
using Components.UI.VideoControls;
using Components.UI.Shortcuts;
using Components.UI.Controls;
using Components.UI.Config;
using Components.UI.Services;
using Components.UI.Styles;
using Components.UI.WindowedControls;
using Components.UI.CG;
using Components.UI.WebBrowser;

namespace Components.UI.Switcher
{
    public sealed partial class SwitcherPaneView : BaseSwitcherPaneView, ISwitcherView
    {
        /// <summary>
        /// Finds which button lies under a right click by comparing X coordinates only, then opens
        /// that button's context menu. Clicks left of the first button or past the estimated right
        /// edge of the last button are swallowed, so no menu opens for them.
        /// </summary>
        private void OnMainGridMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // When the cursor is outside this control, nothing is marked handled and the event
            // keeps routing.
            if (ControlsHelper.IsCurrentMouseCoordinateWithinControlRelative2Window(this))
            {
                if (m_RowControls != null && m_RowControls.Count > 0)
                {
                    Point CurrentPositionWithinWindow = e.GetPosition(this);

                    // Both bounds are the left-edge X of the first and last buttons of row 0. The
                    // width estimate divides that span by the button count: left 100, right 500, 5
                    // buttons gives 80, so the accepted range is 100 to 580.
                    double iLeftUIBound = (ControlsHelper.GetPosition(this, ((IViewSwitcherRow)m_RowControls[0]).GetSwitcherButtons().First())).X;
                    double iRightUIBound = (ControlsHelper.GetPosition(this, ((IViewSwitcherRow)m_RowControls[0]).GetSwitcherButtons().Last())).X;
                    double fButtonWidth = (iRightUIBound - iLeftUIBound) / ((IViewSwitcherRow)m_RowControls[0]).GetSwitcherButtons().Count();

                    if (CurrentPositionWithinWindow.X < iLeftUIBound)
                    {
                        e.Handled = true; //Far left of left-most  button.
                        return;
                    }

                    if (CurrentPositionWithinWindow.X > iRightUIBound + fButtonWidth)
                    {
                        e.Handled = true; //Far right fo right-most button
                        return;
                    }

                    // Walks the buttons from last to first, so the first button whose left edge is
                    // left of the click is the one under the cursor. When a matching button has no
                    // context menu, the loop goes on to the buttons further left.
                    foreach (var SwitcherButton in ((IViewSwitcherRow)m_RowControls[0]).GetSwitcherButtons().AsEnumerable().Reverse())
                    {
                        Point ButtonLocationWithinWindow = ControlsHelper.GetPosition(this, SwitcherButton);

                        if (CurrentPositionWithinWindow.X > ButtonLocationWithinWindow.X)
                        {
                            // The menu is looked up by name inside the button's control template;
                            // the "as" cast gives null when the template has no such ContextMenu.
                            var SwitcherButtonContextMenu = SwitcherButton.Template.FindName("SwitcherContextMenu", SwitcherButton) as ContextMenu;
                            // The name check is case-insensitive through ToLower, so a button
                            // named "Black" is blocked as well.
                            if (SwitcherButton.Name.ToLower().Equals("black"))
                            {
                                e.Handled = true; //Block context menu on black button.
                                return;
                            }

                            if (SwitcherButtonContextMenu != null)
                            {
                                // The opening handler is called directly, with null args, before
                                // IsOpen is set, because opening the menu in code does not go
                                // through the usual right-click opening path.
                                this.SwitcherButtonContextMenuOpening(SwitcherButton, null);

                                SwitcherButtonContextMenu.IsOpen = true;
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the click handled and checks the button, then reuses the preview handler so clicks
        /// and presses share one shortcut path. The null event args passed here are why that
        /// handler guards e before setting Handled.
        /// </summary>
        private void SwitcherButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            var SwitcherBtn = sender as SwitcherButton;
            if (SwitcherBtn is not null)
            {
                SwitcherBtn.IsChecked = true;
            }
            this.SwitcherButtn_PreviewMouseLeftBtnDown(sender, null);
        }

        private void SwitcherButtn_PreviewMouseLeftBtnDown(object sender, MouseButtonEventArgs e)
        {
            var SwitcherBtn = sender as SwitcherButton;

            // Ctrl alone, or Ctrl with Shift, records. Ctrl+Alt falls through to the ordinary
            // switching branch below.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && (Keyboard.Modifiers & ModifierKeys.Alt) != ModifierKeys.Alt)
            {//Record the switcher button click
                if (SwitcherBtn != null)
                {
                    if (SwitcherBtn.Tag is Column col)
                    {
                        // The nearest parent UserControl serves as the row. If it is not an
                        // IViewModelSwitcherRow, viewModel is null and replay is sent as false.
                        var viewModel = ControlsHelper.FindSpecificParent<UserControl>(SwitcherBtn) as IViewModelSwitcherRow;                        

                        var ev = new ShortcutEventArgs();
                        ev.ShortcutName = "record_replay"; //Start switcher button recording
                        ev.SetValue("row_name", col.Id);
                        // Replay is true only for the row whose RowIndex is 0.
                        ev.SetValue("replay", (viewModel != null && 0 == viewModel.RowIndex));  //Only start replay if source A clicked

                        if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                        {//Start replay, but at Turbo speed
                            // Shift adds a duration factor of 2.0. Without Shift, no dur_factor
                            // value is set at all.
                            ev.SetValue("dur_factor", 2.0);
                        }
                        // Goes through the shared Shortcuts instance with the two-argument
                        // TriggerShortcut, unlike the m_ShortCuts calls below, which pass an
                        // explicit processing mode.
                        Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(ev.ShortcutName, ev);
                    }
                }
            }
            else if (SwitcherBtn != null)
            {
                // Ordinary switching needs both a Column in the button's Tag and an enclosing
                // switcher row; otherwise the click does nothing apart from being marked handled.
                if (SwitcherBtn.Tag is Column col
                    && ControlsHelper.FindSpecificParent<UserControl>(SwitcherBtn) is IViewModelSwitcherRow SwitcherRow)
                {
                    TriggerSwitcherButtonShortcut(SwitcherRow, col, false);
                }

            }

            // e is null when the call comes from SwitcherButtonClick.
            if (e != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// A null column is ignored. IsOriginatingFromTake is only passed on, and it decides the
        /// last argument of the named-input shortcut.
        /// </summary>
        internal void TriggerSwitcherButtonShortcut(IViewModelSwitcherRow SwitcherRow, Column col, bool IsOriginatingFromTake)
        {
            if (col != null)
            {
                TriggerSwitcherButton(SwitcherRow, col, IsOriginatingFromTake);
            }
        }
        /// <summary>
        /// Sends up to four shortcuts in this order, each with RUN_IN_UI_THREAD:
        /// SWITCHER_BEGIN_CHANGES, the row's named input carrying col.Id, the row's input carrying
        /// col.ColumnIndex when RowInput is set, then SWITCHER_FINISH_CHANGES. If RowNamedInput is
        /// blank, none is sent, not even the begin/finish pair.
        /// </summary>
        private void TriggerSwitcherButton(IViewModelSwitcherRow SwitcherRow, Column col, bool IsOriginatingFromTake) //Triggered by clicking on switcher button.
        {
            if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(SwitcherRow.RowNamedInput))
            {
                m_ShortCuts.TriggerShortcut(Components.UI.Shortcuts.Delegate.SWITCHER_BEGIN_CHANGES, new ShortcutEventArgs(), ShortcutProcessing.RUN_IN_UI_THREAD, false);

                m_ShortCuts.TriggerShortcut(SwitcherRow.RowNamedInput, new ShortcutEventArgs()
                {
                    ShortcutName = SwitcherRow.RowNamedInput,
                    Value = col.Id
                }, ShortcutProcessing.RUN_IN_UI_THREAD, !IsOriginatingFromTake);

                // RowInput is optional. Without it, only the named input is sent between begin and
                // finish.
                if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(SwitcherRow.RowInput))
                {
                    m_ShortCuts.TriggerShortcut(SwitcherRow.RowInput, new ShortcutEventArgs()
                    {
                        ShortcutName = SwitcherRow.RowInput,
                        Value = col.ColumnIndex
                    }, ShortcutProcessing.RUN_IN_UI_THREAD, false);
                }


                m_ShortCuts.TriggerShortcut(Components.UI.Shortcuts.Delegate.SWITCHER_FINISH_CHANGES, new ShortcutEventArgs(), ShortcutProcessing.RUN_IN_UI_THREAD, false);
            }
        }

        /// <summary>
        /// Selects the button in row i that matches a switcher module id. An id with no matching
        /// column falls back to the column named "black", and the toggle is keyed by that column's
        /// ColumnIndex as a string. If i is not below the row count, nothing changes.
        /// </summary>
        private void UpdateSwitcherButtonUIByIndex(string Value, int i)
        {
            if (m_RowControls.Count() > i)
            {
                var Row = (IUISwitcherRow)m_RowControls[i];
                var SelectedColumn = m_ColumnList.GetColumnByInternalSwitcherModuleId(Value);
                if (SelectedColumn is null)
                {
                    SelectedColumn = m_ColumnList.GetColumnByName("black");
                }

                UpdateSwitcherButtonToggle(Row.GetSwitcherButtons(), SelectedColumn.ColumnIndex.ToString());
            }
        }

        private void SetVMCButtonVisualProperties(RowOptions_Control thisRow)
        {
        }

        /// <summary>
        /// Any LiveSet info change recomputes the row layout.
        /// </summary>
        private void LiveSet_InfoChanged(object sender, EventArgs e)
        {
            AdjustMargin4RowsGrid(sender, e);
        }

        /// <summary>
        /// Sets the heights of the spacer, bank and A–D grid rows. In LiveSet mode the layout
        /// depends on SourcesCount (2, 3 or 4, the last two only when Versioning allows that many
        /// sources). In LiveSet mode nothing changes until the first LiveSet entry has Info.
        /// Effects mode always uses a two-row layout.
        /// </summary>
        private void AdjustMargin4RowsGrid(object sender, EventArgs e)
        {
            if (SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
            {
                if ((m_ViewModel.TheSwitcherPaneData.LiveSet.First()).Info != null)
                {
                    // A null e marks an internal call, such as one from UpdateMode, and that
                    // resets the T-bar's taking state.
                    if (e == null)
                    {
                        ((ITBarSupport)BackgroundDsk).TBar.IsTaking = false;
                    }

                    // While an ME tab switch is in progress, the view model is not told of the
                    // info change, so the tab switch does not re-trigger it.
                    if (!SwitcherViewModel.IsMETabIndexChanging)
                    {
                        m_ViewModel.LiveSet_InfoChanged(sender, e);
                    }

                    // Two sources: the non-main pane keeps bank row, label and row A spacing,
                    // while the main pane only sizes the top spacer, bank row and row B. Both then
                    // collapse rows C and D.
                    if (SourcesCount == 2)
                    {//Do row-set for min version

                        if (HasCrosspoints)
                        {
                            SetVMCButtonVisualProperties(_rowOptions1);
                            SetVMCButtonVisualProperties(_rowOptions2);
                        }

                        if (!IsMain)
                        {
                            TopSpacer.Height = new GridLength(9);
                            BanksRow.Height = new GridLength(this.BankRowHeight);
                            RowAPartA.Height = new GridLength(1);
                            RowAPartB.Height = new GridLength(this.ButtonRowHeight);
                            RowAPartC.Height = new GridLength(1);
                            RowAPartD.Height = new GridLength(this.ButtonBankLabelHeight);

                            RowBPartA.Height = new GridLength(2);
                            RowBPartB.Height = new GridLength(this.ButtonRowHeight);
                            RowBPartC.Height = new GridLength(1);
                            RowBPartD.Height = new GridLength(this.ButtonBankLabelHeight);
                        }
                        else
                        {
                            TopSpacer.Height = new GridLength(this.ButtonBankLabelHeight);
                            BanksRow.Height = new GridLength(this.BankRowHeight);
                            RowBPartA.Height = new GridLength(2);
                            RowBPartB.Height = new GridLength(this.ButtonRowHeight);
                            RowBPartC.Height = new GridLength(1);
                            RowBPartD.Height = new GridLength(this.ButtonBankLabelHeight);
                        }
                        //Turn off source C & D regardless             
                        this.DisableSourceCandD();
                    }
                    else if (Versioning.MaxLivesetSources > 2 && SourcesCount == 3)
                    {//Do row-set for Max version w/ 3 inputs

                        // Three sources: the top spacer, bank row and all label/spacer parts
                        // collapse to 0, leaving only the button rows A, B and C with small gaps.
                        // Row D and its options are hidden.
                        TopSpacer.Height = new GridLength(0);
                        BanksRow.Height = new GridLength(0);

                        RowAPartA.Height = new GridLength(9);
                        RowAPartB.Height = new GridLength(this.ButtonRowHeight);
                        RowAPartC.Height = new GridLength(0);
                        RowAPartD.Height = new GridLength(0);

                        RowBPartA.Height = new GridLength(15);
                        RowBPartB.Height = new GridLength(this.ButtonRowHeight);
                        RowBPartC.Height = new GridLength(0);
                        RowBPartD.Height = new GridLength(0);
                        _rowOptions3.Visibility = Visibility.Visible;

                        if (HasCrosspoints)
                        {
                            SetVMCButtonVisualProperties(_rowOptions1);
                            SetVMCButtonVisualProperties(_rowOptions2);
                            SetVMCButtonVisualProperties(_rowOptions3);
                        }

                        RowCPartA.Height = new GridLength(16);
                        RowCPartB.Height = new GridLength(this.ButtonRowHeight);
                        RowCPartC.Height = new GridLength(0);
                        RowCPartD.Height = new GridLength(0);

                        BottomSpacer.Height = new GridLength(4);
                        _rowOptions4.Visibility = Visibility.Hidden;


                        RowDPartA.Height = new GridLength(0);
                        RowDPartB.Height = new GridLength(0);
                        RowDPartC.Height = new GridLength(0);
                        RowDPartD.Height = new GridLength(0);
                        _uniRowCsub.Visibility = Visibility.Hidden;
                        _uniRowDsub.Visibility = Visibility.Hidden;

                        // Active indicators are cleared on rows 0 to 3 after the layout changes.
                        this.ClearActiveIndicatiorSwitcherBtn(0);
                        this.ClearActiveIndicatiorSwitcherBtn(1);
                        this.ClearActiveIndicatiorSwitcherBtn(2);
                        this.ClearActiveIndicatiorSwitcherBtn(3);

                    }
                    else if (Versioning.MaxLivesetSources > 3 && SourcesCount == 4)
                    {//Do row-set for Max version w/ 4 inputs

                        // Four sources: a 2-pixel bank row is kept only when crosspoints exist.
                        // Each of rows A–D gets a 1-pixel gap, a button row, and no label.
                        if (HasCrosspoints)
                        {
                            BanksRow.Height = new GridLength(2); //smaller size for grouping switch button row.
                        }
                        else
                        {
                            BanksRow.Height = new GridLength(0);
                        }


                        TopSpacer.Height = new GridLength(3);

                        RowAPartA.Height = new GridLength(1);
                        RowAPartB.Height = new GridLength(this.ButtonRowHeight);
                        RowAPartC.Height = new GridLength(0);
                        RowAPartD.Height = new GridLength(0);

                        RowBPartA.Height = new GridLength(1);
                        RowBPartB.Height = new GridLength(this.ButtonRowHeight);
                        RowBPartC.Height = new GridLength(0);
                        RowBPartD.Height = new GridLength(0);

                        _rowOptions3.Visibility = Visibility.Visible;
                        if (HasCrosspoints)
                        {
                            SetVMCButtonVisualProperties(_rowOptions1);
                            SetVMCButtonVisualProperties(_rowOptions2);
                            SetVMCButtonVisualProperties(_rowOptions3);
                        }

                        _rowOptions4.Visibility = Visibility.Visible;
                        if (HasCrosspoints)
                        {
                            SetVMCButtonVisualProperties(_rowOptions1);
                            SetVMCButtonVisualProperties(_rowOptions2);
                            SetVMCButtonVisualProperties(_rowOptions3);
                            SetVMCButtonVisualProperties(_rowOptions4);
                        }

                        _uniRowCsub.Visibility = Visibility.Hidden;

                        RowCPartA.Height = new GridLength(1);
                        RowCPartB.Height = new GridLength(this.ButtonRowHeight);
                        RowCPartC.Height = new GridLength(0);
                        RowCPartD.Height = new GridLength(0);

                        _uniRowDsub.Visibility = Visibility.Hidden;

                        RowDPartA.Height = new GridLength(1);
                        RowDPartB.Height = new GridLength(this.ButtonRowHeight);
                        RowDPartC.Height = new GridLength(0);
                        RowDPartD.Height = new GridLength(0);

                        this.ClearActiveIndicatiorSwitcherBtn(0);
                        this.ClearActiveIndicatiorSwitcherBtn(1);
                        this.ClearActiveIndicatiorSwitcherBtn(2);
                        this.ClearActiveIndicatiorSwitcherBtn(3);
                        this.ClearActiveIndicatiorSwitcherBtn(2);
                        this.ClearActiveIndicatiorSwitcherBtn(3);
                    }

                    // Runs after whichever source-count branch applied, and also when SourcesCount
                    // matched none of them, re-showing the current button page.
                    this.ShowSwitcherBtnPage(Switcher.SwitcherBtnCurrentPage, false);
                }
            }
            else
            {//Effects Mode - redesigned row height
                //Turn off source C & D regardless
                this.DisableSourceCandD();

                // DisableSourceCandD runs first, so the heights set here win where both touch the
                // same row. In the main pane, row B's top gap becomes 2, not the 8 set there.
                if (!IsMain)
                {
                    TopSpacer.Height = new GridLength(11);
                    BanksRow.Height = new GridLength(this.BankRowHeight);
                    RowAPartA.Height = new GridLength(1);

                    RowBPartA.Height = new GridLength(2);
                }
                else
                {
                    TopSpacer.Height = new GridLength(11);
                    RowBPartA.Height = new GridLength(2);
                }

                RowAPartC.Height = new GridLength(this.ButtonRowSpacer);
                RowAPartD.Height = new GridLength(this.ButtonBankLabelHeight);

                RowBPartC.Height = new GridLength(this.ButtonRowSpacer);
                RowBPartD.Height = new GridLength(this.ButtonBankLabelHeight);

                // Effects mode always drops back to the minimum LiveSet source count.
                this.SourcesCount = SwitcherViewModel.MinLivesetSources;
            }

            // Saving to the preset is deferred, and skipped while an ME tab switch is in progress.
            if (!SwitcherViewModel.IsMETabIndexChanging)
            {
                this.DeferSaveToPreset();
            }
        }

        /// <summary>
        /// Relayout happens through UpdateMode; the sender is cast to EffectMixTogglerModel only to
        /// read its Mode.
        /// </summary>
        private void ModeChanged(object sender, EventArgs e)
        {
            this.UpdateMode();

            _ = ((EffectMixTogglerModel)sender).Mode;
        }

        /// <summary>
        /// Switches the pane between LiveSet and effects layouts. IsModeChanging is set for the
        /// whole run, and the grid and view-model changes sit between
        /// SwitcherOutXmlMsg.BeginChanges and FinishChanges. Take and transition are disabled only
        /// after FinishChanges. Simple panes skip the row relayout.
        /// </summary>
        private void UpdateMode()
        {
            SwitcherOutXmlMsg.BeginChanges();

            m_ViewModel.TheSwitcherPaneData.IsModeChanging = true;

            m_ViewModel.UpdateMode();
            m_ViewModel.TheSwitcherPaneData.OutSimInpData.SetupLookAheadPreview(false); //Deactivate Look ahead preview effect

            CompPreVizAction();

            if (SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
            {
                _zoom_Grid.Visibility = Visibility.Visible;
                _take_Grid.Visibility = Visibility.Hidden;

                SetRowOptionsVisibility(true);

                if (!IsSimple)
                {
                    // Passing null event args makes AdjustMargin4RowsGrid reset the T-bar's taking
                    // state.
                    this.AdjustMargin4RowsGrid(this.BackgroundLiveSet, null);
                }
            }
            else
            {
                // In effects mode the relayout runs before the grids swap, and source C and D are
                // collapsed again afterwards.
                if (!IsSimple)
                {
                    this.AdjustMargin4RowsGrid(this.BackgroundLiveSet, null);
                }
                _zoom_Grid.Visibility = Visibility.Hidden;
                _take_Grid.Visibility = Visibility.Visible;

                SetRowOptionsVisibility(false);

                this.DisableSourceCandD();
            }

            // Runs in both modes, after the layout and before FinishChanges.
            m_ViewModel.LockHiddenSourceCAndOrD();

            SwitcherOutXmlMsg.FinishChanges();

            this.DisableTakeAndTransitionWhileInEFFECTMode();

            m_ViewModel.TheSwitcherPaneData.IsModeChanging = false;
        }

        /// <summary>
        /// Collapses rows C and D to zero height and hides their row options. The main pane also
        /// widens the row A and B label gaps (14, 8, 14), while the other pane sets a 32-pixel bank
        /// row.
        /// </summary>
        private void DisableSourceCandD()
        {
            if (IsMain)
            {
                RowAPartD.Height = new GridLength(14);
                RowBPartA.Height = new GridLength(8);
                RowBPartD.Height = new GridLength(14);
            }
            else
            {
                BanksRow.Height = new GridLength(32);
                RowBPartA.Height = new GridLength(2);
            }

            RowCPartA.Height = new GridLength(0);
            RowCPartB.Height = new GridLength(0);
            RowCPartC.Height = new GridLength(0);
            RowCPartD.Height = new GridLength(0);
            _rowOptions3.Visibility = Visibility.Hidden;

            RowDPartA.Height = new GridLength(0);
            RowDPartB.Height = new GridLength(0);
            RowDPartC.Height = new GridLength(0);
            RowDPartD.Height = new GridLength(0);
            _rowOptions4.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Nesting counter for code-driven changes. ResumeChanges clamps at zero, so one suspend
        /// followed by two resumes leaves 0, not -1.
        /// </summary>
        private void SuspendChanges() => _callingFromThisCode++;
        private void ResumeChanges()
        {
            if (--_callingFromThisCode < 0) _callingFromThisCode = 0;
        }
        /// <summary>
        /// A memory upload turns the loading animation on and a disk load turns it off; any other
        /// cache value is ignored.
        /// </summary>
        private void Switcher_SwitcherEffectLoadedEvent(object sender, SwitcherEffectLoaded e)
        {

            if (e.eSC == Switcher.eSwitcherCache.mem_upload)
            {
                SetSwitcherEffectAnimation(e, true);
            }
            else if (e.eSC == Switcher.eSwitcherCache.hdd_load)
            {
                SetSwitcherEffectAnimation(e, false);
            }
        }
        /// <summary>
        /// Matches effect paths case-insensitively via ToLower. In LiveSet mode it updates the
        /// first LiveSet entry, otherwise the background DSK transition, and the overlay DSKs are
        /// checked in both modes.
        /// </summary>
        private void SetSwitcherEffectAnimation(SwitcherEffectLoaded e, bool bAnimationON)
        {
            String strEffect = string.Empty;
            if (SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
            {
                var SwitcherValue = m_ViewModel.TheSwitcherPaneData.LiveSet.First().Info;
                // Info, its FilePath and a blank path are all checked, so a LiveSet with no file
                // never matches.
                if (SwitcherValue is not null && ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(SwitcherValue.FilePath)
                    && SwitcherValue.FilePath.ToLower().Equals(e.strEFXPath.ToLower()))
                {
                    m_ViewModel.TheSwitcherPaneData.LiveSet.First().LivesetLoaded(bAnimationON);
                }


            }
            else
            {
                strEffect = BackgroundDsk.Transition.EffectPath;
                if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(strEffect) && e.strEFXPath.ToLower().Equals(strEffect.ToLower()))
                {
                    BackgroundDsk.Transition.IsLoading = bAnimationON;
                }

            }

            OverlayDsks.ForEach((dsk) =>
            {
                strEffect = dsk.Transition.EffectPath;
                if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(strEffect) && e.strEFXPath.ToLower().Equals(strEffect.ToLower()))
                {
                    dsk.Transition.IsLoading = bAnimationON;
                }
            });
        }

        /// <summary>
        /// Handles ME index shortcuts. A blank name or a null value is ignored. Undo/redo is
        /// aborted only once all presets have loaded, and IsMETabIndexChanging is raised before a
        /// pending preset save is forced.
        /// </summary>
        public void OnMEIndexChanged(object sender, ShortcutEventArgs e)
        {
            if(!ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(e.ShortcutName) || e.Value == null)
            {
                return;
            }

            if(Switcher.bLoadedAllSwitcherPreset)
                SwitcherViewModel.AbortUndoRedo = true;

            // Any open composition-bin popup is closed on the UI thread before the tab switch.
            NetUtilities.InvokeIfNecessary(() =>
            {
                if (CompBinNotPopup != null && CompBinNotPopup.IsVisible)
                {
                    CompBinNotPopup.Close();
                    CompBinNotPopup.SpecialKeyBoardFocusOn = false;
                }
            });
            SwitcherViewModel.IsMETabIndexChanging = true;


            // The pending save runs synchronously on the dispatcher, so it finishes before the tab
            // switch is queued.
            if (Switcher.bFinishedLoading)
                this.Dispatcher.Invoke(() => this.ForcePresetSaveIfPending());


            if (e.ShortcutName.Equals("me_preview_index") && (e.Value is int))
            {

                // Queued rather than run inline, so both flags stay set until this runs. Meanwhile
                // AdjustMargin4RowsGrid skips its view-model notify and deferred save.
                this.Dispatcher.BeginInvoke(() =>
                {
                    // During the first opening of the tab, before all presets have loaded, the
                    // flags are cleared and no tab is set up.
                    if (!Switcher.bLoadedAllSwitcherPreset && Switcher.bMETabOpenedFirstTime)
                    {
                        SwitcherViewModel.IsMETabIndexChanging = false;
                        SwitcherViewModel.AbortUndoRedo = false;

                        return;
                    }


                    // The shortcut value is zero-based while VirtualInputIndex is not: value 0
                    // selects tab 1. SetupMETab runs only when that differs from the current
                    // index.
                    if ((int)e.Value + 1 != VirtualInputIndex)
                        SetupMETab((int)e.Value + 1);

                    SwitcherViewModel.IsMETabIndexChanging = false;
                    SwitcherViewModel.AbortUndoRedo = false;

                });
            }
            else
            {
                // Other shortcut names, or non-int values, clear both flags at once without
                // changing tabs.
                SwitcherViewModel.IsMETabIndexChanging = false;
                SwitcherViewModel.AbortUndoRedo = false;
            }
        }
    }
}
