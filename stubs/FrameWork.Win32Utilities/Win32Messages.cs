// Replacement for FrameWork.Win32Utilities' window-message constants, written from their callers.
namespace FrameWork.Win32Utilities
{
    /// <summary>
    /// The Win32 mouse messages and key-state flags that the windows' message hooks look at.
    /// </summary>
    public static class Win32Messages
    {
        public const int WM_MOUSEMOVE = 0x0200;
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_LBUTTONUP = 0x0202;
        public const int WM_LBUTTONDBLCLK = 0x0203;
        public const int WM_RBUTTONDOWN = 0x0204;
        public const int WM_RBUTTONUP = 0x0205;
        public const int WM_RBUTTONDBLCLK = 0x0206;

        public const int MK_CONTROL = 0x0008;
    }

}
