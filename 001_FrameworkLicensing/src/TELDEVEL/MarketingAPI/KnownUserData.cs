/*
 * Customer details returned under user_data by app_submit_serial. They use the same JSON names as
 * the matching fields of the customer submission, but there is no company size, production type,
 * consent flag, serial or IP.
 */
using System.Text.Json.Serialization;

namespace Framework.Licensing.TELDEVEL.MarketingAPI;

public sealed class KnownUserData
{
    /// <summary>
    /// The confirmation token comes from the same response as the rest of these details.
    /// </summary>
    [JsonPropertyName("confirmation_token")]
    public string? ConfirmationToken { get; init; }
        
    [JsonPropertyName("company_name")]
    public string? CompanyName { get; init; }
        
    [JsonPropertyName("company_industry")]
    public string? CompanyIndustry { get; init; }
        
    [JsonPropertyName("customer_first_name")]
    public string? CustomerFirstName { get; init; }
        
    [JsonPropertyName("customer_last_name")]
    public string? CustomerLastname { get; init; }
        
    [JsonPropertyName("customer_email")]
    public string? CustomerEmail { get; init; }
        
    [JsonPropertyName("user_city")]
    public string? UserCity { get; init; }
        
    [JsonPropertyName("user_postal_code")]
    public string? UserPostalCode { get; init; }
        
    [JsonPropertyName("user_state_region")]
    public string? UserStateRegion { get; init; }

    [JsonPropertyName("user_country_iso_code")]
    public string? UserCountryIsoCode { get; init; }
}
