/*
 * Reacts to shortcut and feedback events for one switcher pane: delegate selections, T-bar speeds,
 * DSK directions, row button presses and overlay delegation. Delegate choices arrive either as a
 * bit mask (OnShortcutDelSelChanged) or as a pipe-separated string of layer names, and both reach
 * ProcessDelegateSelection. That method stores the list, hands it to the outgoing and incoming
 * simulated-input data and relights the T-bars through SetTBarLighting. Row shortcuts name a
 * column by position or by name, and SwitcherButtonShortCutHandler resolves either form to a
 * Column through SwitcherBtnShrtCt2SrcNameMapping, so SetupSwtBtnShrtCt2SrcNameMappings has to
 * fill that mapping before row shortcuts can take effect. Throughout, the DSKs collection holds
 * the background layer at index 0 and dsk1 to dsk4 at indexes 1 to 4.
 */
using Components.UI.CG;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.LiveSetControls;
using Components.UI.Macros;
using Components.UI.Services;
using Components.UI.Services.Interfaces;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Shortcuts;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Models;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Interfaces;
using Components.UI.VideoControls.Models;
using Framework.UI;
using FrameWork.Win32Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Markup;
using System.Xml.Linq;
using System.Xml.Schema;
using Application = System.Windows.Application;

namespace Components.UI.Switcher
{
    // Holds all the switch pane specific data
    // Workflow:
    // Switcher views control the following ViewModels
    //    * Each might have one or more Menus
    //    * Each might have one or more ColumnButtonLists
    //    * Each has one SwitcherPaneData Holding all of its state
    public sealed partial class SwitcherViewModel : ViewModelBase, ISwitcherViewModel, IPreviewModeSupport, IShortcutProvider, ISwitcherPane, INotifyPropertyChanged, IDisposable
    {
        #region ShortcutEvents

        private void OnShortcutStateChanged(object sender, FeedbackEventArgs e)
        {
            // Feedback can arrive off the UI thread, so the work is queued on the WPF dispatcher
            // with BeginInvoke; it runs later and asynchronously, and the name and value are
            // passed in as arguments when it is queued.
            Application.Current.Dispatcher.BeginInvoke(new Action<string, object>((ShortcutName, Value) =>
            {
                if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(ShortcutName) && Value != null)
                {
                    // The pane's own "<SwitcherName>_delegate" state carries the pipe-separated
                    // list of delegated layers, so both the indexed selection and the T-bar lights
                    // follow it directly.
                    if (ShortcutName.Equals(SwitcherName.ToString() + "_delegate"))
                    {
                        SetIndexedSelectedDelegates((string)e.Value);
                        SetTBarLighting((string)e.Value);
                    }
                    else if (!ShortcutName.Equals(SwitcherName.ToString() + "_delegate_flags") && ShortcutName.Equals("virtualinputs_delegate") && e.Value is string)
                    {
                        // Accepts a value equal to this switcher's name or one whose first pipe
                        // segment is the name, e.g. "X" or "X|something" for switcher X; any other
                        // switcher's value is ignored here.
                        if (((string)e.Value).Equals(SwitcherName.ToString()) || (((string)e.Value).Contains('|') && ((string)e.Value).Split('|')[0].Equals(SwitcherName.ToString())))
                        {
                            // The virtual-input change carries no delegate list, so the last
                            // stored delegate state of this switcher is read back and used to
                            // relight the T-bar that now follows this pane.
                            var st = shortCuts.GetState(SwitcherName.ToString() + "_delegate");

                            if (st != null && st is string && ControlsHelper.IsNOTNullOrEmptyOrEmptySpace((string)st))
                            {
                                string s = (string)st;
                                SetTBarLighting(s);
                            }
                        }
                    }
                }

            }), e.ShortcutName, e.Value);
        }

