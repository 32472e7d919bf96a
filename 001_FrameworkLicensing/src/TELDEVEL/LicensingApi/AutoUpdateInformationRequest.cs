/*
 * Request class bound to doGetAutoUpdateInformation2. PostAsync deserializes the reply's "result"
 * property into Result, next to the inherited Code, Text and Error.
 */
using Framework.Licensing.Attributes;
using Framework.Licensing.TELDEVEL.MarketingAPI;
using System.Text.Json.Serialization;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

[Function("doGetAutoUpdateInformation2")]
public sealed class AutoUpdateInformationRequest : RequestObject<AutoUpdateInformationRequest, AutoUpdateInformationParameters>
{
    [JsonPropertyName("result")]
    public TicketResult Result { get; init; }

}
