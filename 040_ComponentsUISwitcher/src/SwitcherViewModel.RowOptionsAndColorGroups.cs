/*
 * Part of the switcher view model that moves row settings between XML and the pane data, and that
 * drives switcher changes through the shortcuts service. Row options elements are matched to rows
 * by their position. The positioning loader copies crop, scale, rotation, tracking and border
 * values into each RowOptionsModel. The color group loader reads each row's source from the
 * simulated input XML, calls SyncColorGroupsAtStartUp, and fires per-row select_color_group
 * shortcuts. Both loaders check the composition status and the per-row apply-to-composition flag
 * held in _compositions. The other members forward properties to TheSwitcherPaneData, expose
 * shortcut children and commands, change the FTB T-bar speed during a transition, and swap program
 * and preview sources inside one begin/finish batch of shortcuts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using Components.UI.Controls;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Models;
using Components.UI.VideoControls.Interfaces;
using Framework.UI;
using Delegate = Components.UI.Shortcuts.Delegate;
using ShortcutEventArgs = Components.UI.Shortcuts.ShortcutEventArgs;

namespace Components.UI.Switcher
{
    /// <summary>
    /// More OgranizedCode View Model class for the Switcher User Control.
    /// </summary>
    public sealed partial class SwitcherViewModel : ViewModelBase,
        ISwitcherViewModel,
        IPreviewModeSupport,
        IShortcutProvider,
        ISwitcherPane
    {
        #region Undo Redo

        /// <summary>
        /// Writes Source into the simulated input element for row Index, changing only a value that
        /// differs. The newer format keeps program and preview on the main_source and
        /// preview_source attributes, so it handles only rows A and B. The older format has one
        /// child element per row, source_a to source_d, each with a source attribute. Example: with
        /// Index equal to Row.B, preview_source "3" and Source "5", preview_source becomes "5".
        /// With Index equal to Row.C, the newer format changes nothing.
        /// </summary>
        private static void UndoRedoSave_SyncColorGroups(XElement xeSimInp, int Index, string Source)
        {
            //Update new tag attributes value
            if (xeSimInp.IsXAttributeExist("preview_source") && xeSimInp.IsXAttributeExist("main_source"))
            {
                if (Index == (int)Row.A &&
                    xeSimInp.Attribute("main_source").Value.NotEquals(Source))
                {
                    xeSimInp.SetAttributeValue("main_source", Source);
                }

                if (Index == (int)Row.B &&
                    xeSimInp.Attribute("preview_source").Value.NotEquals(Source))
                {
                    xeSimInp.SetAttributeValue("preview_source", Source);
                }
            }
            else //For Supporting Old Input Format
            {

                // Older format: picks the child element that belongs to this row. When that
                // element is absent, xeSource stays null and nothing is written.
                XElement xeSource = null;
                if (Index == (int)Row.A && xeSimInp.Element("source_a") != null)
                {
                    xeSource = xeSimInp.Element("source_a");
                }

                if (Index == (int)Row.B && xeSimInp.Element("source_b") != null)
                {
                    xeSource = xeSimInp.Element("source_b");
                }

                if (Index == (int)Row.C && xeSimInp.Element("source_c") != null)
                {
                    xeSource = xeSimInp.Element("source_c");
                }

                if (Index == (int)Row.D && xeSimInp.Element("source_d") != null)
                {
                    xeSource = xeSimInp.Element("source_d");
                }

                if (xeSource != null && xeSource.Attribute("source").Value.NotEquals(Source))
                {
                    xeSource.SetAttributeValue("source", Source);
                }
            }
        }

        /// <summary>
        /// Returns true only when the undo and redo expander buttons are both visible and both
        /// enabled. The result is written inside the delegate passed to
        /// NetUtilities.InvokeIfNecessary, so the returned value reflects the buttons only once
        /// that delegate has run.
        /// </summary>
        private static bool IsUndoRedoNoLimit()
        {
            bool IsUndoRedoNoLimit = false;
            NetUtilities.InvokeIfNecessary(() =>
            {
                IsUndoRedoNoLimit = Switcher.BtnExpanderUndo.IsVisible && Switcher.BtnExpanderUndo.IsEnabled &&
                              Switcher.BtnExpanderRedo.IsVisible && Switcher.BtnExpanderRedo.IsEnabled;
            });

            return IsUndoRedoNoLimit;
        }

        #endregion Undo Redo

        #region load rowopts Xml
        /// <summary>
        /// Resets the A to D positioning data of the outgoing simulated input. No row model is
        /// touched here.
        /// </summary>
        internal void LoadRowOptPositioningDefaultValues()
        {
            var simInp = TheSwitcherPaneData.OutSimInpData;
            ResetSourceABCDPositioningData(simInp);
        }

        /// <summary>
        /// Ignores any element whose local name is not rowopts. Otherwise it copies each child's
        /// positioning settings into the row model at the same position.
        /// </summary>
        internal void LoadRowOptionsPositioningData(XElement xeRowOpts)
        {
            if (xeRowOpts.Name.LocalName.Equals("rowopts"))
            {
                // Children map to rows by position, so the first child is row 0. Children beyond
                // RowModels.Count get a null RowOpt and are skipped.
                foreach (var i in xeRowOpts.Elements().Select((x, i) => new { Value = x, Index = i }))
                {
                    RowOptionsModel RowOpt = null;

                    if (i.Index < TheSwitcherPaneData.RowModels.Count())
                    {
                        RowOpt = TheSwitcherPaneData.RowModels.ElementAt(i.Index);
                    }

                    {
                        // A row is loaded unless an automatic composition start is in progress and
                        // the row is not set to apply to compositions. The compositions calls take
                        // a 1-based row number, so row 0 is passed as 1.
                        if (_compositions.CompositionActinStatus != CompositionEventArgs.CompositionAction.AutoStarted ||
                            _compositions.GetRowApplyToComp(i.Index + 1))
                        {
                            // Positioning is loaded only for switchers that are not the main one.
                            if (!IsMain)
                                if (RowOpt != null)
                                {
                                    RowOpt.Positioning.KeepAspectRatio =
                                        i.Value.Attribute("KeepAspectRatio").GetXAttrValueOrDefault(true);
                                    RowOpt.Positioning.IsPositioningEnabled =
                                        i.Value.Attribute("PositioningEnabled").GetXAttrValueOrDefault(false);
                                    RowOpt.Positioning.IsCropEnabled =
                                    i.Value.Attribute("CropEnabled").GetXAttrValueOrDefault(false);
                                    // During an automatic composition start, the flag held by
                                    // _compositions wins. Otherwise the XML value is used, with
                                    // true when it is missing, and it is written back to
                                    // _compositions so that both agree.
                                    if (_compositions.CompositionActinStatus ==
                                        CompositionEventArgs.CompositionAction.AutoStarted)
                                        RowOpt.Positioning.IsApplyToCompsEnabled =
                                            _compositions.GetRowApplyToComp(i.Index + 1);
                                    else
                                    {
                                        RowOpt.Positioning.IsApplyToCompsEnabled =
                                            i.Value.Attribute("IsApplyToCompsEnabled").GetXAttrValueOrDefault(true);
                                        _compositions.SetRowApplyToComp(i.Index + 1,
                                            RowOpt.Positioning.IsApplyToCompsEnabled);
                                    }
                                        
                                    // The position child holds the tracking source, offsets,
                                    // scale, rotation, crop, layer priority and borders read
                                    // below.
                                    XElement xPos = i.Value.Element("position");
                                    RowOpt.Positioning.TrackingSource =
                                        xPos.Attribute("track_from").GetXAttrValueOrDefault(0);
                                    RowOpt.Positioning.IsTrackingEnabled =
                                        i.Value.Attribute("TrackingEnabled").GetXAttrValueOrDefault(false);

                                    // A missing offset attribute gives 0 for that axis, so a
                                    // position element without offsets places the row at the
                                    // origin.
                                    RowOpt.Positioning.Position = new PointF(
                                        xPos.IsXAttributeExist("offset_x") ? (float?)xPos.Attribute("offset_x") ?? 0 : 0,
                                        xPos.IsXAttributeExist("offset_y") ? (float?)xPos.Attribute("offset_y") ?? 0 : 0);
                                    // Scale defaults to 1 on each axis, and rotation defaults to 0
                                    // on each axis.
                                    RowOpt.Positioning.Scale = new Components.UI.Switcher.Interfaces.Entities.Scale
                                    {
                                        Horizontoal = xPos.Attribute("scale_x").GetXAttrValueOrDefault(1d),
                                        Vertical = xPos.Attribute("scale_y").GetXAttrValueOrDefault(1d)
                                    };
                                    RowOpt.Positioning.Rotation = new Components.UI.Switcher.Interfaces.Entities.Rotation
                                    {
                                        X = xPos.Attribute("rotation_x").GetXAttrValueOrDefault(0d),
                                        Y = xPos.Attribute("rotation_y").GetXAttrValueOrDefault(0d),
                                        Z = xPos.Attribute("rotation_z").GetXAttrValueOrDefault(0d)
                                    };
                                    // The crop edge values from XML are multiplied by 100, so a
                                    // crop_left of 0.25 becomes 25. Feather is copied without
                                    // scaling.
                                    RowOpt.Positioning.Crop = new Components.UI.Switcher.Interfaces.Entities.Crop
                                    {
                                        Left = xPos.Attribute("crop_left").GetXAttrValueOrDefault(0d) * 100,
                                        Top = xPos.Attribute("crop_top").GetXAttrValueOrDefault(0d) * 100,
                                        Right = xPos.Attribute("crop_right").GetXAttrValueOrDefault(0d) * 100,
                                        Bottom = xPos.Attribute("crop_bottom").GetXAttrValueOrDefault(0d) * 100,
                                        Feather = xPos.Attribute("crop_smooth_horizontal").GetXAttrValueOrDefault(0d)
                                    };
                                    // layer_priority becomes ZIndex, and it defaults to 0 when
                                    // missing.
                                    RowOpt.Positioning.ZIndex = xPos.Attribute("layer_priority").GetXAttrValueOrDefault(0);
                                    XElement xBorder = xPos.Element("borders");
                                    // Borders are read only while no composition is active and the
                                    // position element has a borders child.
                                    if (!Composition.IsCompositionActive && xBorder != null)
                                    {
                                        var xBorders = xBorder.Elements("border").ToArray();
                                        if (RowOpt.Positioning.BorderPresets != null)
                                        {
                                            // Only as many presets as min(border elements,
                                            // presets) are updated. With 3 border elements and 5
                                            // presets, presets 0 to 2 get new file names and
                                            // presets 3 and 4 keep theirs.
                                            for (int ib = 0;
                                                ib <
                                                Math.Min(xBorders?.Length ?? 0, RowOpt.Positioning.BorderPresets.Length);
                                                ib++)
                                            {
                                                // A border without a path attribute clears the
                                                // preset's file name to null.
                                                RowOpt.Positioning.BorderPresets[ib].Filename =
                                                    xBorders[ib].Attribute("path") == null
                                                        ? null
                                                        : xBorders[ib].Attribute("path").Value;
                                                // Each updated preset is deselected, so that only
                                                // the one at selected_index ends up selected below.
                                                RowOpt.Positioning.BorderPresets[ib].IsSelected = false;
                                            }

                                            // The explicit XAttribute casts require the enabled
                                            // and selected_index attributes to be present.
                                            // selected_index must also be a valid position in
                                            // BorderPresets.
                                            RowOpt.Positioning.IsBorderEnabled = (bool)xBorder.Attribute("enabled");
                                            RowOpt.Positioning.BorderIndex = (int)xBorder.Attribute("selected_index");
                                            RowOpt.Positioning.BorderPresets[RowOpt.Positioning.BorderIndex]
                                                .IsSelected = true;
                                        }
                                    }
                                }
                        }
                    }
                }
            }
        }
        #endregion

        #region load Switcher Xml
        /// <summary>
        /// Used for settings values read from the doc file.
        /// Can be usedful when we want to make sense of the data.
        /// </summary>
        internal void LoadRowOptionsColorGroups(XElement xeRowOpts, XElement xeSimulatedInput)
        {
            // For each row options child, this finds the row's source in the simulated input XML
            // and updates the button color group info. It then syncs and selects the row's color
            // group through shortcuts.
            foreach (var i in xeRowOpts.Elements().Select((x, i) => new { Value = x, Index = i }))
            {
                RowOptionsModel RowOpt = null;

                if (i.Index < TheSwitcherPaneData.RowModels.Count())
                {
                    RowOpt = TheSwitcherPaneData.RowModels.ElementAt(i.Index);
                }


                if (RowOpt != null)
                {
                    // Builds the row suffix used in shortcut ids: index 0 gives _a, 1 gives _b, 2
                    // gives _c and 3 gives _d. Index 4 or more gives an empty string, and the
                    // check that follows skips that row.
                    string makeRowSelectionRowKey = i.Index == 0 ? "_a" : (i.Index == 1) ? "_b" : (i.Index == 2) ? "_c" : (i.Index == 3) ? "_d" : string.Empty;

                    if (!makeRowSelectionRowKey.IsNOTNullOrEmptyOrEmptySpace())
                        continue;

                    {
                        // Uses the same composition check as the positioning loader: it skips the
                        // row only during an automatic composition start when the row does not
                        // apply to compositions.
                        if (_compositions.CompositionActinStatus != CompositionEventArgs.CompositionAction.AutoStarted ||
                            _compositions.GetRowApplyToComp(i.Index + 1))
                        {
                            // -1 stands for no color group. It is the value sent when the row has
                            // no SelectedRowIndex, and SyncColorGroupsAtStartUp ignores it.
                            int ColorIndex = -1;

                            // Rows whose RowIndex is not below SourcesCount are skipped entirely.
                            if (RowOpt.RowIndex < TheSwitcherPaneData.SourcesCount)
                            {
                                string InputIndex = string.Empty;

                                if (xeSimulatedInput != null)
                                {
                                    // The main switcher reads rows A and B from the main_source
                                    // and preview_source attributes, so its rows C and D get no
                                    // source. Other switchers read the source_a to source_d child
                                    // elements.
                                    if (IsMain)
                                    {
                                        if (i.Index == (int)Row.A && xeSimulatedInput.Attribute("main_source") != null)
                                        {
                                            InputIndex = xeSimulatedInput.Attribute("main_source").Value;
                                        }

                                        if (i.Index == (int)Row.B && xeSimulatedInput.Attribute("preview_source") != null)
                                        {
                                            InputIndex = xeSimulatedInput.Attribute("preview_source").Value;
                                        }
                                    }
                                    else
                                    {
                                        XElement xeSource = null;

                                        if (i.Index == (int)Row.A && xeSimulatedInput.Element("source_a") != null)
                                        {
                                            xeSource = xeSimulatedInput.Element("source_a");
                                        }

                                        if (i.Index == (int)Row.B && xeSimulatedInput.Element("source_b") != null)
                                        {
                                            xeSource = xeSimulatedInput.Element("source_b");
                                        }

                                        if (i.Index == (int)Row.C && xeSimulatedInput.Element("source_c") != null)
                                        {
                                            xeSource = xeSimulatedInput.Element("source_c");
                                        }

                                        if (i.Index == (int)Row.D && xeSimulatedInput.Element("source_d") != null)
                                        {
                                            xeSource = xeSimulatedInput.Element("source_d");
                                        }

                                        // A blank source attribute leaves InputIndex empty, so the
                                        // color group info is not updated for that row.
                                        if (xeSource != null && xeSource.Attribute("source") != null)
                                            if (xeSource.Attribute("source").Value.IsNOTNullOrEmptyOrEmptySpace())
                                            {
                                                InputIndex = xeSource.Attribute("source").Value;
                                            }

                                        // Unless the load came from a tab change, this resets the
                                        // row's automation smoothness and speed. The method takes
                                        // a 1-based row number.
                                        if (LoadSwitcherXmlStatus != SwitcherViewModel.LoadSwitcherXml.FromTabChange)
                                            TheSwitcherPaneData.OutSimInpData.ResetSourceABCDAutomationSmoothnessAndSpeedByIndex(RowOpt.RowIndex + 1);
                                    }
                                    //TO Update the ColorGroup Data
                                    if (InputIndex.IsNOTNullOrEmptyOrEmptySpace())
                                    {
                                        // Updates the color group info of the row's named input
                                        // button for the source just read.
                                        UpdateSwitcherButtonColorGroupInfo(
                                            ListOfSwitcherRows.ElementAt(i.Index).RowNamedInput, InputIndex);
                                    }
                                }

                                // When SelectedRowIndex parses as an int, the color group is
                                // synced and selected. A value that does not parse skips the whole
                                // block, so no shortcut fires for that row.
                                if (i.Value.IsXAttributeExistAndNotNull("SelectedRowIndex"))
                                {
                                    if (int.TryParse(i.Value.Attribute("SelectedRowIndex").Value, out ColorIndex))
                                    {
                                        int rowIndex = i.Index;

                                        SyncColorGroupsAtStartUp(ColorIndex, rowIndex, VirtualInputIndex);

                                        // The shortcut id is the switcher name, then the row
                                        // suffix, then _select_color_group. TriggerShortcut runs
                                        // it with the index, and SetState stores that index as the
                                        // shortcut's state.
                                        string selectColorGroup = $"{SwitcherName.ToString()}{makeRowSelectionRowKey}_select_color_group";
                                        shortCuts.TriggerShortcut(selectColorGroup,
                                            new ShortcutEventArgs(selectColorGroup, ColorIndex));
                                        shortCuts.SetState(selectColorGroup, ColorIndex);
                                        // Looks up the column currently routed to this row in the
                                        // outgoing data. If the row is marked IsActive and that
                                        // column's module id differs from the source read from
                                        // XML, the row's named input shortcut is fired with the
                                        // current column's Id.
                                        Column currSourceColumn = _columnList.GetColumnByInternalSwitcherModuleId(TheSwitcherPaneData.OutSimInpData.GetSourceByIndex(rowIndex));
                                        if (currSourceColumn != null && i.Value.IsXAttributeExistAndNotNull("IsActive") && (bool)i.Value.Attribute("IsActive") == true && !InputIndex.Equals(currSourceColumn.SwitcherModuleId))
                                        {
                                            shortCuts.TriggerShortcut(ListOfSwitcherRows.ElementAt(i.Index).RowNamedInput,
                                                new ShortcutEventArgs(
                                                    ListOfSwitcherRows.ElementAt(i.Index).RowNamedInput, currSourceColumn.Id));

                                        }
                                    }
                                }
                                else
                                {
                                    // When there is no SelectedRowIndex, the color group shortcut
                                    // fires with -1 and no state is set.
                                    string selectColorGroup = $"{SwitcherName.ToString()}{makeRowSelectionRowKey}_select_color_group";
                                    shortCuts.TriggerShortcut(selectColorGroup,
                                        new ShortcutEventArgs(selectColorGroup, ColorIndex));

                                }
                            }
                        }
                    }

                }
            }
        }


        //Only For App Start or Preset Has Loaded for M/E
        public void SyncColorGroupsAtStartUp(int iColorIndex, int RowIndex, int VIIndex)
        {
            // Does nothing once Switcher.bLoadedAllSwitcherPreset is set, or for -1. Otherwise,
            // every row whose ColorInputSource.Index equals iColorIndex, and whose selected input
            // has a loaded column, is compared with row RowIndex. VIIndex is not read here.
            if (!Switcher.bLoadedAllSwitcherPreset && iColorIndex != -1)
            {
                ListOfSwitcherRows.ForEach(switRow =>
                {
                    if (switRow.ColorInputSource != null &&
                        switRow.ColorInputSource.Index == iColorIndex)
                    {
                        if (switRow.SelectedInput != null)
                        {
                            int iSelectedInput = switRow.SelectedInput.Value;
                            string sSelectedNameInput = switRow.SelectedNameInput;

                            //Make sure the Source has loaded

                            if (_columnList.GetColumnByColumnIndex(iSelectedInput) != null)
                            {
                                // Row RowIndex is refreshed only when both its SelectedInput and
                                // its SelectedNameInput differ from the matching row's. If only
                                // one of them differs, nothing is done for that match.
                                if (ListOfSwitcherRows.ElementAt(RowIndex).SelectedInput != iSelectedInput
                                && ListOfSwitcherRows.ElementAt(RowIndex).SelectedNameInput != sSelectedNameInput
                                )
                                {
                                    //Do it on a silent mode
                                    if (RowIndex == (int)Row.A)
                                    {
                                        // Assigns the row's outgoing source to itself. This passes
                                        // the unchanged value back through the property setter,
                                        // and the same is done for rows B, C and D below.
                                        TheSwitcherPaneData.OutSimInpData.SourceASource =
                                            TheSwitcherPaneData.OutSimInpData.SourceASource;
                                    }

                                    if (RowIndex == (int)Row.B)
                                    {
                                        TheSwitcherPaneData.OutSimInpData.SourceBSource =
                                            TheSwitcherPaneData.OutSimInpData.SourceBSource;
                                    }

                                    if (RowIndex == (int)Row.C)
                                    {
                                        TheSwitcherPaneData.OutSimInpData.SourceCSource =
                                            TheSwitcherPaneData.OutSimInpData.SourceCSource;
                                    }

                                    if (RowIndex == (int)Row.D)
                                    {
                                        TheSwitcherPaneData.OutSimInpData.SourceDSource =
                                            TheSwitcherPaneData.OutSimInpData.SourceDSource;
                                    }

                                    // Refreshes the row's button state and color group, then
                                    // schedules a preset save. DeferSaveToPreset is used when
                                    // connected to the switcher view; otherwise
                                    // DeferSaveToPresetAction is called with 100.
                                    UpdateSwitBtnStateAndColorGrp(RowIndex);

                                    if (_connectedToSwitcherView)
                                        DeferSaveToPreset();
                                    else
                                        DeferSaveToPresetAction(100);
                                }
                            }
                        }
                    }
                });

                // After the loop, the row model selects the color group even if no row matched.
                // This is guarded against a null list and against a RowIndex past its end.
                if (TheSwitcherPaneData.RowModels != null && RowIndex < TheSwitcherPaneData.RowModels.Count) TheSwitcherPaneData.RowModels.ElementAt(RowIndex).SelectColorGroup(iColorIndex);
            }
        }

        internal void ResetColorGroupsToDefaults()
        {
            // The main switcher resets two rows, _a and _b, and other switchers reset all four.
            // Each row's select_color_group shortcut is fired with -1.
            new List<string>() { "_a", "_b", "_c", "_d" }.Take(IsMain ? 2 : 4).ForEach(row =>
            {
                string selectColorGroup = $"{SwitcherName.ToString()}{row}_select_color_group";
                shortCuts.TriggerShortcut(selectColorGroup,
                    new ShortcutEventArgs(selectColorGroup, -1));
            });
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Backed by _virtualInputIndex and set only inside this class. LoadRowOptionsColorGroups
        /// passes it to SyncColorGroupsAtStartUp.
        /// </summary>
        public int VirtualInputIndex
        {
            get => _virtualInputIndex;
            private set => _virtualInputIndex = value;
        }

        /// <summary>
        /// Gets or sets the switcher type.
        /// </summary>
        public eSwitcherPaneType SwitcherPaneType
        {
            // Reads and writes go straight to TheSwitcherPaneData, with no change notification
            // here.
            get { return TheSwitcherPaneData.SwitcherPaneType; }
            private set { TheSwitcherPaneData.SwitcherPaneType = value; }
        }

        /// <summary>
        /// Gets or sets the switcher's functioning mode for configuring the background transition SourceA/B routings automatically.
        /// Safety has been implemented to set the same mode to both of the simulated inputs.
        /// </summary>
        public SwitcherConfigurationMode SwitcherPaneMode
        {
            get { return TheSwitcherPaneData.SwitcherPaneMode; }
            // Writes one mode to the pane data and to both the incoming and outgoing simulated
            // input data. LiveSet sets the outgoing background default effect to zoom, and any
            // other mode sets it to fade. Only Dsk mode makes each DSK model show its transition
            // with the background.
            internal set
            {
                SimulatedInputData simInpM = TheSwitcherPaneData.IncSimInpData;
                SimulatedInputData simOut = TheSwitcherPaneData.OutSimInpData;
                SwitcherConfigurationMode mode;
                TheSwitcherPaneData.IncSimInpData.SwitcherPaneMode = mode = TheSwitcherPaneData.SwitcherPaneMode = value;
                simOut.SwitcherPaneMode = mode = mode;
                simInpM.SwitcherPaneMode = mode;
                //For Backwards compatibility of MBCK when using liveset with classic switchers
                TheSwitcherPaneData.OutSimInpData.BCKDDefaultEffect = value == SwitcherConfigurationMode.LiveSet? "zoom" : "fade";
                TheSwitcherPaneData.DSKs.ForEach(model =>
                {
                    model.ShowTransitionWithBackground = value == SwitcherConfigurationMode.Dsk;
                });
            }
        }

        /// <summary>
        /// Gets or sets the switcher's instance name.
        /// </summary>
        public eLayerPrefix SwitcherName { get => TheSwitcherPaneData.SwitcherName; set => TheSwitcherPaneData.SwitcherName = value; }

        /// <summary>
        /// Gets or sets the switcher's SourceA.
        /// </summary>
        public eAllSwitcherSources eSourceA { get => TheSwitcherPaneData.eSourceA; set => TheSwitcherPaneData.eSourceA = value; }

        /// <summary>
        /// Gets or sets the switcher's SourceB.
        /// </summary>
        public eAllSwitcherSources eSourceB { get => TheSwitcherPaneData.eSourceB; set => TheSwitcherPaneData.eSourceB = value; }

        /// <summary>
        /// Gets or sets the switcher's SourceC.
        /// </summary>
        public eAllSwitcherSources eSourceC { get => TheSwitcherPaneData.eSourceC; set => TheSwitcherPaneData.eSourceC = value; }

        /// <summary>
        /// Gets or sets the switcher's SourceD.
        /// </summary>
        public eAllSwitcherSources eSourceD { get => TheSwitcherPaneData.eSourceD; set => TheSwitcherPaneData.eSourceD = value; }

        /// <summary>
        /// Forwards to the pane data, like the other source and DSK properties.
        /// </summary>
        public eAllSwitcherSources eDSK1Source { get => TheSwitcherPaneData.eDSK1Source; set => TheSwitcherPaneData.eDSK1Source = value; }

        /// <summary>
        /// Gets or sets the switcher's DSK2Source.
        /// </summary>
        public eAllSwitcherSources eDSK2Source { get => TheSwitcherPaneData.eDSK2Source; set => TheSwitcherPaneData.eDSK2Source = value; }

        /// <summary>
        /// Gets or sets the switcher's DSK3Source.
        /// </summary>
        public eAllSwitcherSources eDSK3Source { get => TheSwitcherPaneData.eDSK3Source; set => TheSwitcherPaneData.eDSK3Source = value; }

        /// <summary>
        /// Gets or sets the switcher's DSK4Source.
        /// </summary>
        public eAllSwitcherSources eDSK4Source { get => TheSwitcherPaneData.eDSK4Source; set => TheSwitcherPaneData.eDSK4Source = value; }

        /// <summary>
        /// Gets or sets the switcher's DSK_BGKD.
        /// </summary>
        public eDSK eDSK_BGKD { get => TheSwitcherPaneData.eDSK_BGKD; set => TheSwitcherPaneData.eDSK_BGKD = value; }

        /// <summary>
        /// Gets or sets the switcher's DSK_DSK1.
        /// </summary>
        public eDSK eDSK_DSK1 { get => TheSwitcherPaneData.eDSK_DSK1; set => TheSwitcherPaneData.eDSK_DSK1 = value; }

        /// <summary>
        /// Gets or sets the switcher's DSK_DSK2.
        /// </summary>
        public eDSK eDSK_DSK2 { get => TheSwitcherPaneData.eDSK_DSK2; set => TheSwitcherPaneData.eDSK_DSK2 = value; }

        /// <summary>
        /// Gets or sets the switcher's DSK_DSK3.
        /// </summary>
        public eDSK eDSK_DSK3 { get => TheSwitcherPaneData.eDSK_DSK3; set => TheSwitcherPaneData.eDSK_DSK3 = value; }

        /// <summary>
        /// Gets or sets the switcher's DSK_DSK4.
        /// </summary>
        public eDSK eDSK_DSK4 { get => TheSwitcherPaneData.eDSK_DSK4; set => TheSwitcherPaneData.eDSK_DSK4 = value; }

        /// <summary>
        /// Gets or sets the switcher's DSK eDSK_FTB.
        /// </summary>
        public eDSK eDSK_FTB { get => TheSwitcherPaneData.eDSK_FTB; set => TheSwitcherPaneData.eDSK_FTB = value; }

        #endregion Public Properties

        #region IShortcutProvider - implementation

        public IShortcutProvider ParentShortcutsProvider { get; set; }

        public string ShortcutPrefix
        {
            // The prefix is rebuilt from the switcher name on each read.
            get => TheSwitcherPaneData.SwitcherName.ToString();
            // Assignments are ignored, so the prefix cannot drift from SwitcherName.
            set { }
        }

        public IShortcutsService ShortcutsService
        {
            get => m_ShortcutsService;
            set => m_ShortcutsService = value;
        }

        /// <summary>
        /// Builds a new array on each read, in this order: the first LiveSet provider (only for
        /// non-main switchers that have a LiveSet), every DSK, the FXMIXModel, then every row
        /// model.
        /// </summary>
        public IShortcutProvider[] ShortcutProviderChildren
        {
            get
            {
                var list = new List<IShortcutProvider>();
                if (!IsMain && TheSwitcherPaneData.LiveSet != null)
                    list.Add(((IEnumerable)TheSwitcherPaneData.LiveSet).Cast<IShortcutProvider>().First());


                list.AddRange(((IEnumerable)TheSwitcherPaneData.DSKs).Cast<IShortcutProvider>().ToList());
                list.Add((IShortcutProvider)TheSwitcherPaneData.FXMIXModel);

                list.AddRange(((IEnumerable)TheSwitcherPaneData.RowModels).Cast<IShortcutProvider>().ToList());

                return list.ToArray();
            }
        }

        /// <summary>
        /// Builds a new array on each read, holding two commands: select_bkgd_mode runs
        /// SelectBackgroundModeHandler, and select_effect_mode runs SelectEffectModeHandler.
        /// </summary>
        public ICommand[] Commands => new List<ICommand>
        {
            new Command(
                this,
                "select_bkgd_mode",
                SelectBackgroundModeHandler,
                false),

            new Command(
                this,
                "select_effect_mode",
                SelectEffectModeHandler,
                false),
        }.ToArray();

        #endregion IShortcutProvider - implementation  

        #region Shortcuts Registration

        /// <summary>
        /// Both registration hooks are empty, so nothing runs before or after shortcut
        /// registration.
        /// </summary>
        public void ShortcutsRegisterBegin() { }

        public void ShortcutsRegisterEnd() { }

        #endregion

        #region IPreviewModeSupport

        public bool PreviewMode { get; set; }

        #endregion

        #region CG Animation

        /// <summary>
        /// Applies a new speed to an FTB transition that is already running, and writes to the
        /// outgoing simulated input only.
        /// </summary>
        private void ChangeFTBSpeedWhileAUTOing(double Speed)
        {
            // The direction comes from the incoming data's T-bar entry for the FTB layer. The
            // method acts only while that T-bar is going up or down.
            var type = TheSwitcherPaneData.IncSimInpData.TBarDirections[eDSK_FTB].Value;
            if (type is TBarDirection.GOING_DOWN or TBarDirection.GOING_UP)
            {

                // BeginChanges and FinishChanges bracket the position and speed writes.
                SwitcherOutXmlMsg.BeginChanges();
                // A speed of 0 or infinity snaps the FTB T-bar to its end and stops it: position 0
                // when going up, 1 when going down.
                if (double.IsInfinity(Speed) || Speed == 0)
                {
                    TheSwitcherPaneData.OutSimInpData.FTBTBarPosition = type == TBarDirection.GOING_UP ? 0 : 1;
                    TheSwitcherPaneData.OutSimInpData.FTBTBarSpeed = 0;

                }
                else
                {
                    // Otherwise the stored speed is the reciprocal, and it is negative when going
                    // up. For example, Speed 2 going down stores 0.5, and Speed 2 going up stores
                    // -0.5.
                    if (type == TBarDirection.GOING_UP) Speed = -Speed;
                    TheSwitcherPaneData.OutSimInpData.FTBTBarSpeed = 1 / Speed;
                }

                SwitcherOutXmlMsg.FinishChanges();
            }

        }

        #endregion

        /**
        * Swaps Program and Preview XMLs.
        *
        * While this method deals with XMLs, it is called from user interactions,
        * simulating the changes in the UI.
        */

        internal void SwapProgPrevXML()
        {
            //main source and preview source on Switcher - in internal switcher format
            string m_SourceA = TheSwitcherPaneData.OutSimInpData.SourceASource;
            // Program (A) and preview (B) are read as internal module ids and mapped to columns.
            // If either has no column, nothing is swapped and IsSwapping is left unchanged.
            string m_SourceB = TheSwitcherPaneData.OutSimInpData.SourceBSource;

            //Get main source and preview source columns from fake switcher format - namedInput
            Column A = _columnList.GetColumnByInternalSwitcherModuleId(m_SourceA);
            Column B = _columnList.GetColumnByInternalSwitcherModuleId(m_SourceB);

            if (A != null && B != null)
            {
                // Row A's argument carries B's column Id, and row B's argument carries A's.
                // IsTakeComplete records the same pair by column index.
                IsSwapping = true;

                //Save the Macro ID. Row Named Input was used to be able to inherit
                ShortcutEventArgs eSWITCHER_A_named_input_preview_src =
                    new ShortcutEventArgs($"{TheSwitcherPaneData.SwitcherName.ToString()}_a_row_named_input", B.Id);

                //Save the Macro ID. Row Named Input was used to be able to inherit
                ShortcutEventArgs eSWITCHER_B_named_input_preview_src =
                    new ShortcutEventArgs($"{TheSwitcherPaneData.SwitcherName.ToString()}_b_row_named_input", A.Id);

                //Save the Macro ID in the Null Switcher
                IsTakeComplete.SetOut(B.ColumnIndex, A.ColumnIndex);

                // Marks the switcher as completely loaded before the take shortcuts run.
                if(!Switcher.CompletelyLoaded)
                    Switcher.CompletelyLoaded = true;

                //Start Batched Changes Macros
                shortCuts.TriggerShortcut(Delegate.SWITCHER_BEGIN_CHANGES, new ShortcutEventArgs());

                //B goes to A , A goes to B
                shortCuts.TriggerShortcut(
                    $"{TheSwitcherPaneData.SwitcherName.ToString()}_b_row_named_input",
                    eSWITCHER_B_named_input_preview_src);

                // Row B is retargeted before row A. Both triggers sit between
                // SWITCHER_BEGIN_CHANGES and SWITCHER_FINISH_CHANGES.
                shortCuts.TriggerShortcut(
                    $"{TheSwitcherPaneData.SwitcherName.ToString()}_a_row_named_input",
                    eSWITCHER_A_named_input_preview_src);


                // If any DSK is in Ross mode, and neither this input nor its twin is running or
                // was running a background auto transition, the outgoing data is configured for a
                // take start.
                if (TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode
                    .Any(dsk => dsk == RossMode.InRossMode ||
                                dsk == RossMode.InRossMode_IsNormalTakingOff) 
                    &&
                                !TheSwitcherPaneData.OutSimInpData.IsBKGDAUTOing &&
                                !TheSwitcherPaneData.OutSimInpData.Twin.IsBKGDAUTOing 
                                &&
                                !TheSwitcherPaneData.OutSimInpData.WasBKGDAUTOing &&
                                !TheSwitcherPaneData.OutSimInpData.Twin.WasBKGDAUTOing)
                //Done Taking (If Ross Mode) - Not Needed Until Background Transition
                {
                    TheSwitcherPaneData.OutSimInpData.ConfigureUpdateWithTransition(eUpstreamModeOriginatingFrom
                        .Take_Start);
                }

                //Finish Batched Changes Macros
                shortCuts.TriggerShortcut(Delegate.SWITCHER_FINISH_CHANGES, new ShortcutEventArgs());
            }
        }

        /// <summary>
        /// Looks up the column by its Id and triggers its switcher button, passing IsBackgroundOnly
        /// through. A null or empty id, or an unknown one, does nothing.
        /// </summary>
        public void TriggerSwitcherButtonBRow(string bRow, bool IsBackgroundOnly = false)
        {
            if (!string.IsNullOrEmpty(bRow))
            {
                Column c = _columnList.GetColumnById(bRow);
                if (c != null)
                {
                    TriggerSwitcherButton(c, IsBackgroundOnly);
                }
            }
        }
    }
}
