// Replacement for the InputSimulator package's key codes (WindowsInput.Native), written from its callers: the package is not served here.
namespace WindowsInput.Native
{
    /// <summary>
    /// Windows' virtual-key codes of the keys that the callers press.
    /// </summary>
    public enum VirtualKeyCode : ushort
    {
        LSHIFT = 0xA0,
        RCONTROL = 0xA3
    }
}
