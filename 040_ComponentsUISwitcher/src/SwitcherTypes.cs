// Written from its callers.
using System;

namespace Components.UI.Switcher
{

    public class ColumnEventArgs : EventArgs
    {
    }

    public class StringChangedEventArgs : EventArgs
    {
    }

    /// <summary>Columns the keyers take as their default source; the names are the columns' names.</summary>
    public enum SwitcherColumn
    {
        DDR,
        DDR2,
        Stills,
        Titles,
        BFR1,
    }


    /// <summary>The look-ahead preview carried by LookAheadPreviewEventArgs.</summary>
    public enum LAP
    {
    }

    /// <summary>The host's source data (022 binds it as TCHDLive.XDSourceData); Switcher keeps it for the panes.</summary>
    public class SourceData
    {
    }


    public class StaticFrameBuffer
    {
    }




    /// <summary>The undo and redo stacks: the fixed-size stack of the switcher (newest first; pushing past the limit drops the oldest).</summary>
    public class StackSizeLimited<T> : Switcher.FixedSizeStack<T>
    {
        public StackSizeLimited(int maxSize) : base(maxSize)
        {
        }
    }

    public class UpdateBufferXmlEventArgs : EventArgs
    {
    }
}
