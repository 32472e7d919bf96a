namespace Components.UI.Services.Interfaces.Entities
{
    /// <summary>
    /// Disconnect and Silence are source types alongside Network and Hardware.
    /// </summary>
    public enum TypeEnum
    {
        None,
        Network,
        Hardware,
        Disconnect,
        Silence,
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
