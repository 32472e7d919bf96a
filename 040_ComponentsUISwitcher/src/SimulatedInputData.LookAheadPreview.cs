/*
 * Keeps an off-screen look-ahead preview input in step with this simulated input, so it shows what
 * the next take would put on air. SetupLookAheadPreview4BKGD and SetupLookAheadPreview4DskKey
 * rebuild the preview's background or one keyer from this object's state. They choose by pane mode
 * and by which of the background and DSK keys are delegated. The two Process… helpers carry single
 * keyer t-bar position and speed changes over to the preview. The delegation predicates decide
 * these branches, and the Ross-mode properties write each keyer's mode to this object and to its
 * Twin.
 */
namespace Components.UI.Switcher
{
    using Components.UI.Switcher.Interfaces.Constants;
    using Components.UI.Controls;
    using Components.UI.Controls.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Timers;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using Timer = System.Timers.Timer;


    public partial class SimulatedInputData
    {
        private static List<String> ListOfAttrsToIgnore = new List<string>() { "simulated_input_number", "z_order_position" };

        #region Look Ahead Preview Methods

        /// <summary>
        /// Sets the preview's background for the next take and returns at once when there is no
        /// preview. In Dsk mode it writes fields directly. In LiveSet mode it either hands over to
        /// the effect-mode setup or loads a full copy of this input's XML with the keyer t-bars
        /// cleared.
        /// </summary>
        internal void SetupLookAheadPreview4BKGD()
        {
            if(LookAheadPreview ==null)
            {
                return;
            }
            if(SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
            {
                // With the background delegated, sources A and B go into the preview swapped, its
                // t-bar is parked at 0 and its effect is cleared.
                if (this.SelectedDelegates.Any(del => del.Contains(SwitModel.TheSwitcherPaneData.BKGD_DSK_ShortCutName)))//if Bkgd is delegated ---- 2 Mix Mode
                {
                    LookAheadPreview.SourceASource = this.SourceBSource;
                    LookAheadPreview.SourceBSource = this.SourceASource;
                    if (LookAheadPreview.BKGDTBarPositionDbl != 0.0)
                        LookAheadPreview.BKGDTBarPositionDbl = 0.0;
                    LookAheadPreview.BCKDEffect = String.Empty;//we don't wan't an effect here, just for preview
                }
                else//One Mix mode
                {
                    LookAheadPreview.SourceASource = this.SourceASource;
                    LookAheadPreview.SourceBSource = this.SourceBSource;
                    // Once the switcher has finished loading, the position comes from the pane's
                    // incoming simulated input rather than from this object.
                    LookAheadPreview.BKGDTBarPositionDbl = Switcher.bFinishedLoading ? SwitModel.TheSwitcherPaneData.IncSimInpData.BKGDTBarPositionDbl : this.BKGDTBarPositionDbl;
                    LookAheadPreview.BCKDEffect = this.BCKDEffect;
                }

                // Applies after both branches: the default effect becomes fade and the preview's
                // A-D source positioning data is reset.
                LookAheadPreview.BCKDDefaultEffect = "fade";
                SwitModel.ResetSourceABCDPositioningData(LookAheadPreview);
            }
            else if(SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
            {
                if(SelectedDelegates.Any(del => del.Contains(SwitModel.TheSwitcherPaneData.BKGD_DSK_ShortCutName)))//if Bkgd is delegated ---- 2 Mix Mode
                {
                    this.SetupLookAheadPreview4EffectMode();
                }
                else//if Bkgd isn't delegated
                {
                    // A null result from GetSimulatedInput leaves the preview untouched.
                    XElement xeSimInpData = this.GetSimulatedInput(SaveSourceAsInputName.No);
                    if (xeSimInpData == null)
                        return;
                    // The XElement copy constructor copies the whole tree, so zeroing keyer t-bars
                    // below never alters this input's own XML.
                    XElement xeLAPSimInp = new XElement(xeSimInpData);
                    int iNumDSKsInME = Switcher.iME_num_dsks;
                    // Side effect: the fade-to-black index becomes one past the M/E's DSK count,
                    // so 4 DSKs give 5. The Process… helpers ignore any index above it.
                    this.iFtbIndex = iNumDSKsInME + 1;

                    // Overlays are matched by z_order_position "0" to "3", and every overlay must
                    // carry that attribute because its Value is read directly. DSKs beyond the
                    // M/E's count are skipped, and a missing tbar or position leaves that overlay
                    // as it is.
                    XElement xeDsk1 = (from xe in xeLAPSimInp.Elements("overlay") where xe.Attribute("z_order_position").Value.Equals("0") select xe).FirstOrDefault();
                    if (xeDsk1 != null && (xeDsk1.Element("tbar") != null) && (xeDsk1.Element("tbar").Attribute("position") != null))
                        xeDsk1.Element("tbar").Attribute("position").SetValue(0.0);

                    XElement xeDsk2 = iNumDSKsInME > 1 ? (from xe in xeLAPSimInp.Elements("overlay") where xe.Attribute("z_order_position").Value.Equals("1") select xe).FirstOrDefault() : null;
                    if (xeDsk2 != null && (xeDsk2.Element("tbar") != null) && (xeDsk2.Element("tbar").Attribute("position") != null))
                        xeDsk2.Element("tbar").Attribute("position").SetValue(0.0);

                    XElement xeDsk3 = iNumDSKsInME > 2 ? (from xe in xeLAPSimInp.Elements("overlay") where xe.Attribute("z_order_position").Value.Equals("2") select xe).FirstOrDefault() : null;
                    if (xeDsk3 != null && (xeDsk3.Element("tbar") != null) && (xeDsk3.Element("tbar").Attribute("position") != null))
                        xeDsk3.Element("tbar").Attribute("position").SetValue(0.0);

                    XElement xeDsk4 = iNumDSKsInME > 3 ? (from xe in xeLAPSimInp.Elements("overlay") where xe.Attribute("z_order_position").Value.Equals("3") select xe).FirstOrDefault() : null;
                    if (xeDsk4 != null && (xeDsk4.Element("tbar") != null) && (xeDsk4.Element("tbar").Attribute("position") != null))
                        xeDsk4.Element("tbar").Attribute("position").SetValue(0.0);

                    LookAheadPreview.LoadSimulatedInput(xeLAPSimInp, true, false);
                }
            }
        }//End SetupLookAheadPreview4BKGD

        /// <summary>
        /// Puts the preview in a neutral state for the background-delegated LiveSet case. Source A
        /// becomes "v" plus the pane's simulated input number, so 3 gives "v3", and the effect is
        /// cleared. The background t-bar goes to 0, and each keyer gets position 0, speed 0,
        /// smoothing 0 and barrier -1.
        /// </summary>
        private void SetupLookAheadPreview4EffectMode()
        {
            if (LookAheadPreview == null)
                return;

            // Every preview edit sits between BeginChanges and FinishChanges on SwitcherOutXmlMsg;
            // keep new edits inside this pair.
            SwitcherOutXmlMsg.BeginChanges();
            LookAheadPreview.SourceASource = "v"+SwitModel.TheSwitcherPaneData.iSimulatedInputNumber;            

            LookAheadPreview.BCKDEffect = String.Empty;//we don't wan't an effect here, just for preview
            LookAheadPreview.BCKDDefaultEffect = "fade";
            LookAheadPreview.BKGDTBarSwapAtEnd = true;
            LookAheadPreview.BKGDTBarAutoDirn = false;
            // Background smoothing is written as a four-part comma string and the barrier as the
            // string "-1", matching the numeric -1.0 used for the keyers below.
            LookAheadPreview.BKGDTBarSmoothStr = "0,0,0,0";
            LookAheadPreview.BKGDTBarBarrierStr = "-1";
            SwitModel.ResetSourceABCDPositioningData(LookAheadPreview);
            SwitModel.ResetSourceDSKsPositioningData(LookAheadPreview);
            
            LookAheadPreview.BKGDTBarPositionDbl = 0;
            LookAheadPreview.DSK1TBarPosition = 0.0;
            LookAheadPreview.SetDSKTBarSpeedByIndex(1,0, false);
            LookAheadPreview.SetDSKTBarSmoothByIndex(1,0);
            LookAheadPreview.SetDSKTBarBarrierByIndex(1, -1.0);
            
            LookAheadPreview.DSK2TBarPosition = 0.0;
            LookAheadPreview.SetDSKTBarSpeedByIndex(2, 0, false);
            LookAheadPreview.SetDSKTBarSmoothByIndex(2, 0);
            LookAheadPreview.SetDSKTBarBarrierByIndex(2, -1.0);
            // DSKs 1 and 2 are reset unconditionally; 3 and 4 only when iDSKCount is above 2 or 3.
            if (iDSKCount > 2)
            {
                LookAheadPreview.DSK3TBarPosition = 0.0;
                LookAheadPreview.SetDSKTBarSpeedByIndex(3, 0, false);
                LookAheadPreview.SetDSKTBarSmoothByIndex(3, 0);
                LookAheadPreview.SetDSKTBarBarrierByIndex(3, -1.0);
            }
            if (iDSKCount > 3)
            {
                LookAheadPreview.DSK4TBarPosition = 0.0;
                LookAheadPreview.SetDSKTBarSpeedByIndex(4, 0, false);
                LookAheadPreview.SetDSKTBarSmoothByIndex(4, 0);
                LookAheadPreview.SetDSKTBarBarrierByIndex(4, -1.0);
            }
            LookAheadPreview.FTBTBarPosition = 0.0;
            /*Be Careful...Never set the other Transition Bars' Speed here to zero...we need it for saving presets...and it's a good idea to have it for 
             * the off-screen LookAheadPreview*/
            SwitcherOutXmlMsg.FinishChanges();
        }

        /// <summary>
        /// Sets one keyer of the preview, by 1-based index, for the next take. It does nothing when
        /// there is no preview, for DDR, Preview and WebFollow inputs, for an index above
        /// iDSKCount, or when the delegate list is null or empty or the shortcut name is null. A
        /// delegated or forced-on keyer is shown in its incoming state; otherwise the preview
        /// copies the outgoing one.
        /// </summary>
        internal void SetupLookAheadPreview4DskKey(string DSK_ShortCutName, int iDSKIndex, bool ForceShowDskON = false, bool ForceShowDskOFF = false, bool ForceUseOutgoing = false)
        {
            if (LookAheadPreview == null || SimInpType == SimulatedInputType.DDR || SimInpType == SimulatedInputType.Preview || SimInpType == SimulatedInputType.WebFollow || iDSKIndex > iDSKCount)
                return;

            //1)If a DSK is going on screen...use the Effect and Source selected (based on if it's in Ross Mode or dorsal or auto...using ListOfDsksInRossMode)
            //2)If DSK is going off screen...use the outgoing information (aka an off screen preview of the current on screen DSK)

            if ((this.SelectedDelegates != null) && (this.SelectedDelegates.Count != 0) && (DSK_ShortCutName != null))
            {
                // Keyer delegated or forced on: copy its positioning data, then pick the preview
                // t-bar from its Ross mode and its current position.
                if (this.SelectedDelegates.Any(del => del.Contains(DSK_ShortCutName)) || ForceShowDskON)
                {
                    LookAheadPreview.CopyDskPositionData(iDSKIndex, this.GetDSKsPositioningDataByIndex(iDSKIndex), false, false);//(!) Do not use this.GetDSKTBarPosition here
                    double dDSKTBarPosition;
                    // After a full preset load the current position is read from the pane's
                    // incoming simulated input, unless ForceUseOutgoing asks for this object's own
                    // value.
                    if (Switcher.bLoadedAllSwitcherPreset && !ForceUseOutgoing)
                        dDSKTBarPosition = SwitModel.TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(iDSKIndex);
                    else
                        dDSKTBarPosition = this.GetDSKTBarPositionByIndex(iDSKIndex);

                    #region Set positioning data based on Ross Mode
                    // ListOfDsksInRossMode is indexed with the 1-based DSK index, so it must have
                    // more than iDSKIndex entries or ElementAt throws. In the three Ross modes
                    // listed, the preview keyer is held at 0.
                    if ((this.ListOfDsksInRossMode.ElementAt(iDSKIndex) == RossMode.InRossMode_WillBeTakenOff)//If DSK will be taken off for this take...don't load the DSK source, instead show the background...
                        || (this.ListOfDsksInRossMode.ElementAt(iDSKIndex) == RossMode.InRossMode_WillBeIgnored)//Or if DSK will ignored for this take...don't load the DSK source, instead show the background...
                        || (this.ListOfDsksInRossMode.ElementAt(iDSKIndex) == RossMode.InRossMode_NormalOnOutput))//Or if DSK will ignored for this take...don't load the DSK source, instead show the background...
                    {
                        if (LookAheadPreview.GetDSKTBarPositionByIndex(iDSKIndex) != 0.0)
                            LookAheadPreview.SetDSKTBarPositionByIndex(iDSKIndex, 0.0, false);
                    }
                    else
                    {
                        // Otherwise the preview shows the opposite end: a keyer at 1 is previewed
                        // at 0, and any other value, such as 0 or 0.4, is previewed at 1.
                        if (dDSKTBarPosition != 1)
                        {
                            if (LookAheadPreview.GetDSKTBarPositionByIndex(iDSKIndex) != 1)
                                LookAheadPreview.SetDSKTBarPositionByIndex(iDSKIndex, 1, false);
                        }
                        else
                        {
                            if (LookAheadPreview.GetDSKTBarPositionByIndex(iDSKIndex) != 0.0)
                                LookAheadPreview.SetDSKTBarPositionByIndex(iDSKIndex, 0.0, false);                                                        
                        }
                    }
                    #endregion

                    if(LookAheadPreview.GetDSKSourceByIndex(iDSKIndex) != this.GetDSKSourceByIndex(iDSKIndex))
                        LookAheadPreview.SetDSKSourceByIndex(iDSKIndex, GetDSKSourceByIndex(iDSKIndex));
                    // Speed, smoothing and barrier are forced to 0, 0 and -1. A null smoothing or
                    // barrier counts as different and is written.
                    if (LookAheadPreview.GetDSKSpeedByIndex(iDSKIndex) != 0)
                        LookAheadPreview.SetDSKTBarSpeedByIndex(iDSKIndex, 0,false);
                    if (!LookAheadPreview.GetDSKTBarSmoothByIndex(iDSKIndex).HasValue
                        || LookAheadPreview.GetDSKTBarSmoothByIndex(iDSKIndex).Value != 0)
                        LookAheadPreview.SetDSKTBarSmoothByIndex(iDSKIndex, 0);

                    if (!LookAheadPreview.GetDSKTBarBarrierByIndex(iDSKIndex).HasValue
                        || LookAheadPreview.GetDSKTBarBarrierByIndex(iDSKIndex).Value != -1.0)
                        LookAheadPreview.SetDSKTBarBarrierByIndex(iDSKIndex, -1.0);

                    // A null or non-zero animation smoothness is replaced by -1.0, and any
                    // animation speed other than 1000.0 is replaced by 1000.0.
                    if (!LookAheadPreview.GetAnimPosSmoothnessForDSKsByIndex(iDSKIndex).HasValue
                        || LookAheadPreview.GetAnimPosSmoothnessForDSKsByIndex(iDSKIndex).Value != 0)
                        LookAheadPreview.SetDSKAnimPosSmoothnessByIndex(iDSKIndex, -1.0);
                    if (!LookAheadPreview.GetAnimPosSpeedForDSKsByIndex(iDSKIndex).HasValue
                        || LookAheadPreview.GetAnimPosSpeedForDSKsByIndex(iDSKIndex).Value != 1000.0)
                        LookAheadPreview.SetDSKAnimPosSpeedByIndex(iDSKIndex, 1000.0);
                }//FROM dorsal USER MODE: if An external DSK Key is what is delegated ... OR IN USER MODE: Set to outgoing data so that we don't see the incoming, changed values
                else if (this.SwitcherPaneMode != SwitcherConfigurationMode.LiveSet || !this.BkgdDelegated || ForceShowDskOFF) //else if in Live Set mode and Bkgd is beng changed...don't do a thing
                {
                    // Not delegated and not forced on. This runs except in LiveSet mode with the
                    // background delegated and ForceShowDskOFF unset. The preview then takes this
                    // keyer's outgoing position, speed, effect, source and positioning data.
                    double dIncSimInpDataDSKTBarVal = 0.0;

                    // Indexes 1 to iDSKCount are read from this object. The final branch, which
                    // asks the pane's incoming simulated input, is reached only for an index below
                    // 1, since larger indexes returned at the top.
                    if (iDSKIndex == 1)
                        dIncSimInpDataDSKTBarVal = this.DSK1TBarPosition;
                    else if (iDSKIndex == 2)
                        dIncSimInpDataDSKTBarVal = this.DSK2TBarPosition;
                    else if (iDSKCount > 2 && iDSKIndex == 3)
                        dIncSimInpDataDSKTBarVal = this.DSK3TBarPosition;
                    else if (iDSKCount > 3 && iDSKIndex == 4)
                        dIncSimInpDataDSKTBarVal = this.DSK4TBarPosition;
                    else
                        dIncSimInpDataDSKTBarVal = SwitModel.TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(iDSKIndex);

                    // A keyer in NormalOnOutput Ross mode is previewed at 0; any other mode takes
                    // the outgoing position.
                    if (this.ListOfDsksInRossMode.ElementAt(iDSKIndex) == RossMode.InRossMode_NormalOnOutput)
                    {
                        if (LookAheadPreview.GetDSKTBarPositionByIndex(iDSKIndex) != 0.0)
                            LookAheadPreview.SetDSKTBarPositionByIndex(iDSKIndex, 0.0, false);
                    }
                    else
                        LookAheadPreview.SetDSKTBarPositionByIndex(iDSKIndex, dIncSimInpDataDSKTBarVal, false);

                    // The variable is reused for speed; an index below 1 leaves the speed at 0
                    // instead of asking the incoming input.
                    dIncSimInpDataDSKTBarVal = 0;
                    if (iDSKIndex == 1)
                        dIncSimInpDataDSKTBarVal = this.DSK1TBarSpeed;
                    else if (iDSKIndex == 2)
                        dIncSimInpDataDSKTBarVal = this.DSK2TBarSpeed;
                    else if (iDSKCount > 2 && iDSKIndex == 3)
                        dIncSimInpDataDSKTBarVal = this.DSK3TBarSpeed;
                    else if (iDSKCount > 3 && iDSKIndex == 4)
                        dIncSimInpDataDSKTBarVal = this.DSK4TBarSpeed;
                    LookAheadPreview.SetDSKTBarSpeedByIndex(iDSKIndex, dIncSimInpDataDSKTBarVal, false);

                    if (ControlsHelper.NotEquals(LookAheadPreview.GetDSKEffectByIndex(iDSKIndex), this.GetDSKEffectByIndex(iDSKIndex)))
                        LookAheadPreview.SetDSKEffectByIndex(iDSKIndex, this.GetDSKEffectByIndex(iDSKIndex));
                    if (ControlsHelper.NotEquals(LookAheadPreview.GetDSKSourceByIndex(iDSKIndex), this.GetDSKSourceByIndex(iDSKIndex)))
                        LookAheadPreview.SetDSKSourceByIndex(iDSKIndex, this.GetDSKSourceByIndex(iDSKIndex));
                    LookAheadPreview.CopyDskPositionData(iDSKIndex, this.GetDSKsPositioningDataByIndex(iDSKIndex), false, false);//(!) Do not use this.GetDSKTBarPosition here
                }
            }
        }

        /// <summary>
        /// Carries a keyer t-bar change over to the preview. It is skipped with no preview, in
        /// LiveSet mode with only the background delegated, or for an index above iFtbIndex. T must
        /// have a value, since T.Value throws on null. A delegated keyer is inverted only at the
        /// ends: T=1 gives 0 and T=0 gives 1, and any value in between is ignored. An undelegated
        /// keyer copies T, and a non-silent update also zeroes speed, smoothing and animation
        /// settings and sets the barrier to -1.
        /// </summary>
        private void ProcessDSKTBarPos4LookAheadPreview(double? T, bool DskDelegated, int DskIndex, bool IsSilent = false)
        {
            if (_lookAheadPreview == null || IsLiveSetModeAndBkgdDelegatedOnly() || DskIndex > iFtbIndex)
                return;

            if (DskDelegated)
            {
                if (T.Value == 1.0)
                {
                    _lookAheadPreview.SetDSKTBarPositionByIndex(DskIndex, 0.0, false);
                    _lookAheadPreview.SetDSKTBarSpeedByIndex(DskIndex, 0.0, false );
                    _lookAheadPreview.SetDSKTBarSmoothByIndex(DskIndex, 0);
                    _lookAheadPreview.SetDSKTBarBarrierByIndex(DskIndex, -1.0);
                    _lookAheadPreview.SetDSKAnimPosSmoothnessByIndex(DskIndex, 0.0);
                    _lookAheadPreview.SetDSKAnimPosSpeedByIndex(DskIndex, 0.0);
                }
                else if (T.Value == 0.0)
                {
                    _lookAheadPreview.SetDSKTBarPositionByIndex(DskIndex, 1.0, false);
                    _lookAheadPreview.SetDSKTBarSpeedByIndex(DskIndex, 0.0, false);
                    _lookAheadPreview.SetDSKTBarSmoothByIndex(DskIndex, 0);
                    _lookAheadPreview.SetDSKTBarBarrierByIndex(DskIndex, -1.0);
                    _lookAheadPreview.SetDSKAnimPosSmoothnessByIndex(DskIndex, 0.0);
                    _lookAheadPreview.SetDSKAnimPosSpeedByIndex(DskIndex, 0.0);
                }
            }
            else
            {
                _lookAheadPreview.SetDSKTBarPositionByIndex(DskIndex, T.Value, IsSilent);
                if (!IsSilent)
                {
                    _lookAheadPreview.SetDSKTBarSpeedByIndex(DskIndex, 0.0, false);
                    _lookAheadPreview.SetDSKTBarSmoothByIndex(DskIndex, 0);
                    _lookAheadPreview.SetDSKTBarBarrierByIndex(DskIndex, -1.0);
                    _lookAheadPreview.SetDSKAnimPosSmoothnessByIndex(DskIndex, 0.0);
                    _lookAheadPreview.SetDSKAnimPosSpeedByIndex(DskIndex, 0.0);
                }
            }
        }

        /// <summary>
        /// Carries a speed change over only for an undelegated keyer, under the same skip
        /// conditions as the t-bar method. A delegated keyer's preview speed is left alone here.
        /// </summary>
        private void ProcessDskTBarSpeed4LookAheadPreview(double dNewValue, int DskIndex, bool DskDelegated, bool IsSilent = false)
        {
            if (_lookAheadPreview == null || IsLiveSetModeAndBkgdDelegatedOnly() || DskIndex > iFtbIndex)
                return;

            if (!DskDelegated)
            {
                _lookAheadPreview.SetDSKTBarSpeedByIndex(DskIndex, dNewValue, IsSilent);
                if (!IsSilent)
                {
                    _lookAheadPreview.SetDSKTBarSmoothByIndex(DskIndex, 0);
                    _lookAheadPreview.SetDSKTBarBarrierByIndex(DskIndex, -1.0);
                    _lookAheadPreview.SetDSKAnimPosSmoothnessByIndex(DskIndex, 0.0);
                    _lookAheadPreview.SetDSKAnimPosSpeedByIndex(DskIndex, 0.0);
                }
            }
        }

        #endregion

        /// <summary>
        /// True only in LiveSet mode with the background delegated and no DSK delegated; the
        /// Process… helpers then leave the preview untouched.
        /// </summary>
        internal bool IsLiveSetModeAndBkgdDelegatedOnly()
        {
            return ((SwitcherPaneMode == SwitcherConfigurationMode.LiveSet) && BkgdDelegated && !Dsk1Delegated && !Dsk2Delegated && !Dsk3Delegated && !Dsk4Delegated);
        }
       
        internal bool IsLiveSetModeAndBkgdAndAnyKey()
        {
            return ((SwitcherPaneMode == SwitcherConfigurationMode.LiveSet) && BkgdDelegated && (Dsk1Delegated || Dsk2Delegated || Dsk3Delegated || Dsk4Delegated));
        }
        
        internal bool IsNotBkgdAndAnyKeyDelegated()
        {
            return (!BkgdDelegated && (Dsk1Delegated || Dsk2Delegated || Dsk3Delegated || Dsk4Delegated));
        }

        internal bool IsBkgdAndAnyKeyDelegated()
        {
            return IsBkgdDelegated() && (Dsk1Delegated || Dsk2Delegated || Dsk3Delegated || Dsk4Delegated);
        }

        internal bool IsBkgdDelegated()
        {
            return BkgdDelegated;
        }

        /// <summary>
        /// Builds PrefixName plus "_dsk1" to "_dsk4" for each delegated DSK, each followed by "|"
        /// except dsk4. With prefix P, DSKs 1 and 3 give "P_dsk1|P_dsk3|". dskDel is empty when
        /// none is delegated, which is also when the method returns false.
        /// </summary>
        internal bool IsAnyDskKeyDelegated(out string dskDel)
        {
            StringBuilder sbSelectDelegated = new StringBuilder();
            if (Dsk1Delegated)
                sbSelectDelegated.Append(PrefixName).Append("_dsk1|");
            if (Dsk2Delegated)
                sbSelectDelegated.Append(PrefixName).Append("_dsk2|");
            if (Dsk3Delegated)
                sbSelectDelegated.Append(PrefixName).Append("_dsk3|");
            if (Dsk4Delegated)
                sbSelectDelegated.Append(PrefixName).Append("_dsk4");
            dskDel = sbSelectDelegated.ToString();
            return (Dsk1Delegated || Dsk2Delegated || Dsk3Delegated || Dsk4Delegated);
        }

        /// <summary>
        /// Preview processing is allowed only for outgoing XML with a preview present, on Main, ME
        /// or Previz inputs.
        /// </summary>
        private bool IsProcessing4LookAheadPreviewOK()
        {
            return (XMLDirection == ProcessSourceChanges.xml_direction.Outgoing
                        && _lookAheadPreview != null
                        && (SimInpType == SimulatedInputType.Main || SimInpType == SimulatedInputType.ME || SimInpType == SimulatedInputType.Previz));
        }

        private List<String> SelectedDelegates { get; set; }

        public bool bIsMain { get; private set; }

        /// <summary>
        /// Each setter also writes the mode into Twin, so Twin must be non-null when setting; the
        /// getters read only this object.
        /// </summary>
        public RossMode Dsk1_InRossMode { get { return _dsk1_InRossMode; } set { Twin._dsk1_InRossMode = _dsk1_InRossMode = value; } }
        public RossMode Dsk2_InRossMode { get { return _dsk2_InRossMode; } set { Twin._dsk2_InRossMode = _dsk2_InRossMode = value; } }
        public RossMode Dsk3_InRossMode { get { return _dsk3_InRossMode; } set { Twin._dsk3_InRossMode = _dsk3_InRossMode = value; } }
        public RossMode Dsk4_InRossMode { get { return _dsk4_InRossMode; } set { Twin._dsk4_InRossMode = _dsk4_InRossMode = value; } }

        public static readonly string SuffixSilent = "_silent";

        public enum SaveSourceAsInputName
        {
            Yes,
            No
        }

        public enum SimulatedInputType
        {
            Main,
            ME,
            Preview,
            DDR,
            Previz,
            WebFollow
        }

        /// <summary>
        /// Delta and Minimal are alias names with the values of PartialFull and ChangesOnly.
        /// </summary>
        public enum XmlType
        {
            Full,
            PartialFull,
            ChangesOnly,
            Delta = PartialFull,
            Minimal = ChangesOnly
        }

        /// <summary>
        /// none comes first, so it is the enum's default value 0.
        /// </summary>
        public enum eElements
        {
            none,
            source_a,
            source_b,
            source_c,
            source_d,
            dsk1,
            dsk2,
            dsk3,
            dsk4,
            ftb,
            bkgd
        }
    }
}
