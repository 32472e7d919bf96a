/*
 * Edits the clips of a DDR playlist. It builds clipboard data from selected clips, adds files,
 * pasted clips, shared-playlist clips and transition placeholders to a preset, handles the cut,
 * copy, paste and delete menu items, and sets durations and audio levels. Each batch add runs
 * inside a ChangeBlock do/while loop that repeats until ChangedAndSync returns true, with the wrap
 * panel's HoldOn raised during the batch. MultipleClipsAddDone then finishes the batch: it selects
 * the new clips, renumbers, re-lays out, scrolls and reports the selection. A cut only records
 * state in _itemsToCut, _ddrToCut and _presetToUpdate; the cut clips are removed from their source
 * DDR when a later PasteItems runs. Most user actions are also forwarded to the macro system
 * through Shortcuts.SendShortcutToMacro, using this DDR's ShortcutsPrefix.
 */
namespace Components.UI.DDR
{
    using Components.UI.Config;
    using Components.UI.Controls;
    using Components.UI.DDR.Interfaces;
    using Components.UI.DDR.Models;
    using Components.UI.Macros;
    using Components.UI.PTZ;
    using Components.UI.Shortcuts;
    using Components.UI.Styles;
    using Components.UI.Switcher;
    using Components.UI.VideoControls;
    using Components.UI.VideoControls.PresetDock;
    using Components.UI.WindowedControls;
    using Framework.UI;
    using Framework.UI.Localization;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Markup;

    public partial class DDR : UserControl, IComponentConnector, IStyleConnector, IDDRSwitchedOnOffMain, INotifyPropertyChanged, IHasDeck, I_TabWithPresets
    {
        /// <summary>
        /// Orders the selection by DisplayIndex plus 0.1 for bound transitions, so a bound
        /// transition sharing a display index with a clip sorts right after it. For example, a clip
        /// at 3 keys as 3.0 and its bound transition as 3.1.
        /// </summary>
        private DataObject CreateObjectData(bool automation = false)
        {
            return this.CreateObjectData(from x in this.MyListBox.SelectedItems.Cast<Models.ClipModel>()
            orderby x.DisplayIndex + (x.IsBoundTransition ? 0.1 : 0.0)
            select x, automation);
        }

        /// <summary>
        /// Fills one DataObject with three formats: the clip array under the custom clip format, a
        /// standard file drop list of the clip paths, and this DDR's DDRIndex. PasteItems reads
        /// DDRIndex back to find the source DDR's shortcut prefix.
        /// </summary>
        private DataObject CreateObjectData(IEnumerable<Models.ClipModel> clips, bool automation = false)
        {
            DataObject object2 = new DataObject();
            object2.SetData("ZennoNia.IxteZo.Clip", clips.Select<Models.ClipModel, ClipDataObject>(clip => new ClipDataObject(clip, automation)).ToArray<ClipDataObject>());
            string[] strArray = clips.Where<Models.ClipModel>(clip => !string.IsNullOrEmpty(clip.Path)).Select<Models.ClipModel, string>(clip => clip.Path).ToArray<string>();
            // When no clip has a non-empty Path, no file drop list is set, so other applications
            // see only the custom clip format and DDRIndex.
            if (strArray.Length > 0)
            {
                StringCollection strings = new StringCollection();
                strings.AddRange(strArray);
                object2.SetFileDropList(strings);
            }
            object2.SetData("DDRIndex", this.DDRIndex);
            return object2;
        }

        /// <summary>
        /// Packs a single preset under the custom preset format, tagged with DDRIndex in the same
        /// way as the clip data.
        /// </summary>
        private DataObject CreatePresetObjectData(Models.PresetModel preset)
        {
            DataObject object2 = new DataObject();
            object2.SetData("ZennoNia.IxteZo.Preset", new PresetDataObject(preset));
            object2.SetData("DDRIndex", this.DDRIndex);
            return object2;
        }

