/*
 * One container record read from API JSON. Firmcode is an unsigned integer, so a negative or
 * fractional JSON value fails deserialization instead of being coerced. Restorable is a plain JSON
 * boolean.
 */
using System.Text.Json.Serialization;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

public sealed class ContainerData
{
    [JsonPropertyName("firmcode")]
    public uint Firmcode { get; init; }

    [JsonPropertyName("hostid")]
    public string HostId { get; init; }

    [JsonPropertyName("hostname")]
    public string Hostname { get; init; }

    [JsonPropertyName("restorable")]
    public bool Restorable { get; init; }

    [JsonPropertyName("cmactid")]
    public string CodeMeterActId { get; init; }

    [JsonPropertyName("cmserial")]
    public string ContainerSerial { get; init; }
}
