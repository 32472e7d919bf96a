using System;
using Framework.UI;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// Types keys into another program's window: the window is brought to the front and the keys
    /// are sent as Windows Forms' SendKeys writes them ("^s" is Ctrl+S, "{ENTER}" is Enter).
    /// </summary>
    public static class KeySimulator
    {
        public static void Simulate(string keys, IntPtr window)
        {
            if (string.IsNullOrEmpty(keys) || window == IntPtr.Zero)
            {
                return;
            }
            if (!NATIVE_UTIL.SetForegroundWindow(window))
            {
                return;
            }
            System.Windows.Forms.SendKeys.SendWait(keys);
        }
    }
}
