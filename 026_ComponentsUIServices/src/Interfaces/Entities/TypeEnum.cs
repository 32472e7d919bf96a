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
        // Kinds of NDI source that 051's and 055's windows single out; the source reached by its
        // URL, whose snapshot is taken from it, is BlueFin to 051 and URLBURL to 055.
        NDI,
        Audio,
        BlueFin,
        URLBURL = BlueFin,
        Remote
    }
}
