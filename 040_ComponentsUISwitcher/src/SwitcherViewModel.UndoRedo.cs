/*
 * Keeps undo and redo history for the switcher panes, where each history entry maps a switcher
 * index to a preset XElement. Redo moves entries from the redo stack to the undo stack, stores the
 * entry to restore in the shared urss.PresetsToSave, then fires a per-switcher "_redo" shortcut;
 * LoadUndoRedoPreset restores the part stored under this pane's VirtualInputIndex. Equal adjacent
 * entries are dropped by comparing preset XML with schema-based settings that change while an
 * undo, redo or save-all is running. Snapshots of every pane's preset and simulated input are
 * gathered into one dictionary, either one pane at a time or concurrently. Save requests are
 * queued as actions on a static collection drained by ProcessSwitcherUndoRedoSaveMessages, which
 * drops items that arrive during an undo, redo or save. urss, Undoing, Redoing, Saving and
 * LastUndoRedoAction are read by static members, so this state is common to all instances.
 */
using Components.UI.CG;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.Macros;
using Components.UI.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.VideoControls.Interfaces;
using Framework.UI;
using FrameWork.Win32Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Components.UI.Switcher
{
    public sealed partial class SwitcherViewModel : ViewModelBase, ISwitcherViewModel
    {
        #region Undo, Redo & Undo Redo Save

        /// <summary>
        /// Builds RedoAction and binds the "switcher_redo" shortcut; nothing is redone until
        /// RedoAction is invoked.
        /// </summary>
        void SetupRedo()
        {
            RedoAction = new Action(() => 
            {
                // Redoing is static and shared by every pane; while it is true,
                // DetectIfPresetXMLChanged uses the exclude settings and the queued save loop
                // drops messages.
                Redoing = true;

                // Redo is refused when any pane differs from its last saved snapshot, so unsaved
                // edits are not overwritten; IsCurrentSwitcherStateChanged builds fresh XML for
                // each pane to check this.
                bool bSVMsCurrentPresetStateUnchanged = !Switcher.ListOfTheSwitcherViewModels.Any(switMod => switMod.IsCurrentSwitcherStateChanged());

                //Remove Duplicate from Redo Stack before popping
                RemoveUndoRedoDuplicate(RedoStack);

                if (bSVMsCurrentPresetStateUnchanged && RedoStack.Count() > 0)
                {
                    // With an empty undo stack, the popped redo entry is moved across without
                    // being loaded, and only the next entry, if there is one, becomes
                    // PresetsToSave. Example: Pop returns C, then B; both go onto the undo stack
                    // and B is the one loaded.
                    if (UndoStack.Count() == 0 && RedoStack.Count() != 0)
                    {
                        UndoStackPush(RedoStack.Pop());

                        if (RedoStack.Count() != 0)
                            UndoStackPush(urss.PresetsToSave = RedoStack.Pop());
                    }
                    else if (RedoStack.Count() != 0)
                    {
                        // Right after an undo, the same two-pop move is used, with a second
                        // duplicate pass between the pops; with only one entry left, that entry is
                        // loaded directly.
                        if (LastUndoRedoAction == UndoRedoLastAction.Undo)
                        {
                            if (RedoStack.Count() != 0)
                            {
                                if (RedoStack.Count() == 1)
                                    UndoStackPush(urss.PresetsToSave = RedoStack.Pop());
                                else
                                    UndoStackPush(RedoStack.Pop());

                                if (RedoStack.Count() != 0)
                                {
                                    //Remove Duplicate from Redo Stack before popping
                                    RemoveUndoRedoDuplicate(RedoStack);

                                    UndoStackPush(urss.PresetsToSave = RedoStack.Pop());
                                }
                            }
                        }
                        else
                        {
                            // After a previous redo one pop is enough: the popped entry is both
                            // loaded and pushed for undo.
                            UndoStackPush(urss.PresetsToSave = RedoStack.Pop());
                        }
                    }

                    // The "switcher_ingminxml" and "switcher_startminxml" shortcuts bracket the
                    // per-pane loads, in the same way LoadUndoRedoPreset brackets its own work
                    // with IgnMinXml and StartMinXml.
                    shortCuts.TriggerShortcut("switcher_ingminxml", new ShortcutEventArgs("switcher_ingminxml", true), ShortcutProcessing.SingleThread);

                    Switcher.ListOfTheSwitcherViewModels.ForEach(model =>
                        {
                            // Each pane is reached through a shortcut named from its SwitcherName
                            // plus "_redo"; the check is made per pane, so an abort raised part
                            // way stops the remaining panes.
                            string sAction = model.SwitcherName.ToString() + "_redo";

                            if (!AbortUndoRedo && Redoing)
                                shortCuts.TriggerShortcut(sAction, new ShortcutEventArgs(sAction, true), ShortcutProcessing.SingleThread);
                        });

                    // No limit is reported only when both stacks still hold entries; otherwise the
                    // UI receives RedoLimit.
                    if (UndoStack.Count() != 0 && RedoStack.Count() != 0)
                        OnUndoRedoChanged(new UndoRedoChangedEventArgs(UndoRedoChangedEventArgs.UndoRedoAction.NoLimit));
                    else
                        OnUndoRedoChanged(new UndoRedoChangedEventArgs(UndoRedoChangedEventArgs.UndoRedoAction.RedoLimit));

                    shortCuts.TriggerShortcut("switcher_startminxml", new ShortcutEventArgs("switcher_startminxml", true), ShortcutProcessing.SingleThread);

                    // Redoing is left true on this path and a deferred call is scheduled after 150
                    // ms; the else branch below is the only place this action clears the flag
                    // directly.
                    DeferRedoing.Defer(TimeSpan.FromMilliseconds(150), false);

                    // Recording Redo changes how the next redo pops and makes
                    // ShouldSaveAllMaMEsState return true for a SaveUndo request.
                    LastUndoRedoAction = SwitcherViewModel.UndoRedoLastAction.Redo;
                }
                else
                {
                    // Reached when a pane has unsaved changes or the redo stack is empty after
                    // duplicate removal; the flag is reset and the redo limit is reported.
                    Redoing = false;

                    OnUndoRedoChanged(new UndoRedoChangedEventArgs(UndoRedoChangedEventArgs.UndoRedoAction.RedoLimit));
                }
            });

            // The keyboard shortcut only clicks the expander redo button, and only while that
            // button is visible, so a hidden button makes the shortcut do nothing.
            shortCuts.AttachToShortcut("switcher_redo", (s, e) =>
            {
                if (Switcher.BtnExpanderRedo.Visibility == Visibility.Visible)
                    Switcher.BtnExpanderRedo.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            });
        }

        /// <summary>
        /// Loads this pane's part of the entry that RedoAction placed in urss.PresetsToSave.
        /// </summary>
        private void OnShortcutRedo(object sender, ShortcutEventArgs e)
        {
            LoadUndoRedoPreset();
        }

        /// <summary>
        /// Collapses equal adjacent entries at the head of a history stack by comparing the first
        /// two entries in enumeration order, recursing until they differ, fewer than two remain, or
        /// the entry that would be removed is tagged "1st".
        /// </summary>
        private void RemoveUndoRedoDuplicate(StackSizeLimited<Dictionary<int, XElement>> stack)
        {
            //Remove Duplicate
            //------------------ Undo/Redo MaME Remove Duplicate -----------------
            if (stack.Count >= 2)
            {
                Dictionary<int, XElement> TopMost = stack.ElementAt(0);

                Dictionary<int, XElement> PenUltimate = stack.ElementAt(1);

                int nTopMostCount = TopMost.Count;

                int nPenUltimateCount = PenUltimate.Count;

                bool bIsDifferent = false;

                // When the first entry has no more panes than the second, only panes present in
                // both are compared, and a match drops the first entry so the larger record
                // survives. Example: first {0,1}, second {0,1,2}, with equal XML for 0 and 1, so
                // the first is popped.
                if (nTopMostCount <= nPenUltimateCount)
                {
                    // bIsDifferent is reassigned for each shared key, but the break stops at the
                    // first difference, so the result is true if any shared key differs.
                    foreach (var item in TopMost)
                    {
                        XElement PenUltimate_xe;

                        if (PenUltimate.TryGetValue(item.Key, out PenUltimate_xe))
                            bIsDifferent = DetectIfPresetXMLChanged(item.Value, PenUltimate_xe);

                        if (bIsDifferent)
                            break;
                    }

                    if (!bIsDifferent)
                    {
                        #region If First Entry on Undo Stack
                        // Only the first value's annotation is checked; an entry tagged "1st" by
                        // GetPresetState is the baseline snapshot and is never removed here.
                        string tag = TopMost.First().Value.Annotation<string>();

                        if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(tag))
                        {
                            if (tag.Equals("1st"))
                                return;
                        }
                        #endregion

                        // Pop and the recursive call share one line; the recursion then compares
                        // the new head pair.
                        stack.Pop();RemoveUndoRedoDuplicate(stack);
                    }
                }
                else
                {
                    // Here the first entry covers more panes, so the second is the candidate for
                    // removal; only keys present in both are compared.
                    bIsDifferent = PenUltimate.Keys.Any(k => TopMost.ContainsKey(k) && DetectIfPresetXMLChanged(PenUltimate[k], TopMost[k]));

                    if (!bIsDifferent)
                    {
                        #region If First Entry on Undo Stack
                        string tag = PenUltimate.First().Value.Annotation<string>();

                        if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(tag))
                        {
                            if (tag.Equals("1st"))
                                return;
                        }
                        #endregion

                        // Remove takes the second entry out by reference and keeps the first on
                        // top; the recursion then checks the new pair.
                        stack.Remove(PenUltimate);

                        RemoveUndoRedoDuplicate(stack);
                    }
                }
            }
        }

        /// <summary>
        /// Static because it reads only the shared urss and LastUndoRedoAction. It returns true for
        /// SaveA2 with the default origin, for None from a main preset load, or for SaveUndo right
        /// after a redo.
        /// </summary>
        private static bool ShouldSaveAllMaMEsState()
        {
            if (urss.SICT == default(SaveOriginatingFrom) && urss.URST == UndoRedoSaveState.UndoRedoSaveType.SaveA2)
                return true;

            if (urss.SICT == SaveOriginatingFrom.MainPresetLoad && urss.URST == UndoRedoSaveState.UndoRedoSaveType.None)
                return true;

            return LastUndoRedoAction == UndoRedoLastAction.Redo && urss.URST == UndoRedoSaveState.UndoRedoSaveType.SaveUndo;
        }

        /// <summary>
        /// Fills the preset snapshot and its simulated input through ref parameters, using the
        /// first of three sources that applies.
        /// </summary>
        private void GetPresetState(ref XElement xePresetToSaveToUndoOrRedoStack, ref XElement xeSimInpToSave)
        {
            // The first snapshot, or any taken while the switcher is still loading, becomes the
            // baseline in _previousSavedPreset and _previousSavedSimInp and is tagged "1st" so
            // duplicate removal keeps it. If building fails, the preset reference is set to null
            // and the simulated input is left unchanged.
            if (_previousSavedPreset == null || !Switcher.bFinishedLoading)
            {
                xePresetToSaveToUndoOrRedoStack = _previousSavedPreset = BuildAndGetCurrentPresetState(SimulatedInputData.SaveSourceAsInputName.No, true);
                if (_previousSavedPreset == null)
                    return;

                xePresetToSaveToUndoOrRedoStack.AddAnnotation("1st");
                xeSimInpToSave = _previousSavedSimInp = GetSimInpXML2Serialize(SimulatedInputData.SaveSourceAsInputName.No);
                return;
            }

            // A prepared multi-pane snapshot is used for None or SaveA2 requests; the pair chosen
            // is the one whose mix_effect/switcher index attribute equals this pane's
            // VirtualInputIndex, e.g. "2" for index 2.
            if (urss.PresetToSaveToUndoOrRedoStack != null && urss.PresetToSaveToUndoOrRedoStack.Count() != 0)
            {
                if (urss.URST == UndoRedoSaveState.UndoRedoSaveType.None ||
                    urss.URST == UndoRedoSaveState.UndoRedoSaveType.SaveA2)
                {
                    KeyValuePair<XElement, XElement> res = urss.PresetToSaveToUndoOrRedoStack
                        .FirstOrDefault(xe => xe.Key.Element("mix_effect").Element("switcher").Attribute("index").Value == VirtualInputIndex.ToString());

                    if (ControlsHelper.IsKeyValuePairNotDefault(res))
                    {
                        xePresetToSaveToUndoOrRedoStack = res.Key;
                        xeSimInpToSave = res.Value;
                    }

                    // This return happens even when no pair matches, leaving both ref values as
                    // the caller passed them.
                    return;
                }
            }

            // Any other request builds a fresh snapshot, which does not replace the baseline; a
            // null build leaves both ref values untouched.
            XElement xe = BuildAndGetCurrentPresetState(SimulatedInputData.SaveSourceAsInputName.No, true);

            if (xe != null)
            {
                xePresetToSaveToUndoOrRedoStack = xe;
                xeSimInpToSave = GetSimInpXML2Serialize(SimulatedInputData.SaveSourceAsInputName.No);
            }
        }

        /// <summary>
        /// Applies this pane's entry from urss.PresetsToSave; it does nothing when there is no
        /// entry for VirtualInputIndex or when AbortUndoRedo is set.
        /// </summary>
        private void LoadUndoRedoPreset()
        {
            if (urss.PresetsToSave != null && urss.PresetsToSave.Count() > 0 && urss.PresetsToSave.ContainsKey(VirtualInputIndex) && !AbortUndoRedo)
            {
                SwitcherOutXmlMsg.IgnMinXml();

                // A pane bound to a switcher view hands the preset over through xeUndoRedoPreset
                // and the UnLoadPreset event; otherwise it deserializes the XML itself and then
                // saves the session.
                if (TheSwitcherPaneData.ConnectedToSwitcherView)
                {
                    TheSwitcherPaneData.IsUndoPreset = true;

                    xeUndoRedoPreset = urss.PresetsToSave[VirtualInputIndex];

                    OnUnLoadPreset();
                }
                else
                {
                    //Deserialize without mode change, without set simminp, & is undo
                    DeSerialization(urss.PresetsToSave[VirtualInputIndex], true, false);

                    // In this branch IsUndoPreset is set after deserializing, while the other
                    // branch sets it before raising the event.
                    TheSwitcherPaneData.IsUndoPreset = true;

                    SaveSession(IsNewPreset.No, SimulatedInputData.SaveSourceAsInputName.No);
                }

                SwitcherOutXmlMsg.StartMinXml();
            }
        }

        /// <summary>
        /// Returns true when either a freshly built preset or simulated input differs from the
        /// baseline; the comparison settings depend on the shared undo and redo flags.
        /// </summary>
        internal bool IsCurrentSwitcherStateChanged()
        {
            XElement xeCurrentPresetState = BuildAndGetCurrentPresetState(SimulatedInputData.SaveSourceAsInputName.No, true);

            XElement xeCurrentPresetStateSimInp = GetSimInpXML2Serialize(SimulatedInputData.SaveSourceAsInputName.No);

            return (DetectIfPresetXMLChanged(_previousSavedPreset, xeCurrentPresetState) ||

                DetectIfSimInpXMLChanged(_previousSavedSimInp, xeCurrentPresetStateSimInp));
        }

        /// <summary>
        /// Raised by LoadUndoRedoPreset after xeUndoRedoPreset has been set.
        /// </summary>
        private void OnUnLoadPreset()
        {
            if (UnLoadPreset != null)
                UnLoadPreset(this, EventArgs.Empty);
        }

        public void OnCompSpeedChanged()
        {
            if (CompSpeedChanged != null)
                CompSpeedChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// RedoAction raises this with NoLimit or RedoLimit; with no listener nothing happens.
        /// </summary>
        private void OnUndoRedoChanged(UndoRedoChangedEventArgs e)
        {
            if (UndoRedoChanged != null)
                UndoRedoChanged(this, e);
        }
        #endregion
        #region Collections Helpers

        /// <summary>
        /// Consumer loop for the static queue of save actions; it blocks while the queue is empty
        /// and runs the actions one at a time on the calling thread.
        /// </summary>
        private static void ProcessSwitcherUndoRedoSaveMessages()
        {
            try
            {
                //this will block waiting for items to be added.
                foreach (var message in SwitcherUndoRedoSaveMessages.GetConsumingEnumerable())
                {
                    // A message taken while an undo, redo or save is running is dropped, not put
                    // back, so that save never happens.
                    if (!Undoing && !Redoing && !Saving)
                    {
                        try
                        {
                            // A failing action is logged and reported modally, and the loop
                            // continues with the next message.
                            message();
                        }
                        catch (Exception ex)
                        {
                            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(ex.ToString(), "WPF");

                            NotificationSystem.Instance.AddMessage("Exception Logged.", PriorityLevel.Modal);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from the queue itself ends the loop, so no further messages are
                // processed after this handler.
                StackTrace trace = new StackTrace(ex, true);

                int exLineNum = 0;

                // Walks the stack frames until one reports a line number of 1 or more; frames
                // without line information give 0, so exLineNum stays 0 if no frame has one.
                for (int i = 0; exLineNum < 1 && i < trace.FrameCount; exLineNum = trace.GetFrame(i).GetFileLineNumber(), i++) ;

                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Exception on Line Number: " + exLineNum.ToString(), "WPF");
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(ex.ToString(), "WPF");

                NotificationSystem.Instance.AddMessage("Exception Logged.", PriorityLevel.Modal);
            }

        }
        #endregion

        /// <summary>
        /// Compares XML documents according to respective XmlReaderSettings. Returns true or false depending on if
        /// there was a match.
        /// </summary>
        /// <param name="xe1"></param>
        /// <param name="xe2"></param>
        /// <returns>
        /// Returns true if non matching, and returns false if matching.
        /// </returns>
        internal bool DetectIfPresetXMLChanged(XElement xe1, XElement xe2)
        {
            // The chosen settings decide which schema set normalises both elements, so what counts
            // as a change depends on the shared flags and the pane mode.
            XmlReaderSettings xrs = null;

            // Exclude settings apply during an undo, redo, save-all, shortcut save or preset
            // change. The main pane always uses the MixMode pair, and other panes use the LiveSet
            // pair only in LiveSet mode.
            if (Undoing || Redoing || IsUndoRedoSavingAll || _isShortCutSaving || _isPresetChanged)
            {
                if (this.IsMain)
                    xrs = MixModeExcludeXRS;
                else if (SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
                    xrs = LiveSetExcludeXRS;
                else
                    xrs = MixModeExcludeXRS;
            }
            else
            {
                if (this.IsMain)
                    xrs = MixModeXRS;
                else if (SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
                    xrs = LiveSetXRS;
                else
                    xrs = MixModeXRS;
            }

            // LINQ to XML adds a copy when an element already has a parent; otherwise the element
            // itself gets this new document as its parent.
            XDocument xd1 = new XDocument();
            xd1.Add(xe1);
            XDocument xd2 = new XDocument();
            xd2.Add(xe2);

            // Null settings give false, so the XML is then treated as unchanged.
            return (xrs != null && !ControlsHelper.IsXElementsNormalizedEqual(xd1.Root, xd2.Root, xrs.Schemas));
        }

        internal bool DetectIfSimInpXMLChanged(XElement xe1, XElement xe2)
        {
            // Unlike the preset check, shortcut saving does not switch the simulated input
            // comparison to the exclude settings.
            XmlReaderSettings xrs = (Undoing || Redoing || IsUndoRedoSavingAll || _isPresetChanged) ?
            SimInpExcludeXRS :
            SimInpXRS;

            XDocument xd1 = new XDocument();
            xd1.Add(xe1);
            XDocument xd2 = new XDocument();
            xd2.Add(xe2);

            return (xrs != null && !ControlsHelper.IsXElementsNormalizedEqual(xd1.Root, xd2.Root, xrs.Schemas));
        }

        /// <summary>
        /// After a main preset load, queues a full save of every pane, but only when switcher undo
        /// is enabled and no undo, redo or save-all is running.
        /// </summary>
        internal void TriggerSaveForMainPresetLoad()
        {
            if (Versioning.SwitcherUndo && !Undoing && !Redoing && !IsUndoRedoSavingAll)
            {
                SwitcherUndoRedoSaveMessages.Add(new Action(() =>
                {
                    // Runs on the queue's consumer thread and blocks that thread until all panes
                    // have been captured.
                    Dictionary<XElement, XElement> MaMEXMLList = GetMaMEsCurrentPresetStateAsync().GetAwaiter().GetResult();

                    UndoRedoSaveState urss1 = new UndoRedoSaveState
                    {
                        URST = UndoRedoSaveState.UndoRedoSaveType.SaveA1,
                        SICT = SaveOriginatingFrom.MainPresetLoad,
                        PresetToSaveToUndoOrRedoStack = MaMEXMLList
                    };

                    // The fields are copied into the existing shared urss instead of replacing it,
                    // so other fields such as PresetsToSave keep their values.
                    urss.URST = urss1.URST;
                    urss.SICT = urss1.SICT;
                    urss.PresetToSaveToUndoOrRedoStack = urss1.PresetToSaveToUndoOrRedoStack;

                    _saveAction();
                }));
            }
        }

        /// <summary>
        /// Captures every pane's preset and simulated input one pane at a time, keyed by the preset
        /// element; panes whose preset cannot be built are left out.
        /// </summary>
        internal Dictionary<XElement, XElement> GetMaMEsCurrentPresetState()
        {
            // IsPreparing4UndoRedoSave is set only for the duration of the capture.
            IsPreparing4UndoRedoSave = true;

            ConcurrentDictionary<XElement, XElement> MaMEPresetAndSimInpXML = new ConcurrentDictionary<XElement, XElement>();

            Switcher.ListOfTheSwitcherViewModels.ForEach(switMod =>
            {
                BuildSwitViewModelXML(switMod, MaMEPresetAndSimInpXML);
            });

            IsPreparing4UndoRedoSave = false;

            // Keys are XElement instances, so entries are told apart by reference, not by XML
            // content.
            return MaMEPresetAndSimInpXML.ToDictionary(x => x.Key, y => y.Value);
        }

        /// <summary>
        /// Same capture as above, but panes are processed concurrently through
        /// ThrottleSemaphoreSlimTask with cts, which is why results go into a ConcurrentDictionary.
        /// </summary>
        internal async Task<Dictionary<XElement, XElement>> GetMaMEsCurrentPresetStateAsync()
        {
            IsPreparing4UndoRedoSave = true;

            ConcurrentDictionary<XElement, XElement> MaMEPresetAndSimInpXML = new ConcurrentDictionary<XElement, XElement>();

            await ThrottleSemaphoreSlimTask.ForEachAsyncConcurrent(Switcher.ListOfTheSwitcherViewModels,
            async item =>
            {
                await BuildSwitViewModelXMLAsync(item, MaMEPresetAndSimInpXML);

            }, cts).ConfigureAwait(false);

            // After ConfigureAwait(false), this reset and the return may run on a thread-pool
            // thread.
            IsPreparing4UndoRedoSave = false;

            return MaMEPresetAndSimInpXML.ToDictionary(x => x.Key, y => y.Value);
        }

        /// <summary>
        /// Adds one pane's preset and simulated input to the shared dictionary, normalising the
        /// simulated input and syncing color groups first.
        /// </summary>
        private void BuildSwitViewModelXML(SwitcherViewModel switMod, ConcurrentDictionary<XElement, XElement> MaMEPresetAndSimInpXML)
        {
            XElement xeCurrentPresetState = null;

            XElement xeCurrentPresetStateSimInp = null;

            XElement xeSimInp = null;

            xeCurrentPresetState = switMod.BuildAndGetCurrentPresetState(SimulatedInputData.SaveSourceAsInputName.No, true);

            if (xeCurrentPresetState == null)
                return;

            try
            {
                // With no siminp element, the chained Element call throws and the pane's output
                // simulated input is used instead; a siminp without simulated_input yields null,
                // and the pane is skipped.
                xeSimInp = xeCurrentPresetState.Element("siminp").Element("simulated_input");
            }
            catch
            {
                xeSimInp = switMod.TheSwitcherPaneData.OutSimInpData.GetSimulatedInput(SimulatedInputData.SaveSourceAsInputName.No);
            }

            if (xeSimInp != null)
            {
                // xeCurrentPresetStateSimInp is set only when the simulated input came from the
                // preset, and it is then the same element as xeSimInp; in the fallback case it
                // stays null and color syncing is skipped.
                if (xeCurrentPresetState.Element("siminp") != null &&
                    xeCurrentPresetState.Element("siminp").Element("simulated_input") != null)
                {
                    xeCurrentPresetStateSimInp = xeCurrentPresetState.Element("siminp").Element("simulated_input");
                }

                // For the main pane, a background T-bar at exactly 1.0 is written as position 0.0;
                // other panes lose their preload attribute. These edits also change the preset
                // tree when the element came from it.
                if (switMod.IsMain)
                {
                    if (switMod.TheSwitcherPaneData.OutSimInpData.BKGDTBarPositionDbl.HasValue)
                    {
                        if (switMod.TheSwitcherPaneData.OutSimInpData.BKGDTBarPositionDbl.Value == 1.0)
                            xeSimInp.Element("tbar").SetAttributeValue("position", 0.0);
                    }
                }
                else
                {
                    if (xeSimInp.Attribute("preload") != null)
                        xeSimInp.Attribute("preload").Remove();
                }

                // TryAdd adds the pair only if this exact preset element is not already a key.
                MaMEPresetAndSimInpXML.TryAdd(xeCurrentPresetState, xeSimInp);

                // The loop stops at the smaller of this instance's MaxNumRows and switMod's row
                // count; e.g. 8 and 5 give rows 0 to 4.
                for (int i = 0; i < TheSwitcherPaneData.MaxNumRows; i++)
                {
                    // The bound comes from switMod's row count, the same rows that are read.
                    if (i < switMod.ListOfSwitcherRows.Count())
                    {
                        SwitcherRow sr = switMod.ListOfSwitcherRows.ElementAt(i);

                        if (sr.ColorInputSource != null)
                        {
                            int nColorSourceIndex = sr.ColorInputSource.Index;
                            int? nSelColorSource = sr.ColorInputSource.SelectedInput;

                            // A row is synced only when its color source has an index and a
                            // selected input, neither of them -1.
                            if (nColorSourceIndex != -1 && nSelColorSource.HasValue)
                            {
                                if (xeCurrentPresetStateSimInp != null && nSelColorSource.HasValue && nSelColorSource.Value != -1)
                                {
                                    // A selected input on a virtual-input column gets a "v"
                                    // prefix, so 3 becomes "v3"; others stay "3". This instance's
                                    // column list is used for the lookup.
                                    string s = _columnList.GetColumn(nSelColorSource.Value).Type == ColumnType.VirtualInput ?
                                        "v" + nSelColorSource.ToString() :
                                        nSelColorSource.ToString();

                                    // Both calls are made even when the two elements are the same
                                    // one.
                                    UndoRedoSave_SyncColorGroups(xeCurrentPresetStateSimInp, i, s);

                                    UndoRedoSave_SyncColorGroups(xeSimInp, i, s);
                                }
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Async twin of BuildSwitViewModelXML with the same rules; it awaits the preset build.
        /// </summary>
        private async Task BuildSwitViewModelXMLAsync(SwitcherViewModel switMod, ConcurrentDictionary<XElement, XElement> MaMEPresetAndSimInpXML)
        {
            XElement xeCurrentPresetState = null;

            XElement xeCurrentPresetStateSimInp = null;

            XElement xeSimInp = null;

            xeCurrentPresetState = await switMod.BuildAndGetCurrentPresetStateAsync(SimulatedInputData.SaveSourceAsInputName.No, true).ConfigureAwait(false);

            if (xeCurrentPresetState == null)
                return;

            try
            {
                xeSimInp = xeCurrentPresetState.Element("siminp").Element("simulated_input");
            }
            catch
            {
                xeSimInp = switMod.TheSwitcherPaneData.OutSimInpData.GetSimulatedInput(SimulatedInputData.SaveSourceAsInputName.No);
            }

            if (xeSimInp != null)
            {
                if (xeCurrentPresetState.Element("siminp") != null &&
                    xeCurrentPresetState.Element("siminp").Element("simulated_input") != null)
                {
                    xeCurrentPresetStateSimInp = xeCurrentPresetState.Element("siminp").Element("simulated_input");
                }

                if (switMod.IsMain)
                {
                    if (switMod.TheSwitcherPaneData.OutSimInpData.BKGDTBarPositionDbl.HasValue)
                    {
                        if (switMod.TheSwitcherPaneData.OutSimInpData.BKGDTBarPositionDbl.Value == 1.0)
                            xeSimInp.Element("tbar").SetAttributeValue("position", 0.0);
                    }
                }
                else
                {
                    if (xeSimInp.Attribute("preload") != null)
                        xeSimInp.Attribute("preload").Remove();
                }

                MaMEPresetAndSimInpXML.TryAdd(xeCurrentPresetState, xeSimInp);

                for (int i = 0; i < TheSwitcherPaneData.MaxNumRows; i++)
                {
                    if (i < switMod.ListOfSwitcherRows.Count())
                    {
                        SwitcherRow sr = switMod.ListOfSwitcherRows.ElementAt(i);

                        if (sr.ColorInputSource != null)
                        {
                            int nColorSourceIndex = sr.ColorInputSource.Index;
                            int? nSelColorSource = sr.ColorInputSource.SelectedInput;

                            if (nColorSourceIndex != -1 && nSelColorSource.HasValue)
                            {
                                if (xeCurrentPresetStateSimInp != null && nSelColorSource.HasValue && nSelColorSource.Value != -1)
                                {
                                    string s = _columnList.GetColumn(nSelColorSource.Value).Type == ColumnType.VirtualInput ?
                                        "v" + nSelColorSource.ToString() :
                                        nSelColorSource.ToString();

                                    UndoRedoSave_SyncColorGroups(xeCurrentPresetStateSimInp, i, s);

                                    UndoRedoSave_SyncColorGroups(xeSimInp, i, s);
                                }
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // Yields once more before completing; the dictionary is already filled at this point.
            await Task.Yield();
        }
    }
}
