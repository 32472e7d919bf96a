/*
 * Request class bound to doConfirmLicenseUpdate2. It carries the confirmation result next to the
 * inherited status fields of the reply.
 */
using Framework.Licensing.Attributes;
using Framework.Licensing.TELDEVEL.MarketingAPI;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

[Function("doConfirmLicenseUpdate2")]
public sealed class ConfirmLicenseUpdateRequest : RequestObject<ConfirmLicenseUpdateRequest, ConfirmLicenseUpdateParameters>
{
    [Parameter("result")]
    public ConfirmationResult Result { get; init; }
}