        /// <summary>
        /// Picks one T-bar position from the delegate string and pushes it to every physical T-bar
        /// that currently follows this switcher. A null string returns early, while an empty string
        /// still lights the T-bars with position 0. Background wins over any DSK: for
        /// "X_background|X_dsk1" the background position is used.
        /// </summary>
        private void SetTBarLighting(string Delegate)
        {
            string s = Delegate;
            if (s == null)
                return;

            bool isDsk = s.Contains("dsk");
            bool isBackground = s.Contains("background");
            double TBarPosition = 0;

            if (isBackground)
            {
                if (CheckAllTBarValues(TheSwitcherPaneData.iBkgdIndex))
                {
                    TBarPosition = TheSwitcherPaneData.IncSimInpData.BKGDTBarPositionDbl ?? 0;
                }
            }
            else if (isDsk)
            {
                // Only the first matching layer counts, tested in order dsk1 to dsk4, so
                // "X_dsk2|X_dsk3" takes dsk2's position; the index passed to CheckAllTBarValues is
                // offset from iBkgdIndex in the same way as the DSK layer number.
                if (s.Contains("dsk1") && CheckAllTBarValues(TheSwitcherPaneData.iBkgdIndex + 1))
                {
                    TBarPosition = TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(1);
                }
                else if (s.Contains("dsk2") && CheckAllTBarValues(TheSwitcherPaneData.iBkgdIndex + 2))
                {
                    TBarPosition = TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(2);
                }
                else if (s.Contains("dsk3") && CheckAllTBarValues(TheSwitcherPaneData.iBkgdIndex + 3))
                {
                    TBarPosition = TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(3);
                }
                else if (s.Contains("dsk4") && CheckAllTBarValues(TheSwitcherPaneData.iBkgdIndex + 4))
                {
                    TBarPosition = TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(4);
                }
            }

            // The main pane always drives tbar1. Any other pane drives tbar2 only while the
            // virtual-input delegate's first segment names this switcher and the pane is connected
            // to a switcher view.
            if (IsMain)
            {
                SetTbarLighting("tbar1", s, TBarPosition, VirtualInputIndex);
            }
            else
            {
                var st = shortCuts.GetState("virtualinputs_delegate") as string;
                if (st != null)
                {
                    if (ControlsHelper.FastEquals(st.Split('|').FirstOrDefault(), SwitcherName.ToString()))
                    {
                        if (ConnectedToSwitcherView)
                            SetTbarLighting("tbar2", s, TBarPosition, VirtualInputIndex);
                    }
                }
            }

            // Each strip whose stored "<strip>_delegate" state has this switcher's name as its
            // first pipe segment is lit with the same position; strips following another switcher,
            // or with no string state, are skipped.
            string[] strips = { "strip1", "strip2", "strip3", "strip4" };
            foreach (var strip in strips)
            {
                var st = shortCuts.GetState(strip + "_delegate") as string;
                if (st != null)
                {
                    if (ControlsHelper.FastEquals(st.Split('|').FirstOrDefault(), SwitcherName.ToString()))
                    {
                        SetTbarLighting(strip, s, TBarPosition, VirtualInputIndex);
                    }
                }
            }
        }

        private bool CheckAllTBarValues(int index)
        {
            return true;
        }

        /// <summary>
        /// Sets the Outgoing flag on the DSK layers named in the shortcut when the feedback value
        /// is -1, and clears it for any other value. The checks are independent, so a name
        /// containing several layer tokens updates each of them. A layer whose index is past the
        /// end of DSKs is skipped, and e.Value has to be a boxed int or the cast throws.
        /// </summary>
        private void OnDskDirectionStateChanged(object sender, FeedbackEventArgs e)
        {
            if (TheSwitcherPaneData.DSKs != null && TheSwitcherPaneData.DSKs.Count > 0)
            {
                string state = e.ShortcutName;
                int v = (int)e.Value;

                if (state.Contains("dsk1") && TheSwitcherPaneData.DSKs.Count > 1)
                {
                    // Index 1 rather than 0 because slot 0 of DSKs is the background layer.
                    TheSwitcherPaneData.DSKs.ElementAt(1).Outgoing = v == -1;
                }
                if (state.Contains("dsk2") && TheSwitcherPaneData.DSKs.Count > 2)
                {
                    TheSwitcherPaneData.DSKs.ElementAt(2).Outgoing = v == -1;
                }
                if (state.Contains("dsk3") && TheSwitcherPaneData.DSKs.Count > 3)
                {
                    TheSwitcherPaneData.DSKs.ElementAt(3).Outgoing = v == -1;
                }
                if (state.Contains("dsk4") && TheSwitcherPaneData.DSKs.Count > 4)
                {
                    TheSwitcherPaneData.DSKs.ElementAt(4).Outgoing = v == -1;
                }
            }
        }

