using System;
using System.Linq;
using Application.TORRALIX.Common;

namespace Application.TORRALIX.Bridge.Common.Services;

/// <summary>
/// The options of the command line: --host, --join or --local pick the mode, --autorun starts it
/// (with the window minimised) and --nogui hides the window.
/// </summary>
public sealed class LaunchArgumentsService : ISingletonService
{
    public LaunchArgumentsService(string[] arguments)
    {
        bool Has(string name) => arguments.Any(x => string.Equals(x, "--" + name, StringComparison.OrdinalIgnoreCase));

        HostFlag = Has("host");
        JoinFlag = Has("join");
        LocalFlag = Has("local");
        AutorunFlag = Has("autorun");
        NoGuiFlag = Has("nogui");
    }

    public bool HostFlag { get; }
    public bool JoinFlag { get; }
    public bool LocalFlag { get; }
    public bool AutorunFlag { get; }
    public bool NoGuiFlag { get; }
}
