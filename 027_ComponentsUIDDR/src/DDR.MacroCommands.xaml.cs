/*
 * Adds autoplay and speed settings to the preset data object, and registers the DDR's shortcut
 * commands and queries with the shared ShortcutService so that macros and key gestures can select,
 * play, scrub, jump, mark, split, tag and add clips. InitializeShortcuts first assigns handler and
 * query delegates to members of this control, then registers each command bound to this instance.
 * The command bodies are lambdas that read Model, MyListBox and ScrubBar only when they run, so
 * they see the state at run time and not the state at registration. Three local helpers, Scrub,
 * FindClips and SetClipProperty, are captured by several commands and share their argument rules.
 * Numeric arguments that fail to convert fall back to 0, and most handlers return early when Model
 * or its preset is null.
 */
using FrameWork.Data.DDR;

using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

using Framework.UI;
using FrameWork.Debug.CLR;


using Components.UI.Config;
using static Components.UI.Config.DirectoryProperties;

using Components.UI.Controls;
using Components.UI.DDR.Models;
using Components.UI.DDR.Interfaces;

using Components.UI.Services;
using Components.UI.FileBrowsers;
using Components.UI.VideoControls;

using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces;

using Components.UI.Shortcuts;
using Components.UI.Macros.Statements;



namespace Components.UI.DDR
{
    public partial class DDR : IHasDeck
    {
        #region Extended Types

        public partial class PresetDataObject
        {
            /// <summary>
            /// Extra autoplay settings carried on each preset, beside the members declared in the
            /// other part of this partial class.
            /// </summary>
            public bool AutoPlayEnabled { get; set; }

            public double Speed { get; set; }

            public int AutoPlaySwitcherIndex { get; set; }

            /// <summary>
            /// The in and out transition types use the enum nested in the all_ddrs preset type, and
            /// each is paired with one of the selected-transition index properties below.
            /// </summary>
            public all_ddrs.Types.ddr_type.Types.preset_type.Types.autoplay_transition_type_enum AutoPlayInTransitionType { get; set; }

            public all_ddrs.Types.ddr_type.Types.preset_type.Types.autoplay_transition_type_enum AutoPlayOutTransitionType { get; set; }

            public int AutoPlayInSelectedTransitionIndex { get; set; }

            public int AutoPlayOutSelectedTransitionIndex { get; set; }
        }

        #endregion Extended Types

        #region Shortcuts