        /// <summary>
        /// A string value of "blank", as matched by FastEquals, is dropped. Every other value,
        /// including non-string ones such as an int column position, is processed.
        /// </summary>
        private void OnShortcutButtonTriggerChanged(object sender, ShortcutEventArgs e)
        {
            string args = e.Value as string;

            if (args == null || !ControlsHelper.FastEquals(args, "blank", true))
            {
                // The undo snapshot is queued before the button change is applied, so it records
                // the preset state as it was before the change.
                UndoRedoMainRowAHandler(e);
                SwitcherButtonShortCutHandler(e, IsMETabIndexChanging);
            }
        }

        /// <summary>
        /// Queues an undo save for the main pane's A row. The outer test admits both "main_a_row"
        /// and "main_a_row_named_input", but only the named-input form passes the inner test, and
        /// nothing is queued while a preset is being loaded or imported.
        /// </summary>
        private void UndoRedoMainRowAHandler(ShortcutEventArgs e)
        {
            Dictionary<XElement, XElement> MaMEPresetAndSimInpXML;

            if (Versioning.SwitcherUndo && IsMain && e.ShortcutName != null)
            {
                if (e.ShortcutName.Equals("main_a_row_named_input") || e.ShortcutName.Equals("main_a_row"))
                {
                    // Normal case - not loading a preset and not importing a preset
                    if (!TheSwitcherPaneData.IsLoadingPreset && !TheSwitcherPaneData.IsImportingPreset &&
                        e.ShortcutName.Equals("main_a_row_named_input") && Versioning.SwitcherUndo)
                    {
                        // The preset XML is captured now, on the calling path, while the queued
                        // action only copies it into the shared urss object and runs _saveAction
                        // later, when SwitcherUndoRedoSaveMessages is processed.
                        MaMEPresetAndSimInpXML = GetMaMEsCurrentPresetState();
                        Action t = () =>
                        {
                            UndoRedoSaveState _urss = new UndoRedoSaveState
                            {
                                URST = UndoRedoSaveState.UndoRedoSaveType.SaveA1,
                                SICT = SaveOriginatingFrom.MainSourceA,
                                PresetToSaveToUndoOrRedoStack = MaMEPresetAndSimInpXML
                            };
                            urss.URST = _urss.URST;
                            urss.SICT = _urss.SICT;
                            urss.PresetToSaveToUndoOrRedoStack = _urss.PresetToSaveToUndoOrRedoStack;
                            _saveAction.Invoke();
                        };
                        SwitcherUndoRedoSaveMessages.Add(t);
                    }
                }
            }
        }

        /// <summary>
        /// Maps both shortcut names of each of the first four rows, the positional RowInput and the
        /// RowNamedInput, to the same source name, source_a to source_d in row order. Rows that
        /// fail VerifyListOfSwitcherRows get no entry, and their shortcuts are later ignored by
        /// SwitcherButtonShortCutHandler.
        /// </summary>
        private void SetupSwtBtnShrtCt2SrcNameMappings()
        {
            if (VerifyListOfSwitcherRows(0))
            {
                SwitcherBtnShrtCt2SrcNameMapping.Add(ListOfSwitcherRows[0].RowInput, "source_a");
                SwitcherBtnShrtCt2SrcNameMapping.Add(ListOfSwitcherRows[0].RowNamedInput, "source_a");
            }

            if (VerifyListOfSwitcherRows(1))
            {
                SwitcherBtnShrtCt2SrcNameMapping.Add(ListOfSwitcherRows[1].RowInput, "source_b");
                SwitcherBtnShrtCt2SrcNameMapping.Add(ListOfSwitcherRows[1].RowNamedInput, "source_b");
            }

            if (VerifyListOfSwitcherRows(2))
            {
                SwitcherBtnShrtCt2SrcNameMapping.Add(ListOfSwitcherRows[2].RowInput, "source_c");
                SwitcherBtnShrtCt2SrcNameMapping.Add(ListOfSwitcherRows[2].RowNamedInput, "source_c");
            }

            if (VerifyListOfSwitcherRows(3))
            {
                SwitcherBtnShrtCt2SrcNameMapping.Add(ListOfSwitcherRows[3].RowInput, "source_d");
                SwitcherBtnShrtCt2SrcNameMapping.Add(ListOfSwitcherRows[3].RowNamedInput, "source_d");
            }
        }

