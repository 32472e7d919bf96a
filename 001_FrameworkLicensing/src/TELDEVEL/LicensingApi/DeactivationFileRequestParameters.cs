/*
 * Adds an lcaction parameter to the shared license action fields. It defaults to "deactivate",
 * which is the deactivation variant.
 */
using Framework.Licensing.Attributes;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

public sealed class DeactivationFileRequestParameters : LicenseActionRequestParameters
{
    [Obsolete("Don't use this!")]
    [Parameter("lcaction")]
    public string LcAction { get; init; } = "deactivate";
}
