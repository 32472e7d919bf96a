/*
 * One production type from app_get_lists, paired with the industry it belongs to.
 */
using System.Text.Json.Serialization;

namespace Framework.Licensing.TELDEVEL.MarketingAPI;

public sealed class Production
{
    [JsonPropertyName("TypeOfProduction")]
    public string? TypeOfProduction { get; init; }

    [JsonPropertyName("Industry")]
    public string? Industry { get; init; }
}
