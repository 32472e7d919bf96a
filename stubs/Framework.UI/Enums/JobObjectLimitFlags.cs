// Replacement for Framework.UI's job object limit flags (JobObjectLimitFlags), written from its callers.
using System;

namespace Framework.UI.Enums
{
    /// <summary>
    /// The limit flags of a Windows job object, with kernel32's values.
    /// </summary>
    [Flags]
    public enum JobObjectLimitFlags : uint
    {
        Die_On_Unhandled_Exception = 0x400,
        Breakaway_Ok = 0x800,
    }
}
