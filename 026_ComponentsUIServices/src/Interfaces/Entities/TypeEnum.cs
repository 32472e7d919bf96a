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
        Remote
    }
}
