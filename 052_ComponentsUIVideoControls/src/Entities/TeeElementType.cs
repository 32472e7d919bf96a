namespace Components.UI.VideoControls.Entities
{
    /// <summary>
    /// The kinds of routing entry in a tee's mapping XML.
    /// </summary>
    public enum TeeElementType
    {
        Output,
        InputAudio,
        Passthrough,
        PassthroughOutput,
        AudioPassthrough,
        AudioTeeHardware
    }
}
