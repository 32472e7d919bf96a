using System;

namespace Components.UI.Services.Interfaces.Constants
{
    /// <summary>
    /// Flags; Fill requires a source to have every requested bit.
    /// </summary>
    [Flags]
    public enum SourceUsage
    {
        None = 0x00,
        Input = 0x01,
        Output = 0x02,
        HWConnection = 0x04,
        SWConnection = 0x08,
        SecondPartShift = 0x10,

        /// <summary>
        /// Media flags sit in a higher range than the connection flags so both kinds can be
        /// combined.
        /// </summary>
        Video = 0x0010000,
        Audio = 0x0020000
    }
}
