/*
 * Drives the two eight-column LCD strips of a control surface, giving them 16 word blocks in all,
 * and relabels them whenever the surface mode, a column short name or a macro alias changes.
 * ModeCheck is the central step: it branches on the current SurfaceMode, clears the strips, builds
 * a label list from switcher view models, camera presets, DDR presets, joystick delegates or DSK
 * saved state, and writes it through SetFullDisplay or one of the SetDisplay overloads. After
 * writing, ModeCheck pushes both strips' text to the hardware as lcd messages. Init must run with
 * two display ids before any labelling, because every path writes to the two SpottedLCDDisplay
 * fields it creates.
 */
using Components.UI.Macros;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces;
using Framework.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows.Controls;
using static Modules.UI.Shortcut_Delegates.NxGenCS.JoystickMode;
using Components.UI.Switcher.Interfaces.Constants;
using static Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS;
using Components.UI.PTZ.Models;
using Components.UI.Controls;
using System.Diagnostics;
using Components.UI.Switcher.Entities;
using System.Xml.Linq;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    /// <summary>
    /// Display manager for the surface behind IFlexCS; the NxGenCS-only branches are taken only
    /// when the IFlexCS instance is an NxGenCS.
    /// </summary>
    public class FlexCSDisplayManager : AbstractDisplayManager
    {
        /// <summary>
        /// Left strip, holding word blocks 0-7; it stays null until Init receives exactly two ids.
        /// </summary>
        private SpottedLCDDisplay _lcd1stDisplay;
        public SpottedLCDDisplay Lcd1stDisplay { get { return _lcd1stDisplay; } }
        /// <summary>
        /// Right strip, holding word blocks 8-15; it is built together with the left strip in Init.
        /// </summary>
        private SpottedLCDDisplay _lcd2ndDisplay;
        public SpottedLCDDisplay Lcd2ndDisplay { get { return _lcd2ndDisplay; } }
        /// <summary>
        /// The surface this manager labels; its SurfaceMode selects the ModeCheck branch, and it is
        /// the target of every outgoing message.
        /// </summary>
        private IFlexCS _iflexcs;
        private ColumnList _columnList;

        Components.UI.Shortcuts.Shortcuts _shortCuts;
        /// <summary>
        /// Maps each single joystick rocker flag to the label shown in Layer mode. Every flag
        /// returned by ControlsHelper.DeconstructFlagsV must have an entry here, or the lookup in
        /// ModeCheck throws.
        /// </summary>
        Dictionary<JoystickMode.JoystickRockerDelegates, string> _joystickRockerDelegatesNames;

        public static bool ShowDedubDisplay = true;
        /// <summary>
        /// Sets the block geometry to 8 columns per strip and 16 blocks in total; SetDisplay and
        /// the ModeCheck loops depend on these values.
        /// </summary>
        public FlexCSDisplayManager(IFlexCS iflexcs)
        {
            TotalColumnBlocks = 8;
            TotalWordBlocks = 16;
            _iflexcs = iflexcs;

            // Nexgen. subscribe to the state changed events
            NxGenCS nxGenCS = _iflexcs as NxGenCS;
            // Only a concrete NxGenCS raises SurfaceModeChanged, so other IFlexCS implementations
            // get no automatic relabel on a mode switch.
            if (nxGenCS != null)
            {
                nxGenCS.SurfaceModeChanged += _nxGenCS_SurfaceModeChanged;
            }

            _columnList = Components.UI.Switcher.Switcher.TheColumnList;
            ColumnNames = new List<string>();

            _shortCuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();

            // Covers the background, layer, DSK and key rocker delegates; these labels fill the
            // front of the Layer-mode list.
            _joystickRockerDelegatesNames = new Dictionary<JoystickRockerDelegates, string>
            {
                {JoystickRockerDelegates.Bkgd , "Bkgd" },
                {JoystickRockerDelegates.LayerA , "Layer A" },
                {JoystickRockerDelegates.LayerB , "Layer B" },
                {JoystickRockerDelegates.LayerC , "Layer C" },
                {JoystickRockerDelegates.LayerD , "Layer D" },
                {JoystickRockerDelegates.Dsk1 , "Dsk 1" },
                {JoystickRockerDelegates.Dsk2 , "Dsk 2" },
                {JoystickRockerDelegates.Dsk3 , "Dsk 3" },
                {JoystickRockerDelegates.Dsk4 , "Dsk 4" },
                {JoystickRockerDelegates.Key1 , "Key 1" },
                {JoystickRockerDelegates.Key2 , "Key 2" },
                {JoystickRockerDelegates.Key3 , "Key 3" },
                {JoystickRockerDelegates.Key4 , "Key 4" },
            };
        }

        /// <summary>
        /// Builds both strips only when exactly two ids are given; with any other count nothing is
        /// created or subscribed, and the strip fields keep their previous value.
        /// </summary>
        public override void Init(params int[] ids)
        {
            if (ids.Count() == 2)
            {

                // Each strip receives its id, the value 2 and a width of 40 (5 * 8). The width is
                // then cut into eight inclusive ranges of five positions, one range per column, so
                // column 3 covers positions 15-19.
                _lcd1stDisplay = new SpottedLCDDisplay(ids[0], 2, 5 * 8);
                _lcd1stDisplay.SetWordBlockIndexSectionsForAll(
                    (0, 4),
                    (5, 9),
                    (10, 14),
                    (15, 19),
                    (20, 24),
                    (25, 29),
                    (30, 34),
                    (35, 39));

                _lcd2ndDisplay = new SpottedLCDDisplay(ids[1], 2, 5 * 8);
                _lcd2ndDisplay.SetWordBlockIndexSectionsForAll(
                   (0, 4),
                    (5, 9),
                    (10, 14),
                    (15, 19),
                    (20, 24),
                    (25, 29),
                    (30, 34),
                    (35, 39));

                // Removing the handler before adding it keeps repeated Init calls from subscribing
                // twice and relabelling twice per alias change.
                MacroExplorerController.MacroNameAliasChanged -= MacroExplorerController_MacroNameAliasChanged;
                MacroExplorerController.MacroNameAliasChanged += MacroExplorerController_MacroNameAliasChanged;
            }
        }

        /// <summary>
        /// Clears both strips locally, then tells the hardware to clear displays 0 and 1 directly,
        /// instead of waiting for the next lcd message.
        /// </summary>
        public override void ClearOutLCDs()
        {
            ClearAll();

            // The lcdclear messages address displays by the literal numbers 0 and 1, not by
            // Lcd1stDisplay.ID or Lcd2ndDisplay.ID.
            ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcdclear, 0, string.Empty);
            ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcdclear, 1, string.Empty);
        }

        /// <summary>
        /// A column rename first relabels the program, preview, DSK and key button layout, and then
        /// reruns ModeCheck so the current mode's labels pick up the new short name.
        /// </summary>
        internal override void Col_ShortNameChanged(object sender, EventArgs e)
        {
            SetPrgPrvDskKeyButtonLayout(_iflexcs);
            ModeCheck();
        }

        /// <summary>
        /// Any change to the column list reruns the full mode labelling.
        /// </summary>
        private void _columnList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ModeCheck();
        }

        //Alt Mode notification; Set LCDs
        private void _nxGenCS_SurfaceModeChanged(object sender, EventArgs e)
        {
            // Raised by NxGenCS when its surface mode changes; this rebuilds the strips for the
            // new mode and sends them.
            ModeCheck();
        }

        /// <summary>
        /// Compares SurfaceMode by equality, so combined flags match only the exact pairs tested:
        /// Alt|Bank, and Set or Shift|Set. Grab and SelectCam neither clear nor write, so the
        /// previous strip text is sent again. Every branch, including the empty ones, ends in the
        /// two lcd messages at the bottom.
        /// </summary>
        public override void ModeCheck()
        {
            if (_iflexcs.SurfaceMode == NxGenCS.SurfaceModes.Default)
            {
                //HACK:This should only be done for FlexCS and not FlexRT. 
                NxGenCS flexcs = _iflexcs as NxGenCS;
                if (flexcs != null)
                {
                    // Returning to Default drops any Alt bank override, so UpdateSwitcherButtons
                    // falls back to the surface's own BankMode.
                    flexcs.AltBankMode = Bank.BankNone;
                }
                // Passes false because the lcd messages at the end of ModeCheck send the result
                // anyway.
                UpdateSwitcherButtons(false);
            }
            else if (_iflexcs.SurfaceMode == (NxGenCS.SurfaceModes.Alt | NxGenCS.SurfaceModes.Bank))
            {
                ClearAll();
                // Writes one label per allowed bank, starting at column 0 of the left strip; for
                // example, three allowed banks give "Bank 1", "Bank 2" and "Bank 3" in columns
                // 0-2.
                foreach (var i in Enumerable.Range(0, _iflexcs.SwitcherRowMappings.GetBanksAllowed().Count))
                {
                    Lcd1stDisplay.SetWordBlockByColumn(i, $"Bank {(i + 1).ToString()}", true, true);
                }
            }
            else if (_iflexcs.SurfaceMode == NxGenCS.SurfaceModes.Comp)
            {
                ClearAll();

                // The selected stripe name is matched against each switcher's name. When no
                // regular switcher matches, the preview-visualisation switcher is tried; if
                // neither matches, the strips stay cleared.
                string switName = _iflexcs.GetSingleSelectedStripe();
                SwitcherViewModel switcherViewModel = Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.FirstOrDefault(svm => svm.TheSwitcherPaneData.SwitcherName.ToString().Equals(switName));
                if (switcherViewModel == null)
                    if (Components.UI.Switcher.Switcher.PREVIZSwitcherVIewModel?.TheSwitcherPaneData.SwitcherName.ToString().Equals(switName) == true)
                        switcherViewModel = Components.UI.Switcher.Switcher.PREVIZSwitcherVIewModel;

                if (switcherViewModel is not null)
                {
                    // Each comp is labelled by its alias, or by its index when the alias is null
                    // or empty. For example, 10 comps put comps 0-7 on the left strip and comps 8
                    // and 9 in columns 0 and 1 of the right strip.
                    var ListOfComps = switcherViewModel.TheSwitcherPaneData.CompDataItems.Select(comp => !string.IsNullOrEmpty(comp.Alias) ? comp.Alias : comp.Index.ToString()).ToList();

                    foreach (var i in Enumerable.Range(0, TotalColumnBlocks))
                    {
                        // Writes up to 8 columns to the first strip, one for each comp that
                        // exists. The second strip is only filled for entries that exist beyond
                        // the first 8.
                        if (i < ListOfComps.Count)
                            Lcd1stDisplay.SetWordBlockByColumn(i, ListOfComps.ElementAt(i), true, true);

                        // Comps past the sixteenth are never shown, because the loop covers only 8
                        // columns per strip.
                        if ((i + TotalColumnBlocks) < ListOfComps.Count)
                        {
                            Lcd2ndDisplay.SetWordBlockByColumn(i, ListOfComps.ElementAt(i + TotalColumnBlocks), true, true);
                        }
                    }
                }
            }
            else if (_iflexcs.SurfaceMode == NxGenCS.SurfaceModes.Rate)
            {
                ClearAll();

                // Rate mode only labels the first three columns; the other 13 blocks stay blank
                // after ClearAll.
                Lcd1stDisplay.SetWordBlockByColumn(0, "SLOW", true, true);
                Lcd1stDisplay.SetWordBlockByColumn(1, "MED", true, true);
                Lcd1stDisplay.SetWordBlockByColumn(2, "FAST", true, true);
            }
            else if (_iflexcs.SurfaceMode == NxGenCS.SurfaceModes.Grab)
            {
                //Nothing for now
            }
            else if (_iflexcs.SurfaceMode == NxGenCS.SurfaceModes.Macro)
            {
                // ShowMacroNames clears the hardware itself and is passed false, because the
                // messages at the end of ModeCheck send the labels.
                ShowMacroNames(false);
            }
            else if (_iflexcs.SurfaceMode == NxGenCS.SurfaceModes.Mem)
            {
                ClearAll();

                string switName = _iflexcs.GetSingleSelectedStripe();
                SwitcherViewModel switcherViewModel = Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.FirstOrDefault(svm => svm.TheSwitcherPaneData.SwitcherName.ToString().Equals(switName));

                if (switcherViewModel is null && Components.UI.Switcher.Switcher.PREVIZSwitcherVIewModel is not null)
                    if (Components.UI.Switcher.Switcher.PREVIZSwitcherVIewModel.TheSwitcherPaneData.SwitcherName.ToString().Equals(switName))
                        switcherViewModel = Components.UI.Switcher.Switcher.PREVIZSwitcherVIewModel;

                if (switcherViewModel is not null)
                {
                    var ListOfMems = switcherViewModel.MemPresetDockModel.MemPresets.Select(mem => string.IsNullOrEmpty(mem.DisplayName) ? mem.DisplayIndexString.ToString() : mem.DisplayName).ToList();

                    foreach (var i in Enumerable.Range(0, TotalColumnBlocks))
                    {
                        // The same rule applies here as for comps: only existing memories are
                        // written, and only memories 9-16 go to the second strip.
                        if (i < ListOfMems.Count)
                            Lcd1stDisplay.SetWordBlockByColumn(i, ListOfMems.ElementAt(i), true, true);

                        if ((i + TotalColumnBlocks) < ListOfMems.Count)
                        {
                            Lcd2ndDisplay.SetWordBlockByColumn(i, ListOfMems.ElementAt(i + TotalColumnBlocks), true, true);
                        }
                    }
                }
            }
            else if (_iflexcs.SurfaceMode == NxGenCS.SurfaceModes.Preset)
            {
                // Preset labels depend on the column chosen through the joystick rocker shortcut
                // generator; with no selected column, or a surface that is not an NxGenCS, the
                // strips keep their earlier text.
                NxGenCS nxGenCS = _iflexcs as NxGenCS;
                if (nxGenCS is not null)
                {
                    var selectedSwitcherColumn = nxGenCS.TheJoyRockerShortcutGenerator.SelectedColummn;

                    if (selectedSwitcherColumn is not null)
                    {
                        // PresetTC and PresetTZ columns take their presets from the camera bound
                        // to that exact column object.
                        if (selectedSwitcherColumn.Type == ColumnType.PresetTC || selectedSwitcherColumn.Type == ColumnType.PresetTZ)
                        {
                            // Uses the first dock model of the camera; First throws if the camera
                            // has none.
                            Camera cameraPreset = Config.Singleton.Cameras.FirstOrDefault(cam => cam.Column == selectedSwitcherColumn);

                            if (cameraPreset != null)
                            {
                                var PtzMemPreetAliasNameList = new List<string>();
                                cameraPreset.MemPresetDockModels.First().MemPresets.ForEach(preset =>
                                {
                                    string tmpMempresetCommunicationId = preset.DisplayIndexString;
                                    // A DisplayIndexString containing '-' shows only its second
                                    // part, so "2-5" becomes "5", while "7" stays "7". The clear
                                    // happens only after the list is built. SetFullDisplay writes
                                    // nothing unless there are exactly 16 presets, and in that
                                    // case the strips are left blank.
                                    PtzMemPreetAliasNameList.Add(tmpMempresetCommunicationId.Contains('-') ? tmpMempresetCommunicationId.Split('-')[1] : tmpMempresetCommunicationId);
                                });
                                ClearAll();
                                SetFullDisplay(PtzMemPreetAliasNameList);
                            }
                        }
                        else if (selectedSwitcherColumn.Type == ColumnType.MixFrame)
                        {
                            // A MixFrame column is matched to the switcher whose output simulation
                            // input uses that column, with the preview-visualisation switcher as
                            // the fallback. Comp labels use the same alias-or-index rule as Comp
                            // mode.
                            SwitcherViewModel switcherViewModel = Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.FirstOrDefault(svm => svm.TheSwitcherPaneData.OutSimInpData.TheeColumn == selectedSwitcherColumn);

                            if (switcherViewModel is null && Components.UI.Switcher.Switcher.PREVIZSwitcherVIewModel?.TheSwitcherPaneData.OutSimInpData.TheeColumn == selectedSwitcherColumn)
                                switcherViewModel = Components.UI.Switcher.Switcher.PREVIZSwitcherVIewModel;

                            if (switcherViewModel is not null)
                            {
                                List<string> compPresetAliasNameList = new List<string>();

                                compPresetAliasNameList = switcherViewModel.TheSwitcherPaneData.CompDataItems.Select(preset =>
                                {
                                    if (!string.IsNullOrEmpty(preset.Alias))
                                        return preset.Alias;
                                    else
                                        return preset.Index.ToString();
                                }).ToList();

                                ClearAll();
                                SetFullDisplay(compPresetAliasNameList);
                            }
                        }
                        else
                        {
                            // Any other column counts as a camera only when its Type is the enum
                            // default and its SwitcherInputNumber is a valid index into the camera
                            // list. For example, input 2 requires at least 3 cameras, and
                            // otherwise no camera is chosen.
                            var currentCamera = (selectedSwitcherColumn != null && selectedSwitcherColumn.Type == default(ColumnType)) && selectedSwitcherColumn.SwitcherInputNumber.HasValue && Config.Singleton.Cameras.Count > selectedSwitcherColumn.SwitcherInputNumber.Value ? Config.Singleton.Cameras[selectedSwitcherColumn.SwitcherInputNumber.Value] : null;

                            if (currentCamera != null)
                            {
                                List<string> TcPresetAliasNameList = new List<string>();
                                foreach (MemPreset preset in currentCamera.MemPresetDockModels.First().MemPresets)
                                {
                                    // Only a null alias falls back to the index string, so an
                                    // empty alias is kept and produces a blank block; Comp mode
                                    // uses IsNullOrEmpty instead. As in the other preset cases,
                                    // the labels appear only when there are exactly 16 of them.
                                    string MemAliasName = preset.Alias ?? preset.DisplayIndexString;
                                    TcPresetAliasNameList.Add(MemAliasName);
                                }
                                ClearAll();
                                SetFullDisplay(TcPresetAliasNameList);
                            }
                        }
                    }
                }
            }
            else if (_iflexcs.SurfaceMode == NxGenCS.SurfaceModes.Set || _iflexcs.SurfaceMode == (NxGenCS.SurfaceModes.Shift | NxGenCS.SurfaceModes.Set))
            {
                ClearAll();

                List<string> listToDisplay = new List<string>();

                NxGenCS flexcs = _iflexcs as NxGenCS;
                if (flexcs != null)
                {
                    // Without Shift, the presets of ddr1 or ddr2 are listed; with Shift, those of
                    // ddr3 or ddr4. A Shift state that does not match the delegate falls through,
                    // to sound or to the numbered fallback.
                    if (!_iflexcs.SurfaceMode.HasFlag(NxGenCS.SurfaceModes.Shift) && _iflexcs.TheDDrDelegate == DDRDelegates.ddr1)
                    {
                        FillDDRPresetNames(listToDisplay, flexcs.DDRColumnByDelegates[DDRDelegates.ddr1]);
                    }
                    else if (!_iflexcs.SurfaceMode.HasFlag(NxGenCS.SurfaceModes.Shift) && _iflexcs.TheDDrDelegate == DDRDelegates.ddr2)
                    {
                        FillDDRPresetNames(listToDisplay, flexcs.DDRColumnByDelegates[DDRDelegates.ddr2]);
                    }
                    else if (_iflexcs.SurfaceMode.HasFlag(NxGenCS.SurfaceModes.Shift) && _iflexcs.TheDDrDelegate == DDRDelegates.ddr3)
                    {
                        FillDDRPresetNames(listToDisplay, flexcs.DDRColumnByDelegates[DDRDelegates.ddr3]);
                    }
                    else if (_iflexcs.SurfaceMode.HasFlag(NxGenCS.SurfaceModes.Shift) && _iflexcs.TheDDrDelegate == DDRDelegates.ddr4)
                    {
                        FillDDRPresetNames(listToDisplay, flexcs.DDRColumnByDelegates[DDRDelegates.ddr4]);
                    }
                    else if (_iflexcs.TheDDrDelegate == DDRDelegates.sound)
                    {
                        // The sound delegate is tested without checking Shift, so it lists its
                        // presets in both Set and Shift|Set.
                        FillDDRPresetNames(listToDisplay, flexcs.DDRColumnByDelegates[DDRDelegates.sound]);
                    }
                    else
                    {
                        // The fallback gives 12 numbered blocks; with the four entries appended
                        // below, the list reaches exactly the 16 that SetFullDisplay needs.
                        listToDisplay.AddRange(new List<string> { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12" });
                    }
                    //Add the scroll/loop, DDR names and sound. The order here is from top to down. 
                    listToDisplay.Add("LOOP");
                    // Four trailing blocks follow the preset names: LOOP, the two DDR short names
                    // for the current Shift state, and the sound column's short name.
                    if (_iflexcs.SurfaceMode.HasFlag(NxGenCS.SurfaceModes.Shift))
                    {
                        listToDisplay.Add(flexcs.DDRColumnByDelegates[DDRDelegates.ddr3].CustomShortName);
                        listToDisplay.Add(flexcs.DDRColumnByDelegates[DDRDelegates.ddr4].CustomShortName);
                    }
                    else
                    {
                        listToDisplay.Add(flexcs.DDRColumnByDelegates[DDRDelegates.ddr1].CustomShortName);
                        listToDisplay.Add(flexcs.DDRColumnByDelegates[DDRDelegates.ddr2].CustomShortName);
                    }

                    listToDisplay.Add(flexcs.DDRColumnByDelegates[DDRDelegates.sound].CustomShortName);
                    // The list is shown only when it holds exactly 16 entries, which means exactly
                    // 12 DDR presets or the fallback; any other count leaves both strips blank.
                    SetFullDisplay(listToDisplay);
                }
            }
            else if (_iflexcs.SurfaceMode == NxGenCS.SurfaceModes.Replay)
            {
                ClearAll();
                NxGenCS flexcs = _iflexcs as NxGenCS;
                if (flexcs != null)
                {
                    // Replay sources fill the blocks in order through SetDisplay, which pads with
                    // blanks after the last source and drops any beyond 16.
                    var replaySources = flexcs.GetListOfEnabledInstantReplaySources();
                    if (replaySources.Count == 0)
                    {
                        //if we do not have any enabled replay sources, error and exit
                        Lcd1stDisplay.SetLcdDisplay("No Instant Replay Enabled");
                        Lcd2ndDisplay.SetLcdDisplay(string.Empty);
                    }
                    else
                    {
                        SetDisplay(replaySources);
                    }
                }
            }
            else if (_iflexcs.SurfaceMode == NxGenCS.SurfaceModes.SelectCam)
            {
                //Nothing for now
            }
            else if (_iflexcs.SurfaceMode == NxGenCS.SurfaceModes.Stripe)
            {
                ProcessStripeMode();
            }
            else if (_iflexcs.SurfaceMode == NxGenCS.SurfaceModes.Layer)
            {
                ClearAll();
                // Reads the stripe name and column currently followed in preview; only the name is
                // used below.
                _iflexcs.TheStateUIChanges.GetFollowPreviewSelectedInput(out string switName, out Column col);

                NxGenCS flexcs = _iflexcs as NxGenCS;
                // Proceeds when a stripe name is present, or when select-cam is set to main. In
                // that case the delegate lookup uses "Main" in place of the stripe name.
                if (flexcs != null && (!string.IsNullOrEmpty(switName) || flexcs.IsSelectCamSetToMain))
                {
                    var delAndModes = flexcs.TheJoystickMode.GetJoystickDelegateAndMode(flexcs.IsSelectCamSetToMain ? "Main" : switName);

                    if (delAndModes.Del != JoystickMode.JoystickRockerDelegates.None)//If there is some crosspoint selected OR if the Select CAM is set TO MAIN button is checked
                    {
                        // Splits the combined rocker flag value into single flags and maps each
                        // one to its label, in the order DeconstructFlagsV returns them.
                        var joyStickDelegates= ControlsHelper.DeconstructFlagsV(delAndModes.Del);
                        List<string> theJoyRockListToShow = joyStickDelegates.Select( del => _joystickRockerDelegatesNames[del]).ToList();//Decompose enum and convert them to nice names

                        // Add reset text
                        if (delAndModes.BackGroundDelegateValue != JoystickMode.JoystickRockerDelegates.Bkgd && theJoyRockListToShow.Count > 1)
                        {
                            theJoyRockListToShow.Add("Reset");
                        }

                        // Add empty strings
                        List<string> emptyStrings = Enumerable.Repeat(string.Empty, TotalWordBlocks - (theJoyRockListToShow.Count)).ToList();
                        // Pads the list to exactly TotalWordBlocks entries. For example, 3 names
                        // plus "Reset" add 12 blank strings, making 16.
                        theJoyRockListToShow = theJoyRockListToShow.Concat(emptyStrings).ToList();

                        if(flexcs.IsSelectCamSetToMain == false)//If Select Cam set to main is checked, do not do anything just move to the next lines. 
                        {
                            //Change the word "Reset" text into Dsk number , where latest DSk is max number of dsks. 

                            var innerIndex = 0;
                            // Overwrites the last MainNumDSKs blocks, whatever they held. For
                            // example, with 4 DSKs, blocks 12-15 read "Dsk 1" to "Dsk 4"; the
                            // prefix increment makes the first label 1.
                            ControlsHelper.ForEach(Enumerable.Range(TotalWordBlocks - Versioning.MainNumDSKs, Versioning.MainNumDSKs), (index) => theJoyRockListToShow[index] = $"Dsk {++innerIndex}");
                        }


                        // SetDisplay writes all 16 blocks, so the blank padding also clears any
                        // stale labels.
                        SetDisplay(theJoyRockListToShow);
                    }
                }
            }
            else if (_iflexcs.SurfaceMode == NxGenCS.SurfaceModes.LockRadTglBtns)
            {
                ClearAll();

                // Takes the first rotary whose toggle button is pressed; with none pressed, the
                // strips stay cleared.
                Rotary theRot = _iflexcs.SurfaceCntrlLoader.ListOfRotaries.Find(rot => rot.RotTglBtn.IsBtnPressed);

                if (theRot != null && theRot.RotTglBtn.IsBtnPressed)
                {
                    // The LOCK/UN LOCK pair sits on the pressed rotary's column and the one to its
                    // right, but never past column 7. For example, rotary 3 uses left columns 3
                    // and 4, and rotary 7 uses left columns 6 and 7.
                    if (theRot.Index >= 0 && theRot.Index < 7)
                    {
                        Lcd1stDisplay.SetWordBlockByColumn(theRot.Index, "LOCK", true, true);
                        Lcd1stDisplay.SetWordBlockByColumn(theRot.Index + 1, "UN LOCK", true, true);
                    }
                    else if (theRot.Index == 7)
                    {
                        Lcd1stDisplay.SetWordBlockByColumn(theRot.Index - 1, "LOCK", true, true);
                        Lcd1stDisplay.SetWordBlockByColumn(theRot.Index, "UN LOCK", true, true);
                    }
                    else if (theRot.Index >= 8 && theRot.Index < 15)
                    {
                        // Rotaries 8-14 map to the right strip by subtracting 8. For example,
                        // rotary 10 uses right columns 2 and 3.
                        Lcd2ndDisplay.SetWordBlockByColumn(theRot.Index - 8, "LOCK", true, true);
                        Lcd2ndDisplay.SetWordBlockByColumn((theRot.Index + 1) - 8, "UN LOCK", true, true);
                    }
                    else if (theRot.Index == 15)
                    {
                        Lcd2ndDisplay.SetWordBlockByColumn((theRot.Index - 1) - 8, "LOCK", true, true);
                        Lcd2ndDisplay.SetWordBlockByColumn((theRot.Index) - 8, "UN LOCK", true, true);
                    }
                    else
                    {
                        // Any other index, negative or above 15, falls back to the last two
                        // columns of the right strip.
                        Lcd2ndDisplay.SetWordBlockByColumn(6, "LOCK", true, true);
                        Lcd2ndDisplay.SetWordBlockByColumn(7, "UN LOCK", true, true);
                    }
                }
            }
            //Trans Module If Statement
            else if (_iflexcs.SurfaceMode == SurfaceModes.Trans)
            {
                ClearAll();
                List<string> ListOfEffect = new List<string>();      //String list to store the names of the effects in, ready to show on the LCD

                string switName = _iflexcs.GetSingleSelectedStripe();       //Store the name of the selected Stripe in a string

                // A null stripe name skips the whole lookup, which leaves the strips cleared.
                if (switName is not null)                                   //Only continue to this block if the selected switch is not null
                {
                    SwitcherViewModel switcherViewModel = Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.FirstOrDefault(svm => svm.TheSwitcherPaneData.SwitcherName.ToString().Equals(switName));     //Takes the switcher panedata 
                                                                                                                                                                                 //and stores it in the SwitcherViewModel,
                                                                                                                                                                                 //if its null, go to the if statement below
                    if (switcherViewModel == null)
                    {
                        //Check if the stripe is the Preview or not
                        if (Components.UI.Switcher.Switcher.PREVIZSwitcherVIewModel?.TheSwitcherPaneData.SwitcherName.ToString().Equals(switName) == true)
                        {
                            switcherViewModel = Components.UI.Switcher.Switcher.PREVIZSwitcherVIewModel;  //If stripe is the Preview, get the panedata of the Preview 
                        }                                                                   //and store in the switcherViewModel variable
                    }
                    if (switcherViewModel is not null)      //if the switcherViewModel variable is not empty, start the next
                    {                                       //if statement to track if you have clicked background or and a dsk
                                                            //if you are on the Flex CS 

                        if (_iflexcs is NxGenCS flexcs)     //Take the IFlexCs and cast it into a flexcs object
                        {
                            // Walks the "dsk" children of the saved DSK state together with their
                            // positions. Position 0 holds the background state, and positions 1-4
                            // hold DSK 1-4. The first node that matches an active transition
                            // delegate fills the list, and the loop breaks there, so only one
                            // node's effects are shown.
                            foreach ((XElement xe, int i) in switcherViewModel.GetDSKsSavedState().Elements("dsk").Select((x, i) => (x, i)))//Store the element/dsk and the index in the xe and i variables
                            {
                                //Check transition module delegate is "Background", BG key is click and the selected switch is Main, display Cut and Fadein the effects list, plus any presets and add them to the effects string list
                                if (flexcs.FlexCSTransitionDelegates.HasFlag(TransitionDelegates.background) && i == 0)
                                {
                                    //Check stripe name in the vairable above is Main
                                    //and if the iteration is on the first dsk
                                    //This will represent the background node where all the background state is saved
                                    if (switcherViewModel.IsMain)
                                    {
                                        string cutString = "CUT";                               //Store "CUT" in a string
                                        ListOfEffect.Add(cutString);                            //Add the string above in the effects list
                                        string fadeString = "FADE";                             //Store "FADE" in a string
                                        ListOfEffect.Add(fadeString);                           //Add the string above in the effects list

                                        //Check if there are any presets for the main
                                        if (xe.Element("presets") != null && xe.Element("presets").Elements("preset").Count() > 0)
                                        {
                                            // Each preset path that ends in the Transitions folder
                                            // has no file name, so it is shown as "FADE". Any
                                            // other path shows its file name without the
                                            // extension.
                                            ControlsHelper.ForEach(xe.Element("presets").Elements("preset").Select((preset, i) => (preset, i)), Bin =>
                                            {      //Add a preset into the effect string list , 
                                                ListOfEffect.Add(Bin.preset.Attribute("path").Value.EndsWith(@"\Transitions\") ? "FADE" : Path.GetFileNameWithoutExtension(Bin.preset.Attribute("path").Value));
                                            });
                                        }
                                        break;      //exit the loop
                                    }
                                    else
                                    {//if the Selected Switch is the PREVIZ check the FXMIX comp presets 
                                        // A background that is not on the main switcher lists the
                                        // FXMIX comp preset file names instead of CUT, FADE and
                                        // the saved presets. A null file name becomes an empty
                                        // block.
                                        foreach (IBinDataItem bin in switcherViewModel.TheSwitcherPaneData.FXMIXModel.CompPresets)
                                        {
                                            string fileName = Path.GetFileNameWithoutExtension(bin.Filename) ?? string.Empty;
                                            ListOfEffect.Add(fileName);
                                        }
                                        break;
                                    }
                                }
                                //Check if DSK 1-4 and any key is running
                                else if ((flexcs.FlexCSTransitionDelegates.HasFlag(TransitionDelegates.dsk1) && i == 1)
                                     || (flexcs.FlexCSTransitionDelegates.HasFlag(TransitionDelegates.dsk2) && i == 2)
                                     || (flexcs.FlexCSTransitionDelegates.HasFlag(TransitionDelegates.dsk3) && i == 3)
                                     || (flexcs.FlexCSTransitionDelegates.HasFlag(TransitionDelegates.dsk4) && i == 4))
                                {
                                    string cutString = "CUT";                                  //Store "CUT" in a string
                                    ListOfEffect.Add(cutString);                               //Add the string above in the effects list
                                    string fadeString = "FADE";                                //Store "FADE" in a string
                                    ListOfEffect.Add(fadeString);                              //Add the string above in the effects list

                                    //If the selected DSK key has any presets, add the presets into the effects string list
                                    if (xe.Element("presets") != null && xe.Element("presets").Elements("preset").Count() > 0)
                                    {
                                        ControlsHelper.ForEach(xe.Element("presets").Elements("preset").Select((preset, i) => (preset, i)), Bin =>
                                        {
                                            // Applies the same rule to DSK presets: a path ending
                                            // in the Overlays folder is labelled "FADE", and any
                                            // other path shows its bare file name.
                                            ListOfEffect.Add(Bin.preset.Attribute("path").Value.EndsWith(@"\Overlays\") ? "FADE" : Path.GetFileNameWithoutExtension(Bin.preset.Attribute("path").Value));
                                        });
                                    }
                                    break;
                                }
                            }

                            //if the Effects list is not empty, when you have clicked on a DSK and pressed anything, Show it on the LCD
                            if (ListOfEffect.Count > 0)
                            {
                                // When nothing matched, the strips are not rewritten and stay
                                // cleared from the start of this branch.
                                SetDisplay(ListOfEffect);
                            }

                        }
                    }
                }
            }

            // Sends each strip's full text, addressed by that strip's own ID, once per ModeCheck
            // call, whichever branch ran.
            ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, Lcd1stDisplay.ID, Lcd1stDisplay.LcdDisplay.ToString());
            ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, Lcd2ndDisplay.ID, Lcd2ndDisplay.LcdDisplay.ToString());
        }


        /// <summary>
        /// An alias change outside ModeCheck has no later send step, so this handler asks
        /// ShowMacroNames to push the labels itself.
        /// </summary>
        private void MacroExplorerController_MacroNameAliasChanged(object sender, EventArgs e)
        {
            ShowMacroNames(true);
        }

        /// <summary>
        /// Acts only in Macro mode and does nothing in any other mode. The hardware is cleared
        /// first, then one label is placed at each program-row slot that a "FLEX PGM" macro is
        /// mapped to.
        /// </summary>
        public override void ShowMacroNames(bool ProcessOutgoingMessage = false)
        {
            if (_iflexcs.SurfaceMode == NxGenCS.SurfaceModes.Macro)
            {
                ClearOutLCDs();
                List<string> macroPrgNames = new List<string>();
                // Starts from 16 empty slots, so the list always meets SetFullDisplay's exact-16
                // rule and unmapped slots show blank.
                ControlsHelper.ForEach(Enumerable.Range(0, TotalWordBlocks), i => macroPrgNames.Add(string.Empty));

                NxGenCS flexcs = _iflexcs as NxGenCS;
                if (flexcs is not null)
                {
                    // Pairs each surface macro name with its position; that position also selects
                    // the matching entry in GetSurfaceMacroAliases.
                    foreach (var SurfaceMacroName in flexcs.GetSurfaceMacroNames.Select((MacroName, Index) => (MacroName, Index)))
                    {
                        // Only macros whose names start with "FLEX PGM" are placed, and only when
                        // a shortcut mapping with that exact value exists.
                        if (SurfaceMacroName.MacroName.StartsWith("FLEX PGM"))
                        {
                            var map = _iflexcs?.ShrtcutMappings?.ShortcutMappings.shortcut_map.Find(map =>
                                            ControlsHelper.FastEquals(map.shortcut_value, SurfaceMacroName.MacroName));

                            if (map is not null)
                            {
                                int shortCutIndex = map.index;
                                ButtonCS shortCutButton = _iflexcs.GetBtnCS(shortCutIndex);
                                if (shortCutButton != null)
                                {
                                    // The slot comes from the digits in the mapped button's name,
                                    // minus one. For example, a button name that yields 3 fills
                                    // slot 2. The result must fall within 0-15, or the list
                                    // indexer throws.
                                    int prg_prvrow_index = shortCutButton.Name.ExtractNumbersAsInt() - 1;
                                    string MacroAlias = String.Empty;
                                    // When there is no alias at this position, or the alias is
                                    // empty, the label falls back to GetMacroName for the macro.
                                    if (SurfaceMacroName.Index < flexcs.GetSurfaceMacroAliases.Count)
                                    {
                                        MacroAlias = flexcs.GetSurfaceMacroAliases.ElementAt(SurfaceMacroName.Index);
                                    }
                                    //if macro doesnt have an alias, set to macro name
                                    macroPrgNames[prg_prvrow_index] = String.IsNullOrEmpty(MacroAlias) ? flexcs.GetMacroName(SurfaceMacroName.MacroName) : MacroAlias;
                                }
                            }
                        }
                    }

                }


                // Always succeeds, because macroPrgNames has exactly 16 entries.
                SetFullDisplay(macroPrgNames);


                // Callers that are followed by ModeCheck's final send pass false; the alias-change
                // handler passes true.
                if (ProcessOutgoingMessage)
                {
                    ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, Lcd1stDisplay.ID, Lcd1stDisplay.LcdDisplay.ToString());
                    ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, Lcd2ndDisplay.ID, Lcd2ndDisplay.LcdDisplay.ToString());
                }
            }
        }

        /// <summary>
        /// Lists "Main", each MixFrame column's short name and, when enabled, "Pre Viz" from the
        /// left. Source labels for the active switcher go at the right end. The strips are written
        /// only when an active switcher model exists, and they are sent only when calledOutside is
        /// true, since ModeCheck sends on its own.
        /// </summary>
        internal void ProcessStripeMode(bool calledOutside =false)
        {
            ClearAll();

            // Short names follow the column list's order for MixFrame columns, after "Main" is put
            // at index 0.
            List<string> listToDisplay = ColumnList.GetColumnList().GetColumnByType(ColumnType.MixFrame).Select(me => me.CustomShortName).ToList();
            listToDisplay.Insert(0, "Main");

            if (Versioning.ShowPrevizTab)
            {
                listToDisplay.Add("Pre Viz");
            }

            // Without an active switcher model, the method stops here and the strips stay cleared.
            if (_iflexcs.GetActiveSwitcherModel().Count() != 0)
            {
                //Get the stripe activated in the SwitcherModel (Main,Mix0,Mix1,Fade, FTB)
                (Stripe sw, SwitcherViewModel model) = _iflexcs.GetActiveSwitcherModel().First();

                List<string> addentList = new List<string>();
                // The source labels depend on SourcesCount. Two or more sources add "A&B", three
                // add "C", and four add "C&D". For example, 4 sources give the two entries "A&B"
                // and "C&D", which land in blocks 14 and 15.
                if (model.TheSwitcherPaneData.SourcesCount >= 2)
                {
                    addentList.Add("A&B");
                }


                if (model.TheSwitcherPaneData.SourcesCount == 3)
                {
                    addentList.Add("C");
                }


                if (model.TheSwitcherPaneData.SourcesCount == 4)
                {
                    addentList.Add("C&D");
                }


                // Writes nothing when the stripe names and source labels together exceed 16.
                SetDisplay(listToDisplay, addentList);

                if (calledOutside)
                {
                    ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, Lcd1stDisplay.ID, Lcd1stDisplay.LcdDisplay.ToString());
                    ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, Lcd2ndDisplay.ID, Lcd2ndDisplay.LcdDisplay.ToString());
                }
            }
           
        }

        /// <summary>
        /// Does nothing for this surface.
        /// </summary>
        public override void UpdateUtilityRowAndSwitcherRows()
        { 
            
        }


        /// <summary>
        /// Shows the 16 column short names mapped to the current bank. A set AltBankMode overrides
        /// BankMode, and BankMode is used only while AltBankMode is BankNone. Nothing happens while
        /// ColumnNames is empty, or when the surface is not an NxGenCS.
        /// </summary>
        public override void UpdateSwitcherButtons(bool SendToFlexRightAway = false)
        {
            if (ColumnNames.Count != 0)
            {
                //if Pressing select control on any of Switcher Rows, stay on the ACT
                NxGenCS flexcs = _iflexcs as NxGenCS;

                if (flexcs is not null)
                {
                    // Banks 1 and 2 are shown without checking the allowed-bank list, while banks
                    // 3-5 are shown only when they are allowed. In every case, a mapping that does
                    // not have exactly 16 columns leaves the strips unchanged.
                    if (flexcs.AltBankMode == Bank.Bank1 || (flexcs.AltBankMode == Bank.BankNone && _iflexcs.BankMode == Bank.Bank1)) //Bank selected==ALT        BankMode==Bank selected
                    {
                        SetFullDisplay(_iflexcs.SwitcherRowMappings.SwitcherButtonMappingsPerBank[Bank.Bank1].Select(col => col.CustomShortName).ToList());
                    }
                    else if (flexcs.AltBankMode == Bank.Bank2 || (flexcs.AltBankMode == Bank.BankNone && _iflexcs.BankMode == Bank.Bank2))
                    {
                        SetFullDisplay(_iflexcs.SwitcherRowMappings.SwitcherButtonMappingsPerBank[Bank.Bank2].Select(col => col.CustomShortName).ToList());
                    }
                    else if (flexcs.AltBankMode == Bank.Bank3 || (flexcs.AltBankMode == Bank.BankNone && _iflexcs.BankMode == Bank.Bank3))
                    {
                        if (_iflexcs.SwitcherRowMappings.GetBanksAllowed().Contains(Bank.Bank3))
                        {
                            SetFullDisplay(_iflexcs.SwitcherRowMappings.SwitcherButtonMappingsPerBank[Bank.Bank3].Select(col => col.CustomShortName).ToList());
                        }
                    }
                    else if (flexcs.AltBankMode == Bank.Bank4 || (flexcs.AltBankMode == Bank.BankNone && _iflexcs.BankMode == Bank.Bank4))
                    {
                        if (_iflexcs.SwitcherRowMappings.GetBanksAllowed().Contains(Bank.Bank4))
                        {
                            SetFullDisplay(_iflexcs.SwitcherRowMappings.SwitcherButtonMappingsPerBank[Bank.Bank4].Select(col => col.CustomShortName).ToList());
                        }
                    }
                    else if (flexcs.AltBankMode == Bank.Bank5 || (flexcs.AltBankMode == Bank.BankNone && _iflexcs.BankMode == Bank.Bank5))
                    {
                        if (_iflexcs.SwitcherRowMappings.GetBanksAllowed().Contains(Bank.Bank5))
                        {
                            SetFullDisplay(_iflexcs.SwitcherRowMappings.SwitcherButtonMappingsPerBank[Bank.Bank5].Select(col => col.CustomShortName).ToList());
                        }
                    }
                    // Pass true when no ModeCheck follows, so the strips reach the hardware at
                    // once; ModeCheck itself passes false.
                    if (SendToFlexRightAway)
                    {
                        ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, Lcd1stDisplay.ID, Lcd1stDisplay.LcdDisplay.ToString());
                        ProcessOutgoingMsgs.ProcessOutgoingMessage(_iflexcs, ProcessOutgoingMsgs.MsgType.lcd, Lcd2ndDisplay.ID, Lcd2ndDisplay.LcdDisplay.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing for this surface.
        /// </summary>
        public override void UpdateUtilityRowButtons(bool SendToFlexRightAway = false)
        {
        }

        /// <summary>
        /// Appends the preset name tags of the DDR whose SwitIndex equals the column's ColumnIndex,
        /// in preset order, to the caller's list. If TheTCHDLive is null or no DDR matches, nothing
        /// is added, and the caller's list shrinks accordingly.
        /// </summary>
        private void FillDDRPresetNames(List<string> DDRPresetNameList, Column ddrColumn)
        {
            var ddr = TheTCHDLive?.LowerTabsPane.DdrList.Find(ddrToFind => ddrToFind.SwitIndex == ddrColumn.ColumnIndex);
            if (ddr != null)
            {
                // The preset dock is read inside NetUtilities.InvokeIfNecessary, and the names are
                // added to the caller's list from there.
                NetUtilities.InvokeIfNecessary(() =>
                {
                    foreach (var index in Enumerable.Range(0, ddr.Ddr.Preset_Dock.NumPresets))
                    {
                        var preset = ddr.Ddr.Preset_Dock.GetPreset(index);
                        DDRPresetNameList.Add(preset.Nametag);
                    }
                });
            }
        }

        /// <summary>
        /// Writes entries 0-7 to the left strip and entries 8-15 to the right strip, but only when
        /// the list has exactly 16 entries. Any other count writes nothing and returns false; for
        /// example, 15 entries leave both strips as they were.
        /// </summary>
        public bool SetFullDisplay(List<string> ListToDisplay)
        {
            bool shown = false;
            if (ListToDisplay.Count == 16)
            {
                ControlsHelper.ForEach(ListToDisplay.Take(8).Select((x, i) => (x, i)), Bin => { _lcd1stDisplay.SetWordBlockByColumn(Bin.i, Bin.x, true, true); });
                ControlsHelper.ForEach(ListToDisplay.Skip(8).Select((x, i) => (x, i)), Bin => { _lcd2ndDisplay.SetWordBlockByColumn(Bin.i, Bin.x, true, true); });
                shown = true;
            }
            return shown;
        }

        /// <summary>
        /// Writes all TotalWordBlocks blocks, padding with empty strings past the list's end and
        /// dropping entries past 16. For example, 3 entries fill blocks 0-2 and blank blocks 3-15.
        /// It returns true whenever TotalWordBlocks is positive.
        /// </summary>
        public bool SetDisplay(List<string> ListToDisplay)
        {
            bool shown = false;
            StringBuilder displayString = new StringBuilder();

            for (int i = 0; i < TotalWordBlocks; i++)
            {
                displayString.Append(i < ListToDisplay.Count ? ListToDisplay.ElementAt(i) : string.Empty);
                if (i < 8)
                {
                    _lcd1stDisplay.SetWordBlockByColumn(i, displayString.ToString(), true, true);
                }
                else
                {
                    var index = i - 8;
                    _lcd2ndDisplay.SetWordBlockByColumn(index, displayString.ToString(), true, true);
                }
                // Resets the builder so each block gets only its own entry.
                displayString.Length = 0;
                shown = true;
            }
            return shown;
        }

        /// <summary>
        /// Places ListAtFront left to right from block 0 and right-aligns ListAtEnd so its last
        /// entry lands in block 15; the blocks between are blank. If either list is null or their
        /// combined count exceeds 16, it writes nothing and returns false.
        /// </summary>
        public bool SetDisplay(List<string> ListAtFront, List<string> ListAtEnd)
        {
            bool shown = false;
            if (ListAtFront != null && ListAtEnd != null && ListAtFront.Count + ListAtEnd.Count <= 16)
            {
                StringBuilder displayString = new StringBuilder();
                var reverseIndex = 0;
                for (int i = 0; i < 16; i++)
                {
                    reverseIndex = 16 - i;
                    // reverseIndex counts blocks from the right end. For example, with 2 end
                    // entries, block 14 has reverseIndex 2 and takes ListAtEnd[0], and block 15
                    // has reverseIndex 1 and takes ListAtEnd[1].
                    displayString.Append(i < ListAtFront.Count ? ListAtFront.ElementAt(i) : (reverseIndex <= ListAtEnd.Count ? ListAtEnd.ElementAt(ListAtEnd.Count - (reverseIndex)) : string.Empty));
                    if (i < 8)
                    {
                        _lcd1stDisplay.SetWordBlockByColumn(i, displayString.ToString(), true, true);
                    }
                    else
                    {
                        var index = i - 8;
                        _lcd2ndDisplay.SetWordBlockByColumn(index, displayString.ToString(), true, true);
                    }
                    displayString.Length = 0;
                    shown = true;
                }
            }
            return shown;
        }

        /// <summary>
        /// Does nothing for this surface.
        /// </summary>
        public override void ShowMappableUtilDelegatesMacroNames(bool ProcessOutgoingMessage = false)
        {
        }

        /// <summary>
        /// Clears both strips locally only; the hardware changes when the next lcd or lcdclear
        /// message is sent.
        /// </summary>
        public void ClearAll()
        {
            Lcd1stDisplay.ClearAll();
            Lcd2ndDisplay.ClearAll();
        }
    }
}
