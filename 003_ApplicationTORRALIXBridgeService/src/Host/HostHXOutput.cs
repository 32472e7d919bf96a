/*
 * Gets or sets the HX output type on the HostModel that BridgeSettings holds, and that nested
 * model is the endpoint's Subject. A posted value that parses as an unsigned integer from 0 to 2
 * is cast to TORRALIXOutputType and stored. Both branches format the current output as its number,
 * " : ", then its enum name.
 */
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.Models;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Host;

/// <summary>
/// Host HX Output API endpoint. GET and POST.
/// </summary>
[Get("host/hx_output")]
[Post("host/hx_output")]
[DisplayName("Host HX Output")]
[Description("Get or set the host HX output. Will always return the current host HX output value.")]
public sealed class HostHXOutput : BaseEndpoint<HostModel>
{
    public HostHXOutput(BridgeSettings subject) : base(subject.HostModel, x => nameof(HostModel.Output))
    {
    }

    [DisplayName("HX Output")]
    [Parameter("value", false, "0", "0, 1, or 2 where 0 = NDI | HX, 1 = NDI High Bandwidth, and 2 = Do Not Transcode")]
    [Description("When provided on a POST request, the host HX output type will be set.")]
    public string HXOutput { get; set; }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        var itemFound = !string.IsNullOrEmpty(HXOutput);
        var itemValid = uint.TryParse(HXOutput, out var newItem);
        // Example: "2" is stored as output type 2. "3" parses yet fails the range check, so the
        // previous output is returned with the error.
        if (itemFound && itemValid && newItem is >= 0 and <= 2)
        {
            Subject.Output = (TORRALIXOutputType)newItem;
            serviceResponse.SetContent($"{(uint)Subject.Output} : {Subject.Output}");
        }
        else
        {
            serviceResponse.SetContentAndError($"{(uint)Subject.Output} : {Subject.Output}", $"'{HXOutput}' must be 0, 1, or 2 where 0 = NDI | HX, 1 = NDI High Bandwidth, and 2 = Do Not Transcode.");

        }
    }
}
