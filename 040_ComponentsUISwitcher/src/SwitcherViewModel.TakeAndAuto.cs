/*
 * Turns control-pane and switcher events into edits of the outgoing switcher state in
 * TheSwitcherPaneData.OutSimInpData, for the background bar and the DSK layer bars. Take methods
 * move a bar straight to an end position. The AUTO methods compute a signed bar speed as the
 * reciprocal of the requested speed, where the sign picks the direction, and send infinite, CUT or
 * very short transitions through the "_take" shortcut instead. Most writes sit between
 * SwitcherOutXmlMsg.BeginChanges and FinishChanges, which groups the field changes made between
 * them. Direction comes from incoming TBarDirections, directional state and Ross-mode flags, and
 * effect audio is started or stopped to match each move.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Services.Interfaces.Constants;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Shortcuts;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Models;
using Components.UI.Switcher.Interfaces.Views;
using Components.UI.Switcher.Models;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Interfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Components.UI.Switcher
{
    public sealed partial class SwitcherViewModel : ViewModelBase, ISwitcherViewModel, IPreviewModeSupport, IShortcutProvider, ISwitcherPane
    {
        #region Interaction with the control pane
        /// <summary>
        /// Routes a control-pane positioning change to the index-based Positioning_Changed
        /// overload. A DSK view sends its layer index with row -1, and a row options view sends one
        /// or more source rows with layer -1. Nothing is forwarded while LoadSwitcherXmlStatus is
        /// FromTabChange, but the preset save is still deferred unless a preset is loading.
        /// </summary>
        internal void Positioning_Changed(object sender, PositioningChangedEventArgs e)
        {
            // Whichever index the event does not set stays -1 in the forwarded call, so a row edit
            // passes DskIndex -1.
            int DskIndex = -1;
            int CurrentlySelectedSourceRowIndex = -1;
            List<int> listOfInputsToChange = new List<int>();

            if (e != null && e.View is IDsk)
            {
                DskIndex = ((IDsk)e.View).LayerIndex;
                
                if (LoadSwitcherXmlStatus != LoadSwitcherXml.FromTabChange)
                {
                    Positioning_Changed(DskIndex, -1, e.ChangeType, e.Positioning);
                }
            }
            else if (e.View is RowOptionsModel)
            {
                // Rows are shifted by one to input numbers, so the row at RowIndex 2 becomes input
                // 3.
                CurrentlySelectedSourceRowIndex = ((RowOptionsModel)e.View).RowIndex + 1;
                
                // Picking the last source row fans the change out to every input from SourcesCount
                // up to 4 inclusive. For example, SourcesCount 3 with RowIndex 2 gives inputs 3
                // and 4. Any other row changes only its own input.
                if(CurrentlySelectedSourceRowIndex == TheSwitcherPaneData.SourcesCount)
                {
                    for (int i = TheSwitcherPaneData.SourcesCount; i <= 4; i++)
                    {
                        listOfInputsToChange.Add(i);
                    }
                }
                else
                {
                    listOfInputsToChange.Add(CurrentlySelectedSourceRowIndex);
                }
                
                if (LoadSwitcherXmlStatus != LoadSwitcherXml.FromTabChange)
                {
                    // All row updates go inside one BeginChanges/FinishChanges pair, so a
                    // fanned-out change to several inputs is grouped together.
                    SwitcherOutXmlMsg.BeginChanges();
                    listOfInputsToChange.ForEach(rowIndex =>
                    {
                        Positioning_Changed(DskIndex, rowIndex, e.ChangeType, e.Positioning);
                    });
                    SwitcherOutXmlMsg.FinishChanges();
                }
            }

            // If LOADED from a preset, the preset will be saved after loading is completed.  
            // So here we defer saving for performance.
            if (!TheSwitcherPaneData.IsLoadingPreset)
            {
                DeferSaveToPreset();
            }
        }
        #endregion

        #region Interation with the Switcher

        #region Background
        /// <summary>
        /// Acts only for a MIX transition while the pane is in Dsk mode. It swaps the program and
        /// preview XML, then stops the effect audio for the background input and for its partner
        /// input iTotalNumberOfDSKs further on. Both indices are offset by VirtualInputIndex.
        /// </summary>
        internal void BKGD_Take(eTransitionTypes eTT, string strDSKPrefix, bool? DirectionalValue)
        {
            if (eTT == eTransitionTypes.MIX && this.SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
            {
                SwapProgPrevXML();
                StopEffectAudio((TheSwitcherPaneData.iBkgdIndex - VirtualInputIndex));
                StopEffectAudio((TheSwitcherPaneData.iBkgdIndex + Switcher.iTotalNumberOfDSKs - VirtualInputIndex));
            }
        }
        #endregion

        #region DSK
        /// <summary>
        /// Moves a DSK layer, or the FTB bar for DSK_BOTH, straight to an end. It decides an on/off
        /// target, writes position 1 or 0 with the bar at rest, and stops effect audio for plain
        /// DSK takes.
        /// </summary>
        internal void DSK_Take(eTransitionTypes eTT, string strDSKPrefix, int SourceIndex, int LayerIndex, bool? DirectionalValue)
        {
            bool? bValue;
            // The layer's input slot is counted from the background index, so iBkgdIndex 10 with
            // LayerIndex 2 gives 12. It is used only for the audio indices.
            int SimInpDskIndex = TheSwitcherPaneData.iBkgdIndex + LayerIndex;
            if (eTT == eTransitionTypes.DSK || eTT == eTransitionTypes.DSK_BOTH)
            {
                // Makes sure the directional name carries the switcher name once. With switcher
                // name A, the prefix "dsk1" becomes "A_dsk1", and "A_dsk1" is left unchanged.
                string eTT_string = (strDSKPrefix.StartsWith(SwitcherName.ToString()) ? strDSKPrefix : SwitcherName.ToString() + "_" + strDSKPrefix);
                // For DSK_BOTH with a compound prefix, only the part after the last underscore
                // names the bar to grab, so "A_ftb" grabs "ftb". Otherwise the whole prefix is
                // used.
                GrabTbar(new List<string> { ((eTT == eTransitionTypes.DSK_BOTH && strDSKPrefix.Contains("_")) ? strDSKPrefix.Split('_').Last() : strDSKPrefix) });
                // Layers 1 to 4 read their own direction entry, and any other LayerIndex,
                // including 0, reads the FTB entry.
                TBarDirection direction = TheSwitcherPaneData.IncSimInpData.TBarDirections[LayerIndex == 1 ? this.eDSK_DSK1 : LayerIndex == 2 ? this.eDSK_DSK2 : LayerIndex == 3 ? this.eDSK_DSK3 : LayerIndex == 4 ? this.eDSK_DSK4 : this.eDSK_FTB].Value;
                // The target is chosen in priority order. An explicit DirectionalValue wins and
                // clears the directional state. A layer in Ross mode that is normal-taking-off
                // goes off. With no derived direction, the current bar position decides. A derived
                // direction is forced to on when the bar sits exactly at 0.
                bValue = FigureOutDirectionForDSK(direction, eTT_string, true);
                if (DirectionalValue != null)
                {
                    bValue = DirectionalValue;
                    ResetDirectional(eTT_string);
                }
                else if (TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode != null && LayerIndex < TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode.Count &&
                         TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode.ElementAt(LayerIndex) == RossMode.InRossMode_IsNormalTakingOff)
                {
                    bValue = false;
                }
                else
                if (bValue == null) // Doesn't have direction?
                {
                    double val = TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(LayerIndex);
                    // The bar position is rounded to a 0.01 step and compared with 0.5. A value of
                    // 0.5 or more takes the layer on, and anything lower takes it off.
                    bValue = ControlsHelper.roundValue(val, 0.01) >= 0.5;
                }
                else 
                    if (TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(LayerIndex) == 0d)
                    bValue = true;

                // Source, position and bar motion fields are written in one batch. The inline
                // action only scopes columnId.
                SwitcherOutXmlMsg.BeginChanges();
                new Action(() =>
                    {
                        string columnId = string.Empty;
                        //Source
                        columnId = _columnList.GetColumn(SourceIndex).SwitcherModuleId;
                        
                        // Only a plain DSK take replaces the layer source, using the module id of
                        // column SourceIndex, and only when it differs. DSK_BOTH leaves the source
                        // unchanged.
                        if (eTT == eTransitionTypes.DSK && !TheSwitcherPaneData.OutSimInpData.GetDSKSourceByIndex(LayerIndex).Equals(columnId))
                        {
                            TheSwitcherPaneData.OutSimInpData.SetDSKSourceByIndex(LayerIndex, columnId);
                        }
                        
                        if (bValue == true)
                        { 
                            TheSwitcherPaneData.OutSimInpData.SetDSKTBarPositionByIndex(LayerIndex, 1d, false);
                        }
                        else
                        { 
                            TheSwitcherPaneData.OutSimInpData.SetDSKTBarPositionByIndex(LayerIndex, 0d, false);
                        }
                        // Zero speed plus the fixed smoothing, barrier and anim-position values
                        // leave the layer resting at the new position. DSK_Auto's halt path writes
                        // these same values.
                        TheSwitcherPaneData.OutSimInpData.SetDSKTBarSpeedByIndex(LayerIndex, 0d, false);
                        TheSwitcherPaneData.OutSimInpData.SetDSKTBarSmoothByIndex(LayerIndex, 0d);
                        TheSwitcherPaneData.OutSimInpData.SetDSKTBarBarrierByIndex(LayerIndex, -1d);
                        TheSwitcherPaneData.OutSimInpData.SetDSKAnimPosSmoothnessByIndex(LayerIndex, -1d);
                        TheSwitcherPaneData.OutSimInpData.SetDSKAnimPosSpeedByIndex(LayerIndex, 1000d);
                    }
                ).Invoke();
                SwitcherOutXmlMsg.FinishChanges();

                // Audio is stopped for the layer input and its partner iTotalNumberOfDSKs further
                // on, and only for plain DSK takes.
                if (eTT == eTransitionTypes.DSK)
                {
                    StopEffectAudio((SimInpDskIndex - VirtualInputIndex));
                    StopEffectAudio((SimInpDskIndex + Switcher.iTotalNumberOfDSKs - VirtualInputIndex));
                }
            }
        }

        /// <summary>
        /// Reads the AUTO state from the incoming data, not the outgoing data.
        /// </summary>
        internal bool GetIfDskAutoingByIndex(int iIndex)
        {
            return TheSwitcherPaneData.IncSimInpData.GetIfDskAutoingByIndex(iIndex);
        }
        #endregion

        #endregion

        #region Interation with the App/OS == decision which function based upon the direction its going etc.
        /// <summary>
        /// Runs when a background AUTO completes. It returns at once while CompActStatus is
        /// AutoStarted. Otherwise it refreshes outgoing Source A (slot 0) and Source B (slot 1)
        /// from the incoming sources, then checks the color group.
        /// </summary>
        private void BKGDAUTOComplete()
        {

            // Check if this took place due to user intervention (Composition) or programmatically (AUTO or CUT)
            if (TheSwitcherPaneData.CompActStatus == CompositionEventArgs.CompositionAction.AutoStarted) { return; }
        
            CheckIfNeedToUpdateOutgoingSourceAOrSourceB(TheSwitcherPaneData.IncSimInpData.SourceASource, 0);
            CheckIfNeedToUpdateOutgoingSourceAOrSourceB(TheSwitcherPaneData.IncSimInpData.SourceBSource, 1);
            CheckColorGroup();
            // On the main pane, a pending auto-play transition (previous index not -1) is cleared
            // by setting -1, and the change is sent with FinishChangesSilently.
            if (IsMain && _previousTransitionIndex != -1)
            {
                SwitcherOutXmlMsg.BeginChanges();
                (this as ISwitcherPane).SetAutoPlayTransition(-1);
                SwitcherOutXmlMsg.FinishChangesSilently();
            }
        }

        /// <summary>
        /// Triggers the BKGD's AUTO action (according to the specified parameters).
        /// </summary>
        private void BKGD_Auto(eTransitionTypes eTT, string strDSKPrefix, bool IsReverse, bool IsPingPongReverse, double Speed, bool? DirectionalValue, double? TransitionSpeed, bool IsCUT = false)
        {
            // Only a MIX transition in Dsk mode is handled; every other combination leaves the
            // state untouched.
            if (eTT == eTransitionTypes.MIX && this.SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
            {
                double fSpeed;
                TBarDirection currentBackgroundTbarPosition = TheSwitcherPaneData.IncSimInpData.TBarDirections[this.eDSK_BGKD].Value;
                
                // An explicit TransitionSpeed replaces Speed before the speed is validated.
                if (TransitionSpeed != null)
                    Speed = (double)TransitionSpeed;

                // A negative speed breaks into the debugger and returns without writing anything.
                if (Speed < 0f)
                {
                    Switcher.DebuggerBreak();
                    return;
                }

                // A reverse request is kept only when the background bar is not at the top, so
                // from the top the AUTO runs forward.
                if (IsReverse)
                {
                    IsReverse = currentBackgroundTbarPosition != TBarDirection.AT_TOP;
                }

                // For example, Speed 2 gives 0.5 and a reversed Speed 2 gives -0.5. Speed 0 gives
                // an infinite value, which the check below turns into a take.
                fSpeed = (1.0 / ((IsReverse ? -1f : 1f) * Speed));
                
                //Set Priority low if BK SpeedB is less than 2 
                bool lowPriorityIfNeeded = TheSwitcherPaneData.DSKs[0].Transition.Speed * Config.SwitcherProperties.Framerate <= 2f;

                // The "_take" shortcut is used instead of an animated AUTO in four cases: an
                // infinite speed, a zero speed from the top, an explicit CUT, or a first DSK
                // transition whose Speed times the frame rate is 2 or less (for example 0.04 at 50
                // gives 2).
                if (double.IsInfinity(fSpeed) ||
                    (currentBackgroundTbarPosition == TBarDirection.AT_TOP && (Math.Sign(Speed) == -1 || Speed == 0)) ||
                    IsCUT || lowPriorityIfNeeded)
                {
                    // Traces only when bPrintAutoPlay is set.
                    System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, $"{this.SwitcherName.ToString()}_take", $"{DateTime.Now.ToString("HH:mm:ss")}");
                    // The CUT command doesn't like parameters so make IsCUT redundant as the shortcut app just needs to get our 
                    // attention and then has to determine if we are CUTTING or TAKING based upon the current Tbar position
                    shortCuts.TriggerShortcut($"{this.TheSwitcherPaneData.SwitcherName.ToString()}_take", new ShortcutEventArgs() { SenderName = "ui.switcher" });

                    return;
                }
                // The undo snapshot is queued, not taken here. The queued work fills the shared
                // urss fields before calling _saveAction, so those three assignments must stay
                // ahead of the invoke.
                if (Versioning.SwitcherUndo && IsMain && IsCurrentSwitcherStateChanged())
                {
                    // The queued work blocks on GetMaMEsCurrentPresetStateAsync and records the
                    // result as a SaveA2 snapshot originating from MainSourceA. The snapshot is
                    // queued only on the main pane with undo versioning on and a changed switcher
                    // state.
                    SwitcherUndoRedoSaveMessages.Add(new(() =>
                    {
                        Dictionary<XElement, XElement> response = GetMaMEsCurrentPresetStateAsync().GetAwaiter().GetResult();

                        UndoRedoSaveState urss2 = new()
                        {
                            URST = UndoRedoSaveState.UndoRedoSaveType.SaveA2,
                            SICT = SaveOriginatingFrom.MainSourceA,
                            PresetToSaveToUndoOrRedoStack = response                                
                        };
                        urss.URST = urss2.URST;
                        urss.SICT = urss2.SICT;
                        urss.PresetToSaveToUndoOrRedoStack = urss2.PresetToSaveToUndoOrRedoStack;
                        this._saveAction.Invoke();
                    }));
                }
                
                // The background bar is grabbed and its fields written in one batch. Both exits
                // below close the batch before returning.
                SwitcherOutXmlMsg.BeginChanges();
                GrabTbar(new List<string> { "background" });
                // The ping-pong flag is sent as the bar's reverse setting and also picks the audio
                // direction further down.
                TheSwitcherPaneData.OutSimInpData.BKGDTBarReverse = IsPingPongReverse;
                //This is for BKGD AUTO when restarting 
                if (currentBackgroundTbarPosition == TBarDirection.GOING_DOWN || currentBackgroundTbarPosition == TBarDirection.GOING_UP)
                {
                    //No Transition Speed because we really do not know for sure where the position is...
                    if (!TransitionSpeed.HasValue)
                    {
                        // Pressing AUTO again while the bar moves without an explicit speed halts
                        // it in place. SetAUTOing(null) also clears IsAUTOing and writes zero
                        // speed a second time.
                        TheSwitcherPaneData.OutSimInpData.BKGDTBarSpeedDbl = 0d;
                        TheSwitcherPaneData.OutSimInpData.BKGDTBarSmoothStr = "0.0";
                        TheSwitcherPaneData.OutSimInpData.BKGDTBarBarrierStr = "-1.0";

                        // VI panes get barrier "-1", smooth "0" and auto direction off in place of
                        // the generic strings.
                        if (this.SwitcherPaneType == eSwitcherPaneType.SwitcherVI)
                        {
                            TheSwitcherPaneData.OutSimInpData.BKGDTBarBarrierStr = "-1";
                            TheSwitcherPaneData.OutSimInpData.BKGDTBarSmoothStr = "0";
                            TheSwitcherPaneData.OutSimInpData.BKGDTBarAutoDirn = false;
                        }
                        StopEffectAudio((TheSwitcherPaneData.iBkgdIndex - VirtualInputIndex));
                        StopEffectAudio((TheSwitcherPaneData.iBkgdIndex + Switcher.iTotalNumberOfDSKs - VirtualInputIndex));
                        SetAUTOing(null);
                        //Shove this in to let us know it's just resting
                        System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, fSpeed, $"{DateTime.Now.ToString("HH:mm:ss")} ---> BKGD_Auto:AUTO-HALTED");
                        SwitcherOutXmlMsg.FinishChanges();
                        return;
                    }
                }

                // VI panes send barrier -1, smooth 0 and auto direction off before the speed.
                if (this.SwitcherPaneType == eSwitcherPaneType.SwitcherVI)
                {
                    TheSwitcherPaneData.OutSimInpData.BKGDTBarBarrierStr = "-1";
                    TheSwitcherPaneData.OutSimInpData.BKGDTBarSmoothStr = "0";
                    TheSwitcherPaneData.OutSimInpData.BKGDTBarAutoDirn = false;
                    /* == [ Video Intervention ] == */
                    if (this.SwitcherPaneMode == SwitcherConfigurationMode.LiveSet) //Presenter/Producer
                    {
                        // In LiveSet mode the bar does not swap at the end. A non-reversed run is
                        // flipped negative when the derived direction says not forward; for
                        // example, 0.5 becomes -0.5. Other VI modes swap at the end.
                        TheSwitcherPaneData.OutSimInpData.BKGDTBarSwapAtEnd = false;

                        bool? bForward = FigureOutDirectionForDSK(currentBackgroundTbarPosition, strDSKPrefix, false);
                        if (!IsReverse)
                        {
                            if (bForward.HasValue)
                            {
                                if (!((bool)bForward))
                                    fSpeed *= -1;
                            }
                        }                        
                    }
                    else
                    {
                        TheSwitcherPaneData.OutSimInpData.BKGDTBarSwapAtEnd = true;
                    }

                    TheSwitcherPaneData.OutSimInpData.BKGDTBarSpeedDbl = fSpeed;
                }
                else
                {
                    // Non-VI panes receive the speed with plain smoothing and barrier values.
                    TheSwitcherPaneData.OutSimInpData.BKGDTBarSpeedDbl = fSpeed;
                    TheSwitcherPaneData.OutSimInpData.BKGDTBarSmoothStr = "0";
                    TheSwitcherPaneData.OutSimInpData.BKGDTBarBarrierStr = "-1.0";
                    System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, fSpeed, $"{DateTime.Now.ToString("HH:mm:ss")} ---> BKGD_Auto:About To");
                }

                // Audio starts only when a run begins from an end. A forward run from the top
                // plays with IsPingPongReverse, and a backward run from the bottom plays with the
                // flag inverted. A run starting mid-travel leaves the audio as it is.
                if (currentBackgroundTbarPosition == TBarDirection.AT_TOP && Math.Sign(fSpeed) == 1)
                {
                    PlayEffectAudio((TheSwitcherPaneData.iBkgdIndex - VirtualInputIndex), IsPingPongReverse);
                }
                else if (currentBackgroundTbarPosition == TBarDirection.AT_BOTTOM && Math.Sign(fSpeed) == -1)
                {
                    PlayEffectAudio((TheSwitcherPaneData.iBkgdIndex - VirtualInputIndex), !IsPingPongReverse);
                }

                // SetAUTOing(true) does not touch the speed, so the speed written above stays in
                // effect.
                SetAUTOing(true);

                SwitcherOutXmlMsg.FinishChanges();
            }
        }

        /// <summary>
        /// Triggers the DSK's AUTO action (according to the specified parameters).
        /// </summary>
        private void DSK_Auto(eTransitionTypes eTT, string strDSKPrefix, int SourceIndex, bool IsReverse, double Speed, int LayerIndex, bool? DirectionalValue, bool IsCUT = false)
        {
            // Runs an AUTO on one DSK layer. DSK_BOTH reads the FTB direction and, in LiveSet
            // mode, runs at speed 1 instead of 1/Speed.
            int SimInpDskIndex = TheSwitcherPaneData.iBkgdIndex + LayerIndex;
            if (eTT == eTransitionTypes.DSK || eTT == eTransitionTypes.DSK_BOTH)
            {
                Dictionary<eDSK, Position_Value<TBarDirection>> TBarDirections = TheSwitcherPaneData.IncSimInpData.TBarDirections;
                eDSK eDSK_DSK = LayerIndex == 1 ? eDSK_DSK1 : LayerIndex == 2 ? eDSK_DSK2 : LayerIndex == 3 ? eDSK_DSK3 : LayerIndex == 4 ? eDSK_DSK4 : eDSK_FTB;
                if (eTT == eTransitionTypes.DSK_BOTH) { eDSK_DSK = eDSK_FTB; }
                TBarDirection direction = TBarDirections[eDSK_DSK].Value;
                // An explicit DirectionalValue is used as given; otherwise the direction is
                // derived from the bar state.
                bool? bValue = DirectionalValue == null ? FigureOutDirectionForDSK(direction, strDSKPrefix, false) : (bool)DirectionalValue;
                // For example, Speed 0.5 gives fSpeed 2, while Speed 0 gives an infinite value
                // that becomes a take below.
                double fSpeed = (eTT == eTransitionTypes.DSK_BOTH) && this.SwitcherPaneMode == SwitcherConfigurationMode.LiveSet ? 1d : (1.0 / Speed);

                // The sign is set in order. Ross-mode normal-taking-off under TransitionWithBGKD
                // forces a negative speed. At either end, an explicit directional gives a positive
                // speed for true and a negative one for false. At the bottom with no directional,
                // the sign flips, so 2 becomes -2. Mid-travel, the speed goes negative when the
                // derived direction is off and not reversed, or on and reversed.
                if (Versioning.TransitionWithBGKD && TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode != null && LayerIndex < TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode.Count &&
                    TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode.ElementAt(LayerIndex) == RossMode.InRossMode_IsNormalTakingOff)
                {
                    fSpeed = -Math.Abs(fSpeed);
                }
                else
                if (direction == TBarDirection.AT_TOP)
                {
                    if (DirectionalValue != null) //Clock up
                    {
                        if (((bool)DirectionalValue) == true)
                        {
                            if (TheSwitcherPaneData.OutSimInpData.GetDSKSpeedByIndex(LayerIndex) == 0)
                                fSpeed = Math.Abs(fSpeed); //ClockWise
                            else
                                fSpeed = Math.Abs(fSpeed); //CntClockwise
                        }
                        else //Counter Clock Up 
                        {
                            if (TheSwitcherPaneData.OutSimInpData.GetDSKSpeedByIndex(LayerIndex) == 0)
                                fSpeed = -Math.Abs(fSpeed); //ClockWise
                            else
                                fSpeed = -Math.Abs(fSpeed); //CntClockwise
                        }
                        ResetDirectional(strDSKPrefix); //Because multiple events are triggered we need to reset the directional in advance
                    }
                }
                else if (direction == TBarDirection.AT_BOTTOM)
                {
                    if (DirectionalValue != null) //Clock up
                    {
                        if (((bool)DirectionalValue) == true)
                        {
                            if (TheSwitcherPaneData.OutSimInpData.GetDSKSpeedByIndex(LayerIndex) == 0)
                                fSpeed = Math.Abs(fSpeed); //ClockWise
                            else
                                fSpeed = Math.Abs(fSpeed); //CntClockwise
                        }
                        else //Counter Clock Up 
                        {
                            if (TheSwitcherPaneData.OutSimInpData.GetDSKSpeedByIndex(LayerIndex) == 0)
                                fSpeed = -Math.Abs(fSpeed); //ClockWise
                            else
                                fSpeed = -Math.Abs(fSpeed); //CntClockwise
                        }

                        ResetDirectional(strDSKPrefix); //Because multiple events are triggered we need to reset the directional in advance
                    }
                    else
                        fSpeed *= -1;
                }
                else
                {
                    if (bValue != null)
                    {
                        if ((((bool)bValue == false) && IsReverse == false) || (((bool)bValue == true) && IsReverse == true))
                        {
                            //From video to black
                            fSpeed *= -1;
                        }
                    }
                }

                // The directional state is cleared again once the sign is fixed, covering the
                // mid-travel case.
                if (DirectionalValue != null)
                {
                    ResetDirectional(strDSKPrefix);
                }

                // A layer beyond the DSKs list gets a null dsk. The lifted comparison below then
                // yields false, so that layer is never forced to a take by its transition speed
                // and its effect is not updated.
                var dsk = LayerIndex < TheSwitcherPaneData.DSKs.Count ? TheSwitcherPaneData.DSKs[LayerIndex] : null;

                //Set Priority low if DKS SpeedB is less than 2
                bool lowPriorityIfNeeded = dsk?.Transition.Speed * Config.SwitcherProperties.Framerate <= 2f;

                // An infinite speed, a CUT, or a short layer transition (Speed times frame rate of
                // 2 or less) goes through the prefix "_take" shortcut.
                if (Double.IsInfinity(fSpeed) || IsCUT || lowPriorityIfNeeded)
                {
                    // The CUT command doesn't like parameters so makesIsCUT redundant as the shortcut app just needs to get our
                    // attention and then has to determine if we are CUTTING or TAKING based upon the current Tbar position
                    shortCuts.TriggerShortcut(strDSKPrefix + "_take", new ShortcutEventArgs() { SenderName = "ui.switcher" });
                }
                else
                {
                    // The grabbed bar is named by the last underscore segment of the prefix.
                    GrabTbar(new List<string> { strDSKPrefix.Split('_').Last() });
                    // With a known direction the layer is set running at fSpeed; without one it is
                    // halted.
                    if (bValue.HasValue)
                    {
                        SwitcherOutXmlMsg.BeginChanges();

                        // For plain DSK, the configured effect is copied into both outgoing and
                        // incoming data when it differs, and the page is refreshed.
                        if (eTT == eTransitionTypes.DSK && dsk != null && !TheSwitcherPaneData.OutSimInpData.GetDSKEffectByIndex(LayerIndex).Equals(dsk.Effect))
                        {
                            TheSwitcherPaneData.OutSimInpData.SetDSKEffectByIndex(LayerIndex, dsk.Effect);
                            TheSwitcherPaneData.IncSimInpData.SetDSKEffectByIndex(LayerIndex, dsk.Effect);
                            Switcher.UpdatePage();
                        }

                        string columnId = string.Empty;
                        //Source
                        columnId = _columnList.GetColumn(SourceIndex).SwitcherModuleId;

                        if (eTT == eTransitionTypes.DSK && !TheSwitcherPaneData.OutSimInpData.GetDSKSourceByIndex(LayerIndex).Equals(columnId))
                        {
                            TheSwitcherPaneData.OutSimInpData.SetDSKSourceByIndex(LayerIndex, columnId);
                        }

                        // The signed fSpeed is written with the same fixed smoothing, barrier and
                        // anim-position values used by the take.
                        TheSwitcherPaneData.OutSimInpData.SetDSKTBarSpeedByIndex(LayerIndex, fSpeed, false);
                        TheSwitcherPaneData.OutSimInpData.SetDSKTBarSmoothByIndex(LayerIndex, 0d);
                        TheSwitcherPaneData.OutSimInpData.SetDSKTBarBarrierByIndex(LayerIndex, -1d);
                        TheSwitcherPaneData.OutSimInpData.SetDSKAnimPosSmoothnessByIndex(LayerIndex, -1d);
                        TheSwitcherPaneData.OutSimInpData.SetDSKAnimPosSpeedByIndex(LayerIndex, 1000d);
                        SwitcherOutXmlMsg.FinishChanges();
                        // Audio starts only from an end. A forward run from the top plays with
                        // false, and a backward run from the bottom plays with true.
                        if (eTT == eTransitionTypes.DSK)
                        {
                            //Play background audio
                            if (direction == TBarDirection.AT_TOP && Math.Sign(fSpeed) == 1)
                            {
                                PlayEffectAudio((SimInpDskIndex - VirtualInputIndex), false);
                            }
                            else if (direction == TBarDirection.AT_BOTTOM && Math.Sign(fSpeed) == -1)
                            {
                                PlayEffectAudio((SimInpDskIndex - VirtualInputIndex), true);
                            }
                        }
                    }
                    else
                    {
                        // With no direction the bar is stopped at zero speed, and for plain DSK
                        // both audio inputs are stopped.
                        SwitcherOutXmlMsg.BeginChanges();
                        TheSwitcherPaneData.OutSimInpData.SetDSKTBarSpeedByIndex(LayerIndex, 0d, false);
                        TheSwitcherPaneData.OutSimInpData.SetDSKTBarSmoothByIndex(LayerIndex, 0d);
                        TheSwitcherPaneData.OutSimInpData.SetDSKTBarBarrierByIndex(LayerIndex, -1d);
                        TheSwitcherPaneData.OutSimInpData.SetDSKAnimPosSmoothnessByIndex(LayerIndex, -1d);
                        TheSwitcherPaneData.OutSimInpData.SetDSKAnimPosSpeedByIndex(LayerIndex, 1000d);
                        SwitcherOutXmlMsg.FinishChanges();
                        //Audio
                        if (eTT == eTransitionTypes.DSK)
                        {
                            StopEffectAudio((SimInpDskIndex - VirtualInputIndex));
                            StopEffectAudio((SimInpDskIndex + Switcher.iTotalNumberOfDSKs - VirtualInputIndex));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the Auto position for DSK (which is the destination Tbar direction I speculate).
        /// </summary>
        internal TBarDirection GetDSKAutoTakeDirectionByIndex(int iIndex)
        {
            // The FTB index is checked before the DSK range, so it maps to "ftb_direction" even if
            // it falls inside the DSKs count. Indices past both return NOT_SET without querying
            // any shortcut.
            string strShortcutName = string.Empty;

            if (iIndex == TheSwitcherPaneData.iFTBIndex)
            {
                strShortcutName = "ftb_direction";
            }
            else if (iIndex < TheSwitcherPaneData.DSKs.Count())
            {
                // Uses the bar name at the same index, so a name "dsk1" queries "dsk1_direction".
                strShortcutName = $"{TheSwitcherPaneData.OutSimInpData.ListOfTBarNames.ElementAt(iIndex)}_direction";
            }
            else
            {
                return TBarDirection.NOT_SET;
            }

            object response = null;

            // A shortcut state of int 1 maps to GOING_DOWN and any other int to GOING_UP. Null or
            // a non-int state gives NOT_SET.
            response = shortCuts.GetState(strShortcutName);

            if (response is int)
            {
                return ((int)response == 1) ? TBarDirection.GOING_DOWN : TBarDirection.GOING_UP;
            }
            else
            {
                return TBarDirection.NOT_SET;
            }
        }
        #endregion

        /// <summary>
        /// Some transitions do not run full course so need to set the S3.BKGD.TBar.AnimPos.Speed = 0
        /// </summary>
        private void SetAUTOing(bool? AUTOing)
        {
            // IsAUTOing is stored as given. False and null both zero the background bar speed,
            // while true leaves the speed alone, so callers must write the speed before passing
            // true.
            IsAUTOing = AUTOing;

            if (AUTOing != null)
            {
                if (((bool)AUTOing) == false)
                {
                    TheSwitcherPaneData.OutSimInpData.BKGDTBarSpeedDbl = 0d;
                }
            }
            else
            {
                TheSwitcherPaneData.OutSimInpData.BKGDTBarSpeedDbl = 0d;
            }
        }
    }
}
