namespace Components.UI.VideoControls.Entities
{
    /// <summary>
    /// The kinds of source a tee (signal splitter) routes; the XML names them in lower or mixed
    /// case and TeeElement.Parse reads them by name.
    /// </summary>
    public enum TeeSourceType
    {
        undefined,
        None,
        NotUsed,
        Input,
        InputAudio,
        InputAudioMonitor,
        PhysicalInputs,
        SimulatedInputs,
        NetworkInput,
        CamInput,
        LSCamInput,
        ExtInput,
        Program,
        Preview,
        Previews,
        Clean,
        Key,
        Colors,
        Content,
        PvwPassthrough,
        DdrOutput,
        DdrAudio,
        DdrAudioMonitor,
        EffectsAudio,
        EffectsMonitor,
        SoundFileAudio,
        SoundFileAudioMonitor,
        Microphone,
        TcpipOutput,
        TcpipPreview
    }
}
