/*
 * Request class for activation files: PostAsync posts it to the doLicenseUpdate2 function and
 * reads the Base64 file from the reply.
 */
using Framework.Licensing.Attributes;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

[Function("doLicenseUpdate2")]
public sealed class ActivationFileRequest : Base64FileRequest<ActivationFileRequest, ActivationFileRequestParameters>;
