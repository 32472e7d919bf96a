// Written from its callers (040's CompactDSK): the service through which a host shares its preset-grid file browser; it passes on the browser's results.
using System;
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
        public FileBrowserPresetGrid(XDFileBrowserController controller)
        {
            if (controller != null)
                controller.FileBrowserFinished += (sender, e) => FileBrowserChanged?.Invoke(this, e);
        }

        public event EventHandler<XDFileBrowserController.FileBrowserChangedEventArgs> FileBrowserChanged;
    }
}
