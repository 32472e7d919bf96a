using Application.TORRALIX.Bridge.Common.Data;
using ReactiveUI.Fody.Helpers;

namespace Application.TORRALIX.Bridge.Common.Models;

/// <summary>
/// The saved settings of the host mode, which others join.
/// </summary>
public sealed class HostModel : ConnectionModel, IHostData
{
    [Reactive] public bool VerifyIPSettings { get; set; }
}
