/*
 * Country and state details read from API JSON under PascalCase keys that match the property
 * names.
 */
using System.Text.Json.Serialization;

namespace Framework.Licensing.TELDEVEL.MarketingAPI;

public sealed class State
{
    [JsonPropertyName("CountryIsoCode")]
    public string CountryIsoCode { get; init; }

    [JsonPropertyName("CountryName")]
    public string CountryName { get; init; }

    [JsonPropertyName("StateName")]
    public string StateName { get; init; }
}
