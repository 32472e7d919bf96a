// The service through which a host (040's CompactDSK) shares its preset-grid file browser; it passes on the browser's results.
using System;
using System.Windows;
using System.Windows.Controls;
using Components.UI.Config;
using Components.UI.FileBrowsers.FileBrowserHelper;

namespace Components.UI.FileBrowsers
{
    /// <summary>Registered by the host with the ServiceResolver.</summary>
    public class FileBrowserManagerService
    {
        public FileBrowserManagerService(XDFileBrowserController presetGridController)
        {
            FileBrowserPresetGrid = new FileBrowserPresetGrid(presetGridController);
        }

        public FileBrowserPresetGrid FileBrowserPresetGrid { get; private set; }
    }

    /// <summary>The preset-grid browser: each finished browse is raised as FileBrowserChanged.</summary>
    public class FileBrowserPresetGrid
    {
        private readonly XDFileBrowserController m_controller;

        public FileBrowserPresetGrid(XDFileBrowserController controller)
        {
            m_controller = controller;
            if (controller != null)
                controller.FileBrowserFinished += (sender, e) => FileBrowserChanged?.Invoke(this, e);
        }

        /// <summary>What the next browse is for: the action that takes the chosen file (e.g.
        /// "FileMuxer") and the item it is chosen for (a keyer's transition preset).</summary>
        public string FileModifierAction { get; private set; }

        public object FileModifierSubject { get; private set; }

        public void SetFileModifierAction(string action, object subject)
        {
            FileModifierAction = action;
            FileModifierSubject = subject;
        }

        /// <summary>
        /// Opens the preset grid's browser, for the browse set by SetFileModifierAction, on the
        /// transition effects over the main window; the choice comes back as FileBrowserChanged.
        /// Without a window (or a controller) nothing opens.
        /// </summary>
        public void AddToHistory()
        {
            FrameworkElement owner = Application.Current?.MainWindow;
            if (owner == null || m_controller == null)
                return;
            m_controller.OpenFileBrowser(owner, SelectionMode.Single, DirectoryProperties.ShortcutType.Transitions, DirectoryProperties.ShortcutType.Transitions);
        }

        public event EventHandler<XDFileBrowserController.FileBrowserChangedEventArgs> FileBrowserChanged;
    }
}
