namespace XD300_Launcher
{
    /// <summary>Where an import task stands: queued, being copied or transcoded, finished or failed.</summary>
    public enum ImportStatus
    {
        Waiting,
        Importing,
        Complete,
        Error,
    }
}
