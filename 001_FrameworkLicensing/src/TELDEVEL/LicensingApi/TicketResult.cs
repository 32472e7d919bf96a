/*
 * JSON shape of the ticket lookup result: lists of tickets, containers and container types, each
 * null when its field is absent.
 */
using System.Text.Json.Serialization;
namespace Framework.Licensing.TELDEVEL.LicensingApi;

public sealed class TicketResult {
    [JsonPropertyName("tickets")]
    public List<TicketData>? Tickets { get; init; }

    [JsonPropertyName("cmcontainers")]
    public List<ContainerData>? Containers { get; init; }

    [JsonPropertyName("cmcontainertypes")]
    public List<ContainerType>? ContainerTypes { get; init; }
}
