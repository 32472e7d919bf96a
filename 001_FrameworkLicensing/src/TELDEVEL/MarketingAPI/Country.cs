/*
 * One country entry from app_get_lists, with its ISO code, display name and a separate Salesforce
 * name.
 */
using System.Text.Json.Serialization;

namespace Framework.Licensing.TELDEVEL.MarketingAPI;


public sealed class Country
{
    [JsonPropertyName("ISOCode")]
    public string? ISOCode { get; init; }

    [JsonPropertyName("CountryName")]
    public string? CountryName { get; init; }
    
    [JsonPropertyName("SalesforceCountryName")]
    public string? SalesforceCountryName { get; init; }
}
