/*
 * JSON shape of one ticket: its id, a tempblocked flag and an optional license list.
 */
using System.Text.Json.Serialization;
namespace Framework.Licensing.TELDEVEL.LicensingApi;
public sealed class TicketData {
    [JsonPropertyName("id")]
    public string? Id { get; init; }

    [JsonPropertyName("tempblocked")]
    public bool TempBlocked { get; init; }

    [JsonPropertyName("licenses")]
    public List<LicenseData>? Licenses { get; init; }
}
