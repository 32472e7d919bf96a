/*
 * Structs for Win32 low-level mouse hook data; sequential layout keeps the field order matching
 * the unmanaged MSLLHOOKSTRUCT and POINT.
 */
using System;
using System.Runtime.InteropServices;

namespace Modules2.Replay.WPF
{
    [StructLayout(LayoutKind.Sequential)]
    public struct MSLLHOOKSTRUCT
    {
        public POINT pt;
        public uint mouseData;
        public uint flags;
        public uint time;
        public IntPtr dwExtraInfo;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;
    }
}
