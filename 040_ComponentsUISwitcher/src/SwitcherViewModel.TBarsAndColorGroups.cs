/*
 * Turns T-Bar input (shortcut events, image-driven position changes and Take/Auto button presses)
 * into updates of the switcher's outgoing simulated-input data, and also drives button lighting,
 * progress bars, colour-group row state and preset saving. Shortcut handlers write positions,
 * speeds, barrier and smoothing values into TheSwitcherPaneData.OutSimInpData between
 * SwitcherOutXmlMsg.BeginChanges and a matching FinishChanges call. Directional takes and autos
 * use the DskDirectional dictionary shared with the Take/Auto handlers: DoDirectionalAsync stores
 * a request and waits under the entry's lock, and ResetDirectional clears the request and releases
 * that wait. Most handlers end with DeferSaveToPreset, so UI changes are saved to the preset after
 * a delay.
 */
using Components.UI.Controls;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Models;
using Components.UI.Switcher.Interfaces.Views;
using Components.UI.Switcher.Models;
using Components.UI.VideoControls;
using Framework.UI;
using NeoSmart.AsyncLock;
using System;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using static Components.UI.Switcher.Switcher;
using static Components.UI.Switcher.SwitcherPaneData;
using Components.UI.VideoControls.Interfaces;
using AsyncAutoResetEvent = Nito.AsyncEx.AsyncAutoResetEvent;

