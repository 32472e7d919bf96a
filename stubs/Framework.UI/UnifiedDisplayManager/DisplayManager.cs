// Stand-in for Framework.UI's unified display manager: the Windows display layer is not here.
using System;

namespace Framework.UI.UnifiedDisplayManager
{
    public static partial class DisplayManager
    {
        /// <summary>
        /// True on Windows 10 Creators Update (build 15063) or later, where per-monitor v2 DPI
        /// awareness exists.
        /// </summary>
        public static bool IsCreatorsUpdateOrLater()
        {
            return OperatingSystem.IsWindowsVersionAtLeast(10, 0, 15063);
        }
    }
}