        /// <summary>
        /// Cancels a pending cut by clearing the IsDragging marker on each cut clip's panel and
        /// dropping the cut state. _cachedItems is reset even when no cut is pending; the other
        /// fields are cleared only when _itemsToCut is set.
        /// </summary>
        private void ClearCutItems()
        {
            this._cachedItems = null;
            if (_itemsToCut != null)
            {
                foreach (Models.ClipModel model in _itemsToCut)
                {
                    ClipPanel rootPanelFromItem = this.GetRootPanelFromItem(model);
                    if (rootPanelFromItem != null)
                    {
                        rootPanelFromItem.IsDragging = false;
                    }
                }
                _itemsToCut = null;
                _ddrToCut = null;
                _presetToUpdate = null;
            }
        }

        /// <summary>
        /// Adds to the current preset; returns null when there is no model or no current preset,
        /// and callers skip null results.
        /// </summary>
        public Models.ClipModel AddFile(string path, int? index, bool convertPath, bool ignoreLoadThumbnail = false, bool load = false)
        {
            if ((this.Model == null) || (this.Model.CurrentPreset == null))
            {
                return null;
            }
            return this.AddFile(this.Model.CurrentPreset, path, index, convertPath, ignoreLoadThumbnail, load);
        }

        /// <summary>
        /// Returns null when Model is null; otherwise it returns whatever the model's AddFile
        /// returns, with its last argument fixed to false.
        /// </summary>
        public Models.ClipModel AddFile(Models.PresetModel preset, string path, int? index, bool convertPath, bool ignoreLoadThumbnail = false, bool load = false) => 
            this.Model?.AddFile(preset, path, index, convertPath, ignoreLoadThumbnail, load, false);

        /// <summary>
        /// Runs after a batch add. It first makes the last new clip the single selected item, then
        /// refreshes property notifications only for clips whose list item container already
        /// exists. It then selects the whole batch, renumbers display indices and releases the
        /// panel hold raised by the caller. A full arrange, a scroll to the selection and a
        /// selection report to the macro system follow.
        /// </summary>
        private void MultipleClipsAddDone(IEnumerable<Models.ClipModel> clips, bool autoClipForTransitions)
        {
            this.MyListBox.SelectedItem = clips.LastOrDefault<Models.ClipModel>();
            foreach (Models.ClipModel model in clips)
            {
                if (this.MyListBox.ItemContainerGenerator.ContainerFromItem(model) != null)
                {
                    model.NotifyAllProperties();
                }
            }
            this.MyListBox.SelectItems(clips);
            this.Model.CurrentPreset.UpdateDisplayIndices(false);
            DDRItemsPanel wrapPanel = this.GetWrapPanel();
            if (wrapPanel != null)
            {
                wrapPanel.HoldOn = false;
            }
            this.UpdateItemsLayout(true);
            this.ScrollToSelectedItem(null);
            this.SendSelectionToMacro();
        }

        /// <summary>
        /// Adds clips restored from clipboard or drag data and returns the models created. It
        /// returns an empty array when the model, the current preset or clips is null, or when the
        /// preset is already Loading.
        /// </summary>
        public Models.ClipModel[] AddFiles(int? index, bool spoofShortcut, bool fromMove, params ClipDataObject[] clips)
        {
            if ((this.Model == null) || ((this.Model.CurrentPreset == null) || (clips == null)))
            {
                return new Models.ClipModel[0];
            }
            if (this.Model.CurrentPreset.Loading)
            {
                return new Models.ClipModel[0];
            }
            // Loading stays true for the whole batch, so a nested add on the same preset returns
            // at the Loading check above instead of interleaving.
            this.Model.CurrentPreset.Loading = true;
            DDRItemsPanel wrapPanel = this.GetWrapPanel();
            if (wrapPanel != null)
            {
                // Holds the panel's layout during the batch; MultipleClipsAddDone sets HoldOn back
                // to false.
                wrapPanel.HoldOn = true;
            }
            List<Models.ClipModel> list = new List<Models.ClipModel>();
            using (Models.RootViewModel.ChangeBlock block = new Models.RootViewModel.ChangeBlock(this.Model.AllDDRs))
            {
                do
                {
                    foreach (ClipDataObject clipData in clips)
                    {
                        Models.ClipModel model = this.AddFile(clipData.Path, index, true, false, false);
                        if (model != null)
                        {
                            int? id;
                            // Only a move keeps the source clip's Id; a copy or paste keeps the Id
                            // given by AddFile.
                            if (fromMove)
                            {
                                id = clipData.Id;
                                if (id.HasValue)
                                {
                                    id = clipData.Id;
                                    model.Id = id.Value;
                                }
                            }
                            // Copies the properties stored in the data object onto the newly
                            // created model.
                            clipData.SetToClip(model);
                            list.Add(model);
                            // The insertion point moves only after a successful add, so the clips
                            // land consecutively. For example, index 4 with three clips gives
                            // positions 4, 5 and 6; a null index stays null.
                            if (index.HasValue)
                            {
                                int? previousIndex = index;
                                index = previousIndex.HasValue ? new int?(previousIndex.GetValueOrDefault() + 1) : null;
                            }
                        }
                    }
                    if (spoofShortcut)
                    {
                        this.SendAddClipsToMacro((from x in clips select x.Path).ToArray<string>());
                    }
                    // Set just before the selection changes that MultipleClipsAddDone makes.
                    this._sendSelectionToMacroDisabled = true;
                    // Loading is cleared before the playlist update and the selection pass, still
                    // inside the sync loop.
                    this.Model.CurrentPreset.Loading = false;
                    this.Model.UpdatePlaylist(this.Model.CurrentPreset);
                    this.MultipleClipsAddDone(list, false);
                }
                while (!this.Model.AllDDRs.Owner.ChangedAndSync(block));
            }
            return list.ToArray();
        }

