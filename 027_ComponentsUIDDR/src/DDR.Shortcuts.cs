using System;
using System.Linq;
using Components.UI.VideoControls;
using System.Threading.Tasks;
using Components.UI.DDR.Models;
using Components.UI.Shortcuts;
using Framework.UI;

namespace Components.UI.DDR
{
    /// <summary>
    /// How the DDR's shortcut handlers run, and the handlers that macros reach through its
    /// command registration.
    /// </summary>
    public partial class DDR
    {
        /// <summary>
        /// Macro handlers for queueing the current preset, or all presets, in single-clip mode.
        /// </summary>
        internal EventHandler<object> EnqueueCurrentPresetInSingleModel { get; set; }

        internal EventHandler<object> EnqueueAllPresetsInSingleModel { get; set; }

        /// <summary>
        /// Macro queries: the playing clip, and whether a clip or preset may be shown now.
        /// </summary>
        internal Func<ClipModel> GetPlayingClip { get; set; }

        internal Func<object, bool> CanShowClip { get; set; }

        internal Func<object, bool> CanShowPreset { get; set; }

        /// <summary>
        /// Runs a shortcut's action on the UI thread once the DDR has its model.
        /// </summary>
        private void ShortcutHelper(object sender, ShortcutEventArgs e, Action action)
        {
            if (Model == null || action == null)
                return;

            NetUtilities.InvokeIfNecessary(action);
        }

        /// <summary>
        /// As ShortcutHelper, for a shortcut that carries the named value: without it nothing runs.
        /// </summary>
        private void ShortcutHelper(ShortcutEventArgs e, string valueName, Action action)
        {
            if (e == null || !e.HasValue(valueName))
                return;

            ShortcutHelper(null, e, action);
        }

        /// <summary>
        /// As ShortcutHelper, for an action that runs on; timeoutms is how long the shortcut's
        /// caller may wait for it (0: the bus's own limit).
        /// </summary>
        private async Task ShortcutHelperAsync(object sender, ShortcutEventArgs e, Func<Task> action, int timeoutms = 0)
        {
            if (Model == null || action == null)
                return;

            await NetUtilities.InvokeIfNecessary(action);
        }
    

        /// <summary>
        /// Puts the selected clips on the publish (export) list, in and out points with them.
        /// </summary>
        private void ShareToNetworkClipClick(object sender, ShortcutEventArgs e)
        {
            if (Model == null || Model.CurrentPreset == null)
                return;

            foreach (var clip in MyListBox.SelectedItems.OfType<ClipModel>())
            {
                var share = new ShortcutEventArgs();
                share.SetValue("filename", clip.Path);
                share.SetValue("inpoint", clip.ClipIn);
                // An out point of 0 (to the end) is published as -1.
                share.SetValue("outpoint", clip.ClipOut == 0 ? -1 : clip.ClipOut);
                share.SetValue("title", clip.Alias);
                share.SetValue("comment", clip.Comment);
                share.SetValue("asstill", clip.IsStill);
                Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("share_add", share, false);
            }
        }

        /// <summary>
        /// Loads the clip into the frame buffer (numbered from 1).
        /// </summary>
        private void ShareOverlayButtonClick(int bufferNumber, ClipSerialination clip)
        {
            if (clip == null || string.IsNullOrEmpty(clip.Path))
                return;

            var args = new ShortcutEventArgs { ShortcutName = "framebuffer_add" };
            args.SetValue("index", bufferNumber - 1);
            args.SetValue("filename", clip.Path);
            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
        }

        /// <summary>
        /// A level in dB as the ratio that the DDR's volume is kept in.
        /// </summary>
        private static double dbToVolume(double db)
        {
            return AudioUtilities.DBToRatio(db);
        }

        /// <summary>
        /// The DDR's level goes to the playing clip (0 when muted), which is sent again.
        /// </summary>
        private void UpdateAudioVolume(ShortcutEventArgs e, bool mute)
        {
            if (Model == null || Model.PlayingClip == null)
                return;

            Model.PlayingClip.AudioLevel = mute ? 0 : Model.AudioVolume;
            Model.UpdatePlaylist(Model.PlayingPreset);
        }

        /// <summary>
        /// Puts a fade after each selected clip (value true) or takes the clip's bound transition
        /// away (false).
        /// </summary>
        private void SetFadeTransition(bool value)
        {
            if (Model == null || Model.CurrentPreset == null)
                return;

            var preset = Model.CurrentPreset;
            foreach (var clip in MyListBox.SelectedItems.OfType<ClipModel>().Where(x => !x.IsTransition).ToArray())
            {
                int next = preset.Clips.IndexOf(clip) + 1;
                bool hasTransition = next < preset.Clips.Count && preset.Clips[next].IsBoundTransition;
                if (value && !hasTransition)
                    Model.AddFile(preset, "fade", next, false);
                else if (!value && hasTransition)
                    preset.RemoveClip(next);
            }
            preset.UpdateDisplayIndices(true);
            Model.UpdatePlaylist(preset);
        }

        /// <summary>
        /// Adds the file at the end of the current preset and loads its info; with playOnAdd it
        /// plays once loaded.
        /// </summary>
        public ClipModel AddFile(string path, bool playOnAdd = false)
        {
            var clip = AddFile(path, null, true, false, true);
            if (clip != null)
                clip.PlayOnAdd = playOnAdd;
            return clip;
        }
    }
}
