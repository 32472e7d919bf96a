/*
 * Parameters for fetching the license information file. The file is identified by the firmcode and
 * cmactid of a container type.
 */
using Framework.Licensing.Attributes;
using Framework.Licensing.TELDEVEL.MarketingAPI;

namespace Framework.Licensing.TELDEVEL.LicensingApi;

public sealed class LicenseInformationFileParameters : RequestParameters
{
    public LicenseInformationFileParameters()
    {

    }

    /// <summary>
    /// Copies both identifiers from the given container type, so a request can be built directly
    /// from it.
    /// </summary>
    public LicenseInformationFileParameters(TELDEVELContainerType containerType)
    {
        Firmcode = containerType.Firmcode;
        CodeMeterActId = containerType.CmActId;
    }

    [Parameter("firmcode")]
    public uint Firmcode { get; init; }

    [Parameter("cmactid")]
    public string CodeMeterActId { get; init; }
}
