/*
 * Fields for the ticket lookup: an id plus the base defaults.
 */
using Framework.Licensing.Attributes;
namespace Framework.Licensing.TELDEVEL.LicensingApi;
public sealed class TicketInformationParameters : RequestParameters {
    [Parameter("id")]
    public string? Id { get; init; }
}
