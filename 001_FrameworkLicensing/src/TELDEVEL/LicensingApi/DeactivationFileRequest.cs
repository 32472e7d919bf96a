/*
 * Request class for deactivation files: it posts to doLicenseUpdate2 and reads the Base64 file
 * returned in the reply.
 */
using Framework.Licensing.Attributes;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

[Function("doLicenseUpdate2")]
public sealed class DeactivationFileRequest : Base64FileRequest<DeactivationFileRequest, DeactivationFileRequestParameters>;
