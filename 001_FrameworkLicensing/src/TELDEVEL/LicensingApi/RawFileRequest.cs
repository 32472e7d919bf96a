/*
 * Base for requests whose reply carries raw text content under "result". Subclasses still need
 * their own Function attribute.
 */
using Framework.Licensing.TELDEVEL.MarketingAPI;
using System.Text.Json.Serialization;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

public abstract class RawFileRequest<T, Q> : RequestObject<T, Q> where T : RequestObject<T, Q> where Q : RequestParameters
{
    [JsonPropertyName("result")]
    public RawFileData FileData { get; init; }
}
