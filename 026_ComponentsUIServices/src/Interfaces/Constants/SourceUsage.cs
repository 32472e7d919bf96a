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
        Audio = 0x0020000,

        /// <summary>
        /// What 022 lets a source be used for: a media player's output, a media player that takes
        /// imported media, a multiviewer box, a key source, a button of the panel.
        /// </summary>
        Media = 0x0040000,
        ingest = 0x0080000,
        Muliviewer = 0x0100000,
        Keyable = 0x0200000,
        ButtonPanel = 0x0400000
    }
}