        /// <summary>
        /// Builds every command at call time. Each handler captures this control and resolves
        /// Model, the list box and the scrub bar only when it is invoked, so Model may still be
        /// null when this runs; the handlers guard against that themselves.
        /// </summary>
        private void InitializeShortcuts()
        {
            #region Macro Command Handlers

            // The enqueue handlers for a single model, for the current preset or for all presets,
            // only return keyboard focus to the main window and do not change the model.
            this.EnqueueCurrentPresetInSingleModel =
                (s, o) =>
                {
                    Application.Current.MainWindow.Focus();
                };

            this.EnqueueAllPresetsInSingleModel =
                (s, o) =>
                {
                    Application.Current.MainWindow.Focus();
                };

            #endregion

            #region Queries

            // Reads the playing clip from the model each time it is called, so callers never hold
            // a stale reference through this delegate.
            this.GetPlayingClip =
                () => Model.PlayingClip;

            // Both show checks ignore their argument and return false while the model is skipping
            // a clip in single mode.
            this.CanShowClip =
                data => Model.SkippingInSingleModeClip == null;

            this.CanShowPreset =
                data => Model.SkippingInSingleModeClip == null;

            #endregion Queries

            #region Commands

            // SelectPlaying moves the list box selection to the playing clip, but only when that
            // clip belongs to the current preset's clip list.
            ShortcutService.Instance.RegisterCommand(
                new Command(this, "SelectPlaying",
                    "Selects the clip that is currently playing.",
                    (c, d) =>
                    {
                        if (Model.PlayingClip == null) return;

                        // IndexOf gives -1 when the playing clip belongs to another preset, and
                        // the check below then leaves the selection unchanged.
                        int index = Model.CurrentPreset.Clips.IndexOf(Model.PlayingClip);

                        if (index < 0 || Model.CurrentPreset.Clips.Count <= index) return;

                        MyListBox.SelectedItem = Model.PlayingClip;
                    },
                    "C#.0323CE84|DDR|((string text))"));

            // SelectNextClip steps forward from the last selected clip. With no selection it picks
            // the first clip, and with the last clip selected it does nothing.
            ShortcutService.Instance.RegisterCommand(
                new Command(this, "SelectNextClip",
                    "Selects the clip after the currently selected one in the clip list (Press SHIFT-ENTER/SHIFT-RETURN).",
                    (c, d) =>
                    {
                        if (this.SelectedItems == null) return;

                        // The last selected item is used even though the variable says first, so
                        // with indices 2 and 4 selected, clip 5 becomes selected.
                        var firstItem = this.SelectedItems.LastOrDefault();

                        ClipModel nextClip = null;

                        if (firstItem != null)
                        {
                            var existingclipindex = this.Model.CurrentPreset.Clips.IndexOf(firstItem);

                            // The index must be valid and have a successor: with 5 clips and index
                            // 4 selected, nextClip stays null and the selection is kept.
                            if (existingclipindex >= 0 && this.Model.CurrentPreset.Clips.Count > existingclipindex + 1)
                                nextClip = this.Model.CurrentPreset.Clips[existingclipindex + 1];
                        }
                        else nextClip = this.Model.CurrentPreset.Clips.FirstOrDefault();

                        if (nextClip != null)
                            this.MyListBox.SelectedItem = nextClip;
                    },
                    "C#.0323CE84|DDR|((string alias))."));

            // SelectPreviousClip mirrors SelectNextClip from the first selected item and is
            // registered with a default Shift+Backspace gesture.
            ShortcutService.Instance.RegisterCommand(
                new Command(this, "SelectPreviousClip",
                    "Selects the clip before the currently selected one in the clip list (Press SHIFT-BACKSPACE).",
                    (cmd, data) =>
                    {
                        if (this.SelectedItems == null) return;

                        var firstItem = this.SelectedItems.FirstOrDefault();

                        ClipModel previousClip = null;

                        if (firstItem != null)
                        {
                            var existingclipindex = this.Model.CurrentPreset.Clips.IndexOf(firstItem);

                            // An index of 0, or -1 for an item not in the preset, leaves
                            // previousClip null, so selecting the first clip keeps the selection
                            // as it is.
                            if (existingclipindex > 0 && this.Model.CurrentPreset.Clips.Count > existingclipindex - 1)
                                previousClip = this.Model.CurrentPreset.Clips[existingclipindex - 1];
                        }
                        else previousClip = this.Model.CurrentPreset.Clips.LastOrDefault();

                        if (previousClip != null)
                            this.MyListBox.SelectedItem = previousClip;
                    },
                    "C#.0323CE84|DDR| ((string alias)).",
                    new ShortcutSequence(new ShortcutGesture(new KeyGesture(Key.Back, ModifierKeys.Shift)))));

            // Removal itself is done by RemoveSelectedClips, and the command argument is not
            // passed on.
            ShortcutService.Instance.RegisterCommand(
                new Command(this, "RemoveSelectedClips",
                    "Removes selected clips or playing clip from playlist.",
                    (cmd, data) => {
                        RemoveSelectedClips();
                    },
                    "C#.0323CE84|DDR|((void) text)"));

            // Despite its name, this command toggles transport: it pauses if the model is playing,
            // otherwise calls Play. The selection and the argument are not read.
            ShortcutService.Instance.RegisterCommand(
                new Command(this, "PlaySelectedClip",
                    "Plays the selected clip. Optionally from marked-in.",
                    (s, args) =>
                    {
                        if (this.Model == null) return;

                        if (this.Model.IsPlaying) this.Model.Pause();
                        else this.Model.Play();
                    },
                    "C#.0323CE84|DDR|((string mark-in))."));

            // Shared by ScrubClip and ScrubClipEnd; time is in seconds. From the start the target
            // is ClipIn + time, e.g. ClipIn 10 and time 3 give 13. From the end, a ClipOut of 0
            // counts as unset and Duration is used, e.g. Duration 60, ClipOut 0 and time 5 give
            // 55.
            Action<double, bool> Scrub =
                (time, end) =>
                {
                    if (Model == null || Model.PlayingClip == null) return;

                    // The play state is captured before the position changes, so playback is
                    // resumed only if it was running when the scrub began.
                    bool wasPlaying = Model.IsPlaying;

                    // The flag is true only for the duration of the UpdateTime call and is cleared
                    // straight after it.
                    _movingScrubbar = true;
                    UpdateTime(end
                        ? (Model.PlayingClip.ClipOut == 0 ? Model.PlayingClip.Duration : Model.PlayingClip.ClipOut) - time
                        : Model.PlayingClip.ClipIn + time);
                    _movingScrubbar = false;

                    if (wasPlaying) Model.Play();
                };

            ShortcutService.Instance.RegisterCommand(
                new Command(this, "ScrubClip",
                    "Scrubs The Clip To The Specified Seconds.",
                    (sender, x) =>
                    {
                        // Convert.ChangeType throws for null or non-numeric values; that is
                        // swallowed, so a bad argument scrubs to 0 seconds, which means the clip's
                        // in point here.
                        double seconds = 0;

                        try
                        {
                            seconds = (double)Convert.ChangeType(x.Value, typeof(double));
                        }
                        catch { }

                        Scrub(seconds, false);
                    },
                    "C#.0323CE84|DDR|((float seconds))"));

            ShortcutService.Instance.RegisterCommand(
                new Command(this, "ScrubClipEnd",
                    "Scrubs The Clip To The Specified Seconds From End.",
                    (sender, x) =>
                    {
                        // Same conversion as ScrubClip; a failed conversion leaves 0, which puts
                        // the position at the out point, or at Duration when no out point is set.
                        double seconds = 0;

                        try
                        {
                            seconds = (double)Convert.ChangeType(x.Value, typeof(double));
                        }
                        catch { }

                        Scrub(seconds, true);
                    },
                    "C#.0323CE84|DDR|((float seconds))."));

            #region Clip Commands

            // JumpSecs does not need a playing clip, unlike the frame-based jumps, because no
            // frame rate is involved.
            ShortcutService.Instance.RegisterCommand(
                new Command(this, "JumpSecs",
                    "Jumps The Playing Clip To The Specified Seconds.",
                    (cmd, data) =>
                    {
                        if (Model == null) return;

                        double seconds = 0;

                        try
                        {
                            seconds = (double)Convert.ChangeType(data.Value, typeof(double));
                        }
                        catch { }

                        // The false flag selects the normal jump that JumpEndFrames switches to
                        // true when it measures from the clip's end.
                        Model.Jump(seconds, false);
                    },
                    "C#.0323CE84|DDR|((string seconds))"));

            ShortcutService.Instance.RegisterCommand(
                new Command(this, "JumpFrames",
                    "Jumps The Playing Clip To The Specified Frames.",
                    (cmd, data) =>
                    {
                        // A playing clip is required because its frame rate is needed to turn the
                        // frame count into seconds.
                        if (Model == null || Model.PlayingClip == null) return;

                        var param = 0L;

                        try
                        {
                            // Conversion to long fails for null or non-numeric input and leaves 0
                            // frames, which jumps to the start.
                            param = (long)Convert.ChangeType(data.Value, typeof(long));
                        }
                        catch { }

                        Model.Jump(TimeCodeUtilities.ConvertFramesToSeconds(param, Model.PlayingClip.Framerate), false);
                    },
                    "C#.0323CE84|DDR|((string frames))."));

            ShortcutService.Instance.RegisterCommand(
                new Command(this, "JumpEndFrames",
                    "Jumps The Playing Clip To The Specified Frames In Respect To End of the Clip.",
                    (cmd, data) =>
                    {
                        if (Model == null || Model.PlayingClip == null) return;

                        var param = 0L;

                        try
                        {
                            param = (long)Convert.ChangeType(data.Value, typeof(long));
                        }
                        catch { }

                        // Same frame-to-seconds conversion as JumpFrames, with the flag set to
                        // true so the offset is applied from the end of the clip.
                        Model.Jump(TimeCodeUtilities.ConvertFramesToSeconds(param, Model.PlayingClip.Framerate), true);
                    },
                    "C#.0323CE84|DDR|((string frames))"));

            // SetClipIn marks the in point of the selected clip, falling back to the playing clip.
            // A null value takes the scrub bar position, and a number is taken as seconds.
            ShortcutService.Instance.RegisterCommand(
                new Command(this, "SetClipIn",
                    "Set clip In from shortcut",
                    (cmd, data) =>
                    {
                        if (Model == null) return;

                        try
                        {
                            // The selected clip of the current preset takes priority; the playing
                            // clip is used only when nothing is selected or there is no current
                            // preset.
                            var playingClip = Model.CurrentPreset?.SelectedClip ?? Model.PlayingClip;
                            // Title clips and component clips have no in and out marks to set, so
                            // they are skipped.
                            if (playingClip == null || playingClip.IsTitle || playingClip.Type == DirectoryProperties.ShortcutType.COMPONENT)
                                return;

                            // check if the clip behaves like a playingClip , also it handles empty clips
                            if (Model.PlayingClip != null
                                && !Model.PlayingClip.CanChangeInOutPointWhenPlaying
                                && Model.CurrentPreset.SelectedClip == Model.PlayingClip
                                && Model.IsPlaying) // then we can't set the in
                                return;

                            // Without an argument, the in point comes from the scrub bar's current
                            // value.
                            if (object.Equals(data.Value, null)) playingClip.ClipIn = ScrubBar.Value;
                            else if (data.Value is double || data.Value is int)
                            {
                                double count = Convert.ToDouble(data.Value); // assume seconds

                                // A negative count is measured back from the end: Duration 60 and
                                // -5 set ClipIn to 55. Argument types other than double and int
                                // leave ClipIn unchanged.
                                if (count < 0)
                                {
                                    count = playingClip.Duration + count; //this is in reverse
                                }

                                playingClip.ClipIn = count;
                            }

                            // This runs whenever the guards pass, even if ClipIn was not changed,
                            // and it updates the playing preset's playlist, not the current
                            // preset's.
                            Model.ResetRecordUpdateTimer();
                            Model.UpdatePlaylist(Model.PlayingPreset);
                        }
                        catch (Exception ex)
                        {
                            // Failures are only written to the debug output under this label and
                            // never reach the caller.
                            DebugOut.FrameworkDebugOutput(ex.Message, "Mark-In-Exception");
                        }
                    },
                    "C#.0323CE84|DDR|((string mark-in)). ((string seconds))"));

            // The whole argument set is handed to SetDurationHandler, which does the parsing and
            // applying.
            ShortcutService.Instance.RegisterCommand(
                new Command(this, "SetDuration",
                    "Set clip duration from shortcut",
                    (sender, e) => SetDurationHandler(e),
                    "C#.0323CE84|DDR|((number seconds))"));

            // SetClipOut follows the same target choice, guards and null-value rule as SetClipIn,
            // and also clamps large positive values.
            ShortcutService.Instance.RegisterCommand(
                new Command(this, "SetClipOut",
                    "Set clip Out from shortcut",
                    (cmd, data) =>
                    {
                        if (Model == null) return;

                        try
                        {
                            var playingClip = Model.CurrentPreset?.SelectedClip ?? Model.PlayingClip;
                            if (playingClip == null || playingClip.IsTitle || playingClip.Type == DirectoryProperties.ShortcutType.COMPONENT)
                                return;
                            // check if the clip behaves like a playingClip , also it handles empty clips
                            if (Model.PlayingClip != null
                                && !Model.PlayingClip.CanChangeInOutPointWhenPlaying
                                && Model.CurrentPreset.SelectedClip == Model.PlayingClip
                                && Model.IsPlaying) // then we can't set the out
                                return;


                            if (object.Equals(data.Value, null))
                                playingClip.ClipOut = ScrubBar.Value;
                            else if (data.Value is double || data.Value is int)
                            {
                                double count = Convert.ToDouble(data.Value);// assume seconds

                                // Negative values count back from Duration; positive values above
                                // the scrub bar maximum are clamped, e.g. Maximum 60 and 90 give
                                // ClipOut 60.
                                if (count < 0)
                                {
                                    count = playingClip.Duration + count;//this is in reverse       
                                }
                                else if (count > ScrubBar.Maximum)
                                    count = ScrubBar.Maximum;

                                playingClip.ClipOut = count;
                            }

                            // As with SetClipIn, the record update timer is reset and the playing
                            // preset's playlist is updated after the mark changes.
                            Model.ResetRecordUpdateTimer();
                            Model.UpdatePlaylist(Model.PlayingPreset);

                        }
                        catch (Exception ex)
                        {
                            DebugOut.FrameworkDebugOutput(ex.Message, "Mark-Out-Exception");
                        }
                    },
                    "C#.0323CE84|DDR|((string mark-in)). ((string seconds))"));

            // Only the current preset's selected clip is split, and where the split falls is left
            // to SplitClip.
            ShortcutService.Instance.RegisterCommand(
                new Command(this, "SplitClip", "Splits a clip in two parts.",
                    (cmd, data) =>
                    {
                        if (Model == null || Model.CurrentPreset == null ||
                            Model.CurrentPreset.SelectedClip == null) return;

                        SplitClip(Model.CurrentPreset.SelectedClip);

                    },
                    "C#.0323CE84|DDR|((void))."));

            // Clearing writes 0, the same value that Scrub reads as an unset out point when it
            // falls back to Duration.
            ShortcutService.Instance.RegisterCommand(
                new Command(this, "ClearClipIn", "Clears In mark on clip.",
                    (cmd, data) =>
                    {
                        if (Model == null || Model.CurrentPreset == null ||
                            Model.CurrentPreset.SelectedClip == null) return;

                        Model.CurrentPreset.SelectedClip.ClipIn = 0;
                    },
                    "C#.0323CE84|DDR|((void))."));

            ShortcutService.Instance.RegisterCommand(
                new Command(this, "ClearClipOut", "Clears Out mark on clip.",
                    (cmd, data) =>
                    {
                        if (Model == null || Model.CurrentPreset == null ||
                            Model.CurrentPreset.SelectedClip == null) return;

                        Model.CurrentPreset.SelectedClip.ClipOut = 0;
                    },
                    "C#.0323CE84|DDR|((void))."));

            // Unlike the single-clip clear commands, this one walks every item selected in the
            // list box, does not check Model, and leaves bound transition clips untouched.
            ShortcutService.Instance.RegisterCommand(
                new Command(this, "ClearClipInOut", "Clears In and Out marks on clip.",
                    (cmd, data) =>
                    {
                        foreach (ClipModel clip in MyListBox.SelectedItems)
                            if (!clip.IsBoundTransition)
                            {
                                clip.ClipIn = 0;
                                clip.ClipOut = 0;
                            }
                    },
                    "C#.0323CE84|DDR|((void))."));

            // AddFiles takes one string of '|'-separated paths; entries are trimmed and only
            // existing files are kept, so "a.mp4| b.mp4 ||gone.mp4" adds a.mp4 and b.mp4 when both
            // exist.
            ShortcutService.Instance.RegisterCommand(
                new Command(this, "AddFiles",
                    "Add files to playlist",
                    (sender, args) =>
                    {
                        // Null and non-string arguments are ignored without any error.
                        if (args.Value == null) return;

                        if (!(args.Value is string)) return;

                        this.AddFiles(null, false, false,((string)args.Value).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).
                                      Select(filename=>filename.Trim()).
                                      Where(filename=>!string.IsNullOrEmpty(filename) && File.Exists(filename)).ToArray());
                    },
                    "C#.0323CE84|DDR|((object os))."));