        /// <summary>
        /// Converts a positional row-button press into a named-input trigger. The position indexes
        /// the flattened list of all column pages. For example, "..._button" with value 3 is
        /// re-triggered as "..._named_input" with the Id of the fourth column. Positions outside
        /// the list are dropped, and a value that is not a boxed int throws at the cast.
        /// </summary>
        private void OnShortcutRowButton(object sender, ShortcutEventArgs e)
        {
            var v = ColumnList.GetColumnList().GetFlattenSwitcherBtnColumnListPages();
            if (v != null && v.Count > 0)
            {
                int ColumnPosition = (int)e.Value;
                if (ColumnPosition >= 0 && ColumnPosition < v.Count)
                {
                    Column id = v.ElementAt(ColumnPosition);
                    if (id != null)
                    {
                        string ShortcutName = e.ShortcutName.Replace("button", "named_input");
                        shortCuts.TriggerShortcut(ShortcutName, new ShortcutEventArgs() { ShortcutName = ShortcutName, Value = id.Id });
                    }
                }
            }
        }

        /// <summary>
        /// Publishes the flattened-page position of a column under a shortcut name. A column that
        /// is not in the list is published as -1, because IndexOf returns -1.
        /// </summary>
        private void OnRowButtonSetState(string ShortCutName, Column Col)
        {
            if (Col != null)
            {
                var v = ColumnList.GetColumnList().GetFlattenSwitcherBtnColumnListPages();
                if (v != null && v.Count > 0)
                {
                    int ColumnPosition = v.IndexOf(Col);
                    shortCuts.SetState(ShortCutName, ColumnPosition);
                }
            }
        }

