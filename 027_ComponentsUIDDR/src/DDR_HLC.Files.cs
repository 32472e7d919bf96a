using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Components.UI.Config;
using Components.UI.FileBrowsers.FileBrowserHelper;
using Components.UI.VideoControls;

namespace Components.UI.DDR
{
    /// <summary>
    /// The HLC DDR's adding of files through the file browser.
    /// </summary>
    public partial class DDR_HLC
    {
        private void AddClicked(object sender, RoutedEventArgs e)
        {
            if (Model == null)
                return;

            var controller = new XDFileBrowserController();
            controller.FileBrowserFinished += OnFolderSelected;
            controller.OpenFileBrowser(Window.GetWindow(this) ?? (FrameworkElement)this, SelectionMode.Extended, Model.ContentTypes, Model.ContentTypes);
        }

        /// <summary>
        /// A bound transition's Add button: the chosen transition file replaces the transition.
        /// </summary>
        private void OpenTransitionFilebrowser(Onyx_TransitionPreset preset)
        {
            var clip = FindItemFromVisual(preset);
            if (clip == null || Model == null)
                return;

            var controller = new XDFileBrowserController();
            controller.FileBrowserFinished += (s, args) =>
            {
                var asset = args.ListOfAssets == null ? null : args.ListOfAssets.FirstOrDefault();
                if (asset == null)
                    return;

                clip.InfoLoaded = false;
                clip.Path = asset.Filename;
                ClipInfoLoader.Instance.Add(clip);
                Model.UpdatePlaylist(clip.Preset);
            };
            controller.OpenFileBrowser(Window.GetWindow(this) ?? (FrameworkElement)this, SelectionMode.Single, DirectoryProperties.ShortcutType.Transitions, DirectoryProperties.ShortcutType.Transitions);
        }
    }
}
