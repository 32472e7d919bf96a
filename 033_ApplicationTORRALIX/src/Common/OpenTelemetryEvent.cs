/*
 * Telemetry event kinds, each tagged with a display-name string; the data opt-in and opt-out
 * events also carry BypassDataCollectionCheck.
 */
using Application.TORRALIX.Common.Attributes;

namespace Application.TORRALIX.Common;

public enum OpenTelemetryEvent
{
    [DisplayName("startup")]
    Startup,

    [BypassDataCollectionCheck, DisplayName("data_opt_in")]
    DataOptIn,

    [BypassDataCollectionCheck, DisplayName("data_opt_out")]
    DataOptOut,
}
