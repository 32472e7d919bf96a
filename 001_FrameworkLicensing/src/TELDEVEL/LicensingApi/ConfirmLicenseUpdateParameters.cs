/*
 * Parameters for confirming a license update: an id, a context and the container serial. Each is a
 * string, so GetParameters drops it when it is empty.
 */
using Framework.Licensing.Attributes;
using Framework.Licensing.TELDEVEL.MarketingAPI;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

public sealed class ConfirmLicenseUpdateParameters : RequestParameters
{
    [Parameter("id")]
    public string Id { get; init; }

    [Parameter("context")]
    public string Context { get; init; }

    [Parameter("cmserial")]
    public string ContainerSerial { get; init; }
}
