/*
 * Base for requests whose reply carries a Base64 file under "result". The Function attribute still
 * has to be placed on each concrete subclass.
 */
using Framework.Licensing.TELDEVEL.MarketingAPI;
using System.Text.Json.Serialization;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

public abstract class Base64FileRequest<T, Q> : RequestObject<T, Q> where T : RequestObject<T, Q> where Q : RequestParameters
{
    [JsonPropertyName("result")]
    public Base64FileData FileData { get; init; }
}
