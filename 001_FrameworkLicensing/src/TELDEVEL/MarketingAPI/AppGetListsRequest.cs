/*
 * JSON shape of the app_get_lists call. It takes no parameters, and the request type itself holds
 * the returned country, state, industry and production lists.
 */
using System.Text.Json.Serialization;
using Framework.Licensing.Attributes;

namespace Framework.Licensing.TELDEVEL.MarketingAPI;

[Function("app_get_lists")]
public sealed class AppGetListsRequest : RequestObject<AppGetListsRequest, AppGetListsRequestParameters>
{
    [JsonPropertyName("countries")]
    public List<Country>? Countries { get; init; }

    [JsonPropertyName("states")]
    public List<State>? States { get; init; }

    /// <summary>
    /// The JSON key is the singular "industry", even though the property is a list.
    /// </summary>
    [JsonPropertyName("industry")]
    public List<Industry>? Industries { get; init; }

    [JsonPropertyName("production")]
    public List<Production>? Productions { get; init; }
}

public sealed class AppGetListsRequestParameters : RequestParameters
{
    
}