            // Exposes the current preset to callers through the shortcut query interface, read at
            // the time of each query.
            ShortcutService.Instance.RegisterQuery(
                new Query("CurrentPreset", "The current preset",
                    () => Model.CurrentPreset,
                    "C#.0323CE84|DDR|((void))."));

            #endregion Clip Commands

            #region Public interface prepared to be accessed from external code

            // Finds clips in the current preset by "tag", or by "path" when no tag is given,
            // matching either OriginalPath or Path. It returns null when neither is given, which
            // is why callers apply ?? to an empty array.
            Func<ShortcutEventArgs, ClipModel[]> FindClips =
                args =>
                {
                    string tag = args.HasValue("tag") ? (args.GetValue("tag") as string) : "";
                    string path = args.HasValue("path") ? (args.GetValue("path") as string) : "";
                    // The index is read with as int?, so a value that is not a boxed int, such as
                    // the string "1", gives null and no index filter is applied.
                    int? index = args.HasValue("index") ? (args.GetValue("index") as int?) : null;

                    ClipModel[] found = null;

                    if (!string.IsNullOrEmpty(tag))
                        found = Model.CurrentPreset.Clips.Where(x => x.Tag == tag).ToArray();
                    else if (!string.IsNullOrEmpty(path))
                        found = Model.CurrentPreset.Clips.Where(
                            x => IoPathUtilities.ComparePaths(x.OriginalPath, path) == 0 ||
                            IoPathUtilities.ComparePaths(x.Path, path) == 0).ToArray();

                    // Index -1 keeps the last match, an in-range index keeps that one match, e.g.
                    // three "intro" clips and index 1 keep the second; any other index gives an
                    // empty array.
                    if (found != null && found.Length != 0 && index.HasValue)
                    {
                        if (index.Value == -1)
                            found = new[] { found.Last() };
                        else if (index.Value >= 0 && index.Value < found.Length)
                            found = new[] { found[index.Value] };
                        else
                            found = new ClipModel[0];
                    }

                    return found;
                };

