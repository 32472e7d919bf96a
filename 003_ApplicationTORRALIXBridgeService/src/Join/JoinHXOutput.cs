using System.ComponentModel;
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.Models;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Join;

/// <summary>
/// Get or set the join HX output. Will always return the current join HX output value.
/// </summary>
[Get("join/hx_output")]
[Post("join/hx_output")]
[DisplayName("Join HX Output")]
[Description("Get or set the join HX output. Will always return the current join HX output value.")]
public sealed class JoinHXOutput(BridgeSettings subject) : BaseEndpoint<ConnectionModel>(subject.JoinModel, x => nameof(Subject.Output))
{
    /// <summary>
    /// When provided on a POST request with a valid HX output type (0, 1, or 2), the join HX output type will be set.
    /// </summary>
    [DisplayName("HX Output")]
    [Parameter("value", false, "0", "0, 1, or 2 where 0 = NDI | HX, 1 = NDI High Bandwidth, and 2 = Do Not Transcode")]
    [Description("When provided on a POST request, the join HX output type will be set.")]
    public string? HXOutput { get; set; }

    /// <summary>
    /// Binds to the join model taken from the settings.
    /// </summary>
    protected override void Invoke(ServiceResponse serviceResponse)
    {
        var received = !string.IsNullOrEmpty(HXOutput);
        var parsed = uint.TryParse(HXOutput, out var state);
        // This allows 0 to 2 before the cast to NDIOutputType. Adding an output type means
        // widening this range and the error text.
        if (received && parsed && state is >= 0 and <= 2)
        {
            Subject.Output = (TORRALIXOutputType)state;
            serviceResponse.SetContent($"{(uint)Subject.Output} : {Subject.Output}");
        }
        else
        {
            serviceResponse.SetContentAndError($"{(uint)Subject.Output} : {Subject.Output}", $"'{HXOutput}' must be 0, 1, or 2 where 0 = NDI | HX, 1 = NDI High Bandwidth, and 2 = Do Not Transcode.");
        }
    }
}
