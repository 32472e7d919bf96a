/*
 * Links a hardware port to the ISource exposed as Output.
 */
namespace Components.UI.Services.Interfaces.Entities
{
    public interface ISourceToPortConnection
    {
        IHardwarePort HardwarePort { get; }
        ISource Output { get; }
    }
}
