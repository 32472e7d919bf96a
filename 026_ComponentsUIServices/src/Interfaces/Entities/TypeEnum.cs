namespace Components.UI.Services.Interfaces.Entities
{
    /// <summary>
    /// Disconnect and Silence are source types alongside Network and Hardware; Remote is a source
    /// reached by its URL (040's columns take its address).
    /// </summary>
    public enum TypeEnum
    {
        None,
        Network,
        Hardware,
        Disconnect,
        Silence,
        Remote,
        // Kinds of source that 031's source models and input controllers name.
        NdiSource,
        SERVER,
        PLATFORM,
        Internal,
        Black,
        Media,
        HTML,
        // Kinds of NDI source that 051's and 055's windows single out: NDI is 031's NdiSource;
        // the source reached by its URL, whose snapshot is taken from it, is BlueFin to 051 and
        // URLBURL to 055.
        NDI = NdiSource,
        Audio,
        BlueFin,
        URLBURL = BlueFin,
        // 011's name for an NDI source of another machine (the finder's), as against Internal.
        EXTERNAL = NdiSource
    }
}