        /// <summary>
        /// Copies the StringCollection into an array and forwards it to the string-array overload,
        /// passing autoClipForTransitions on unchanged.
        /// </summary>
        public void AddFiles(int? index, bool spoofShortcut, bool autoClipForTransitions, System.Collections.Specialized.StringCollection collection, Action loaded = null)
        {
            string[] files = new string[collection.Count];
            collection.CopyTo(files, 0);
            this.AddFiles(index, spoofShortcut, autoClipForTransitions, files, loaded);
        }

        /// <summary>
        /// Adds converted file entries, applies any comment carried with each one, and marks new
        /// clips JustAdded. Finishing work is deferred to the callback of LoadClipsInfo. It always
        /// returns true.
        /// </summary>
        private bool AddFilesInternal(int? index, bool autoClipForTransitions, Models.DDRModel.ConvertStruct[] files, bool convertPath, Action loaded = null)
        {
            DDRItemsPanel wrapPanel = this.GetWrapPanel();
            if (wrapPanel != null)
            {
                wrapPanel.HoldOn = true;
            }
            List<Models.ClipModel> clips = new List<Models.ClipModel>();
            using (Models.RootViewModel.ChangeBlock block = new Models.RootViewModel.ChangeBlock(this.Model.AllDDRs))
            {
                do
                {
                    foreach (Models.DDRModel.ConvertStruct struct2 in files)
                    {
                        Models.ClipModel model = this.AddFile(struct2.Path, index, convertPath, false, false);
                        if (model != null)
                        {
                            if (!string.IsNullOrEmpty(struct2.Comment))
                            {
                                model.Comment = struct2.Comment;
                                // The comment is sent to the macro system only when the clip's
                                // info is already loaded.
                                if (model.InfoLoaded)
                                {
                                    ShortcutEventArgs args = new ShortcutEventArgs {
                                        ShortcutName = model.Preset.DDR.ShortcutsPrefix + "_set_clip_comment"
                                    };
                                    // A clip_index value is added only when the clip has no Tag; a
                                    // tagged clip is sent with the comment alone.
                                    if (string.IsNullOrEmpty(model.Tag))
                                    {
                                        args.SetValue("clip_index", model.Preset.Clips.IndexOf(model));
                                    }
                                    args.SetValue("comment", model.Comment ?? string.Empty);
                                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
                                }
                            }
                            clips.Add(model);
                            model.JustAdded = true;
                            if (index.HasValue)
                            {
                                int? previousIndex = index;
                                index = previousIndex.HasValue ? new int?(previousIndex.GetValueOrDefault() + 1) : null;
                            }
                        }
                    }
                }
                while (!this.Model.AllDDRs.Owner.ChangedAndSync(block));
            }
            // Renumbers and forces one arrange pass, then restores the hold so the panel stays
            // held until MultipleClipsAddDone releases it.
            if (wrapPanel != null)
            {
                this.Model.CurrentPreset.UpdateDisplayIndices(true);
                wrapPanel.HoldOn = false;
                wrapPanel.Arrange();
                wrapPanel.HoldOn = true;
            }
            this._sendSelectionToMacroDisabled = true;
            // The callback finishes the batch, clears the preset's Loading flag and then calls the
            // optional loaded action, in that order.
            Action<IEnumerable<Models.ClipModel>> action = delegate (IEnumerable<Models.ClipModel> clips) {
                this.MultipleClipsAddDone(clips, autoClipForTransitions);
                this.Model.CurrentPreset.Loading = false;
                if (loaded != null)
                {
                    loaded();
                }
            };
            // DefaultStillDuration is passed to LoadClipsInfo for the new clips.
            this.Model.CurrentPreset.LoadClipsInfo(clips, action, new double?(this.Model.DefaultStillDuration));
            // Title clips get a fixed 100.0 duration, the same value AddTransitions gives its
            // placeholders.
            foreach (Models.ClipModel clip in clips)
            {
                if (clip.Type == DirectoryProperties.ShortcutType.Title)
                {
                    clip.Duration = 100.0;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds clips from a shared playlist to the given preset, which need not be the current
        /// one. No index is passed to AddFile and the path is not converted.
        /// </summary>
        private bool AddSharedPlaylistFiles(Models.PresetModel presetModel, List<SharedPlaylistClip> sharedClips)
        {
            DDRItemsPanel wrapPanel = this.GetWrapPanel();
            if (wrapPanel != null)
            {
                wrapPanel.HoldOn = true;
            }
            List<Models.ClipModel> clips = new List<Models.ClipModel>();
            using (Models.RootViewModel.ChangeBlock block = new Models.RootViewModel.ChangeBlock(this.Model.AllDDRs))
            {
                do
                {
                    foreach (SharedPlaylistClip clip in sharedClips)
                    {
                        Models.ClipModel model = this.AddFile(presetModel, clip.Path, null, false, false, false);
                        if (model != null)
                        {
                            if (!string.IsNullOrEmpty(clip.Name))
                            {
                                model.Alias = clip.Name;
                            }
                            // Times from the shared clip are made relative to its StartTime. For
                            // example, StartTime 10, InTime 12 and OutTime 20 give ClipIn 2 and
                            // ClipOut 10, and Duration is then set to that ClipOut, 10.
                            model.StartTime = clip.StartTime;
                            model.ClipIn = clip.InTime - clip.StartTime;
                            model.ClipOut = clip.OutTime - clip.StartTime;
                            model.Duration = model.ClipOut;
                            model.Speed = clip.Speed;
                            model.Type = DirectoryProperties.ShortcutType.Clip;
                            // Keyframes are replaced only when the shared clip carries at least
                            // one; otherwise the model keeps what AddFile gave it.
                            if (clip.Keyframes.Any<PtzValue>())
                            {
                                model.Keyframes = clip.Keyframes;
                            }
                            clips.Add(model);
                            model.JustAdded = true;
                        }
                    }
                }
                while (!this.Model.AllDDRs.Owner.ChangedAndSync(block));
            }
            if (wrapPanel != null)
            {
                presetModel.UpdateDisplayIndices(true);
                wrapPanel.HoldOn = false;
                wrapPanel.Arrange();
                wrapPanel.HoldOn = true;
            }
            this._sendSelectionToMacroDisabled = true;
            Action<IEnumerable<Models.ClipModel>> action = delegate (IEnumerable<Models.ClipModel> clips) {
                this.MultipleClipsAddDone(clips, false);
                presetModel.Loading = false;
            };
            presetModel.LoadClipsInfo(clips, action, new double?(this.Model.DefaultStillDuration));
            return true;
        }

        /// <summary>
        /// Inserts transition placeholders built from the given files, placing each where getIndex
        /// says. It returns without doing anything when the DDR's ContentTypes equals "audio"
        /// (case-insensitive).
        /// </summary>
        public void AddTransitions(Func<int, int?> getIndex, int? clipsCount, bool spoofShortcut, params string[] files)
        {
            if ((((this.Model == null) || (this.Model.CurrentPreset == null)) || ((files == null) || (string.Compare(this.ContentTypes, "audio", true) == 0))))
            {
                return;
            }
            // clipsCount, when given, sets how many transitions are made; otherwise one is made
            // per file.
            int transitionCount = clipsCount.HasValue ? clipsCount.Value : files.Length;
            // With a count of zero the files are added as ordinary clips instead, and the
            // transition loop below makes nothing.
            if ((transitionCount == 0) && ((files != null) && (files.Length != 0)))
            {
                this.AddFiles(null, spoofShortcut, false, files, null);
            }
            if (this.Model.CurrentPreset.Loading)
            {
                return;
            }
            this.Model.CurrentPreset.Loading = true;
            DDRItemsPanel wrapPanel = this.GetWrapPanel();
            if (wrapPanel != null)
            {
                wrapPanel.HoldOn = true;
            }
            List<Models.ClipModel> list = new List<Models.ClipModel>();
            int index = 0;
            using (Models.RootViewModel.ChangeBlock block = new Models.RootViewModel.ChangeBlock(this.Model.AllDDRs))
            {
                do
                {
                    for (int i = 0; i < transitionCount; i++)
                    {
                        // When getIndex is null every target index is null.
                        int? targetIndex = (getIndex != null) ? getIndex(i) : null;
                        // If the target slot holds a bound transition, that transition is removed
                        // first so the new placeholder replaces it. The check runs only when the
                        // index is below Clips.Count.
                        if (targetIndex.HasValue && ((targetIndex.Value < this.Model.CurrentPreset.Clips.Count) && this.Model.CurrentPreset.Clips[targetIndex.Value].IsBoundTransition))
                        {
                            this.Model.CurrentPreset.RemoveClip(targetIndex.Value);
                        }
                        // Files are used in turn and wrap around. For example, two files and five
                        // transitions use files 0, 1, 0, 1, 0; the file cursor moves only after a
                        // successful add.
                        Models.ClipModel model = this.AddFile(files[index], targetIndex, false, false, false);
                        if (model != null)
                        {
                            index++;
                            if (index >= files.Length)
                            {
                                index = 0;
                            }
                            // The placeholder is a Title marked invalid with its info already
                            // loaded and a duration of 100.0.
                            model.Type = DirectoryProperties.ShortcutType.Title;
                            model.IsValid = false;
                            model.InfoLoaded = true;
                            model.Duration = 100.0;
                            list.Add(model);
                        }
                    }
                }
                while (!this.Model.AllDDRs.Owner.ChangedAndSync(block));
            }
            this._sendSelectionToMacroDisabled = true;
            Action<IEnumerable<Models.ClipModel>> action = delegate (IEnumerable<Models.ClipModel> clips) {
                this.MultipleClipsAddDone(clips, false);
                this.Model.CurrentPreset.Loading = false;
            };
            // No default still duration is passed here, unlike the file adds.
            this.Model.CurrentPreset.LoadClipsInfo(list, action, null);
            if (spoofShortcut)
            {
                this.SendAddClipsToMacro(files);
            }
        }

        /// <summary>
        /// Finds the DDRItemsPanel through the ListBox's ItemsPresenter in the visual tree and asks
        /// it for a full Arrange, or only ArrangeChildren when all is false. It does nothing when
        /// either part has not been created yet.
        /// </summary>
        private void UpdateItemsLayout(bool all = false)
        {
            ItemsPresenter presenter = GetVisualChild<ItemsPresenter>(this.MyListBox);
            if (presenter != null)
            {
                DDRItemsPanel itemsPanel = GetVisualChild<DDRItemsPanel>(presenter);
                if (itemsPanel != null)
                {
                    if (all)
                    {
                        itemsPanel.Arrange();
                        return;
                    }
                    itemsPanel.ArrangeChildren();
                }
            }
        }

        /// <summary>
        /// Sets each selected clip's AudioLevel as a ratio and, for clips whose info is loaded,
        /// sends the level in dB. The clip is identified by clip_index when it has no Tag,
        /// otherwise by clip_tag.
        /// </summary>
        private void AdjustAudioOnSelected(double level)
        {
            foreach (Models.ClipModel model in this.MyListBox.SelectedItems)
            {
                model.AudioLevel = level;
                if (model.InfoLoaded)
                {
                    ShortcutEventArgs args = new ShortcutEventArgs {
                        ShortcutName = model.Preset.DDR.ShortcutsPrefix + "_set_audio_level"
                    };
                    if (string.IsNullOrEmpty(model.Tag))
                    {
                        args.SetValue("clip_index", model.Preset.Clips.IndexOf(model));
                    }
                    else
                    {
                        args.SetValue("clip_tag", model.Tag);
                    }
                    args.SetValue("level", AudioUtilities.RatioToDB(model.AudioLevel));
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
                }
            }
        }

        private void AudioLevelSliderFinished(object sender, EventArgs e)
        {
            if (sender is RangeAnimator)
            {
                // The slider's value is in dB; it is converted to a ratio here, and
                // AdjustAudioOnSelected converts it back to dB for the macro message.
                double level = AudioUtilities.DBToRatio((double) (sender as RangeAnimator).Value);
                this.AdjustAudioOnSelected(level);
            }
        }

        internal void CopyItems(bool automation = false)
        {
            // Copying cancels any pending cut first. Passing true to SetDataObject keeps the data
            // on the clipboard after the application exits.
            this.ClearCutItems();
            Clipboard.SetDataObject(this.CreateObjectData(automation), true);
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(this.ShortcutsPrefix + "_copy_selected", null);
        }

        private void OnDDRMenuCopy(object sender, RoutedEventArgs e)
        {
            this.CopyItems(false);
        }

        /// <summary>
        /// Cut copies the selection to the clipboard, then records it as pending and marks its
        /// panels as dragging. Nothing is removed until a paste runs. With an empty selection the
        /// cut does nothing and the event is left unhandled.
        /// </summary>
        private void OnDDRMenuCut(object sender, RoutedEventArgs e)
        {
            if (this.MyListBox.SelectedItems.Count >= 1)
            {
                this.OnDDRMenuCopy(sender, e);
                this._cachedItems = this.MyListBox.SelectedItems.Cast<Models.ClipModel>().ToArray<Models.ClipModel>();
                _itemsToCut = this.MyListBox.SelectedItems.Cast<Models.ClipModel>().ToArray<Models.ClipModel>();
                // Stores this DDR together with the preset dock's selected preset.
                _presetToUpdate = new KeyValuePair<Components.UI.DDR.DDR, Preset>(this, this.Preset_Dock.SelectedPreset);
                _ddrToCut = this;
                foreach (Models.ClipModel model in _itemsToCut)
                {
                    ClipPanel rootPanelFromItem = this.GetRootPanelFromItem(model);
                    if (rootPanelFromItem != null)
                    {
                        rootPanelFromItem.IsDragging = true;
                    }
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Removes the selection locally, then reports the removal to the macro system.
        /// </summary>
        private void OnDDRMenuDelete(object sender, RoutedEventArgs e)
        {
            this.RemoveSelectedClips();
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(this.ShortcutsPrefix + "_remove_currently_selected_clips", null);
        }

        private void OnDDRMenuPaste(object sender, RoutedEventArgs e)
        {
            this.PasteItems(null);
        }

        /// <summary>
        /// The menu item's Tag holds the duration; a Tag that cannot be converted, or any failure
        /// in SetDurationHandler, is silently ignored.
        /// </summary>
        private void OnMenuSetDuration(object sender, RoutedEventArgs e)
        {
            if ((sender is MenuItem) && ((sender as MenuItem).Tag != null))
            {
                try
                {
                    ShortcutEventArgs args = new ShortcutEventArgs(this.ShortcutsPrefix + "_set_duration", Convert.ToDouble((sender as MenuItem).Tag));
                    this.SetDurationHandler(args);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Sets the given duration on the selected Title clips only, resetting their ClipOut to
        /// 0.0; a Tag that cannot be converted aborts the change.
        /// </summary>
        private void OnMenuSetTransDuration(object sender, RoutedEventArgs e)
        {
            if ((sender is MenuItem) && ((sender as MenuItem).Tag != null))
            {
                double duration;
                try
                {
                    duration = Convert.ToDouble((sender as MenuItem).Tag);
                }
                catch
                {
                    return;
                }
                foreach (Models.ClipModel model in this.MyListBox.SelectedItems)
                {
                    if (model.Type == DirectoryProperties.ShortcutType.Title)
                    {
                        model.Duration = duration;
                        model.ClipOut = 0.0;
                    }
                }
            }
        }

        /// <summary>
        /// The Tag value is used directly as a ratio, unlike the slider, which supplies dB.
        /// </summary>
        private void OnSetAudioLevel(object sender, RoutedEventArgs e)
        {
            if ((sender is MenuItem) && ((sender as MenuItem).Tag != null))
            {
                try
                {
                    double level = Convert.ToDouble((sender as MenuItem).Tag);
                    this.AdjustAudioOnSelected(level);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// With no explicit index, the paste goes after the last selected clip in display order, or
        /// after the preset's SelectedClip. For example, if that last clip sits at position 5 in
        /// Clips, index becomes 6.
        /// </summary>
        internal void PasteItems(int? index)
        {
            if (!index.HasValue && ((this.Model != null) && (this.Model.CurrentPreset != null)))
            {
                if ((this.SelectedItems != null) && (this.SelectedItems.Count<Models.ClipModel>() > 0))
                {
                    index = new int?(this.Model.CurrentPreset.Clips.IndexOf(((from x in this.SelectedItems
                    orderby x.DisplayIndex + (x.IsBoundTransition ? 0.1 : 0.0)
                    select x).Last<Models.ClipModel>())) + 1);
                }
                else if (this.Model.CurrentPreset.SelectedClip != null)
                {
                    index = new int?(this.Model.CurrentPreset.SelectedClipIndex + 1);
                }
            }
            this.MyListBox.SelectItems(null);
            try
            {
                if (Clipboard.ContainsData("ZennoNia.IxteZo.Clip"))
                {
                    DataObject dataObject = Clipboard.GetDataObject() as DataObject;
                    ClipDataObject[] clips = null;
                    // GetData with a Type looks up the type's full name as the format, not the
                    // custom clip format. When that finds nothing, the custom format is tried
                    // next, then a plain file drop list.
                    if ((dataObject != null) && dataObject.GetDataPresent(typeof(ClipDataObject[])))
                    {
                        clips = dataObject.GetData(typeof(ClipDataObject[])) as ClipDataObject[];
                    }
                    if (clips != null)
                    {
                        this.AddFiles(index, false, false, clips);
                    }
                    else
                    {
                        ClipDataObject[] objArray2 = Clipboard.GetData("ZennoNia.IxteZo.Clip") as ClipDataObject[];
                        if (objArray2 != null)
                        {
                            this.AddFiles(index, false, false, objArray2);
                        }
                        else if (Clipboard.ContainsFileDropList())
                        {
                            this.AddFiles(index, false, false, Clipboard.GetFileDropList(), null);
                        }
                    }
                }
                else if (Clipboard.ContainsFileDropList())
                {
                    this.AddFiles(index, false, false, Clipboard.GetFileDropList(), null);
                }
            }
            catch
            {
                if (Clipboard.ContainsFileDropList())
                {
                    this.AddFiles(index, false, false, Clipboard.GetFileDropList(), null);
                }
            }
            // Reports the paste to the macro system, sending the index or null.
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(this.ShortcutsPrefix + "_paste_selected", index.HasValue ? ((object) index.Value) : null);
            // Completes a pending cut: the source DDR removes its cached clips and clears its cut
            // state. The removal is reported using the source DDR's prefix, taken from the
            // DDRIndex on the clipboard when it is in range, otherwise this DDR's prefix.
            if ((_itemsToCut != null) && (_ddrToCut != null))
            {
                string shortcutsPrefix = this.ShortcutsPrefix;
                if (Clipboard.ContainsData("DDRIndex"))
                {
                    int ddrIndex = (int) Clipboard.GetData("DDRIndex");
                    if ((this.Model != null) && ((ddrIndex >= 0) && (ddrIndex < this.Model.AllDDRs.DDRs.Count)))
                    {
                        shortcutsPrefix = this.Model.AllDDRs.DDRs[ddrIndex].ShortcutsPrefix;
                    }
                }
                _ddrToCut.RemoveCurrentlyCachedClips();
                _ddrToCut.ClearCutItems();
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(shortcutsPrefix + "_remove_currently_cached_clips", null);
            }
        }

        private void RemoveSelectedClips()
        {
            if (((this.Model != null) && (this.Model.CurrentPreset != null)) && (this.Model.CurrentPreset.Clips != null))
            {
                // Passes a snapshot array so removal does not change the SelectedItems collection
                // while it is being read.
                this.RemoveItems(this.MyListBox.SelectedItems.Cast<Models.ClipModel>().ToArray<Models.ClipModel>(), true);
            }
        }

        /// <summary>
        /// Once every switcher preset has loaded, the value is applied to the model and forwarded
        /// as a shortcut; before that, only DefaultStillDuration is set and nothing is forwarded.
        /// Values other than double, int or string are ignored.
        /// </summary>
        private void OnSetDefaultDurationHandler(object sender, ShortcutEventArgs e)
        {
            if (Components.UI.Switcher.Switcher.bLoadedAllSwitcherPreset)
            {
                this.SetDefaultDurationHandler(e.Value, true);
            }
            else
            {
                if ((e.Value is double) || (e.Value is int))
                {
                    DefaultStillDuration = Convert.ToDouble(e.Value);
                }
                else if (e.Value is string)
                {
                    DefaultStillDuration = Framework.UI.FixedConvert.ToDouble((string) e.Value);
                }
            }
        }

        /// <summary>
        /// The type check is exact, so types such as float or long leave the model unchanged, yet
        /// the value is still forwarded to the macro system.
        /// </summary>
        private void SetDefaultDurationHandler(object Value, bool IsChangeToDefault = false)
        {
            double? duration = null;
            if ((Value.GetType() == typeof(double)) || (Value.GetType() == typeof(int)))
            {
                duration = new double?(Convert.ToDouble(Value));
            }
            if (Value.GetType() == typeof(string))
            {
                duration = new double?(Framework.UI.FixedConvert.ToDouble((string) Value));
            }
            if (duration.HasValue)
            {
                this.Model.DefaultStillDuration = duration.Value;
            }
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(this.ShortcutsPrefix + "_set_duration", Value);
        }

        /// <summary>
        /// Applies a duration to the selected Source and Still clips, setting Duration and ClipOut
        /// to the same value. The playing preset's playlist is refreshed only when a clip changed,
        /// and the event is forwarded in every case, including when the value is null or of another
        /// type.
        /// </summary>
        private void SetDurationHandler(ShortcutEventArgs e)
        {
            bool changed = false;
            double? duration = null;
            if (e.Value != null)
            {
                if ((e.Value.GetType() == typeof(double)) || (e.Value.GetType() == typeof(int)))
                {
                    duration = new double?(Convert.ToDouble(e.Value));
                }
                if (e.Value.GetType() == typeof(string))
                {
                    duration = new double?(Framework.UI.FixedConvert.ToDouble((string) e.Value));
                }
            }
            if (duration.HasValue)
            {
                foreach (Models.ClipModel model in this.MyListBox.SelectedItems)
                {
                    if ((model.Type == DirectoryProperties.ShortcutType.Source) || (model.Type == DirectoryProperties.ShortcutType.Still))
                    {
                        model.Duration = duration.Value;
                        model.ClipOut = duration.Value;
                        changed = true;
                    }
                }
            }
            // The refresh targets PlayingPreset, not CurrentPreset, after resetting the record
            // update timer.
            if ((this.Model != null) & changed)
            {
                this.Model.ResetRecordUpdateTimer();
                this.Model.UpdatePlaylist(this.Model.PlayingPreset);
            }
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(this.ShortcutsPrefix + "_set_duration", e);
        }
    }
}
