/*
 * Handles dropping clips and files onto the playlist, mouse selection and double-click playback of
 * clips, and saving and loading of presets as XML. During a drag, MyListBox_DragEnter caches each
 * visible item container with its rectangle in _itemsBounds. Canvas_DragOver uses that cache to
 * light the bumpers and set _dropIndex, Drop consumes _dropIndex, and ClearBumpers discards the
 * cache. The mouse handlers share _mouseDown, _mouseDownPos and _selectingItemOnMouseUp, so a
 * press on an already selected item changes the selection only on release. Preset save and load
 * both pass a path converter that swaps the preset's own folder for a %preset% token.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using Framework.UI;

using ShortcutEventArgs = Components.UI.Shortcuts.ShortcutEventArgs;
using Components.UI.VideoControls;

using Point = System.Windows.Point;
using System.Windows.Interop;


using Components.UI.Styles;
using Components.UI.CG;
using Components.UI.Config;
using Components.UI.VideoControls.PresetDock;
using Components.UI.FileBrowsers;
using Components.UI.DDR.Models;
using Components.UI.DDR.Interfaces;
using System.Windows.Input;
using Image = System.Windows.Controls.Image;
using System.Windows.Markup;
using Components.UI.Macros;
using static Framework.UI.NetUtilities;
using Components.UI.Controls;
using Framework.UI.Localization;

#endregion Imports

namespace Components.UI.DDR
{
    /// <summary>
    /// Interaction logic for DDR.xaml
    /// </summary>
    public partial class DDR : UserControl, IHasDeck, I_TabWithPresets, INotifyPropertyChanged, IDDRSwitchedOnOffMain
    {
        /// <summary>
        /// Creates array of bounds for DDR items in local coordinates
        /// </summary>
        private void CreateItemsBounds()
        {
            // gets first visible item
            HitTestResult res = null;
            // Probes up to five points at x = 10 and y = 0, 10, 20, 30, 40 to find the first item
            // under the top edge of the list. If nothing is hit, the method returns and
            // _itemsBounds is left as it was, so Canvas_DragOver keeps returning early while it
            // stays null.
            for (int i = 0; i < 5; i++)
            {
                res = VisualTreeHelper.HitTest(MyListBox, new Point(10D, 10 * i));
                if (res != null)
                    break;
            }
            if(res == null)
                return;

            // Resolves the hit visual to its ListViewItem container. No event sender is involved
            // here, so null is passed.
            ListViewItem firstVisibleItem = GetListViewItemFromEvent(null, res.VisualHit);

            // Stays 0 when the hit cannot be resolved to a clip, so the scan below starts from the
            // first clip.
            int firstVisibleItemIdx = 0;

            if (firstVisibleItem != null)
            {
                ClipModel firstVisibleClip = firstVisibleItem.Content as ClipModel;
                if (firstVisibleClip != null)
                    firstVisibleItemIdx = Model.CurrentPreset.Clips.IndexOf(firstVisibleClip);
            }

            // gets list of rectangles
            List<KeyValuePair<ClipPanel, Rect>> items = new List<KeyValuePair<ClipPanel, Rect>>();

            // Rectangles are in MyListBox coordinates. Array positions follow the order of the
            // visible items, not clip indices, which is why Canvas_DragOver maps them back through
            // FindItemFromVisual.
            for (int i = firstVisibleItemIdx; i < Model.CurrentPreset.Clips.Count; i++)
            {
                ClipModel item = Model.CurrentPreset.Clips[i];
                // Items whose container has not been generated yield no ListViewItem and are
                // skipped.
                if (MyListBox.ItemContainerGenerator.ContainerFromIndex(i) is ListViewItem lvi)
                {
                    // bounds
                    Rect r = lvi.TransformToAncestor(MyListBox).TransformBounds(new Rect(0, 0, lvi.ActualWidth, lvi.ActualHeight));
                    // panel
                    ClipPanel p = Components.UI.Controls.ControlsHelper.FindChild<ClipPanel>(lvi, "LayoutRoot");
                    // The break below comes after the Add, so the first item whose top lies below
                    // the visible height is still included in the cache.
                    if (p != null)
                        items.Add(new KeyValuePair<ClipPanel, Rect>(p, r));
                    // break upon exceding control bounds
                    if (r.Top > MyListBox.ActualHeight)
                        break;
                }
            }

            _itemsBounds = items.ToArray();
        }

        private void MyListBox_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            // The overlay is shown on every enter, but bounds are built only once per drag.
            // ClearBumpers nulls _itemsBounds, so the next drag rebuilds them.
            dragGrid.Visibility = Visibility.Visible;
            if (_itemsBounds != null)
                return;

            CreateItemsBounds();
        }

        private void LayoutRoot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Completes the selection change deferred by LayoutRoot_PreviewMouseLeftButtonDown. In
            // multi-select, releasing on an already selected item deselects it. In single-select,
            // the selection collapses to that one item.
            if (_selectingItemOnMouseUp != null)
            {
                if(MultiSelect)
                {
                    if(MyListBox.SelectedItems.Contains(_selectingItemOnMouseUp))
                        MyListBox.SelectedItems.Remove(_selectingItemOnMouseUp);
                }
                else
                {
                    var sis = _selectingItemOnMouseUp;
                    MyListBox.SelectedItems.Clear();
                    MyListBox.SelectedItem = sis;
                }

                // Reports the new selection to the macro side only when a deferred selection was
                // applied.
                SendSelectionToMacro();
            }

            // Pending item and pressed flag are reset on every release, whether or not a selection
            // changed.
            _selectingItemOnMouseUp = null;
            _mouseDown = false;
        }

        /// <summary>
        /// In single-select mode, a release over the add button of a bound-transition item opens
        /// the transition file browser. The matching press was swallowed in the preview press
        /// handler, so the click never reaches the double-click playback path.
        /// </summary>
        private void LayoutRoot_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // the most important thing about adding transition -- not start it play.

            ClipPanel p = FindRootPanel(sender);
            var item = FindItemFromVisual(sender);

            if (p != null && !MultiSelect && item != null && item.IsBoundTransition)
            {
                var preset = Components.UI.Controls.ControlsHelper.FindChild<Onyx_TransitionPreset>(p, "ThePresetItself");
                if (preset != null && preset.IsMouseOver)
                {
                    var ButtonAdd = Components.UI.Controls.ControlsHelper.FindChild<OnyxToggleButton>(preset, "Add_Button");
                    if (ButtonAdd != null && ButtonAdd.IsMouseOver)
                    {
                        e.Handled = true;
                        OpenTransitionFilebrowser(preset);
                        return;
                    }
                }
            }
        }

        private void LayoutRoot_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // remembers the item associated with the right button click
            PlaylistItemRightClicked = FindItemFromVisual(sender);
        }


        /// <summary>
        /// Checks cases in this order: a multi-select single click, a press on a transition's add
        /// button, a double click, and a plain press on an already selected item. Anything not
        /// handled and returned falls through to the mouse-down bookkeeping and focus at the end.
        /// </summary>
        private void LayoutRoot_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ClipPanel p = FindRootPanel(sender);
            var item = FindItemFromVisual(sender);
            // In multi-select, a single click on an unselected item adds it at once. On an already
            // selected item, removal is deferred to LayoutRoot_MouseLeftButtonUp through
            // _selectingItemOnMouseUp.
            if (item != null && MultiSelect && e.ClickCount == 1)
            {
                if (!MyListBox.SelectedItems.Contains(item))
                {
                    // The wrap panel's HoldOn flag is raised only around the Add call and lowered
                    // right after.
                    var wrapPanel = GetWrapPanel();
                    if (wrapPanel != null)
                        wrapPanel.HoldOn = true;
                    MyListBox.SelectedItems.Add(item);
                    if (wrapPanel != null)
                        wrapPanel.HoldOn = false;
                    SendSelectionToMacro();
                }
                else
                {
                    _mouseDown = true;
                    _selectingItemOnMouseUp = item;
                }

                // Handled and returned here, so multi-select clicks never reach the playback
                // branch or update _mouseDownPos.
                e.Handled = true;
                return;
            }

            if (p != null && item != null && item.IsBoundTransition)
            {
                var preset = Components.UI.Controls.ControlsHelper.FindChild<Onyx_TransitionPreset>(p, "ThePresetItself");
                if (preset != null && preset.IsMouseOver)
                {
                    var ButtonAdd = Components.UI.Controls.ControlsHelper.FindChild<OnyxToggleButton>(preset, "Add_Button");
                    if (ButtonAdd != null && ButtonAdd.IsMouseOver)
                    {
                        // Swallowing the press keeps the list from selecting or playing the item;
                        // the release handler does the actual work.
                        e.Handled = true;
                        // handled elsewhere (LayoutRoot_PreviewMouseLeftButtonUp)
                        return;
                    }
                }
            }

            if (item != null)
            {
                // A double click on a bound transition previews it when the model supports
                // transitions. Otherwise a valid clip is played.
                if (e.ClickCount > 1)
                {
                    e.Handled = true;
                    if (Model != null && Model.SupportsTransiton && item.IsBoundTransition)
                    {
                        Model.PreviewTransition(item);
                    }
                    else if (Model != null && item.IsValid)
                    {
                        // A running transition preview is ended before normal playback starts.
                        if (Model.PreviewingTransition)
                            Model.EndPreviewTransition();

                        var isneighbour = false;
                        // If the clicked clip lies on the side of the playing clip where the
                        // adjacent clip is a transition, playback skips instead of restarting.
                        // Example: playing clip at DisplayIndex 3 whose next clip is a transition;
                        // double-clicking DisplayIndex 5 calls Skip(2).
                        if (Model.SupportsTransiton && Model.PlayingPreset == Model.CurrentPreset && Model.IsPlaying && Model.PlayingClip != item)
                        {
                            var idx = Model.PlayingPreset.Clips.IndexOf(Model.PlayingClip);
                            var clipidx = item.DisplayIndex;
                            if ((clipidx > Model.PlayingClip.DisplayIndex && Model.PlayingPreset.Clips.Count > idx + 1 && Model.PlayingPreset.Clips[idx + 1].IsTransition) ||
                                (clipidx < Model.PlayingClip.DisplayIndex && idx>0 && Model.PlayingPreset.Clips[idx - 1].IsTransition))
                            {
                                Model.Skip(item.DisplayIndex - Model.PlayingClip.DisplayIndex);
                                isneighbour = true;
                            }
                        }

                        if (!isneighbour)
                        {
                            // Double-clicking the clip that is already playing seeks its preset
                            // back to 0. Otherwise the current preset becomes the playing preset
                            // before Play.
                            if (Model.PlayingClip != null && Model.PlayingClip == item)
                                Model.Seek(Model.PlayingPreset, 0, true);
                            else
                                Model.PlayingPreset = Model.CurrentPreset;

                            Model.Play(item, false, false, false, false);
                        }

                        // The macro notification is sent only for items with a path whose file
                        // exists.
                        if (string.IsNullOrEmpty(item.Path) || !item.FileExists)
                            return;

                        var args = new ShortcutEventArgs() { ShortcutName = this.ShortcutsPrefix + "_play_file" };
                        args.SetValue("path", item.Path);
                        string path = item.Path.ToLower();
                        // The index is this item's occurrence among clips with the same path,
                        // compared case-insensitively. Example: if one file appears three times
                        // and the second copy is double-clicked, index is 1.
                        args.SetValue("index", Model.CurrentPreset.Clips.Where((x) => (x.Path??"").ToLower() == path).ToList().IndexOf(item));
                        Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(this.ShortcutsPrefix + "_play_file", args);
                    }
                    // Returns before the bookkeeping below, so a double click leaves _mouseDown
                    // and _mouseDownPos untouched.
                    return;
                }
                else if (Keyboard.Modifiers == ModifierKeys.None && MyListBox.SelectedItems.Contains(item))
                {
                    // A plain press on an already selected item defers collapsing the selection to
                    // the button release. Marking the press handled stops the list view from
                    // changing the selection now.
                    _selectingItemOnMouseUp = item;

                    var clipPanel = this.GetRootPanelFromItem(item);
                    if (clipPanel != null)
                    {
                        // A press that lands on the transcode progress indicator is forwarded to
                        // its click handler.
                        FrameworkElement TranscodeIconGrid = clipPanel.FindName("Transcode_Progress_Indicator_grid") as FrameworkElement;
                        if (TranscodeIconGrid != null && TranscodeIconGrid.IsMouseOver)
                        {
                            TranscodeClickIcon(TranscodeIconGrid, null);
                        }
                    }

                    e.Handled = true;
                }
            }

            // Reached for presses not handled above. The press position is recorded in MyListBox
            // coordinates.
            _mouseDown = true;
            _mouseDownPos = e.GetPosition(MyListBox);
            var ii = MyListBox.ItemContainerGenerator.ContainerFromItem(item) as ListViewItem;
            if (ii == null)
                return;
            // Focus is moved only when the item has a generated container.
            FocusManager.SetFocusedElement(MyListBox, ii);
        }


        /// <summary>
        /// Marks the playing preset in the preset dock
        /// </summary>
        private void DDRModel_PlayingPresetChanged(object sender, EventArgs e)
        {
            if (Model == null)
                return;
            var playingPreset = Model.PlayingPreset;
            // Only the first Math.Min(Presets.Count, MaxNumPresets) dock entries are updated.
            // Example: 12 presets with MaxNumPresets 8 touches Preset0 to Preset7. The loop stops
            // at the first missing named element.
            for (var i = 0; i < Math.Min(Model.Presets.Count, PresetDock.MaxNumPresets); i++)
            {
                var presetId = "Preset" + i;
                var preset = (Preset)Preset_Dock.FindName(presetId);
                if (preset == null)
                    return;
                preset.IsPlaying = playingPreset == Model.Presets[i];
            }
        }

        /// <summary>
        /// Scrolls into view the active clip in a playlist
        /// </summary>
        private void DDRModel_PlayingClipChanging(object sender, EventArgs e)
        {
            // Uses the playing clip's ClipIn, or 0 when there is no playing preset or clip. The
            // elapsed-time UI and the scrub bar are reset to this value before scrolling.
            var position = Model != null && Model.PlayingPreset != null && Model.PlayingPreset.PlayingClip != null ? Model.PlayingPreset.PlayingClip.ClipIn : 0;
            UpdateTimeElipseUI(position);
            ScrubBar.Value = position;
            // Scrolling is skipped when no preset is playing.
            if (Model != null && Model.PlayingPreset != null)
                ScrollToIndex(Model.PlayingPreset.Clips.IndexOf(Model.PlayingPreset.PlayingClip));
            // Raised so bindings to Thumbnail re-read it after the clip change.
            NotifyPropertyChanged("Thumbnail");
        }

        /// <summary>
        /// Ends dragging session -- adds current list of dragged clips to the end of current playlist
        /// </summary>
        /// <param name="effects">Drag and drop effects</param>
        /// <returns>DragDropEffects</returns>
        public DragDropEffects Drop(IDataObject data, DragDropEffects effects)
        {
            // Uses the _dropIndex left by the last Canvas_DragOver. It is null when the pointer
            // was not over a cached item half that maps to a clip.
            return Drop(data, effects, _dropIndex);
        }

        /// <summary>
        /// Ends dragging session -- adds current list of dragged clips to the end of current playlist
        /// </summary>
        /// <param name="effects">Drag and drop effects</param>
        /// <returns>DragDropEffects</returns>
        internal DragDropEffects Drop(IDataObject data, DragDropEffects effects, int? _dropIndex)
        {
            // Stays None when the data holds neither the clip format nor a file drop, so nothing
            // is added and no macro is sent.
            DragDropEffects res = DragDropEffects.None;

            _dropOnDDR = true;

            if (data.GetDataPresent("ZennoNia.IxteZo.Clip"))
            {
                ClipDataObject[] items = data.GetData("ZennoNia.IxteZo.Clip") as ClipDataObject[];

                // if move then check if dragging between DDRs' and set Id to "null" 

                bool copyOperation = (effects == (DragDropEffects.Move) && data.GetDataPresent("DDRIndex") && Convert.ToInt32(data.GetData("DDRIndex")) == DDRIndex);

                // copyOperation is true only for a Move whose DDRIndex equals this control's
                // DDRIndex. Every other clip drop clears each item's Id before AddFiles.
                if (!copyOperation)
                    foreach (var item in items)
                        if (item != null)
                            item.Id = null;

            
                // Playback state captured before AddFiles and applied in the finally block.
                ClipModel PlayingClip = null;
                bool resumePlay = false;
                double playingTime = 0.0;

                string currentPlayingClipAlias = null;

                try
                {
                    // For a move inside this control, the NLE stays locked until the finally block
                    // unlocks it.
                    if (copyOperation)
                    {
                        Model.LockNLE();

                        PlayingClip = (Model.PlayingPreset == null ? null : Model.PlayingPreset.PlayingClip);

                    }

                    if (!copyOperation)
                    {
                        // For drops from another source, the items are searched by alias for that
                        // source's currently playing clip. Playback is carried over only if that
                        // clip is among them.
                        int? dragsourceddrindex=null;
                        if (data.GetDataPresent("DDRIndex"))
                            dragsourceddrindex = Convert.ToInt32(data.GetData("DDRIndex"));
                        if (dragsourceddrindex != null)
                        {
                            var dragsourcemaindd = Model.AllDDRs.DDRs[dragsourceddrindex.Value].MainDDR;

                            // remember needed information
                            var order = false;
                            ClipDataObject currentPlayingClip = null;
                            foreach (var item in items)
                            {
                                if (item != null && item.Alias == dragsourcemaindd.CurrentPlayingClipAlias)
                                {                                    
                                    currentPlayingClip = item;
                                    order = true;
                                    currentPlayingClipAlias = item.Alias;
                                    break;
                                }
                            }
                            if (order)
                            {
                                resumePlay = dragsourcemaindd.WasPlayingBeforeDragAndDrop;
                                // Elapsed seconds come from Ticks / 10^7. Example: the source was
                                // at 12.0 s and the drop lands 3.5 s after the recorded drag time,
                                // giving 15.5. With a clip Duration of 10 it is clamped to 10.
                                playingTime = dragsourcemaindd.CurrentPlayTimeBeforeDragAndDrop + (DateTime.Now.Ticks / 10000000.0 - dragsourcemaindd.PassedTimeUntilDragAndDrop);
                                if (playingTime > currentPlayingClip.Duration)
                                {
                                    playingTime = currentPlayingClip.Duration;
                                }                               
                            }
                        }
                    }
                    else
                    {
                        // For a move inside this control, playback resumes only if the playing
                        // clip was playing and not paused. The time comes from the preset's
                        // CurrentTime.
                        if (Model.PlayingPreset != null)
                        {
                            resumePlay = PlayingClip != null && !PlayingClip.IsPaused && PlayingClip.IsPlaying;
                            playingTime = Model.PlayingPreset.CurrentTime;
                        }
                    }

                    // uber important
                    var move = effects == DragDropEffects.Move;

                    // The move flag depends only on effects, so a Move from another source is also
                    // passed as a move.
                    AddFiles(_dropIndex, false, move, items);

                    // After a move inside this control, the playing clip is rebound by Id to its
                    // instance in the updated list, or to null if none matches.
                    if (copyOperation)
                    {
                        // remove currently cached file
                        RemoveCurrentlyCachedClips();
                        if (Model.PlayingPreset != null && PlayingClip != null)
                        {                            
                            Model.PlayingPreset.PlayingClip = Model.PlayingPreset.Clips.FirstOrDefault((clip) => (clip.Id == PlayingClip.Id));
                        }
                        Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(ShortcutsPrefix + "_remove_currently_cached_clips");                        

                    }   
                }
                finally
                {
                    

                    // Runs even if AddFiles throws, so the NLE unlock and playback restoration
                    // still happen.
                    if (resumePlay)
                    {
                        if (copyOperation)
                        {
                            if (Model.PlayingPreset != null && Model.PlayingPreset.PlayingClip != null)
                            {
                                Model.PlayingPreset.PlayingClip.IsPaused = false;
                                Model.PlayingPreset.PlayingClip.IsPlaying = true;
                                // weird scenario with cg crash (if we set Model.PlayingPreset.CurrentTime then it has effect that while playing something slide show, we start seeing 'current frame' pass in thumbnail -- since I had never hit a bug on this, possibly, bug has existed)                                
                                Model.PlayingPreset.CurrentTime = Model.PlayingPreset.CurrentEmbeddedTime = playingTime;
                            }                                
                        }
                        else
                        {
                            if (Model.PlayingPreset != null)
                            foreach(ClipModel x in Model.PlayingPreset.Clips)
                            {
                                // Rebinds by alias. Every clip with that alias is assigned in
                                // turn, so the last match in the list wins.
                                if (x.Alias == currentPlayingClipAlias && Model.PlayingPreset != null)
                                {
                                    Model.PlayingPreset.PlayingClip = x;
                                    Model.PlayingPreset.PlayingClip.IsPaused = false;
                                    Model.PlayingPreset.PlayingClip.IsPlaying = true;
                                    // weird scenario with cg crash
                                    Model.PlayingPreset.CurrentTime = Model.PlayingPreset.CurrentEmbeddedTime = playingTime;
                                }
                            }                           
                        }                       
                    }
                    else
                    {
                        // Even without a resume request, a clip that is currently playing and not
                        // paused sets resumePlay, so the final Play call treats it as continuing.
                        if (Model.PlayingPreset != null && Model.PlayingPreset.PlayingClip != null && !Model.PlayingPreset.PlayingClip.IsPaused && Model.PlayingPreset.PlayingClip.IsPlaying)
                            resumePlay = true;
                    }

                    if (copyOperation)
                    {
                        // Unlock and playlist refresh happen only for moves inside this control,
                        // mirroring the LockNLE call above.
                        Model.UnlockNLE();
                        Model.UpdatePlaylist(Model.PlayingPreset);
                    }


                    if (Model != null && Model.PlayingPreset != null && Model.PlayingPreset.PlayingClip != null)
                    {
                        // Play is issued whenever there is a playing clip. resumePlay is passed
                        // negated as the second argument and as sameClipDrag.
                        Model.PlayingPreset.DDR.Play(Model.PlayingPreset.PlayingClip, !resumePlay, sameClipDrag: resumePlay, wasPlayingBeforeDragAndDrop: true);
                    }
                }
                // A successful clip drop reports the requested effects. A move inside this control
                // is then reported as Copy.
                res = effects;

                // always copy for cross-ddr sources
                if (copyOperation)
                    res = DragDropEffects.Copy;

                
            }
            else if(data.GetDataPresent(DataFormats.FileDrop))
            {
                // File drops always report Copy and skip the Id clearing and playback restoration.
                AddFiles(_dropIndex, false, false, data.GetData(DataFormats.FileDrop) as string[]);
                res = DragDropEffects.Copy;
            }

            if (res != DragDropEffects.None)
            {
                // A drop at index 0 changes the first clip, so the selected dock preset's
                // thumbnail is refreshed on the UI thread.
                if (_dropIndex.HasValue && _dropIndex.Value == 0)                
                    Framework.UI.NetUtilities.InvokeIfNecessary(new Action(() =>
                    {
                        var root = FindRootPanel(Model.CurrentPreset.Clips[0]);
                        Preset_Dock.SelectedPreset.Thumbnail = Model.CurrentPreset.Clips.Count < 1 || root == null ? null : root.Thumbnail;
                        GenerateThumbnailForPreset(Preset_Dock.SelectedPreset);
                    }));
                // With no drop index, the macro side first receives "_select_clips" with "-2".
                // "_paste_selected" is sent in every successful case, with the index or null.
                if (!_dropIndex.HasValue)
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(this.ShortcutsPrefix + "_select_clips", "-2");
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(this.ShortcutsPrefix + "_paste_selected", _dropIndex.HasValue ? (object)_dropIndex.Value : null);
            }

            return res;
        }

        /// <summary>
        /// processes drag-over event
        /// </summary>
        private void Canvas_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            // The event is always handled. Effects come from CheckDragOver, and None stops all
            // highlighting.
            e.Handled = true;
            e.Effects = CheckDragOver(e.Data, e.AllowedEffects);
            if (e.Effects == DragDropEffects.None)
                return;

            // Without cached bounds, _dropIndex keeps its previous value because the reset below
            // is not reached.
            if (_itemsBounds == null)
                return;


            Point pos = e.GetPosition(MyListBox);

            // checks that we should as the listview item to scroll a little
            int toScroll = 0;
            // The scroll viewer is looked up on first use and cached in _scrollViewer.
            if (_scrollViewer == null)
                _scrollViewer = GetScrollviewer(MyListBox);
            // Auto-scroll runs at most once per 50 ms. Example: with a 500 px list, y > 400
            // scrolls down 10 px, and y < 100 scrolls up 10 px unless the offset is already 0.
            if ((DateTime.Now - _lastAutoScrollTime).TotalMilliseconds > 50)
            {
                if (pos.Y > MyListBox.ActualHeight * .8)
                    toScroll = 10;
                else if (pos.Y < MyListBox.ActualHeight * .2 && _scrollViewer.VerticalOffset != 0)
                    toScroll = -10;
            }

            if (toScroll != 0)
            {
                _scrollViewer.ScrollToVerticalOffset(_scrollViewer.VerticalOffset + toScroll);
                _lastAutoScrollTime = DateTime.Now;

                // Scrolling moves the items, so the rectangles are rebuilt before hit testing.
                CreateItemsBounds();
            }

            // finds the drop position and highlights its borders
            _dropIndex = null;
            // Each rectangle is split into a left half (drop before item i) and a right half
            // widened by 5 px (drop after it, index i + 1). Example: at x = 0 and width 200, the
            // left half spans 0–100 and the right half spans 100–305.
            for (int i = 0; i < _itemsBounds.Length; i++)
            {
                var item = _itemsBounds[i];
                bool leftRect = new Rect(item.Value.Left, item.Value.Top, item.Value.Width / 2, item.Value.Height).Contains(pos);
                bool rightRect = new Rect(item.Value.Left + item.Value.Width / 2, item.Value.Top, item.Value.Width / 2 + 5, item.Value.Height).Contains(pos);

                // A left bumper also stays lit when the previous item's right bumper is on.
                // Setting the neighbours' bumpers below lights both sides of the gap.
                item.Key.LeftBumber = leftRect || i > 0 && _itemsBounds[i - 1].Key.RightBumper;
                item.Key.RightBumper = rightRect;

                int? dropIdx = null;
                if (leftRect)
                    dropIdx = i;
                else if (rightRect)
                    dropIdx = i + 1;

                if (i > 0 && leftRect)
                    _itemsBounds[i - 1].Key.RightBumper = true;

                if (i < _itemsBounds.Length - 1 && rightRect)
                    _itemsBounds[i + 1].Key.LeftBumber = true;


                // An index equal to _itemsBounds.Length, from the last cached item's right half,
                // fails this check and leaves _dropIndex null.
                if (dropIdx != null && Model != null && Model.CurrentPreset != null && dropIdx < _itemsBounds.Length)
                {
                    // The cached panel at the target position is mapped back to its clip index in
                    // the current preset. A clip not found gives -1, which becomes null.
                    var o = FindItemFromVisual(_itemsBounds[(int)dropIdx].Key);
                    _dropIndex = Model.CurrentPreset.Clips.IndexOf(o);
                    if (_dropIndex.HasValue && _dropIndex.Value < 0)
                    {
                        _dropIndex = null;
                    }
                }
            }
        }

        /// <summary>
        /// cleans rectangle for right and left borders
        /// </summary>
        private void ClearBumpers()
        {
            // Also hides the drag overlay. Nulling the cache makes the next DragEnter rebuild it.
            dragGrid.Visibility = Visibility.Collapsed;

            if (_itemsBounds == null)
                return;
            foreach (var item in _itemsBounds)
            {
                item.Key.RightBumper = item.Key.LeftBumber = false;
            }
            _itemsBounds = null;
        }

        private void dragGrid_DragLeave(object sender, DragEventArgs e)
        {
            // Leaving the overlay drops all highlights and the cached bounds.
            e.Handled = true;
            ClearBumpers();
        }

        private void dragGrid_Drop(object sender, DragEventArgs e)
        {
            e.Handled = true;
            // Drop reads _dropIndex before ClearBumpers discards the cache.
            e.Effects = Drop(e.Data, e.AllowedEffects);
            ClearBumpers();
        }

        private void dragGrid_MouseDown(object sender, EventArgs e)
        {
            ClearBumpers();
        }
        #region IHasDeck Members

        /// <summary>
        /// Required for IHasDeck
        /// </summary>
        public void GenerateThumbnailForPreset(Preset pres)
        {
            // Takes the thumbnail from the first clip's panel on the UI thread. The thumbnail file
            // is saved when one exists and deleted from disk when there is no first clip or panel.
            if (pres == null)
                return;
            Framework.UI.NetUtilities.InvokeIfNecessary(new Action(() =>
            {

                // The dock index is used directly as the index into Model.Presets.
                var p = Model.Presets[Preset_Dock.GetPresetIndex(pres)];
                var first = p.Clips.Count > 0 ? this.GetRootPanelFromItem(p.Clips[0]) : null;
                ImageSource img = first == null ? null : first.Thumbnail;
                pres.Thumbnail = img;

                if (img == null)
                {
                    pres.DeleteThumbnailFromDisk();
                }
                else
                {
                    pres.SaveThumbnailToDisk();
                }
            }));

        }

        public void SaveToPreset(Preset pres)
        {
        }


        /// <summary>
        /// Returns false when the preset is null, not in the dock, has no file, or cannot be read
        /// by either loader. Otherwise it applies the XML and returns true.
        /// </summary>
        private bool DeserializePreset(Preset pres)
        {
            if (pres == null)
                return false;
            var index = Preset_Dock.GetPresetIndex(pres);
            if (index < 0)
                return false;

            var prs = Model.Presets[index];

            string path = pres.Filename;
            if (!File.Exists(path))
                return false;

            XElement xml = null;
            try
            {
                // Standard XML loading is tried first. If it throws, DDRFC4.GetPresetXML is tried
                // and its exceptions are swallowed, leaving xml null.
                xml = XElement.Load(path);
            }
            catch
            {
                try
                {
                    // most likely legacy
                    xml = DDRFC4.GetPresetXML(path);
                }
                catch
                {
                }
            }

            if (xml == null)
                return false;

            var presetParentPath = Path.GetDirectoryName(pres.Filename);
            // The preset folder is the parent directory plus the first "Preset<digits>" match in
            // the filename. Example: …\Preset3.xml gives the folder …\Preset3.
            string presetId = Regex.Match(pres.Filename, "Preset\\d+").Value;
            var presetDirectoryInfo = new DirectoryInfo(Path.Combine(presetParentPath, presetId));
            // Paths inside the preset folder are rewritten with a %preset% token. Example:
            // …\Preset3\clip.mov becomes %preset%\clip.mov. The Contains check is case-sensitive,
            // and null or empty paths pass through unchanged.
            prs.SetXML(xml, (pth) => 
            {
                if (string.IsNullOrEmpty(pth))
                    return pth;
                var fi = new FileInfo(pth);
                if (fi.FullName.Contains(presetDirectoryInfo.FullName))
                    return fi.FullName.Replace(presetDirectoryInfo.FullName.TrimEnd('\\'), "%preset%");
                return pth;
            });
            // The callback selects the first item only if the selected preset is still the one
            // just loaded.
            Model.CurrentPreset.LoadClipsInfo(Model.CurrentPreset.Clips, (c) =>
            {
                if (Model.SelectedPresetIndex != index)
                    return;
                MyListBox.SelectedIndex = 0;
            });
            return true;
        }

        private void SerializePreset(Preset pres)
        {
            if (pres == null)
                return;
            int index = Preset_Dock.GetPresetIndex(pres);
            if (index < 0)
                return;            
            var prs = Model.Presets[index];

            var path = pres.Filename;
            // The folder, XML and thumbnail work all run under m_ddrLock.
            lock (m_ddrLock)
            {
                var presetParentPath = Path.GetDirectoryName(pres.Filename);                
                string presetId = Regex.Match(pres.Filename, "Preset\\d+").Value;
                var presetDirectoryInfo = new DirectoryInfo(Path.Combine(presetParentPath, presetId));
                var xml = new XElement("preset");

                // preset dock item always has proper filename set at this point, so we save files in %filename%\Preset%index%

                if (prs.GetXML(xml, (path) => 
                {
                    if (string.IsNullOrEmpty(path))
                        return path;
                    var fi = new FileInfo(path);
                    if (fi.FullName.Contains(presetDirectoryInfo.FullName))
                        return fi.FullName.Replace(presetDirectoryInfo.FullName.TrimEnd('\\'), "%preset%");
                    return path;
                    }))
                {
                    // The preset folder is created if needed. Save errors are swallowed, but
                    // ExistsOnDisk and the thumbnail below are set regardless.
                    try
                    {
                        if (!presetDirectoryInfo.Exists)
                            presetDirectoryInfo.Create();
                        xml.Save(path);
                    }
                    catch
                    {
                    }
                }

                // saves thumbnail
                pres.ExistsOnDisk = true;
                // An empty Nametag falls back to the dock item's Tag cast to string.
                if (string.IsNullOrEmpty(pres.Nametag))
                    pres.Nametag = (string)pres.Tag;
                pres.SaveThumbnailToDisk();
            }
        }

        /// <summary>
        /// Required for IHasDeck
        /// </summary>
        public bool LoadFromPreset(Preset pres)
        {
            // Reports success without loading anything.
            return true;
        }

        public string[] AcceptableTags
        {
            get
            {
                // A new single-element array is returned on every read.
                return new[] { "ddr" };
            }
        }

        /// <summary>
        /// Required for IHasDeck
        /// </summary>
        public bool IsPresetXml
        {
            get { return false; }
        }

        #endregion
        public void RefreshListView()
        {
            Framework.UI.NetUtilities.InvokeIfNecessary(new Action(() =>
            {
                // The loading indicator is hidden, then MyListBox is removed if present and
                // reinserted as the first child of PlaylistGrid.
                ThePlaylistLoadingIndicator.Visibility = Visibility.Collapsed;
                if (PlaylistGrid.Children.Contains(MyListBox))
                {
                    // remove and re-add method (because item spacing currently messed up if not re-added) 
                    PlaylistGrid.Children.Remove(MyListBox);
                }
                PlaylistGrid.Children.Insert(0, MyListBox);

            }));
        }

        /// <summary>
        /// Forwards a changed control surface media delegate target
        /// </summary>
        private void OnControlSurfaceMediaDelegateStateChanged(object sender, Components.UI.Shortcuts.FeedbackEventArgs e)
        {
            // Feedback whose value is not a string is ignored. A string value is forwarded with
            // the shortcut name.
            if (e.Value is not string delegateTarget)
                return;

            this.SurfaceMediaDelegateChanged(e.ShortcutName, delegateTarget);
        }
    }
}
