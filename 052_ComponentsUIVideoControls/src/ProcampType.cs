namespace Components.UI.VideoControls
{
    /// <summary>
    /// Where a procamp (or tracker) applies: the names of the "type" values in its XML.
    /// </summary>
    public enum ProcampType
    {
        Input,
        VirtualInput,
        FrameBuffer,
        Main,
        Output,
        Preview,
        Vga
    }
}
