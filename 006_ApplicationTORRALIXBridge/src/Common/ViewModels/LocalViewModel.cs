using System.Collections.Generic;
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Common;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Application.TORRALIX.Bridge.Common.ViewModels;

/// <summary>
/// The local mode: transcodes the sources of its groups and sends them to its send groups. It
/// has no start condition.
/// </summary>
public sealed class LocalViewModel : BridgeViewModel
{
    public LocalViewModel(BridgeSettings settings, ILogger<LocalViewModel> logger)
        : base(settings.LocalModel, logger)
    {
    }

    protected override IEnumerable<string> ModeArguments()
    {
        return ["-local", "-send_groups", SendGroupNames ?? string.Empty];
    }
}
