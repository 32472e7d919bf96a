using System;
using System.Collections.Generic;
using System.Linq;
using CodeMeter;
using Framework.Licensing.Data;

namespace Framework.Licensing.TELDEVEL;

/// <summary>
/// Represents an object within codemeter runtime that handles active leases.
/// </summary>
public sealed class LeaseObject : LicenseObject, IDisposable
{
    /// <summary>
    /// This holds the ID of the process that created the lease. CheckOwner compares it with the
    /// current process.
    /// </summary>
    public int Owner { get; init; }

    /// <summary>
    /// These are the raw handle bytes. They let another process rebuild the handle through
    /// ImportActiveLease.
    /// </summary>
    public byte[] Data { get; init; }

    private readonly IEnumerable<LicenseEntry> m_entries;

    public uint ContainerSerial { get; init; }

    public TELDEVELProductCode ProductCode { get; init; }

    /// <summary>
    /// Gets a value indicating whether the lease contains a trial license.
    /// </summary>
    public bool ContainsTrialLicense => m_entries.Any(x => x.IsTrialLicense);

    /// <summary>
    /// Gets a value indicating whether the lease contains a subscription license.
    /// </summary>
    public bool ContainsSubscriptionLicense => m_entries.Any(x => x.IsSubscriptionLicense);

    /// <summary>
    /// Gets a value indicating whether the lease contains a license that will expire soon.
    /// </summary>
    public bool SoonToExpire => m_entries.Where(x => x.ProductCode == ProductCode)
                                            .Any(x => x.SoonToExpire && !x.HasExpired);

    /// <summary>
    /// Gets the soonest expiration date of all licenses in the lease.
    /// </summary>
    public DateTime SoonestExpirationDate => m_entries.Where(x => !x.HasExpired)
                                                          .OrderBy(x => x.ExpirationDate)
                                                          .Select(x => x.ExpirationDate)
                                                          .FirstOrDefault();

    /// <summary>
    /// The parameterless constructor leaves m_entries null, so the entry-based properties throw
    /// until it is set.
    /// </summary>
    public LeaseObject()
    {
    }

    internal LeaseObject(HCMSysEntry handle, uint containerSerial, TELDEVELProductCode productCode, IEnumerable<LicenseEntry> entries)
    {
        Data                 = handle.Get();
        m_entries            = entries;
        ProductCode = productCode;
        Owner       = Environment.ProcessId;
        ContainerSerial = containerSerial;
    }

    public bool CheckOwner() => Owner == Environment.ProcessId;

    /// <summary>
    /// The handle is rebuilt from Data, so disposal works the same for leases created here and
    /// leases imported from other processes.
    /// </summary>
    public void Dispose()
    {
        var handle = new HCMSysEntry();
        handle.Set(Data);
        handle?.Dispose();

        // Deregistering removes this lease from every active-lease list that holds it.
        Container.DeregisterLeaseObject(this);
    }
}
