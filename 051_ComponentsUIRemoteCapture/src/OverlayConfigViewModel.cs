using Components.UI.Ext;

namespace Components.UI.RemoteCapture
{
    /// <summary>
    /// What the overlay (DSK) configuration panel of one input shows: the controller of the source
    /// that is keyed over the input. The panel binds its source menu to it and takes the input's
    /// matte, crop and player from the controller's switcher input.
    /// </summary>
    public class OverlayConfigViewModel
    {
        public OverlayConfigViewModel(ExternalInputSourceController overlayVideoSourceController)
        {
            OverlayVideoSourceController = overlayVideoSourceController;
        }

        public ExternalInputSourceController OverlayVideoSourceController { get; private set; }
    }
}
