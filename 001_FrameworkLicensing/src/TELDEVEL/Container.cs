using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CodeMeter;
using Framework.Licensing.Data;
using Framework.Licensing.TELDEVEL.LicensingApi;

namespace Framework.Licensing.TELDEVEL;

/// <summary>
/// Represents a container of supported or required licenses.
/// </summary>
public sealed class Container : IDisposable
{
    private readonly TELDEVELContainerType     m_containerType;
    private readonly HCMSysEntry           m_handle;
    public readonly  IReadOnlyList<string> AssociatedTicketIds = new List<string>();
    public readonly  string                CmActId;
    public readonly  uint                  Firmcode;
    public readonly  bool                  IsLocal;
    public readonly  ushort                Mask;
    public readonly  uint                  Serial;

    /// <summary>
    /// Static and keyed by container serial, so every Container built for the same serial shares
    /// one entry list. Entries build up across instances, and duplicates are skipped when they are
    /// added.
    /// </summary>
    private static readonly ConcurrentDictionary<uint, List<LicenseEntry>> _productCodes =
        new ConcurrentDictionary<uint, List<LicenseEntry>>();

    /// <summary>
    /// Gets or sets a value of the last exception that occurred during a lease operation.
    /// </summary>
    public static string LastLeaseException { get; set; } = string.Empty;

    /// <summary>
    /// Returns whether the container can be created or not.
    /// </summary>
    public bool CanCreate => m_containerType.CanCreate;

    /// <summary>
    /// Returns a string that holds the Container Mask and Serial.
    /// </summary>
    public string ContainerSerial => $"{Mask}-{Serial}";

    /// <summary>
    /// Returns whether the container can be restored or not.
    /// </summary>
    public bool CanRestore => m_containerType.CanRestore;

    /// <summary>
    /// Returns whether the container is used for testing or not.
    /// </summary>
    public bool TestEnvironment => m_containerType.TestEnvironment;

    /// <summary>
    /// Static and keyed by serial. The indexer in ActiveLeases throws KeyNotFoundException for a
    /// serial that no constructor or import has registered.
    /// </summary>
    private static readonly ConcurrentDictionary<uint, List<LeaseObject>>
        _activeLeases = new ConcurrentDictionary<uint, List<LeaseObject>>();

    /// <summary>
    /// Gets a list of current active leases from the container.
    /// </summary>
    public IEnumerable<LeaseObject> ActiveLeases => _activeLeases[Serial];

    /// <summary>
    /// Gets a list of currently available licenses.
    /// </summary>
    public IReadOnlyList<LicenseEntry> AvailableProducts => _productCodes[Serial];

    /// <summary>
    /// Create a <see cref="Container"/> object containing a serial, product code and entries.
    /// </summary>
    /// <param name="firmCode">Firmcode used to create the container.</param>
    /// <param name="cmActId">The CM ActID used to create the container.</param>
    /// <param name="mask">Box mask for current container.</param>
    /// <param name="serial">Serial number to be used in search query.</param>
    /// <param name="isLocal">Whether the buffer is local or not.</param>
    /// <param name="handle">Allows for creating the container from an existing open buffer.</param>
    internal Container(uint firmCode, string cmActId, ushort mask, uint serial, bool isLocal,
        HCMSysEntry? handle = null)
    {
        //Initialize the vars needed for the functionality
        Mask    = mask;
        Serial  = serial;
        IsLocal = isLocal;
        CmActId = cmActId;
        Firmcode = firmCode;

        // This runs after the identity fields are assigned, because the container type is built
        // from this instance.
        m_containerType = new TELDEVELContainerType(this);

        CmAccess access = new CmAccess();
        access.FirmCode             = firmCode;
        access.BoxInfo.BoxMask      = Mask;
        access.BoxInfo.SerialNumber = Serial;
        access.Ctrl                |= (CmAccess.Option)0x00100000;

        // A handle passed in is reused as is. Otherwise a new access is opened with the same firm
        // code, mask and serial.
        m_handle = handle ?? CodeMeter._cmApi.CmAccess(IsLocal ? (CmAccessOption)0 : (CmAccessOption)17, access);

        CmBoxInfo info = new CmBoxInfo()
        {
            BoxMask      = mask,
            SerialNumber = serial
        };

        // The list is fetched or created before the box contents are read, so new entries go
        // straight into the shared per-serial list.
        var pvProductCodes = _productCodes.GetOrAdd(serial, new List<LicenseEntry>());

        LicensingCommunicationServer.Send(new LicenseMessage
        {
            Message = $"Getting the contents for the box {Serial}..."
        });

        var boxContents = CodeMeter._cmApi.CmGetBoxContents(m_handle, (CmGetBoxContentsOption)3, Firmcode, info);

        LicensingCommunicationServer.Send(new LicenseMessage
        {
            Message = $"Got the contents for the box {Serial}."
        });

        // Only product codes declared in TELDEVELProductCode are kept, and value 0 is excluded. Box
        // entries with any other code are ignored.
        var customProductCodeRanges = Enum.GetValues(typeof(TELDEVELProductCode))
                                          .Cast<uint>()
                                          .Where(x => x != 0)
                                          .ToList();

        foreach (var entry in boxContents)
        {
            if (!customProductCodeRanges.Contains(entry.ProductCode))
                continue;

            var licenseEntry = new LicenseEntry(this, entry);

            // This depends on LicenseEntry equality, so building a second Container for the same
            // serial does not duplicate entries.
            if (pvProductCodes.Contains(licenseEntry))
                continue;

            pvProductCodes.Add(licenseEntry);
        }

        //Get the associated tickets if they exist
        if (RegistrationInformation.TryGetTicketIdsForContainer(this, out var ticketIds))
        {
            // Without registered tickets, AssociatedTicketIds stays an empty list rather than
            // null.
            AssociatedTicketIds = ticketIds;
        }

        // Register serial in active leases
        _activeLeases.GetOrAdd(Serial,
            new List<LeaseObject>());
    }