            // AddFile adds one path, with optional tag, level in dB and noselect. Only an explicit
            // allow_duplicates false makes it reuse an existing clip with that path.
            ShortcutService.Instance.RegisterCommand(
                new Command(this, "AddFile", "Add a file to the playlist.",
                    (sender, e) =>
                    {
                        // The guard checks the playing preset, although the duplicate search below
                        // runs over the current preset.
                        if (Model == null || Model.PlayingPreset == null) return;

                        var path = e.HasValue("path") ? (e.GetValue("path") as string) : string.Empty;

                        if (!string.IsNullOrEmpty(path))
                        {
                            ClipModel m;

                            // If allow_duplicates is absent, the path is always added again; the
                            // lookup runs only when the flag is present and false.
                            if (e.HasValue("allow_duplicates") &&
                                !(bool)e.GetValue("allow_duplicates"))
                            {
                                //look for existing clip with same path that was loaded already.
                                var existingClip = Model.CurrentPreset.Clips.Where(
                                    x => IoPathUtilities.ComparePaths(x.OriginalPath, path) == 0 ||
                                    IoPathUtilities.ComparePaths(x.Path, path) == 0);

                                // The query is lazy, so Count() and each First() evaluate the path
                                // comparison again over the clip list.
                                if (existingClip != null && existingClip.Count() > 0)
                                {
                                    // An existing match gets the new level and a non-empty tag,
                                    // and no new clip is added.
                                    if (e.HasValue("level"))
                                        existingClip.First().AudioLevel = AudioUtilities.DBToRatio(FixedConvert.ToDouble(e.GetValue("level")));

                                    if (e.HasValue("tag") && !string.IsNullOrEmpty(e.GetValue("tag") as string))
                                        existingClip.First().Tag = e.GetValue("tag") as string;

                                    return;
                                }
                            }

                            m = this.AddFile(path);

                            // A new clip always gets a tag, an empty one when none is given, which
                            // replaces any tag it had.
                            m.Tag = e.HasValue("tag") ? (e.GetValue("tag") as string) : string.Empty;

                            // The clip is selected on add unless noselect is present and true.
                            m.SelectOnAdd = !e.HasValue("noselect") ||
                                           !(bool)e.GetValue("noselect");

                            // The level argument is in dB and is converted to a ratio before it is
                            // stored on the clip.
                            if (e.HasValue("level"))
                                m.AudioLevel = AudioUtilities.DBToRatio(FixedConvert.ToDouble(e.GetValue("level")));
                        }
                    },
                    "C#.0323CE84|DDR|((string path level tag noselect))."));

