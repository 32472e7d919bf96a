/*
 * Rewrites a saved switcher preset into the form the pane can load, then applies it to the pane's
 * state and buttons. UnFluff converts source references in the simulated_input element to column
 * switcher-module ids, falling back to the configured default sources, and marks the preset
 * "processed" so it is converted once. DeSerialization runs UnFluff and PrepareSources, loads the
 * simulated input, DSKs and row options, and refreshes the buttons. LoadSession and the
 * memory-preset handlers wrap DeSerialization with comp-bin import, re-saving and shortcut-state
 * updates. ResetPreviousXE clears the preset and simulated-input references that DeSerialization
 * caches while undoing or redoing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using System.Xml.XPath;
using Components.UI.Controls;
using Components.UI.FileBrowsers;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.VideoControls.Interfaces;
using Components.UI.VideoControls.PresetDock;
using Components.UI.Shortcuts;
using Framework.UI;
using Framework.UI.Localization;
using Window = System.Windows.Window;
using Path = System.IO.Path;
using Components.UI.Services.Interfaces;
using Components.UI.LiveSetControls;

namespace Components.UI.Switcher
{
    #region class SwitcherViewModel : ViewModelBase, ISwitcherViewModel, IPreviewModeSupport, ISwitcherPane, IShortcutProvider

    public partial class SwitcherViewModel
    {
        /// <summary>
        /// Rewrites source references under siminp/simulated_input in place so each names a column
        /// by its SwitcherModuleId, falling back to the default source for that slot. The main pane
        /// handles main_source and preview_source; any other pane turns them into source_a to
        /// source_d children. Both kinds of pane then handle overlay elements. Passing true for the
        /// second argument forces the rewrite during undo or redo.
        /// </summary>
        internal void UnFluff(ref XElement xeDeserialize, bool YouBettaUnFluffCuzIDontKareAboutUndoRedo = false)
        {
            // During undo or redo the preset is taken to be already converted, so it is skipped
            // unless the caller forces the rewrite.
            bool bIsUndoType = (Undoing || Redoing) && !YouBettaUnFluffCuzIDontKareAboutUndoRedo;

            // The missing "processed" attribute is what makes the rewrite run only once per
            // element: it is set at the end of this block, and a second call on the same XElement
            // does nothing.
            if (xeDeserialize != null && xeDeserialize.HasElements && xeDeserialize.HasAttributes && xeDeserialize.Attribute("processed") == null && !bIsUndoType)
            {
                // The null-conditional chain lets a preset with no siminp child fall through to
                // the early return below. In that case the element is not marked processed.
                var xeSimulatedInput = xeDeserialize.Element("siminp")?.Element("simulated_input");

                if (xeSimulatedInput == null)
                    return;

                #region MAIN or (((((ME)))))

                if (IsMain)
                {
                    #region MAIN DSK SRC A

                    // Main source lookup: try the column name first, then the internal switcher
                    // module id, so both naming styles resolve.
                    if (ControlsHelper.IsXAttributeExistAndNotNull(xeSimulatedInput, "main_source"))
                    {
                        var value = xeSimulatedInput.Attribute("main_source").Value;

                        var col = _columnList.GetColumnByName(value) ?? _columnList.GetColumnByInternalSwitcherModuleId(value);

                        // The default is fetched up front but is used only when no column matches.
                        var def = _columnList.GetColumnByName(Switcher.DefSourceASource);

                        if (col != null)
                        {
                            // A RawDdr match is replaced by the same-named column of type DDR.
                            // That second lookup can return null, which then takes the default
                            // branch below.
                            if (col.Type == ColumnType.RawDdr)
                            {
                                col = _columnList.GetColumnByName(value, ColumnType.DDR);
                            }
                        }

                        // When nothing matches and there is a default, the attribute is set to the
                        // default only if SaveSourceAsInputName is on; otherwise the unresolved
                        // value stays as read. When there is neither a match nor a default, it
                        // becomes 0.
                        if (col == null && def != null)
                        {
                            if (Versioning.SaveSourceAsInputName)
                            {
                                xeSimulatedInput.SetAttributeValue("main_source", def.SwitcherModuleId);
                            }
                        }
                        else if (col != null)
                        {
                            xeSimulatedInput.SetAttributeValue("main_source", col.SwitcherModuleId);
                        }
                        else
                        {
                            xeSimulatedInput.SetAttributeValue("main_source", 0);
                        }
                    }
                    else if (xeSimulatedInput.Element("source_a") != null)
                    {
                        // This handles a source_a child that carries a source attribute instead of
                        // main_source. Its value is moved onto main_source, and the child is
                        // removed along with any source_c and source_d siblings.
                        if (xeSimulatedInput.Element("source_a").Attribute("source") != null)
                        {
                            var value = xeSimulatedInput.Element("source_a").Attribute("source").Value;

                            xeSimulatedInput.Element("source_a").Remove();

                            // Only the column name is tried here; module ids are not looked up for
                            // the child-element form.
                            var col = _columnList.GetColumnByName(value);
                            var def = _columnList.GetColumnByName(Switcher.DefSourceASource);

                            if (col == null && def != null)
                            {
                                if (Versioning.SaveSourceAsInputName)
                                {
                                    xeSimulatedInput.SetAttributeValue("main_source", def.SwitcherModuleId);
                                }
                            }
                            else if (col != null)
                            {
                                xeSimulatedInput.SetAttributeValue("main_source", col.SwitcherModuleId);
                            }
                            else
                            {
                                xeSimulatedInput.SetAttributeValue("main_source", 0);
                            }

                            if (xeSimulatedInput.Element("source_c") != null)
                                xeSimulatedInput.Element("source_c").Remove();

                            if (xeSimulatedInput.Element("source_d") != null)
                                xeSimulatedInput.Element("source_d").Remove();
                        }
                    }
                    else
                    {
                        // When there is neither main_source nor source_a, main_source is seeded
                        // with the default A source, or 0 if that column does not exist.
                        var def = _columnList.GetColumnByName(Switcher.DefSourceASource);

                        if (def != null)
                        {
                            xeSimulatedInput.SetAttributeValue("main_source", def.SwitcherModuleId);
                        }
                        else
                        {
                            xeSimulatedInput.SetAttributeValue("main_source", 0);
                        }
                    }

                    #endregion MAIN DSK SRC A

                    #region MAIN DSK SRC B

                    // Preview works the same way as main, with B in place of A. It does not remap
                    // RawDdr columns to DDR.
                    if (ControlsHelper.IsXAttributeExistAndNotNull(xeSimulatedInput, "preview_source"))
                    {
                        var value = xeSimulatedInput.Attribute("preview_source").Value;

                        var col = _columnList.GetColumnByName(value) ?? _columnList.GetColumnByInternalSwitcherModuleId(value);

                        var def = _columnList.GetColumnByName(Switcher.DefSourceBSource);

                        if (col == null && def != null)
                        {
                            if (Versioning.SaveSourceAsInputName)
                            {
                                xeSimulatedInput.SetAttributeValue("preview_source", def.SwitcherModuleId);
                            }
                        }
                        else if (col != null)
                        {
                            xeSimulatedInput.SetAttributeValue("preview_source", col.SwitcherModuleId);
                        }
                        else
                        {
                            xeSimulatedInput.SetAttributeValue("preview_source", 0);
                        }
                    }
                    else if (xeSimulatedInput.Element("source_b") != null)
                    {
                        // A source_b child is converted to preview_source and removed. Unlike the
                        // A branch, source_c and source_d are left in place.
                        if (xeSimulatedInput.Element("source_b").Attribute("source") != null)
                        {
                            var value = xeSimulatedInput.Element("source_b").Attribute("source").Value;

                            xeSimulatedInput.Element("source_b").Remove();

                            var col = _columnList.GetColumnByName(value);
                            var def = _columnList.GetColumnByName(Switcher.DefSourceBSource);

                            if (col == null && def != null)
                            {
                                if (Versioning.SaveSourceAsInputName)
                                {
                                    xeSimulatedInput.SetAttributeValue("preview_source", def.SwitcherModuleId);
                                }
                            }
                            else if (col != null)
                            {
                                xeSimulatedInput.SetAttributeValue("preview_source", col.SwitcherModuleId);
                            }
                            else
                            {
                                xeSimulatedInput.SetAttributeValue("preview_source", 0);
                            }
                        }
                    }
                    else
                    {
                        // When there is neither preview_source nor source_b, preview_source is
                        // seeded with the default B source, or 0.
                        var def = _columnList.GetColumnByName(Switcher.DefSourceBSource);

                        if (def != null)
                        {
                            xeSimulatedInput.SetAttributeValue("preview_source", def.SwitcherModuleId);
                        }
                        else
                        {
                            xeSimulatedInput.SetAttributeValue("preview_source", 0);
                        }
                    }
                    #endregion MAIN DSK SRC B
                }
                #region ME (((((((((MEANS PGM/PVW OR A/B)))))))))
                else
                {
                    // The position in this list matches the child index in the loop below: 0 is A,
                    // 1 is B, 2 is C and 3 is D.
                    List<string> ListOfDefSources = new List<string> { Switcher.DefSourceASource, Switcher.DefSourceBSource, Switcher.DefSourceCSource, Switcher.DefSourceDSource };

                    // Only when both attributes are present are they replaced by four source
                    // children. When only one is present, it stays and is used by the index
                    // branches in the loop below.
                    if (xeSimulatedInput.Attribute("main_source") != null && xeSimulatedInput.Attribute("preview_source") != null)
                    {
                        // Stamps the pane's simulated input column index onto the element.
                        // DeSerialization later compares this value with the PREVIZ column's input
                        // number.
                        xeSimulatedInput.SetAttributeValue("simulated_input_number", TheSwitcherPaneData.OutSimInpData.SimulatedInputColumnIndex.Value);

                        Func<string, string, XElement> CreateSourceNode = (sourceName, sourceNumber) =>
                        {
                            // Builds source_<name> with the given source value and a position
                            // element at identity: scale 1, zero offsets, crops and rotations, and
                            // an empty border name.
                            return new XElement("source_" + sourceName,
                                new XAttribute("source", sourceNumber),new XElement("position",
                                new XAttribute("scale_x", "1.0"),
                                new XAttribute("scale_y", "1.0"),
                                new XAttribute("offset_x", "0.0"),
                                new XAttribute("offset_y", "0.0"),
                                new XAttribute("crop_left", "0.0"),
                                new XAttribute("crop_right", "0.0"),
                                new XAttribute("crop_top", "0.0"),
                                new XAttribute("crop_bottom", "0.0"),
                                new XAttribute("crop_smooth_horizontal", 0.0), //Double implied
                                new XAttribute("crop_smooth_vertical", 0.0), //Double implied
                                new XAttribute("rotation_x", "0.0"),
                                new XAttribute("rotation_y", "0.0"),
                                new XAttribute("rotation_z", "0.0"),
                                new XAttribute("border_name", String.Empty)));
                        };

                        //Inserts at beginning of list in reverse order aka D,C,B,A as the default order
                        xeSimulatedInput.AddFirst(CreateSourceNode("d", Switcher.DefSourceDSource));
                        xeSimulatedInput.AddFirst(CreateSourceNode("c", Switcher.DefSourceCSource));
                        // B and A copy the raw preview_source and main_source values. They are
                        // still unresolved here; the loop below resolves them because they are now
                        // source attributes.
                        xeSimulatedInput.AddFirst(CreateSourceNode("b", xeSimulatedInput.Attribute("preview_source").Value));
                        xeSimulatedInput.AddFirst(CreateSourceNode("a", xeSimulatedInput.Attribute("main_source").Value));
                        //Removes the main and preview attributes after creating the source nodes
                        xeSimulatedInput.SetAttributeValue("main_source", null);
                        // Setting an attribute to null removes it from the element.
                        xeSimulatedInput.SetAttributeValue("preview_source", null);
                    }

                    // Enumerates the non-overlay children in document order with their zero-based
                    // index, which picks the default from ListOfDefSources. Children with a source
                    // attribute are resolved directly. A child without one takes main_source if it
                    // is at index 0, or preview_source at index 1.
                    xeSimulatedInput                        .Elements()                        .Where(XE => XE.Name.LocalName.NotEquals("overlay"))                        .Select((x, i) => new { Value = x, Index = i })                        .ForEach(xe => 
                        {
                            //Will replace the old named sources with new columnd ids (Handles old save methods)
                            if (xe.Value.Attribute("source") != null)
                            {
                                var value = xe.Value.Attribute("source").Value;
                                
                                // Tries the name first, then the internal module id, as for the
                                // main pane.
                                var col = _columnList.GetColumnByName(value) ?? _columnList.GetColumnByInternalSwitcherModuleId(value);

                                var def = _columnList.GetColumnByName(ListOfDefSources[xe.Index]);

                                if (col != null)
                                {
                                    // A RawDdr match is swapped for the DDR column with the same
                                    // name, which may be null.
                                    if (col.Type == ColumnType.RawDdr)
                                    {
                                        col = _columnList.GetColumnByName(value, ColumnType.DDR);
                                    }
                                }

                                // The rule is the same as for the main pane: unresolved with a
                                // default depends on SaveSourceAsInputName, unresolved without a
                                // default becomes 0, and resolved becomes the module id.
                                if (col == null && def != null)
                                {
                                    if (Versioning.SaveSourceAsInputName)
                                    {
                                        xe.Value.SetAttributeValue("source", def.SwitcherModuleId);
                                    }
                                }
                                else
                                {
                                    if (col != null)
                                    {
                                        xe.Value.SetAttributeValue("source", col.SwitcherModuleId);
                                    }
                                    else
                                    {
                                        xe.Value.SetAttributeValue("source", 0);
                                    }
                                }
                            }
                            else if (ControlsHelper.IsXAttributeExistAndNotNull(xeSimulatedInput, "main_source") && xe.Index == 0)
                            {
                                // This applies only when main_source survived, meaning
                                // preview_source was missing so no children were built. The first
                                // child then takes its source from that attribute, looked up by
                                // name only.
                                var value = xeSimulatedInput.Attribute("main_source").Value;

                                var col = _columnList.GetColumnByName(value);

                                var def = _columnList.GetColumnByName(ListOfDefSources[xe.Index]);

                                if (col == null && def != null)
                                {
                                    if (Versioning.SaveSourceAsInputName)
                                    {
                                        xe.Value.SetAttributeValue("source", def.SwitcherModuleId);
                                    }
                                }
                                else
                                {
                                    if (col != null)
                                    {
                                        xe.Value.SetAttributeValue("source", col.SwitcherModuleId);
                                    }
                                    else
                                    {
                                        xe.Value.SetAttributeValue("source", 0);
                                    }
                                }
                            }
                            else if (ControlsHelper.IsXAttributeExistAndNotNull(xeSimulatedInput, "preview_source") && xe.Index == 1)
                            {
                                // This mirrors the index-0 case for preview_source: the second
                                // child takes its source from the surviving attribute.
                                var value = xeSimulatedInput.Attribute("preview_source").Value;

                                var col = _columnList.GetColumnByName(value);

                                var def = _columnList.GetColumnByName(ListOfDefSources[xe.Index]);

                                if (col == null && def != null)
                                {
                                    if (Versioning.SaveSourceAsInputName)
                                    {
                                        xe.Value.SetAttributeValue("source", def.SwitcherModuleId);
                                    }
                                }
                                else
                                {
                                    if (col != null)
                                    {
                                        xe.Value.SetAttributeValue("source", col.SwitcherModuleId);
                                    }
                                    else
                                    {
                                        xe.Value.SetAttributeValue("source", 0);
                                    }
                                }
                            }
                        });
                }
                #endregion ME (((((((((MEANS PGM/PVW OR A/B)))))))))

                #endregion MAIN or (((((ME)))))

                #region MAIN + ME OVERLAY SOURCES

                // The overlay defaults are indexed by the overlay's position among the overlay
                // elements. There are five entries: four overlay defaults followed by
                // DefFTBSource.
                var ListOfDefOverlaySources = new List<string> { Switcher.DefOvr1Source, Switcher.DefOvr2Source, Switcher.DefOvr3Source, Switcher.DefOvr4Source, Switcher.DefFTBSource };

                // Overlays are handled for both main and other panes, after the main/preview or
                // A-D sources.
                xeSimulatedInput.Elements("overlay")                    .Select((x, i) => new { Value = x, Index = i })                    .ForEach(overlay =>
                    {
                        if (ControlsHelper.IsXAttributeExistAndNotNull(overlay.Value, "source"))
                        {
                            var value = overlay.Value.Attribute("source").Value;

                            // Tries the name first, then the internal module id. RawDdr matches
                            // are remapped to DDR as above.
                            var col = _columnList.GetColumnByName(value) ?? _columnList.GetColumnByInternalSwitcherModuleId(value);

                            var black = _columnList.GetColumnByName("Black");

                            var def = _columnList.GetColumnByName(ListOfDefOverlaySources[overlay.Index]);

                            if (col != null)
                            {
                                if (col.Type == ColumnType.RawDdr)
                                {
                                    col = _columnList.GetColumnByName(value, ColumnType.DDR);
                                }
                            }

                            if (col == null && def != null)
                            {
                                if (Versioning.SaveSourceAsInputName)
                                {
                                    overlay.Value.SetAttributeValue("source", def.SwitcherModuleId);
                                }
                            }
                            else
                            {
                                if (col != null)
                                {
                                    // The overlay whose zero-based index equals the pane's DSK
                                    // count gets the Black column's index instead of its own
                                    // source. For example, with MainNumDSKs = 4, overlays 0 to 3
                                    // keep their resolved module ids and the fifth overlay, at
                                    // index 4, becomes Black's ColumnIndex.
                                    overlay.Value.SetAttributeValue("source", ((IsMain && Versioning.MainNumDSKs == overlay.Index) || (!IsMain && Versioning.MENumDSKs == overlay.Index)) ? black.ColumnIndex.ToString() : col.SwitcherModuleId);
                                }
                                else
                                {
                                    // When there is neither a match nor a default, the overlay's
                                    // source is 0.
                                    overlay.Value.SetAttributeValue("source", 0);
                                }
                            }
                        }
                    });
                #endregion
                //after we fluff for the first time we mark with "processed" attribute to prevent further processing... hopefully
                xeDeserialize.SetAttributeValue("processed", true);
            }
        }

        /// <summary>
        /// Clears the preset and simulated-input references that DeSerialization stores while
        /// undoing or redoing.
        /// </summary>
        internal void ResetPreviousXE()
        {
            _previousSavedPreset = null;
            _previousSavedSimInp = null;
        }

        /// <summary>
        /// Reads SourcesCount from extra_data, defaulting to 2 when the attribute is missing or
        /// unreadable. If there is no extra_data element, the previous count is kept. A resulting
        /// count of 0, whether stored or left over, is raised to 2.
        /// </summary>
        internal void LoadSourceCount(XElement xeDeserialize)
        {
            if (xeDeserialize.Element("extra_data") != null)
            {
                TheSwitcherPaneData.SourcesCount = xeDeserialize.Element("extra_data").Attribute("SourcesCount").GetXAttrValueOrDefault<int>(2);
            }

            if (TheSwitcherPaneData.SourcesCount == 0)
            {
                TheSwitcherPaneData.SourcesCount = 2;
            }
        }

        /// <summary>
        /// Loads the session. File browser Api
        /// </summary>
        /// <param name="Session">The session.</param>
        private void LoadSession(XElement Session, bool DoImportCompBins = false, int Index = -1)
        {
            // The comp bins are cleared only after all switcher presets have loaded, and only when
            // no ME tab change or previz send or take is in progress.
            if (Switcher.bLoadedAllSwitcherPreset && !IsMETabIndexChanging && !IsPreparingToSendPreViz && !IsSendingToPreViz && !IsTakingFromPreViz)
            {
                ClearTheCompBins();
            }

            // The source count is set before DeSerialization so that loading uses the preset's
            // count.
            LoadSourceCount(Session);

            // UnFluff is requested here, so the preset is converted on its first load unless an
            // undo or redo is under way.
            DeSerialization(Session, true);

            if (DoImportCompBins)
            {
                // Comp-bin items are imported for the memory-preset slot given by Index. They are
                // copied into comp memory presets only after all presets have loaded.
                ImportCompBinItems(Index);

                if (Switcher.bLoadedAllSwitcherPreset)
                {
                    CopyCompBinItemsToCompMemPresets(this);
                }
            }

            LoadExtraData4CompBinAliases(Session);

            if (Switcher.bLoadedAllSwitcherPreset)
            {
                // Once everything has loaded, the state just applied is saved back as the session,
                // with sources stored as input names. During the initial load the background
                // shortcut value is reset to 0 instead.
                SaveSession(SwitcherViewModel.IsNewPreset.No, SimulatedInputData.SaveSourceAsInputName.Yes, null);
            }
            else
            {
                shortCuts.SetState(SwitcherName.ToString() + "_background_value", 0.0);
            }
        }

        #region MemPresetChange

        /// <summary>
        /// Loads the clicked memory preset into the pane. An empty preset is filled by saving the
        /// current state into it instead of loading.
        /// </summary>
        private void OnMemPresetLoad(object sender, MemPresetEventArgs e)
        {
            // Loading is skipped while the pane is connected to a switcher view, and while a
            // preset load is already in progress.
            if (ConnectedToSwitcherView)
                return;

            if(TheSwitcherPaneData.IsLoadingPreset)
                return;

            var preset = this.MemPresetDockModel.MemPresets.ElementAt(e.MemPreset.Index);
            XElement presetXml = null;
            if ((presetXml = preset.LoadXmlFromPreset()) == null)
            {
                OnMemPresetSave(sender, e);
                return;
            }
            #region NEW_ROLAND_SWITCHER
            // When every source in the preset resolves to a column, the current session is saved
            // before the preset is loaded.
            if (AreAllSourcesNamed(presetXml))
            {
                SaveSession(SwitcherViewModel.IsNewPreset.No, SimulatedInputData.SaveSourceAsInputName.Yes, null);
            }
            #endregion NEW_ROLAND_SWITCHER
            // IsLoadingPreset guards against re-entry through the check above. BeginChanges and
            // FinishChanges bracket the load so the output message changes are grouped. Both pairs
            // are set and reset around LoadSession.
            this.TheSwitcherPaneData.IsLoadingPreset = true;
            SwitcherOutXmlMsg.BeginChanges();
            LoadSession(presetXml, true, e.MemPreset.Index);
            SwitcherOutXmlMsg.FinishChanges();
            this.TheSwitcherPaneData.IsLoadingPreset = false;
        }

        /// <summary>
        /// On Clear, a non-main pane deletes the Preset&lt;Index&gt; folder under SessionPath,
        /// including its contents. Every pane then publishes a clear shortcut state.
        /// </summary>
        private void MemPresetChanged(object sender, MemPresetChangedEventArgs e)
        {
            var memPreset = sender as MemPreset;

            if (memPreset != null)
            {
                if (!IsMain && e.MemPresetChangeType == MemPresetChangeType.Clear)
                {
                    // Delete folder
                    var folderPath = Path.Combine(TheSwitcherPaneData.SessionPath, $"Preset{memPreset.Index}");
                    if (!string.IsNullOrEmpty(folderPath) && System.IO.Directory.Exists(folderPath))
                    {
                        System.IO.Directory.Delete(folderPath, true);
                    }
                }

                if (e.MemPresetChangeType == MemPresetChangeType.Clear)
                {
                    // The value is a timestamp to the millisecond, then "|", then the preset
                    // folder name, such as Preset3. The timestamp makes repeated clears of the
                    // same slot produce different values.
                    var date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff") + "|" + $"Preset{memPreset.Index}";
                    shortCuts.SetState($"{this.ShortcutPrefix}_clear_emem", date);
                }
            }
        }

        /// <summary>
        /// Publishes a save-to-memory-preset shortcut state in the same timestamp|PresetN form used
        /// for clears.
        /// </summary>
        private void MemPresetSaveRequestChanged(object sender, MemPresetEventArgs e)
        {
            var memPreset = sender as MemPreset;

            if (memPreset != null)
            {
                var date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff") + "|" + $"Preset{memPreset.Index}";
                shortCuts.SetState($"{this.ShortcutPrefix}_save_to_emem", date);
            }
        }

        /// <summary>
        /// Publishes an import-finished shortcut state for the preset in the same timestamp|PresetN
        /// form.
        /// </summary>
        private void MemPresetImportFinishedChanged(object sender, MemPresetEventArgs e)
        {
            var memPreset = sender as MemPreset;

            if (memPreset != null)
            {
                var date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff") + "|" + $"Preset{memPreset.Index}";
                shortCuts.SetState($"{this.ShortcutPrefix}_import_emem", date);
            }
        }
        #endregion MemPresetChange

        /// <summary>
        /// Applies a preset to the pane. It returns the local flag, which is false on both return
        /// paths. A null preset is replaced by one built from the current state, with sources saved
        /// as input names.
        /// </summary>
        internal bool DeSerialization(XElement xePreset, bool unFluFF, bool bettaFluff4Sure = false)
        {
            bool b_TheEndIsNigh = false;

            if (xePreset == null)
            {
                xePreset = SaveNewStateToPreset(SimulatedInputData.SaveSourceAsInputName.Yes);
            }

            if (unFluFF)
            {
                // The third argument is passed on to force UnFluff during undo or redo.
                UnFluff(ref xePreset, bettaFluff4Sure);
            }
            #region NEW_ROLAND_SWITCHER

            // PrepareSources runs whether or not UnFluff ran. It maps internal module ids to
            // columns before the simulated input is read.
            PrepareSources(xePreset.Element("siminp"));
            #endregion NEW_ROLAND_SWITCHER
            var xeDeserialize = xePreset.Element("siminp").Element("simulated_input");

            if (xeDeserialize == null)
                return b_TheEndIsNigh;

            // During undo or redo the applied preset and simulated-input element are cached.
            // ResetPreviousXE clears them.
            if (Redoing || Undoing)
            {
                _previousSavedPreset = xePreset;

                _previousSavedSimInp = xeDeserialize;
            }

            // A previz paste needs all four of these: the previz tab is shown, the load is not
            // from a memory preset, simulated_input_number is present, and that number equals the
            // PREVIZ column's switcher input number.
            TheSwitcherPaneData.IsPreVizPasting = Versioning.ShowPrevizTab && LoadSwitcherXmlStatus != LoadSwitcherXml.FromMemoryPreset &&
                                                  xeDeserialize.IsXAttributeExistAndNotNull("simulated_input_number") && (int)xeDeserialize.Attribute("simulated_input_number") == _columnList.GetColumnByName("PREVIZ").SwitcherInputNumber;

            // A tab change does not reload the simulated input data. A previz paste loads only the
            // positioning data.
            if (LoadSwitcherXmlStatus != LoadSwitcherXml.FromTabChange)
            {
                if (TheSwitcherPaneData.IsPreVizPasting)
                {
                    TheSwitcherPaneData.OutSimInpData.LoadPositioningDataOnly(xeDeserialize);
                }
                else
                {
                    TheSwitcherPaneData.OutSimInpData.LoadSimulatedInput(xeDeserialize, false, TheSwitcherPaneData.IsPreVizPasting);
                }


                // The background default effect depends on the pane mode: "fade" in DSK mode,
                // "zoom" in any other mode.
                TheSwitcherPaneData.OutSimInpData.BCKDDefaultEffect = SwitcherPaneMode == SwitcherConfigurationMode.Dsk ? "fade" : "zoom";

                // DSK indexes start at 1. For example, 3 DSKs give indexes 1, 2 and 3, and each
                // has its automation smoothness and speed reset.
                Enumerable.Range(1, (IsMain) ? Switcher.iMain_num_dsks : Switcher.iME_num_dsks)
                          .ForEach(dskIndex =>
                          {
                              TheSwitcherPaneData.OutSimInpData.ResetDskAutomationSmoothnessAndSpeedByIndex(dskIndex);
                          });
            }
            
            if (IsMain)
            {
                // The main pane has two rows, which take sources 0 and 1.
                SetSwitcherButtonState(ListOfSwitcherRows.ElementAt(0).RowNamedInput, TheSwitcherPaneData.OutSimInpData.GetSourceByIndex(0));

                SetSwitcherButtonState(ListOfSwitcherRows.ElementAt(1).RowNamedInput, TheSwitcherPaneData.OutSimInpData.GetSourceByIndex(1));
            }
            else
            {
                #region FEATURE probably going to hurt us in the long one day... if it never gets updated
                // During the initial load, when not connected to a switcher view, rows 0 to 3 each
                // get their button state, color group and datalink refreshed from the source at
                // the same index.
                if (!Switcher.bFinishedLoading && !this._connectedToSwitcherView)
                {
                    UpdateSwitBtnStateAndColorGrp(0);
                }
                if (!Switcher.bFinishedLoading && !this._connectedToSwitcherView)
                {
                    UpdateSwitBtnStateAndColorGrp(1);
                }
                if (!Switcher.bFinishedLoading && !this._connectedToSwitcherView)
                {
                    UpdateSwitBtnStateAndColorGrp(2);
                }
                if (!Switcher.bFinishedLoading && !this._connectedToSwitcherView)
                {
                    UpdateSwitBtnStateAndColorGrp(3);
                }
                #endregion

                #region FEATURE since we don't do the xml load thingie we have to do this for LiveSet
                //live set needs preview position S T A T 
                if (!Switcher.bFinishedLoading && this.SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
                {
                    // In LiveSet mode during the initial load, the tbar position is parsed and
                    // pushed as the preview position of the first LiveSet entry.
                    if (xePreset.Element("siminp") != null && xePreset.Element("siminp").Element("simulated_input") != null)
                    {
                        XElement theXElementDataOMG = xePreset.Element("siminp").Element("simulated_input");

                        if (theXElementDataOMG.Element("tbar") != null && theXElementDataOMG.Element("tbar").Attribute("position") != null)
                        {
                            XAttribute xXXattribute = theXElementDataOMG.Element("tbar").Attribute("position");

                            if (xXXattribute != null)
                            {
                                int iCountOfComamsForOldVsNewStyles = 0;
                                double Position0 = 0.0;
                                double Position1 = 0.0;
                                double Position2 = 0.0;

                                // The number of commas decides the format. "0.5" has no comma and
                                // is read whole. "0.5,0.2" gives Position0 = 0.5 and Position1 =
                                // 0.2, with an empty second part read as 0. "0.5,0.2,0.8" or
                                // "0.5,0.2,0.8," gives all three positions. With four or more
                                // commas only Position0 is set.
                                if ((iCountOfComamsForOldVsNewStyles = (xXXattribute.Value.ToCharArray().Count(ch => ch.Equals(',')))) > 0)
                                {
                                    Position0 = System.Convert.ToDouble(xXXattribute.Value.Split(',')[0], CultureInfo.InvariantCulture);

                                    if (iCountOfComamsForOldVsNewStyles == 1)
                                    {
                                        //made up a new NDI case that is Classic ish
                                        Position1 = string.IsNullOrWhiteSpace(xXXattribute.Value.Split(',')[1]) ? 0.0 : System.Convert.ToDouble(xXXattribute.Value.Split(',')[1], CultureInfo.InvariantCulture);
                                    }
                                    else if (iCountOfComamsForOldVsNewStyles == 2 || iCountOfComamsForOldVsNewStyles == 3)
                                    {
                                        //we are new position 3 is just end of string nothing there most likely
                                        Position1 = System.Convert.ToDouble(xXXattribute.Value.Split(',')[1], CultureInfo.InvariantCulture);
                                        Position2 = System.Convert.ToDouble(xXXattribute.Value.Split(',')[2], CultureInfo.InvariantCulture);
                                    }
                                }
                                else
                                {
                                    Position0 = xXXattribute.GetXAttrValueOrDefault<double>(0.00);
                                }

                                // Positions that the parsing did not set stay 0.0.
                                TheSwitcherPaneData.LiveSet.First().SetPreview(Position0, Position1, Position2);
                            }
                        }
                    }
                }
                #endregion
            }

            if (!Switcher.bFinishedLoading && LoadSwitcherXmlStatus != LoadSwitcherXml.FromTabChange)
            {
                // This runs only during the initial load and not on a tab change.
                LockHiddenSourceCAndOrD();
            }

            // DSKs and row options are read from the whole preset after the simulated input, and
            // are passed the previz-paste flag computed above.
            DeserializeDSKs(xePreset, true, TheSwitcherPaneData.IsPreVizPasting);

            DeserializeRowOptionsColorGroup(xePreset);

            return b_TheEndIsNigh;
        }
        #region NEW_ROLAND_SWITCHER
        /// <summary>
        /// For each element that the _main_source_preview_source_source XPath selects, and each
        /// attribute named in ListXPaths, a non-empty value is treated as an internal switcher
        /// module id. It is replaced with that column's SwitcherModuleId, or with the black
        /// column's SwitcherModuleId when no column matches.
        /// </summary>
        private void PrepareSources(XElement xeDeserialize)
        {
            var black = _columnList.GetColumnByName("black");
            var sb = new StringBuilder(255);

            var xeToFix = xeDeserialize.XPathSelectElements(_main_source_preview_source_source);

            foreach (var xeFound in xeToFix)
            {
                foreach (var xPath in ListXPaths)
                {
                    if (ControlsHelper.TryGetValueFromAttribute(xeFound, xPath, sb) && !string.IsNullOrEmpty(sb.ToString()))
                    {
                        var col = _columnList.GetColumnByInternalSwitcherModuleId(sb.ToString());

                        xeFound.SetAttributeValue(xPath, col == null ? black.SwitcherModuleId : col.SwitcherModuleId);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false until all switcher presets have loaded. After that it returns true when
        /// every non-empty source attribute found resolves to a column, by name or by internal
        /// module id. All() over an empty list is true, so a preset with no source attributes
        /// counts as fully named.
        /// </summary>
        internal bool AreAllSourcesNamed(XElement xeDeserialize)
        {
            var result = false;
            if (!Switcher.bLoadedAllSwitcherPreset)
                return result;

            var tempList = new List<bool>();

            var sb = new StringBuilder(255);

            var xeToProcess = xeDeserialize.XPathSelectElements(_main_source_preview_source_source);

            foreach (var xeFound in xeToProcess)
            {
                foreach (var xPath in ListXPaths)
                {
                    if (ControlsHelper.TryGetValueFromAttribute(xeFound, xPath, sb) && !string.IsNullOrEmpty(sb.ToString()))
                    {
                        var col = _columnList.GetColumnByName(sb.ToString()) ?? _columnList.GetColumnByInternalSwitcherModuleId(sb.ToString());
                        var notNull = col != null;
                        tempList.Add(notNull);
                    }
                }
            }

            result = tempList.All(src => src == true);

            return result;
        }

        #endregion NEW_ROLAND_SWITCHER


        /// <summary>
        /// Refreshes one switcher row from the source at the same index in the output simulated
        /// input data: button state, color group and then datalink. Index must be a valid row index
        /// in ListOfSwitcherRows.
        /// </summary>
        internal void UpdateSwitBtnStateAndColorGrp(int Index)
        {
            SetSwitcherButtonState(ListOfSwitcherRows.ElementAt(Index).RowNamedInput, TheSwitcherPaneData.OutSimInpData.GetSourceByIndex(Index));

            UpdateSwitcherButtonColorGroupInfo(ListOfSwitcherRows.ElementAt(Index).RowNamedInput, TheSwitcherPaneData.OutSimInpData.GetSourceByIndex(Index));

            UpdateSwitcherDatalink(Index);
        }
    }
    #endregion class
}
