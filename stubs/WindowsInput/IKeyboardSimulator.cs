// Replacement for the InputSimulator package's keyboard (WindowsInput), written from its callers: the package is not served here.
using WindowsInput.Native;

namespace WindowsInput
{
    public interface IKeyboardSimulator
    {
        IKeyboardSimulator KeyDown(VirtualKeyCode keyCode);
        IKeyboardSimulator KeyUp(VirtualKeyCode keyCode);
    }
}
