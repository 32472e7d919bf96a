using System;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// A popup window that a captured application opened: its handle, and whether its position
    /// was already checked against the app desktop.
    /// </summary>
    public class ThirdPartyPopup
    {
        public ThirdPartyPopup(IntPtr hwnd)
        {
            Hwnd = hwnd;
        }

        public IntPtr Hwnd { get; }

        public bool LocationChecked { get; set; }
    }
}
