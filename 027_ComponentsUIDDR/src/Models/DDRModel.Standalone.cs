using System;
using System.Collections.Generic;
using System.Linq;
using Components.UI.Config;

namespace Components.UI.DDR.Models
{
    /// <summary>
    /// The transport and editing calls of the standalone DDR's shortcut handlers (DDR.ShortcutHandlers.cs), on
    /// this DDR's model: its modes are the playing preset's, its transport the same seeks and
    /// plays.
    /// </summary>
    public partial class DDRModel
    {
        public bool CanTransportBackward
        {
            get { return PlayingPreset != null && PlayingPreset.Clips.Count > 0; }
        }

        public bool CanTransportForward
        {
            get { return PlayingPreset != null && PlayingPreset.Clips.Count > 0; }
        }

        /// <summary>
        /// A frame is shown by a seek here, which does not run on: nothing is rendering between
        /// calls.
        /// </summary>
        public bool IsRendering
        {
            get { return false; }
        }

        /// <summary>
        /// The speed last given to the player (0 while paused), in percent.
        /// </summary>
        public double LastSetPlayerSpeed
        {
            get { return IsPlaying && PlayingPreset != null ? PlayingPreset.Speed : 0; }
        }

        public ClipPlayerCommand TransportCommand
        {
            get { return !IsPlaying ? ClipPlayerCommand.Stop : LastSetPlayerSpeed < 0 ? ClipPlayerCommand.Backward : ClipPlayerCommand.Forward; }
        }

        public int FrameRateNumerator
        {
            get { return SwitcherProperties.FramerateNumerator > 0 ? SwitcherProperties.FramerateNumerator : 30000; }
        }

        public int FrameRateDenominator
        {
            get { return SwitcherProperties.FramerateDenominator > 0 ? SwitcherProperties.FramerateDenominator : 1001; }
        }

        /// <summary>
        /// Set while a position reported by the player is to be passed over because a frame was
        /// asked for meanwhile.
        /// </summary>
        internal bool IgnoreNextPosition { get; private set; }

        public void IgnoreNextPositionForTimecodeOverride(bool ignore)
        {
            IgnoreNextPosition = ignore;
        }

        /// <summary>
        /// Shows the playing clip's frame TimecodeOverrideOffset.
        /// </summary>
        public void RenderFrame()
        {
            var preset = PlayingPreset;
            if (preset == null || preset.PlayingClip == null) return;
            Seek(preset, preset.TimecodeOverrideOffset * preset.PlayingClip.FrameInMs / 1000.0, true);
        }

        public ClipModel GetNextItem(ClipModel clip)
        {
            return Neighbour(clip, +1);
        }

        public ClipModel GetPreviousItem(ClipModel clip)
        {
            return Neighbour(clip, -1);
        }

        private static ClipModel Neighbour(ClipModel clip, int step)
        {
            if (clip == null || clip.Preset == null) return null;
            int index = clip.Preset.Clips.IndexOf(clip) + step;
            return index >= 0 && index < clip.Preset.Clips.Count ? clip.Preset.Clips[index] : null;
        }

        /// <summary>
        /// Whether the frame can be the selected clip's in point (before its out point) or out
        /// point (after its in point, within the file).
        /// </summary>
        public bool IsInRangeInPoint(int frame)
        {
            var clip = CurrentPreset == null ? null : CurrentPreset.SelectedClip;
            return clip != null && frame >= 0 && frame < clip.OutOffsetDuration;
        }

        public bool IsInRangeOutPoint(int frame)
        {
            var clip = CurrentPreset == null ? null : CurrentPreset.SelectedClip;
            return clip != null && frame > clip.InOffsetDuration && frame <= clip.MaxDuration;
        }

        /// <summary>
        /// Single clip, loop and auto play modes of the current preset.
        /// </summary>
        public bool SingleMode
        {
            get { return CurrentPreset != null && CurrentPreset.SingleClipEnabled; }
            set { if (CurrentPreset != null) CurrentPreset.SingleClipEnabled = value; }
        }

