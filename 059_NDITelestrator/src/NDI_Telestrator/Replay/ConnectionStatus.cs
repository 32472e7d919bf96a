namespace NDI_Telestrator.Replay
{
    /// <summary>
    /// What SharedViewboxControl.CanConnect found for a source: Offline (no address), Replay (a
    /// replay server's product metadata) or Other (anything else). MainWindow's connection timer
    /// also tests for Connected.
    /// </summary>
    public enum ConnectionStatus
    {
        Offline,
        Replay,
        Other,
        Connected
    }
}
