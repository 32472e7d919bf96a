/*
 * One error from the API: a numeric field code and its text.
 */
using System.Text.Json.Serialization;

namespace Framework.Licensing.TELDEVEL.MarketingAPI;

public class Error
{
    [JsonPropertyName("Field")]
    public int Field { get; init; }

    [JsonPropertyName("Text")]
    public string? Text { get; init; }
}