            // SetClipAudioLevel sets the level on the first clip found and then plays it. If none
            // is found but a path is given, it adds that file, set to play and to be selected.
            ShortcutService.Instance.RegisterCommand(
                new Command(this, "SetClipAudioLevel", "Set clip level.",
                    (sender, e) =>
                    {
                        if (Model == null || Model.PlayingPreset == null) return;

                        string path = e.HasValue("path") ? (e.GetValue("path") as string) : string.Empty;


                        // FindClips returns null when neither tag nor path is given, so the empty
                        // array keeps the length checks below valid.
                        ClipModel[] clips = FindClips(e) ?? new ClipModel[] { };

                        if (clips.Length > 0)
                        {
                            if (clips[0] != null && e.HasValue("level"))
                                clips[0].AudioLevel = AudioUtilities.DBToRatio(FixedConvert.ToDouble(e.GetValue("level")));


                            // When the target is already playing, the playing preset is first
                            // seeked to 0 before Play is called on it.
                            if (this.Model.PlayingClip == clips[0])
                                Model.Seek(Model.PlayingPreset, 0, true);

                            // The clip is played whether or not a level was supplied.
                            Model.Play(clips[0], false);

                            return;
                        }

                        // The path is also used when a tag was given but matched nothing, because
                        // FindClips then returns an empty array.
                        if (!string.IsNullOrEmpty(path))
                        {
                            //then we need to add the clip
                            ClipModel m = this.AddFile(path, playOnAdd: true);

                            m.Tag = e.HasValue("tag") ? (e.GetValue("tag") as string) : string.Empty;

                            m.SelectOnAdd = true;

                            if (e.HasValue("level"))
                                m.AudioLevel = AudioUtilities.DBToRatio(FixedConvert.ToDouble(e.GetValue("level")));

                            m.PlayOnAdd = true;
                        }
                    },
                    "C#.0323CE84|DDR|((length path level tag))."));

