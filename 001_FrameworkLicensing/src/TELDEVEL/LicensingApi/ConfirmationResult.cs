/*
 * Holds the status string of a license update confirmation.
 */
using Framework.Licensing.Attributes;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

public sealed class ConfirmationResult
{
    [Parameter("status")]
    public string Status { get; init; }
}
