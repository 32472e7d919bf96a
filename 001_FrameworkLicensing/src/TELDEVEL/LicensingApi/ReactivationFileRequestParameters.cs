/*
 * Adds an lcaction parameter to the shared license action fields. It defaults to "reactivate",
 * which is the reactivation variant.
 */
using Framework.Licensing.Attributes;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

public sealed class ReactivationFileRequestParameters : LicenseActionRequestParameters
{
    [Obsolete("Don't use this!")]
    [Parameter("lcaction")]
    public string LcAction { get; init; } = "reactivate";
}
