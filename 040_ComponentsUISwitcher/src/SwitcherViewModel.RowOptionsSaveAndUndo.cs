/*
 * Publishes the selected switcher row's column name and comment as datalink values, builds and
 * reads the row-options XML (positioning, borders, colour groups), and copies row positioning into
 * the simulated input. It also runs an undo/redo history of preset states across every
 * SwitcherViewModel, driven by shortcut events. UndoStack and RedoStack are static, so all
 * instances share them. Each entry is a dictionary keyed by VirtualInputIndex, so one entry can
 * hold the saved state of several panes. SetupSave and SetupUndo attach the "switcher_saveall" and
 * "switcher_undo" handlers. OnShortcutSave records a pane's state into whichever stack the current
 * urss save type selects.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Macros;
using Components.UI.Services;
using Components.UI.Services.Interfaces;
using Components.UI.Shortcuts;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Models;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Interfaces;
using Framework.UI;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Linq;
using Components.UI.Services.Interfaces.Entities;

namespace Components.UI.Switcher
{
    public sealed partial class SwitcherViewModel : ViewModelBase, ISwitcherViewModel, IPreviewModeSupport, IShortcutProvider, ISwitcherPane
    {
        /// <summary>
        /// Updates the switcher datalink data with respect to the connections available on the selected switcher row.
        /// </summary>
        /// <param name="switcherRowIndex">The index of the selected switcher row.</param>
        public void UpdateSwitcherDatalink(Int32 switcherRowIndex)
        {
            // When VirtualInputIndex is 0, only row 0 publishes datalinks; any other row returns
            // before any shortcut fires.
            if ((this.VirtualInputIndex == 0) && (switcherRowIndex != 0))
                return;

            // PreViz panes never publish datalink values.
            if (this.SwitcherPaneType == eSwitcherPaneType.PreViz)
                return;

            // Both values stay empty unless a matching column is found, and the shortcuts below
            // then send empty strings as the datalink values.
            var colName = String.Empty;
            var colComment = String.Empty;
            // ElementAt throws ArgumentOutOfRangeException when switcherRowIndex is not below the
            // row count, so the caller must pass an existing row.
            var shortcutRow = this.ListOfSwitcherRows.ElementAt(switcherRowIndex).RowNamedInput;
            var sourceName = this.TheSwitcherPaneData.OutSimInpData.GetSourceByIndex(switcherRowIndex);

            // Rows at or beyond SourcesCount skip the column lookup, so their name and comment are
            // sent empty.
            if (switcherRowIndex < this.TheSwitcherPaneData.SourcesCount)
            {
                // Every row whose named input or input equals the selected row's named input
                // repeats the lookup. The lookup always uses the same sourceName, so several
                // matches still yield the same column.
                this.ListOfSwitcherRows.ForEach(switcherRow =>
                {
                    if (((switcherRow != null) && switcherRow.RowNamedInput.Equals(shortcutRow)) 
                        || switcherRow.RowInput.Equals(shortcutRow))
                    {
                        var column = _columnList.GetColumnByInternalSwitcherModuleId(sourceName);
                        if (column != null)
                        {
                            // A null long name or comment is turned into an empty string, so the
                            // datalink value is never null.
                            colName = column.CustomLongName ?? "";
                            colComment = column.Comment ?? "";
                        }
                    }
                });
            }

            //Switcher Program MEs
            String sourceDestinationName = "PGM Source Name";
            // These program keys are used for every pane type except SwitcherVI.
            String sourceDestinationComment = "PGM Source Comment";

            // Switcher VirtualInput IS
            if (SwitcherPaneType == eSwitcherPaneType.SwitcherVI)
            {
                // 65 is the ASCII code of 'A', so row 0 gives 'A' and row 2 gives 'C'. With
                // VirtualInputIndex 1 and row 2, the name key becomes "ME1 C Source Name".
                var swtcherRowName = (Char)(65 + switcherRowIndex);
                sourceDestinationName = String.Format("ME{0} {1} Source Name", VirtualInputIndex, swtcherRowName);
                sourceDestinationComment = String.Format("ME{0} {1} Source Comment", VirtualInputIndex, swtcherRowName);
            }

            // The name and comment are sent as two separate "set_datalink" events that differ only
            // in key and value, so each datalink key is updated on its own.
            var shortcutSetDataLinkNameEvent = new ShortcutEventArgs {
                IsLogged = false, ShortcutName = "set_datalink"
            };

            shortcutSetDataLinkNameEvent.SetValue("datalink_key", sourceDestinationName);
            shortcutSetDataLinkNameEvent.SetValue("datalink_value", colName);
            shortCuts.TriggerShortcut(shortcutSetDataLinkNameEvent.ShortcutName, shortcutSetDataLinkNameEvent);

            var shortcutSetDatalinkCommnetEvent = new ShortcutEventArgs {
                IsLogged = false, ShortcutName = "set_datalink"
            };

            shortcutSetDatalinkCommnetEvent.SetValue("datalink_key", sourceDestinationComment);
            shortcutSetDatalinkCommnetEvent.SetValue("datalink_value", colComment);
            shortCuts.TriggerShortcut(shortcutSetDatalinkCommnetEvent.ShortcutName, shortcutSetDatalinkCommnetEvent);
        }

        /// <summary>
        /// Returns null when there are no row models. Otherwise it returns a "rowopts" element with
        /// one "rowopt" child per non-null model; null models are skipped without a placeholder.
        /// </summary>
        public XElement SerializeRowOptions()
        {
            if ((TheSwitcherPaneData.RowModels == null) || (TheSwitcherPaneData.RowModels.Count == 0))
                return null;

            var xeRowOpts = new XElement("rowopts");
            TheSwitcherPaneData.RowModels.ForEach(rowOptModel =>
            {
                if (rowOptModel != null)
                {
                    // Rows at or beyond SourcesCount count as positioning/bordering rows. For them
                    // the stored selection is -1 unless the colour-group override below applies.
                    var bRowSuppportsPositioningBordering = rowOptModel.RowIndex >= TheSwitcherPaneData.SourcesCount;

                    // True only after the switcher finished loading, for a source row, while
                    // StartedSaveOnVirtualIndex is not -1. Combined with an attached colour input
                    // source, it writes the colour group's source index and an active flag instead
                    // of the model's own selection.
                    var bIgnoreVirtualInputHardware = Switcher.bFinishedLoading && !bRowSuppportsPositioningBordering
                                                && !(TheSwitcherPaneData.StartedSaveOnVirtualIndex == -1);

                    // ElementAt uses the model's RowIndex, so ListOfSwitcherRows must have an
                    // entry at every RowIndex found in RowModels.
                    var bIsUsingColorGroup = this.ListOfSwitcherRows.ElementAt(rowOptModel.RowIndex).ColorInputSource != null;

                    var bIsRowOptModelActive = false;
                    var nSelectedColorIndex = -1;

                    // IsActive and SelectedColorIndex are read through
                    // NetUtilities.InvokeIfNecessary. The locals start as false and -1, and the
                    // attributes below use whatever the delegate wrote into them.
                    NetUtilities.InvokeIfNecessary(()=>
                    {
                        bIsRowOptModelActive = rowOptModel.IsActive;
                        nSelectedColorIndex = rowOptModel.SelectedColorIndex;
                    });

                    // SelectedRowIndex example: on an active source row with colour index 3 and no
                    // override, it is 3. If the model is inactive, or the row is at or beyond
                    // SourcesCount, it is -1. With the override and a colour source of index 5, it
                    // is 5 and IsActive is written as true. The position child is built with
                    // bSerialize true, so it carries the borders list.
                    xeRowOpts.Add(new XElement("rowopt",
                                new XAttribute("KeepAspectRatio", rowOptModel.Positioning.KeepAspectRatio),
                                new XAttribute("PositioningEnabled", rowOptModel.Positioning.IsPositioningEnabled),
                                new XAttribute("CropEnabled", rowOptModel.Positioning.IsCropEnabled),
                                new XAttribute("TrackingEnabled", rowOptModel.Positioning.IsTrackingEnabled),
                                new XAttribute("IsApplyToCompsEnabled", rowOptModel.Positioning.IsApplyToCompsEnabled),
                                new XAttribute("SelectedRowIndex", bIgnoreVirtualInputHardware && bIsUsingColorGroup ?
                                    this.ListOfSwitcherRows.ElementAt(rowOptModel.RowIndex).ColorInputSource.Index :
                                    ((bRowSuppportsPositioningBordering || !bIsRowOptModelActive) ? -1 : nSelectedColorIndex)),
                                new XAttribute("IsActive", bIgnoreVirtualInputHardware && bIsUsingColorGroup || (bIsRowOptModelActive == true)),
                                new XAttribute("IsBorderEnabled", rowOptModel.Positioning.IsBorderEnabled),
                                RetrievePositioningData(rowOptModel.Positioning, bSerialize: true)));
                }
            });

            // The element is returned even when every model was null, in which case it has no
            // children.
            return xeRowOpts;
        }

        /// <summary>
        /// Builds the neutral position: scale 1.0, zero offsets, crops and rotations, and
        /// track_from -1, meaning no tracking source.
        /// </summary>
        public static XElement CreateDefaultPositionData()
        {
            return (new XElement("position", 
                                    new XAttribute("track_from", "-1"),
                                    new XAttribute("scale_x", "1.0"),
                                    new XAttribute("scale_y", "1.0"),
                                    new XAttribute("offset_x", "0.0"),
                                    new XAttribute("offset_y", "0.0"),
                                    new XAttribute("crop_left", "0.0"),
                                    new XAttribute("crop_right", "0.0"),
                                    new XAttribute("crop_top", "0.0"),
                                    new XAttribute("crop_bottom", "0.0"),
                                    new XAttribute("crop_smooth_horizontal", 0.0d),
                                    new XAttribute("crop_smooth_vertical", 0.0d),
                                    new XAttribute("rotation_x", "0.0"),
                                    new XAttribute("rotation_y", "0.0"),
                                    new XAttribute("rotation_z", "0.0")));
        }

        /// <summary>
        /// Starts from the default position element and overwrites each transform attribute from
        /// the positioning. bSerialize true adds a "borders" child for persistence; false writes a
        /// single flat "border_name" attribute, which is the form LoadRowOptPositioningPrevValues
        /// sends to the simulated input.
        /// </summary>
        public static XElement RetrievePositioningData<T>(T positioning, bool bSerialize)
                       where T : IPositioning
        {
            var xePositioningData = CreateDefaultPositionData();

            xePositioningData.SetAttributeValue("offset_x", positioning.Position.X);
            xePositioningData.SetAttributeValue("offset_y", positioning.Position.Y);
            xePositioningData.SetAttributeValue("scale_x", positioning.Scale.Horizontoal);
            xePositioningData.SetAttributeValue("scale_y", positioning.Scale.Vertical);
            xePositioningData.SetAttributeValue("rotation_x", positioning.Rotation.X);
            xePositioningData.SetAttributeValue("rotation_y", positioning.Rotation.Y);
            xePositioningData.SetAttributeValue("rotation_z", positioning.Rotation.Z);
            // Crop values are divided by 100, so a left crop of 25 is written as 0.25.
            xePositioningData.SetAttributeValue("crop_left", positioning.Crop.Left / 100d);
            xePositioningData.SetAttributeValue("crop_right", positioning.Crop.Right / 100d);
            xePositioningData.SetAttributeValue("crop_top", positioning.Crop.Top / 100d);
            xePositioningData.SetAttributeValue("crop_bottom", positioning.Crop.Bottom / 100d);
            // The single Feather value is written to both the horizontal and the vertical
            // smoothing attribute.
            xePositioningData.SetAttributeValue("crop_smooth_horizontal", positioning.Crop.Feather);
            xePositioningData.SetAttributeValue("crop_smooth_vertical", positioning.Crop.Feather);
            // When tracking is disabled, -1 is written whatever TrackingSource holds.
            xePositioningData.SetAttributeValue("track_from", positioning.IsTrackingEnabled ? positioning.TrackingSource : -1);

            // The borders child holds the enabled flag, the selected index and one "border" per
            // preset. A preset with an empty file name gets a "border" with no path attribute, and
            // a null preset collection leaves "borders" without children, because XElement ignores
            // null content.
            if (bSerialize == true)
                xePositioningData.Add(new XElement("borders", new XAttribute("enabled", positioning.IsBorderEnabled),
                                                              new XAttribute("selected_index", positioning.BorderIndex),
                                                              positioning.BorderPresets ==  null ? null : 
                                                              from x in positioning.BorderPresets 
                                                              select new XElement("border", 
                                                              string.IsNullOrEmpty(x.Filename) ? null : new XAttribute("path", x.Filename))));
           else
                xePositioningData.SetAttributeValue("border_name", positioning.IsBorderEnabled ? positioning.BorderPath : String.Empty);

            // The layer priority is written in both modes, after the border data.
            xePositioningData.SetAttributeValue("layer_priority", positioning.ZIndex);

            return xePositioningData;
        }


        /// <summary>
        /// Pushes every row model's current positioning into the simulated input as flat position
        /// data. The copies run between BeginChanges and FinishChanges.
        /// </summary>
        internal void LoadRowOptPositioningPrevValues()
        {
            var simInputData = TheSwitcherPaneData.OutSimInpData;

            //Start the message transaction in order to avoid several invokation of DataStoreXMLMessageContent::Invoke()
            SwitcherOutXmlMsg.BeginChanges();

            // Positionings are collected first, so the target number comes from the list position,
            // not from RowIndex. The model at position 0 goes to 1 and the one at position 2 goes
            // to 3.
            var ListXENamePerPositioning = new List<IPositioning>();
            TheSwitcherPaneData.RowModels.ForEach(rowOptModel =>
            {
                ListXENamePerPositioning.Add(rowOptModel.Positioning);
            });

            foreach (var switcherTuple in ListXENamePerPositioning
                                          .Select((x, i) => new { Value = x, Index = i }))
            {
                // A null positioning is skipped but still uses up its index, so later rows keep
                // their one-based targets.
                if (switcherTuple.Value != null)
                simInputData.CopySourceABCDPositionData(RetrievePositioningData<IPositioning>
                    (switcherTuple.Value, false), switcherTuple.Index + 1, false);
            }

            //Complete the message persistence in case there were any changes in the prev simulated input values
            SwitcherOutXmlMsg.FinishChanges();
        }

        /// <summary>
        /// Proceeds only when "rowopts" exists, has children, and every "rowopt" carries
        /// attributes. Any other shape leaves the current row options unchanged.
        /// </summary>
        public void DeserializeRowOptionsColorGroup(XElement xeStartup)
        {
            if ((xeStartup != null) && (xeStartup.Element("rowopts") != null) && (xeStartup.Element("rowopts").HasElements)
                && (xeStartup.Element("rowopts").Elements("rowopt").All(xe => xe.HasAttributes)))
            {
                // Only the "simulated_input" element under "siminp" is handed to colour-group
                // loading; without it nothing is loaded.
                var xeSimInp = xeStartup.Element("siminp").Element("simulated_input");
                if (xeSimInp != null)
                {
                    var xeRowOpts = xeStartup.Element("rowopts");
                    if (xeRowOpts != null)
                    {
                        // Non-main panes load positioning data before colour groups, while the
                        // main pane loads colour groups only.
                        if (!IsMain)
                            LoadRowOptionsPositioningData(xeRowOpts);

                        LoadRowOptionsColorGroups(xeRowOpts, xeSimInp);
                    }
                }
            }
        }

        /// <summary>
        /// The "switcher_saveall" handler attached in SetupSave only queues _saveAction, so this
        /// call returns before any state is saved.
        /// </summary>
        internal void TriggerUndoRedoSaveAll()
        {
            var eaSaveAll = new ShortcutEventArgs { ShortcutName = "switcher_saveall" };
            shortCuts.TriggerShortcut(eaSaveAll.ShortcutName, eaSaveAll, ShortcutProcessing.NonBlocking);
        }

        /// <summary>
        /// UndoStack and RedoStack are static, so every SwitcherViewModel pushes into the same
        /// history.
        /// </summary>
        private static void UndoStackPush(Dictionary<int, XElement> pushItem)
        {
            UndoStack.Push(pushItem);
        }

        private static void RedoStackPush(Dictionary<int, XElement> pushItem)
        {
            RedoStack.Push(pushItem);
        }

        /// <summary>
        /// Builds _saveAction and attaches a "switcher_saveall" handler that adds it to
        /// SwitcherUndoRedoSaveMessages. The action runs when that collection is processed, not
        /// inside the handler.
        /// </summary>
        private void SetupSave()
        {
            _saveAction = () => 
            { 
                IsUndoRedoSavingAll = true;
                // When redo history exists, its top entry moves back onto the undo stack and the
                // rest of the redo history is dropped. With an empty redo stack, the undo stack is
                // left untouched here.
                if (RedoStack.Count() != 0)
                {
                    if ((RedoStack.Count() != 0))
                        UndoStackPush(RedoStack.Pop());
                    RedoStack.Clear();
                }
                // Fires "<SwitcherName>_save" for each view model; a switcher named X gets
                // "X_save". AbortUndoRedo is checked per model, so setting it mid-loop stops the
                // remaining saves.
                Switcher.ListOfTheSwitcherViewModels.ForEach(model =>
                {
                    var switcherStateChanged = model.SwitcherName.ToString() + "_save";
                    if (AbortUndoRedo == false)
                    {
                        var eventArgs = new ShortcutEventArgs(switcherStateChanged, true);
                        shortCuts.TriggerShortcut(switcherStateChanged, eventArgs, 
                            ShortcutProcessing.NonBlocking);

                    }
                });

                // The save-state flags are reset only once loading has finished, so saves made
                // during loading keep their urss type and origin.
                if (Switcher.bFinishedLoading)
                {
                    if (AnyMainMEPresetChanged)
                        AnyMainMEPresetChanged = false;

                    UndoRedoAddedToDict = false;
                    urss.URST = UndoRedoSaveState.UndoRedoSaveType.None;
                    urss.SICT = SaveOriginatingFrom.None;
                }
                // NoLimit is raised only when both stacks hold entries; otherwise RedoLimit is
                // raised, even when it is the undo stack that is empty.
                if (UndoStack.Count() != 0 && RedoStack.Count() != 0)
                    OnUndoRedoChanged(new UndoRedoChangedEventArgs(UndoRedoChangedEventArgs.UndoRedoAction.NoLimit));
                else
                    OnUndoRedoChanged(new UndoRedoChangedEventArgs(UndoRedoChangedEventArgs.UndoRedoAction.RedoLimit));                

                if (IsUndoRedoSavingAll) 
                {
                    // Schedules the deferred save 150 ms later.
                    DeferSaving.Defer(TimeSpan.FromMilliseconds(150));                                                          
                }
                
            };

            shortCuts.AttachToShortcut("switcher_saveall", (s, e) => 
            {
                SwitcherUndoRedoSaveMessages.Add(_saveAction);
            });
        }
        /// <summary>
        /// Captures this pane's current preset and simulated-input XML and records the preset in
        /// the shared stacks. The main pane starts or extends the history. Other panes merge their
        /// state into the entry the main pane already pushed, under their own VirtualInputIndex.
        /// </summary>
        private void OnShortcutSave(Object sender, ShortcutEventArgs e)
        {
            bool whyAreYouSaving = true;
            _isShortCutSaving = true;
            XElement currentState = null;
            XElement currentXMLState = null;
            GetPresetState(ref currentState, ref currentXMLState);
            var weNeedToSaveAll = ShouldSaveAllMaMEsState();
            // whyAreYouSaving is set to true just above, so this block runs on every call whatever
            // the other two terms give.
            if (whyAreYouSaving|| weNeedToSaveAll || urss.URST == UndoRedoSaveState.UndoRedoSaveType.None)
            {
                AnyMainMEPresetChanged = true;
                if (IsMain)
                {
                    // With no undo/redo save type pending, the main pane restarts the history: the
                    // undo stack is cleared and then holds only the current state.
                    if (urss.URST == UndoRedoSaveState.UndoRedoSaveType.None)
                    {                      
                        UndoStack.Clear();
                        UndoStackPush(new Dictionary<int, XElement> { { VirtualInputIndex, currentState } });
                    }
                    else
                    {
                        // During a SaveUndo, the main pane's current state goes onto the redo
                        // stack so the undone step can be redone.
                        if(urss.URST == UndoRedoSaveState.UndoRedoSaveType.SaveUndo)
                            RedoStackPush(new Dictionary<int, XElement> { { VirtualInputIndex, currentState } });
                        else
                        {
                            // Other save types push a new undo entry. The MainSourceA annotation
                            // marks its origin; SetupUndo treats entries without a string
                            // annotation differently.
                            UndoStackPush(new Dictionary<int, XElement> { { VirtualInputIndex, currentState } });
                            if (urss.SICT == SaveOriginatingFrom.MainSourceA && urss.URST == UndoRedoSaveState.UndoRedoSaveType.SaveA2)
                                UndoStack.Peek().First().Value.AddAnnotation(SaveOriginatingFrom.MainSourceA.ToString());
                            else if (urss.SICT == SaveOriginatingFrom.MainPresetLoad && urss.URST == UndoRedoSaveState.UndoRedoSaveType.None)
                                UndoStack.Peek().First().Value.AddAnnotation(SaveOriginatingFrom.MainPresetLoad.ToString());

                        }
                    }

                }
                else
                {
                    // In a SaveUndo, this pane's state joins the top redo entry. Dictionary.Add
                    // requires this VirtualInputIndex to be absent from that entry. A new entry is
                    // pushed only when the redo stack is empty.
                    if (urss.URST == UndoRedoSaveState.UndoRedoSaveType.SaveUndo)
                    {
                        if (RedoStack.Count() != 0)
                        {
                            RedoStack.Peek().Add(VirtualInputIndex, currentState);
                        }
                        else
                            RedoStackPush(new Dictionary<int, XElement> { { VirtualInputIndex, currentState } });

                    }
                    else
                    {
                        // Otherwise the state is added to, or replaces, this pane's slot in the
                        // top undo entry. With an empty undo stack nothing is recorded and
                        // Switcher.DebuggerBreak is called.
                        if (UndoStack.Count() != 0)
                        {
                            var peekItem = UndoStack.Peek();
                            if (!peekItem.ContainsKey(VirtualInputIndex))
                                peekItem.Add(VirtualInputIndex, currentState);
                            else
                                peekItem[VirtualInputIndex] = currentState;
                        }
                        else
                        {
                            Switcher.DebuggerBreak();
                        }
                    }
                }
            }
            // The last saved preset and simulated input are remembered only for save types other
            // than SaveUndo and None.
            if (urss.URST != UndoRedoSaveState.UndoRedoSaveType.SaveUndo && urss.URST != UndoRedoSaveState.UndoRedoSaveType.None)
            {
                _previousSavedPreset = currentState;
                _previousSavedSimInp = currentXMLState;
            }
            _isShortCutSaving = false;
        }

        /// <summary>
        /// Builds UndoAction and attaches "switcher_undo", which does not call the action directly.
        /// Instead it clicks BtnExpanderUndo, and only when that button is visible.
        /// </summary>
        private void SetupUndo()
        {

            UndoAction = () =>
            { 
                Undoing = true;
                // This is a bool: true when any pane's state differs from its last save.
                var listOfChangedViewModels = Switcher.ListOfTheSwitcherViewModels
                    .Any(switMod => switMod.IsCurrentSwitcherStateChanged());

                // Duplicates are removed before the counts are checked. Undo proceeds when entries
                // remain or some pane has unsaved changes.
                RemoveUndoRedoDuplicate(UndoStack);
                if (UndoStack.Count() > 0 || (UndoStack.Count() == 0 && listOfChangedViewModels ))
                {
                    // The origin is MainSourceA when unsaved changes exist, otherwise Other; the
                    // branches below depend on it.
                    urss.SICT = listOfChangedViewModels?SaveOriginatingFrom.MainSourceA:SaveOriginatingFrom.Other;
                    bool stackEmpty = RedoStack.Count() == 0;
                    bool noRedoSave = false;
                    if (stackEmpty)
                    {
                        // With an empty redo stack and no unsaved changes, the top entry is
                        // normally popped and loaded. If there is more than one entry and the top
                        // lacks a string annotation, it is discarded and the next entry is popped,
                        // loaded and pushed to redo. Example: with [C unannotated, B, A], C is
                        // dropped and B is loaded and stored as the redo entry, leaving [A].
                        if (urss.SICT == SaveOriginatingFrom.Other)
                        {
                            if (UndoStack.Count() != 0)
                            {
                                bool firstDiscarded = false;
                                //if the first preset that is going to be pushed in the undo stack is before a previous load preset push and 
                                //it wasn't saved by the user push the next preset and discard the first one
                                if(UndoStack.Count() != 1)
                                {
                                    var item = UndoStack.Peek().First();
                                    if (item.Value.Annotation<string>() == null )
                                    {
                                        UndoStack.Pop();
                                        if (UndoStack.Count() != 0)
                                        {
                                            RedoStackPush(urss.PresetsToSave = UndoStack.Pop());
                                        }
                                        stackEmpty = false;
                                        firstDiscarded = true;
                                    }
                                }
                                if (!firstDiscarded)
                                    urss.PresetsToSave = UndoStack.Pop();
                            }
                        }
                        else
                        {
                            // With unsaved changes, the latest entry moves to redo, then the one
                            // below is deduplicated, popped, loaded and also pushed to redo.
                            // stackEmpty becomes false so it is not pushed a second time below.
                            if (UndoStack.Count() != 0)
                            {
                                RedoStackPush(UndoStack.Pop());
                                if (UndoStack.Count() != 0)
                                {
                                    RemoveUndoRedoDuplicate(UndoStack);
                                    RedoStackPush(urss.PresetsToSave = UndoStack.Pop());
                                }
                            }
                            stackEmpty = false;
                        }
                    }
                    else if (urss.SICT == SaveOriginatingFrom.Other)
                    {
                        // With redo history and no unsaved changes, the top redo entry is loaded
                        // and the rest is cleared. noRedoSave then pushes it back as the only redo
                        // entry; for example, redo [X, Y] loads X and leaves [X].
                        if (RedoStack.Count() != 0)
                            urss.PresetsToSave = RedoStack.Pop();
                        RedoStack.Clear();
                        noRedoSave = true;
                    }
                    else
                    {
                        if (UndoStack.Count() != 0)
                        {
                            // Right after a redo, the top undo entry is first moved to redo so the
                            // entry beneath it is the one loaded.
                            if (LastUndoRedoAction == UndoRedoLastAction.Redo)
                            {
                                RedoStackPush(UndoStack.Pop());
                                if (UndoStack.Count() != 0)
                                    RedoStackPush(urss.PresetsToSave = UndoStack.Pop());
                            }
                            else
                                RedoStackPush(urss.PresetsToSave = UndoStack.Pop());
                        }
                    }

                    // The per-pane undo shortcuts are fired between "switcher_ingminxml" and
                    // "switcher_startminxml", all non-blocking.
                    shortCuts.TriggerShortcut("switcher_ingminxml", new ShortcutEventArgs("switcher_ingminxml", true),
                        ShortcutProcessing.NonBlocking);

                    Switcher.ListOfTheSwitcherViewModels.ForEach(model =>
                    {
                        // Fires "<SwitcherName>_undo" per pane and stops once AbortUndoRedo is set
                        // or Undoing is cleared.
                        var switcherStateChanged = model.SwitcherName.ToString() + "_undo";
                        if (AbortUndoRedo == false && Undoing == true)
                        {
                            var eventArgs = new ShortcutEventArgs(switcherStateChanged, true);
                            shortCuts.TriggerShortcut(switcherStateChanged, eventArgs,
                                ShortcutProcessing.NonBlocking);
                        }
                    });
                    
                    // The loaded entry is pushed onto redo here only in the two paths that did not
                    // already store it there.
                    if (stackEmpty || noRedoSave)
                    {
                        if (urss.PresetsToSave != null)
                            RedoStackPush(urss.PresetsToSave);
                    }

                    // UndoLimit is raised whenever either stack is empty after this undo.
                    if (UndoStack.Count() != 0 && RedoStack.Count() != 0)
                        OnUndoRedoChanged(new UndoRedoChangedEventArgs(UndoRedoChangedEventArgs.UndoRedoAction.NoLimit));
                    else
                        OnUndoRedoChanged(new UndoRedoChangedEventArgs(UndoRedoChangedEventArgs.UndoRedoAction.UndoLimit));
                    // The save type and origin are reset so the next save starts from the None
                    // case.
                    urss.URST = UndoRedoSaveState.UndoRedoSaveType.None;
                    urss.SICT = SaveOriginatingFrom.None;
                
                    shortCuts.TriggerShortcut("switcher_startminxml", new ShortcutEventArgs("switcher_startminxml", true),
                        ShortcutProcessing.NonBlocking);

                    // Schedules the deferred undo 250 ms later. LastUndoRedoAction is then
                    // recorded for the Redo check in the next undo.
                    DeferUndoing.Defer(TimeSpan.FromMilliseconds(250));
                    LastUndoRedoAction = UndoRedoLastAction.Undo;

                    return;
                }
                // Nothing to undo: Undoing is cleared and UndoLimit is raised without touching the
                // stacks.
                Undoing = false;
                OnUndoRedoChanged(new UndoRedoChangedEventArgs(UndoRedoChangedEventArgs.UndoRedoAction.UndoLimit));
            };

            shortCuts.AttachToShortcut("switcher_undo", (s, e) =>
            {
                if (Switcher.BtnExpanderUndo.Visibility == Visibility.Visible)
                {
                    Switcher.BtnExpanderUndo.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                }

            });
        }

        /// <summary>
        /// On the main pane with origin Other, _saveAction first runs synchronously with the type
        /// set to SaveUndo, so the save shortcuts it fires see that type. Every pane then loads its
        /// undo/redo preset.
        /// </summary>
        private void OnShortcutUndo(Object sender, ShortcutEventArgs e)
        {
            if (IsMain )
            {
                if (urss.SICT == SaveOriginatingFrom.Other)
                {
                    urss.URST = UndoRedoSaveState.UndoRedoSaveType.SaveUndo;
                    _saveAction.Invoke();
                }
                
            }
            LoadUndoRedoPreset();
        }
    }
}
