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
        FollowSource
    }

    /// <summary>
    /// Who asks for a source list refresh; the audio mixer's lists keep the feeds that video lists
    /// hide.
    /// </summary>
    public enum RefreshReqComingFrom
    {
        NotImportant,
        AudioMixer,
        // Named by 025's replay (a refresh with no particular asker, and one for NDI recording).
        Undefined,
        Unspecified,
        eRecordNDIRequest
    }
}
