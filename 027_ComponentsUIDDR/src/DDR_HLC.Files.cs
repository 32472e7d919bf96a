using System.Windows;
using System.Windows.Controls;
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
            DDR.OpenTransitionFilebrowser(this, FindItemFromVisual(preset), Model);
        }
    }
}