    #region lease public functions

    /// <summary>
    /// Lease a product code from the container if available.
    /// </summary>
    /// <param name="productCode">The product code to search for.</param>
    /// <returns>The lease object of the acquired product code.</returns>
    public LeaseObject Lease(TELDEVELProductCode productCode)
    {
        CmAccess access = new CmAccess();
        access.FirmCode             = Firmcode;
        access.BoxInfo.BoxMask      = Mask;
        access.BoxInfo.SerialNumber = Serial;
        access.ProductCode          = (uint) productCode;
        access.Ctrl                |= 0;

        // A null handle means the access failed. The CodeMeter last-error text then describes why.
        var localHandle = CodeMeter._cmApi.CmAccess(IsLocal ? (CmAccessOption)0 : (CmAccessOption)17, access);

        //If the response is null we can assume it failed in the CMU
        if (localHandle == null)
        {
            var exText = CodeMeter._cmApi.CmGetLastErrorText();
            var ex     = new Exception($"CMU Exception: {exText}");

            LicensingCommunicationServer.Send(new LicenseException { Message = $"{ex}" });

            // LastLeaseException is static, so it reflects the most recent lease attempt on any
            // container. A successful lease clears it.
            LastLeaseException = exText;
            throw ex;
        }

        // Where is deferred, so the lease sees entries added to the shared list later for the same
        // product code.
        var lobj = new LeaseObject(localHandle, Serial, productCode, _productCodes[Serial].Where(x => x.ProductCode == productCode));

        // GetOrAdd is used so that a lease on a serial never registered here still gets a list.
        _activeLeases.GetOrAdd(Serial, new List<LeaseObject>())
                     .Add(lobj);

        if (lobj.SoonToExpire)
        {
            //Send a warning about expiring license soon
            LicensingCommunicationServer.Send(new LicenseExpiringWarning
            {
                ExpirationDate = lobj.SoonestExpirationDate
            });

            LicensingCommunicationServer.Send(new LicenseWarning
            {
                Message = $"{ContainerSerial} {productCode} expiring in less than 30 days {lobj.SoonestExpirationDate.ToShortDateString()}."
            });
        }

        LicensingCommunicationServer.Send(new LicenseMessage
        {
            Message = $"{productCode} acquired from {ContainerSerial}. {(IsLocal ? "LOCAL" : "REMOTE")}"
        });

        // The lease object itself is broadcast so another process can take it over through
        // ImportActiveLease.
        LicensingCommunicationServer.Send(lobj);

        LastLeaseException = string.Empty;

        return lobj;
    }

