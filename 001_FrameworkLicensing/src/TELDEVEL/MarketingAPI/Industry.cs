/*
 * One industry from app_get_lists. The JSON key "Industry" maps to Name.
 */
using System.Text.Json.Serialization;

namespace Framework.Licensing.TELDEVEL.MarketingAPI;

public sealed class Industry
{
    [JsonPropertyName("Industry")]
    public string? Name { get; init; }

    [JsonPropertyName("Mapping")]
    public string? Mapping { get; init; }
}
