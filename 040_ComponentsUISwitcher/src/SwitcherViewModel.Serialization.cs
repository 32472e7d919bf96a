/*
 * Loads and saves a switcher pane's preset XML. StartDeSerialization reads the preset file under
 * m_SerializationObjectLock and checks that it holds the expected DSK elements. It then sets the
 * pane mode from "configmode" and hands the XML to DeSerialization, or builds a fresh preset when
 * the file is missing, empty or does not match. DeserializeDSKs loads the background layer (a live
 * set or a DSK) and each DSK layer into TheSwitcherPaneData, gated by composition, tab-change and
 * position-only flags. GetSimInpXML2Serialize goes the other way: it takes the outgoing simulated
 * input XML, strips elements and reworks its tbar before saving.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.FileBrowsers;
using Components.UI.LiveSetControls;
using Components.UI.Macros;
using Components.UI.Services;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Models;
using Components.UI.VideoControls;
using Components.UI.WebBrowser;
using FrameWork.Win32Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Components.UI.Switcher
{
    public sealed partial class SwitcherViewModel : ViewModelBase, ISwitcherViewModel, IPreviewModeSupport, IShortcutProvider, ISwitcherPane, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Copies the camelCase attributes of a "positioning" element onto the snake_case
        /// attributes of the overlay's "position" child, adding or overwriting each one. It writes
        /// nothing unless the first element is named "positioning", has at least one attribute, and
        /// the overlay has a "position" child.
        /// </summary>
        private void SetDskPositioningDataFromDSKControl(XElement xePositioning, XElement xeOverlay)
        {
            if ((xePositioning != null)
                    && (xePositioning.Name.LocalName.Equals("positioning"))
                    && (xePositioning.HasAttributes)
                    && (xeOverlay != null)
                    && (xeOverlay.Element("position") != null))
            {
                // Offsets, rotations, crops, smoothing and speed all pass 0.0 as the fallback to
                // GetXAttrValueOrDefault.
                xeOverlay.Element("position").SetAttributeValue("offset_x", xePositioning.Attribute("offsetX").GetXAttrValueOrDefault(0.0));
                xeOverlay.Element("position").SetAttributeValue("offset_y", xePositioning.Attribute("offsetY").GetXAttrValueOrDefault(0.0));

                xeOverlay.Element("position").SetAttributeValue("rotation_x", xePositioning.Attribute("rotationX").GetXAttrValueOrDefault(0.0));
                xeOverlay.Element("position").SetAttributeValue("rotation_y", xePositioning.Attribute("rotationY").GetXAttrValueOrDefault(0.0));
                xeOverlay.Element("position").SetAttributeValue("rotation_z", xePositioning.Attribute("rotationZ").GetXAttrValueOrDefault(0.0));

                // Scale falls back to 1.0, the neutral factor, instead of 0.0. Note the pairing:
                // scale_x takes scaleV and scale_y takes scaleH.
                xeOverlay.Element("position").SetAttributeValue("scale_x", xePositioning.Attribute("scaleV").GetXAttrValueOrDefault(1.0));
                xeOverlay.Element("position").SetAttributeValue("scale_y", xePositioning.Attribute("scaleH").GetXAttrValueOrDefault(1.0));

                xeOverlay.Element("position").SetAttributeValue("crop_left", xePositioning.Attribute("cropLeft").GetXAttrValueOrDefault(0.0));
                xeOverlay.Element("position").SetAttributeValue("crop_top", xePositioning.Attribute("cropTop").GetXAttrValueOrDefault(0.0));
                xeOverlay.Element("position").SetAttributeValue("crop_right", xePositioning.Attribute("cropRight").GetXAttrValueOrDefault(0.0));
                xeOverlay.Element("position").SetAttributeValue("crop_bottom", xePositioning.Attribute("cropBottom").GetXAttrValueOrDefault(0.0));

                // These last four attributes keep the same names on both sides, unlike the renamed
                // ones above.
                xeOverlay.Element("position").SetAttributeValue("crop_smooth_horizontal", xePositioning.Attribute("crop_smooth_horizontal").GetXAttrValueOrDefault(0.0));
                xeOverlay.Element("position").SetAttributeValue("crop_smooth_vertical", xePositioning.Attribute("crop_smooth_vertical").GetXAttrValueOrDefault(0.0));
                xeOverlay.Element("position").SetAttributeValue("smooth", xePositioning.Attribute("smooth").GetXAttrValueOrDefault(0.0));
                xeOverlay.Element("position").SetAttributeValue("speed", xePositioning.Attribute("speed").GetXAttrValueOrDefault(0.0));
            }
        }

        /// <summary>
        /// Returns a detached-style copy of the outgoing simulated input, edited for saving, or
        /// null when OutSimInpData yields nothing. SaveAsInputName is only forwarded to
        /// GetSimulatedInput.
        /// </summary>
        internal XElement GetSimInpXML2Serialize(SimulatedInputData.SaveSourceAsInputName SaveAsInputName = SimulatedInputData.SaveSourceAsInputName.No, bool IgnoreBorder4Dsks = false)
        {
            XElement xeSource = this.TheSwitcherPaneData.OutSimInpData.GetSimulatedInput(SaveAsInputName);
            if (xeSource == null)
            {
                return null;
            }

            // Remove Overlay Element from SimInp
            if (xeSource.Element("matte") != null)
            {
                // matte, crop and procamp are direct children removed from the saved source. Each
                // is removed only if present, so a source lacking them passes through unchanged.
                xeSource.Element("matte").Remove();
            }

            if (xeSource.Element("crop") != null)
            {
                xeSource.Element("crop").Remove();
            }

            if (xeSource.Element("procamp") != null)
            {
                xeSource.Element("procamp").Remove();
            }

            // The preload attribute is dropped only while an undo, redo, undo/redo save, preset
            // change or shortcut save is in progress. Ordinary saves keep it.
            if (Undoing || Redoing || IsUndoRedoSavingAll || _isPresetChanged || _isShortCutSaving || IsPreparing4UndoRedoSave)
            {
                if (xeSource.Attribute("preload") != null)
                {
                    xeSource.Attribute("preload").Remove();
                }
            }
                       
            if (IgnoreBorder4Dsks)
            {
                // Descendants() reaches every depth, so border_name is stripped from nested
                // elements as well as from direct children.
                xeSource.Descendants().Attributes("border_name").Remove();
            }

            if (IsMain)
            {
                // For the main pane the tbar is touched only when a background tbar position
                // exists and is exactly 1.0. Any other value, or no value, leaves the tbar as
                // generated.
                if (this.TheSwitcherPaneData.OutSimInpData.BKGDTBarPositionDbl.HasValue)
                {
                    if (this.TheSwitcherPaneData.OutSimInpData.BKGDTBarPositionDbl.Value == 1.0)
                    {
                        xeSource.Element("tbar").SetAttributeValue("position", "0"); //if it is on the bottom - boundary keep it on the bottom
                    }
                }
            }
            else
            {
                // Non-main panes rewrite the tbar only in LiveSet mode and only when a tbar
                // element exists. A Dsk-mode pane returns its tbar unchanged.
                XElement xeTBar2Update = xeSource.Element("tbar");

                if (xeTBar2Update != null && this.SwitcherPaneMode == Components.UI.Switcher.Interfaces.Constants.SwitcherConfigurationMode.LiveSet)
                {
                    // swap_at_end is forced false in every branch below. Each branch also replaces
                    // position with the incoming BKGDTBarPositionStr and zeroes smooth. The
                    // branches differ only in whether barrier is written.
                    xeTBar2Update.SetAttributeValue("swap_at_end", false);

                    // Wrapped in a lambda so the same position update is shared by the three
                    // branches.
                    Action<XElement> actUpdateTBar = (XElement xeTBar) =>
                    {
                        xeTBar.SetAttributeValue("position", this.TheSwitcherPaneData.IncSimInpData.BKGDTBarPositionStr);
                    };

                    // First branch: a real barrier, meaning present and not "-1". For example,
                    // barrier="0.3" becomes "-1" after the position is copied.
                    if (xeTBar2Update.IsXAttributeExistAndNotNull("barrier") && (!xeTBar2Update.Attribute("barrier").Value.Equals("-1")))
                    {
                        actUpdateTBar(xeTBar2Update);

                        //pump the tbar barrier to the smoothing algo. to handle crossing 0
                        xeTBar2Update.SetAttributeValue("barrier", "-1");
                        //pump the tbar barrier smoothness to the smoothing algo. to smoothly crossing 0 if user has set smoothing abritary to some value > 0
                        xeTBar2Update.SetAttributeValue("smooth", "0,0,0,0");
                    }
                    else if (xeTBar2Update.IsXAttributeExistAndNotNull("position") && !xeTBar2Update.Attribute("position").Value.Contains(','))
                    {
                        actUpdateTBar(xeTBar2Update);
                        xeTBar2Update.SetAttributeValue("smooth", "0,0,0,0");
                    }
                    else
                    {
                        // Remaining case: no position, or a comma-separated position such as
                        // "0.2,0.4". The barrier is forced to "-1" here as well.
                        actUpdateTBar(xeTBar2Update);
                        xeTBar2Update.SetAttributeValue("barrier", "-1");
                        xeTBar2Update.SetAttributeValue("smooth", "0,0,0,0");
                    }
                }

            }
            return xeSource;
        }


        #region Manage & Preset
        /// <summary>
        /// Loads the preset named by PresetFileName into the pane. Nothing happens when
        /// ControlsHelper.IsNOTNullOrEmptyOrEmptySpace rejects the name.
        /// </summary>
        private void StartDeSerialization(SimulatedInputData.SaveSourceAsInputName SaveAsInputName = SimulatedInputData.SaveSourceAsInputName.No)
        {
            if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(this.TheSwitcherPaneData.PresetFileName))
            {
                // The whole read-or-recreate sequence runs under m_SerializationObjectLock, so it
                // is serialized against any other code taking the same lock.
                lock (m_SerializationObjectLock)
                {
                    try
                    {
                        if (System.IO.File.Exists(this.TheSwitcherPaneData.PresetFileName))
                        {
                            FileInfo fi = new FileInfo(this.TheSwitcherPaneData.PresetFileName);
                            // A zero-length file is treated like a missing one, and a new preset
                            // is created instead of handing XElement.Load an empty document.
                            if (fi.Length != 0)
                            {
                                XElement xeDeserialize = XElement.Load(this.TheSwitcherPaneData.PresetFileName);
                                // A DSK count mismatch discards the file's content and writes a
                                // fresh preset with IsNewPreset.Yes.
                                if (this.VerifyDSKsMatchPreset(xeDeserialize))
                                {
                                    // A missing root "name" attribute gives an empty nametag
                                    // rather than null.
                                    this.TheSwitcherPaneData.PresetNametag = xeDeserialize.Attribute("name") == null ? string.Empty : xeDeserialize.Attribute("name").Value;

                                    string bkgdLiveSet = string.Empty;
                                    //find livese to load from background element nad get the effect path
                                    bool havingLivesetsbkgd = xeDeserialize.Element("configmode") != null ? xeDeserialize.Element("configmode").Value.Equals("LiveSet") : false;

                                    // Without siminp/simulated_input the preset is neither loaded
                                    // nor recreated; only Switcher.DebuggerBreak is called.
                                    if (xeDeserialize.Element("siminp") != null && xeDeserialize.Element("siminp").Element("simulated_input") != null)
                                    {
                                        if (havingLivesetsbkgd)
                                        {
                                            // The background live set's effect path is written
                                            // straight into the XML's simulated_input before
                                            // DeSerialization reads it.
                                            MatchBKGDLiveSet2SimInpEffect(xeDeserialize, bkgdLiveSet);
                                        }

                                        if (xeDeserialize.Element("extra_data") != null)
                                        {
                                            // SourcesCount falls back to 2 through
                                            // GetXAttrValueOrDefault. The dock preset names fall
                                            // back to "1|2|3|4|5" when either the element or its
                                            // attribute is missing.
                                            this.TheSwitcherPaneData.SourcesCount = xeDeserialize.Element("extra_data").Attribute("SourcesCount").GetXAttrValueOrDefault(2);
                                            this.TheSwitcherPaneData.PresetDockPresetNames = xeDeserialize.Element("extra_data").Element("presetdock_preset_names") != null && xeDeserialize.Element("extra_data").Element("presetdock_preset_names").Attribute("preset_names") != null ?
                                                xeDeserialize.Element("extra_data").Element("presetdock_preset_names").Attribute("preset_names").Value : "1|2|3|4|5";
                                        }
                                        else
                                        {
                                            // Without extra_data only SourcesCount is set, to
                                            // MinLivesetSources. PresetDockPresetNames keeps its
                                            // previous value.
                                            this.TheSwitcherPaneData.SourcesCount = MinLivesetSources;
                                        }

                                        // The mode is assigned before DeSerialization runs, so the
                                        // load sees the mode read from this file.
                                        this.SwitcherPaneMode = havingLivesetsbkgd ? SwitcherConfigurationMode.LiveSet : SwitcherConfigurationMode.Dsk;
                                        this.DeSerialization(xeDeserialize, true, false);
                                    }
                                    else
                                    {
                                        Switcher.DebuggerBreak();
                                    }
                                }
                                else
                                {
                                    this.CreatePresetFileAndSerialize(IsNewPreset.Yes, SaveAsInputName);
                                }
                            }
                            else
                            {
                                this.CreatePresetFileAndSerialize(IsNewPreset.Yes, SaveAsInputName);
                            }
                        }
                        else
                        {
                            this.CreatePresetFileAndSerialize(IsNewPreset.Yes, SaveAsInputName);
                        }
                    }
                    catch (Exception e)
                    {
                        // Any exception is only written to the framework debug output. A file that
                        // XElement.Load cannot parse is therefore left as it is and not recreated.
                        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(e.ToString(), "SwitcherPaneViewModel.StartSerialization");
                    }
                }
            }
        }

        /// <summary>
        /// Counts direct children named dsk1 to dsk4 and compares the count with the pane's
        /// expected DSK count. bkgd is not counted, and a repeated name counts each time. For
        /// example, a preset with dsk1 and dsk2 only counts 2 and passes only where the expected
        /// count is 2.
        /// </summary>
        internal bool VerifyDSKsMatchPreset(XElement xeDeserialize)
        {
            List<string> ListOfDSKNames = new List<string> { "dsk1", "dsk2", "dsk3", "dsk4" };
            return xeDeserialize.Elements().Count(xe => ListOfDSKNames.Any(dskName =>
                    dskName.Equals(xe.Name.LocalName))) ==
                    (this.IsMain ? Versioning.MainNumDSKs : Versioning.MENumDSKs);
        }

        /// <summary>
        /// Checks every source reference in simulated_input that contains the letter "v". Each must
        /// resolve to a VirtualInput, DDR or RawDdr column through the two helpers below. Values
        /// without "v" are never rejected, and a missing simulated_input counts as valid.
        /// </summary>
        internal bool VerifySourcesValid(XElement xeDeserialize)
        {
            bool bValidSources = true;
            XElement xeSimIn = xeDeserialize.Element("siminp").Element("simulated_input");
            if (xeSimIn == null)
            {
                return bValidSources;
            }
            // main_source and preview_source are checked only on the main pane. The first failure
            // returns false immediately.
            if (IsMain)
            {
                if (xeSimIn.Attribute("main_source") != null && xeSimIn.Attribute("main_source").Value.Contains("v"))
                {
                    string stSource = xeSimIn.Attribute("main_source").Value;
                    bValidSources = VerifyColNumIsVirtualInput(stSource) || VerifyColNumIsDDRTransition(stSource);
                }
                if (!bValidSources)
                {
                    return bValidSources;
                }
                if (xeSimIn.Attribute("preview_source") != null && xeSimIn.Attribute("preview_source").Value.Contains("v"))
                {
                    string stSource = xeSimIn.Attribute("preview_source").Value;
                    bValidSources = VerifyColNumIsVirtualInput(stSource) || VerifyColNumIsDDRTransition(stSource);
                }
            }
            if (!bValidSources)
            {
                return bValidSources;
            }
            // Only direct children of simulated_input are scanned, and only their "source"
            // attribute. The loop stops at the first invalid one.
            foreach (XElement element in xeSimIn.Elements())
            {
                if (element.Attribute("source") != null)
                {
                    string stSource = element.Attribute("source").Value;
                    if (element.Attribute("source").Value.Contains("v"))
                    {
                        bValidSources = VerifyColNumIsVirtualInput(stSource) || VerifyColNumIsDDRTransition(stSource);
                    }
                    if (!bValidSources)
                    {
                        return bValidSources;
                    }
                }
            }
            return bValidSources;
        }

        /// <summary>
        /// Returns false when no column has this internal switcher module id. Otherwise it returns
        /// true for VirtualInput or DDR columns.
        /// </summary>
        internal bool VerifyColNumIsVirtualInput(string Input)
        {
            bool bIsValidVirtInpt = true;
            Column theColumn = this._columnList.GetColumnByInternalSwitcherModuleId(Input);
            if (theColumn == null)
            {
                return false;
            }
            bIsValidVirtInpt = theColumn.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.VirtualInput ||
                theColumn.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.DDR;
            return bIsValidVirtInpt;
        }

        /// <summary>
        /// Returns true only for a RawDdr column and false when the id matches no column. Paired
        /// with the check above, it widens the accepted types to three.
        /// </summary>
        internal bool VerifyColNumIsDDRTransition(string Input)
        {
            bool bIsDDRTransition = true;
            Column theColumn = this._columnList.GetColumnByInternalSwitcherModuleId(Input);
            if (theColumn == null)
            {
                return false;
            }
            bIsDDRTransition = theColumn.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.RawDdr;
            return bIsDDRTransition;
        }

        /// <summary>
        /// Deserialize the DSK data from the xml data
        /// </summary>
        public void DeserializeDSKs(XElement xeDeserialize, bool bSetSwitcherPaneMode, bool LoadPositionDataOnly = false, bool FromCompBin = false)
        {

            XElement xeDSK = null;
            int iDSKNum = -1;
            // A name's index in this list is its DSK index: bkgd is 0 and dsk1 is 1. Take limits
            // the loop to the pane's DSK count, so three DSKs visit bkgd, dsk1 and dsk2 only.
            List<string> listDSKNum = new List<string>() { "bkgd", "dsk1", "dsk2", "dsk3", "dsk4" };
            // Stays false throughout and is only passed to the background LoadState.
            bool bTbarAtBroundary = false;
            bool havingLiveset = false;

            // The main pane is never treated as a live set, even when configmode says LiveSet.
            havingLiveset = this.IsMain ? false : (xeDeserialize.Element("configmode") != null ? xeDeserialize.Element("configmode").Value.Equals("LiveSet") : false);

            // Mode syncing is skipped only when a position-only load happens while connected to
            // the switcher view. Each mode is assigned only when it differs.
            if (!LoadPositionDataOnly || !ConnectedToSwitcherView)
            {


                if (havingLiveset && this.SwitcherPaneMode != SwitcherConfigurationMode.LiveSet)
                {
                    this.SwitcherPaneMode = SwitcherConfigurationMode.LiveSet;
                }
                else if (!havingLiveset && this.SwitcherPaneMode != SwitcherConfigurationMode.Dsk)
                {
                    this.SwitcherPaneMode = SwitcherConfigurationMode.Dsk;
                }
                
                if (this.TheSwitcherPaneData.FXMIXModel != null && this.TheSwitcherPaneData.FXMIXModel.Mode != this.SwitcherPaneMode) 
                {
                   this.TheSwitcherPaneData.FXMIXModel.Mode = this.SwitcherPaneMode;
                }
            }

            // A missing mix_effect becomes an empty element. LoadState then always receives an
            // element, and the empty case resets PresetIndex to 1.
            XElement xeMixEffect = xeDeserialize.Element("mix_effect") ?? new XElement("mix_effect");
            // While a composition is auto-starting, the mix effect and the background layer are
            // left untouched. DSK layers load only where GetDskApplyToComp allows it.
            bool bApplyingComposition = this.Composition.CompositionActinStatus == CompositionEventArgs.CompositionAction.AutoStarted;
            if (!bApplyingComposition)
            {
                this.TheSwitcherPaneData.FXMIXModel.LoadState(xeMixEffect);
                if (!xeMixEffect.HasElements)
                {
                    this.TheSwitcherPaneData.FXMIXModel.PresetIndex = 1;
                }
            }

            foreach (string sDSKNum in listDSKNum.Take(this.TheSwitcherPaneData.DSKs.Count()))
            {
                // Missing or childless layer elements are skipped, so that DSK keeps its current
                // state.
                if (xeDeserialize.Element(sDSKNum) != null && xeDeserialize.Element(sDSKNum).HasElements)
                {
                    xeDSK = xeDeserialize.Element(sDSKNum);
                    if (xeDSK.HasElements)
                    {
                        iDSKNum = listDSKNum.IndexOf(sDSKNum);
                        if (iDSKNum == 0)
                        {
                            if (!bApplyingComposition)
                            {
                                if (havingLiveset)
                                {
                                    // The flag is raised only around LiveSet LoadState. A
                                    // malformed live set (XmlException) is reset instead of
                                    // half-loaded.
                                    this.TheSwitcherPaneData.bLoadingLiveSetFromPreset = true;                                  
                                    try
                                    {
                                        XElement lst = xeDSK.Element("liveset");
                                        this.TheSwitcherPaneData.LiveSet.First().LoadState(lst, bApplyingComposition);
                                    }
                                    catch (XmlException)
                                    {
                                        this.TheSwitcherPaneData.LiveSet.First().Reset();

                                    }
                                    this.TheSwitcherPaneData.bLoadingLiveSetFromPreset = false;
                                    //Effect is set here, after the load of the liveset.. 
                                    this.TheSwitcherPaneData.IncSimInpData.BCKDEffect = (this.TheSwitcherPaneData.LiveSet.First().Info != null) ? this.TheSwitcherPaneData.LiveSet.First().Info.FilePath : string.Empty;
                                    this.UpdateEffectBingPage();
                                    this.TheSwitcherPaneData.DSKs[iDSKNum].Reset(false);
                                }
                                else
                                {
                                    try
                                    {
                                        // Dsk-mode background: loads the "dsk" child and resets
                                        // the layer on XmlException. It then takes the layer's
                                        // Effect, or empty, as the background effect and clears
                                        // the live set.
                                        XElement xeDSKData = xeDSK.Element("dsk");
                                        this.TheSwitcherPaneData.DSKs[iDSKNum].LoadState(xeDSKData, bTbarAtBroundary, bApplyingComposition, false, false, false, LoadPositionDataOnly, false);
                                    }
                                    catch (XmlException)
                                    {
                                        this.TheSwitcherPaneData.DSKs[iDSKNum].Reset(false);
                                    }
                                    this.TheSwitcherPaneData.IncSimInpData.BCKDEffect = this.TheSwitcherPaneData.DSKs[iDSKNum].Effect ?? string.Empty;
                                    this.UpdateEffectBingPage();
                                    //Clear LiveSet..
                                    if (this.TheSwitcherPaneData.LiveSet != null)
                                    {
                                        this.TheSwitcherPaneData.LiveSet.First().Reset();
                                    }
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                XElement xeDSKData = xeDSK.Element("dsk");
                                // During an auto-started composition, DSKs not marked to apply to
                                // compositions are skipped entirely, including the automation and
                                // effect steps below.
                                if (bApplyingComposition && !this._compositions.GetDskApplyToComp(iDSKNum))
                                {
                                    continue;
                                }
                                if (Switcher.bLoadedAllSwitcherPreset)
                                {
                                    // After all presets have loaded, the current
                                    // apply-to-compositions flag is written into the incoming
                                    // positioning element before LoadState reads it. This edits
                                    // the caller's XML.
                                    xeDSKData.Element("positioning").SetAttributeValue("isApplyToCompsEnabled", this._compositions.GetDskApplyToComp(iDSKNum));
                                }
                                // Every boolean slot gets the composition flag except the one
                                // filled by LoadPositionDataOnly in the background call, which
                                // gets false here.
                                this.TheSwitcherPaneData.DSKs[iDSKNum].LoadState(xeDSKData, bApplyingComposition, bApplyingComposition, bApplyingComposition, bApplyingComposition, bApplyingComposition, false, bApplyingComposition);
                                if (xeDSKData.IsXAttributeExistAndNotNull("upstream"))
                                {
                                    var strValue = xeDSKData.Attribute("upstream").Value;
                                    if (strValue != null)
                                    {
                                        // Boolean.Parse accepts only "true" or "false", ignoring
                                        // case. Other text throws FormatException, which the
                                        // XmlException handler below does not catch. The
                                        // composite-transition setting is pushed every time, even
                                        // when UpstreamEnabled did not change.
                                        var b = Boolean.Parse(strValue);
                                        if (this.TheSwitcherPaneData.DSKs[iDSKNum].UpstreamEnabled != b) { this.TheSwitcherPaneData.DSKs[iDSKNum].UpstreamEnabled = b; }
                                        this.TheSwitcherPaneData.OutSimInpData.SetIsDskKeyCompositeTransitionEnabled(iDSKNum, b);
                                    }
                                }
                            }
                            catch (XmlException)
                            {
                                this.TheSwitcherPaneData.DSKs[iDSKNum].Reset(false);
                            }

                            if (!FromCompBin && this.LoadSwitcherXmlStatus != LoadSwitcherXml.FromTabChange)
                            {
                                // DSK automation smoothness and speed are reset unless the load
                                // comes from a composition bin or a tab change.
                                this.TheSwitcherPaneData.OutSimInpData.ResetDskAutomationSmoothnessAndSpeedByIndex(iDSKNum);

                            }
                            if (!LoadPositionDataOnly)
                            {
                                //Sets the dsk effect together with rest of the switcher bkgd sim input
                                if (this.LoadSwitcherXmlStatus != LoadSwitcherXml.FromTabChange)
                                {
                                    // The DSK effect goes into the incoming simulated input
                                    // together with the background effect, except on tab changes.
                                    this.TheSwitcherPaneData.IncSimInpData.SetDSKEffectByIndex(iDSKNum, this.TheSwitcherPaneData.DSKs[iDSKNum].Effect);
                                }

                                if (!Switcher.bFinishedLoading)
                                {
                                    // Before Switcher finishes loading, the tbar position is
                                    // reported to shortcuts under a key such as ShortcutPrefix "X"
                                    // giving "X_dsk2_value". A position of exactly 1.0 marks the
                                    // tbar as taken.
                                    this.shortCuts.SetState(this.ShortcutPrefix + "_" + sDSKNum + "_value", this.TheSwitcherPaneData.OutSimInpData.GetDSKTBarPositionByIndex(iDSKNum), "Module.Switcher::Response");
                                    if (this.TheSwitcherPaneData.OutSimInpData.GetDSKTBarPositionByIndex(iDSKNum) == 1.0)
                                    {
                                        this.TheSwitcherPaneData.DSKs.ElementAt(iDSKNum).TBar.HasTaken = true;
                                    }
                                }
                                // Any position other than exactly 1.0 clears a stale HasTaken, so
                                // HasTaken ends true only at the 1.0 end.
                                if (this.TheSwitcherPaneData.OutSimInpData.GetDSKTBarPositionByIndex(iDSKNum) != 1.0 && this.TheSwitcherPaneData.DSKs.ElementAt(iDSKNum).TBar.HasTaken) this.TheSwitcherPaneData.DSKs.ElementAt(iDSKNum).TBar.HasTaken = false;

                            }
                        }
                    }
                }
            }

            if (this.LoadSwitcherXmlStatus != LoadSwitcherXml.FromTabChange)
            {

                // The non-short-circuit & gives the same result as &&. Swap-at-end is on for the
                // main pane or a Dsk-mode pane and off for a live-set pane.
                if (!LoadPositionDataOnly & bSetSwitcherPaneMode)
                {
                    this.TheSwitcherPaneData.OutSimInpData.BKGDTBarSwapAtEnd = this.IsMain || !havingLiveset;
                }
                

                if (Switcher.bLoadedAllSwitcherPreset && !FromCompBin)
                {
                    // Enumerable.Range(1, N) yields 1 to N, the DSK indices without bkgd. Each
                    // DSK's tbar speed is set to 0, barrier and smoothing to -1, and animation
                    // speed to 1000.
                    ControlsHelper.ForEach(Enumerable.Range(1, this.IsMain ? Versioning.MainNumDSKs : Versioning.MENumDSKs), (int iDskIndex) =>
                    {
                        this.TheSwitcherPaneData.OutSimInpData.SetDSKTBarSpeedByIndex(iDskIndex, 0, false);
                        this.TheSwitcherPaneData.OutSimInpData.SetDSKTBarBarrierByIndex(iDskIndex, -1);
                        this.TheSwitcherPaneData.OutSimInpData.SetDSKTBarSmoothByIndex(iDskIndex, -1);

                        this.TheSwitcherPaneData.OutSimInpData.SetDSKAnimPosSmoothnessByIndex(iDskIndex, -1);
                        this.TheSwitcherPaneData.OutSimInpData.SetDSKAnimPosSpeedByIndex(iDskIndex, 1000);
                    });
                }

            }
        }


        /// <summary>
        /// Copies bkgd/liveset's effect_path into simulated_input's effect attribute, using an
        /// empty string when effect_path is missing. It does nothing when bkgd or its liveset child
        /// is absent. The caller has already checked that siminp/simulated_input exists.
        /// </summary>
        private void MatchBKGDLiveSet2SimInpEffect(XElement xeDeserialize, string bkgdLiveSet)
        {
            if (xeDeserialize.Element("bkgd") != null && xeDeserialize.Element("bkgd").Element("liveset") != null)
            {
                bkgdLiveSet = (string)xeDeserialize.Element("bkgd").Element("liveset").Attribute("effect_path") ?? string.Empty;
                xeDeserialize.Element("siminp").Element("simulated_input").SetAttributeValue("effect", bkgdLiveSet);
            }
        }
        #endregion
    }
}
