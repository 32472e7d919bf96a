using System;
using System.Diagnostics;
using Application.TORRALIX.Common;
using Microsoft.Extensions.Logging;

namespace Application.TORRALIX.Bridge.Common.Services;

/// <summary>
/// The discovery server that the bridge processes start for their connections. It is not a
/// process of the bridge's own, so quitting ends it by name.
/// </summary>
public sealed class DiscoveryService : ISingletonService
{
    // The discovery server program, whose processes Kill ends by name.
    public const string DiscoveryServerProcessName = "Application.Network.DiscoveryServer.x64";

    private readonly ILogger<DiscoveryService> m_logger;

    public DiscoveryService(ILogger<DiscoveryService> logger)
    {
        m_logger = logger;
    }

    /// <summary>
    /// Ends every running discovery server; one that cannot be ended is logged and left.
    /// </summary>
    public void Kill()
    {
        foreach (var process in Process.GetProcessesByName(DiscoveryServerProcessName))
        {
            try
            {
                process.Kill(true);
            }
            catch (Exception ex)
            {
                m_logger.LogWarning(ex, "The discovery server could not be ended.");
            }
            finally
            {
                process.Dispose();
            }
        }
    }
}
