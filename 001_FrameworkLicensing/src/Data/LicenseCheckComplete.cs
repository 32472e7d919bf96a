/*
 * Payload carrying no data beyond the ResolvedType it inherits.
 */
namespace Framework.Licensing.Data;
public class LicenseCheckComplete : LicenseObject {

}
