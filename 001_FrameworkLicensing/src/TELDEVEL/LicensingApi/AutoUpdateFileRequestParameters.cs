/*
 * Adds an lcaction parameter to the shared license action fields. It defaults to "autoupdate",
 * which is the auto-update variant.
 */
using Framework.Licensing.Attributes;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

public sealed class AutoUpdateFileRequestParameters : LicenseActionRequestParameters
{
    [Obsolete("Don't use this!")]
    [Parameter("lcaction")]
    public string LcAction { get; init; } = "autoupdate";
}
