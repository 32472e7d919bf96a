/*
 * One container type from the API: a numeric id and firmcode, a display name and a cmactid string,
 * each bound to a lowercase JSON key.
 */
using System.Text.Json.Serialization;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

public sealed class ContainerType
{
    [JsonPropertyName("id")]
    public uint Id { get; init; }

    [JsonPropertyName("firmcode")]
    public uint Firmcode { get; init; }

    [JsonPropertyName("name")]
    public string Name { get; init; }

    [JsonPropertyName("cmactid")]
    public string CodeMeterActId { get; init; }
}
