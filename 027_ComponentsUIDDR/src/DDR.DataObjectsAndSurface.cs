/*
 * The partial DDR control holds serializable snapshots of clips and presets, plus the code that
 * drives control-surface LCD readouts. ClipDataObject copies ClipModel values in its constructor,
 * and SetToClip writes them back and registers the clip with ClipInfoLoader. PresetDataObject
 * snapshots a preset's clips and flags, and SetToPreset rebuilds the live preset inside a change
 * block, repeating until the owner syncs. For the surfaces, SurfaceMediaDelegateChanged tracks
 * which DDR each Gemini or FlexDual display follows, sets bits in SurfacePlayaFlag and starts or
 * stops _lcdTimer. Each tick enqueues changed shortcut blocks into _lcdDisplayBlkColl, and a
 * static background thread drains that queue into surface_lcd_shortcuts until m_IsExiting is set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Components.UI.Shortcuts;
using Components.UI.VideoControls;
using Components.UI.VideoControls.PresetDock;
using Components.UI.Controls;
using Components.UI.Config;
using Components.UI.DDR.Models;
using FrameWork.Win32Utilities;
using Components.UI.Macros;
using Components.UI.Switcher;
using Components.UI.Services;
using System.Diagnostics.CodeAnalysis;
using Components.UI.Styles;
using Components.UI.FileBrowsers;
using static FrameWork.Data.DDR.all_ddrs.Types.ddr_type;
using System.Windows.Markup;
using System.IO;
using Components.UI.DDR.Interfaces;

namespace Components.UI.DDR
{
    using Utilities = FrameWork.Win32Utilities.Utilities;

    /// <summary>
    /// Interaction logic for DDR.xaml
    /// </summary>
	public partial class DDR : UserControl, IHasDeck, I_TabWithPresets, INotifyPropertyChanged, IDDRSwitchedOnOffMain
    {
		#region NearEndPlayList EventArgsClass
		/// <summary>
		/// Event data for the near-end-of-playlist notification; the speed is nullable so "no speed
		/// given" stays distinct from a speed of zero.
		/// </summary>
		public class NearEndPlaylistEventArgs : EventArgs
		{
			public double? TransitionSpeed
			{
				get; set;
			}
		}
		#endregion NearEndPlayList EventArgsClass

		#region IDDRSwitchedOnOffMain Implementation
        /// <summary>
        /// Explicit interface member that reads and writes this control's own Tag, so a value set
        /// through IDDRSwitchedOnOffMain lands on the FrameworkElement Tag.
        /// </summary>
        Object IDDRSwitchedOnOffMain.Tag
        {
            get { return Tag; }
			set { Tag = value; }
        }
		#endregion

        #region ClipDataObject
        /// <summary>
        /// Serializable copy of one clip's settings, used as a frame-buffer clipboard item. It is
        /// filled from a ClipModel and later written into another ClipModel with SetToClip.
        /// </summary>
        [Serializable]
        public class ClipDataObject : IFrameBufferClipboardItem
        {
            #region Constructors
            /// <summary>
            /// Leaves every property at its default value.
            /// </summary>
            public ClipDataObject()
            {
            }

            /// <summary>
            /// A null clip returns at once and leaves an object with all defaults. The macro names
            /// are copied only when automation is true; otherwise they stay null, and SetToClip
            /// later writes those nulls into the target clip.
            /// </summary>
            public ClipDataObject(ClipModel clip, bool automation = false)
            {
                if (clip == null) return;

                // Id is captured here but SetToClip never writes it back, so a restored clip keeps
                // its own identity.
                this.Id = clip.Id;

				// Path is always captured; SetToClip restores it only for clips whose Type is not
				// Filter.
				this.Path = clip.Path;

                this.Alias = clip.Alias;

                this.Comment = clip.Comment;

                this.Duration = clip.Duration;

                this.Framerate = clip.Framerate;

                this.StartTime = clip.StartTime;

                this.ClipIn = clip.ClipIn;

                this.ClipOut = clip.ClipOut;

                this.Speed = clip.Speed;

                // The thumbnail is not assigned back directly; SetToClip passes it to
                // clip.SetThumbnail as its last step.
                this.ThumbnailPath = clip.ThumbnailPath;

                // IsRecording is captured but is not among the values SetToClip writes back.
                this.IsRecording = clip.IsRecording;

                this.Type = clip.Type;

                this.HasAudio = clip.HasAudio;

                this.TransitionAudioPath = clip.TransitionAudioPath;

                this.TransitionRevAudioPath = clip.TransitionRevAudioPath;

                this.AudioLevel = clip.AudioLevel;

                this.TransitionDuration = clip.TransitionDuration;

                if (automation)
                {
                    this.StartMacroName = clip.StartMacroName;
                    this.StopMacroName = clip.StopMacroName;
                }

                // FileExits holds the clip's FileExists value under this property name, and
                // SetToClip copies it back into FileExists.
                this.FileExits = clip.FileExists;

                this.Keyframes = clip.Keyframes;
            }
            #endregion Constructors

            #region Data Properties
            public int? Id { get; set; }

            public string MainAnglePath { get; set; }

			public string Path { get; set; }

			public string Alias { get; set; }

			public string Comment { get; set; }

			public double Duration { get; set; }

			public double Framerate { get; set; }

			public double StartTime { get; set; }

			public double ClipIn { get; set; }

			public double ClipOut { get; set; }

			public double Speed { get; set; }

            public string ThumbnailPath { get; set; }

            public bool IsRecording { get; set; }

            /// <summary>
            /// The shortcut type also controls restore: for Filter clips SetToClip leaves the
            /// target clip's Path untouched.
            /// </summary>
            public DirectoryProperties.ShortcutType Type { get; set; }

            public bool HasAudio { get; set; }

            public bool IsValid { get; set; }
            public string TransitionAudioPath { get; set; }
            public string TransitionRevAudioPath { get; set; }

            public double TransitionDuration { get; set; }

            /// <summary>
            /// Same units as ClipModel.AudioLevel, which the LCD code converts from a ratio to dB
            /// for display.
            /// </summary>
            public double AudioLevel { get ; set ; }

            public string StartMacroName { get; set; }

            public string StopMacroName { get; set; }
            public bool FileExits { get; set; }

            public List<PtzValue> Keyframes
            {
                get; set;
            }
            #endregion Data Properties

            #region Methods
            /// <summary>
            /// Writes the snapshot into an existing clip. Properties are set first, then
            /// ClipInfoLoader gets the snapshot's duration, frame rate, start time, type and audio
            /// flag, and the thumbnail is applied last. A null clip does nothing.
            /// </summary>
            public void SetToClip(ClipModel clip)
            {
                if (clip == null) return;

                // Filter-type clips keep their current path, so pasting a filter snapshot changes
                // only its settings.
                if (Type != DirectoryProperties.ShortcutType.Filter)
                    clip.Path = this.Path;

                clip.Alias = this.Alias;

                clip.Comment = this.Comment;

                clip.Duration = this.Duration;

                clip.Framerate = this.Framerate;

                clip.StartTime = this.StartTime;

                clip.ClipIn = this.ClipIn;

                clip.ClipOut = this.ClipOut;

                clip.Speed = this.Speed;

                clip.Type = this.Type;

                clip.HasAudio = this.HasAudio;

                clip.TransitionAudioPath = this.TransitionAudioPath;

                clip.TransitionRevAudioPath = this.TransitionRevAudioPath;

                clip.AudioLevel = this.AudioLevel;

                clip.TransitionDuration = this.TransitionDuration;

                // Written even when null, so a snapshot made without automation clears any macro
                // names the target clip had.
                clip.StartMacroName = this.StartMacroName;

                clip.StopMacroName = this.StopMacroName;
                clip.FileExists = this.FileExits;
                clip.Keyframes = this.Keyframes;

                // Registers the clip with ClipInfoLoader using the snapshot's stored timing and
                // media values rather than values read back from the clip.
                ClipInfoLoader.AddClip(clip, Duration, Framerate, StartTime, Type, HasAudio);

                clip.SetThumbnail(ThumbnailPath, true);
            }
			#endregion Methods
        }
        #endregion ClipDataObject

        #region PresetDataObject
        [Serializable]
        public partial class PresetDataObject
        {
            #region Constructors
            /// <summary>
            /// Leaves Clips null and every flag at its default.
            /// </summary>
            public PresetDataObject()
            {
            }
            /// <summary>
            /// A null preset returns at once and leaves the object with defaults.
            /// </summary>
            public PresetDataObject(PresetModel preset)
            {
                if (preset == null) return;

                // Clips are snapshotted with automation false, so their start and stop macro names
                // are not carried in a preset snapshot.
                this.Clips = preset.Clips.Select(clip => new ClipDataObject(clip, false)).ToArray();

                this.LoopEnabled = preset.LoopEnabled;

                this.SingleClipEnabled = preset.SingleClipEnabled;

                this.AutoPlayEnabled = preset.AutoPlayEnabled;

                this.Speed = preset.Speed;

                this.AutoPlaySwitcherIndex = preset.AutoPlaySwitcherIndex;

                this.AutoPlayInTransitionType = preset.AutoPlayInTransitionType;

                this.AutoPlayOutTransitionType = preset.AutoPlayOutTransitionType;

                this.AutoPlayInSelectedTransitionIndex = preset.AutoPlayInSelectedTransitionIndex;

                this.AutoPlayOutSelectedTransitionIndex = preset.AutoPlayOutSelectedTransitionIndex;

            }
            #endregion Constructors

            #region Methods
            /// <summary>
            /// Restores the snapshot into a live preset under a ChangeBlock on preset.Owner. The
            /// body repeats until Owner.ChangedAndSync(block) returns true, and each pass runs the
            /// clip removal, rebuild and the finished callback again. ddr must be non-null because
            /// its current and playing presets are read. A null preset does nothing.
            /// </summary>
            public void SetToPreset(DDRModel ddr,PresetModel preset, Action finished)
            {
                if (preset == null) return;

                using (var block = new RootViewModel.ChangeBlock(preset.Owner))
                {
                    do
                    {
                        // Loading stays true until clip info loading finishes, or until just below
                        // when no loading is needed.
                        preset.Loading = true;

                        // Removes from index 0 until the list is empty. The break on a failed
                        // removal keeps this loop from spinning forever.
                        while (preset.Clips.Count > 0)
                        {
                            if (!preset.RemoveClip(0))
                                break;
                        }

                        // Each pass adds a default clip and fills preset.Clips[i]. With 3
                        // snapshots and an emptied list, the count goes 1, 2, 3 and indexes 0, 1,
                        // 2 are filled. If AddDefaultClip returns null, the rebuild stops with
                        // fewer clips.
                        for (int i = 0; i < Clips.Length; ++i)
                        {
                            if (preset.AddDefaultClip(preset.Clips) == null)
                                break;

                            Clips[i].SetToClip(preset.Clips[i]);
                        }

                        // Cleared so the rebuilt clips' info counts as not yet loaded.
                        preset.ClipsInfoLoaded = false;
                        // Only the DDR's current or playing preset reloads clip info; for them,
                        // Loading is cleared and finished runs from LoadClipsInfo's callback, not
                        // here.
                        if (preset == ddr.CurrentPreset || preset == ddr.PlayingPreset)
                            preset.LoadClipsInfo(preset.Clips, (clips) =>
                            {
                                preset.Loading = false;

                                if (finished != null) finished();
                            }, null);
                        else
                        {
                            preset.Loading = false;

                            if (finished != null) finished();
                        }

                        // Preset flags are copied after the clip rebuild and after LoadClipsInfo
                        // has been called.
                        preset.LoopEnabled = this.LoopEnabled;

                        preset.SingleClipEnabled = this.SingleClipEnabled;

                        preset.AutoPlayEnabled = this.AutoPlayEnabled;

                        preset.Speed = this.Speed;

                        preset.AutoPlaySwitcherIndex = this.AutoPlaySwitcherIndex;

                        preset.AutoPlayInTransitionType = this.AutoPlayInTransitionType;

                        preset.AutoPlayOutTransitionType = this.AutoPlayOutTransitionType;

                        preset.AutoPlayInSelectedTransitionIndex = this.AutoPlayInSelectedTransitionIndex;

                        preset.AutoPlayOutSelectedTransitionIndex = this.AutoPlayOutSelectedTransitionIndex;

                    } while (!preset.Owner.ChangedAndSync(block));
                }
            }
            #endregion Methods
            #region Data Properties
            /// <summary>
            /// One entry per clip, in preset order; SetToPreset rebuilds the live clip list from
            /// this array.
            /// </summary>
            public ClipDataObject[] Clips { get; set; }

            public bool LoopEnabled { get; set; }

            public bool SingleClipEnabled { get; set; }
            #endregion Data Properties
        }
        #endregion PresetDataObject

        #region Private EventHandlers
        /// <summary>
        /// Handles the surface delegate shortcuts that name which DDR a display follows. A null
        /// Value is ignored. While Model is null, only the three cached name fields are updated and
        /// no flags or timer change. Once Model exists, each branch runs only while its surface is
        /// connected.
        /// </summary>
        private void SurfaceMediaDelegateChanged(String ShortcutName, String Value)
        {
            if (Value != null)
            {
                string newDelSelSurfDDR = Value;

                if (this.Model == null)
                {
                    // Each shortcut name updates its own cached field and returns, so a single
                    // call changes at most one field.
                    if (ControlsHelper.FastEquals(ShortcutName, "media_delegate"))
                    {
                        if (_geminiLcd1SelSurfDdr != newDelSelSurfDDR)
                        {
                            _geminiLcd1SelSurfDdr = newDelSelSurfDDR;
                            Utilities.FrameworkDebugOutput(String.Format("{0}:{1}:{2}:{3}", Model == null ? "DDR(ModelNotReady)" : Model.Name, nameof(_geminiLcd1SelSurfDdr), _geminiLcd1SelSurfDdr, String.Empty), "DDR.Surface.Lcd");
                        }
                        return;
                    }

                    if (ControlsHelper.FastEquals(ShortcutName, "media2_delegate"))
                    {
                        if (_geminiLcd2SelSurfDdr != newDelSelSurfDDR)
                        {
                            _geminiLcd2SelSurfDdr = newDelSelSurfDDR;
                            Utilities.FrameworkDebugOutput(String.Format("{0}:{1}:{2}:{3}", Model == null ? "DDR(ModelNotReady)" : Model.Name, nameof(_geminiLcd2SelSurfDdr), _geminiLcd2SelSurfDdr, String.Empty), "DDR.Surface.Lcd");
                        }
                        return;
                    }

                    if (ControlsHelper.FastEquals(ShortcutName, "flexdual_media_delegate"))
                    {
                        if (_flexDualSelectedDDR != newDelSelSurfDDR)
                        {
                            _flexDualSelectedDDR = newDelSelSurfDDR;
                            Utilities.FrameworkDebugOutput(String.Format("{0}:{1}:{2}:{3}", Model == null ? "DDR(ModelNotReady)" : Model.Name, nameof(_flexDualSelectedDDR), _flexDualSelectedDDR, String.Empty), "DDR.Surface.Lcd");
                        }
                        return;
                    }
                }
                else if (GeminiConnected && ControlsHelper.FastEquals(ShortcutName, "media_delegate"))
                {
                    // newDelSelSurfDDR format = DDR1 | DDR 1 | DDR1 (there can be whitespace around the '|' divider
                    var geminiLcd1DdrName = newDelSelSurfDDR.Split('|').First();

                    // Model.Name format = DDR1
                    if (ControlsHelper.FastEquals(Model.Name, geminiLcd1DdrName, true))
                    {
                        // Marks Gemini display 1 as following this DDR and seeds
                        // _shortcutGemini1.Value from the surface's current LCD state. The tick
                        // only pushes Gemini 1 text when that stored value is non-null, so a null
                        // state here means nothing is sent for this display.
                        SurfacePlayaFlag |= SurfaceDisplay.GeminiMediaDisplay1;

                        var shortcut = Shortcuts.Shortcuts.GetShortcuts();
                        string glsSurfaceLcdInfo = shortcut.GetState("lcd_media_gemini") as string;
                        _shortcutGemini1.Value = glsSurfaceLcdInfo;

                        Utilities.FrameworkDebugOutput(String.Format("{0}:{1}:{2}:{3}", Model == null ? "DDR(ModelNotReady)" : Model.Name, nameof(_shortcutGemini1), _shortcutGemini1.Value, String.Empty), "DDR.Surface.Lcd");

                        StartGeminiFlexDisplayTimer();
                    }
                    else
                    {
                        // Clears only this display's bit; the shared timer stops once no display
                        // bit remains, because one timer serves all three displays.
                        SurfacePlayaFlag &= ~SurfaceDisplay.GeminiMediaDisplay1;
                        if (SurfacePlayaFlag == SurfaceDisplay.None)
                        {
                            StopGeminiFlexDisplayTimer();
                        }
                    }
                }
                else if (GeminiConnected && ControlsHelper.FastEquals(ShortcutName, "media2_delegate"))
                {
                    // newDelSelSurfDDR format = DDR1 | DDR 1 | DDR1 (there can be whitespace around the '|' divider
                    var geminiLcd2DdrName = newDelSelSurfDDR.Split('|').First();

                    // Model.Name format = DDR1
                    if (ControlsHelper.FastEquals(Model.Name, geminiLcd2DdrName, true))
                    {
                        // Same as Gemini display 1, but for display 2, seeding from the
                        // "lcd_media2_gemini" state.
                        SurfacePlayaFlag |= SurfaceDisplay.GeminiMediaDisplay2;

                        var shortcut = Shortcuts.Shortcuts.GetShortcuts();
                        string glsSurfaceLcdInfo = shortcut.GetState("lcd_media2_gemini") as string;
                        _shortcutGemini2.Value = glsSurfaceLcdInfo;

                        Utilities.FrameworkDebugOutput(String.Format("{0}:{1}:{2}:{3}", Model == null ? "DDR(ModelNotReady)" : Model.Name, nameof(_shortcutGemini2), _shortcutGemini2.Value, String.Empty), "DDR.Surface.Lcd");

                        StartGeminiFlexDisplayTimer();
                    }
                    else
                    {
                        // The timer is stopped only when the Gemini 2 bit was the last one set.
                        SurfacePlayaFlag &= ~SurfaceDisplay.GeminiMediaDisplay2;
                        if (SurfacePlayaFlag == SurfaceDisplay.None)
                        {
                            StopGeminiFlexDisplayTimer();
                        }
                    }
                }
                else if (FlexDualConnected && ControlsHelper.FastEquals(ShortcutName, "flexdual_media_delegate"))
                {
                    // Model.Name format = DDR1
                    if (ControlsHelper.FastEquals(Model.Name, newDelSelSurfDDR, true))
                    {
                        // Acting only on a real change, or while this panel's FlexDual bit is off,
                        // stops the same FlexDual selection from resetting the info block again and
                        // re-sending it.
                        if (ControlsHelper.FastNotEquals(_flexDualSelectedDDR, newDelSelSurfDDR)
                            || (SurfacePlayaFlag & SurfaceDisplay.FlexDualMediaDisplay) != SurfaceDisplay.FlexDualMediaDisplay)
                        {
                            // FlexDual, unlike Gemini, compares the whole value with Model.Name
                            // without splitting on '|'.
                            _flexDualSelectedDDR = newDelSelSurfDDR;
                            Utilities.FrameworkDebugOutput(String.Format("{0}:{1}:{2}:{3}", Model == null ? "DDR(ModelNotReady)" : Model.Name, nameof(_flexDualSelectedDDR), _flexDualSelectedDDR, String.Empty), "DDR.Surface.Lcd");

                            SurfacePlayaFlag |= SurfaceDisplay.FlexDualMediaDisplay;

                            // Resets the FlexDual info block before the timer starts refilling it.
                            ResetFlexDualMediaInfo();

                            StartGeminiFlexDisplayTimer();
                        }
                    }
                    else
                    {
                        // Removes the FlexDual bit; any Gemini bits still set keep the timer
                        // running.
                        SurfacePlayaFlag &= ~SurfaceDisplay.FlexDualMediaDisplay;
                        if (SurfacePlayaFlag == SurfaceDisplay.None)
                        {
                            StopGeminiFlexDisplayTimer();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checking IsEnabled lets repeated delegate events call this without starting the timer
        /// twice or logging duplicate starts.
        /// </summary>
        private void StartGeminiFlexDisplayTimer()
        {
            if (!_lcdTimer.IsEnabled)
            {
                _lcdTimer.Start();
                Utilities.FrameworkDebugOutput(String.Format("{0}:{1}:{2}:{3}", Model == null ? "DDR(ModelNotReady)" : Model.Name, "StartedDisplayTimer", String.Empty, String.Empty), "DDR.Surface.Lcd");
            }
        }

        /// <summary>
        /// Stops and logs only when the timer is actually running.
        /// </summary>
        private void StopGeminiFlexDisplayTimer()
        {
            if (_lcdTimer.IsEnabled)
            {
                _lcdTimer.Stop();
                Utilities.FrameworkDebugOutput(String.Format("{0}:{1}:{2}:{3}", Model == null ? "DDR(ModelNotReady)" : Model.Name, "StoppedDisplayTimer", String.Empty, String.Empty), "DDR.Surface.Lcd");
            }
        }

        private static void ProcessDDRTimeCodes(Object state)
        {

        }

        /// <summary>
        /// Runs on the static display thread. Each pass blocks inside
        /// UpdateGeminiFlexMediaDisplays, so m_IsExiting is seen only when a pass returns, for
        /// example after an exception is logged. The thread is a background thread, so being
        /// blocked here does not keep the process alive.
        /// </summary>
        private static void UpdateGeminiFlexMediaDisplayThreadProc()
        {
            while (!m_IsExiting)
            {
                ExceptionLogger.PerformActionAndLogExceptions(UpdateGeminiFlexMediaDisplays);
            }
        }
		
        /// <summary>
        /// Takes queued blocks one at a time, blocking while the queue is empty. The queued blocks
        /// are the shared instance fields, so the values read here are whatever they hold at
        /// consume time, which may be newer than when they were added. The FlexDual info block is
        /// triggered as a shortcut carrying its values; Gemini blocks are written as shortcut
        /// state.
        /// </summary>
        private static void UpdateGeminiFlexMediaDisplays()
        {
            foreach (ShortcutEventArgs shortcutBlk in _lcdDisplayBlkColl.GetConsumingEnumerable())
            {
                if (ControlsHelper.FastEquals(shortcutBlk.ShortcutName, "flexdual_media_lcd_info"))
                {
                    //Assume that we are directly sending FlexDual Lcd Info shortcut name in here.
                    surface_lcd_shortcuts.TriggerShortcut(shortcutBlk.ShortcutName, shortcutBlk);
                }
                else
                {
                    surface_lcd_shortcuts.SetState(shortcutBlk.ShortcutName, shortcutBlk.Value, String.Empty, true);
                    Trace.WriteLine(String.Format("{0}-{1}", shortcutBlk.ShortcutName, shortcutBlk.Value), "GeminiDDRDisplay--->");
                }
            }
        }

        /// <summary>
        /// Creates the display thread only on the first call. The exit handler is removed before it
        /// is added, so repeated registration leaves one subscription.
        /// </summary>
        private static void StartGeminiFlexMediaDisplayThread()
        {
            if (_threadhGeminiFlexMediaDisplay == null)
            {
                _threadhGeminiFlexMediaDisplay = new Thread(UpdateGeminiFlexMediaDisplayThreadProc);
                _threadhGeminiFlexMediaDisplay.Name = "UI.DDRGeminiFlexDisplayThread";
                _threadhGeminiFlexMediaDisplay.IsBackground = true;
                _threadhGeminiFlexMediaDisplay.Start();
                Utilities.FrameworkDebugOutput(String.Format("{0}:{1}:{2}:{3}", nameof(DDR), "StartedDisplayThread", String.Empty, String.Empty), "DDR.Surface.Lcd");
                Trace.WriteLine("UI.DDRGeminiFlexDisplayThread started");
				
                SessionHandler.GetSessionHandler().SaveForExit -= OnTCHDExit;
                SessionHandler.GetSessionHandler().SaveForExit += OnTCHDExit;
            }
        }

        /// <summary>
        /// Sends the edited speed as the "&lt;ShortcutsPrefix&gt;_playspeed" shortcut. This happens
        /// only when Model exists, the current preset is the playing preset, and the value actually
        /// changed.
        /// </summary>
        private void OnSpeedSliderFinishedEditing(object sender, TextSliderFinishedEditingEventArgs e)
        {
            if (Model == null)
                return;

            // Edits to a preset that is not the one playing are not forwarded to macros.
            if (Model.CurrentPreset == null || Model.PlayingPreset == null || Model.CurrentPreset != Model.PlayingPreset)
                return;

            if (e.ValueChanged)
            {
                var chkBox = sender as TextSlider;
                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Model.ShortcutsPrefix + "_playspeed", chkBox.Value);
            }
        }


        /// <summary>
        /// Forwards the toggle's nullable IsChecked value as
        /// "&lt;ShortcutsPrefix&gt;_single_mode_toggle", under the same playing-preset guard.
        /// </summary>
        private void OnSingleClipEnabledClick(object sender, RoutedEventArgs e)
        {
            if (Model == null)
                return;

            if (Model.CurrentPreset == null || Model.PlayingPreset == null || Model.CurrentPreset != Model.PlayingPreset)
                return;

            var chkBox = sender as OnyxToggleButton;
            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Model.ShortcutsPrefix + "_single_mode_toggle", chkBox.IsChecked);
        }

        /// <summary>
        /// Forwards the loop toggle's IsChecked value as
        /// "&lt;ShortcutsPrefix&gt;_loop_mode_toggle", only when the current preset is the playing
        /// one.
        /// </summary>
        private void OnLoopEnabledClick(object sender, RoutedEventArgs e)
        {
            if (Model == null)
                return;

            if (Model.CurrentPreset == null || Model.PlayingPreset == null || Model.CurrentPreset != Model.PlayingPreset)
                return;

            var chkBox = sender as OnyxToggleButton;
            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Model.ShortcutsPrefix + "_loop_mode_toggle", chkBox.IsChecked);
        }

        /// <summary>
        /// Same pattern for autoplay; the sender is a CheckBox rather than a toggle button.
        /// </summary>
        private void OnAutoPlayChanged(object sender, RoutedEventArgs e)
        {
            if (Model == null)
                return;

            if (Model.CurrentPreset == null || Model.PlayingPreset == null || Model.CurrentPreset != Model.PlayingPreset)
                return;

            var chkBox = sender as CheckBox;
            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Model.ShortcutsPrefix + "_autoplay_mode_toggle", chkBox.IsChecked);
        }

        /// <summary>
        /// The combo's SelectedValue must be a boxed autoplay_transition_type_enum, because the
        /// cast unboxes it directly.
        /// </summary>
        private void OnAutoPlayInTransitionTypeChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Model == null)
                return;

            if (Model.CurrentPreset == null || Model.PlayingPreset == null || Model.CurrentPreset != Model.PlayingPreset)
                return;

            var combo = sender as ComboBox;
            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Model.ShortcutsPrefix + "_set_show_on_switcher_in_transition_type", (FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.autoplay_transition_type_enum)combo.SelectedValue);
        }

        /// <summary>
        /// Same as the in-transition handler, but for the out transition shortcut.
        /// </summary>
        private void OnAutoPlayOutTransitionTypeChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Model == null)
                return;

            if (Model.CurrentPreset == null || Model.PlayingPreset == null || Model.CurrentPreset != Model.PlayingPreset)
                return;

            var combo = sender as ComboBox;
            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Model.ShortcutsPrefix + "_set_show_on_switcher_out_transition_type", (FrameWork.Data.DDR.all_ddrs.Types.ddr_type.Types.preset_type.Types.autoplay_transition_type_enum)combo.SelectedValue);
        }

        /// <summary>
        /// Compares IsChecked with true, so an indeterminate (null) state is sent as false, unlike
        /// the loop and single-clip handlers that pass the nullable value.
        /// </summary>
        private void OnMultiSelectClick(object sender, RoutedEventArgs e)
        {
            if (Model == null)
                return;

            if (Model.CurrentPreset == null || Model.PlayingPreset == null || Model.CurrentPreset != Model.PlayingPreset)
                return;

            var chkBox = sender as OnyxToggleButton;
            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Model.ShortcutsPrefix + "_multi_select_toggle", chkBox.IsChecked == true);
        }

        /// <summary>
        /// Sets the static flag the display thread checks between passes.
        /// </summary>
        private static void OnTCHDExit(object sender, EventArgs args)
        {
            m_IsExiting = true;
        }

        private void OnBrowserFilterChanged(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Recomputes the Gemini flags only for GEMINI_1 events, and only when no display bit is
        /// currently set.
        /// </summary>
        private void OnGeminiConnectionChanged(object s, Components.UI.Switcher.GeminiEventArgs e)
        {
            if (e.GeminiConnected == GeminiEventArgs.Geminis.GEMINI_1 && SurfacePlayaFlag == SurfaceDisplay.None)
                SetGeminiFlags();
        }

        /// <summary>
        /// A FlexDual request for media info resets the info block so the next tick sends it again.
        /// </summary>
        private void OnFlexDualMediaInfoRequested(object sender, ShortcutEventArgs e)
        {
            ResetFlexDualMediaInfo();
        }

        /// <summary>
        /// Builds the LCD text on each tick in reused StringBuilders that are cleared at the end.
        /// Model is dereferenced, so this relies on the timer being started only from branches
        /// where Model is non-null.
        /// </summary>
        private void OnLcdTimerTick(object timerSender, EventArgs timerArgs)
        {
            if (GeminiConnected || FlexDualConnected)
            {
                bool playingClipNull = Model.PlayingClip == null;
                // Clip name is "<DisplayIndex> <Alias>": index 3 with alias "Intro" gives "3
                // Intro", and no playing clip gives a single space.
                _sbClipName.Append($"{(playingClipNull ? String.Empty : Model.PlayingClip.DisplayIndex.ToString())}").Append(" ").Append($"{(playingClipNull ? String.Empty : Model.PlayingClip.Alias)}");
                _sbTimeCode1.Append(TheTimeCodeDisplay.OutputString);
                _sbTimeCode2.Append(TimeCodeDisplay2.OutputString);
                // The verbatim "\r\n" removes the literal backslash text before real newlines are
                // flattened, so a comment stays on one LCD line.
                _sbClipComment.Append("Comment: ").Append($"{(playingClipNull ? String.Empty : (String.IsNullOrEmpty(Model.PlayingClip.Comment) ? String.Empty : Model.PlayingClip.Comment.Replace(@"\r\n", " ").Trim().Replace(Environment.NewLine, " ").Replace('\n', ' ')))}");

                //GEMINI
                _sbLcdTimer.Append(_sbClipName.ToString().TruncateAndPadRightByteLength(14)).Append(" ").Append(_sbTimeCode1.ToString().PadRight(13)).Append(_sbTimeCode2.ToString().PadRight(12)).Append(_sbClipComment.ToString().TruncateAndPadRightByteLength(40));
                // Gemini line layout: name 14 bytes, a space, timecode 1 padded to 13, timecode 2
                // padded to 12, comment 40 bytes, so 14+1+13+12+40 = 80. PadRight never shortens,
                // so longer timecodes widen the line and Truncate(80) cuts the tail.
                if ((SurfacePlayaFlag & SurfaceDisplay.GeminiMediaDisplay1) == SurfaceDisplay.GeminiMediaDisplay1)
                {
                    // Re-queued only when the stored text is non-null and differs from the new
                    // 80-character text, so an unchanged display is not resent every tick.
                    var prevClipInfoText = _shortcutGemini1.Value as String;
                    if (prevClipInfoText != null)
                    {
                        if (prevClipInfoText != _sbLcdTimer.ToString().Truncate(80))
                        {
                            _shortcutGemini1.Value = _sbLcdTimer.ToString().Truncate(80);
                            _lcdDisplayBlkColl.Add(_shortcutGemini1);
                        }
                    }
                }
                if ((SurfacePlayaFlag & SurfaceDisplay.GeminiMediaDisplay2) == SurfaceDisplay.GeminiMediaDisplay2)
                {
                    var prevClipInfoText = _shortcutGemini2.Value as String;
                    if (prevClipInfoText != null)
                    {
                        if (prevClipInfoText != _sbLcdTimer.ToString().Truncate(80))
                        {
                            _shortcutGemini2.Value = _sbLcdTimer.ToString().Truncate(80);
                            _lcdDisplayBlkColl.Add(_shortcutGemini2);
                        }
                    }
                }

                //FlexDual
                if ((SurfacePlayaFlag & SurfaceDisplay.FlexDualMediaDisplay) == SurfaceDisplay.FlexDualMediaDisplay)
                {
                    // Each stored FlexDual value is compared with its current value until one
                    // differs, and a null stored value counts as unchanged. The countdown value is
                    // not compared, so it is sent only along with another change.
                    var prevClipId = _shortcutFlexDualMediaLcdInfo.GetValue(clip_id_and_name) as String;
                    bool flexDualInfoChanged = prevClipId != null && ControlsHelper.FastNotEquals(prevClipId, _sbClipName.ToString());
                    if (!flexDualInfoChanged)
                    {
                        var prevClipTimecode = _shortcutFlexDualMediaLcdInfo.GetValue(clip_timecode) as String;
                        flexDualInfoChanged = prevClipTimecode != null && ControlsHelper.FastNotEquals(prevClipTimecode, TheTimeCodeDisplay.OutputString);
                    }
                    if (!flexDualInfoChanged && Model.PlayingClip != null)
                    {
                        var prevClipSpeed = _shortcutFlexDualMediaLcdInfo.GetValue(clip_playback_speed) as String;
                        flexDualInfoChanged = prevClipSpeed != null && ControlsHelper.FastNotEquals(prevClipSpeed, Model.PlayingClip.Speed.ToString());
                    }
                    if (!flexDualInfoChanged && Model.PlayingClip != null)
                    {
                        var prevClipAudioLevel = _shortcutFlexDualMediaLcdInfo.GetValue(clip_audio_level) as String;
                        flexDualInfoChanged = prevClipAudioLevel != null && ControlsHelper.FastNotEquals(prevClipAudioLevel, AudioUtilities.RatioToDB(Model.PlayingClip.AudioLevel).ToString());
                    }
                    if (!flexDualInfoChanged)
                    {
                        var prevClipPreset = _shortcutFlexDualMediaLcdInfo.GetValue(clip_preset) as String;
                        flexDualInfoChanged = prevClipPreset != null && ControlsHelper.FastNotEquals(prevClipPreset, playingClipNull ? String.Empty : Model.PlayingClip.Preset.Name);
                    }
                    if (!flexDualInfoChanged)
                    {
                        var prevClipComment = _shortcutFlexDualMediaLcdInfo.GetValue(clip_comment) as String;
                        flexDualInfoChanged = prevClipComment != null && ControlsHelper.FastNotEquals(prevClipComment, _sbClipComment.ToString());
                    }

                    // On any change, all seven fields are rewritten and the same block is queued
                    // for the display thread.
                    if (flexDualInfoChanged)
                    {
                        _shortcutFlexDualMediaLcdInfo.SetValue(clip_id_and_name, _sbClipName.ToString());
                        _shortcutFlexDualMediaLcdInfo.SetValue(clip_playback_speed, (playingClipNull ? String.Empty : Model.PlayingClip.Speed.ToString()));
                        _shortcutFlexDualMediaLcdInfo.SetValue(clip_audio_level, (playingClipNull ? String.Empty : Convert.ToInt32(AudioUtilities.RatioToDB(Model.PlayingClip.AudioLevel)).ToString()));
                        _shortcutFlexDualMediaLcdInfo.SetValue(clip_preset, (playingClipNull ? String.Empty : Model.PlayingClip.Preset.Name));
                        _shortcutFlexDualMediaLcdInfo.SetValue(clip_timecode, _sbTimeCode1.ToString());
                        _shortcutFlexDualMediaLcdInfo.SetValue(clip_count_down_timer, _sbTimeCode2.ToString());
                        _shortcutFlexDualMediaLcdInfo.SetValue(clip_comment, _sbClipComment.ToString());
                        _lcdDisplayBlkColl.Add(_shortcutFlexDualMediaLcdInfo);
                    }
                }


                // Clearing the builders here is what keeps each tick's text from being appended to
                // the previous one.
                _sbLcdTimer.Length = _sbClipComment.Length = _sbTimeCode1.Length = _sbClipName.Length = _sbTimeCode2.Length = 0;
            }
        }

        /// <summary>
        /// Saves the countdown flag and delays under keys built from the lowercased control Name;
        /// for example, "DDR1" gives "ddr1_is_countdown".
        /// </summary>
        private void OnSaveDisplaySettings(object save_sender, EventArgs save_args)
        {
            SessionHandler.GetSessionHandler().SetAttribute(Name.ToLower() + "_is_countdown", TheTimeCodeDisplay.IsCountdown.ToString(), false);
            SessionHandler.GetSessionHandler().SetAttribute(Name.ToLower() + "_video_delay", Model.VideoDelay.ToString(), false);
            SessionHandler.GetSessionHandler().SetAttribute(Name.ToLower() + "_audio_delay", Model.AudioDelay.ToString(), false);
        }




#endregion Private EventHandlers
    }
}
