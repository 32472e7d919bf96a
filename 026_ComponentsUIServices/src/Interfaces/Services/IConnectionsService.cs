using Components.UI.Services.Interfaces.Entities;

#nullable enable
namespace Components.UI.Services.Interfaces.Services
{
    /// <summary>
    /// Service to expose current topology of switcher, and eventually
    /// the validated configuration supported by the controller.
    /// Service name: "ConnectionsService"
    /// </summary>
    public interface IConnectionsService
    {
        /// <summary>All sources in config</summary>
        ISource[] Sources { get; }
        /// <summary>List of source categories</summary>
        ISourceCategory[] SourceCategories { get; }
        /// <summary>List of hardware ports</summary>
        IHardwarePort[] HardwarePorts { get; }
        /// <summary>List of source to port connections</summary>
        ISourceToPortConnection Connections { get; }
    }
}
#nullable disable
