/*
 * Request class bound to doGetLicenseInformationFile2. It returns the license information as a
 * Base64 file.
 */
using Framework.Licensing.Attributes;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

[Function("doGetLicenseInformationFile2")]
public sealed class LicenseInformationFileRequest : Base64FileRequest<LicenseInformationFileRequest, LicenseInformationFileParameters>;
