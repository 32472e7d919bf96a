/*
 * Lists the selectable clock sources, each with a Description attribute that gives its display
 * text; the system clock is kept apart from the eight embedded inputs.
 */
using System.ComponentModel;

namespace Modules2.Replay.WPF;

public enum ClockSourceType
{
    /// <summary>
    /// Set to -1 so the embedded inputs number from zero, with Input 1 as 0.
    /// </summary>
    [Description("System clock")]
    eSystemclock = -1,
    [Description("Input 1 Embedded")]
    eInputEmbedded_1,
    [Description("Input 2 Embedded")]
    eInputEmbedded_2,
    [Description("Input 3 Embedded")]
    eInputEmbedded_3,
    [Description("Input 4 Embedded")]
    eInputEmbedded_4,
    [Description("Input 5 Embedded")]
    eInputEmbedded_5,
    [Description("Input 6 Embedded")]
    eInputEmbedded_6,
    [Description("Input 7 Embedded")]
    eInputEmbedded_7,
    [Description("Input 8 Embedded")]
    eInputEmbedded_8
}
