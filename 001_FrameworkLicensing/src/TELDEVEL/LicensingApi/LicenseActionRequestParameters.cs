/*
 * Fields shared by all license action requests. Subclasses add only their lcaction value, so one
 * remote function serves every action.
 */
using Framework.Licensing.Attributes;
using Framework.Licensing.TELDEVEL.MarketingAPI;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

public abstract class LicenseActionRequestParameters : RequestParameters
{
    #region Public Properties

    [Parameter("id")]
    public string Id { get; init; }

    /// <summary>
    /// A uint is never empty, so GetParameters always emits firmcode, even when its value is 0.
    /// </summary>
    [Parameter("firmcode")]
    public uint Firmcode { get; init; }

    [Parameter("context")]
    public string Context { get; init; }

    [Parameter("cmactid")]
    public string CodeMeterActId { get; init; }

    [Parameter("cmserial")]
    public string ContainerSerial { get; init; }

    [Parameter("ticketlicenseids")]
    public string TicketLicenseIds { get; init; }

    #endregion
}