            // WaitForClipLoad blocks the calling thread until the first matching clip reports
            // InfoLoaded, or until the retry limit is reached.
            ShortcutService.Instance.RegisterCommand(
                new Command(this, "WaitForClipLoad", "Labels Only (Controls or enhances playback sequence generation)",
                    (ShortcutEventArgs args) =>
                    {
                        if (Model == null || Model.PlayingPreset == null) return;

                        ClipModel[] clips = FindClips(args) ?? new ClipModel[] { };

                        if (clips.Length > 0 &&
                            clips[0] != null)
                        {
                            // count++ < 50 allows at most 50 sleeps of 20 ms, about one second,
                            // after which the command returns even if the clip is not loaded.
                            int count = 0;

                            while (!clips[0].InfoLoaded && count++ < 50) System.Threading.Thread.Sleep(20);
                        }
                    },
                    "C#.0323CE84|DDR|((length seconds)). ((number path level tag))"));

            // SelectClip selects the clips FindClips returns. If there are none and a path is
            // given, the file is added, set to play, tagged and selected.
            ShortcutService.Instance.RegisterCommand(
                new Command(this, "SelectClip", "Selects a clip on the playlist.",
                    (sender, e) =>
                    {
                        if (Model == null || Model.CurrentPreset == null) return;

                        ClipModel[] clips = FindClips(e) ?? new ClipModel[] { };

                        string path = e.HasValue("path") ? (e.GetValue("path") as string) : "";

                        if (clips.Length < 1 && !string.IsNullOrEmpty(path))
                        {
                            ClipModel m = this.AddFile(path, playOnAdd: true);

                            m.Tag = e.HasValue("tag") ? (e.GetValue("tag") as string) : "";

                            clips = new[] { m };
                        }

                        // The level is applied only when a tag is also present, and then to every
                        // clip in the list.
                        if (e.HasValue("level") && e.HasValue("tag"))
                        {
                            foreach (ClipModel c in clips)
                                c.AudioLevel = AudioUtilities.DBToRatio(FixedConvert.ToDouble(e.GetValue("level")));
                        }

                        // The selection is replaced by the found clips; UpdateSelectionState must
                        // follow so that state derived from the selection is refreshed.
                        MyListBox.SelectItems(clips);

                        UpdateSelectionState();
                    },
                    "C#.0323CE84|DDR|((void path tag level errorIfEmpty))."));

