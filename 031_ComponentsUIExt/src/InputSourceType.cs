namespace Components.UI.Ext
{
    /// <summary>
    /// Kind of source a source model stands for and an input controller has selected.
    /// </summary>
    public enum InputSourceType
    {
        None,
        ExtSource,
        NDISource,
        MediaSource,
        HtmlSource,
        FollowSource,
        // The names 051's windows give them; a test pattern is a source of its own.
        NDI = NDISource,
        MediaFile = MediaSource,
        Media = MediaSource,
        HTML = HtmlSource,
        Follow = FollowSource,
        TestPattern,
        // A teleconferencing (VoIP) app's sound, an external input that the mixer treats as a caller.
        VoIPapp,
        // 049's names for the local SDI inputs (its Org2160p30p: the SDI source that a connector
        // falls back to from 12G), and its 12G sources, which no hardware list here reports.
        SDI = ExtSource,
        Org2160p30p = ExtSource,
        Org12G,
        // 058's names for the same kinds: a local input (ExtInput), the SDI source a connector
        // falls back to (QuadLink), and the sources whose recording is locked on the 12G card.
        ExtInput = ExtSource,
        QuadLink = ExtSource,
        Quadlink = Org12G,
        NdiHx3 = Org12G,
        // A media player (DDR) as an input, and 022's names of no source, a hardware input and an
        // external NDI source.
        Ddr,
        Off = None,
        Hardware = ExtSource,
        ExternalNDI = NDISource
    }

    /// <summary>
    /// Who asks for a source list refresh; the audio mixer's lists keep the feeds that video lists
    /// hide.
    /// </summary>
    public enum RefreshReqComingFrom
    {
        NotImportant,
        AudioMixer,
        // The overlay panel's (palette's) source menu, a video list like any other.
        PALETTE = NotImportant,
        // The mixer's settings panel, when it opens or its source list drops down.
        UI,
        // Named by 025's replay (a refresh with no particular asker, and one for NDI recording).
        Undefined,
        Unspecified,
        eRecordNDIRequest,
        // Other callers (043's and 049's main windows when they load).
        Other = NotImportant,
        Main = NotImportant,
        AppLoaded = NotImportant,
        // 022's requests (the host's own and its session's), video lists like any other.
        IxteZo = NotImportant,
        Internal = NotImportant
    }
}
