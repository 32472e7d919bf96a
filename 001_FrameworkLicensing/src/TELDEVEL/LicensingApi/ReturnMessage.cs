/*
 * JSON shape of the service's returnmessage block; every field is a nullable string, so codes such
 * as returncode arrive as text rather than numbers.
 */
using System.Text.Json.Serialization;
namespace Framework.Licensing.TELDEVEL.LicensingApi;

public class ReturnMessage {
    [JsonPropertyName("version")]
    public string? Version { get; init; }

    [JsonPropertyName("returncode")]
    public string? ReturnCode { get; init; }

    [JsonPropertyName("errortext")]
    public string? ErrorText { get; init; }

    [JsonPropertyName("internalerrorcode")]
    public string? InternalErrorCode { get; init; }

    [JsonPropertyName("internalerrortext")]
    public string? InternalErrorText { get; init; }
}
