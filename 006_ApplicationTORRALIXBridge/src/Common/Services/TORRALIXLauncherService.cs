using Microsoft.Extensions.Logging;

namespace Application.TORRALIX.Bridge.Common.Services;

/// <summary>
/// Runs the TORRALIX launcher with the arguments given (a help page, another tool). The bridge
/// leaves it running when it quits.
/// </summary>
public sealed class TORRALIXLauncherService : ProcessHost
{
    // The launcher program that this service starts.
    private const string LauncherExecutable = "Application.TORRALIX.Launcher.exe";

    public TORRALIXLauncherService(ILogger<TORRALIXLauncherService> logger, string[] arguments)
        : base(LauncherExecutable, logger, arguments)
    {
    }
}
