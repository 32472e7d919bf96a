/*
 * JSON shape of the app_submit_customer call. It carries company details, customer name and email,
 * location, several consent flags, a confirmation token, the serial key and an IP address.
 */
using System.Text.Json.Serialization;
using Framework.Licensing.Attributes;

namespace Framework.Licensing.TELDEVEL.MarketingAPI;

[Function("app_submit_customer")]
public sealed class AppSubmitCustomerRequest : RequestObject<AppSubmitCustomerRequest, AppSubmitCustomerRequestParameters>
{
}

public sealed class AppSubmitCustomerRequestParameters : RequestParameters
{
    [JsonPropertyName("company_name")]
    public string? CompanyName { get; init; }
        
    [JsonPropertyName("company_industry")]
    public string? CompanyIndustry { get; init; }

    [JsonPropertyName("company_type_of_production")]
    public string? CompanyTypeOfProduction { get; init; }
        
    /// <summary>
    /// A plain int, so it is sent as 0 when it is not set.
    /// </summary>
    [JsonPropertyName("company_size")]
    public int CompanySize { get; init; }
        
    [JsonPropertyName("customer_first_name")]
    public string? CustomerFirstName { get; init; }
        
    /// <summary>
    /// The property is spelled CustomerLastname but is written as customer_last_name.
    /// </summary>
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

    /// <summary>
    /// Each boolean flag is sent as false unless it is set explicitly.
    /// </summary>
    [JsonPropertyName("is_user_reseller")]
    public bool IsUserReseller { get; init; }
        
    [JsonPropertyName("is_marketing_opt_in")]
    public bool IsMarketingOptIn { get; init; }
        
    [JsonPropertyName("is_EULA")]
    public bool IsEULA { get; init; }
        
    [JsonPropertyName("is_toc")]
    public bool IsToc { get; init; }
        
    [JsonPropertyName("confirmation_token")]
    public string? ConfirmationToken { get; init; }
        
    [JsonPropertyName("serial_key")]
    public string? SerialKey{ get; init; }

    /// <summary>
    /// Starts with a fixed default value and is sent as that value unless an init sets another.
    /// </summary>
    [JsonPropertyName("ip_address")]
    public string IpAddress { get; init; } = "203.0.113.19";
}
