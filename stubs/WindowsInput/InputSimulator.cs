// Replacement for the InputSimulator package's simulator (WindowsInput), written from its callers: the package is not served here.
namespace WindowsInput
{
    /// <summary>
    /// Sends keyboard input to Windows as if the user typed it.
    /// </summary>
    public class InputSimulator
    {
        public IKeyboardSimulator Keyboard { get; } = new KeyboardSimulator();
    }
}