        public bool RepeatMode
        {
            get { return CurrentPreset != null && CurrentPreset.LoopEnabled; }
            set { if (CurrentPreset != null) CurrentPreset.LoopEnabled = value; }
        }

        public bool AutoplayMode
        {
            get { return CurrentPreset != null && CurrentPreset.AutoPlayEnabled; }
            set { if (CurrentPreset != null) CurrentPreset.AutoPlayEnabled = value; }
        }

        public int PresetIndex
        {
            get { return SelectedPresetIndex; }
        }

        public PresetModel GetPreset(int index)
        {
            return index >= 0 && index < Presets.Count ? Presets[index] : null;
        }

        /// <summary>
        /// Set while a paste runs, so a second one does not start.
        /// </summary>
        public bool IsPasteInProgress { get; set; }

        /// <summary>
        /// The DDR's level, a ratio (1 is unity gain).
        /// </summary>
        public double AudioVolume { get; set; } = 1.0;

        /// <summary>
        /// Stops playback (pauses the playing clip).
        /// </summary>
        public void Stop(bool resetPosition, bool wait)
        {
            Pause();
            if (resetPosition && PlayingPreset != null && PlayingPreset.PlayingClip != null)
                Seek(PlayingPreset, PlayingPreset.PlayingClip.ClipIn, true);
        }

        public void Play(bool pause)
        {
            if (PlayingPreset == null) return;
            Play(PlayingPreset.PlayingClip, pause);
        }

        /// <summary>
        /// Puts the current preset's selection on the playlist: the selected clip is played.
        /// </summary>
        public void AddSelectionToPlaylist()
        {
            if (CurrentPreset != null && CurrentPreset.SelectedClip != null)
                Play(CurrentPreset.SelectedClip, true);
        }

        /// <summary>
        /// Adds the clip of the timeline items to the current preset (or the preset given).
        /// </summary>
        public ClipModel[] AddClip(MediaItem v_item, AudioItemBase a_item, ulong offset)
        {
            return AddClip(SelectedPresetIndex, v_item, a_item, offset);
        }

        public ClipModel[] AddClip(int preset_idx, MediaItem v_item, AudioItemBase a_item, ulong offset)
        {
            var preset = GetPreset(preset_idx);
            var path = v_item != null ? v_item.Path : a_item != null ? a_item.Path : null;
            if (preset == null || string.IsNullOrEmpty(path)) return new ClipModel[0];
            var clip = AddFile(preset, path, null, false, false, true);
            if (clip == null) return new ClipModel[0];
            clip.VideoItem = v_item;
            clip.AudioItem = a_item;
            clip.Offset = offset;
            return new[] { clip };
        }

        /// <summary>
        /// Opens a file in the preset and plays it.
        /// </summary>
        public void OpenBin(PresetModel preset, string file)
        {
            var clip = AddFile(preset, file, null, true, false, true);
            if (clip != null) clip.PlayOnAdd = true;
        }

        /// <summary>
        /// Moves the clip to the destination's place in the preset.
        /// </summary>
        public void MoveSelectedClip(PresetModel preset, ClipModel origin, ClipModel destination)
        {
            if (preset == null) return;
            int from = preset.Clips.IndexOf(origin);
            int to = preset.Clips.IndexOf(destination);
            if (from < 0 || to < 0 || from == to) return;
            preset.Clips.Move(from, to);
            preset.SelectedClip = origin;
            UpdatePlaylist(preset);
        }

        /// <summary>
        /// Plays the clip from the position (seconds into it).
        /// </summary>
        public void LoadPositionOnTimeline(PresetModel preset, ClipModel clip, double position)
        {
            if (preset == null || clip == null) return;
            PlayingPreset = preset;
            Play(clip, true);
            Seek(preset, clip.ClipIn + position, true);
        }
    }
}
