/*
 * Request to doGetTicketInformation2 whose result is passed to RegistrationInformation.SyncTicket
 * right after deserialization, even when result is null.
 */
using Framework.Licensing.Attributes;
using System.Text.Json.Serialization;

namespace Framework.Licensing.TELDEVEL.LicensingApi;
[Function("doGetTicketInformation2")]
public sealed class TicketInformationRequest : RequestObject<TicketInformationRequest, TicketInformationParameters> {
    [JsonPropertyName("result")]
    public TicketResult? Result { get; init; }

    protected override void OnSerializationComplete() {
        RegistrationInformation.SyncTicket(Result);
    }
}