    public static void ImportActiveLease(byte[] data, uint serial, TELDEVELProductCode productCode)
    {
        // The _productCodes indexer below throws KeyNotFoundException unless a container with this
        // serial has already populated it in this process.
        CodeMeter.GetContainers(productCode);

        HCMSysEntry localHandle = new HCMSysEntry();
        // The handle is rebuilt from the raw bytes that another process's LeaseObject exposed as
        // Data.
        localHandle.Set(data);

        LeaseObject lobj = new LeaseObject(localHandle,
                                           serial,
                                           productCode,
                                           _productCodes[serial].Where(x => x.ProductCode == productCode));

        var foundLeases = _activeLeases.Where(pair => pair.Value.Any(x => x.ContainerSerial == serial && x.ProductCode == productCode))
                                       .ToList();

        // Leases for the same serial and product owned by another process are disposed. Leases
        // created by this process are kept.
        foundLeases.ForEach(pair =>
        {
            pair.Value
                .Where(x => x.ContainerSerial == serial && x.ProductCode == productCode && !x.CheckOwner())
                .ToList()
                .ForEach(x => x.Dispose());
        });

        //Register lease to active leases so it will be deregistered upon disposal
        var pvLeases = _activeLeases.GetOrAdd(serial, new List<LeaseObject>());

        // If this process already holds a lease for the product on this serial, the imported lease
        // is not registered.
        if (pvLeases.Any(x => x.ProductCode == lobj.ProductCode))
            return;

        pvLeases.Add(lobj);

        LicensingCommunicationServer.Send(new LicenseMessage
        {
            Message = $"Lease imported {serial} / {productCode}"
        });
    }

    /// <summary>
    /// Every exception is swallowed. For CMU access failures, the reason is left in
    /// LastLeaseException.
    /// </summary>
    public bool TryLease(TELDEVELProductCode productCode, out LeaseObject? leaseObject)
    {
        leaseObject = null;

        try
        {
            leaseObject = Lease(productCode);
            return leaseObject != null;
        }
        catch
        {
            return false;
        }
    }

    #region helper functions

    /// <summary>
    /// Determines if a product code is contained in _productCodes.
    /// </summary>
    public bool HasValidLicense(TELDEVELProductCode productCode)
    {
        // This searches the entries of every known serial, not only this container's. Expired
        // entries do not count.
        return _productCodes.SelectMany(x => x.Value)
                            .Any(x => x.ProductCode == productCode && !x.HasExpired);
    }

    #endregion

    #region private static functions

    /// <summary>
    /// Remove a deregistered LeaseObject from the active leases lists.
    /// </summary>
    internal static void DeregisterLeaseObject(LeaseObject leaseObject)
    {
        // The lease is removed from every per-serial list that holds it.
        _activeLeases.Where(x => x.Value.Contains(leaseObject))
                     .Select(x => x.Value)
                     .ToList()
                     .ForEach(x => x.Remove(leaseObject));
    }

    #endregion

