/*
 * Internal contract for objects able to return the switcher's native window handle.
 */
using System;

namespace Framework.UI.Video.Switcher.DisplaySettings
{
    internal interface IHasSwitcherHwnd
    {
        IntPtr GetSwitcherHandle();
    }
}
