/*
 * Request to the doGetLicenseUpdateAgain2 function built on Base64FileRequest; its parameters post
 * id, cmserial and activationid, each left out when null or empty, alongside the base defaults.
 */
using Framework.Licensing.Attributes;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

[Function("doGetLicenseUpdateAgain2")]
public sealed class RetrieveAlreadyCreatedLicenseAgainRequest : Base64FileRequest<RetrieveAlreadyCreatedLicenseAgainRequest, RetrieveAlreadyCreatedLicenseAgainRequestParameters> {
}
public sealed class RetrieveAlreadyCreatedLicenseAgainRequestParameters : RequestParameters {
    [Parameter("id")]
    public string? Id { get; init; }

    [Parameter("cmserial")]
    public string? ContainerSerial { get; init; }

    [Parameter("activationid")]
    public string? ItemId { get; init; }
}
