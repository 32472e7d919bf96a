/*
 * Handles the DDR control's events and keeps the list box, its items panel, the shared
 * shortcut/macro system and the auto-play popup in step. Model notifications restore a cached
 * selection, re-layout and scroll. Panel events queue thumbnails or update the preset bin
 * thumbnail. Selection changes are reported to macros as clip indices and then synced back to the
 * model. Private fields carry state between handlers: _cachedItems between a selection cache and
 * the next clip addition, and _mouseDown, _isDragging, _draggingItems and _dropOnDDR from
 * mouse-down, through the blocking drag, to the drop.
 */
using System;
using System.Collections.Concurrent;
using Components.UI.Controls;
using Components.UI.Services;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Shortcuts;
using Components.UI.VideoControls;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Xml.Linq;
using Components.UI.DDR.Models;
using Components.UI.DDR.Interfaces;
using Components.UI.Switcher;
using Components.UI.Switcher.Models;
using Framework.UI;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using DataObject = System.Windows.DataObject;
using ListBox = System.Windows.Controls.ListBox;
using MessageBox = System.Windows.MessageBox;

namespace Components.UI.DDR
{
    public partial class DDR : UserControl,
        IHasDeck, Components.UI.VideoControls.PresetDock.I_TabWithPresets,
        INotifyPropertyChanged, IDDRSwitchedOnOffMain
    {
        #region Public event handlers
        /// <summary>
        /// Runs after the model reports added clips. When the event asks to restore the selection
        /// and a cache exists, selected items missing from the cache are dropped and the cached
        /// items are selected. The cache is then cleared so it is applied once. After that the
        /// panel's HoldOn is released, the layout is rebuilt and the list scrolls to the selection.
        /// </summary>
        private void DDRModel_ClipsAdded(object sender,
            DDRModel.ClipsAddedEventArgs e)
        {
            // With no current preset nothing happens, and _cachedItems is kept for a later event.
            if (Model == null
                || Model.CurrentPreset == null)
            {
                return;
            }

            var panel = GetWrapPanel();
            if (e.RetrieveSelection
                && _cachedItems != null)
            {
                // Copied to an array because items are removed from SelectedItems inside the loop,
                // and enumerating a collection while changing it fails.
                var items = MyListBox.SelectedItems
                    .Cast<ClipModel>()
                    .ToArray();
                // ToList takes a snapshot, so Contains and SelectItems both work on a fixed list
                // while the list box selection changes.
                var cache = _cachedItems.ToList();
                foreach (var ci in items)
                {
                    if (!cache.Contains(ci))
                    {
                        MyListBox.SelectedItems.Remove(ci);
                    }
                }

                MyListBox.SelectItems(cache);
                _cachedItems = null;
            }

            if (panel != null)
            {
                // HoldOn is cleared only after the selection has been restored and before
                // UpdateItemsLayout(true) runs.
                panel.HoldOn = false;
            }

            this.UpdateItemsLayout(true);
            ScrollToSelectedItem();
        }

        /// <summary>
        /// Instance overload used as the XAML handler. It forwards this control's Model and marks
        /// the call as not coming from a popup.
        /// </summary>
        internal void ItemVisual_Initialized(
            object sender, EventArgs e)
        {
            ItemVisual_Initialized(Model,
                sender as ClipPanel, false);
        }

        /// <summary>
        /// Queues a thumbnail for the clip behind a panel. It returns early with no model, with no
        /// matching ClipModel, or when the panel already has a thumbnail, the clip skips thumbnails
        /// on load, has no path, or its file is missing. Only when none of these apply does
        /// ThumbnailGenerator receive the panel, the clip and the popup flag.
        /// </summary>
        internal static void ItemVisual_Initialized(
            DDRModel? model, ClipPanel? clipPanel,
            bool fromPopup)
        {
            if (model == null)
            {
                return;
            }

            var found = FindItemFromVisual(clipPanel);
            if (found == null)
            {
                return;
            }

            if (clipPanel.HasThumbnail
                || found.IgnoreThumbnailOnLoad
                || string.IsNullOrEmpty(found.Path)
                || !found.FileExists)
            {
                return;
            }

            ThumbnailGenerator.Instance.Add(clipPanel, found, fromPopup);
        }

        public void TitleGearMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The title bar's gear, a toggle, turns the toolbar settings on or off.
            var titleGear = sender as ToggleButton;
            if (titleGear != null)
            {
                var shortcut = Shortcuts.Shortcuts.GetShortcuts();

                if (titleGear.IsChecked == true)
                    shortcut.TriggerShortcut("toolbar_settings_on");
                else
                    shortcut.TriggerShortcut("toolbar_settings_off");
            }

            // Handled is set whether or not the sender was a toggle, so the routed mouse-up stops
            // here.
            e.Handled = true;
            // The clip is resolved from the sender's visual. A sender with no clip ends here,
            // after the toolbar shortcut has already fired.
            var item = FindItemFromVisual(sender);
            if (item == null)
            {
                return;
            }

            Model.EditTitle(Model.CurrentPreset, item);
        }

