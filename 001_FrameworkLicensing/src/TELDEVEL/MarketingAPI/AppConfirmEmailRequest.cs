/*
 * JSON shape of the app_confirm_email call. Its parameters send the customer email, the
 * confirmation token and the serial key under snake_case names.
 */
using System.Text.Json.Serialization;
using Framework.Licensing.Attributes;

namespace Framework.Licensing.TELDEVEL.MarketingAPI;

[Function("app_confirm_email")]
public sealed class AppConfirmEmailRequest : RequestObject<AppConfirmEmailRequest, AppConfirmEmailRequestParameters>
{
}

public sealed class AppConfirmEmailRequestParameters : RequestParameters
{
    [JsonPropertyName("customer_email")]
    public string? CustomerEmail { get; init; }

    [JsonPropertyName("confirmation_token")]
    public string? ConfirmationToken { get; init; }

    [JsonPropertyName("serial_key")]
    public string? SerialKey { get; init; }
}
