/*
 * Message type sent through LicensingCommunicationServer.Send when a licensing request fails.
 */
namespace Framework.Licensing.Data;
public sealed class LicenseException : LicenseMessage {
}
