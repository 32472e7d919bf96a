using System;

namespace Components.UI.LiveStory
{
    /// <summary>
    /// What a script run or paragraph is, from its Word style and comments (SimpleWordDoc):
    /// flags, since a heading run can also carry commands.
    /// </summary>
    [Flags]
    public enum StateType
    {
        None = 0,
        Command = 1,
        CueName = 2,
        Info = 4,
        ShowTitle = 8,
        ShowDescription = 16,
        ShowSegment = 32,
    }
}