        /// <summary>
        /// Resolves a row shortcut to a source name and a Column and applies it. An int value must
        /// come with a RowInput name and is looked up by column position. A string value must come
        /// with a RowNamedInput name and is looked up by column name. It returns true only when
        /// both the source and the column were found, and false for a null event or any unmatched
        /// case.
        /// </summary>
        private bool? SwitcherButtonShortCutHandler(ShortcutEventArgs e, bool IgnoreSaving)
        {
            if (e == null)
                return false;

            bool? bGoAheadAndProcess = false;
            // The lookup and processing run on the UI thread through InvokeIfNecessary, and the
            // captured bGoAheadAndProcess flag carries the outcome back to the return statement.
            NetUtilities.InvokeIfNecessary((E) =>
            {
                if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(E.ShortcutName) && E.Value != null)
                {
                    string sourceName = string.Empty;
                    int ColumnPosition = -1;
                    string ColumnName = string.Empty;

                    Column c = null;
                    if (E.Value is int && SwitcherBtnShrtCt2SrcNameMapping.TryGetValue(E.ShortcutName, out sourceName) && (VerifyListOfSwitcherRows(0) && ListOfSwitcherRows[0].RowInput.Equals(E.ShortcutName)
                        || VerifyListOfSwitcherRows(1) && ListOfSwitcherRows[1].RowInput.Equals(E.ShortcutName)
                        || VerifyListOfSwitcherRows(2) && ListOfSwitcherRows[2].RowInput.Equals(E.ShortcutName)
                        || VerifyListOfSwitcherRows(3) && ListOfSwitcherRows[3].RowInput.Equals(E.ShortcutName)))
                    {
                        ColumnPosition = (int)E.Value;
                        c = _columnList.GetColumn(ColumnPosition);
                    }
                    else if (E.Value is string && SwitcherBtnShrtCt2SrcNameMapping.TryGetValue(E.ShortcutName, out sourceName) && (VerifyListOfSwitcherRows(0) && ListOfSwitcherRows[0].RowNamedInput.Equals(E.ShortcutName)
                        || VerifyListOfSwitcherRows(1) && ListOfSwitcherRows[1].RowNamedInput.Equals(E.ShortcutName)
                        || VerifyListOfSwitcherRows(2) && ListOfSwitcherRows[2].RowNamedInput.Equals(E.ShortcutName)
                        || VerifyListOfSwitcherRows(3) && ListOfSwitcherRows[3].RowNamedInput.Equals(E.ShortcutName)))
                    {
                        ColumnName = (string)E.Value;
                        c = _columnList.GetColumnByName(ColumnName);
                    }

                    // Both a mapped source name and a found column are required, so a column name
                    // that GetColumnByName cannot match does nothing.
                    if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(sourceName) && c != null)
                    {
                        bGoAheadAndProcess = true;

                        if (bGoAheadAndProcess != null && bGoAheadAndProcess.Value)
                        {
                            // The value type chooses the path: a positional selection goes to
                            // ProcessRowInputShrCutChanged and a named one to
                            // ProcessRowInputNamedShrCutChanged, both passing IgnoreSaving
                            // through.
                            if (E.Value is int)
                            {
                                ProcessRowInputShrCutChanged(E.ShortcutName, sourceName, c, IgnoreSaving);
                            }
                            else if (E.Value is string)
                            {
                                ProcessRowInputNamedShrCutChanged(E.ShortcutName, sourceName, c, IgnoreSaving);
                            }
                        }
                        else if (bGoAheadAndProcess != null && bGoAheadAndProcess.Value == false)
                        {
                            E.Handled = true;
                        }
                    }

                }
            }, e);
            return bGoAheadAndProcess;
        }

        /// <summary>
        /// Starts an auto transition at the requested speed on the layer named by the shortcut.
        /// "&lt;switcher&gt;_background_tbar_speed" selects DSKs[0], and "_dsk1" to "_dsk4" select
        /// DSKs[1] to DSKs[4]. The layer must exist and must not already be auto-transitioning.
        /// Values that are not doubles are ignored.
        /// </summary>
        private void OnShortcutSetTBarSpeedChanged(object sender, ShortcutEventArgs e)
        {
            var TBarSpeedd = 0.0;
            if (e.Value is double)
            {
                TBarSpeedd = (double)e.Value;
                DskModel dsk = null;
                if (e.ShortcutName.Equals(TheSwitcherPaneData.SwitcherName.ToString() + "_background_tbar_speed") &&
                    TheSwitcherPaneData.DSKs != null && TheSwitcherPaneData.DSKs.Count() > 0 &&
                    !TheSwitcherPaneData.IncSimInpData.GetIfDskAutoingByIndex(0))
                {
                    dsk = TheSwitcherPaneData.DSKs[0];
                }
                else if (e.ShortcutName.Equals(TheSwitcherPaneData.SwitcherName.ToString() + "_dsk1_tbar_speed") &&
                    TheSwitcherPaneData.DSKs != null && TheSwitcherPaneData.DSKs.Count() > 1
                    && !TheSwitcherPaneData.IncSimInpData.GetIfDskAutoingByIndex(1))
                {
                    dsk = TheSwitcherPaneData.DSKs[1];
                }
                else if (e.ShortcutName.Equals(TheSwitcherPaneData.SwitcherName.ToString() + "_dsk2_tbar_speed") &&
                    TheSwitcherPaneData.DSKs != null && TheSwitcherPaneData.DSKs.Count() > 2 &&
                    !TheSwitcherPaneData.IncSimInpData.GetIfDskAutoingByIndex(2))
                {
                    dsk = TheSwitcherPaneData.DSKs[2];
                }
                else if (e.ShortcutName.Equals(TheSwitcherPaneData.SwitcherName.ToString() + "_dsk3_tbar_speed") &&
                    TheSwitcherPaneData.DSKs != null && TheSwitcherPaneData.DSKs.Count() > 3 &&
                    !TheSwitcherPaneData.IncSimInpData.GetIfDskAutoingByIndex(3))
                {
                    dsk = TheSwitcherPaneData.DSKs[3];
                }
                else if (e.ShortcutName.Equals(TheSwitcherPaneData.SwitcherName.ToString() + "_dsk4_tbar_speed") &&
                    TheSwitcherPaneData.DSKs != null && TheSwitcherPaneData.DSKs.Count() > 4 &&
                    !TheSwitcherPaneData.IncSimInpData.GetIfDskAutoingByIndex(4))
                {
                    dsk = TheSwitcherPaneData.DSKs[4];
                }

                if (dsk != null)
                {
                    // A background layer runs BKGD_Auto only while the pane is in Dsk
                    // configuration mode, while a DSK layer runs DSK_Auto with its own source and
                    // layer index; any other transition type starts nothing.
                    if (dsk.TransitionType == eTransitionTypes.BKGD && SwitcherPaneMode == Interfaces.Constants.SwitcherConfigurationMode.Dsk)
                        BKGD_Auto(dsk.TransitionType, TheSwitcherPaneData.SwitcherName.ToString(), dsk.TBar.IsReverse, dsk.Transition.Reverse, TBarSpeedd,
                            null, null, false);
                    else if (dsk.TransitionType == eTransitionTypes.DSK)
                        DSK_Auto(dsk.TransitionType, dsk.LayerPrefix.ToString(), dsk.Transition.SourceIndex, dsk.TBar.IsReverse, TBarSpeedd, dsk.LayerIndex, null, false);

                    // The save is deferred whenever a layer was matched, even when neither auto
                    // branch ran.
                    DeferSaveToPreset();
                }
            }
        }

        /// <summary>
        /// Loops and checks to see if the RowOpt is valid or not
        /// </summary>
        internal bool VerifyColorGroupValid(XElement xeStartup)
        {
            // Valid means no row option carries a GroupColor attribute. A missing or empty rowopts
            // element counts as valid, and so does a set in which any rowopt lacks attributes,
            // because the scan then never runs. The scan covers every child of rowopts and stops
            // at the first GroupColor.
            bool bGroupColourValid = true;

            if (xeStartup != null && xeStartup.Element("rowopts") != null && xeStartup.Element("rowopts").HasElements)
            {
                if (xeStartup.Element("rowopts").Elements("rowopt").All(xe => xe.HasAttributes))
                {
                    foreach (var xi in xeStartup.Element("rowopts").Elements().Select((x, i) => new { Value = x, Index = i }))
                    {
                        if (ControlsHelper.IsXAttributeExist(xi.Value, "GroupColor"))
                        {
                            // Colours no longer reside in the main config
                            bGroupColourValid = false;
                            break;
                        }
                    }
                }
            }
            return bGroupColourValid;
        }

        /// <summary>
        /// Only "_delegate_flags" names rebuild the selection. A plain "_delegate" name, or any
        /// other name, still reaches the deferred save below unless a preset is loading.
        /// </summary>
        private void OnShortcutDelSelChanged(object sender, ShortcutEventArgs e)
        {
            if (e.ShortcutName.EndsWith("_delegate") == false)
            {
                if (e.ShortcutName.EndsWith("_delegate_flags"))
                {
                    // The shared StringBuilder is cleared before each rebuild, so no names carry
                    // over from the previous mask.
                    _sbBkgdDskDelegateFlag.Length = 0;

                    // Each set bit appends "<SwitcherName><flag name>", separated by "|". With
                    // switcher X and the _background and _dsk2 bits set, this builds
                    // "X_background|X_dsk2". A zero mask gives an empty string, which still
                    // relights the T-bars at position 0.
                    if (((int)BkgdDskDelegateFlag._background & (int)e.Value) != 0)
                    {
                        _sbBkgdDskDelegateFlag.Append(SwitcherName.ToString() + BkgdDskDelegateFlag._background.ToString());
                    }
                    if (((int)BkgdDskDelegateFlag._dsk1 & (int)e.Value) != 0)
                    {
                        _sbBkgdDskDelegateFlag.Append(string.IsNullOrEmpty(_sbBkgdDskDelegateFlag.ToString()) ? string.Empty : "|")
                                                .Append(SwitcherName.ToString() + BkgdDskDelegateFlag._dsk1.ToString());
                    }
                    if (((int)BkgdDskDelegateFlag._dsk2 & (int)e.Value) != 0)
                    {
                        _sbBkgdDskDelegateFlag.Append(string.IsNullOrEmpty(_sbBkgdDskDelegateFlag.ToString()) ? string.Empty : "|")
                                                .Append(SwitcherName.ToString() + BkgdDskDelegateFlag._dsk2.ToString());
                    }
                    if (((int)BkgdDskDelegateFlag._dsk3 & (int)e.Value) != 0)
                    {
                        _sbBkgdDskDelegateFlag.Append(string.IsNullOrEmpty(_sbBkgdDskDelegateFlag.ToString()) ? string.Empty : "|")
                                                .Append(SwitcherName.ToString() + BkgdDskDelegateFlag._dsk3.ToString());
                    }
                    if (((int)BkgdDskDelegateFlag._dsk4 & (int)e.Value) != 0)
                    {
                        _sbBkgdDskDelegateFlag.Append(string.IsNullOrEmpty(_sbBkgdDskDelegateFlag.ToString()) ? string.Empty : "|")
                                                .Append(SwitcherName.ToString() + BkgdDskDelegateFlag._dsk4.ToString());
                    }

                    // BeginChanges and FinishChanges bracket the selection so the outgoing XML
                    // message changes it causes are grouped between these two calls.
                    SwitcherOutXmlMsg.BeginChanges();
                    ProcessDelegateSelection(_sbBkgdDskDelegateFlag.ToString());
                    SwitcherOutXmlMsg.FinishChanges();
                }
            }
            if (!TheSwitcherPaneData.IsLoadingPreset)
            {
                DeferSaveToPreset();
            }
        }

        /// <summary>
        /// Clears the upstream activation of every DSK slot that exists. Index 0 is written without
        /// a count check, so DSKs must hold at least one entry.
        /// </summary>
        internal void ResetDSKsUpstreamActivated()
        {
            TheSwitcherPaneData.DSKs[0].UpstreamActivated = DskModel.UpstreamActivation.None;
            if (TheSwitcherPaneData.DSKs.Count > 1)
                TheSwitcherPaneData.DSKs[1].UpstreamActivated = DskModel.UpstreamActivation.None;
            if (TheSwitcherPaneData.DSKs.Count > 2)
                TheSwitcherPaneData.DSKs[2].UpstreamActivated = DskModel.UpstreamActivation.None;
            if (TheSwitcherPaneData.DSKs.Count > 3)
                TheSwitcherPaneData.DSKs[3].UpstreamActivated = DskModel.UpstreamActivation.None;
            if (TheSwitcherPaneData.DSKs.Count > 4)
                TheSwitcherPaneData.DSKs[4].UpstreamActivated = DskModel.UpstreamActivation.None;
        }

        /// <summary>
        /// Nothing happens unless TransitionWithBGKD is on, the outgoing per-layer mode list has
        /// entries, and the background T-bar is at 0 or has no value. The list is then read at
        /// indexes 1 to 4, so it needs at least five entries.
        /// </summary>
        private void OnShortcutDelOverlaysChanged(object sender, ShortcutEventArgs e)
        {
            if (!Versioning.TransitionWithBGKD || TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode == null || TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode.Count == 0
                || (TheSwitcherPaneData.OutSimInpData.BKGDTBarPositionDbl.HasValue && TheSwitcherPaneData.OutSimInpData.BKGDTBarPositionDbl.Value != 0.0))
                return;

            TheSwitcherPaneData.OutSimInpData.IsInRossMode = true;

            TheSwitcherPaneData.OutSimInpData.PrepareDelegatesInRegularModeAndRossMode(true);

            // Handle Overlay Transition Selections.
            StringBuilder sb = new StringBuilder();
            // Builds a pipe-separated list of layer shortcut names to delegate. Background and
            // dsk1 alone give "B|D1|", with a trailing separator, since only the dsk4 name is
            // appended without one.
            if (TheSwitcherPaneData.OutSimInpData.BkgdDelegated)
            {
                sb.Append(TheSwitcherPaneData.BKGD_DSK_ShortCutName).Append("|");
            }

            bool isDelegatedUpstream = false;
            // Layers that will be taken off or are normally on the output are delegated and marked
            // as outgoing upstream. A will-be-ignored layer is also delegated, but its upstream
            // activation is cleared. Layers in any other state are left out and keep their flag.
            isDelegatedUpstream = TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode.ElementAt(1) == RossMode.InRossMode_WillBeTakenOff ||
                TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode.ElementAt(1) == RossMode.InRossMode_NormalOnOutput;
            if (isDelegatedUpstream ||
                TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode.ElementAt(1) == RossMode.InRossMode_WillBeIgnored)
            {
                sb.Append(TheSwitcherPaneData.DSK1_DSK_ShortCutName).Append("|");
                if (isDelegatedUpstream)
                    TheSwitcherPaneData.DSKs[1].UpstreamActivated = DskModel.UpstreamActivation.Outgoing;
                else
                    TheSwitcherPaneData.DSKs[1].UpstreamActivated = DskModel.UpstreamActivation.None;
            }
            isDelegatedUpstream = TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode.ElementAt(2) == RossMode.InRossMode_WillBeTakenOff ||
                TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode.ElementAt(2) == RossMode.InRossMode_NormalOnOutput;
            if (isDelegatedUpstream ||
                TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode.ElementAt(2) == RossMode.InRossMode_WillBeIgnored)
            {
                sb.Append(TheSwitcherPaneData.DSK2_DSK_ShortCutName).Append("|");
                if (isDelegatedUpstream)
                    TheSwitcherPaneData.DSKs[2].UpstreamActivated = DskModel.UpstreamActivation.Outgoing;
                else
                    TheSwitcherPaneData.DSKs[2].UpstreamActivated = DskModel.UpstreamActivation.None;
            }
            isDelegatedUpstream = TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode.ElementAt(3) == RossMode.InRossMode_WillBeTakenOff ||
                TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode.ElementAt(3) == RossMode.InRossMode_NormalOnOutput;
            if (isDelegatedUpstream ||
                TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode.ElementAt(3) == RossMode.InRossMode_WillBeIgnored)
            {
                sb.Append(TheSwitcherPaneData.DSK3_DSK_ShortCutName).Append("|");
                if (isDelegatedUpstream)
                    TheSwitcherPaneData.DSKs[3].UpstreamActivated = DskModel.UpstreamActivation.Outgoing;
                else
                    TheSwitcherPaneData.DSKs[3].UpstreamActivated = DskModel.UpstreamActivation.None;
            }
            isDelegatedUpstream = TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode.ElementAt(4) == RossMode.InRossMode_WillBeTakenOff ||
                TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode.ElementAt(4) == RossMode.InRossMode_NormalOnOutput;
            if (isDelegatedUpstream ||
                TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode.ElementAt(4) == RossMode.InRossMode_WillBeIgnored)
            {
                sb.Append(TheSwitcherPaneData.DSK4_DSK_ShortCutName);
                if (isDelegatedUpstream)
                    TheSwitcherPaneData.DSKs[4].UpstreamActivated = DskModel.UpstreamActivation.Outgoing;
                else
                    TheSwitcherPaneData.DSKs[4].UpstreamActivated = DskModel.UpstreamActivation.None;
            }

            // When no layer remains to be taken off or is still normally on the output, the mode
            // set above is reset with ResetRossMode(false), after the list was built.
            if (!TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode.Any(dsk => dsk == RossMode.InRossMode_WillBeTakenOff || dsk == RossMode.InRossMode_NormalOnOutput))
            {
                TheSwitcherPaneData.OutSimInpData.ResetRossMode(false);
            }
            // The result is published as this switcher's "_delegate" shortcut state, which is the
            // name OnShortcutStateChanged handles.
            shortCuts.TriggerShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_delegate", sb.ToString());
        }

        /// <summary>
        /// Applies a delegate selection, e.g. from OnShortcutDelSelChanged with the delegate flags,
        /// and sets the T-Bar lighting.
        /// </summary>
        public void ProcessDelegateSelection(string del)
        {
            // Empty or whitespace input skips storing and forwarding, so the previous
            // SelectedDelegates stays; the same whole string is passed to both the outgoing and
            // incoming simulated-input data.
            if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(del))
            {
                TheSwitcherPaneData.SelectedDelegates = del.Split('|').ToList<string>();

                TheSwitcherPaneData.OutSimInpData.ProcessDelegateSelection(del);

                TheSwitcherPaneData.IncSimInpData.ProcessDelegateSelection(del);
            }

            // The T-bars are relit for every call, including empty input, which SetTBarLighting
            // treats as position 0; only null makes it return at once.
            SetTBarLighting(del);
        }

        /// <summary>
        /// Take is hit.
        /// </summary>
        public void OnDelegateTakeShortcut()
        {
        }

        public void OnManualTBar()
        {
        }

        /// <summary>
        /// A DSK or LiveSet transition has been requested.
        /// </summary>
        private void DelegateRequested(object sender, DelegatedEventArgs e)
        {
            // A LiveSet request is redirected to the first DSK slot, the background layer, so
            // ProcessTransitionDelegateChange always receives a DSK. Any other sender that is not
            // a DskModel throws at the cast.
            if (sender is LiveSetModel)
            {
                sender = TheSwitcherPaneData.DSKs.First();
            }

            var dsk = (DskModel)sender;
            ProcessTransitionDelegateChange(sender);
        }

        #endregion ShortcutEvents
    }
}
