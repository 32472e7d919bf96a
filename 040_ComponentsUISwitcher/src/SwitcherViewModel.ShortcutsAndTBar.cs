/*
 * Connects a switcher pane's shortcut names to their handlers and turns incoming T-bar positions
 * into values on the outgoing switcher state. InitializeShortCuts builds per-pane names from
 * ShortcutPrefix and SwitcherName, adds the switcher rows to ListOfSwitcherRows, and stores the
 * background, DSK1-4 and FTB shortcut names in TheSwitcherPaneData. The list-based SetTBar filters
 * background takes when OutSimInpData reports IsInRossMode, using m_RossModeAlreadyStarted to run
 * the take-off setup once. It then passes the surviving name/value pairs through
 * NetUtilities.InvokeIfNecessary to the array-based SetTBar and defers a preset save. The
 * array-based SetTBar matches each key against the stored names and writes positions to
 * OutSimInpData between SwitcherOutXmlMsg.BeginChanges and FinishChanges. InitializeShortCuts must
 * run first, because the array-based SetTBar only recognises the names it stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Shortcuts;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces.Constants;
using Framework.UI.Localization;
using Components.UI.Services;
using Framework.UI;
using Components.UI.VideoControls.Interfaces;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using System.Threading.Tasks.Sources;

namespace Components.UI.Switcher
{
    /// <summary>
    /// View model to handle SwitcherPane business logic
    /// </summary>
    public sealed partial class SwitcherViewModel : ViewModelBase, ISwitcherViewModel, IPreviewModeSupport, IShortcutProvider, ISwitcherPane 
    {
        /// <summary>
        /// Registers every shortcut and state-change handler for this pane. Rows are appended to
        /// ListOfSwitcherRows, not replaced, so a second call adds a second set of rows to the
        /// list.
        /// </summary>
        public void InitializeShortCuts()
        {
            // Undo, redo and save are keyed on ShortcutPrefix, while most registrations further
            // down are keyed on SwitcherName.ToString().
            shortCuts.AttachToShortcut(ShortcutPrefix + "_undo", OnShortcutUndo);
            shortCuts.AttachToShortcut(ShortcutPrefix + "_redo", OnShortcutRedo);
            shortCuts.AttachToShortcut(ShortcutPrefix + "_save", OnShortcutSave);

            // The delegate and delegate_flags shortcuts both go to OnShortcutDelSelChanged. The
            // state change on "virtualinputs_delegate" has no prefix, so every pane instance
            // listens to that same name.
            shortCuts.AttachToShortcut(ShortcutPrefix + "_delegate", OnShortcutDelSelChanged);
            shortCuts.AttachToShortcut(ShortcutPrefix + "_delegate_flags", OnShortcutDelSelChanged);           
            shortCuts.AttachToStateChange(ShortcutPrefix + "_delegate", OnShortcutStateChanged);
            shortCuts.AttachToStateChange("virtualinputs_delegate", OnShortcutStateChanged);

            // These direction states have the same "_dskN_direction" shape as the name that the
            // array-based SetTBar reads through shortCuts.GetState(key + "_direction").
            shortCuts.AttachToStateChange(ShortcutPrefix + "_dsk1_direction", OnDskDirectionStateChanged);
            shortCuts.AttachToStateChange(ShortcutPrefix + "_dsk2_direction", OnDskDirectionStateChanged);
            shortCuts.AttachToStateChange(ShortcutPrefix + "_dsk3_direction", OnDskDirectionStateChanged);
            shortCuts.AttachToStateChange(ShortcutPrefix + "_dsk4_direction", OnDskDirectionStateChanged);

            // The strip names are fixed and carry no pane prefix, so each pane attaches
            // OnGeminiStripDelegateStateChanged to the same four "stripN_delegate" states.
            string[] stripNames = new[] { "strip1", "strip2", "strip3", "strip4" };
            foreach (string sname in stripNames)
            {
                shortCuts.AttachToStateChange(sname + "_delegate", OnGeminiStripDelegateStateChanged);
            }          
            // These stored names are the only keys the array-based SetTBar recognises. The main
            // pane uses "main" and other panes use the lowercased SwitcherName, so the main pane's
            // DSK1 key is "main_dsk1".
            TheSwitcherPaneData.BKGD_DSK_ShortCutName = (IsMain == true ? "main" : SwitcherName.ToString().ToLower()) + "_background";
            TheSwitcherPaneData.DSK1_DSK_ShortCutName = (IsMain == true ? "main" : SwitcherName.ToString().ToLower()) + "_dsk1";
            TheSwitcherPaneData.DSK2_DSK_ShortCutName = (IsMain == true ? "main" : SwitcherName.ToString().ToLower()) + "_dsk2";
            TheSwitcherPaneData.DSK3_DSK_ShortCutName = (IsMain == true ? "main" : SwitcherName.ToString().ToLower()) + "_dsk3";
            TheSwitcherPaneData.DSK4_DSK_ShortCutName = (IsMain == true ? "main" : SwitcherName.ToString().ToLower()) + "_dsk4";
            TheSwitcherPaneData.FTB_DSK_ShortCutName = (IsMain == true ? "main" : SwitcherName.ToString().ToLower()) + "_ftb";

            // Row A gets RowIndex 0. Its input names use SwitcherName.ToString() without
            // lowercasing, which is not the form used for the T-bar names above.
            TheSwitcherPaneData.SwitcherRowA = new SwitcherRow { RowNamedInput = TheSwitcherPaneData.SwitcherName.ToString() + "_a_row_named_input", RowInput = TheSwitcherPaneData.SwitcherName.ToString() + "_a_row", RowIndex = 0 };
            ListOfSwitcherRows.Add(TheSwitcherPaneData.SwitcherRowA);
            shortCuts.AttachToShortcut(ShortcutPrefix + "_a_select_color_group", (o, e) => { });

            TheSwitcherPaneData.SwitcherRowB = new SwitcherRow { RowNamedInput = TheSwitcherPaneData.SwitcherName.ToString() + "_b_row_named_input", RowInput = TheSwitcherPaneData.SwitcherName.ToString() + "_b_row", RowIndex = 1 };
            ListOfSwitcherRows.Add(TheSwitcherPaneData.SwitcherRowB);
            shortCuts.AttachToShortcut(ShortcutPrefix + "_b_select_color_group", (o, e) => { });

            // Only non-main panes get rows C and D (RowIndex 2 and 3), so this method adds two
            // rows for the main pane and four for any other pane.
            if (IsMain == false)
            {
                TheSwitcherPaneData.SwitcherRowC = new SwitcherRow { RowNamedInput = TheSwitcherPaneData.SwitcherName.ToString() + "_c_row_named_input", RowInput = TheSwitcherPaneData.SwitcherName.ToString() + "_c_row", RowIndex = 2 };
                ListOfSwitcherRows.Add(TheSwitcherPaneData.SwitcherRowC);
                shortCuts.AttachToShortcut(ShortcutPrefix + "_c_select_color_group", (o, e) => { });

                TheSwitcherPaneData.SwitcherRowD = new SwitcherRow { RowNamedInput = TheSwitcherPaneData.SwitcherName.ToString() + "_d_row_named_input", RowInput = TheSwitcherPaneData.SwitcherName.ToString() + "_d_row", RowIndex = 3 };
                ListOfSwitcherRows.Add(TheSwitcherPaneData.SwitcherRowD);
                shortCuts.AttachToShortcut(ShortcutPrefix + "_d_select_color_group", (o, e) => { });
            }
       
           // Setup all the Row/Button Shortcuts and the rest
            SetupSwtBtnShrtCt2SrcNameMappings();

            // Each row has two names, the named input and the plain row input, and both go to
            // OnShortcutButtonTriggerChanged. Null entries in the list are passed over.
            ListOfSwitcherRows.ForEach(switcherRow =>
            {
                if (switcherRow != null)
                {
                    shortCuts.AttachToShortcut(switcherRow.RowNamedInput, OnShortcutButtonTriggerChanged); // Not in Gemini
                    shortCuts.AttachToShortcut(switcherRow.RowInput, OnShortcutButtonTriggerChanged);      // Not in Gemini
                }
            });

            // Value, position reset and go-to-top/bottom shortcuts all share
            // OnShortcutTBarValueChanged, so that handler has to tell them apart by the shortcut
            // that fired.
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_background_value", OnShortcutTBarValueChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_background_tbar_pos_reset", OnShortcutTBarValueChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_dsk1_value", OnShortcutTBarValueChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_dsk2_value", OnShortcutTBarValueChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_dsk3_value", OnShortcutTBarValueChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_dsk4_value", OnShortcutTBarValueChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_ftb_value", OnShortcutTBarValueChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_goto_top", OnShortcutTBarValueChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_dsk1_goto_top", OnShortcutTBarValueChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_dsk2_goto_top", OnShortcutTBarValueChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_dsk3_goto_top", OnShortcutTBarValueChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_dsk4_goto_top", OnShortcutTBarValueChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_ftb_goto_top", OnShortcutTBarValueChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_dsk1_goto_bottom", OnShortcutTBarValueChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_dsk2_goto_bottom", OnShortcutTBarValueChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_dsk3_goto_bottom", OnShortcutTBarValueChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_dsk4_goto_bottom", OnShortcutTBarValueChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_ftb_goto_bottom", OnShortcutTBarValueChanged);
            // T-bar speed shortcuts are registered for background and DSK1-4 and all route to
            // OnShortcutSetTBarSpeedChanged.
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_background_tbar_speed", OnShortcutSetTBarSpeedChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_dsk1_tbar_speed", OnShortcutSetTBarSpeedChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_dsk2_tbar_speed", OnShortcutSetTBarSpeedChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_dsk3_tbar_speed", OnShortcutSetTBarSpeedChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_dsk4_tbar_speed", OnShortcutSetTBarSpeedChanged);


            // Row button shortcuts are attached for all four letters whatever the value of IsMain,
            // even though rows C and D are only created for non-main panes.
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_a_row_button", OnShortcutRowButton); 
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_b_row_button", OnShortcutRowButton); 
                                                                                                                           
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_c_row_button", OnShortcutRowButton);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_d_row_button", OnShortcutRowButton);

            // The five FTB shortcut names come from TheSwitcherPaneData properties rather than
            // being built here, and all five share OnShortcutFTBChanged.
            shortCuts.AttachToShortcut(TheSwitcherPaneData.FTBAuto, OnShortcutFTBChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.FTBAutoDirectional, OnShortcutFTBChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.FTBTake, OnShortcutFTBChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.FTBTakeDirectional, OnShortcutFTBChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.FTBAutoReverse, OnShortcutFTBChanged);

            // The main pane listens for the unprefixed compact-row shortcut. Other panes route
            // LIVESET_ZOOM_DURATION to the FTB handler instead.
            if (IsMain == true)
            {
                shortCuts.AttachToShortcut("compact_row_named_input", OnShortcutCompactRow);
            }
            else
            {
                shortCuts.AttachToShortcut(TheSwitcherPaneData.LIVESET_ZOOM_DURATION, OnShortcutFTBChanged);
            }

            // Load and cut both go to OnShortCutLoadCompBin, so that handler has to distinguish
            // the two shortcut names itself.
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_load_compbin", OnShortCutLoadCompBin);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_cut_compbin", OnShortCutLoadCompBin);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_save_compbin", OnShortCutSaveToCompBin);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_delete_compbin", OnShortCutDeleteCompBin);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_rename_compbin", OnShortCutRenameCompBin);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_open_compbin", OnShortCutOpenCompBin);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_close_compbin", OnShortCutCloseCompBin);

            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_comp_speed", OnShortcutCompSpeed);
            // The pre-visualisation shortcut names come from the CopyToPreViz and LoadFromPreViz
            // members, not from the pane name.
            shortCuts.AttachToShortcut(CopyToPreViz, OnShortCutCopyToPreViz);
            shortCuts.AttachToShortcut(LoadFromPreViz, OnShortCutLoadFromPreViz);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_delegate_overlays", OnShortcutDelOverlaysChanged);
            shortCuts.AttachToShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_reset_to_defaults", OnResetToDefaultChanged);
        }
        /// <summary>
        /// Returns the column index for the current row A source.
        /// </summary>
        public int RowASelection()
        {
            int selectionIndex = _columnList.GetColumnByName("Black").ColumnIndex;
            // The returned index is that of the column whose internal switcher module id equals
            // OutSimInpData.SourceASource.
            selectionIndex = _columnList.GetColumnByInternalSwitcherModuleId(TheSwitcherPaneData.OutSimInpData.SourceASource).ColumnIndex;
            return selectionIndex;

        }
        /// <summary>
        /// Same lookup as RowASelection, but using SourceBSource for row B.
        /// </summary>
        public int RowBSelection()
        {
            int selectionIndex = _columnList.GetColumnByName("Black").ColumnIndex;
            selectionIndex = _columnList.GetColumnByInternalSwitcherModuleId(TheSwitcherPaneData.OutSimInpData.SourceBSource).ColumnIndex;
            return selectionIndex;

        }


        /// <summary>
        /// Data needed by this model and the view
        /// </summary>
        public SwitcherPaneData TheSwitcherPaneData
        {
            get
            {
                return _switcherPaneData;
            }
            // The setter raises NotifyPropertyChanged with the property name every time it is
            // assigned, without comparing the old and new values.
            set
            {
                _switcherPaneData = value;
                NotifyPropertyChanged("TheSwitcherPaneData");
            }
        }
        // TBar can be grabbed directly without Eraser Generator.
        public void SetTBar(List<string> optionsToTake, params KeyValuePair<string, double>[] plist)
        {
            // While the static Switcher.bFinishedLoading flag is false, the request is dropped
            // rather than queued. No T-bar value is applied and DeferSaveToPreset is not called.
            if (Components.UI.Switcher.Switcher.bFinishedLoading == false)
            {
                return;
            }

            // The count is taken before filtering. A different count afterwards is what tells the
            // method that plist has to be narrowed down to the remaining options.
            int beginingCount = optionsToTake.Count();

            // ross mode vertical take off now handled here
            // If any of the takes are for background check if in subtractive mode and remove from tbar list
            if (optionsToTake.Any(opt => opt.Contains("background")))
            {
                // This filtering only happens when at least one option name contains the substring
                // "background" and OutSimInpData reports IsInRossMode.
                if (TheSwitcherPaneData.OutSimInpData.IsInRossMode)
                {
                    // m_RossModeAlreadyStarted makes the delegate preparation and
                    // SetRossModeForTakingOFF run once per take-off rather than on every T-bar
                    // update. The flag is cleared in the else branch the next time a background
                    // take arrives outside that mode.
                    if (m_RossModeAlreadyStarted == false)
                    {
                        m_RossModeAlreadyStarted = true;
                        TheSwitcherPaneData.OutSimInpData.PrepareDelegatesInRegularModeAndRossMode(false);
                        TheSwitcherPaneData.OutSimInpData.SetRossModeForTakingOFF();
                    }
                    List<string> DidNotMakeTheCut = new List<string>();
                    // Skip(1) leaves the first option out of the check, so only later entries can
                    // be marked for removal. For ["main_background","main_dsk1"], only "main_dsk1"
                    // is tested.
                    foreach (string optionStr in optionsToTake.Skip(1))
                    {
                        if (TheSwitcherPaneData.OutSimInpData.ShouldDskInRossModeAndInTransitionWithBackgroundBeRemoved(optionStr) == true)
                        {
                            DidNotMakeTheCut.Add(optionStr);
                        }
                    }
                    // Names are collected first and removed afterwards, so optionsToTake is not
                    // changed while it is being enumerated. RemoveAll works on the caller's list
                    // and drops every entry equal to a collected name.
                    optionsToTake.RemoveAll(del => (DidNotMakeTheCut.Contains(del)));
                }
                else
                {
                    if (m_RossModeAlreadyStarted == true)
                    {
                        m_RossModeAlreadyStarted = false;
                    }
                }
            }
            // When options were removed, only pairs whose key exactly equals a remaining option
            // are passed on. For options ["main_background","main_dsk1","main_dsk2"] with
            // "main_dsk2" removed, the count drops from 3 to 2 and only the background and dsk1
            // pairs go on. When nothing was removed, plist is passed on whole, including any keys
            // not in optionsToTake.
            if (optionsToTake.Count != beginingCount)
            {
                List<KeyValuePair<string, double>> tbarList = new List<KeyValuePair<string, double>>();
                foreach (KeyValuePair<string, double> tbar in plist)
                {
                    if (optionsToTake.Any(del => del.Equals(tbar.Key)))
                    {
                        tbarList.Add(tbar);
                    }
                }
                NetUtilities.InvokeIfNecessary(() => { SetTBar(tbarList.ToArray()); });
            }
            else
            {
                NetUtilities.InvokeIfNecessary(() => { SetTBar(plist); }); 
            }
          

            // The preset save is deferred on both branches, but only after the loading check at
            // the top has passed.
            DeferSaveToPreset();
        }
        /// <summary>
        /// Handle GPIO or Tbar/mix start
        /// </summary>
        public void SetTBar(KeyValuePair<string, double>[] plist)
        {
            // With no outgoing data the method returns before BeginChanges, so no change bracket
            // is left open.
            if (TheSwitcherPaneData.OutSimInpData == null)
            {
                return;
            }
            // All writes for this batch fall between BeginChanges and FinishChanges. The continue
            // statements below stay inside the loop, so FinishChanges is still reached when a pair
            // is skipped.
            SwitcherOutXmlMsg.BeginChanges();

            // These values are copied before the loop, so if ConfigureUpdateWithTransition changes
            // them while the background pair is handled, the DSK pairs in the same call still see
            // the earlier values. A DSK is only driven directly when its copied value is 0.
            int dsk1TBarUpdateWithTransition = TheSwitcherPaneData.OutSimInpData.DSK1TBarUpdateWithTransition;
            int dsk2TBarUpdateWithTransition = TheSwitcherPaneData.OutSimInpData.DSK2TBarUpdateWithTransition;
            int dsk3TBarUpdateWithTransition = TheSwitcherPaneData.OutSimInpData.DSK3TBarUpdateWithTransition;
            int dsk4TBarUpdateWithTransition = TheSwitcherPaneData.OutSimInpData.DSK4TBarUpdateWithTransition;
            // Only the background pair can set this flag, and the DSK pairs read it. It therefore
            // only affects DSK pairs that come after the background pair in plist.
            bool bkgdFinishedSnappingAtTop = false;
            foreach (KeyValuePair<string, double> PList in plist)
            {
                // Keys are compared with an exact, case-sensitive Equals against the stored names.
                // A key that matches none of them is ignored.
                if (PList.Key.Equals(TheSwitcherPaneData.BKGD_DSK_ShortCutName))
                {
                    // In LiveSet mode the value goes to the first LiveSet entry's
                    // TransitionPosition. First() throws if LiveSet is empty.
                    if (SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
                    {
                        TheSwitcherPaneData.LiveSet.First().TransitionPosition = PList.Value;
                    }
                    else
                    {
                        // The value is compared with the incoming state (IncSimInpData) but
                        // written to the outgoing state (OutSimInpData). An equal value skips the
                        // writes and the snap check. Speed, barrier and smoothing are reset to
                        // 0.0, "-1.0" and "0" alongside the position.
                        if (TheSwitcherPaneData.IncSimInpData.BKGDTBarPositionDbl != PList.Value)
                        {
                            TheSwitcherPaneData.OutSimInpData.BKGDTBarPositionDbl = PList.Value;
                            TheSwitcherPaneData.OutSimInpData.BKGDTBarSpeedDbl = 0.0;
                            TheSwitcherPaneData.OutSimInpData.BKGDTBarBarrierStr = "-1.0";
                            TheSwitcherPaneData.OutSimInpData.BKGDTBarSmoothStr = "0";

                            // The snap-back case needs all four conditions: Dsk pane mode, a value
                            // of exactly 1.0, CheckIfBKGDTBarAtBottom returning true, and
                            // Versioning.TransitionWithBGKD being set.
                            if ((SwitcherPaneMode == SwitcherConfigurationMode.Dsk) && (PList.Value == 1.0) && (CheckIfBKGDTBarAtBottom(PList.Value) == true) && (Versioning.TransitionWithBGKD == true))
                            {                               
                                bkgdFinishedSnappingAtTop = true;
                                TheSwitcherPaneData.OutSimInpData.ConfigureUpdateWithTransition(eUpstreamModeOriginatingFrom.BGKDSnappedBackToTop);
                            }
                        }
                    }
                    // CheckIfCSManHandlingTBar runs for the background pair in every mode, even
                    // when the position was left unchanged.
                    CheckIfCSManHandlingTBar(PList.Value);
                }
                else if (PList.Key.Equals(TheSwitcherPaneData.DSK1_DSK_ShortCutName))
                {
                    // DSK1 is skipped entirely, including CheckIfCSManHandlingTBar, unless the
                    // copied update-with-transition value is 0.
                    if (dsk1TBarUpdateWithTransition == 0)
                    {
                        int dsk1ReverseInt = Convert.ToInt32(shortCuts.GetState(PList.Key + "_direction") ?? 0);
                        double ClampedValue = PList.Value;
                        double prevPosition = TheSwitcherPaneData.OutSimInpData.DSK1TBarPosition;
                        bool cond = TheSwitcherPaneData.OutSimInpData.ShouldDskInRossModeAndNOTInTransitionWithBackgroundTBarValuesBeReversed(PList.Key);
                        if ((cond == true) || ((bkgdFinishedSnappingAtTop == true) && (TheSwitcherPaneData.OutSimInpData.IsDsk1CompositeTransitionEnabled == true))) 
                        {
                            // N.B. This is how I got it to work.  Do not question my logic. if srcButton is clicked while tbar is being dragged tbar doesn't have a channel to relay that message. So tbar is going off last value from backup
                            // but Frontui is showing tbar in teh correct place. So clamp position to what is shown in FrontUI but only in ROSS mode. 
                            if (ClampedValue > prevPosition) 
                            {
                                // A rising value is mirrored. With prev 0.6 and input 0.7, the
                                // mirror 0.3 is below 0.6 and becomes the position. With prev 0.3
                                // and input 0.65, the mirror 0.35 is at least 0.3, so the pair is
                                // skipped. A falling value such as 0.3 is used as it is.
                                double ReverseValue = 1.0 - ClampedValue;
                                if (ReverseValue >= prevPosition)
                                {
                                    // The continue skips the position writes and
                                    // CheckIfCSManHandlingTBar for this pair only. Later pairs are
                                    // still processed.
                                    continue; // skip this iteration
                                }
                                ClampedValue = ReverseValue;
                                // This uses exact floating-point equality, so GrabTbar is reached
                                // only when the input is exactly 1.0 and the previous position is
                                // above 0. With prev 0 the mirror 0 is not below 0, so the pair is
                                // skipped and nothing is grabbed.
                                if (ReverseValue == 0) // Node == 1. Grab Tbar!
                                {
                                    List<string> names = new List<string>();
                                    names.Add("dsk1");
                                    GrabTbar(names);
                                }                               
                            }
                        }
                        // The position is written together with zero speed, a -1.0 barrier and
                        // zero smoothing, and the animation slot for index 1 gets smoothness -1.0
                        // and speed 1000.0.
                        TheSwitcherPaneData.OutSimInpData.DSK1TBarPosition = ClampedValue;                                                      
                        TheSwitcherPaneData.OutSimInpData.DSK1TBarSpeed = 0.0;
                        TheSwitcherPaneData.OutSimInpData.DSK1TBarBarrier = -1.0;
                        TheSwitcherPaneData.OutSimInpData.DSK1TBarSmooth = 0.0;
                        TheSwitcherPaneData.OutSimInpData.SetDSKAnimPosSmoothnessByIndex(1, -1.0);
                        TheSwitcherPaneData.OutSimInpData.SetDSKAnimPosSpeedByIndex(1, 1000.0);
                        // CheckIfCSManHandlingTBar receives the raw input value, not the mirrored
                        // ClampedValue.
                        CheckIfCSManHandlingTBar(PList.Value);
                    }
                }
                else if (PList.Key.Equals(TheSwitcherPaneData.DSK2_DSK_ShortCutName))
                {
                    // Same gating, mirroring and skip rules as DSK1, applied to the DSK2 position
                    // and animation index 2.
                    if (dsk2TBarUpdateWithTransition == 0)
                    {
                        int dsk2ReverseInt = Convert.ToInt32(shortCuts.GetState(PList.Key + "_direction") ?? 0);
                        double pos = PList.Value;
                        double prevPosition = TheSwitcherPaneData.OutSimInpData.DSK2TBarPosition;
                        bool cond = TheSwitcherPaneData.OutSimInpData.ShouldDskInRossModeAndNOTInTransitionWithBackgroundTBarValuesBeReversed(PList.Key);
                        if ((cond == true) || ((bkgdFinishedSnappingAtTop == true) && (TheSwitcherPaneData.OutSimInpData.IsDsk2CompositeTransitionEnabled == true)))
                        {
                            if (pos > prevPosition)
                            {
                                double ReverseValue = 1.0 - pos;
                                if (ReverseValue >= prevPosition)
                                {
                                    continue; // skip this iteration
                                }
                                pos = ReverseValue;
                                if (ReverseValue == 0) // Node == 1. Grab Tbar!
                                {
                                    List<string> names = new List<string>();
                                    names.Add("dsk2");
                                    GrabTbar(names);
                                }
                            }
                        }
                        TheSwitcherPaneData.OutSimInpData.DSK2TBarPosition = pos;
                      
                        TheSwitcherPaneData.OutSimInpData.DSK2TBarSpeed = 0.0;
                        TheSwitcherPaneData.OutSimInpData.DSK2TBarBarrier = -1.0;
                        TheSwitcherPaneData.OutSimInpData.DSK2TBarSmooth = 0.0;
                        TheSwitcherPaneData.OutSimInpData.SetDSKAnimPosSmoothnessByIndex(2, -1.0);
                        TheSwitcherPaneData.OutSimInpData.SetDSKAnimPosSpeedByIndex(2, 1000.0);
                        CheckIfCSManHandlingTBar(PList.Value);
                    }
                }
                else if (PList.Key.Equals(TheSwitcherPaneData.DSK3_DSK_ShortCutName))
                {
                    // Same gating, mirroring and skip rules as DSK1, applied to the DSK3 position
                    // and animation index 3.
                    if (dsk3TBarUpdateWithTransition == 0)
                    {
                        int dsk3ReverseInt = Convert.ToInt32(shortCuts.GetState(PList.Key + "_direction") ?? 0);
                        double pos = PList.Value;
                        double prevPosition = TheSwitcherPaneData.OutSimInpData.DSK3TBarPosition;
                        bool cond = TheSwitcherPaneData.OutSimInpData.ShouldDskInRossModeAndNOTInTransitionWithBackgroundTBarValuesBeReversed(PList.Key);
                        if ((cond == true) || ((bkgdFinishedSnappingAtTop == true) && (TheSwitcherPaneData.OutSimInpData.IsDsk3CompositeTransitionEnabled == true)))
                        {
                            if (pos > prevPosition)
                            {
                                double ReverseValue = 1.0 - pos;
                                if (ReverseValue >= prevPosition)
                                {
                                    continue; // skip this iteration
                                }
                                pos = ReverseValue;
                                if (ReverseValue == 0) // Node == 1. Grab Tbar!
                                {
                                    List<string> names = new List<string>();
                                    names.Add("dsk3");
                                    GrabTbar(names);
                                }
                            }
                        }
                        TheSwitcherPaneData.OutSimInpData.DSK3TBarPosition = pos;
                        TheSwitcherPaneData.OutSimInpData.DSK3TBarSpeed = 0.0;
                        TheSwitcherPaneData.OutSimInpData.DSK3TBarBarrier = -1.0;
                        TheSwitcherPaneData.OutSimInpData.DSK3TBarSmooth = 0.0;
                        TheSwitcherPaneData.OutSimInpData.SetDSKAnimPosSmoothnessByIndex(3, -1.0);
                        TheSwitcherPaneData.OutSimInpData.SetDSKAnimPosSpeedByIndex(3, 1000.0);
                        CheckIfCSManHandlingTBar(PList.Value);
                    }
                }
                else if (PList.Key.Equals(TheSwitcherPaneData.DSK4_DSK_ShortCutName))
                {
                    // Same gating, mirroring and skip rules as DSK1, applied to the DSK4 position
                    // and animation index 4.
                    if (dsk4TBarUpdateWithTransition == 0)
                    {
                        int dsk4ReverseInt = Convert.ToInt32(shortCuts.GetState(PList.Key + "_direction") ?? 0);
                        double pos = PList.Value;
                        double prevPosition = TheSwitcherPaneData.OutSimInpData.DSK4TBarPosition;
                        bool cond = TheSwitcherPaneData.OutSimInpData.ShouldDskInRossModeAndNOTInTransitionWithBackgroundTBarValuesBeReversed(PList.Key);
                        if ((cond == true) || ((bkgdFinishedSnappingAtTop == true) && (TheSwitcherPaneData.OutSimInpData.IsDsk4CompositeTransitionEnabled == true)))
                        {
                            if (pos > prevPosition)
                            {
                                double ReverseValue = 1.0 - pos;
                                if (ReverseValue >= prevPosition)
                                {
                                    continue; // skip this iteration
                                }
                                pos = ReverseValue;
                                if (ReverseValue == 0) // Node == 1. Grab Tbar!
                                {
                                    List<string> names = new List<string>();
                                    names.Add("dsk4");
                                    GrabTbar(names);
                                }
                            }
                        }
                        TheSwitcherPaneData.OutSimInpData.DSK4TBarPosition = pos;
                        TheSwitcherPaneData.OutSimInpData.DSK4TBarSpeed = 0.0;
                        TheSwitcherPaneData.OutSimInpData.DSK4TBarBarrier = -1.0;
                        TheSwitcherPaneData.OutSimInpData.DSK4TBarSmooth = 0.0;
                        TheSwitcherPaneData.OutSimInpData.SetDSKAnimPosSmoothnessByIndex(4, -1.0);
                        TheSwitcherPaneData.OutSimInpData.SetDSKAnimPosSpeedByIndex(4, 1000.0);
                        CheckIfCSManHandlingTBar(PList.Value);
                    }                    
                }               
                else if (PList.Key.Equals(TheSwitcherPaneData.FTB_DSK_ShortCutName))
                {
                    // FTB has no update-with-transition gate and no mirroring. Its position is
                    // written as received, with speed set to 0.0.
                    Action o = new Action(() =>
                    {
                        TheSwitcherPaneData.OutSimInpData.FTBTBarPosition = PList.Value;
                        TheSwitcherPaneData.OutSimInpData.FTBTBarSpeed = 0.0;
                        return;
                    });
                    o();
                    CheckIfCSManHandlingTBar(PList.Value);
                }
            }
            // Closes the change bracket opened by BeginChanges, after every pair in plist has been
            // handled or skipped.
            SwitcherOutXmlMsg.FinishChanges();
        }
    }
}