            // Applies one named argument to the clips listed in "clip_index", a '|'-separated
            // string of indices where -1 means the selected clip. With 3 clips and clip 1
            // selected, "0|2|-1" sets clips 0, 2 and 1.
            Action<ShortcutEventArgs, string, Action<ClipModel, object>> SetClipProperty =
                (args, fieldName, Set) =>
                {
                    if (Model == null || Model.CurrentPreset == null || Set == null) return;

                    var clips = new List<ClipModel>();

                    if (args.HasValue("clip_index"))
                    {
                        // clip_index must be a string; a numeric value gives null here and no clip
                        // is changed.
                        string indexText = args.GetValue("clip_index") as string;

                        if (!string.IsNullOrEmpty(indexText))
                        {
                            var indexes = new List<string>();

                            if (indexText.Contains('|'))
                                indexes = indexText.Split('|').ToList();
                            else
                                indexes.Add(indexText);

                            foreach (string index in indexes)
                            {
                                int clipIndex = -1;

                                // Entries that do not parse, or that are out of range and not -1,
                                // are skipped. A repeated index sets the same clip again.
                                if (int.TryParse(index, out clipIndex))
                                {
                                    if (clipIndex >= 0 && clipIndex < Model.CurrentPreset.Clips.Count)
                                        clips.Add(Model.CurrentPreset.Clips[clipIndex]);
                                    else if (clipIndex == -1 && Model.CurrentPreset.SelectedClip != null)
                                        clips.Add(Model.CurrentPreset.SelectedClip);
                                }
                            }
                        }
                    }

                    // The value is read once and the same object is given to the setter for every
                    // target clip.
                    object value = args.GetValue(fieldName);

                    foreach (ClipModel clip in clips)
                        Set(clip, value);
                };

            // SetClipAlias writes the clip Tag from the "clip_tag" argument, while SetClipName
            // writes Alias from "alias"; a non-string value becomes null.
            ShortcutService.Instance.RegisterCommand(
                new Command(this, "SetClipAlias", "Sets Alias on Clip",
                    (sender, e) =>
                        SetClipProperty(e, "clip_tag", (clip, value) => clip.Tag = value as string),
                    "C#.0323CE84|DDR|(( length clip_index alias))."));

