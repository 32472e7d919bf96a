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
        HTML
    }
}
