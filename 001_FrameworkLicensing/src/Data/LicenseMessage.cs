/*
 * Payload with optional message text that ToString returns; the parameterless constructor lets
 * serializers create it and fill Message through its init setter.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Framework.Licensing.Data;
public class LicenseMessage : LicenseObject {
    public string? Message { get; init; }

    public LicenseMessage() {
    }

    public LicenseMessage(string message) {
        Message = message;
    }
    
    public override string? ToString() {
        return Message;
    }
}
