/*
 * Adds an lcaction parameter to the shared license action fields. It defaults to "get", which is
 * the activation variant.
 */
using Framework.Licensing.Attributes;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

public sealed class ActivationFileRequestParameters : LicenseActionRequestParameters
{
    [Obsolete("Don't use this!")]
    [Parameter("lcaction")]
    public string LcAction { get; init; } = "get";
}
