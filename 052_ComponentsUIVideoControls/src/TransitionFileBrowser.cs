using System;
using System.Windows;
using System.Windows.Controls;
using Components.UI.Config;
using Components.UI.FileBrowsers.FileBrowserHelper;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Opens the product's file browser on the transition effects (or the virtual sets) for the
    /// transition pickers' "Browse ..." entries; the browser reports the chosen file to finished.
    /// </summary>
    internal static class TransitionFileBrowser
    {
        public static void Open(FrameworkElement owner, bool virtualSets, EventHandler<XDFileBrowserController.FileBrowserChangedEventArgs> finished)
        {
            // The folders the pickers' default effects come from (Onyx_TransitionCombo.GetDefaultTransitions).
            DirectoryProperties.ShortcutType type = virtualSets ? DirectoryProperties.ShortcutType.Virtual_sets : DirectoryProperties.ShortcutType.Transitions;
            var controller = new XDFileBrowserController();
            controller.FileBrowserFinished += finished;
            controller.OpenFileBrowser(Window.GetWindow(owner) ?? owner, SelectionMode.Single, type, type);
        }
    }
}
