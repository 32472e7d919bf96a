/*
 * Adds an lcaction parameter to the shared license action fields. It defaults to "renew", which is
 * the renewal variant.
 */
using Framework.Licensing.Attributes;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

public sealed class RenewFileRequestParameters : LicenseActionRequestParameters
{
    [Obsolete("Don't use this!")]
    [Parameter("lcaction")]
    public string LcAction { get; init; } = "renew";
}