namespace Components.UI.Switcher
{
    /// <summary>
    /// Switcher module view model
    /// </summary>
    public sealed partial class SwitcherViewModel : ViewModelBase, ISwitcherViewModel, IPreviewModeSupport, IShortcutProvider
        , ISwitcherPane
    {
        #region "Private Methods"

        /// <summary>
        /// Handles every T-Bar-related shortcut for this switcher by matching the shortcut name
        /// against names built from TheSwitcherPaneData.SwitcherName plus a fixed suffix; for a
        /// switcher named "A", a DSK2 drag arrives as "A_dsk2_value". At most one branch runs per
        /// event because the tests form an else-if chain.
        /// </summary>
        private void OnShortcutTBarValueChanged(object sender, ShortcutEventArgs e)
        {
            // The shortcut name and value are passed in as lambda arguments rather than captured,
            // so the body reads copies taken when the event fired.
            Framework.UI.NetUtilities.InvokeIfNecessary((string ShortcutName, object Value) =>
            {
                // Blank or whitespace-only names and null values are ignored before any message
                // batch is opened.
                if (!Components.UI.Controls.ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(ShortcutName)) { return; }
                if (Value == null) { return; }

                // Only a boxed double is handled; a value of any other type, including an int,
                // ends the handler without changes and without a preset save.
                if (Value is double)
                {
                    double tbarpos = (double)Value;

                    // Every assignment below falls between this call and FinishChanges, so the
                    // outgoing message picks up the whole group of field changes together.
                    SwitcherOutXmlMsg.BeginChanges();

                    SimulatedInputData OutInpData = null;
                    bool bSendChanges = false;
                    OutInpData = TheSwitcherPaneData.OutSimInpData;

                    // Unlike the DSK and FTB branches, the background branch tests the position
                    // difference inside the branch, so an unchanged background position still
                    // leaves the outer else-if chain but writes nothing.
                    if (ShortcutName == $"{TheSwitcherPaneData.SwitcherName}_background_value")
                    {
                        if (OutInpData.BKGDTBarPositionDbl != tbarpos)
                        {
                            // Only in "Dsk" Mode is the position taken over directly
                            if (SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
                            {
                                // In Dsk mode a drag to exactly 1 does not overwrite the position;
                                // for example 0.75 is stored, but 1.0 leaves the previous value,
                                // such as 0.75, in place.
                                if (tbarpos != 1) // Don't do the below if 1
                                {
                                    OutInpData.BKGDTBarPositionDbl = tbarpos;
                                }
                            }

                            // A manual drag always zeroes the speed so the value is treated as a
                            // position rather than a running transition.
                            OutInpData.BKGDTBarSpeedDbl = 0;
                            bSendChanges = true;

                            // These only apply when we manually grab the T-Bar
                            if (SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
                            {
                                // LiveSet uses a four-part smoothing string, while every other
                                // mode sends "0.0"; the barrier is "-1" in both cases.
                                OutInpData.BKGDTBarBarrierStr = "-1";
                                OutInpData.BKGDTBarSmoothStr = "2,2,2,2";
                            }
                            else
                            {
                                OutInpData.BKGDTBarSmoothStr = "0.0";
                                OutInpData.BKGDTBarBarrierStr = "-1";
                            }
                            // Work around firmware issue where the slider couldn't move at 0
                            if (!TheSwitcherPaneData.bDragModeEnabled && CheckIfBKGDTBarAtBottom(tbarpos))
                            {
                                // The transition update is configured only when no drag is in
                                // progress, so it fires once the bar has come to rest at the
                                // bottom and not while it is still being moved.
                                TheSwitcherPaneData.OutSimInpData.ConfigureUpdateWithTransition(eUpstreamModeOriginatingFrom.BGKDSnappedBackToTop);
                            }
                        }
                    }
                    else if (ShortcutName == $"{TheSwitcherPaneData.SwitcherName}_dsk1_value" && OutInpData.DSK1TBarPosition != tbarpos)
                    {
                        // Each DSK value branch runs only when the new position differs from the
                        // stored one, and then sets position, zero speed, barrier -1 and smoothing
                        // 0.0.
                        OutInpData.DSK1TBarPosition = tbarpos;
                        OutInpData.DSK1TBarSpeed = 0;
                        OutInpData.DSK1TBarBarrier = -1;
                        OutInpData.DSK1TBarSmooth = 0.0;
                        bSendChanges = true;
                    }
                    else if (ShortcutName == $"{TheSwitcherPaneData.SwitcherName}_dsk2_value" && OutInpData.DSK2TBarPosition != tbarpos)
                    {
                        OutInpData.DSK2TBarPosition = tbarpos;
                        OutInpData.DSK2TBarSpeed = 0;
                        OutInpData.DSK2TBarBarrier = -1;
                        OutInpData.DSK2TBarSmooth = 0.0;
                        bSendChanges = true;
                    }
                    else if (ShortcutName == $"{TheSwitcherPaneData.SwitcherName}_dsk3_value" && OutInpData.DSK3TBarPosition != tbarpos)
                    {
                        OutInpData.DSK3TBarPosition = tbarpos;
                        OutInpData.DSK3TBarSpeed = 0;
                        OutInpData.DSK3TBarBarrier = -1;
                        OutInpData.DSK3TBarSmooth = 0.0;
                        bSendChanges = true;
                    }
                    else if (ShortcutName == $"{TheSwitcherPaneData.SwitcherName}_dsk4_value" && OutInpData.DSK4TBarPosition != tbarpos)
                    {
                        OutInpData.DSK4TBarPosition = tbarpos;
                        OutInpData.DSK4TBarSpeed = 0;
                        OutInpData.DSK4TBarBarrier = -1;
                        OutInpData.DSK4TBarSmooth = 0.0;
                        bSendChanges = true;
                    }
                    else if (ShortcutName == $"{TheSwitcherPaneData.SwitcherName}_ftb_value" && OutInpData.FTBTBarPosition != tbarpos)
                    {
                        // The fade-to-black value branch sets only position and speed; it has no
                        // barrier or smoothing fields here.
                        OutInpData.FTBTBarPosition = tbarpos;
                        OutInpData.FTBTBarSpeed = 0;

                        bSendChanges = true;
                    }
                    else if (ShortcutName == $"{TheSwitcherPaneData.SwitcherName}_goto_top" && OutInpData.BKGDTBarPositionDbl != 0)
                    {
                        // The goto_top branches set position 0 and speed 0, and they skip the
                        // write when the bar is already at 0.
                        OutInpData.BKGDTBarPositionDbl = 0;
                        OutInpData.BKGDTBarSpeedDbl = 0;
                        bSendChanges = true;
                    }
                    else if (ShortcutName == $"{TheSwitcherPaneData.SwitcherName}_dsk1_goto_top" && OutInpData.DSK1TBarPosition != 0)
                    {
                        OutInpData.DSK1TBarPosition = 0;
                        OutInpData.DSK1TBarSpeed = 0;
                        bSendChanges = true;
                    }
                    else if (ShortcutName == $"{TheSwitcherPaneData.SwitcherName}_dsk2_goto_top" && OutInpData.DSK2TBarPosition != 0)
                    {
                        OutInpData.DSK2TBarPosition = 0;
                        OutInpData.DSK2TBarSpeed = 0;
                        bSendChanges = true;
                    }
                    else if (ShortcutName == $"{TheSwitcherPaneData.SwitcherName}_dsk3_goto_top" && OutInpData.DSK3TBarPosition != 0)
                    {
                        OutInpData.DSK3TBarPosition = 0;
                        OutInpData.DSK3TBarSpeed = 0;
                        bSendChanges = true;
                    }
                    else if (ShortcutName == $"{TheSwitcherPaneData.SwitcherName}_dsk4_goto_top" && OutInpData.DSK4TBarPosition != 0)
                    {
                        OutInpData.DSK4TBarPosition = 0;
                        OutInpData.DSK4TBarSpeed = 0;
                        bSendChanges = true;
                    }
                    else if (ShortcutName == $"{TheSwitcherPaneData.SwitcherName}_ftb_goto_top" && OutInpData.FTBTBarPosition != 0)
                    {
                        OutInpData.FTBTBarPosition = 0;
                        OutInpData.FTBTBarSpeed = 0;
                        bSendChanges = true;
                    }
                    else if (ShortcutName == $"{TheSwitcherPaneData.SwitcherName}_dsk1_goto_bottom" && OutInpData.DSK1TBarPosition != 1)
                    {
                        // The goto_bottom branches mirror goto_top with position 1; no background
                        // goto_bottom name is matched.
                        OutInpData.DSK1TBarPosition = 1;
                        OutInpData.DSK1TBarSpeed = 0;
                        bSendChanges = true;
                    }
                    else if (ShortcutName == $"{TheSwitcherPaneData.SwitcherName}_dsk2_goto_bottom" && OutInpData.DSK2TBarPosition != 1)
                    {
                        OutInpData.DSK2TBarPosition = 1;
                        OutInpData.DSK2TBarSpeed = 0;
                        bSendChanges = true;
                    }
                    else if (ShortcutName == $"{TheSwitcherPaneData.SwitcherName}_dsk3_goto_bottom" && OutInpData.DSK3TBarPosition != 1)
                    {
                        OutInpData.DSK3TBarPosition = 1;
                        OutInpData.DSK3TBarSpeed = 0;
                        bSendChanges = true;
                    }
                    else if (ShortcutName == $"{TheSwitcherPaneData.SwitcherName}_dsk4_goto_bottom" && OutInpData.DSK4TBarPosition != 1)
                    {
                        OutInpData.DSK4TBarPosition = 1;
                        OutInpData.DSK4TBarSpeed = 0;
                        bSendChanges = true;
                    }
                    else if (ShortcutName == $"{TheSwitcherPaneData.SwitcherName}_ftb_goto_bottom" && OutInpData.FTBTBarPosition != 1)
                    {
                        OutInpData.FTBTBarPosition = 1;
                        OutInpData.FTBTBarSpeed = 0;

                        bSendChanges = true;
                    }
                    else if (ShortcutName == $"{TheSwitcherPaneData.SwitcherName}_background_tbar_pos_reset")
                    {
                        // The reset branch zeroes the background position and speed even when they
                        // are already zero, because it has no difference test.
                        OutInpData.BKGDTBarPositionDbl = 0;
                        OutInpData.BKGDTBarSpeedDbl = 0;
                    }

                    // Closes the batch opened by BeginChanges; this runs for every double value,
                    // including one whose name matched no branch.
                    SwitcherOutXmlMsg.FinishChanges();

                    // Also runs when no branch matched, so any double-valued shortcut on this
                    // handler schedules a preset save.
                    DeferSaveToPreset();
                }
            }, e.ShortcutName, e.Value);
        }     

        /// <summary>
        /// Check Whether To Do A Manual Grab
        /// </summary>
        /// <param name="dTBarValue"></param>
        private void CheckIfCSManHandlingTBar(double dTBarValue)
        {
            // Ignored until the switcher has finished loading, so values set during start-up
            // neither start a grab nor change drag mode.
            if (!Switcher.bFinishedLoading) { return; }

            // A grab request is sent on every call that gets past the loading check, whatever the
            // position.
            ManualGrabTbar(true); // Send Back To CSKB To Start Grabbing TBar From Drag

            // Drag mode means the bar lies strictly between the ends: 0.4 gives true, while 0 or 1
            // gives false.
            bool bStateChange = dTBarValue != 0 && dTBarValue != 1;

            // The flag and the deferred check change only when drag mode flips; repeated mid-range
            // values such as 0.3 then 0.5 schedule the check once.
            if (TheSwitcherPaneData.bDragModeEnabled != bStateChange)
            {
                TheSwitcherPaneData.bDragModeEnabled = bStateChange;

                if (bStateChange)
                {
                    // Scheduled only when entering drag mode; leaving it at 0 or 1 clears the flag
                    // without scheduling anything.
                    DeferCheckIfCSKBManHandlingTBarDone();
                }
            }
        }

        private void DeferCheckIfCSKBManHandlingTBarDone()
        {
            // The 75 ms delay gives the drag-mode check time to run after the latest mid-range
            // position has been handled.
            _deferCheckingDragModeEnabled.Defer(TimeSpan.FromMilliseconds(75));
        }

        /// <summary>
        /// Handles T-Bar changed Notification From Image Flies
        /// </summary>
        /// <param name="dNewValue">The New, clamped T-Bar position</param>
        public void BKGDTBarChanged(double dNewValue)
        {
            // The body runs through BeginInvokeIfNecessary with the new value passed as TBarValue;
            // every later step uses TBarValue, except the Composition call, which uses the
            // captured dNewValue (the same number).
            Framework.UI.NetUtilities.BeginInvokeIfNecessary((double TBarValue) =>
            {
                // Check if DSK exists 
                if (TheSwitcherPaneData.DSKs != null && TheSwitcherPaneData.DSKs.Count() > 0)
                {
                    // The Reverse flip happens only in Dsk mode and only at an exact end of
                    // travel; values such as 0.999 do nothing here.
                    if (SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
                    {
                        if (TBarValue == 1 || TBarValue == 0)
                        {
                            // The flip is bracketed by BeginChanges and FinishChangesSilently, so
                            // the Reverse change is grouped like the other output changes but
                            // closed through the silent variant.
                            SwitcherOutXmlMsg.BeginChanges();

                            // Reverse toggles only on arrival at 0 and only when the first DSK's
                            // transition is ping-pong, so each return to the top alternates the
                            // direction of the next run.
                            if (TBarValue == 0)
                            {
                                // See if we need to Flip the Reverse flag in the case of Ping Pong (Extraordinay timing
                                // circumstance that the remote client may arrive with the change)
                                if (TheSwitcherPaneData.DSKs.First().Transition.PingPong)
                                {
                                    TheSwitcherPaneData.DSKs.First().Transition.Reverse = !TheSwitcherPaneData.DSKs.First().Transition.Reverse;
                                }
                            }
                            SwitcherOutXmlMsg.FinishChangesSilently();
                        }
                    }

                    // The piped selection is a '|'-separated string whose first segment names the
                    // selected delegate; lighting is updated only on the main switcher and when
                    // that segment mentions "background".
                    object CSO = GetPipedSelectedDelegates();
                    if (CSO != null && CSO is string && ((string)CSO).IsNOTNullOrEmptyOrEmptySpace())
                    {
                        string[] pars = ((string)CSO).Split('|');
                        if (IsMain && pars[0].Contains("background")) { SetTbarLighting("tbar1", (string)CSO, TBarValue, 0); }
                    }

                    // The progress bar is skipped only when the FX view reports an automatic start
                    // and bBKGDTBarPosChanged is explicitly false; a null flag still allows the
                    // update.
                    if (FxViewAction != FXViewEventArgs.FXViewAction.AutoStarted ||
                        (!TheSwitcherPaneData.bBKGDTBarPosChanged.HasValue || TheSwitcherPaneData.bBKGDTBarPosChanged.Value == true))
                    {
                        // Index 0 selects the background entry in the progress-bar deferral list.
                        UpdateDSKsPrgBar(0,TBarValue);
                    }

                    // TBarPosition is stored first and then announced, so bindings read the new
                    // value.
                    TBarPosition = TBarValue; NotifyPropertyChanged("TBarPosition");

                    if (TheSwitcherPaneData.Composition != null)
                    {
                        TheSwitcherPaneData.Composition.TBarChanged(TheSwitcherPaneData.eDSK_BGKD, dNewValue);
                    }

                    // Saved here only when DSKs exist, because the whole body sits inside the DSK
                    // check.
                    DeferSaveToPreset();
                }
            }, dNewValue);
        }

        /// <summary>
        /// Throttles progress-bar updates for one deferral entry; Index must lie within
        /// _listOfDeferActPgrBar, or ElementAt throws ArgumentOutOfRangeException.
        /// </summary>
        public void UpdateDSKsPrgBar(int Index, double dTBarValue)
        {

            // When no update is pending, the update is scheduled after
            // SWITCHER_UI_TBAR_PGRBAR_DEFER milliseconds with this value.
            if (!_listOfDeferActPgrBar.ElementAt(Index).IsCurrentlyDeferring()) 
            {
                _listOfDeferActPgrBar.ElementAt(Index).Defer(TimeSpan.FromMilliseconds(SWITCHER_UI_TBAR_PGRBAR_DEFER), dTBarValue);
                return;
            }
            // When one is already pending, it is deferred again with zero delay and the latest
            // value, so a fast drag ends with the newest position.
            _listOfDeferActPgrBar.ElementAt(Index).Defer(TimeSpan.FromMilliseconds(0), dTBarValue);
        }

        /// <param name="eDsk">Which DSK (Internal)</param>
        public void DSKTBarChanged(eDSK eDsk, double dNewValue)
        {
            // The lighting branches copy the background logic per DSK: the first piped segment
            // must name the same dskN as the eDSK passed in, and only the main switcher lights the
            // bar.
            object CSO = GetPipedSelectedDelegates();
            if (CSO != null && CSO is string && ((string)CSO).IsNOTNullOrEmptyOrEmptySpace())
            {
                string[] pars = ((string)CSO).Split('|');                
                if (IsMain && pars[0].Contains("dsk1") && eDsk == TheSwitcherPaneData.eDSK_DSK1) { SetTbarLighting("tbar1", (string)CSO, dNewValue, 0); }
                else if (IsMain && pars[0].Contains("dsk2") && eDsk == TheSwitcherPaneData.eDSK_DSK2) { SetTbarLighting("tbar1", (string)CSO, dNewValue, 0); }
                else if (IsMain && pars[0].Contains("dsk3") && eDsk == TheSwitcherPaneData.eDSK_DSK3) { SetTbarLighting("tbar1", (string)CSO, dNewValue, 0); }
                else if (IsMain && pars[0].Contains("dsk4") && eDsk == TheSwitcherPaneData.eDSK_DSK4) { SetTbarLighting("tbar1", (string)CSO, dNewValue, 0); }
            }

            // These can only happen when the T-Bar is MAN moved (in PG II mode)
            // is 0 or 100%, so we are updateing the STOPS light in that case
            if (dNewValue == 0 || dNewValue == 1)
            {
                // Maps the DSK to a 1-based index for DskAutoComplete; background takes the slot
                // after the last DSK.
                int iDSK_Index = 0;

                if (eDsk == TheSwitcherPaneData.eDSK_DSK1)
                {
                    iDSK_Index = 1;

                }
                else if (eDsk == TheSwitcherPaneData.eDSK_DSK2)
                {
                    iDSK_Index = 2;

                }
                else if (eDsk == TheSwitcherPaneData.eDSK_DSK3)
                {
                    iDSK_Index = 3;

                }
                else if (eDsk == TheSwitcherPaneData.eDSK_DSK4)
                {
                    iDSK_Index = 4;
                }
                else // BGKD (lastindex+1)
                {
                    // For example, on the main switcher with iMain_num_dsks equal to 2, the
                    // background maps to index 3; other switchers use iME_num_dsks.
                    iDSK_Index = IsMain ? Switcher.iMain_num_dsks + 1 : Switcher.iME_num_dsks + 1;
                }
                // Force updating BGKD and FTB - consistency with CF software
                DskAutoComplete(iDSK_Index);
            }
            // Unlike BKGDTBarChanged, this method does not marshal to the UI thread, and it runs
            // its composition update and save whether or not DSKs exist.
            if (TheSwitcherPaneData.Composition != null)
            {                
                TheSwitcherPaneData.Composition.TBarChanged(eDsk, dNewValue);
            }            
            DeferSaveToPreset();
        }

        private void DskAutoComplete(int DskIndex)
        {
        }

        /// <summary>
        /// Dangerous Assumption But - every 5 frames of T-Bar movement, SetSwitcherButtonState was called
        ///                            leading to JIT OnRowButtonSetState (page lighting optimisation)
        ///                            Thus moved here. Unless sw is driving the TBar, in which case 
        ///                            we wait until 0 or 100 to update
        /// </summary>
        private void ProcessDSKTBarPosChange(int DSKIndex, bool AUTOing, Position_Value<TBarDirection> dir)
        {
            // No take-state changes are made while a composition action is in its Start state.
            if (TheSwitcherPaneData.CompActStatus != CompositionEventArgs.CompositionAction.Start)
            {
                if (TheSwitcherPaneData.DSKs != null && TheSwitcherPaneData.DSKs.Count() > 0)
                {
                    // DSKIndex is zero-based into TheSwitcherPaneData.DSKs; at the top the DSK is
                    // marked as not taken.
                    if (dir.Value == TBarDirection.AT_TOP)
                    {
                        TheSwitcherPaneData.DSKs.ElementAt(DSKIndex).TBar.HasTaken = false;
                    }
                    else if (dir.Value == TBarDirection.AT_BOTTOM)
                    {
                        // If At Bottom, mimic CS behaviour and set TBar Position Value...
                        TheSwitcherPaneData.DSKs.ElementAt(DSKIndex).TBar.HasTaken = true;
                    }
                    else if (dir.Value == TBarDirection.GOING_DOWN)
                    {
                        // Moving in either direction sets IsTaking only when the move comes from
                        // an auto transition; a manual move leaves IsTaking unchanged.
                        if (AUTOing)
                        {
                            if (!TheSwitcherPaneData.DSKs.ElementAt(DSKIndex).TBar.IsTaking)
                            {
                                TheSwitcherPaneData.DSKs.ElementAt(DSKIndex).TBar.IsTaking = true;

                            }
                        }
                    }
                    else if (dir.Value == TBarDirection.GOING_UP)
                    {
                        if (AUTOing)
                        {
                            if (!TheSwitcherPaneData.DSKs.ElementAt(DSKIndex).TBar.IsTaking)
                            {
                                TheSwitcherPaneData.DSKs.ElementAt(DSKIndex).TBar.IsTaking = true;
                            }
                        }

                    }
                    else if (dir.Value == TBarDirection.HELD_IN_MIDDLE)
                    {
                        // Holding the bar mid-travel always clears IsTaking, even if an auto had
                        // set it.
                        TheSwitcherPaneData.DSKs.ElementAt(DSKIndex).TBar.IsTaking = false;

                    }
                }
            }
        }

        #region Colour Groups

        private void CheckColorGroup()
        {
            // Nothing is sent until row models exist.
            if (TheSwitcherPaneData.RowModels == null || TheSwitcherPaneData.RowModels.Count() == 0) { return; }

            // Source A maps to row 0 and source B to row 1; each notification is silent and is
            // skipped when its source has no matching column.
            Column SrcA = _columnList.GetColumnByInternalSwitcherModuleId(TheSwitcherPaneData.OutSimInpData.SourceASource);
            if (SrcA != null)
            {
                TheSwitcherPaneData.RowModels.ElementAt(0).SendNotificationOfSilentRowChanged(
                                                          ListOfSwitcherRows.ElementAt(0).RowNamedInput,
                                                          SrcA.Id);
            }

            Column SrcB = _columnList.GetColumnByInternalSwitcherModuleId(TheSwitcherPaneData.OutSimInpData.SourceBSource);
            if (SrcB != null)
            {
                TheSwitcherPaneData.RowModels.ElementAt(1).SendNotificationOfSilentRowChanged(
                                          ListOfSwitcherRows.ElementAt(1).RowNamedInput,
                                          SrcB.Id);
            }
        }

        /// <summary>
        /// Lights the selected source on each row whose named or plain input name matches
        /// ShortcutRow.
        /// </summary>
        public void SetSwitcherButtonState(string ShortcutRow, string Source)
        {
            ListOfSwitcherRows.ForEach((switcherRow) =>
            {
                if ((switcherRow != null && switcherRow.RowNamedInput.Equals(ShortcutRow)) || switcherRow.RowInput.Equals(ShortcutRow))
                {
                    // When the source has no column, both shortcut states fall back to the column
                    // named "black": its Id for the named row and its ColumnIndex for the plain
                    // row.
                    Column col = _columnList.GetColumnByInternalSwitcherModuleId(Source);

                    shortCuts.SetState(switcherRow.RowNamedInput, (col == null ? _columnList.GetColumnByName("black").Id : (object)col.Id), string.Empty);
                    shortCuts.SetState(switcherRow.RowInput, (col == null ? _columnList.GetColumnByName("black").ColumnIndex : (object)col.ColumnIndex), string.Empty);
                    // The button callback receives the looked-up column itself, which is null when
                    // the fallback was used.
                    OnRowButtonSetState(switcherRow.RowInput + "_button", col);
                }
            });
        }

        /// <summary>
        /// Updates the row's selection fields using the same matching and "black" fallback as
        /// SetSwitcherButtonState, but sets no shortcut state.
        /// </summary>
        public void UpdateSwitcherButtonColorGroupInfo(string ShortcutRow, string Source)
        {
            ListOfSwitcherRows.ForEach((switcherRow) =>
            {
                if ((switcherRow != null && switcherRow.RowNamedInput.Equals(ShortcutRow)) || switcherRow.RowInput.Equals(ShortcutRow))
                {
                    Column col = _columnList.GetColumnByInternalSwitcherModuleId(Source);
                    switcherRow.SelectedInput = col == null ? _columnList.GetColumnByName("black").ColumnIndex : col.ColumnIndex;
                    switcherRow.SelectedNameInput = col == null ? _columnList.GetColumnByName("black").Id : col.Id;
                    if (col != null)
                    {
                        // The current frame-buffer fields change only for a real column, so a
                        // fallback keeps the previous buffer; the row is looked up by RowIndex,
                        // which must equal its position in ListOfSwitcherRows.
                        ListOfSwitcherRows[switcherRow.RowIndex].CurrentFrmBfrName = col.Id;
                        ListOfSwitcherRows[switcherRow.RowIndex].CurrentFrmBfrIndex = col.ColumnIndex;
                    }
                }
            });
        }

        #endregion Colour Groups

        private void OnSwitcherViewModelConnectedChanged(object sender, EventArgs e)
        {
            // The sender is cast to SwitcherViewModel, so any other sender type throws
            // InvalidCastException; a sender with VirtualInputIndex 0 changes nothing.
            if (((SwitcherViewModel)sender).VirtualInputIndex == 0)
            {
                return;
            }
            
                // Only one view model is connected at a time: when this one is the sender it
                // becomes connected, and when another is the sender this one disconnects.
                if (sender == this)
                {
                    if (_connectedToSwitcherView == false)
                    {
                        // The local flag and the pane-data flag are written together, and only
                        // when the state actually changes.
                        TheSwitcherPaneData.ConnectedToSwitcherView = _connectedToSwitcherView = true;
                    }
                }
                else
                {
                    if (_connectedToSwitcherView == true)
                    {
                        TheSwitcherPaneData.ConnectedToSwitcherView = _connectedToSwitcherView = false;
                    }
                }
            
        }

        #endregion "Private Methods"

        #region BKGD

        /// <summary>
        /// Handling Of UI Take TBar Model Drag End (i.e. "Take" Button Action, not GPIO)
        /// </summary>
        internal void DSK_TakePushed(object sender, TBarEventArgs e)
        {
            // Presses are ignored until the special preset load has completed.
            if (Switcher.bLoadedAllSwitcherPresetSpecial)
            {
                if (e.View is DskModel Dsk)
                {
                    // A directional press takes the asynchronous path and returns; the Task is not
                    // awaited, so this handler returns before the directional wait ends.
                    if (e.DirectionalValue != null)
                    {
                        DoDirectionalAsync(e.DirectionalValue, Dsk.ShortcutPrefix, Directionaltype.Take);
                        return;
                    }
                    else if (Dsk.TransitionType == eTransitionTypes.BKGD && SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
                    {

                        // With the background bar off zero and a "cut" effect, the dedicated
                        // take-at-zero path is used instead of the normal background take.
                        if (TheSwitcherPaneData.OutSimInpData.BKGDTBarPositionDbl != 0.0 && Dsk.Transition.EffectPath.FastEquals("cut"))
                        {
                            PerformTBarAtZeroAndBKGDTake();
                        }
                        else
                        {
                            BKGD_Take(Dsk.TransitionType, e.View.ShortcutPrefix, e.DirectionalValue);
                        }
                    }
                    else if (Dsk.TransitionType == eTransitionTypes.DSK)
                    {

                        // The key has the form SwitcherName_prefix, the same form used by
                        // DoDirectionalAsync and ResetDirectional.
                        string Key = TheSwitcherPaneData.SwitcherName.ToString() + "_" + Dsk.ShortcutPrefix;
                        // The directional flag passed to DSK_Take is the stored TakeValue only
                        // while the entry holds an active request; a missing key or type None
                        // passes null.
                        DSK_Take(Dsk.TransitionType, e.View.ShortcutPrefix, Dsk.Transition.SourceIndex, Dsk.LayerIndex,
                            TheSwitcherPaneData.DskDirectional.ContainsKey(Key) &&
                            TheSwitcherPaneData.DskDirectional[Key].Item1 != SwitcherPaneData.Directionaltype.None ?
                            (bool?)TheSwitcherPaneData.DskDirectional[Key].Item2 : null);
                        // In this handler the save is scheduled only for DSK takes; Auto schedules
                        // it for every DskModel press.
                        DeferSaveToPreset();
                    }
                }
            }
        }

        /// <summary>
        /// Handling Of UI Auto TBar Model Drag End (i.e. "Auto" Button Action, not GPIO or Foot Switch)
        /// </summary>
        internal void DSK_AutoPushed(object sender, TBarEventArgs e)
        {
            if (Switcher.bLoadedAllSwitcherPresetSpecial)
            {
                if (e.View is DskModel Dsk)
                {
                    if (e.DirectionalValue != null)
                    {
                        DoDirectionalAsync(e.DirectionalValue, Dsk.ShortcutPrefix, Directionaltype.Auto);
                    }
                    else if (Dsk.TransitionType == eTransitionTypes.BKGD && SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
                    {
                        // A background auto passes the T-Bar's own reverse state, the transition's
                        // Reverse flag and speed, and whether the effect name is "Cut".
                        BKGD_Auto(Dsk.TransitionType,
                            TheSwitcherPaneData.SwitcherName.ToString(),
                            e.TBar.IsReverse,
                            Dsk.Transition.Reverse, ((IDsk)e.View).Transition.Speed, e.DirectionalValue, e.TransitionSpeed, Dsk.EffectName.FastEquals("Cut"));
                    }
                    else if (Dsk.TransitionType == eTransitionTypes.DSK)
                    {
                        string Key = TheSwitcherPaneData.SwitcherName.ToString() + "_" + Dsk.ShortcutPrefix;
                        // DSK autos read the directional flag from DskDirectional under the same
                        // rule as DSK takes.
                        DSK_Auto(Dsk.TransitionType, Dsk.LayerPrefix.ToString(), Dsk.Transition.SourceIndex,
                            e.TBar.IsReverse, ((IDsk)e.View).Transition.Speed, Dsk.LayerIndex,
                            TheSwitcherPaneData.DskDirectional.ContainsKey(Key) &&
                            TheSwitcherPaneData.DskDirectional[Key].Item1 != SwitcherPaneData.Directionaltype.None ?
                            (bool?)TheSwitcherPaneData.DskDirectional[Key].Item2 : null, Dsk.EffectName.FastEquals("Cut"));
                    }
                    DeferSaveToPreset();
                }
            }
        }


        private void ResetDirectional(string Key)
        {
            (Directionaltype type, bool TakeValue, AsyncLock lockObj, AsyncAutoResetEvent waitEvent) Retrieved = default((Directionaltype type, bool TakeValue, AsyncLock lockObj, AsyncAutoResetEvent waitEvent));
            // The tuple is a value copy, so changes below take effect only through the write-back
            // into the dictionary.
            if (TheSwitcherPaneData.DskDirectional.TryGetValue(Key, out Retrieved))
            {
                // Only an active request is reset; a second reset on a cleared entry does not
                // signal the wait event again.
                if (Retrieved.lockObj != null && Retrieved.waitEvent != null && Retrieved.type != Directionaltype.None)
                {
                    Retrieved.type = Directionaltype.None;
                    Retrieved.TakeValue = false;
                    // Setting the event releases the wait in DoDirectionalAsync, which then drops
                    // the entry's lock.
                    Retrieved.waitEvent.Set();

                    TheSwitcherPaneData.DskDirectional[Key] = Retrieved;
                }
            }
        }

        /// <summary>
        /// This function, invoked by the CSShortcuts support does the retrieval from the DskDirectional (which stores information regarding 
        /// whether or not we should commence a directional transition. If there is a take or auto to be actioned with directional elements, we 
        /// wait in this function until all directional sources have been validated - that they are sources etc
        /// </summary>
        /// <param name="DirectionalValue">Directional Take Click on BGKD T-Bar Custom Control</param>
        /// <param name="ShortcutPrefix">Layer Prefix</param>
        /// <param name="type">Auto or Take</param>
        /// <returns></returns>
        private async Task DoDirectionalAsync(bool? DirectionalValue, string ShortcutPrefix, Directionaltype type)
        {
            (Directionaltype type, bool TakeValue, AsyncLock lockObj, AsyncAutoResetEvent waitEvent) Retrieved = default((Directionaltype type, bool TakeValue, AsyncLock lockObj, AsyncAutoResetEvent waitEvent));
            string Key = TheSwitcherPaneData.SwitcherName.ToString() + "_" + ShortcutPrefix;
            // A key with no dictionary entry, or an entry lacking a lock or event, makes the call
            // do nothing.
            if (TheSwitcherPaneData.DskDirectional.TryGetValue(Key, out Retrieved))
            {
                if (Retrieved.lockObj != null && Retrieved.waitEvent != null)
                {
                    await Task.Run(async () =>
                    {
                        // The lock stays held until ResetDirectional signals the event, so a
                        // second directional press on the same key waits here until the first is
                        // cleared.
                        using (var releaser = await Retrieved.lockObj.LockAsync().ConfigureAwait(false))
                        {
                            Retrieved.type = type;
                            // Both callers test DirectionalValue for null before calling, so Value
                            // is read only when a value is present.
                            Retrieved.TakeValue = DirectionalValue.Value;
                            // The request is written back before the shortcut fires, so handlers
                            // reached through that shortcut see the new type and TakeValue in
                            // DskDirectional.
                            TheSwitcherPaneData.DskDirectional[Key] = Retrieved;
                            // For example, a directional Take on key "A_dsk1" triggers the
                            // shortcut "A_dsk1_take"; a type other than Take or Auto leaves the
                            // key unchanged.
                            string ScutKey = Key + (type == Directionaltype.Take ? "_take" :
                                type == Directionaltype.Auto ? "_auto" : string.Empty);
                            shortCuts.TriggerShortcut(ScutKey, new ShortcutEventArgs(ScutKey, null));
                            // Blocks this thread-pool thread, not the caller, until the event is
                            // set.
                            Retrieved.waitEvent.WaitAsync().GetAwaiter().GetResult();
                        }
                        return;
                    }).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Use UI Changes To Update Switcher Output Message (Transition Speed)
        /// </summary>
        internal void Transition_Changed(object sender, TransitionChangeEventArgs e)
        {
            // The event model must be a DskModel, or the cast throws InvalidCastException.
            var Dsk = (DskModel)e.Model;
                
            // Background transition edits are ignored in LiveSet mode; all other changes are
            // forwarded field by field to the overload and then saved.
            if (Dsk.TransitionType == eTransitionTypes.BKGD && SwitcherPaneMode == SwitcherConfigurationMode.LiveSet) { return; }
            var Transition = e.Transition;
            Transition_Changed(Dsk.TransitionType, Dsk.ShortcutPrefix,
                    Transition.EffectPath, Transition.Reverse, Transition.Speed, Transition.SourceIndex, Dsk.LayerIndex, Transition.AudioPathFwd, Transition.AudioPathRev, Dsk.UpstreamEnabled);
            DeferSaveToPreset();
        }

        /// <summary>
        /// When In DSK Bin "Stinger Templates", check if some have been (just) dropped and if so calculate
        /// metadata for new image (difference between FG and BG ) and save state
        /// </summary>
        private void DskModel9BinOverlayEffectChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to IconImageSource changes and only after the full preset has loaded, so
            // the images set while loading do not trigger a page update.
            if (Switcher.bLoadedAllSwitcherPreset && e.PropertyName.FastEquals("IconImageSource"))
            {
                UpdateEffectBingPage();
            }
        }

        #endregion BKGD
    }
}
