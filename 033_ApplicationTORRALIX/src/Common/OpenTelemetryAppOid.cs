/*
 * Unsigned identifiers for application components; the values skip 1, 9 and 10, so each is set
 * explicitly rather than by position.
 */
using OpenTelemetry.Logs;

namespace Application.TORRALIX.Common;

public enum OpenTelemetryAppOid : uint
{
    Launcher = 0,
    BridgeDesktop = 2,
    BridgeService = 3,
    Router = 4,
    AccessManager = 5,
    DiscoveryServer = 6,
    TestPatterns = 7,
    Remote = 8,
    VirtualInput = 11
}
