/*
 * Request class for renewal files: it posts to doLicenseUpdate2 and returns a Base64 file.
 */
using Framework.Licensing.Attributes;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

[Function("doLicenseUpdate2")]
public sealed class RenewFileRequest : Base64FileRequest<RenewFileRequest, RenewFileRequestParameters>;
