/*
 * Payload carrying an expiration date; ToString builds the fixed 30-day warning text with that
 * date in short form.
 */
namespace Framework.Licensing.Data;
public sealed class LicenseExpiringWarning : LicenseObject {
    public DateTime ExpirationDate { get; init; }

    public override string? ToString() {
        return "One or more licenses expire in less than 30 days " + ExpirationDate.ToShortDateString() + ".";
    }
}
