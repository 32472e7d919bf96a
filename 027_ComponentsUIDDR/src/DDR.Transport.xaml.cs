/*
 * Handles user interaction for the DDR control: playlist context-menu actions (duration, speed,
 * thumbnail), transport buttons, the scrub bar, preset-dock hover, the audio-level popup and
 * double-tap to add clips. Transport and scrub handlers drive the DDRModel, and most of them then
 * send the same action to the shortcuts macro system under ShortcutsPrefix. The scrub handlers
 * share _movingScrubbar, scrubButtonMouseDown, scrubButtonMouseDownTime and _moveScrubEnded. The
 * clip-time dependency-property callback reads that state to decide whether the scrub bar follows
 * playback, and it also decides when auto-play fires near the end of a project. IHasDeck is
 * implemented by forwarding deck commands to the same transport handlers.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.DDR.Interfaces;
using Components.UI.DDR.Models;
using Components.UI.DDR.Playlist;
using Components.UI.FileBrowsers;
using Components.UI.PTZ;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.VideoControls;
using Components.UI.VideoControls.PresetDock;
using Framework.UI;
using Framework.UI.Localization;
using Window = System.Windows.Window;

namespace Components.UI.DDR
{
    /// <summary>
    ///     Interaction logic for DDR
    /// </summary>
    public partial class DDR : IHasDeck
    {
        #region Methods

        /// <summary>
        /// Opens an inline popup editor over the clicked clip's panel and applies the typed value
        /// to every selected clip. Bound transitions are edited as a percentage; other clips are
        /// edited as timecode at the clip's frame rate.
        /// </summary>
        private void OnDDRMenuSetDuration(object sender, RoutedEventArgs e)
        {
            // A ClipModel must be selected even when a right-clicked item exists, because the
            // commit step loops over the selection.
            if (!(MyListBox.SelectedItem is ClipModel))
                return;

            // The right-clicked item, when present, wins over the selection for choosing the text
            // format, the frame rate and the popup's placement.
            var item = PlaylistItemRightClicked ?? MyListBox.SelectedItem as ClipModel;
            // 30000/1001 fps is the fallback when the clip reports no positive frame rate.
            var fps = 29.97002997002997;
            if (item.Framerate > 0)
                fps = item.Framerate;
            var dialog = new SetDuration_Dialog {Focusable = true};
            dialog.Optional_Text_Entry.Visibility = Visibility.Visible;
            // For example, a bound transition with Duration 50 shows "50%", while other clips show
            // CalculatedDuration as a timecode string.
            dialog.Optional_Text_Entry.Text = item.IsBoundTransition
                ? item.Duration + @"%"
                : TimeCodeUtilities.ConvertSecondsToString(item.CalculatedDuration, fps);

            var popup = new Popup();
            var uiElement = GetRootPanelFromItem(item);
            // The popup needs a visual placement target, so nothing opens when the clip has no
            // realized panel.
            if (uiElement == null)
                return;

            // Return, Enter and Tab commit the value and close the popup; Escape closes it without
            // changes. Both cases mark the key handled so it does not reach the list.
            dialog.KeyDown += (sender2, e2) =>
            {
                if ((e2.Key == Key.Return) || (e2.Key == Key.Enter) || (e2.Key == Key.Tab))
                {
                    popup.IsOpen = false;
                    e2.Handled = true;

                    // For percentages, a failed parse leaves s at 0 because TryParse writes 0 to
                    // its out argument on failure.
                    var s = 0.0;
                    if (item.IsBoundTransition)
                        double.TryParse(dialog.Optional_Text_Entry.Text.Replace(@"%", ""), out s);
                    else
                        s = TimeCodeUtilities.ConvertStringToSeconds(dialog.Optional_Text_Entry.Text, fps);
                    // Each selected clip is updated, but the branch taken first depends on the
                    // right-clicked or selected item's IsBoundTransition, not on each clip's own.
                    foreach (ClipModel clip in MyListBox.SelectedItems)
                    {
                        // For a show, the entry sets the play length from ClipIn instead of
                        // changing Duration, capped at Duration. For example, ClipIn 10, s 30 and
                        // Duration 35 give ClipOut 35.
                        if (item.IsBoundTransition)
                            clip.Duration = s;
                        else if (clip.Type == DirectoryProperties.ShortcutType.ShortcutShow)
                            clip.ClipOut = Math.Min(clip.Duration, clip.ClipIn + s);
                        else
                        {
                            // For any other clip, Duration becomes at least 1. An out point at or
                            // beyond the old end moves to the new end; for example, old 20,
                            // ClipOut 20 and new 12 give ClipOut 12.
                            var old = clip.Duration;
                            clip.Duration = Math.Max(1, s);
                            if ((clip.ClipOut > 0) && (clip.ClipOut >= old))
                                clip.ClipOut = clip.Duration; //Reset Out if Duration was shortened.
                        }
                    }
                }
                else if (e2.Key == Key.Escape)
                {
                    popup.IsOpen = false;
                    e2.Handled = true;
                }
            };
            // The height is a quarter of the panel width, but at least 20; a 160-wide panel gives
            // 40. The negative offset lifts the popup so it covers the panel's bottom edge instead
            // of hanging below it.
            double popupHeight = Math.Max(20, uiElement.ActualWidth/4);
            popup.PlacementTarget = uiElement;
            popup.Placement = PlacementMode.Bottom;
            popup.Width = uiElement.ActualWidth;
            popup.Height = popupHeight;
            popup.VerticalOffset = -popupHeight;
            popup.Child = dialog;
            dialog.VerticalAlignment = VerticalAlignment.Stretch;
            popup.IsOpen = true;
            // Removing before adding keeps a single handler attached.
            popup.Closed -= ActivateMainWindowOnPopupClosed;
            popup.Closed += ActivateMainWindowOnPopupClosed;
            // With StaysOpen false, a click outside closes the popup without committing the value.
            popup.StaysOpen = false;
            // Focus and select-all let typing replace the old value at once.
            Keyboard.Focus(dialog.Optional_Text_Entry);
            dialog.Optional_Text_Entry.SelectAll();
        }

        /// <summary>
        /// Gives activation back to the application's main window after a popup closes, when one
        /// exists.
        /// </summary>
        private void ActivateMainWindowOnPopupClosed(object sender, EventArgs e)
        {
            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Activate();
            }
        }

        /// <summary>
        /// The speed comes from the menu item's Tag string. A missing or non-numeric Tag yields 0,
        /// since TryParse overwrites the 1.0 default on failure.
        /// </summary>
        private void OnDDRMenuSetSpeed(object sender, RoutedEventArgs e)
        {
            var mi = sender as MenuItem;
            if (mi == null)
                return;
            var speed = 1.0;
            double.TryParse(mi.Tag as string, out speed);
            SetClipsSpeed(speed);
            var shortcuts = Shortcuts.Shortcuts.GetShortcuts();
            shortcuts.SendShortcutToMacro(ShortcutsPrefix + @"_set_clip_speed", speed);
        }

        /// <summary>
        /// Applies to the selection, or falls back to the right-clicked clip when nothing is
        /// selected.
        /// </summary>
        private void SetClipsSpeed(double speed)
        {
            IEnumerable<ClipModel> items = MyListBox.SelectedItems.Cast<ClipModel>();

            if (items.Count() < 1)
            {
                if (PlaylistItemRightClicked == null)
                    return;
                items = new List<ClipModel> {PlaylistItemRightClicked};
            }

            foreach (var item in items)
            {
                item.Speed = speed;
            }
        }

        /// <summary>
        /// Runs when the speed submenu opens. It clears every check, then checks the entry whose
        /// Tag equals the speed, but only when all selected clips share one speed.
        /// </summary>
        private void OpenSpeedList(object sender, RoutedEventArgs e)
        {
            var mi = SetSpeedMenuItem;
            if (mi == null)
                return;

            foreach (var item in mi.Items)
            {
                if (item is MenuItem)
                    (item as MenuItem).IsChecked = false;
            }

            // Grouping by Speed gives exactly one group only when the selection is non-empty and
            // uniform; mixed speeds leave nothing checked.
            var itemsGroup = MyListBox.SelectedItems.Cast<ClipModel>().GroupBy(x => x.Speed);
            if (itemsGroup.Count() == 1)
            {
                var firstItemSpeed = itemsGroup.First().Key;
                var tag = mi.Items.Cast<Control>().FirstOrDefault(x => Convert.ToDouble(x.Tag) == firstItemSpeed);
                if (tag is MenuItem)
                    (tag as MenuItem).IsChecked = true;
            }
        }

        /// <summary>
        /// After the model sets the clip thumbnail, the flag is raised, as it is after a thumbnail
        /// generation is queued in ClipThumbnailChanged.
        /// </summary>
        private void OnDDRMenuSetThumbnail(object sender, RoutedEventArgs e)
        {
            if (Model == null)
                return;
            Model.SetThumbnailToClip();
            _canSetPresetBinThumbnail = true;
        }

        private void AddClicked(object sender, RoutedEventArgs e)
        {
            AddFromBrowser();
        }

        private void AddFromBrowser(Action callback = null)
        {
            AddFromBrowser(this, callback);
        }

        private void OnAutoPlayMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Each transport click handler runs the local action, then echoes it to the macro system;
        /// deck commands call these with null arguments, so they are echoed too.
        /// </summary>
        private void TransportBackward(object sender, EventArgs e)
        {
            TransportBackward(true);
            var shortcuts = Shortcuts.Shortcuts.GetShortcuts();
            shortcuts.SendShortcutToMacro(ShortcutsPrefix + @"_back", null);
        }

        /// <summary>
        /// Resetting _moveScrubEnded to the default DateTime makes the two-second hold check in
        /// DP_ClipCurrentTimeChanged pass at once, so the scrub bar follows the new position
        /// immediately.
        /// </summary>
        private void TransportBackward(bool transition = false)
        {
            _moveScrubEnded = new DateTime();
            Model.DoTransport(-1, false, transition);
        }

        private void TransportForward(object sender, EventArgs e)
        {
            TransportForward(true);
            var shortcuts = Shortcuts.Shortcuts.GetShortcuts();
            shortcuts.SendShortcutToMacro(ShortcutsPrefix + @"_forward", null);
        }

        private void TransportForward(bool transition = false)
        {
            _moveScrubEnded = new DateTime();
            Model.DoTransport(1, false, transition);
        }

        private void TransportPlay(object sender, EventArgs e)
        {
            TransportPlay();
            var shortcuts = Shortcuts.Shortcuts.GetShortcuts();
            shortcuts.SendShortcutToMacro(ShortcutsPrefix + @"_play", null);
        }

        private void TransportPlay()
        {
            if (Model == null)
                return;

            _moveScrubEnded = new DateTime();
            Model.TransportPlay();
        }

        private void TransportStop(object sender, EventArgs e)
        {
            TransportStop();
            var shortcuts = Shortcuts.Shortcuts.GetShortcuts();
            shortcuts.SendShortcutToMacro(ShortcutsPrefix + @"_stop", null);
        }

        /// <summary>
        /// Stop pauses first. A second stop while paused cues instead: in a multi-clip playlist
        /// that is away from its first clip it selects clip 0 (or plays it when index 0 is already
        /// selected); otherwise it seeks back to ClipIn. When a different preset is selected, that
        /// preset becomes the playing one and its selected clip is played.
        /// </summary>
        private void TransportStop()
        {
            if (Model == null)
                return;
            _moveScrubEnded = new DateTime();
            if (Model.PlayingPreset != null &&
                Model.PlayingPreset.PlayingClip != null &&
                Model.PlayingPreset.PlayingClip.IsPaused)
            {
                //Same Preset as previously selected item?
                if (Model.CurrentPreset == Model.PlayingPreset)
                {
                    if (!Model.PlayingPreset.SingleClipEnabled
                        && Model.PlayingPreset.Clips[0] != Model.PlayingPreset.PlayingClip)
                    {
                        //We've been watching a playlist and hit stop
                        //Check to see if we are diplaying the first clip. If not set it and return.
                        if (Model.PlayingPreset.SelectedClipIndex == 0)
                        {
                            // The selected index is already 0 but a different clip is loaded, so
                            // the selected first clip is played to load it.
                            Model.Play(Model.PlayingPreset.SelectedClip);
                        }
                        else
                            Model.PlayingPreset.SelectedClipIndex = 0;
                    }
                    else
                        UpdateTime(Model.PlayingPreset.PlayingClip.ClipIn);
                }
                else
                {
                    Model.PlayingPreset = Model.CurrentPreset;
                    if (Model.PlayingPreset != null)
                        Model.Play(Model.PlayingPreset.SelectedClip, true);
                }
            }
            else
            {
                Model.Pause();
            }
        }

        /// <summary>
        /// Drives the preset dock from pointer position. The dock is suppressed while the scrollbar
        /// thumb is dragged or the left button is pressed over list areas. Otherwise it opens when
        /// the pointer is within the hit width of the dock's side edge.
        /// </summary>
        private void DDRMouseMove(object sender, MouseEventArgs e)
        {
            dragGrid.Visibility = Visibility.Collapsed;
            if (e.MouseDevice.DirectlyOver == null)
                return;
            // The visual under the pointer is identified by its runtime type name, compared as a
            // plain string.
            var type = e.MouseDevice.DirectlyOver.GetType().Name;
            if (type == "Thumb" || type == "Border")
            {
                {
                    if (_userDraggingScrollbar)
                    {
                        Preset_Dock.ClearDockAnim();
                        return;
                    }
                }
            }
            // This point is reached only when the pointer is not over a thumb or border during a
            // scrollbar drag, so the drag state ends.
            _userDraggingScrollbar = false;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if ((type == "ScrollViewer")
                    || (type == "Playlist2")
                    || (type == "ListView")
                    || (type == "Thumb"))

                {
                    Preset_Dock.ClearDockAnim();
                    if (type == "Thumb")
                        _userDraggingScrollbar = true;
                    return;
                }
            }


            // The dock edge is the left edge or the right edge depending on OnLeftSide; the hit
            // strip is measured inward from it.
            if (OnLeftSide)
            {
                if ((e.GetPosition(this).X < (_presetDockHitWidth))
                    && ((Mouse.OverrideCursor != Cursors.None)))
                {
                    // The strip over the add button and scrub bar does not open a closed dock. For
                    // example, with height 600, Add_Button 40 and ScrubBar 30, only Y below 530
                    // opens it.
                    if (Preset_Dock.IsOpen || e.GetPosition(this).Y < ActualHeight - Add_Button.ActualHeight - ScrubBar.ActualHeight)
                    {
                        Preset_Dock.MouseOverSpace(sender, e);
                    }
                    else
                    {
                        Preset_Dock.ClearDockAnim();
                    }
                }
            }
            else
            {
                if ((e.GetPosition(this).X > (ActualWidth - _presetDockHitWidth))
                    && ((Mouse.OverrideCursor != Cursors.None)))
                {
                    if (Preset_Dock.IsOpen || e.GetPosition(this).Y < ActualHeight - Add_Button.ActualHeight - ScrubBar.ActualHeight)
                    {
                        Preset_Dock.MouseOverSpace(sender, e);
                    }
                    else
                    {
                        Preset_Dock.ClearDockAnim();
                    }
                }
            }

            // After any move inside the control, the narrow hit width applies; DDRMouseLeave
            // restores the wide one for the next entry.
            _presetDockHitWidth = SkinnyPresetDockMouseHitWidth;
            Preset_Dock.TriggerOpenOnWideArea = false;
        }

        private void DDRMouseLeave(object sender, MouseEventArgs e)
        {
            Preset_Dock.ClearDockAnim();

            _presetDockHitWidth = WidePresetDockMouseHitWidth;
            Preset_Dock.TriggerOpenOnWideArea = true;
        }

        private void Single_Checkbox_Changed(object sender, RoutedEventArgs e)
        {
            if (Model != null && Model.CurrentPreset != null && Model.PlayingPreset != null)
            {
                var currentPreset = Model.CurrentPreset;
                var playingPreset = Model.PlayingPreset;
            }
        }

        /// <summary>
        /// While the user drags, the scrub bar is left alone. After a scrub the bar is updated only
        /// if the model is playing or more than two seconds have passed since _moveScrubEnded, so
        /// reported times do not snap it back.
        /// </summary>
        private static void
            DP_ClipCurrentTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ddr = d as DDR;
            if (ddr == null)
                return;
            if (!ddr._movingScrubbar)
            {
                if ((ddr.Model != null && ddr.Model.IsPlaying) ||
                    (DateTime.Now - ddr._moveScrubEnded).TotalSeconds > 2)
                {
                    ddr.ScrubBar.Value = (double) e.NewValue;
                }

                #region autoplay on first clip

                if (ddr.Model == null || ddr.Model.PlayingClip == null)
                    return;

                // Auto-play is evaluated only while no auto-play-out is active or running; the
                // IsAutoPlaying flag set below stops later ticks from firing it again.
                if (!(ddr.Model.AutoPlayOutActivated || ddr.Model.IsAutoPlaying))
                {
                    var autoPlayActive = false;
                    var projectedTransitionDuration = 0d;
                    if (ddr.Model.AutoPlayInActivated)
                    {
                        var autoPlayPreset = ddr.Model.PlayingPreset ?? ddr.Model.CurrentPreset;
                        var presetTime = autoPlayPreset.ProjectTime;
                        var projectDuration = autoPlayPreset.ProjectDuration;
                        var isAutoPlayInActivated = ddr.Model.AutoPlayInActivated;
                        var showOnTransitionSpeed = ddr.Model.ShowONTransitionSpeed;
                        var transitionSpeed = ddr.Model.TransitionSpeed;
                        var playSpeed = autoPlayPreset.Speed;
                        var showOnReplySpeed = autoPlayPreset.ShowOnReplaySpeed;

                        // The window before the end is at least 0.1 s, scaled by preset speed and
                        // replay speed as percentages. For example, duration 60, transition 2,
                        // speed 100 and replay 50 fire at time 59 or later.
                        var transitionSeconds = Math.Max(0.1,
                            isAutoPlayInActivated ? showOnTransitionSpeed : transitionSpeed);
                        var playSpeedMod = playSpeed/100;
                        var replayMod = isAutoPlayInActivated ? showOnReplySpeed/100 : 1;
                        autoPlayActive = presetTime >=
                                         (projectDuration - (transitionSeconds*playSpeedMod*replayMod));
                    }
                    else if (ddr.Model.IsCurrentlyOnOutput)
                    {
                        // On output, the window is TransitionSpeed times speed/100; 1.5 s at speed
                        // 200 gives 3 s. Inside it, auto-play fires when the switcher T-bar is at
                        // rest (position and speed both 0) or within the last 0.1 s.
                        var playSpeedMod = ddr.Model.PlayingPreset.Speed/100;
                        var transitionSeconds = Math.Max(0.1, ddr.Model.TransitionSpeed)*playSpeedMod;
                        if (ddr.Model.PlayingPreset.ProjectTime >= ddr.Model.PlayingPreset.ProjectDuration - transitionSeconds)
                        {
                            var atEndOfProject = ddr.Model.PlayingPreset.ProjectTime >=
                                                 ddr.Model.PlayingPreset.ProjectDuration - 0.1;
                            // The active switcher pane is preferred; the main pane is the
                            // fallback.
                            var switcherPane = ddr.Model.ActiveSwitcherPane ?? ddr.Model.MainSwitcherPane;
                            var tBarPositionZero = switcherPane.TBarPosition == 0;

                            var tBarSpeedZero = switcherPane.TBarSpeed == 0;
                            autoPlayActive = (tBarPositionZero && tBarSpeedZero) || atEndOfProject;
                            // At the very end no transition time remains, so 0 is projected;
                            // otherwise the remaining time is converted to real seconds.
                            projectedTransitionDuration = atEndOfProject ? 0 : CalcTransitionDuration(ddr.Model);
                        }
                    }
                    
                    // A non-zero AutoPlaySwitcherIndex together with auto-play-in triggers
                    // auto-play-out whether or not this deck is on output.
                    if ((ddr.Model.PlayingPreset ?? ddr.Model.CurrentPreset).AutoPlaySwitcherIndex != 0 &&
                        ddr.Model.AutoPlayInActivated)
                    {
                        if (autoPlayActive)
                        {
                            // The clip is remembered and IsAutoPlaying is set before AutoPlayOut,
                            // so the guard above skips further evaluation.
                            ddr._autoPlayClip = ddr.Model.PlayingClip;
                            ddr.Model.IsAutoPlaying = true;
                            ddr.Model.AutoPlayOut(false);
                        }
                        else if (!autoPlayActive)
                        {
                            // Outside the window the remembered clip is cleared, under a lock on
                            // the control.
                            lock (ddr)
                            {
                                ddr._autoPlayClip = null;
                            }
                        }
                    }
                    else if (ddr.Model.IsCurrentlyOnOutput)
                    {
                        if (autoPlayActive)
                        {
                            if (ddr.Model.AutoPlayInActivated)
                            {
                                ddr._autoPlayClip = ddr.Model.PlayingClip;
                                ddr.Model.IsAutoPlaying = true;
                                ddr.Model.AutoPlayOut(false);
                            }
                            else if (ddr.Model.PlayingPreset.AutoPlayEnabled
                                && !ddr.Model.PlayingPreset.LoopEnabled)
                            {
                                ddr._autoPlayClip = null;
                                ddr.Model.IsAutoPlaying = true;
                                ddr.NearEndOfPlaylist(ddr, new NearEndPlaylistEventArgs
                                                                {
                                                                    TransitionSpeed = projectedTransitionDuration
                                                                });
                            }
                        }
                        else if (!autoPlayActive)
                        {
                            lock (ddr)
                            {
                                ddr._autoPlayClip = null;
                            }
                        }
                    }
                }

                #endregion
            }

            // The elapsed-time bar is updated on every time change, even during scrubbing;
            // negative times clamp to 0.
            ddr.UpdateTimeElipseUI(Math.Max(0d, Convert.ToDouble(e.NewValue)));
        }

        /// <summary>
        /// Gives the real seconds left in the playing preset: the remaining project time divided by
        /// speed/100. For example, duration 30, time 27 and speed 50 give 3 / 0.5 = 6.
        /// </summary>
        public static double CalcTransitionDuration(DDRModel ddrModel)
        {
            return (ddrModel.PlayingPreset.ProjectDuration - ddrModel.PlayingPreset.ProjectTime)/
                   (ddrModel.PlayingPreset.Speed/100);
        }

        private static void
            DP_PlaylistCurrentTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ddr = d as DDR;
            if (ddr == null)
                return;
            ddr.TheTimeCodeDisplay.Seconds = (double) e.NewValue;
        }

        private static void DP_ClipCurrentEmbeddedTimeChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var ddr = d as DDR;
            if (ddr == null)
                return;
            ddr.TimeCodeDisplay2.Seconds = (double) e.NewValue;
        }

        /// <summary>
        /// A changed in or out point recomputes the progress bar from the current clip time.
        /// </summary>
        private static void DP_ClipInOutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ddr = d as DDR;
            if (ddr == null)
                return;
            ddr.UpdateTimeElipseUI((double) ddr.GetValue(ClipCurrentTimeProperty));
        }

        /// <summary>
        /// Only runs when the playing preset is the one on screen. The Elapsed_Time_bkg lookup is
        /// cached per clip panel and redone only when the panel changes.
        /// </summary>
        private void UpdateTimeElipseUI(double time)
        {
            if (Model == null || Model.CurrentPreset != Model.PlayingPreset
                || Model.PlayingClip == null)
                return;
            var uiElement = GetRootPanelFromItem(Model.PlayingClip);
            if (uiElement == null)
                return;

            if (_bgPanel == null || uiElement != _bgPanelClip)
            {
                _bgPanel = uiElement.FindName("Elapsed_Time_bkg") as FrameworkElement;
                _bgPanelClip = uiElement;
            }

            if (_bgPanel == null)
                return;
            // Progress is the panel width times the fraction played past ClipIn. For example,
            // width 200, ClipIn 5, time 15 and duration 40 give 50; a non-positive duration gives
            // 0.
            Model.PlayingClip.ProgressWidth = Model.PlayingClip.CalculatedDuration <= 0
                ? 0
                : _bgPanel.ActualWidth*((Math.Max(0, time - Model.PlayingClip.ClipIn)/
                                         Model.PlayingClip.CalculatedDuration));
        }

        /// <summary>
        /// Both scrub-start paths set the same state. _playingBeforeScrubbing records playback,
        /// excluding auto-play-in, so ScrubBar_MouseLeftButtonUp can resume it.
        /// </summary>
        private void ScrubBarStartedScrubbing(object sender, EventArgs e)
        {
            scrubButtonMouseDown = true;
            scrubButtonMouseDownTime = DateTime.Now;

            _movingScrubbar = true;
            _moveScrubEnded = DateTime.Now;
            _playingBeforeScrubbing = Model != null && Model.IsPlaying && !Model.AutoPlayInActivated;
        }

        private void ScrubBarFinishedScrubbing(object sender, EventArgs e)
        {
            scrubButtonMouseDown = false;
            _movingScrubbar = false;
        }

        private void ScrubBar_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Model != null)
            {
                // Recording-item updates are paused while the scrub bar is pressed and resumed on
                // mouse up; both steps reset the record update timer.
                Model.UpdateRecordingItemsEnabled = false;
                Model.ResetRecordUpdateTimer();
            }

            scrubButtonMouseDown = true;
            scrubButtonMouseDownTime = DateTime.Now;

            _movingScrubbar = true;
            _moveScrubEnded = DateTime.Now;
            _playingBeforeScrubbing = Model != null && Model.IsPlaying && !Model.AutoPlayInActivated;
            // Taking focus keeps later key input on this control.
            Focus();
        }

        private void ScrubBar_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (Model != null)
            {
                Model.UpdateRecordingItemsEnabled = true;
                Model.ResetRecordUpdateTimer();
            }

            scrubButtonMouseDown = false;
            Focus();
        }

        /// <summary>
        /// Each value change seeks the playing preset. The macro receives the time relative to
        /// ClipIn; for example, ClipIn 10 and value 14 send 4.
        /// </summary>
        private void ScrubBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (scrubButtonMouseDown && Model != null)
            {
                Model.ResetRecordUpdateTimer();
            }

            if (Model == null || Model.PlayingClip == null)
                return;
            UpdateTime(e.NewValue);
            var shortcuts = Shortcuts.Shortcuts.GetShortcuts();
            shortcuts.SendShortcutToMacro(ShortcutsPrefix + @"_scrub_to_time_from_beginning",
                e.NewValue - Model.PlayingClip.ClipIn);
        }

        private void ScrubBar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _movingScrubbar = false;
            if (Model != null && _playingBeforeScrubbing)
                Model.Play();
            Focus();
        }

        /// <summary>
        /// The last Seek argument is false only when Ctrl is held, the scrub button is down, and it
        /// has been down for 0.5 s or longer.
        /// </summary>
        private void UpdateTime(double time)
        {
            Model.Seek(Model.PlayingPreset,
                time,
                (((int) Keyboard.Modifiers & (int) ModifierKeys.Control) == 0)
                || !scrubButtonMouseDown || (DateTime.Now - scrubButtonMouseDownTime).TotalSeconds < 0.5);
        }

        /// <summary>
        /// Marking the event handled keeps the press on the speaker icon from reaching the list.
        /// </summary>
        public void MouseDownSpeaker(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            _mouseDown = false;
        }

        /// <summary>
        /// Opens the audio-level popup at the speaker icon for its clip panel. The clip is first
        /// made the only selection unless it is already selected.
        /// </summary>
        public void MouseUpSpeaker(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            _mouseDown = false;
            var uiElement = FindRootPanel(sender);
            if (uiElement == null)
                return;
            var item = FindItemFromVisual(sender);
            if (!SelectedItems.Contains(item))
            {
                MyListBox.SelectedItems.Clear();
                MyListBox.SelectedItem = item;
            }
            AL_Popup.DataContext = uiElement.DataContext;
            AL_Popup.PlacementTarget = sender as UIElement;
            AL_Popup.IsOpen = true;
        }

        private void Al_popup_closed(object sender, EventArgs e)
        {
            if (Application.Current != null && Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Activate();
            }
        }

        /// <summary>
        /// Marks clicks inside the popup handled so they do not route further.
        /// </summary>
        public void PopupHandleClicks(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        #region IHasDeck

        public void SetFocus()
        {
            MyListBox.Focus();
        }

        /// <summary>
        /// Asks the wrap panel to scroll to the index. It is skipped while the mouse is over the
        /// list, for a negative index or an empty list, and when no item fits in a row. The
        /// ScrollViewer is found once and cached.
        /// </summary>
        public void ScrollToIndex(int ind)
        {
            if (_scrollViewer == null)
            {
                _scrollViewer = GetScrollviewer(MyListBox);
            }
            if (MyListBox.IsMouseOver || ind < 0 || MyListBox.Items.Count == 0 || _scrollViewer == null)
                return;
            var item = MyListBox.ItemContainerGenerator.ContainerFromIndex(0) as ListViewItem;
            if (item == null)
                return;
            var height = item.ActualHeight;
            var width = (int) item.ActualWidth;
            if (width < 1)
                return;
            var itemsPerRow = (int) _scrollViewer.ActualWidth/width;
            if (itemsPerRow < 1)
                return;
            var presetBinWrapPanel = GetWrapPanel();
            if (presetBinWrapPanel != null)
                presetBinWrapPanel.ScrollToItemIndex(ind);
        }

        /// <summary>
        /// Deck commands reuse the click handlers, so they also reach the macro system.
        /// </summary>
        public void DeckPrevClip()
        {
            TransportBackward(null, null);
        }

        public void DeckNextClip()
        {
            TransportForward(null, null);
        }

        public void DeckStop()
        {
            TransportStop(null, null);
        }

        public void DeckPlay()
        {
            TransportPlay(null, null);
        }

        /// <summary>
        /// The deck's range and frame rate come from the master timecode display.
        /// </summary>
        public double Maximum
        {
            get { return TheTimeCodeDisplay.Maximum; }
        }

        public double Minimum
        {
            get { return TheTimeCodeDisplay.Minimum; }
        }

        public double FrameRate
        {
            get { return TheTimeCodeDisplay.FrameRate; }
        }

        public Brush WarningColor
        {
            get { return null; }
        }

        public TimeCodeDisplay MasterTimeCodeDisplay
        {
            get { return TheTimeCodeDisplay; }
        }

        /// <summary>
        /// Returns the playing clip's panel thumbnail, only when the current preset has clips and
        /// that panel is realized.
        /// </summary>
        public ImageSource Thumbnail
        {
            get
            {
                if ((Model != null) && (Model.CurrentPreset != null) && (Model.CurrentPreset.Clips.Count > 0) &&
                    (Model.PlayingClip != null))
                {
                    var uiElement = GetRootPanelFromItem(Model.PlayingClip);
                    if (uiElement != null)
                        return uiElement.Thumbnail;
                }
                return null;
            }
        }

        public bool HasPlayback
        {
            get { return Model != null && Model.HasPlayback; }
        }

        #endregion

        /// <summary>
        /// A double tap on empty list space (the ScrollViewer or nothing) opens the
        /// add-from-browser flow. Taps on items return early and are left to the list.
        /// </summary>
        private void MyListBox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListView)
                ((sender as ListView)).Focus();
            var visual = e.MouseDevice.DirectlyOver;

            if (visual != null && !(visual is ScrollViewer))
                return;
            e.Handled = true;

            bool isWithinThreshold = false;
            Point position = e.GetPosition(visual);
            if (_lastTapLocation.HasValue)
            {
                // Taps count as a double tap within 50 px and 320 ms; for example, taps 30 px and
                // 200 ms apart qualify.
                isWithinThreshold = Math.Abs(Point.Subtract(position, _lastTapLocation.Value).Length) < 50d;
            }
            _lastTapLocation = position;

            bool isDoubleTap = (e.Timestamp - _lastTapTimestamp) < 320;

            if (isWithinThreshold && isDoubleTap)
            {
                // Clearing the location after a double tap stops a third tap from pairing with the
                // second.
                _lastTapLocation = null;
            }

            _lastTapTimestamp = e.Timestamp;

            if (!(isWithinThreshold && isDoubleTap))
                return;
            // The add runs on the UI thread after a 10 ms delay, outside this event handler.
            Task.Run(() =>
            {
                Thread.Sleep(10);
                Application.Current.Dispatcher.Invoke(() => AddClicked(MyListBox, null));
            });
        }

        /// <summary>
        /// Refreshes a clip's thumbnail. An unrealized clip gets a detached ClipPanel. When
        /// NotReload is set and a thumbnail exists, nothing happens; otherwise generation is queued
        /// with ThumbnailGenerator.
        /// </summary>
        private void ClipThumbnailChanged(object sender, DDRModel.ClipThumbnailEventArgs e)
        {
            NotifyPropertyChanged(@"Thumbnail");

            var presetThumbnail = GetRootPanelFromItem(MyListBox, e.Clip) ?? new ClipPanel();

            if (e.NotReload && presetThumbnail.HasThumbnail)
                return;

            presetThumbnail.HasThumbnail = false;

            bool doLook = false;
            // The count, stored as an object and locked, allows a limited number of reuse
            // searches; each event with a positive count uses one.
            lock (_lookForSimilarThumbnailReferenceCount)
            {
                if ((int) _lookForSimilarThumbnailReferenceCount > 0)
                {
                    _lookForSimilarThumbnailReferenceCount = (int) _lookForSimilarThumbnailReferenceCount - 1;
                    doLook = true;
                }
            }

            if (doLook)
            {
                ClipModel foundClip = null;
                //Look for other Model clips with the same Path and reuse their Thumbnail if found.
                foreach (var clip in MyListBox.Items.Cast<ClipModel>())
                {
                    if (clip == e.Clip)
                        continue;
                    if (!String.IsNullOrEmpty(clip.ThumbnailPath) && (clip.ThumbnailPath == e.Clip.ThumbnailPath))
                    {
                        foundClip = clip;
                        break;
                    }
                    if (clip.Path == e.Clip.Path)
                    {
                        foundClip = clip;
                    }
                }
                if (foundClip != null)
                {
                    var fItem = GetRootPanelFromItem(foundClip);
                    if (fItem != null)
                    {
                        // The found thumbnail is shown as a placeholder; generation still runs
                        // afterwards.
                        presetThumbnail.Thumbnail = fItem.Thumbnail;
                    }
                }
            }

            ThumbnailGenerator.Instance.Add(presetThumbnail, e.Clip, false);
            _canSetPresetBinThumbnail = true;
        }

        /// <summary>
        /// Puts the wrap panel on hold while clips are added and, when asked, stores the current
        /// selection as an array in _cachedItems.
        /// </summary>
        private void DDRModel_ClipsAddStarted(object sender, DDRModel.ClipsAddStartEventArgs e)
        {
            var itemsControl = GetWrapPanel();
            if (itemsControl != null)
                itemsControl.HoldOn = true;
            if (e.CacheSelection)
                _cachedItems = MyListBox.SelectedItems.Cast<ClipModel>().ToArray();
        }
        #endregion
    }
}
