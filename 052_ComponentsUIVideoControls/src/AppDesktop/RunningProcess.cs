using System;
using System.Diagnostics;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// A running application process and the window of it that the app desktop captures
    /// (IntPtr.Zero until one is found).
    /// </summary>
    public class RunningProcess
    {
        public RunningProcess(Process process, IntPtr targetWindow)
        {
            Process = process;
            TargetWindow = targetWindow;
        }

        public Process Process { get; }

        public IntPtr TargetWindow { get; }
    }
}
