using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Components.UI.Config;
using Components.UI.DDR.Models;
using Components.UI.FileBrowsers.FileBrowserHelper;
using Components.UI.VideoControls;

namespace Components.UI.DDR
{
    /// <summary>
    /// The DDR's adding of files (from a list, the file browser or a transition's Add button) and
    /// the preset dock's move to the right edge.
    /// </summary>
    public partial class DDR
    {
        /// <summary>
        /// Adds the files at the index (the end when null): each path is converted for the
        /// playlist first (titles are copied into the session), then added and its info loaded.
        /// </summary>
        public void AddFiles(int? index, bool spoofShortcut, bool autoClipForTransitions, string[] files, Action loaded = null)
        {
            if (Model == null || Model.CurrentPreset == null || files == null || files.Length < 1)
                return;

            var converted = files.SelectMany(file => Model.ConvertPath(Model.CurrentPreset, file, null)).ToArray();
            AddFilesInternal(index, autoClipForTransitions, converted, false, loaded);

            if (spoofShortcut)
                SendAddClipsToMacro(files);
        }

        /// <summary>
        /// Opens the file browser on the DDR's kinds of content; the chosen files are added after
        /// the last selected clip (behind its bound transition), then callback runs.
        /// </summary>
        private static void AddFromBrowser(DDR ddr, Action callback)
        {
            if (ddr.Model == null)
                return;

            var controller = new XDFileBrowserController();
            controller.FileBrowserFinished += (sender, args) =>
            {
                string[] files = args.ListOfAssets == null ? new string[0] : args.ListOfAssets.Select(asset => asset.Filename).ToArray();
                if (files.Length < 1 || ddr.Model == null || ddr.Model.CurrentPreset == null)
                    return;

                var clips = ddr.Model.CurrentPreset.Clips;
                int? index = null;
                if (ddr.MyListBox.SelectedItems.Count > 0)
                    index = clips.IndexOf(ddr.MyListBox.SelectedItems.Cast<ClipModel>().OrderBy(item => item.DisplayIndex + (item.IsTransition ? 0.5 : 0)).Last()) + 1;
                if (index.HasValue && index.Value < clips.Count && clips[index.Value].IsBoundTransition)
                    index = index + 1;

                ddr.AddFiles(index, true, true, files, callback);
            };
            controller.OpenFileBrowser(Window.GetWindow(ddr) ?? (FrameworkElement)ddr, SelectionMode.Extended, ddr.Model.ContentTypes, ddr.Model.ContentTypes);
        }

        /// <summary>
        /// A bound transition's Add button: the chosen transition file replaces the transition.
        /// </summary>
        private void OpenTransitionFilebrowser(Onyx_TransitionPreset preset)
        {
            OpenTransitionFilebrowser(this, FindItemFromVisual(preset), Model);
        }

        /// <summary>
        /// Opens the file browser on transitions for the clip of a bound transition (DDR and
        /// DDR_HLC): the chosen file replaces the transition and the playlist is updated.
        /// </summary>
        internal static void OpenTransitionFilebrowser(FrameworkElement owner, ClipModel clip, DDRModel model)
        {
            if (clip == null || model == null)
                return;

            var controller = new XDFileBrowserController();
            controller.FileBrowserFinished += (sender, args) =>
            {
                var asset = args.ListOfAssets == null ? null : args.ListOfAssets.FirstOrDefault();
                if (asset == null)
                    return;

                clip.InfoLoaded = false;
                clip.Path = asset.Filename;
                ClipInfoLoader.Instance.Add(clip);
                model.UpdatePlaylist(clip.Preset);
            };
            controller.OpenFileBrowser(Window.GetWindow(owner) ?? owner, SelectionMode.Single, DirectoryProperties.ShortcutType.Transitions, DirectoryProperties.ShortcutType.Transitions);
        }

        /// <summary>
        /// Puts the preset dock on the right of the playlist.
        /// </summary>
        private void ShiftToRight()
        {
            Grid.SetColumn(ThePresetDockGrid, 1);
            Grid.SetColumn(PlaylistGrid, 0);
            Clip_Player.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
            Clip_Player.ColumnDefinitions[1].Width = GridLength.Auto;
            Clip_Player.Margin = new Thickness(0, 0, HasPresetDock ? 30 : 0, 0);
            Preset_Dock.SetOnRight(true);
        }
    }
}
