namespace Components.UI.Ext
{
    /// <summary>
    /// Kinds of source format that the sources menu can list.
    /// </summary>
    public enum ComboFormatType
    {
        ExtFormatType,
        HWFormatType,
        NDIType,
        MediaType,
        None,
        // Named by the hosts' source menus (022, 043, 049, 051, 055).
        TestPattern,
        MediaFile,
        Audio,
        Video,
        HardwareInput,
        DdrInput,
        NDIOnly
    }

    /// <summary>
    /// Extra actions the sources menu can offer besides selecting a source.
    /// </summary>
    public enum ComboAction
    {
        AddMedia,
        AddIpCamera,
        ConfigureRemoteSources,
        AddFlowics,
        // Named by the hosts' source menus (022, 043, 049, 051, 055).
        Browse,
        BrowseMedia,
        SelectionChange,
        PLAYBACK,
        MEDIA
    }
}
