/*
 * Wires a clip-playback tab to its model and to named shortcuts, then runs the actions those
 * shortcuts trigger. On first load, Control_Loaded connects each preset slot in the dock to this
 * tab and restores per-tab session values. UpdatePresets and UpdatePresetBin bind each PresetModel
 * to the dock slot at the same index. AttachHandlersToShortcuts registers handlers under names
 * built from ShortcutsPrefix; they act on Model.CurrentPreset's clips (transport, scrubbing,
 * in/out marks, split, move, copy/paste, tags, audio level, play modes, transcoding) and read
 * their inputs from ShortcutEventArgs values. The remaining methods handle angle selection, preset
 * dock events, context-menu actions and lookups between ClipModel items and their ClipPanel
 * visuals in MyListBox.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.DDR.Interfaces;
using Components.UI.DDR.Models;
using Components.UI.FileBrowsers;
using Components.UI.Macros;
using Components.UI.Services;
using Components.UI.Shortcuts;
using Components.UI.VideoControls;
using Components.UI.VideoControls.PresetDock;
using Components.UI.Switcher;
using FrameWork.Win32Utilities;
using Framework.UI;
using Framework.UI.Video;
using Framework.UI.Localization;
using Macro = Components.UI.Macros.MacroController;
using X = Framework.Versions;
using MC = Components.UI.MediaPool;
using AutoplayTransitionTypeEnum = FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.autoplay_transition_type_enum;

namespace Components.UI.DDR
{
    public partial class DDR : UserControl, IHasDeck, I_TabWithPresets, INotifyPropertyChanged, IDDRSwitchedOnOffMain
    {
        #region INotifyPropertyChanged
        /// <summary>
        /// Raises PropertyChanged for the given property name only when a handler is attached; with
        /// no subscribers the call does nothing.
        /// </summary>
        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion

        #region Member Functions
        /// <summary>
        /// Loaded can fire again each time the control re-enters the visual tree, so m_Loaded makes
        /// the one-time setup below run once per instance; design-time loads are skipped entirely.
        /// </summary>
        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            if (m_Loaded)
                return;

            m_Loaded = true;

            // A ContextMenu lives outside the control's visual tree, so it is given this control's
            // name scope to let names inside the menu resolve against the control.
            NameScope.SetNameScope(TheContextMenu, NameScope.GetNameScope(this));

            // Video playback depends only on ContentTypes containing "clips" in any casing, e.g.
            // "Stills,Clips" enables it and "Stills" does not; without it the speed slider and its
            // background are hidden and disabled.
            CanPlayVideo = ContentTypes.ToLower().Contains("clips");
            if (CanPlayVideo == false)
            {
                Speed_BG_Shape_Off.Visibility = System.Windows.Visibility.Hidden;
                SpeedSliderGrid.Visibility = System.Windows.Visibility.Hidden;
                TheSpeedSlider.Width = 10;
                TheSpeedSlider.Visibility = System.Windows.Visibility.Hidden;
                TheSpeedSlider.IsEnabled = false;
            }
            PresetDock dock = Preset_Dock;
            // Slots are looked up by the element names Preset0 through Preset(MaxNumPresets-1); a
            // slot with no matching element stays null in the array and gets no handlers.
            Preset[] presets = new Preset[PresetDock.MaxNumPresets];
            for (int i = 0; i < PresetDock.MaxNumPresets; i++)
            {
                string preset_name = "Preset" + i.ToString();
                presets[i] = dock.FindName(preset_name) as Preset;

                if (presets[i] != null)
                {
                    // Each found slot learns its owning tab, loads its thumbnail, and routes
                    // delete, export, import and shared-playlist requests to the handlers in the
                    // Preset Events region of this file.
                    presets[i].SetAncestorTab(this);
                    presets[i].LoadThumbnailFromDisk();
                    presets[i].Deleted += new EventHandler(DDR_PresetDeleted);
                    presets[i].PreviewExport += new EventHandler(DDR_PreviewExport);
                    presets[i].Imported += new EventHandler(DDR_Import);
                    presets[i].SharedPlaylistLoadRequest += DDR_SharedPlaylistLoadRequest;
                    presets[i].populateSharedPlaylistMenuDelegate = SharedPlaylistAccess.PopulateMenu;
                }
            }
            // Binds any preset models that already exist when the control loads; models added
            // later reach UpdatePresetBin through UpdatePresets.
            if (Model != null)
            {
                for (int i = 0; i < Model.Presets.Count; ++i)
                    UpdatePresetBin(i);
            }
            string savedPreset = null;
            // The session handler returns, for this tab's lowercase Name, the index of the slot to
            // reselect; that index picks straight from the presets array, so a slot with no named
            // element selects null.
            dock.SelectedPreset = presets[SessionHandler.GetSessionHandler().LoadTabElement(Name.ToLower(), ref savedPreset)];

            // Countdown mode is turned off only when the saved "<name>_is_countdown" attribute
            // equals "false" ignoring case; a missing or different value keeps the display's
            // current setting.
            if (String.Equals(SessionHandler.GetSessionHandler().GetAttribute(Name.ToLower() + "_is_countdown"), "false", StringComparison.OrdinalIgnoreCase))
            {
                TheTimeCodeDisplay.IsCountdown = false;
            }

            // The m_Loaded guard keeps this exit handler from being subscribed twice; at exit it
            // stores the countdown flag and the model's video and audio delays under keys prefixed
            // with the lowercase control name.
            SessionHandler.GetSessionHandler().SaveForExit += (save_sender, save_args) =>
            {
                SessionHandler.GetSessionHandler().SetAttribute(Name.ToLower() + "_is_countdown", TheTimeCodeDisplay.IsCountdown.ToString(), false);
                SessionHandler.GetSessionHandler().SetAttribute(Name.ToLower() + "_video_delay", Model.VideoDelay.ToString(), false);
                SessionHandler.GetSessionHandler().SetAttribute(Name.ToLower() + "_audio_delay", Model.AudioDelay.ToString(), false);
            };

            // Retrieve the DefaultStillDuration value
            String duration; 
            // DefaultStillDuration is parsed from the session value with FixedConvert and falls
            // back to 5.0 when the attribute is missing or empty; the set_duration shortcut uses
            // it to reset still clips.
            duration = SessionHandler.GetSessionHandler().GetAttribute("DefaultStillDuration");
            if (duration != null && !String.IsNullOrEmpty(duration))
            {
                DefaultStillDuration = FixedConvert.ToDouble(duration);
            }
            else {
                DefaultStillDuration = 5.0;
            }
        }

        /// <summary>
        /// Binds one dock slot to the PresetModel at the same index: the slot's ExistsOnDisk
        /// follows Enabled and its Nametag follows Name, both two-way, and the model's bin
        /// Directory comes from the slot's file path. Nothing happens when there is no model at the
        /// index, the model is already initialized, there is no dock slot, or the slot has no
        /// Filename.
        /// </summary>
        private void UpdatePresetBin(int index)
        {
            PresetDock dock = Preset_Dock;
            Preset preset = index < dock.NumPresets ? dock.GetPreset(index) : null;
            PresetModel presetModel = Model == null || index >= Model.Presets.Count ? null : Model.Presets[index];
            if (presetModel == null)
            {
                return;
            }
            else if (presetModel.BinInitialized == true || preset == null || String.IsNullOrEmpty(preset.Filename))
            {
                return;
            }
            preset.SetBinding(Preset.ExistsOnDiskProperty, new Binding("Enabled") { Source = presetModel, Mode = BindingMode.TwoWay });
            preset.SetBinding(Preset.NametagProperty, new Binding("Name") { Source = presetModel, Mode = BindingMode.TwoWay });
            // Directory is the slot's file path without its extension, e.g. Filename
            // "Bins\Show.ddr" gives Directory "Bins\Show".
            presetModel.Directory = Path.Combine(Path.GetDirectoryName(preset.Filename), Path.GetFileNameWithoutExtension(preset.Filename));
            // BinInitialized is set after the bindings, so later calls from UpdatePresets or
            // collection changes return early instead of binding the same model again.
            presetModel.BinInitialized = true;
        }

        /// <summary>
        /// Walks the given preset models, or all of Model.Presets when none are given; startIndex
        /// maps list position i to dock slot ind, so new items from a collection change land on
        /// their real slots.
        /// </summary>
        private void UpdatePresets(System.Collections.Generic.IList<PresetModel> items = null, int startIndex = 0)
        {
            if (Model == null) {
                return;
            }
            PresetDock dock = Preset_Dock;
            if (items == null) {
                items = Model.Presets;
            }
            for (int i = 0; i < items.Count; i++)
            {
                int ind = i + startIndex;
                var item = items[i];
                var preset = ind < dock.NumPresets ? dock.GetPreset(ind) : null;
                // Reference check for the first model preset, which can only match when i and
                // startIndex are both 0, so Presets[i] is that same first preset; if no preset is
                // enabled, the first one is enabled so at least one is.
                if ((object)item == Model.Presets[0]) {
                    if (!Model.Presets.Any(x => x.Enabled)) {
                        Model.Presets[i].Enabled = true;
                    }
                }
                // Unnamed presets get their 1-based slot number, e.g. slot index 2 is named "3".
                if (String.IsNullOrEmpty(item.Name))
                {
                    item.Name = (ind + 1).ToString();
                }
                // Binding is attempted only for slots the dock actually has; models beyond
                // NumPresets just get names.
                if (preset != null)
                {
                    UpdatePresetBin(ind);
                }
            }
        }

        /// <summary>
        /// Only changes that carry NewItems are handled; removals have none and are ignored, and
        /// added models are passed with NewStartingIndex so an item inserted at index 4 is treated
        /// as slot 4 and named "5" if it has no name.
        /// </summary>
        private void Presets_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems == null) return;
            UpdatePresets(e.NewItems.Cast<PresetModel>().ToArray(), e.NewStartingIndex);
        }

        /// <summary>
        /// Registers every shortcut for this tab under ShortcutsPrefix plus a suffix, e.g. prefix +
        /// "_play"; it returns without registering anything when Model is null. Most bodies run
        /// through ShortcutHelper or ShortcutHelperAsync with the sender and arguments they
        /// received.
        /// </summary>
        public void AttachHandlersToShortcuts()
        {
            string prefix = ShortcutsPrefix;

            if (Model == null)
                return;

            Model.AttachToShortcut(prefix + "_play", TransportPlay);
            // The stop shortcut carries a condition that the application's main window is active;
            // the null-returning function and the value 1000 are passed to AttachToShortcut as
            // they stand.
            Model.AttachToShortcut(prefix + "_stop", TransportStop, (o) => Application.Current.MainWindow.IsActive, () => null, 1000);
            // Backward and forward run only while the model reports that transport in that
            // direction is possible.
            Model.AttachToShortcut(prefix + "_back", TransportBackward, (e) => { return Model.CanTransportBackward; });
            Model.AttachToShortcut(prefix + "_forward", TransportForward, (e) => { return Model.CanTransportForward; });
            // Makes the playing clip the selected one; if the list box then has a selected item
            // whose panel contains an element named CurrentProgessRect, keyboard focus moves to
            // that panel.
            Model.AttachToShortcut(prefix + "_select_playhead", (s, e) => ShortcutHelper(s, e, () => {
                Model.CurrentPreset.SelectedClip = Model.CurrentPreset.PlayingClip;
            
            if (MyListBox.SelectedItem != null)
            {
                ClipPanel selectedPanel = GetRootPanelFromItem(Model.CurrentPreset.SelectedClip);
                if (selectedPanel != null)
                {
                    // Grab the "CurrentProgessRect" from the current item.
                    var currentProgress = selectedPanel.FindName("CurrentProgessRect");
                    if (currentProgress != null)
                        selectedPanel.Focus();
                }
            }

            }));
            // With nothing selected this picks the last clip, which is null for an empty playlist;
            // otherwise the model supplies the next item, and the panel of the list box's selected
            // item gets focus as in select_playhead.
            Model.AttachToShortcut(prefix + "_selection_forward", (s, e) => ShortcutHelper(s, e, () =>
            { 
                if (Model.CurrentPreset.SelectedClip == null)
                {
                    Model.CurrentPreset.SelectedClip = Model.CurrentPreset.Clips.LastOrDefault();
                }
                else
                {
                    Model.CurrentPreset.SelectedClip = Model.GetNextItem(Model.CurrentPreset.SelectedClip);

                    if (MyListBox.SelectedItem != null)
                    {
                        ClipPanel selectedPanel = GetRootPanelFromItem((ClipModel)MyListBox.SelectedItem);
                        if (selectedPanel != null)
                        {
                            // Grab the "CurrentProgessRect" from the current item.
                            var currentProgress = selectedPanel.FindName("CurrentProgessRect");
                            if (currentProgress != null)
                                selectedPanel.Focus();
                        }
                    }
                }
            }));
            // Mirrors selection_forward using the model's previous item; with nothing selected it
            // also starts from the last clip.
            Model.AttachToShortcut(prefix + "_selection_back", (s, e) => ShortcutHelper(s, e, () =>
            { 
                if (Model.CurrentPreset.SelectedClip == null)
                {
                    Model.CurrentPreset.SelectedClip = Model.CurrentPreset.Clips.LastOrDefault();
                 }
                else 
                {
                    Model.CurrentPreset.SelectedClip = Model.GetPreviousItem(Model.CurrentPreset.SelectedClip);

                    if (MyListBox.SelectedItem != null)
                    {
                        ClipPanel selectedPanel = GetRootPanelFromItem((ClipModel)MyListBox.SelectedItem);
                        if (selectedPanel != null)
                        {
                            // Grab the "CurrentProgessRect" from the current item.
                            var currentProgress = selectedPanel.FindName("CurrentProgessRect");
                            if (currentProgress != null)
                                selectedPanel.Focus();
                        }
                    }
                }
            }));
            Model.AttachToShortcut(prefix + "_remove_currently_selected_clips", (s, e) => ShortcutHelper(s, e, () => RemoveSelectedClips()));
            Model.AttachToShortcut(prefix + "_shuttle", Shuttle);
            // Starts transport when the model is not playing and stops it when it is, passing the
            // same sender and arguments on.
            Model.AttachToShortcut(prefix + "_play_toggle", (s, e) => ShortcutHelper(s, e, () => { if (Model.IsPlaying == false) TransportPlay(s, e); else if (Model.IsPlaying == true) TransportStop(s, e); }));

            // Moves the displayed position within the playing clip to a time in seconds. With
            // fromEnd the time counts back from the clip's effective end, which uses the smaller
            // of its out point and MaxDuration. Still clips accept only fromEnd and then use secs
            // unchanged. While playing or rendering it only flags the model to ignore the next
            // position.
            Action<double,bool> Scrub = (secs, fromEnd) =>
            {
                if (Model.CurrentPreset == null) {
                    return;
                }
                var clip = Model.CurrentPreset.PlayingClip;
                if ((clip == null) || (clip.IsStill == true && fromEnd == false))
                {
                    return;
                }
                // Example: if EffectiveDurationInSec gives 10 s for the clip's end and secs is 2,
                // fromEnd targets 8 s; without fromEnd the 2 s is used directly.
                double seconds = fromEnd && clip.IsStill == false ? ClipModel.EffectiveDurationInSec(System.Math.Min(clip.OutOffsetDuration, clip.MaxDuration)) - secs : secs;
                if (Model.IsPlaying == false && Model.IsRendering == false)
                {
                    // offset is frames(seconds) + in - out; when adding in again gives a negative
                    // number the override becomes 0, otherwise it becomes frames(seconds).
                    // Example: in 50, out 250, 100 frames gives -100, and -100 + 50 < 0, so 0;
                    // with 250 frames it gives 50, and 100 >= 0, so 250.
                    int offset = -(clip.OutOffsetDuration - clip.InOffsetDuration - clip.FromFrames(seconds));
                    if (offset + clip.InOffsetDuration < 0)
                    {
                        offset = 0;
                    }
                    else
                    {
                        offset = clip.FromFrames(seconds);
                    }
                    // The override offset is set before the ignore flag is cleared and a single
                    // frame is rendered, so the rendered frame uses the new position.
                    Model.CurrentPreset.TimecodeOverrideOffset = offset;
                    Model.IgnoreNextPositionForTimecodeOverride(false);
                    Model.RenderFrame();
                }
                else
                {
                    Model.IgnoreNextPositionForTimecodeOverride(true);
                }
            };
            
            Model.AttachToShortcut(prefix + "_scrub_to_time_from_beginning", (s, e) => ShortcutHelper(s, e, () =>
                {
                    var secs = Convert.ToDouble(e.GetValue("seconds"));
                    Scrub(secs, false);
            }));
            
            Model.AttachToShortcut(prefix + "_scrub_to_time_from_end", (s, e) => ShortcutHelper(s, e, () =>
            {
                var secs = Convert.ToDouble(e.GetValue("seconds"));
                 Scrub(secs, true);
            }));
            
            Model.AttachToShortcut(prefix + "_relative_time", (s, e) => ShortcutHelper(s, e, () =>
            {
                // Relative seeking adds the offset to the current time, e.g. current time 12.5 and
                // seconds -2 scrub to 10.5 from the beginning; CurrentPreset is read here before
                // Scrub checks it for null.
                var secs = Convert.ToDouble(e.GetValue("seconds")) + (double)Model.CurrentPreset.CurrentTime;
                Scrub(secs, false);
            }));
            
            // Steps by a signed number of frames from the current frame, e.g. frame 120 with
            // frames -5 targets 115. Stills may step back or by zero but not forward, and the
            // frame is rendered only while neither playing nor rendering.
            Model.AttachToShortcut(prefix + "_relative_frame", (s, e) => ShortcutHelper(s, e, () => {
                if (Model.CurrentPreset == null)
                {
                    return;
                }
                var clip = Model.CurrentPreset.PlayingClip;
                if (clip == null)
                {
                    return;
                }
                int frames = Convert.ToInt32(e.GetValue("frames"));
                if (clip.IsStill == true && frames > 0)
                    return;

                if (Model.IsPlaying == false && Model.IsRendering == false)
                {
                    Model.CurrentPreset.TimecodeOverrideOffset = clip.ToFrames(Model.CurrentPreset.CurrentTime) + frames;
                    Model.IgnoreNextPositionForTimecodeOverride(false);
                    Model.RenderFrame();
                }
                else
                {
                    Model.IgnoreNextPositionForTimecodeOverride(true);
                }
            }));

            // Same stepping as relative_frame but counted with ToFramesFull, and the override and
            // render happen even while playing or rendering.
            Model.AttachToShortcut(prefix + "_relative_frame_full", (s, e) => ShortcutHelper(s, e, () => {
                if (Model.CurrentPreset == null) {
                    return;
                }
                var clip = Model.CurrentPreset.PlayingClip;
                if (clip == null)
                {
                    return;
                }
                var frames = Convert.ToInt32(e.GetValue("frames"));
                if (clip.IsStill == true && frames > 0)
                    return;
                Model.CurrentPreset.TimecodeOverrideOffset = clip.ToFramesFull(Model.CurrentPreset.CurrentTime) + frames;
                Model.IgnoreNextPositionForTimecodeOverride(false);
                Model.RenderFrame();
            }));

            // Sets the in point of the selected non-still clip when its in point is before its out
            // point. The clip's velocity is first taken from the model's last player speed, and a
            // negative speed selects the reverse branch.
            Model.AttachToShortcut(prefix + "_mark_in", (s, e) => ShortcutHelper(s, e, () => {
                if(Model.CurrentPreset == null || Model.CurrentPreset.SelectedClip == null)
                    return;
                ClipModel clip = Model.CurrentPreset.SelectedClip;
                if (Model.CurrentPreset.SelectedClip.IsStill == true)
                    return;
                if (clip.InOffsetDuration < clip.OutOffsetDuration) {
                    clip.Velocity = Model.LastSetPlayerSpeed;
                    bool isRev = (clip.Velocity < 0) ? true : false;
                    if (isRev == false) {
                        // Forward: the in point moves to the current frame, or to one frame
                        // duration before the out point when IsInRangeOutPoint rejects it. If
                        // IsInRangeInPoint accepts the result, the out point shifts by the same
                        // distance to keep the length, but never closer than in + 1. Example:
                        // previous in 100, new in 130, out 400 gives out = max(370, 131) = 370.
                        clip.InOffsetDuration = clip.ToFrames(Model.CurrentPreset.CurrentTime);
                        if (!Model.IsInRangeOutPoint(clip.InOffsetDuration)) {
                            clip.InOffsetDuration = clip.OutOffsetDuration - Model.CurrentPreset.FrameInSec;
                        }
                        if ((Model.IsInRangeInPoint(clip.InOffsetDuration)) || (isRev == true)) {
                            clip.OutOffsetDuration = System.Math.Max(clip.OutOffsetDuration - (clip.InOffsetDuration - clip.PreviousInOffsetDuration), clip.InOffsetDuration + 1);
                        }
                    } else {
                        // Reverse: the candidate is the current frame + 1, and only when it is
                        // before the current in point do the marks swap, the out point taking the
                        // candidate and the in point the old out. Example: in 200, out 400,
                        // current frame 149 gives out 150 and in 400.
                        var calc_newInTime = clip.ToFrames(Model.CurrentPreset.CurrentTime) + 1;
                        if (calc_newInTime < clip.InOffsetDuration) {
                            var oldOutOffset = clip.OutOffsetDuration;
                            clip.OutOffsetDuration = calc_newInTime;
                            clip.InOffsetDuration = oldOutOffset;
                        }
                    }
                }
            }));

            // Without a "duration" value, still clips reset their out point to
            // DefaultStillDuration and other clips are left alone. With a value, it is converted
            // to an int, turned into frames with a minimum magnitude of one, and written as the
            // out point itself.
            Model.AttachToShortcut(prefix + "_set_duration", (s, e) => ShortcutHelper(s, e, () => {
                if (Model.CurrentPreset == null || Model.CurrentPreset.SelectedClip == null)
                    return;

                var durVal = e.GetValue("duration");
                var clip = Model.CurrentPreset.SelectedClip;

                if (durVal == null) {
                    if (clip.IsStill == true) {
                        clip.OutOffsetDuration = clip.ToFrames(DefaultStillDuration);
                    }
                    return;
                }
                Model.ResetRecordUpdateTimer();
                var dur = clip.ToFrames(Convert.ToInt32(durVal));
                if (Math.Abs(dur) < 1) {
                    dur = 1;
                }
                var tf = clip.ToFrames(Model.CurrentPreset.CurrentTime);
                // When the new length ends before the current position, the override offset
                // becomes the difference, e.g. current frame 300 and duration 200 frames give an
                // offset of -100.
                if (dur < tf) {
                    tf = dur;
                    Model.CurrentPreset.TimecodeOverrideOffset = tf - clip.ToFrames((double)Model.CurrentPreset.CurrentTime);
                }
                clip.OutOffsetDuration = dur;
            }));
            // Sets the out point of the selected non-still clip while it is still before
            // MaxDuration. Velocity comes from the last set player speed, or from the player's own
            // speed when that is 0, while reverse is decided by the transport command rather than
            // by the sign of the velocity.
            Model.AttachToShortcut(prefix + "_mark_out", (s, e) => ShortcutHelper(s, e, () => {
                if(Model.CurrentPreset == null || Model.CurrentPreset.SelectedClip == null)
                    return;
                ClipModel clip = Model.CurrentPreset.SelectedClip;
                if (Model.CurrentPreset.SelectedClip.IsStill == true)
                    return;

                if (clip.OutOffsetDuration < clip.MaxDuration)
                {
                    bool isRev = false;
                    // Only update Velocity if current player speed is set
                    if (Model.LastSetPlayerSpeed != 0)
                        clip.Velocity = Model.LastSetPlayerSpeed;
                    else
                        clip.Velocity = ((DDRApp)DDRApp.Current).MainModel.Players[DDRIndex].Player.Speed;

                    // After a speed change from the slider this conditional
                    // cleanly checks for reverse direction
                    if (Model.TransportCommand == ClipPlayerCommand.Backward) {
                        isRev = true;
                    }

                    // Forward: the out point moves to the current frame only when that frame is
                    // after the in point. Reverse: the in point becomes the current frame + 1.
                    if (isRev == false) {
                        var newOut = clip.ToFrames(Model.CurrentPreset.CurrentTime);
                        if (newOut > clip.InOffsetDuration)
                            clip.OutOffsetDuration = Math.Max(newOut, clip.InOffsetDuration + 1);
                    }
                    else
                    {
                        clip.InOffsetDuration = 1 + clip.ToFrames(Model.CurrentPreset.CurrentTime);
                    }
                }
            }));
            // Splits the selected non-still clip at the current position by duplicating the
            // playing clip right after it and dividing the range between the two copies.
            Model.AttachToShortcut(prefix + "_split", async (s, e) =>
            {
                await ShortcutHelperAsync(s, e, async () =>
                {
                    if (!(s is Shortcuts.Shortcuts)) { // macros are passed into shortcuts. we are testing to see if this is not a macro and releasing the shortcut
                        await Shortcuts.Shortcuts.GetShortcuts().ReleaseShortcutHeld();
                    }
                    if (Model.CurrentPreset == null || Model.CurrentPreset.SelectedClip == null) {
                        return;
                    }
                
                    ClipModel clip = Model.CurrentPreset.SelectedClip;

                    if (Model.CurrentPreset.SelectedClip.IsStill == true) {
                        return;
                    }

                    if (clip.InOffsetDuration < clip.OutOffsetDuration) {
                        double playerPosition = Model.CurrentPreset.CurrentTime;                     
                        
                        ulong desiredOffset;
                        bool inPoint = true;
                        // Compares, in milliseconds, the distance from the in point with the
                        // distance to the out point; a position at or before the midpoint takes
                        // the first branch.
                        if(playerPosition * 1000 - clip.InOffsetDuration * clip.FrameInMs <= clip.OutOffsetDuration * clip.FrameInMs - playerPosition * 1000){
                            // new clip positioned to contain the new in-point
                            desiredOffset = Convert.ToUInt64((playerPosition * 1000) + Model.FrameRateDenominator * 1000 / 2 / Model.FrameRateNumerator);
                            inPoint = true;
                        }else{
                            // new clip positioned to contain the new out-point
                            desiredOffset = Convert.ToUInt64(playerPosition * 1000);
                            inPoint = false;
                        }
                        // The callback inserts a copy of the playing clip directly after it in
                        // Clips; that following clip is then loaded into this tab's player and any
                        // preloaded clip is cleared.
                        ClipModel newClip = await Model.CurrentPreset.PlayingClip.ClipHandle.DuplicateClipOnTimeline(
                            (out bool newClipAdded, out int clipIndex) =>
                            {
                                clipIndex = Model.CurrentPreset.Clips.IndexOf(Model.CurrentPreset.PlayingClip) + 1;
                                Model.CurrentPreset.Clips.Insert(clipIndex, new ClipModel(Model, Model.CurrentPreset.PlayingClip));
                                newClipAdded = true;
                            });
                        ((DDRApp)Application.Current).MainModel.Players[DDRIndex].LoadClip(Model.CurrentPreset.Clips[Model.CurrentPreset.Clips.IndexOf(Model.CurrentPreset.PlayingClip) + 1]);
                        Model.CurrentPreset.PreloadedClip = null;
                        // Example: at 4.0 s in a clip with in 0, out 250 and FrameInMs 40, the
                        // distance to the in point is 4000 and to the out point 6000, so the first
                        // branch gives 4020 ms; if ToFrames turns that into 100, the original ends
                        // at 100 and the new clip starts at 100. In the other branch both values
                        // are one frame later.
                        clip.OutOffsetDuration = inPoint ? Model.CurrentPreset.PlayingClip.ToFrames((double)desiredOffset / 1000.0) : (1 + Model.CurrentPreset.PlayingClip.ToFrames((double)desiredOffset / 1000.0));
                        newClip.InOffsetDuration = inPoint ? clip.OutOffsetDuration : clip.OutOffsetDuration + 1;

                        // Selection is cleared before the new clip is assigned, so the assignment
                        // is a change from null rather than possibly a repeat of the same value.
                        Model.CurrentPreset.SelectedClip = null;
                        Model.CurrentPreset.SelectedClip = newClip;
                    }
                });
            });
            // The three reset shortcuts restore the in point to 0, the out point to MaxDuration,
            // or both; unlike the mark shortcuts they also apply to still clips.
            Model.AttachToShortcut(prefix + "_mark_in_reset", (s, e) => ShortcutHelper(s, e, () => {
                if(Model.CurrentPreset == null || Model.CurrentPreset.SelectedClip == null)
                    return;
                ClipModel clip = Model.CurrentPreset.SelectedClip;
                clip.InOffsetDuration = 0;
            }));
            Model.AttachToShortcut(prefix + "_mark_out_reset", (s, e) => ShortcutHelper(s, e, () => {
                if(Model.CurrentPreset == null || Model.CurrentPreset.SelectedClip == null)
                    return;
                ClipModel clip = Model.CurrentPreset.SelectedClip;
                clip.OutOffsetDuration = clip.MaxDuration;
            }));
            Model.AttachToShortcut(prefix + "_mark_in_out_clear", (s, e) => ShortcutHelper(s, e, () => {
                if(Model.CurrentPreset == null || Model.CurrentPreset.SelectedClip == null)
                    return;
                ClipModel clip = Model.CurrentPreset.SelectedClip;
                clip.InOffsetDuration = 0;
                clip.OutOffsetDuration = clip.MaxDuration;
            }));

            #region Add Clip
            // Adding the current selection runs only while the main window is active.
            Model.AttachToShortcut(prefix + "_add_clips", (s, e) => ShortcutHelper(s, e, () => Model.AddSelectionToPlaylist()), (o) => Application.Current.MainWindow.IsActive, () => null);

            // Reads "items" as a ClipModel array; any other type or a missing value gives null,
            // and add_clip then does nothing.
            Func<ShortcutEventArgs, ClipModel[]> FindClips = (e) => { return e.GetValue("items") as ClipModel[]; };

            Model.AttachToShortcut(prefix + "_add_clip", (s, e) => ShortcutHelper(s, e, () =>
            {
                if (Model.CurrentPreset == null)
                    return;
                var items = FindClips(e);
                if (items == null)
                {
                    return;
                }
                foreach (var item in items)
                {
                    // Each item is re-added from its own video item, audio item and offset rather
                    // than inserted as the same object.
                    Model.AddClip(item.VideoItem, item.AudioItem, item.Offset);
                }
            }));
            #endregion

            // Loads a bin file into the current preset only while that preset's Enabled is not
            // true. Any selection is cleared first, and once the bin is opened the first clip is
            // selected on the dispatcher. The trailing callback re-runs UpdatePresets for all
            // presets.
            Model.AttachToShortcut(prefix + "_play_file", async (s, e) => await ShortcutHelperAsync(s, e, async () => {
                if (Model.CurrentPreset == null || ("true").Equals(Model.CurrentPreset.Enabled.ToString().ToLower()))
                    return;
                if (e.GetValue("filename") == null)
                    return;
                String file_name = e.GetValue("filename").ToString();
                PresetModel preset = Model.CurrentPreset;
                
                var index = Model.CurrentPreset.Clips.IndexOf(Model.CurrentPreset.SelectedClip);
                if (index > -1)
                {
                    Model.CurrentPreset.SelectedClip = null;
                }

                Model.OpenBin(preset, file_name);
                Dispatcher.Invoke(() => Model.CurrentPreset.SelectedClip = Model.CurrentPreset.Clips[0]);
            }), null, null, 500, (e) => { UpdatePresets(); });
            Model.AttachToShortcut(prefix + "_select_file", (s, e) => ShortcutHelper(s, e, () =>
            {
                // Uses the same enabled-preset and filename checks as play_file and then selects
                // the clip that GetClipFromFile matches to the file.
                if (Model.CurrentPreset == null || ("true").Equals(Model.CurrentPreset.Enabled.ToString().ToLower()))
                    return;
                if (e.GetValue("filename") == null)
                    return;
                String file = e.GetValue("filename").ToString();
                Model.CurrentPreset.SelectedClip = Model.CurrentPreset.GetClipFromFile(file);
            }));

            #region Clip Properties
            // Applies a text property to clips: every clip when "index" is "all", otherwise the
            // selected items. Requests carrying a "machine" value and values that are not strings
            // are ignored; e.g. key "tag" with "goal" and index "all" tags every clip "goal".
            Action<ShortcutEventArgs, string, Action<ClipModel, object>> SetClipProperty = (e, key, theSet) =>
            {
                ShortcutHelper(e, key, () =>
                {
                    if (Model.CurrentPreset == null || e.GetValue("machine") != null)
                        return;

                    string index = e.GetValue("index") as string;
                    string value = e.GetValue(key) as string;
                    if (value == null)
                        return;

                    var clips = index == "all" ? Model.CurrentPreset.Clips : SelectedItems;
                    foreach (var clip in clips)
                    {
                        if (theSet != null)
                            theSet(clip, value);
                    }
                });
            };

            Model.AttachToShortcut(prefix + "_set_clip_tag", (s, e) => SetClipProperty(e, "tag", (c, v) => { c.Tag = (string)v; }));
            Model.AttachToShortcut(prefix + "_set_clip_alias", (s, e) => SetClipProperty(e, "alias", (c, v) => { c.Alias = (string)v; }));
            Model.AttachToShortcut(prefix + "_set_clip_comment", (s, e) => SetClipProperty(e, "comment", (c, v) => { c.Comment = (string)v; }));
            #endregion

            // The three index shortcuts convert "index" to an int and use it directly as a
            // position in the current preset's Clips.
            Model.AttachToShortcut(prefix + "_select_clip", (s, e) => ShortcutHelper(s, e, () => Model.CurrentPreset.SelectedClip = Model.CurrentPreset.Clips[Convert.ToInt32(e.GetValue("index"))]));
            Model.AttachToShortcut(prefix + "_select_clips", (s, e) => ShortcutHelper(s, e, () => Model.CurrentPreset.Clips[Convert.ToInt32(e.GetValue("index"))].IsSelected = true));
            Model.AttachToShortcut(prefix + "_deselect_clips", (s, e) => ShortcutHelper(s, e, () => Model.CurrentPreset.Clips[Convert.ToInt32(e.GetValue("index"))].IsSelected = false));
            Model.AttachToShortcut(prefix + "_selectall_clips", (s, e) => ShortcutHelper(s, e, () =>
            {
                // "value" is parsed as a bool after lowercasing, so "True" and "false" are both
                // accepted.
                bool setToBool = bool.Parse(e.GetValue("value").ToString().ToLower());
                foreach (var item in Model.CurrentPreset.Clips) {
                    item.IsSelected = setToBool;
                }
            }));
            // Unlike most entries this is not wrapped in ShortcutHelper; it adds every clip whose
            // Tag equals "tag" to the selection and never deselects others.
            Model.AttachToShortcut(prefix + "_select_clips_by_tag", (s, e) =>
            {
                if (Model.CurrentPreset == null)
                    return;
                ClipModel[] items = Model.CurrentPreset.Clips.Where(x => { return x.Tag == (string)e.GetValue("tag"); }).ToArray();
                if (items == null)
                {
                    return;
                }
                foreach (ClipModel item in items)
                {
                    item.IsSelected = true;
                }
            });
            #region Move, Copy, Paste, and Duplicate Clips
            // Makes the clip at "index" the playing clip.
            Model.AttachToShortcut(prefix + "_move_playhead_to_clip", (s, e) => ShortcutHelper(s, e, () => Model.CurrentPreset.PlayingClip = Model.CurrentPreset.Clips[Convert.ToInt32(e.GetValue("index"))]));

            // Moves a clip only while the current preset's Enabled reads "false". Source and
            // destination come from "src_index" and "dest_index", and a null entry triggers
            // TrimMemory.ResolveDuplicates and one re-read before giving up and clearing
            // IsPasteInProgress.
            Action<object, ShortcutEventArgs> MoveButtonClicked = async (s, e) =>
            {
                await  ShortcutHelperAsync(s, e, async () =>
                {
                    if (Model.CurrentPreset == null || !("false").Equals(Model.CurrentPreset.Enabled.ToString().ToLower()))
                        return;
                    ClipModel origin = Model.CurrentPreset.Clips[Convert.ToInt32(e.GetValue("src_index"))];
                    if (origin == null) {
                        TrimMemory.ResolveDuplicates();
                        origin = Model.CurrentPreset.Clips[Convert.ToInt32(e.GetValue("src_index"))];
                        if (origin == null) {
                            Model.IsPasteInProgress = false;
                            return;
                        }
                    }
                    int direction = Convert.ToInt32(e.GetValue("direction"));
                    ClipModel destination = Model.CurrentPreset.Clips[Convert.ToInt32(e.GetValue("dest_index"))];
                    if (destination == null) {
                        TrimMemory.ResolveDuplicates();
                        destination = Model.CurrentPreset.Clips[Convert.ToInt32(e.GetValue("dest_index"))];
                        if (destination == null) {
                            Model.IsPasteInProgress = false;
                            return;
                        }
                    }
                    string eventValue = e.GetValue("value") as string;
                    // A "value" of "true" in any case and with spaces trimmed hands the move to
                    // the model; otherwise the sign of "direction" picks the branch and 0 does
                    // nothing.
                    if (eventValue != null ? (eventValue.Trim().ToLower() == "true") : false) {
                        Model.MoveSelectedClip(Model.CurrentPreset, origin, destination);
                    }
                    else if (direction > 0)
                    {
                        // Forward: the source takes the destination's index, e.g. source 2 and
                        // destination 5 give Move(2, 5), and selection goes to that index, capped
                        // at the last clip.
                        int selectedClipIndex = Model.CurrentPreset.Clips.IndexOf(destination);
                        if (selectedClipIndex < 0)
                            return;
                        Model.CurrentPreset.SelectedClip = null;
                        await Model.CurrentPreset.PlayingClip.ClipHandle.MoveClipOnTimeLine(
                            (int num_bytes, out bool newClipAdded) =>
                            {
                                Model.CurrentPreset.Clips.Move(Model.CurrentPreset.Clips.IndexOf(origin), selectedClipIndex);
                                Model.CurrentPreset.SelectedClip = Model.CurrentPreset.Clips[System.Math.Min(selectedClipIndex, Model.CurrentPreset.Clips.Count - 1)];
                                newClipAdded = true;
                            },
                        (ulong)0,
                        (ulong)0
                        );
                    }
                    else if (direction < 0)
                    {
                        // Backward: the destination is moved to just after the source and then
                        // selected, e.g. source 1 and destination 4 give Move(4, 2); the timeline
                        // move runs on whichever of the two comes first.
                        bool originFirst = Model.CurrentPreset.Clips.IndexOf(origin) < Model.CurrentPreset.Clips.IndexOf(destination);
                        int selectedClipIndex = Model.CurrentPreset.Clips.IndexOf(originFirst ? destination : origin);
                        if (selectedClipIndex < 0)
                            return;
                        Model.CurrentPreset.SelectedClip = null;
                        await (originFirst ? origin : destination).ClipHandle.MoveClipOnTimeLine(
                            (int num_bytes, out bool newClipAdded) =>
                            {
                                Model.CurrentPreset.Clips.Move(Model.CurrentPreset.Clips.IndexOf(destination), Model.CurrentPreset.Clips.IndexOf(origin) + 1);
                                Model.CurrentPreset.SelectedClip = Model.CurrentPreset.Clips[Model.CurrentPreset.Clips.IndexOf(destination)];
                                newClipAdded = true;
                            },
                            (ulong)0,
                            (ulong)0
                        );
                    }
                    else
                    {
                        return;
                    }
                });
            };

            // MoveButtonClicked is an async lambda stored in an Action, so this call returns at
            // its first await while the move is still finishing.
            Model.AttachToShortcut(prefix + "_move_selected", (s, e) => ShortcutHelper(s, e, () => MoveButtonClicked(s, e)));

            // Stores the clip at "index" in the application-wide clip cache and selects it, which
            // is what paste later reads.
            Model.AttachToShortcut(prefix + "_copy_selected", (s, e) => ShortcutHelper(s, e, () =>
            {
                if (Model.CurrentPreset == null)
                    return;
                var c = Model.CurrentPreset.Clips[Convert.ToInt32(e.GetValue("index"))];
                ((DDRApp)Application.Current).MainModel.ClipCache.Set(c);
                Model.CurrentPreset.SelectedClip = c;
            }));

            // Pastes the cached clip. If the model is playing or rendering, it is stopped first
            // and the playing clip is remembered so playback can resume afterwards.
            Action<object, ShortcutEventArgs> PasteButtonClicked = async (s, e) =>
            {
                if(Model.CurrentPreset == null)
                    return;
                bool wasPlayingOnEntry = false;
                var playingClipOnEntry = Model.CurrentPreset.PlayingClip;

                if(Model.CurrentPreset != null && (Model.IsPlaying || Model.IsRendering))
                {
                    Model.Stop(false, true);
                    wasPlayingOnEntry = true;
                }
                // The target clip is the selected clip when "value" is a non-empty DuplicateType
                // name, otherwise the playing clip.
                var srcDest = ((Enum.TryParse(typeof(DuplicateType), e.GetValue("value") as string, true, out _))&&(e.GetValue("value") as string  != "")) ? Model.CurrentPreset.SelectedClip : Model.CurrentPreset.PlayingClip;
                await ShortcutHelperAsync(s, e, async () =>
                {
                    var c = ((DDRApp)Application.Current).MainModel.ClipCache.Get();
                    if(c == null)
                    {
                        Model.IsPasteInProgress = false;
                        return;
                    }
                    DistributedPostProcessingService.GetDistributedPostProcessingService().IsTimelineUpdating = true;
                    ClipModel copied_clip = new ClipModel(Model, c);
                    ClipModel[] copied_clips = new ClipModel[0];
                    PresetModel[] sources = null;
                    // Any "value" other than "true" duplicates through the preset, with
                    // AfterCurrent as the type when the value is missing or does not parse; a
                    // selected clip is required.
                    if ((e == null) || (e.GetValue("value") == null) || (e.GetValue("value") is String && ((String)e.GetValue("value")).Trim().ToLower() != "true"))
                    {
                        DuplicateType type = true != Enum.TryParse((String)e.GetValue("value"), true, out type) ? DuplicateType.AfterCurrent : type;
                        if (Model.CurrentPreset.SelectedClip == null)
                        {
                            DistributedPostProcessingService.GetDistributedPostProcessingService().IsTimelineUpdating = false;
                            Model.IsPasteInProgress = false;
                            return;
                        }
                        string selectedFilePath = TrimMemory.GetPathForEventID(Model.CurrentPreset.SelectedClip.AudioItem.EventId);
                        var availableEntriesForCopyFilesToDisk = TrimMemory.GetAvailableEntriesForCopyFilesToDisk();
                        // When the selected clip's audio file is not among the entries available
                        // for copying, the playlist is rebuilt from that path and the paste stops
                        // here.
                        var filePathExists = availableEntriesForCopyFilesToDisk.ContainsKey(selectedFilePath);
                        if (!filePathExists)
                        {
                            Model.CurrentPreset.Rebuild_Playlist(selectedFilePath);
                            // Paste does need to happen after File Transfer.  If it is called before any
                            // TimeBase changes it will set-up the scenario for a screen-freeze.
                            if (wasPlayingOnEntry)
                                Model.CurrentPreset.isPlayAfterFileTransfer = true;
                            return;
                        }
                        Model.CurrentPreset.isPlayAfterFileTransfer = false;

                        copied_clips = Model.CurrentPreset.Duplicate(srcDest, new[] { c }, type);
                        // Only copies whose video and audio event IDs both match the cached clip
                        // are kept.
                        copied_clips = copied_clips.Where(x => (x.VideoItem.EventId == c.VideoItem.EventId) && (x.AudioItem.EventId == c.AudioItem.EventId)).ToArray();
                        var preset = X.VersionComparer.CompareVersion("1.5.1.0", SessionHandler.GetSessionHandler().GetAttribute("FileWriterMaximumCompatibilityVersion")) >= 0 ? Model.CurrentPreset.Name : "";
                        await Model.CurrentPreset.CopyFilesToDisk(srcDest, copied_clips, preset);
                        sources = new[] { Model.CurrentPreset };
                        Model.IsPasteInProgress = false;
                    }
                    else
                    {
                        // A "value" of "true" adds the cached clip's items to the current preset
                        // index with its compound offset, then moves each duplicated handle of the
                        // playing clip on the timeline.
                        copied_clips = Model.AddClip(preset_idx: Model.PresetIndex, v_item: c.VideoItem, a_item: c.AudioItem, offset: c.CompoundOffset);
                        copied_clips = copied_clips.Where(x => (x.VideoItem.EventId == c.VideoItem.EventId) && (x.AudioItem.EventId == c.AudioItem.EventId)).ToArray();
                        // While the handles move, any IsRenderNeeded change on the target clip
                        // sets it back to true, and the target's Enabled value is put back
                        // afterwards.
                        var renderChanged = new RoutedEventHandler((renderChangedS, renderChangedE) => { srcDest.IsRenderNeeded = true; });
                        srcDest.IsRenderNeededChanged += renderChanged;
                        var enableAfterMove = srcDest.Enabled;
                        foreach (var copiedClip in Model.CurrentPreset.PlayingClip.ClipHandle.DuplicatedClipHandles.ToList())
                        {
                            try
                            {
                                await copiedClip.MoveClipOnTimeLine((handler) => { }, c.VideoItem.EventId, c.AudioItem.EventId);
                            }catch(Exception ex){
                                // A failed move is reported on the information panel and the loop
                                // continues with the next handle.
                                InformationPanel.Current.Message = " DetailedException: " + ex;
                            }
                        }
                        srcDest.Enabled = enableAfterMove;
                        srcDest.IsRenderNeededChanged -= renderChanged;
                        Model.IsPasteInProgress = false;
                    }
                    Model.CurrentPreset.SelectedClip = copied_clips[0];
                    Model.CurrentPreset.SelectedClip.ClipHandle.ActivateDuplicateClip();
                    // When the pasted clip is the only one and nothing is playing, it is loaded at
                    // position 0 with selection-only mode off; IsPasteInProgress is lowered for
                    // that load and raised again afterwards.
                    if((Model.CurrentPreset.Clips.Count == 1) && (Model.CurrentPreset.PlayingClip == null)){
                        Model.IsPasteInProgress = false;
                        Model.CurrentPreset.IsSelectionOnlyMode = false;
                        Model.LoadPositionOnTimeline(Model.CurrentPreset, Model.CurrentPreset.SelectedClip, 0);
                        Model.IsPasteInProgress = true;
                    }
                    for (int i = 0; i < copied_clips.Length; ++i)
                    {
                        copied_clips[i].Thumbnail = c.Thumbnail;
                    }
                    if (sources != null)
                    {
                        foreach (var src in sources)
                        {
                            src.Save();
                        }
                    }
                    ((DDRApp)DDRApp.Current).MainModel.CanPaste = (((DDRApp)Application.Current).MainModel.ClipCache.Get() != null);
                    DistributedPostProcessingService.GetDistributedPostProcessingService().IsTimelineUpdating = false;
                    if (wasPlayingOnEntry)
                    {
                        Model.CurrentPreset.PlayingClip = playingClipOnEntry;
                        Model.Play(false);
                    }
                    // A request that carries an "index" leaves the preset in selection-only mode.
                    if (e.GetValue("index") != null)
                        Model.CurrentPreset.IsSelectionOnlyMode = true;

                }, 10000 + 20 * Model.CurrentPreset.Clips.Count);
            };

            Model.AttachToShortcut(prefix + "_paste_selected", (s, e) => ShortcutHelper(s, e, () =>
            {
                // IsPasteInProgress blocks a second paste until the paste paths clear it.
                if(Model.IsPasteInProgress)
                    return;
                Model.IsPasteInProgress = true;
                PasteButtonClicked(s, e);
            }));
            #endregion

            #region Publish and Receive Clips

            Model.AttachToShortcut(prefix + "_publish_selected_clips", (s, e) => ShareToNetworkClipClick(s, e));

            Model.AttachToShortcut(prefix + "_send_to_framebuffer", (s, e) => ShortcutHelper(s, e, () =>
            {
                if (Model.CurrentPreset == null)
                    return;
                string value = e.GetValue("playlist_index") as string;
                // A string "playlist_index" means the focused clip's position is used instead;
                // otherwise the value is converted to an int, and only an index inside the
                // playlist is sent.
                int index = value != null ? Model.CurrentPreset.Clips.ToList().FindIndex(x => x == Model.CurrentPreset.FocusedClip) : Convert.ToInt32(e.GetValue("playlist_index"));
                if (0 <= index && index < Model.CurrentPreset.Clips.Count)
                {
                    var modelClip = Model.CurrentPreset.Clips[index];
                    var srcSerialination = new ClipSerialination(modelClip);
                    // "buffer_number" is unboxed as an int, so it must be stored as an int, as
                    // OnDDRMenuSendToOverlay does.
                    ShareOverlayButtonClick((int)e.GetValue("buffer_number"), srcSerialination);
                }
            }));
            #endregion

            Model.AttachToShortcut(prefix + "_select_angle_index", SelectAngleIndexHandler);
            Model.AttachToShortcut(prefix + "_select_angle_index_delta", SelectAngleIndexDeltaHandler);
            Model.AttachToShortcut(prefix + "_select_angle", SelectAngleHandler);

            #region Port Button
            // The switcher settings below change PlayingPreset, not CurrentPreset; transition
            // types are parsed from their enum names ignoring case.
            Model.AttachToShortcut(prefix + "_show_on_switcher", AutoPlayButtonClicked);
            Model.AttachToShortcut(prefix + "_set_show_on_switcher_index", (s, e) => ShortcutHelper(s, e, () => { Model.PlayingPreset.AutoPlaySwitcherIndex = Convert.ToInt32(e.Value); }));
            Model.AttachToShortcut(prefix + "_set_show_on_switcher_in_transition_type", (s, e) => ShortcutHelper(s, e, () => { Model.PlayingPreset.AutoPlayInTransitionType = (AutoplayTransitionTypeEnum)Enum.Parse(typeof(AutoplayTransitionTypeEnum), e.Value.ToString(), true); }));
            Model.AttachToShortcut(prefix + "_set_show_on_switcher_in_transition_index", (s, e) => ShortcutHelper(s, e, () => { Model.PlayingPreset.AutoPlayInSelectedTransitionIndex = Convert.ToInt32(e.Value); }));
            Model.AttachToShortcut(prefix + "_set_show_on_switcher_out_transition_type", (s, e) => ShortcutHelper(s, e, () => { Model.PlayingPreset.AutoPlayOutTransitionType = (AutoplayTransitionTypeEnum)Enum.Parse(typeof(AutoplayTransitionTypeEnum), e.Value.ToString(), true); }));
            Model.AttachToShortcut(prefix + "_set_show_on_switcher_out_transition_index", (s, e) => ShortcutHelper(s, e, () => { Model.PlayingPreset.AutoPlayOutSelectedTransitionIndex = Convert.ToInt32(e.Value); }));
            #endregion

            #region Audio Level
            // Sets a volume from "level". A double is used as the volume directly; any other value
            // is read as text, where "-Infinity" or ".INF" map to the minimum volume and anything
            // else is taken as decibels and converted with dbToVolume. Without "item" the model's
            // volume changes, otherwise the given audio item's level, and a non-audio item stops
            // the call.
            Action<ShortcutEventArgs, bool> SetAudioLevel = (e, mute) => ShortcutHelper(e, "level", () => {
                double audioVolume;
                if (e.GetValue("level") is double)
                {
                    audioVolume = Convert.ToDouble(e.GetValue("level"));
                }
                else
                {
                    var levelValue = e.GetValue("level").ToString();
                    if (levelValue.Contains("-Infinity"))
                        audioVolume = Players.MinAudioVolume;
                    else if (levelValue.Contains(".INF"))
                        audioVolume = Players.MinAudioVolume;
                    else
                        audioVolume = dbToVolume(Convert.ToDouble(e.GetValue("level")));
                }
                if (e.GetValue("item") == null)
                {
                    Model.AudioVolume = audioVolume;
                }
                else
                {
                    var item = e.GetValue("item") as AudioItemBase;
                    if (item == null)
                        return;
                    item.Level = audioVolume;
                }
                UpdateAudioVolume(e, mute);
            });
            Model.AttachToShortcut(prefix + "_set_audio_level", (s, e) => SetAudioLevel(e, false));
            #endregion

            #region Play List Mode
            // Selecting a preset by index is allowed only outside single mode.
            Model.AttachToShortcut(prefix + "_select_preset", (s, e) => ShortcutHelper(s, e, () => Preset_Dock.SelectedIndex = Convert.ToInt32(e.GetValue("index"))), (ev) => { return Model.SingleMode == false; }, () => null);
            // These three mode shortcuts set fixed values rather than flipping them; only the loop
            // shortcut toggles.
            Model.AttachToShortcut(prefix + "_single_mode_toggle", (s, e) => ShortcutHelper(s, e, () => Model.SingleMode = true));
            Model.AttachToShortcut(prefix + "_playlist_mode_toggle", (s, e) => ShortcutHelper(s, e, () => Model.RepeatMode = false));
            Model.AttachToShortcut(prefix + "_autoplay_mode_toggle", (s, e) => ShortcutHelper(s, e, () => { Model.RepeatMode = false; Model.AutoplayMode = true; }));
            Model.AttachToShortcut(prefix + "_loop_mode_toggle", (s, e) => ShortcutHelper(s, e, () => {
                // When rendering, or playing under a macro, a Repeat command for the playing
                // clip's handle is added to the player before the repeat flag flips; a message box
                // then reports the new looping state.
                if (Model.IsRendering || (Model.IsPlaying && (s is Macro)))
                {
                    ((DDRApp)Application.Current).MainModel.Players[DDRIndex].Player.AddController(new EngineController.Commands.Extend.Repeat(Model.CurrentPreset.PlayingClip.ClipHandle.Id));
                }
                Model.AutoplayMode = false; Model.RepeatMode = !Model.RepeatMode;
                WPFMessageBoxResult re = WPFMessageBox.Show("Looping Mode", String.Concat("Playlist Looping ", Model.RepeatMode ? "Enabled" : "Disabled"), WPFMessageBoxButtons.ok);
            }));
            #endregion

            #region Clipboard operations
            // The preset cache holds a clone, so later edits to the current preset do not change
            // what paste_preset restores.
            Model.AttachToShortcut(prefix + "_copy_preset", (s, e) => ShortcutHelper(s, e, () => { ((DDRApp)DDRApp.Current).MainModel.PresetCache.Set(Model.CurrentPreset.Clone()); }));
            Model.AttachToShortcut(prefix + "_paste_preset", (s, e) => ShortcutHelper(s, e, () =>
            {
                // Pasting a preset applies only to a preset whose Enabled is not true; the name
                // and cached clips are copied while IsTimelineUpdating is raised, and the playing
                // clip is cleared.
                if (Model.CurrentPreset == null || Model.CurrentPreset.Enabled.ToString().ToLower() == "true")
                    return;

                var f = ((DDRApp)DDRApp.Current).MainModel.PresetCache.Get();
                if (f == null)
                    return;

                Model.CurrentPreset.Name = f.Name;

                DistributedPostProcessingService.GetDistributedPostProcessingService().IsTimelineUpdating = true;
                Model.CurrentPreset.CopyCacheToClips(f);

                Model.CurrentPreset.PlayingClip = null;
                DistributedPostProcessingService.GetDistributedPostProcessingService().IsTimelineUpdating = false;
            }));
            #endregion

            Model.AttachToShortcut(prefix + "_remove_from_playlist", (s, e) => ShortcutHelper(s, e, () => RemoveSelectedClips()));

            // Snapshots the current selection so it can be removed later by
            // remove_currently_cached_clips even if the selection changes in between.
            Model.AttachToShortcut(prefix + "_cache_currently_selected_clips", (s, e) => ShortcutHelper(s, e, () => { _cachedItems = SelectedItems.ToArray(); }));
            Model.AttachToShortcut(prefix + "_remove_currently_cached_clips", (s, e) => ShortcutHelper(s, e, () => RemoveCurrentlyCachedClips()));

            Model.AttachToShortcut(prefix + "_set_fade_transition_to_currently_selected_clips", (s, e) => ShortcutHelper(s, e, () => { SetFadeTransition(Convert.ToBoolean(e.GetValue("value"))); }));

            Model.AttachToShortcut(prefix + "_set_clip_speed", (s, e) =>
            {
                // Only macros can set a clip's speed; "speed" is parsed with double.Parse under
                // the current culture.
                if (Model.CurrentPreset == null || Model.CurrentPreset.SelectedClip == null || !(s is Macro))
                    return;

                Model.CurrentPreset.SelectedClip.Velocity = double.Parse(e.GetValue("speed") as string);
            });

            Model.AttachToShortcut(prefix + "_transcode_selected", TranscodeClick);

            // Transcodes the clip passed in e.Value, which must be an ImmutableArray of ClipModel,
            // into "filename". For names containing ".mxf" in either case, the first
            // comma-separated entry from the "procrout" resolver that contains ".mov" is used as
            // input, falling back to the clip's own path.
            Model.AttachToShortcut(prefix + "_transcode_file", (s, e) => ShortcutHelper(s, e, () => {
                if (Model.CurrentPreset == null || e.GetValue("filename") == null)
                {
                    return;
                }
                string file_name = e.GetValue("filename").ToString();
                
                MC.TranscodeFields transcodeFields;
                MC.Transcode transcodeItem = null;
                string vendorFilename;

                if (file_name.Contains(".mxf") || file_name.Contains(".MXF"))
                {
                    FrameWork.Resolvers.Resolver resolver = FrameWork.Resolvers.ResolverPool.Singleton.GetResolver("procrout");
                    string resolution = resolver.MakeResolution(((ImmutableArray<ClipModel>)e.Value)[0].VideoItem.Path, out vendorFilename, true);
                    string[] items = resolution.Split(',');
                    bool isValidVendor = false;
                    foreach (var item in items)
                    {
                        if (item.Contains(".mov") || item.Contains(".MOV"))
                        {
                            vendorFilename = item;
                            isValidVendor = true;
                            break;
                        }
                    }
                    if (!isValidVendor)
                    {
                        vendorFilename = ((ImmutableArray<ClipModel>)e.Value)[0].VideoItem.Path;
                    }
                }
                else
                {
                    vendorFilename = ((ImmutableArray<ClipModel>)e.Value)[0].VideoItem.Path;
                }

                // A 250 ms timer drives a small state machine: transcodeRunning 0 means not
                // started, 1 running, 2 finished. The transcode starts with the "prores quicktime"
                // settings once the media center reports no processing for the output file.
                System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
                int transcodeRunning = 0;
                dispatcherTimer.Tick += async(s1, e1) =>
                {
                    if (!Components.UI.MediaPool.MediaCenter.Current.GetTranscodingProcessing(file_name) && transcodeRunning == 0) {
                        transcodeFields = new MC.TranscodeFields();
                        transcodeFields.settingsName = "prores quicktime";
                        transcodeFields.InputFile = vendorFilename;
                        transcodeFields.OutputFile = file_name;
                        transcodeItem = new MC.Transcode(transcodeFields);
                        await transcodeItem.ProcessInitialTranscode();
                        transcodeRunning = 1;
                    }
                    else
                    {
                        if (transcodeItem == null)
                            return;
                        // When polling reports the transcode finished, the playlist is rebuilt
                        // from the output file, IsTimelineUpdating is cleared if the playlist is
                        // still empty, and the timer stops.
                        if (transcodeItem.PollFinished() && transcodeRunning != 2)
                        {
                            Model.CurrentPreset.Rebuild_Playlist(file_name);
                            if (this.Model.CurrentPreset.Clips.Count == 0)
                            {
                                DistributedPostProcessingService.GetDistributedPostProcessingService().IsTimelineUpdating = false;
                            }
                            transcodeRunning = 2;
                            dispatcherTimer.Stop();
                        }
                        else
                        {
                            transcodeRunning = 1;
                        }
                    }
                };
                dispatcherTimer.Interval = TimeSpan.FromMilliseconds(250);
                dispatcherTimer.Start();
            }));

            // Registered on the global shortcut list rather than the model. "index" defaults to
            // the model's preset index, and the call form depends on which of "machine" and
            // "playlist" are given: neither uses the default machine, a machine alone loads from
            // that machine, and both load that playlist with the format string and shared flag.
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(prefix + "_import_shared_playlist",(s,e) => ShortcutHelper(s,e,async () => {
                int preset_index = Convert.ToInt32(e.GetValue("index")!=null?e.GetValue("index"):Model.PresetIndex);
                PresetModel preset = Model.GetPreset(preset_index);
                string machine = e.GetValue("machine")?.ToString();
                string play_list_handle = e.GetValue("playlist")?.ToString();
                string eClipFormatString = e.GetValue("formatted_string") as string;
                string isPlaylistShared = e.GetValue("isPlaylistShared") as string;
                if(preset == null)
                    return;
                if(String.IsNullOrWhiteSpace(machine))
                {
                    await preset.Load_from_Next_Play(TrimMemory.SharedPlaylist.DefaultMachineName,preset_index);
                }
                else if(String.IsNullOrWhiteSpace(play_list_handle))
                {
                    await preset.Load_from_Next_Play(machine,preset_index);
                }
                else
                {
                    await preset.Load_from_Next_Play(machine,preset_index,play_list_handle, eClipFormatString, isPlaylistShared);
                }
            }));
            // This name has no tab prefix, so the same shortcut reaches every tab that registers
            // it.
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("set_default_still_duration", OnSetDefaultDurationHandler);
            Model.AttachToShortcut(prefix + "_multi_select_toggle", OnMultiSelectToggleHandler);
        }

        #region Select Angle
        private void SelectAngle(ClipModel clip, string path)
        {
            if (Model == null)
                return;
            Model.SelectAngle(clip, path);
        }

        /// <summary>
        /// Switches the selected clip to the angle at index e.Value. There must be at least two
        /// angles, and the chosen angle must have a path that exists on disk; the panel's thumbnail
        /// flag is cleared before switching.
        /// </summary>
        private void SelectAngleIndexHandler(object sender, ShortcutEventArgs e)
        {
            if (Model == null || Model.CurrentPreset == null || Model.CurrentPreset.SelectedClip == null)
                return;
            var selectedClip = Model.CurrentPreset.SelectedClip;
            var anglesList = GetAngles(selectedClip);
            if (anglesList.Count < 2)
            {
                return;
            }
            int idx = Convert.ToInt32(e.Value);
            if (idx < 0 || idx >= anglesList.Count || anglesList[idx] == null || String.IsNullOrEmpty(anglesList[idx].Path) || !File.Exists(anglesList[idx].Path))
            {
                return;
            }
            var rootPanel = GetRootPanelFromItem(selectedClip);
            if (rootPanel != null)
            {
                rootPanel.HasThumbnail = false;
            }
            SelectAngle(selectedClip, anglesList[idx].Path);
        }

        /// <summary>
        /// Steps through angles from the one whose path matches the clip's path ignoring case, or
        /// from 0 when none matches. Negative results clamp to 0 and results past the end are
        /// ignored; e.g. current 1 with delta -3 gives 0, and current 1 with +5 among 3 angles does
        /// nothing.
        /// </summary>
        private void SelectAngleIndexDeltaHandler(object sender, ShortcutEventArgs e)
        {
            if (Model == null || Model.CurrentPreset == null || Model.CurrentPreset.SelectedClip == null)
                return;
            var selectedClip = Model.CurrentPreset.SelectedClip;
            var anglesList = GetAngles(selectedClip);
            int? selected = null;
            for (int i = 0; i < anglesList.Count; ++i)
            {
                if (String.Compare(selectedClip.Path, anglesList[i].Path, true) == 0)
                {
                    selected = i;
                    break;
                }
            }
            int idx = -1;
            if (selected != null)
            {
                idx = selected.Value + Convert.ToInt32(e.Value);
            }
            else
            {
                idx = 0;
            }
            if (idx < 0) idx = 0;
            if (idx < 0 || idx >= anglesList.Count || anglesList[idx] == null || String.IsNullOrEmpty(anglesList[idx].Path) || !File.Exists(anglesList[idx].Path))
            {
                return;
            }
            var rootPanel = GetRootPanelFromItem(selectedClip);
            if (rootPanel != null)
            {
                rootPanel.HasThumbnail = false;
            }
            SelectAngle(selectedClip, anglesList[idx].Path);
        }

        /// <summary>
        /// Picks the first angle whose Title matches e.Value ignoring case, under the same path
        /// checks as the index handler.
        /// </summary>
        private void SelectAngleHandler(object sender, ShortcutEventArgs e)
        {
            if (Model == null || Model.CurrentPreset == null || Model.CurrentPreset.SelectedClip == null || !(e.Value is string))
                return;
            string title = e.Value as string;
            if (String.IsNullOrEmpty(title))
            {
                return;
            }
            var selectedClip = Model.CurrentPreset.SelectedClip;
            var anglesList = GetAngles(selectedClip);
            int? idx = null;
            for (int i = 0; i < anglesList.Count; ++i)
            {
                if (String.Compare(title, anglesList[i].Title, true) == 0)
                {
                    idx = i;
                    break;
                }
            }
            if (idx == null)
            {
                return;
            }
            int index = idx.Value;
            if (index < 0 || index >= anglesList.Count || anglesList[index] == null || String.IsNullOrEmpty(anglesList[index].Path) || !File.Exists(anglesList[index].Path))
            {
                return;
            }
            var rootPanel = GetRootPanelFromItem(selectedClip);
            if (rootPanel != null)
            {
                rootPanel.HasThumbnail = false;
            }
            SelectAngle(selectedClip, anglesList[index].Path);
        }
        #endregion Select Angle

        private void OnMultiSelectToggleHandler(object sender, ShortcutEventArgs e)
        {
            if (Model == null)
                return;
            // e.Value is cast to bool, so the shortcut must carry a boxed bool.
            Multi_Select_Toggle.IsChecked = ((bool)e.Value) ? true : false;
        }

        /// <summary>
        /// Removes the clips stored by cache_currently_selected_clips and empties the cache; an
        /// empty or missing cache does nothing.
        /// </summary>
        internal void RemoveCurrentlyCachedClips()
        {
            if (_cachedItems == null || _cachedItems.Length < 1)
                return;
            RemoveItems(_cachedItems, true);
            _cachedItems = null;
        }

        private void Shuttle(object sender, ShortcutEventArgs e)
        {
            // Only a boxed int or double is accepted as the shuttle speed; any other type is
            // ignored.
            if (Model == null || e == null || e.Value == null || (e.Value.GetType() != typeof(int) && e.Value.GetType() != typeof(double)))
                return;
            Model.Shuttle(Convert.ToDouble(e.Value));
        }
        #endregion

        #region Preset Events
        private void DDR_PreviewExport(object sender, EventArgs e)
        {
            if (Model == null)
                return;
            var preset = sender as Preset;
            SerializePreset(preset);
        }

        private void DDR_Import(object sender, EventArgs e)
        {
            if (Model == null)
                return;
            var preset = sender as Preset;
            DeserializePreset(preset);
        }

        /// <summary>
        /// Empties the deleted slot's preset by removing its first clip until none remain, then
        /// disables it; slots the dock cannot index are ignored.
        /// </summary>
        private void DDR_PresetDeleted(object sender, EventArgs e)
        {
            if (Model == null)
                return;
            var preset = sender as Preset;
            int index = Preset_Dock.GetPresetIndex(preset);
            if (index < 0)
                return;
            while (Model.Presets[index].Clips.Count > 0)
            {
                Model.Presets[index].RemoveClip(0);
            }
            Model.Presets[index].Enabled = false;
        }

        /// <summary>
        /// The clicked item's Tag holds "machine playlist", and its grandparent menu's Tag names
        /// the preset slot, defaulting to the dock's selected slot.
        /// </summary>
        private void DDR_SharedPlaylistLoadRequest(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null || menuItem.Tag == null)
                return;
            string tag = menuItem.Tag as string;
            if (tag == null)
                return;

            var submenu = menuItem.Parent as MenuItem;
            if (submenu == null)
                return;
            var menu = submenu.Parent as MenuItem;
            if (menu == null)
                return;
            int preset_index = -1;
            var preset = menu.Tag as Preset;
            preset_index = preset != null ? Preset_Dock.GetPresetIndex(preset) : Preset_Dock.GetSelectedIndex();
            int name_seperator = tag.IndexOf(" ");
            // The first space must come after index 1, so the machine name needs at least two
            // characters; e.g. "studioA Evening show" gives machine "studioA" and playlist
            // "Evening show".
            if (name_seperator > 1)
            {
                ShortcutEventArgs e1 = new ShortcutEventArgs();
                // The shortcut name uses the 1-based DDR index, e.g. DDRIndex 0 triggers
                // "ddr1_import_shared_playlist".
                e1.ShortcutName = String.Format("ddr{0}_import_shared_playlist", Model.DDRIndex + 1);
                e1.SetValue("index", preset_index);
                e1.SetValue("machine", tag.Substring(0, name_seperator));
                e1.SetValue("playlist", tag.Substring(name_seperator + 1));
                Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(e1.ShortcutName, e1);
            }
        }
        #endregion

        private void Share_Click(object sender, RoutedEventArgs e)
        {
            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(ShortcutsPrefix + "_publish_selected_clips");
        }

        private void OnDDRMenuSendToOverlay(object sender, RoutedEventArgs e)
        {
            if (Model == null || Model.CurrentPreset == null || Model.CurrentPreset.SelectedClip == null)
                return;
            var menu = sender as MenuItem;
            // The menu Tag must be a boxed int holding the 0-based overlay buffer.
            if (menu == null || menu.Tag == null || menu.Tag.GetType() != typeof(int))
                return;
            int index = Model.CurrentPreset.Clips.IndexOf(Model.CurrentPreset.SelectedClip);
            int buffer_number = (int)menu.Tag;
            var io = new ShortcutEventArgs();
            io.SetValue("playlist_index", index);
            io.SetValue("buffer_number", buffer_number +1); // The other overlays are 1 value based so we need to match it.
            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(ShortcutsPrefix + "_send_to_framebuffer", io);
        }

        /// <summary>
        /// Finds the ClipPanel named LayoutRoot at or above a visual. It returns null unless that
        /// panel is templated by a ContentPresenter whose Content is a ClipModel.
        /// </summary>
        internal static ClipPanel FindRootPanel(object sender)
        {
            if (!(sender is DependencyObject))
                return null;
            var clip = (sender is ClipPanel && (sender as ClipPanel).Name == "LayoutRoot") ? sender as ClipPanel : ControlsHelper.FindSpecificParent<ClipPanel>(sender as DependencyObject, p => p.Name == "LayoutRoot");
            if (clip == null || clip.TemplatedParent is ContentPresenter == false || (clip.TemplatedParent as ContentPresenter).Content is ClipModel == false)
                return null;
            return clip;
        }

        /// <summary>
        /// Returns the ClipModel shown by the visual's root clip panel, or null when the visual is
        /// not inside one.
        /// </summary>
        internal static ClipModel FindItemFromVisual(object sender)
        {
            var clip = FindRootPanel(sender);
            if (clip == null)
                return null;
            if (clip.TemplatedParent is ContentPresenter)
                return (clip.TemplatedParent as ContentPresenter).Content as ClipModel;
            return null;
        }

        private ClipPanel GetRootPanelFromItem(ClipModel clip)
        {
            return GetRootPanelFromItem(MyListBox, clip);
        }

        /// <summary>
        /// Finds the LayoutRoot ClipPanel inside the list item's container; a null clip gives null,
        /// and ContainerFromItem gives null for an item with no generated container.
        /// </summary>
        internal static ClipPanel GetRootPanelFromItem(ListView listview, ClipModel clip)
        {
            if (clip == null)
            {
                return null;
            }
            return ControlsHelper.FindChild<ClipPanel>(listview.ItemContainerGenerator.ContainerFromItem(clip), "LayoutRoot");
        }
    }
}