            ShortcutService.Instance.RegisterCommand(
                new Command(this, "SetClipName",
                    "Sets Name on Clip",
                    (sender, e) =>
                        SetClipProperty(e, "alias", (clip, value) => clip.Alias = value as string),
                    "C#.0323CE84|DDR|(( length clip_index alias))."));

            ShortcutService.Instance.RegisterCommand(
                new Command(this, "SetClipComment",
                    "Sets Comment on Clip",
                    (sender, e) =>
                        SetClipProperty(e, "comment", (clip, value) => clip.Comment = value as string),
                    "C#.0323CE84|DDR|(( length clip_index comment))."));

            // SelectClipIndex sets SelectedClipIndex directly on the preset. Only a boxed negative
            // int counts from the end: with 5 clips, -1 selects 4, -5 selects 0, and -6 is
            // ignored.
            ShortcutService.Instance.RegisterCommand(
                new Command(this, "SelectClipIndex", "Selects a clip by index",
                    (cmd, data) =>
                    {
                        if (Model == null || Model.CurrentPreset == null) return;

                        if (data.Value is int && (int)data.Value < 0 && Model.CurrentPreset.Clips.Count >= System.Math.Abs((int)data.Value))
                                Model.CurrentPreset.SelectedClipIndex = Model.CurrentPreset.Clips.Count + (int)data.Value;

                        int clipIndex = 0;

                        // Negative values fail this range check, so they do not undo the
                        // count-from-end result above; indices past the end are ignored.
                        if (ShortcutEventArgs.GetValueAsInteger(data, out clipIndex))
                            if (clipIndex >= 0 && clipIndex < Model.CurrentPreset.Clips.Count)
                                Model.CurrentPreset.SelectedClipIndex = clipIndex;
                    },
                    "C#.0323CE84|DDR|((selected path tag))"));

            // SelectClips takes a string: "-1" selects every clip, "-2" clears the selection, and
            // anything else is read as indices split on '|' and ','.
            ShortcutService.Instance.RegisterCommand(
                new Command(this, "SelectClips",
                    "Selects 1 or more clips on the playlist. The index string can be separated using | and , characters.",
                    (sender, e) =>
                    {
                        if (Model == null || Model.CurrentPreset == null) return;

                        var clips = new List<ClipModel>();

                        // ID List
                        if (e.Value is string && "-1".Equals((string)e.Value))
                        {
                            foreach (ClipModel item in Model.CurrentPreset.Clips)
                                clips.Add(item);
                        }
                        else if (e.Value is string && object.Equals((string)e.Value, "-2"))
                        {
                        }
                        else
                        {
                            var clipIndexes = new string[] { };

                            if (e.Value is string && !string.IsNullOrEmpty((string)e.Value))
                                clipIndexes = ((string)e.Value).Split(new char[] { '|', ',' }, StringSplitOptions.RemoveEmptyEntries);
                            // Extended mode is set before the indices are applied so the list box
                            // can hold several selected clips; the "-1" path does not set it.
                            this.MyListBox.SelectionMode = System.Windows.Controls.SelectionMode.Extended;
                            foreach (string index in clipIndexes)
                            {
                                int clipIndex = -1;
                                int.TryParse(index, out clipIndex);

                                // Indices outside the clip list are dropped without an error; a
                                // non-string Value leaves the list empty and so clears the
                                // selection.
                                if (clipIndex >= 0 && clipIndex < Model.CurrentPreset.Clips.Count)
                                    clips.Add(Model.CurrentPreset.Clips[clipIndex]);

                            }
                        }

                        MyListBox.SelectItems(clips);

                        UpdateSelectionState();

                    },
                    "C#.0323CE84|DDR|((string index))."));


            ShortcutService.Instance.RegisterCommand(
                new Command(this, "ClearClipSelection", "Clears clip selection",
                    (cmd, data) =>
                    {
                        // Null is passed to clear the selection, and UpdateSelectionState then
                        // refreshes state that depends on it, as in the other select commands.
                        MyListBox.SelectItems(null);
                        UpdateSelectionState();
                    },
                    "C#.0323CE84|DDR|(( void))."));

            #endregion Public interface prepared to be accessed from external code

            #endregion Commands
        }
        #endregion
    }
}
