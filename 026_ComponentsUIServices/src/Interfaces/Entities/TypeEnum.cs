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
        Silence
    }
}