    public MemoryStream GetContextStream()
    {
        if (!IsLocal)
            throw new Exception("This is only valid for local containers.");

        // The context is returned as a string and then encoded as UTF-8 bytes into the stream.
        if (!CodeMeter._cmApi.CmGetRemoteContextBuffer(m_handle, (CmGetContextFileOption)0, [Firmcode], out var context))
        {
            var exText = CodeMeter._cmApi.CmGetLastErrorText();
            throw new Exception($"CMU Exception: {exText}");
        }

        return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(context));
    }

    public async Task ExecuteLicenseUpdateAsync(string ticketId, byte[] data)
    {
        if (!IsLocal) throw new Exception("This is only valid for local containers.");

        // The update must be applied before confirming, because the confirmation sends the
        // container context read after the update.
        if (!CodeMeter._cmApi.CmSetRemoteUpdateBuffer(m_handle, data))
        {
            var exText = CodeMeter._cmApi.CmGetLastErrorText();
            throw new Exception($"CMU Exception: {exText}");
        }

        await ConfirmLicenseUpdateAsync(ticketId);
    }

    /// <summary>
    /// Attempts to lease the selected core and additional products from the given containers.
    /// </summary>
    /// <param name="coreProducts">Core products to find.</param>
    /// <param name="additionalProducts">Additional products to find.</param>
    /// <param name="containers">The containers to search in.</param>
    public static (bool, List<LeaseObject>) TryFullLease(List<TELDEVELProductCode> coreProducts,
        List<TELDEVELProductCode> additionalProducts,
        IEnumerable<Container> containers)
    {
        var leases = new List<LeaseObject>();

        // An empty core list counts as leased.
        var coresLeased = !coreProducts.Any();
        foreach (var productCode in coreProducts)
        {
            LicensingCommunicationServer.Send(new LicenseMessage()
            {
                Message = $"Searching for available core license {productCode}..."
            });

            // FirstOrDefault stops at the first container whose TryLease succeeds. That lease is
            // collected as a side effect of the predicate.
            var container = containers.FirstOrDefault(x =>
            {
                var success = x.TryLease(productCode, out var lease);
                if (success)
                    leases.Add(lease);

                return success;
            });

            // The loop stops after the first core product that is leased.
            coresLeased = container != null;
            if (container != null) break;
        }

        // An empty additional list counts as leased.
        var additionalsLeased = !additionalProducts.Any();
        foreach (var productCode in additionalProducts)
        {
            LicensingCommunicationServer.Send(new LicenseMessage()
            {
                Message = $"Searching for available additional license {productCode}..."
            });

            var container = containers.FirstOrDefault(x =>
            {
                var success = x.TryLease(productCode, out var lease);
                if (success)
                    leases.Add(lease);

                return success;
            });

            // The loop stops at the first additional product that no container can lease.
            additionalsLeased = container != null;
            if (container == null) break;
        }

        // Leases already acquired are returned even when the overall result is false. The caller
        // owns them.
        return new(coresLeased & additionalsLeased, leases);
    }

    public async Task ExecuteLicenseAutoUpdateAsync(string ticketId)
    {
        if (!IsLocal) throw new Exception("This is only valid for local containers.");

        try
        {
            using var stream = GetContextStream();

            // Progress messages in this method are sent as LicenseException, the same type used
            // for real failures.
            LicensingCommunicationServer.Send(new LicenseException
            {
                Message = $"Container {ContainerSerial} / {ticketId} checking for updates..."
            });

            _ = await RequestObject<TicketInformationRequest, TicketInformationParameters>.PostAsync(
                new TicketInformationParameters
                {
                    Id = ticketId
                }, TestEnvironment);

            _ = RegistrationInformation.TryGetLicenseIdsForContainerAndTicket(ContainerSerial, ticketId, out var licenseIds);

            // Ticket license IDs are sent joined with ';', for example "a;b".
            AutoUpdateFileRequest? response = await RequestObject<AutoUpdateFileRequest, AutoUpdateFileRequestParameters>.PostAsync(
                new AutoUpdateFileRequestParameters
                {
                    Id               = ticketId,
                    Firmcode         = Firmcode,
                    CodeMeterActId   = CmActId,
                    Context          = stream.ToBase64(),
                    ContainerSerial  = ContainerSerial,
                    TicketLicenseIds = string.Join(';', licenseIds.Select(x => x.Id).ToArray())
                }, TestEnvironment);

            if (response == null)
            {
                LicensingCommunicationServer.Send(new LicenseException
                {
                    Message = $"Auto Update Request failed for {ticketId}"
                });
                return;
            }

            //If no data is available then return
            if (response.FileData == null)
            {
                LicensingCommunicationServer.Send(new LicenseException
                {
                    Message = $"Container {ContainerSerial} / {ticketId} no updates available."
                });
                return;
            }

            LicensingCommunicationServer.Send(new LicenseException
            {
                Message = $"Container {ContainerSerial} / {ticketId} importing license updates."
            });

            using var dataStream = response.FileData.GetStream();
            await ExecuteLicenseUpdateAsync(ticketId, dataStream.ToArray());
        }
        catch (Exception ex)
        {
            LicensingCommunicationServer.Send(new LicenseException
            {
                Message = $"Container {ContainerSerial} {ex}"
            });

            // A geofence error is detected only by this text in the exception message, and it
            // shuts down the whole WPF application. Other failures are only reported.
            if (ex.Message.Contains("returned geofence error", StringComparison.OrdinalIgnoreCase))
            {
                Application.Current.Shutdown();
            }
        }
    }

    private async Task ConfirmLicenseUpdateAsync(string ticketId)
    {
        if (!IsLocal) throw new Exception("This is only valid for local containers.");

        using MemoryStream stream = GetContextStream();

        var contextString = stream.ToBase64();

        var response = await RequestObject<ConfirmLicenseUpdateRequest, ConfirmLicenseUpdateParameters>.PostAsync(
            new ConfirmLicenseUpdateParameters
            {
                Id              = ticketId,
                ContainerSerial = ContainerSerial,
                Context         = contextString
            }, TestEnvironment);

        // Both a null response and a non-empty service error text are reported with the CodeMeter
        // last-error text, not the service's text.
        if (response == null || !string.IsNullOrEmpty(response.ReturnMessage.ErrorText))
        {
            var exText = CodeMeter._cmApi.CmGetLastErrorText();
            throw new Exception($"CMU Exception: {exText}");
        }

        // Ticket information is requested again after confirmation. The response is not used here.
        await RequestObject<TicketInformationRequest, TicketInformationParameters>.PostAsync(
            new TicketInformationParameters
            {
                Id = ticketId
            }, TestEnvironment);
    }

    #endregion

    public override string ToString() => ContainerSerial;

    public void Dispose()
    {
        m_handle?.Dispose();
        CodeMeter._cmApi.CmRelease(m_handle);
    }
}
