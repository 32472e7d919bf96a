/*
 * Parameters for the auto-update information call. The only field is the container serial, named
 * cmserial.
 */
using Framework.Licensing.Attributes;
using Framework.Licensing.TELDEVEL.MarketingAPI;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

public sealed class AutoUpdateInformationParameters : RequestParameters
{
    [Parameter("cmserial")]
    public string ContainerSerial { get; init; }
}
