namespace XD300_Launcher
{
    /// <summary>
    /// Where an export task stands: queued, being rendered, finished or failed; ReadyToConvert is
    /// an export whose source was copied out and is now to be transcoded.
    /// </summary>
    public enum RenderStatus
    {
        Waiting,
        ReadyToConvert,
        Exporting,
        Complete,
        Error,
    }
}
