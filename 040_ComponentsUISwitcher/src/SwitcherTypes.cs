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

    public class SwitcherColumn
    {
    }

    public class Transition
    {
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




    public class StackSizeLimited<T>
    {
    }

    public class UpdateBufferXmlEventArgs : EventArgs
    {
    }
}
