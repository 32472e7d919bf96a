namespace Application.TORRALIX.Bridge.Common.Models;

/// <summary>
/// The saved settings of the host mode, which others join.
/// </summary>
public sealed class HostModel : ConnectionModel
{
}
