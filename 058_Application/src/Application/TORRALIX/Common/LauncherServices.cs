using Application.TORRALIX.Common.ValueConverters;
using System;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using Application.TORRALIX.Common;
using Application.TORRALIX.Common.Attributes;

namespace Application.TORRALIX.Common
{
    /// <summary>
    /// open telemetry events for application observation
    /// </summary>
    public enum OpenTelemetryEvent
    {
        /// <summary>
        /// application startup info
        /// </summary>
        [DisplayName("startup")]
        Startup,
        /// <summary>
        /// data opt-in action
        /// </summary>
        [DisplayName("data_opt_in"), BypassDataCollectionCheck]
        DataOptIn,

        /// <summary>
        /// data opt_out action
        /// </summary>
        [DisplayName("data_opt_out"), BypassDataCollectionCheck]
        DataOptOut,
    }

    /// <summary>
    /// open telemetry application type oids
    /// </summary>
    public enum OpenTelemetryAppOid : UInt32
    {
        /// <summary>
        /// The numbers are explicit and not contiguous (1, 9 and 10 are unused), so existing
        /// members must keep their values.
        /// </summary>
        Launcher = 0,
        BridgeDesktop = 2,
        BridgeService = 3,
        Router = 4,
        AccessManager = 5,
        DiscoveryServer = 6,
        TestPatterns = 7,
        Remote = 8,
        VirtualInput = 11,
    }

    
}