        /// <summary>
        /// Context-menu route to title editing. It uses the list box's primary SelectedItem, so
        /// with several clips selected only that one is edited.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (Model == null
                || MyListBox.SelectedItem == null)
            {
                return;
            }

            Model.EditTitle(Model.CurrentPreset,
                MyListBox.SelectedItem as ClipModel);
        }

        private void LayoutRoot_ThumbnailChanged(object sender,
            EventArgs e)
        {
            // Raised before any guard, so bindings to Thumbnail refresh even when no preset is
            // loaded.
            this.NotifyPropertyChanged("Thumbnail");
            if (Model == null
                || Model.CurrentPreset == null)
            {
                return;
            }

            var parentClipModel = FindItemFromVisual(sender);
            if (parentClipModel == null
                || string.IsNullOrEmpty(parentClipModel.Path))
            {
                return;
            }

            // The preset bin thumbnail follows only the current preset's first clip (index 0), and
            // only once its panel holds a non-default thumbnail.
            var parentRoot = FindRootPanel(sender);
            if (parentClipModel != null
                && parentRoot != null
                && parentRoot.HasThumbnail
                && parentRoot.Thumbnail != null
                && Model.CurrentPreset.Clips.IndexOf(parentClipModel) == 0)
            {
                if (ThumbnailGenerator.IsDefaultThumbnail(parentRoot.Thumbnail))
                {
                    return;
                }

                // Regenerates when _canSetPresetBinThumbnail allows it or the selected preset has
                // no thumbnail yet. Clearing the flag first means later changes to the first clip
                // are skipped while the preset already has a thumbnail.
                if (Preset_Dock.SelectedPreset != null
                    && (_canSetPresetBinThumbnail
                        || Preset_Dock.SelectedPreset
                            .Thumbnail == null))
                {
                    _canSetPresetBinThumbnail = false;
                    GenerateThumbnailForPreset(Preset_Dock.SelectedPreset);
                }
            }
        }

        /// <summary>
        /// The shortcut name comes from the prefix: IN_Point_button gives "&lt;prefix&gt;_mark_in"
        /// and any other sender gives "&lt;prefix&gt;_mark_out".
        /// </summary>
        private void InOutButton_Clicked(object sender, RoutedEventArgs e)
        {
            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(
                this.ShortcutsPrefix + "_mark_" +
                (sender == IN_Point_button ? "in" : "out"));
        }

        /// <summary>
        /// The main display shows project time, so subtracting the playing preset's ProjectTime
        /// gives the offset to jump to. Example: display 125 s and ProjectTime 100 s call Jump(25,
        /// false).
        /// </summary>
        private void OnUserTimeInput(object sender, EventArgs e)
        {
            if (this.Model == null
                || Model.PlayingPreset == null)
            {
                return;
            }

            this.Model.Jump(
                TheTimeCodeDisplay.Seconds - Model.PlayingPreset.ProjectTime,
                false);
        }

        /// <summary>
        /// Clip-relative seek. The playing clip's StartTime is subtracted from the entered seconds
        /// and the result is clamped at 0. Example: entering 40 s with StartTime 55 seeks to 0, not
        /// -15.
        /// </summary>
        private void Timecode2_OnUserTimeInput(object sender, EventArgs e)
        {
            if (Model == null
                || Model.PlayingPreset == null
                || Model.PlayingClip == null
                || !(sender is TimeCodeDisplay))
            {
                return;
            }

            Model.Seek(Model.PlayingPreset, Math.Max(0,
                    (sender as TimeCodeDisplay).Seconds
                    - Model.PlayingClip.StartTime),
                true);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Depth-first search that returns the first descendant of type T. Each child is tested
        /// before its subtree is searched, and the next sibling is tried only if that subtree had
        /// no match. Returns null when there is none.
        /// </summary>
        private static T GetVisualChild<T>(DependencyObject parent)
            where T : Visual
        {
            T child = default(T);

            var numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        /// <summary>
        /// Reaches the DDRItemsPanel that hosts the items by way of the list's ItemsPresenter.
        /// Returns null while neither can be found in the visual tree.
        /// </summary>
        private DDRItemsPanel GetWrapPanel()
        {
            var presenter = GetVisualChild<ItemsPresenter>(MyListBox);
            return presenter == null
                ? null
                : GetVisualChild<DDRItemsPanel>(presenter);
        }

        /// <summary>
        /// Scrolls the items panel to the selection. It does nothing while the current preset is
        /// loading, when nothing is selected, or when the selected container is taller than the
        /// list box. An explicit index can be passed, but a focused selected item replaces it.
        /// </summary>
        private void ScrollToSelectedItem(int? index = null)
        {
            if (
                (Model != null && Model.CurrentPreset != null
                 && Model.CurrentPreset.Loading)
                || MyListBox.SelectedItem == null)
            {
                return;
            }

            var container =
                MyListBox.ItemContainerGenerator
                    .ContainerFromItem(MyListBox.SelectedItem)
                as ListViewItem;
            if (container != null
                && MyListBox.ActualHeight < container.ActualHeight)
            {
                return;
            }

            var panel = GetWrapPanel();
            if (panel == null)
            {
                return;
            }

            //if we have multiple selection find the one that is focused
            // and scroll to it's index
            foreach (var mItem in MyListBox.SelectedItems)
            {
                // Items that are not ClipModel are skipped, because their index in Clips cannot be
                // taken.
                if (!(mItem is ClipModel))
                {
                    continue;
                }

                var cont = MyListBox.ItemContainerGenerator
                               .ContainerFromItem(mItem)
                           as ListViewItem;
                if (cont is not { IsFocused: true })
                {
                    continue;
                }

                // The index is taken from the current preset's Clips, not from the list box, and
                // it replaces any index passed in.
                index = Model.CurrentPreset.Clips.IndexOf(
                    mItem as ClipModel);
                break;
            }

            // Uses the given index when no focused selected container was found, or the list box's
            // SelectedIndex when none was given either.
            panel.ScrollToItemIndex(
                index ?? MyListBox.SelectedIndex);
        }

        /// <summary>
        /// Steps run in order: the pending mouse-up selection is cleared, SelectedItems is
        /// refreshed from the list box, the view scrolls, macros are told, and finally the model
        /// syncs with this control as the source.
        /// </summary>
        private void MyListBox_SelectionChanged(object sender,
            SelectionChangedEventArgs e)
        {
            _selectingItemOnMouseUp = null;
            SelectedItems = MyListBox.SelectedItems.Cast<ClipModel>();
            ScrollToSelectedItem();
            SendSelectionToMacro();
            Model?.SyncSelection(this, SelectedItems);
        }

        /// <summary>
        /// Reports the selection to macros as one of three shortcuts. Setting
        /// _sendSelectionToMacroDisabled suppresses one call only, because the guard branch resets
        /// it. The guard also skips sending, and resets the flag, when there is no preset, the
        /// preset has no clips, or the list box is within a selection.
        /// </summary>
        private void SendSelectionToMacro()
        {
            if (_sendSelectionToMacroDisabled
                || Model == null
                || Model.CurrentPreset == null
                || Model.CurrentPreset.Clips.Count() == 0
                || MyListBox.IsWithinSelection)
            {
                _sendSelectionToMacroDisabled = false;
                return;
            }

            // An empty selection sends deselect. All items selected in a list of more than one
            // sends selectall. Anything else sends the indices, including a one-item list that is
            // fully selected.
            if (MyListBox.SelectedItems.Count < 1)
            {
                Shortcuts.Shortcuts.GetShortcuts()
                    .SendShortcutToMacro(this.ShortcutsPrefix
                                         + "_deselect_clips", null);
            }
            else if (MyListBox.Items.Count > 1
                     && MyListBox.SelectedItems.Count ==
                     MyListBox.Items.Count)
            {
                Shortcuts.Shortcuts.GetShortcuts()
                    .SendShortcutToMacro(this.ShortcutsPrefix
                    + "_selectall_clips", null);
            }
            else
            {
                var sel = this.SelectedItems;
                // Joins indices in the current preset's Clips with commas in SelectedItems order.
                // Example: clips 3, 0 and 4 selected give "3,0,4," and the TrimEnd below makes it
                // "3,0,4".
                var items = sel == null || sel.Count() < 1
                    ? string.Empty
                    : this.SelectedItems
                        .Select(x => Model.CurrentPreset.Clips.IndexOf(x))
                        .Aggregate("",
                            (@ret, x) => @ret + x + ",");
                items = items.TrimEnd(',');
                Shortcuts.Shortcuts.GetShortcuts()
                    .SendShortcutToMacro(this.ShortcutsPrefix
                    + "_select_clips", items);
            }

            // The shortcut state is updated only after something was sent; the guard branch
            // returns before this.
            UpdateSelectionState();
        }

        /// <summary>
        /// Stores the selection as shortcut state, as pipe-separated indices with the trailing pipe
        /// kept, for example "0|3|4|". An empty selection stores an empty string, and with no
        /// preset or no clips the state is left unchanged.
        /// </summary>
        private void UpdateSelectionState()
        {
            if (Model == null || Model.CurrentPreset == null
                || Model.CurrentPreset.Clips.Count() == 0)
            {
                return;
            }

            var sel = this.SelectedItems;
            var items = sel == null || sel.Count() < 1
                ? string.Empty
                : this.SelectedItems
                    .Select(x => Model.CurrentPreset.Clips.IndexOf(x))
                    .Aggregate("",
                        (@ret, x) => @ret + x + "|");

            Shortcuts.Shortcuts.GetShortcuts()
                .SetState(this.ShortcutsPrefix + "_select_clips", items);
        }

        private void SendAddClipsToMacro(params string[] files)
        {
            if (files == null)
            {
                return;
            }

            // Each path is followed by a pipe, so ["a","b"] becomes "a|b|" and an empty array
            // sends an empty string.
            var ret = files.Aggregate("", (dir, x) => dir + x + "|");

            Shortcuts.Shortcuts.GetShortcuts()
                .SendShortcutToMacro(this.ShortcutsPrefix + "_add_clips", ret);
        }

        private void MyListBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ScrollToSelectedItem();
        }

        private void ShowOnSwitcherPaneChanged(object sender, EventArgs e)
        {
            // Transition panels are refreshed on every change. The index is sent to macros only
            // when the viewed preset is the playing one.
            this.UpdateAutoPlayTransitions(false);
            if (Model == null || Model.CurrentPreset == null
                || Model.PlayingPreset == null
                || Model.CurrentPreset != Model.PlayingPreset)
            {
                return;
            }

            if (sender is HierarchicalCombo hComb)
            {
                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(
                    Model.ShortcutsPrefix + "_set_show_on_switcher_index",
                    hComb.SelectedIndex);
            }
        }

        private void AutoPlayButtonClicked(object sender, EventArgs e)
        {
            if (e is RoutedEventArgs args)
            {
                args.Handled = true;
            }

            // Rebinding IsChecked one-way to AutoPlayInActivated replaces the value the click set,
            // so the button's checked state comes from the model. The binding is made even when
            // Model is null.
            ShowOnButton.SetBinding(ToggleButton.IsCheckedProperty,
                new Binding("AutoPlayInActivated") { Source = Model, Mode = BindingMode.OneWay });

            if (Model == null)
            {
                return;
            }

            Model.ToggleAutoPlay();
            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(
                this.ShortcutsPrefix + "_show_on_switcher",
                null);
        }

        private void AutoPlaySettingsClicked(object sender,
            RoutedEventArgs e)
        {
            // Panels are refreshed without resetting selection before the popup opens to the left
            // of the clicked element.
            this.UpdateAutoPlayTransitions(false);
            AutoPlayPopup.Placement = PlacementMode.Left;
            AutoPlayPopup.PlacementTarget = sender as UIElement;
            AutoPlayPopup.IsOpen = true;
            // Removing the handler before adding it keeps a single Closed subscription however
            // often the popup is opened.
            AutoPlayPopup.Closed -=
                ActivateMainWindowOnPopupClosed;
            AutoPlayPopup.Closed +=
                ActivateMainWindowOnPopupClosed;
        }

        /// <summary>
        /// Fills the in and out transition panels from one switcher pane and returns that pane. It
        /// returns null for a negative or out-of-range index, a missing pane collection, panel or
        /// pane. The pane index is 0 when the playing preset auto-plays on PGM; otherwise it is the
        /// row combobox selection.
        /// </summary>
        private ISwitcherPane UpdateAutoPlayTransitions(
            bool resetSelection)
        {
            var index = this.Model != null
                                        && Model.PlayingPreset != null
                                        && Model.PlayingPreset.OnPGMAutoPlay
                ? 0 //if we are on PGM, it can only be Cut
                : AutoPlaySwitcherRowCombobox.SelectedIndex;
            var switcherPanesCollection = ServiceResolver.ResolveService<ISwitcherPanesCollection>();

            if (index < 0
                || switcherPanesCollection == null
                || switcherPanesCollection.Count <= index
                || AutoPlayInTransitionsPanel == null
                || AutoPlayOutTransitionsPanel == null)
            {
                return null;
            }

            var pane = switcherPanesCollection[index];
            if (pane == null)
            {
                return null;
            }

            foreach (var controls in new[]
                     {
                         AutoPlayInTransitionsPanel,
                         AutoPlayOutTransitionsPanel
                     })
            {
                // Both panels loop up to the smaller of the pane's preset count and the in-panel's
                // child count. Children that are not transition presets are skipped.
                for (var i = 0; i < Math.Min(
                         pane.TransitionPresets.Length,
                         AutoPlayInTransitionsPanel.Children.Count);
                     i++)
                {
                    var preset = controls.Children[i] as Onyx_TransitionPreset;
                    if (preset == null)
                    {
                        continue;
                    }

                    var path = pane.TransitionPresets == null
                        || i < 0
                        || i > pane.TransitionPresets
                            .Length
                        ? string.Empty
                        : pane.TransitionPresets[i];
                    preset.Path = path;

                    // A slot stays enabled when its path is empty, is "fade" in any case, or has
                    // any extension other than .liveset. So only .liveset paths are disabled.
                    var isBuiltIn = string.IsNullOrEmpty(path)
                                    || path.ToLower() == "fade"
                                    || path.GetFileExtension().ToLower()
                                    != ".liveset";

                    // Slot 0 is the cut and slot 1 the fade, by position alone.
                    preset.IsCut = i == 0;
                    preset.IsFade = i == 1;
                    preset.IsEnabled = isBuiltIn;
                    // One slot per panel is selected. With resetSelection or no playing preset it
                    // is the pane's SelectedTransitionIndex; otherwise it is the playing preset's
                    // stored in or out index. Example: an in-index of 2 selects only the third
                    // slot of the in-panel.
                    preset.IsSelected = i ==
                                        (resetSelection || Model == null
                                                        || Model.PlayingPreset
                                                        == null
                            ? pane.SelectedTransitionIndex
                            : controls == AutoPlayInTransitionsPanel
                                ? Model.PlayingPreset.AutoPlayInSelectedTransitionIndex
                                : Model.PlayingPreset
                                    .AutoPlayOutSelectedTransitionIndex);
                }
            }

            return pane;
        }

        /// <summary>
        /// Works like a radio group. Every preset in the sender's WrapPanel is deselected and then
        /// the sender is selected. The slot index comes from the sender's Tag, which must parse as
        /// an int. The in-panel sets the in index, and any other panel, including none, sets the
        /// out index; both are also sent to macros.
        /// </summary>
        private void AutoPlayTransitionSelected(object sender, RoutedEventArgs e)
        {
            if (!(sender is Onyx_TransitionPreset))
            {
                return;
            }

            var panel =
                ControlsHelper.FindSpecificParent<WrapPanel>(
                    sender as Onyx_TransitionPreset);
            if (panel != null)
            {
                ControlsHelper
                    .FindAllCntrlsOfTypeTAndDoAction<Onyx_TransitionPreset>(
                        panel, x =>
                        {
                            x.IsSelected = false;
                        });
            }

            (sender as Onyx_TransitionPreset).IsSelected = true;

            if (Model == null || Model.PlayingPreset == null)
            {
                return;
            }

            var index = int.Parse(((sender as Onyx_TransitionPreset)
                .Tag).ToString());
            if (panel == AutoPlayInTransitionsPanel)
            {
                Model.PlayingPreset.AutoPlayInSelectedTransitionIndex =
                    index;
                Shortcuts.Shortcuts.GetShortcuts()
                    .SendShortcutToMacro(
                        Model.ShortcutsPrefix +
                        "_set_show_on_switcher_in_transition_index"
                        , index);
            }
            else
            {
                Model.PlayingPreset.AutoPlayOutSelectedTransitionIndex =
                    index;
                Shortcuts.Shortcuts.GetShortcuts()
                    .SendShortcutToMacro(
                        Model.ShortcutsPrefix +
                        "_set_show_on_switcher_out_transition_index"
                        , index);
            }
        }

        private void AutoPlayPopupCloseButtonClicked(object sender,
            RoutedEventArgs e)
        {
            AutoPlayPopup.IsOpen = false;
        }

        /// <summary>
        /// Opens the event-trigger popup for the right-clicked clip. The property handler is
        /// detached while the popup is preloaded, so setting its values does not write back to the
        /// selected clips, and it is attached again before Open. An empty or "[none]" macro name
        /// shows as "[none]".
        /// </summary>
        private void EventTriggers_Click(object sender, EventArgs e)
        {
            if (MyListBox.SelectedItem == null)
            {
                return;
            }

            EventTriggers_Popup.PropertyChanged -=
                this.OnEventTriggerPropertyChanged;
            if (PlaylistItemRightClicked != null)
            {
                if (string.IsNullOrEmpty(PlaylistItemRightClicked
                        .StartMacroName)
                    || PlaylistItemRightClicked.StartMacroName
                    == "[none]")
                {
                    EventTriggers_Popup.SelectedOnEvent = "[none]";
                }
                else
                {
                    EventTriggers_Popup.SelectedOnEvent =
                        PlaylistItemRightClicked.StartMacroName;
                }

                if (string.IsNullOrEmpty(PlaylistItemRightClicked
                        .StopMacroName)
                    || PlaylistItemRightClicked.StopMacroName == "[none]")
                {
                    EventTriggers_Popup.SelectedOffEvent = "[none]";
                }
                else
                {
                    EventTriggers_Popup.SelectedOffEvent =
                        PlaylistItemRightClicked.StopMacroName;
                }
            }

            EventTriggers_Popup.PropertyChanged +=
                this.OnEventTriggerPropertyChanged;

            EventTriggers_Popup.Open();
        }

        /// <summary>
        /// Applies the popup's chosen macro name to every selected clip, not only the right-clicked
        /// one. Other property names are ignored.
        /// </summary>
        private void OnEventTriggerPropertyChanged(object sender,
            PropertyChangedEventArgs e)
        {
            var selectedItems = SelectedItems;
            if (selectedItems == null)
            {
                return;
            }

            if (e.PropertyName == "SelectedOnEvent")
            {
                foreach (var clipModel in selectedItems)
                {
                    clipModel.StartMacroName = EventTriggers_Popup.SelectedOnEvent;
                }
            }
            else if (e.PropertyName == "SelectedOffEvent")
            {
                foreach (var clipModel in selectedItems)
                {
                    clipModel.StopMacroName = EventTriggers_Popup.SelectedOffEvent;
                }
            }
        }

        private void OnSelectedItemChanged(object sender, EventArgs e)
        {
        }

        private void ConfigContinue(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Static dependency-property callback. It acts only when the new value is true: it sets
        /// fixed sizes on the popup and both grids and collapses the child at index 8 of each
        /// transitions panel. A false value leaves them as they are.
        /// </summary>
        private static void DP_TransitionsLayoutChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            var thisDDR = sender as DDR;
            if (thisDDR == null)
            {
                return;
            }

            if (!(bool)e.NewValue)
            {
                return;
            }

            thisDDR.AutoPlayPopup.Width = 513;
            thisDDR.AutoPlayPopup.Height = 135;
            thisDDR.AutoPlayInTransitionsPanelGrid.Width = 245;
            thisDDR.AutoPlayInTransitionsPanelGrid.Height = 72;
            thisDDR.AutoPlayInTransitionsPanel.Children[8].Visibility =
                Visibility.Collapsed;

            thisDDR.AutoPlayOutTransitionsPanelGrid.Width = 245;
            thisDDR.AutoPlayOutTransitionsPanelGrid.Height = 72;
            thisDDR.AutoPlayOutTransitionsPanel.Children[8].Visibility =
                Visibility.Collapsed;
        }

        private void TranscodeClick(object sender, EventArgs e)
        {
            if (Model == null
                || SelectedItems == null)
            {
                return;
            }

            // Groups the selection by path so each distinct path is visited once.
            var selected = (from x in SelectedItems
                group x by x.Path
                into grp select grp.Key).ToArray();
            for (var i = 0; i < selected.Length; i++)
            {
                // Every clip in the current preset whose path matches, ignoring case, is queued.
                // This includes unselected clips that share a selected clip's file.
                var relatedClips = Model.CurrentPreset.Clips
                    .Where(clipModel => string.Compare(clipModel.Path,
                                            selected[i], true) == 0)
                    .ToArray();
                foreach (var rClip in relatedClips)
                {
                    Transcoder.Instance.Add(rClip);
                }
            }

            // The macro shortcut is sent even when nothing was queued.
            Shortcuts.Shortcuts.GetShortcuts()
                .SendShortcutToMacro(
                    ShortcutsPrefix + "_transcode_selected", null);
        }

        private void TranscodeClickIcon(object sender,
            MouseEventArgs e)
        {
            TranscodeClickIcon(sender);
        }

        /// <summary>
        /// Static route used from a clip panel's icon. It queues the clip only when the clip
        /// exists, is not already transcoding and ShouldTranscode is true. It then sends the file
        /// path to macros under the owning DDR's prefix.
        /// </summary>
        internal static void TranscodeClickIcon(object? sender)
        {
            ClipPanel? panel = FindRootPanel(sender);
            if (panel == null)
            {
                return;
            }

            if (panel.Clip == null
                || panel.Clip.IsTranscoding
                || !panel.Clip.ShouldTranscode)
            {
                return;
            }

            Transcoder.Instance.Add(panel.Clip);

            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(
                panel.DDR.ShortcutsPrefix + "_transcode_file", panel.Clip.Path);
        }

        private void CancelTranscodeClick(object sender, EventArgs e)
        {
            if (Model == null
                || SelectedItems == null)
            {
                return;
            }

            // Cancels by distinct path, so every job for a selected clip's file is targeted. No
            // macro shortcut is sent here.
            var selected = (from x in SelectedItems
                group x by x.Path
                into grp select grp.Key).ToArray();
            foreach (var file in selected)
            {
                Transcoder.Instance.Cancel(file);
            }
        }

        private void CancelAllTranscodingClicked(object sender, EventArgs e)
        {
            Transcoder.Instance.CancelAll();
        }

        /// <summary>
        /// Starts a drag from the list. _mouseDown must be set and no drag already in progress;
        /// _isDragging stays true for the whole blocking DoDragDrop call.
        /// </summary>
        private void MyListBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_mouseDown || _isDragging)
            {
                return;
            }

            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                _mouseDown = false; //mouse up happened outside?
                return;
            }

            var pos = e.GetPosition(MyListBox);
            //Drag starts only once the mouse has moved far enough..
            if (Math.Abs(_mouseDownPos.X - pos.X) < 10
                && Math.Abs(_mouseDownPos.Y - pos.Y) < 10)
            {
                return;
            }

            // The array is sized to the selection count. Slots whose container is not found stay
            // null, which is why the cleanup loop checks for null.
            _draggingItems = new ClipPanel[
                MyListBox.SelectedItems.Count];
            var iDrags = -1;

            //find any multiselected items..

            foreach (var item in MyListBox.SelectedItems)
            {
                iDrags++;
                var container = this.GetRootPanelFromItem(item
                    as ClipModel);
                if (container != null)
                {
                    container.IsDragging = true;
                    _draggingItems[iDrags] = container;
                }
            }

            _dropIndex = null;
            // Holding Control requests a copy; otherwise a move is requested.
            var copyMode = ((int)Keyboard.Modifiers & (int)ModifierKeys.Control)
                           == (int)ModifierKeys.Control;

            // Before the drag, the selection goes to macros, copy_selected is recorded with Value
            // 1, and the selected clips are cached through a macro-processed trigger. That cache
            // is what remove_currently_cached_clips removes after a move onto a DDR.
            SendSelectionToMacro();
            var eSCopy = new ShortcutEventArgs
            {
                ShortcutName = this.ShortcutsPrefix + "_copy_selected",
                Value = 1
            };

            Shortcuts.Shortcuts.GetShortcuts()
                .SendShortcutToMacro(eSCopy.ShortcutName, eSCopy);

            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(
                this.ShortcutsPrefix + "_cache_currently_selected_clips",
                new ShortcutEventArgs
                {
                    ShortcutName = this.ShortcutsPrefix +
                                   "_cache_currently_selected_clips"
                },
                ShortcutProcessing.ProcessWithMacro, true);

            _dropOnDDR = false;
            _isDragging = true;

            // Snapshots playback: whether the clip is playing and not paused, the preset time (0
            // with no playing preset), the alias only when playing, and the wall clock in seconds,
            // because a tick is 100 ns and dividing by 1e7 converts ticks to seconds.
            if (Model != null && Model.PlayingClip != null)
            {
                WasPlayingBeforeDragAndDrop = Model.PlayingClip.IsPlaying && !Model.PlayingClip.IsPaused;
                CurrentPlayTimeBeforeDragAndDrop = Model.PlayingPreset != null
                    ? Model.PlayingPreset.CurrentTime
                    : 0;
                if (WasPlayingBeforeDragAndDrop)
                {
                    CurrentPlayingClipAlias = Model.PlayingClip.Alias;
                }

                PassedTimeUntilDragAndDrop = DateTime.Now.Ticks / 1e+7;
            }

            // DoDragDrop blocks until the drop completes or is cancelled, so the fields below are
            // reset only after it returns.
            var effect = DragDrop.DoDragDrop(this,
                CreateObjectData(true), copyMode
                    ? DragDropEffects.Copy
                    : DragDropEffects.Move);

            _isDragging = false;
            _selectingItemOnMouseUp = null;
            _mouseDown = false;

            // _dropOnDDR was cleared before the drag started. When it is true after a Move, the
            // cached clips are removed from their old place and the method returns.
            if (_dropOnDDR 
                && effect == DragDropEffects.Move)
            {
                Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(
                    this.ShortcutsPrefix + "_remove_currently_cached_clips",
                    new ShortcutEventArgs
                    {
                        ShortcutName = this.ShortcutsPrefix +
                                       "_remove_currently_cached_clips"
                    },
                    ShortcutProcessing.ProcessWithMacro, true);
                return;
            }

            if (_draggingItems == null)
            {
                return;
            }

            // In the other cases, such as a copy, a cancel or a drop elsewhere, each dragged
            // panel's IsDragging flag is cleared.
            foreach (var item in _draggingItems)
            {
                if (item != null)
                {
                    item.IsDragging = false;
                }
            }

            _draggingItems = null;
        }

        /// <summary>
        /// Clip data in the control's own format accepts whatever effects are allowed. File drops
        /// are accepted only as copies, and anything else is refused.
        /// </summary>
        internal DragDropEffects CheckDragOver(IDataObject data,
            DragDropEffects allowedEffects)
        {
            if (data.GetDataPresent("ZennoNia.IxteZo.Clip"))
            {
                return allowedEffects;
            }

            return data.GetDataPresent(DataFormats.FileDrop)
                ? DragDropEffects.Copy
                : DragDropEffects.None;
        }

        /// <summary>
        /// Walks up from the event's original source to the nearest ListViewItem. It stops with
        /// null on reaching MyListBox or when the source is not a DependencyObject.
        /// </summary>
        private ListViewItem GetListViewItemFromEvent(object sender,
            object originalSource)
        {
            if (originalSource is DependencyObject src)
            {
                for (var dep = src; dep != null; dep = VisualTreeHelper.GetParent(dep))
                {
                    if (dep == MyListBox)
                    {
                        break;
                    }

                    if (dep is ListViewItem item)
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Depth-first search for the first ScrollViewer. It matches the exact type only, so
        /// subclasses are not returned. Children that are not FrameworkElement recurse as null and
        /// yield nothing.
        /// </summary>
        private ScrollViewer GetScrollviewer(
            FrameworkElement? fe)
        {
            if (fe == null)
            {
                return null;
            }
            if (fe.GetType() == typeof(ScrollViewer))
            {
                return (ScrollViewer)fe;
            }

            ScrollViewer retVal = null;
            for (int i = 0;
                 i < VisualTreeHelper.GetChildrenCount(fe); i++)
            {
                var child = VisualTreeHelper.GetChild(fe, i)
                    as FrameworkElement;
                retVal = GetScrollviewer(child);
                if (retVal != null)
                {
                    break;
                }
            }

            return retVal;
        }
        #endregion
    }
}
