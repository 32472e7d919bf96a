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
        VoIPapp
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
        // Another caller (043's main window when it loads).
        Other = NotImportant
    }
}
