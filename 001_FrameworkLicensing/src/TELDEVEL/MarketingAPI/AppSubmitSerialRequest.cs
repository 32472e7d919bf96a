/*
 * JSON shape of the app_submit_serial call. It sends a serial key and an IP address, and the
 * request type carries any known user data under user_data.
 */
using System.Text.Json.Serialization;
using Framework.Licensing.Attributes;

namespace Framework.Licensing.TELDEVEL.MarketingAPI;

[Function("app_submit_serial")]
public sealed class AppSubmitSerialRequest : RequestObject<AppSubmitSerialRequest, AppSubmitSerialRequestParameters>
{
    [JsonPropertyName("user_data")]
    public KnownUserData? UserData { get; init; }
}

public sealed class AppSubmitSerialRequestParameters : RequestParameters
{
    [JsonPropertyName("serial_key")]
    public string? SerialKey { get; init; }

    /// <summary>
    /// Holds the same fixed default as the customer submission unless it is set.
    /// </summary>
    [JsonPropertyName("ip_address")]
    public string IpAddress { get; init; } = "203.0.113.19";
}
