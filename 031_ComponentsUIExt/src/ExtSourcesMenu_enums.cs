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
        None
    }

    /// <summary>
    /// Extra actions the sources menu can offer besides selecting a source.
    /// </summary>
    public enum ComboAction
    {
        AddMedia,
        AddIpCamera,
        ConfigureRemoteSources,
        AddFlowics
    }
}
