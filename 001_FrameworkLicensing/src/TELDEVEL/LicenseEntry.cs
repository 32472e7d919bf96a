/*
 * Builds an immutable snapshot of one CodeMeter product entry in a container: its product code,
 * its expiration time converted to local time, and the text of its entry data. The expiry, trial
 * and subscription properties are worked out on every read from the current clock and that text,
 * so the same instance can give different answers as time passes.
 */
using System.Text;
using System.Text.RegularExpressions;
using CodeMeter;
using Framework.Licensing.Attributes;

namespace Framework.Licensing.TELDEVEL;

public readonly struct LicenseEntry
{
    /// <summary>
    /// The full license content formatted as it was entered when the license manager was launched. Each produce license is seperated by a new-line character.
    /// </summary>
    public string Content { get; init; }

    /// <summary>
    /// The license expiration date
    /// </summary>
    public DateTime ExpirationDate { get; init; }

    /// <summary>
    /// The product type of this license entry
    /// </summary>
    public TELDEVELProductCode ProductCode { get; init; }

    /// <summary>
    /// Counts whole days only: 30.9 days left truncates to 30, which counts as soon to expire.
    /// </summary>
    public bool SoonToExpire => DaysToExpiration <= 30;

    /// <summary>
    /// Compares against local time, matching the local ExpirationDate set by the constructor.
    /// </summary>
    public bool HasExpired => (ExpirationDate - DateTime.Now).TotalSeconds <= 0;

    public uint DaysToExpiration => (uint)(ExpirationDate - DateTime.Now).TotalDays;

    /// <summary>
    /// Matches the word anywhere in Content and ignores case. Content holds only letters, digits
    /// and newlines, so a longer word that contains it also counts.
    /// </summary>
    public bool IsTrialLicense => Content.Contains("trial", StringComparison.InvariantCultureIgnoreCase);

    public bool IsSubscriptionLicense => Content.Contains("subscription", StringComparison.InvariantCultureIgnoreCase);

    public LicenseEntry()
    {
    }

    internal LicenseEntry(Container container, CmBoxEntry entry)
    {
        ProductCode = (TELDEVELProductCode)entry.ProductCode;

        var cmEntryExpirationDateSystemTime = entry.ExpirationTime.GetDateTime();
        ExpirationDate = cmEntryExpirationDateSystemTime.ToLocalTime();

        var cmAccessInfo = new CmAccess
            { FirmCode = container.Firmcode, Ctrl = CmAccess.Option.NoUserLimit };

        cmAccessInfo.BoxInfo.BoxMask = container.Mask;
        cmAccessInfo.BoxInfo.SerialNumber = container.Serial;
        cmAccessInfo.ProductCode = entry.ProductCode;

        // open cm_access to determine how to find the full licence content
        var hCmSysEntry = CodeMeter._cmApi.CmAccess(container.IsLocal
              ? CmAccessOption.Local
              : CmAccessOption.Lan | CmAccessOption.Subsystem,
            cmAccessInfo);

        try
        {
            var cmEntryData = (CmEntryData[])CodeMeter._cmApi.CmGetInfo(hCmSysEntry,
                CmGetInfoOption.EntryData);

            if (cmEntryData is { Length: > 0 })
            {
                var content = new StringBuilder();
                foreach (var entryData in cmEntryData)
                {
                    // Drops zero bytes before UTF-8 decoding, then removes every character that is
                    // not an ASCII letter or digit, so each data block becomes one line of
                    // alphanumerics.
                    var s = Encoding.UTF8.GetString(entryData.Data.Where(x => x != 0).ToArray());
                    content.Append(Regex.Replace(s, "[^a-zA-Z0-9]", string.Empty));
                    content.Append('\n');
                }

                Content = content.ToString();
            }
            else
            {
                Content = string.Empty;
            }
        }
        finally
        {
            // Releases the access handle even when reading the entry data throws.
            hCmSysEntry?.Dispose();
        }
    }

    public override string ToString()
    {
        return $"{ProductCode}";
    }

    public string VerboseString()
    {
        var type = typeof(TELDEVELProductCode);
        var name = type.GetMember(ProductCode.ToString()).FirstOrDefault();
        // The description is empty when the enum member has no StringAttribute. With description
        // "Pro" the result is "Pro (Trial) - date" for a trial, or "Pro  - date" with two spaces
        // otherwise.
        var description = name?.GetCustomAttributes(typeof(StringAttribute), false).FirstOrDefault()?.ToString()
            .Trim();

        return $"{description} {(IsTrialLicense ? "(Trial)" : string.Empty)} - {ExpirationDate}";
    }
}
