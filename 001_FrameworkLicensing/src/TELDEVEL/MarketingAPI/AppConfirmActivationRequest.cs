/*
 * JSON shape of the app_confirm_activation call, whose only parameter is the serial key, written
 * as serial_key.
 */
using System.Text.Json.Serialization;
using Framework.Licensing.Attributes;

namespace Framework.Licensing.TELDEVEL.MarketingAPI;

[Function("app_confirm_activation")]
public sealed class AppConfirmActivationRequest : RequestObject<AppConfirmActivationRequest, AppConfirmActivationRequestParameters>
{

}

public sealed class AppConfirmActivationRequestParameters : RequestParameters
{
    [JsonPropertyName("serial_key")]
    public string? SerialKey { get; init; }
}
