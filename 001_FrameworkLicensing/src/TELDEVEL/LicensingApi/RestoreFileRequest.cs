/*
 * Request to the doLicenseUpdate2 function built on Base64FileRequest; its parameters add a fixed
 * containerrestore action and the old container serial.
 */
using Framework.Licensing.Attributes;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

[Function("doLicenseUpdate2")]
public sealed class RestoreFileRequest : Base64FileRequest<RestoreFileRequest, RestoreFileRequestParameters> {
}

public sealed class RestoreFileRequestParameters : LicenseActionRequestParameters {
    [Parameter("lcaction")]
    [Obsolete("Don't use this!")]
    public string LcAction { get; init; } = "containerrestore";

    [Parameter("oldcmactserial")]
    public string? OldContainerSerial { get; init; }
}
