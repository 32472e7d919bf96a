/*
 * One license record from the API, with helpers that decode two of its fields. The item comment is
 * stored as escaped JSON text. The product code is found among the dash-separated parts of the
 * item id.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

public sealed class LicenseData
{
    [JsonPropertyName("id")]
    public uint Id { get; init; }

    [JsonPropertyName("name")]
    public string Name { get; init; }

    [JsonPropertyName("itemid")]
    public string ItemId { get; init; }

    [JsonPropertyName("actionmask")]
    public uint ActionMask { get; init; }

    [JsonPropertyName("itemcomment")]
    public string ItemComment { get; init; }

    /// <summary>
    /// YYDDD
    /// </summary>
    [JsonPropertyName("activationdate")]
    public uint? ActivationDate { get; init; }

    /// <summary>
    /// Serial number of the Smartcard/Softcard
    /// </summary>
    [JsonPropertyName("cmcontainer")]
    public string CmContainer { get; init; }

    [JsonPropertyName("replacedlicenseid")]
    public uint? ReplacedLicenseId { get; init; }

    [JsonPropertyName("cmcontainertypeids")]
    public List<uint> ContainerTypeIds { get; init; }

    #region Public Methods / Functions

    /// <summary>
    /// Returns null when the comment is missing or empty. Otherwise it removes the backslash
    /// escapes so the text parses as JSON with case-sensitive keys. For example,
    /// {\"quantity\":\"2\"} becomes {"quantity":"2"}. Malformed text makes the deserializer throw.
    /// </summary>
    public ItemComment? GetParcedItemComment()
    {
        if (string.IsNullOrEmpty(ItemComment))
        {
            return null;
        }

        JsonSerializerOptions jsonOptions = new() { PropertyNameCaseInsensitive = false, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };
        return JsonSerializer.Deserialize<ItemComment>(ItemComment.Replace("\\\"", "\""), jsonOptions);
    }

    #endregion

    /// <summary>
    /// Recomputed on each access. ItemId is split on '-' and the enum value whose number equals one
    /// of the parts is chosen. For ItemId 100-2050-1, a value 2050 matches. If a value 1 also
    /// existed, SingleOrDefault would throw. If nothing matches, 0 is cast to the enum.
    /// Cast&lt;uint&gt; requires the enum's underlying type to be uint.
    /// </summary>
    public TELDEVELProductCode ProductCode => (TELDEVELProductCode)Enum.GetValues(typeof(TELDEVELProductCode))
            .Cast<uint>()
            .SingleOrDefault(x => ItemId.Split('-').Any(y => y.Equals(x.ToString())));
}
