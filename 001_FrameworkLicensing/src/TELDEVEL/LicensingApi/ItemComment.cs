/*
 * Shape of the JSON text held in LicenseData.ItemComment, which GetParcedItemComment parses. Every
 * field stays a string, including the counters and the quantity, so callers must convert them.
 * Keys such as unitCounter must match in exact case.
 */
using System.Text.Json.Serialization;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

public sealed class ItemComment
{
    [JsonPropertyName("creator")]
    public string Creator { get; init; }

    [JsonPropertyName("orderid")]
    public string Orderid { get; init; }

    [JsonPropertyName("enddate")]
    public string EndDate { get; init; }

    [JsonPropertyName("unitCounter")]
    public string UnitCounter { get; init; }

    [JsonPropertyName("usagePeriod")]
    public string UsagePeriod { get; init; }

    [JsonPropertyName("quantity")]
    public string Quantity { get; init; }
}
