/*
 * Payload carrying a single IsValid flag; the parameterless constructor leaves it false so a
 * serializer can fill it.
 */
using System.Text.Json.Serialization;

namespace Framework.Licensing.Data;
public class LicenseValidationCheckResult : LicenseObject {
    public bool IsValid { get; init; }

    public LicenseValidationCheckResult() {
    }

    public LicenseValidationCheckResult(bool isValid) {
        IsValid = isValid;
    }

    public override string? ToString() => $"LicenseValidationCheckResult: {IsValid}";
}
