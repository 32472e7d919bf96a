// Stand-in for Framework.UI's low-level keyboard hook: the Win32 keyboard hook is not here, so no key event arrives.
using System;

namespace Framework.UI
{
    /// <summary>
    /// Raises the keys pressed and released anywhere while the program runs.
    /// </summary>
    public class KeyboardHook : IDisposable
    {
        public event EventHandler<KeyboardHookEventArgs> KeyDown;

        public event EventHandler<KeyboardHookEventArgs> KeyUp;

        public void Dispose()
        {
        }
    }
}
