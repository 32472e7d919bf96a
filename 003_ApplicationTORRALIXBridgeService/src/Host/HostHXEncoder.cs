/*
 * Gets or sets the HX encoder type on the HostModel nested in BridgeSettings. The posted text must
 * parse as an unsigned integer of 0 or 1, which is cast to EncoderType and stored. Both success
 * and error replies report the encoder as its number and name joined by " : ".
 */
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.Models;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Host;

/// <summary>
/// Host HX Encoder API endpoint. GET and POST.
/// </summary>
[Get("host/hx_encoder")]
[Post("host/hx_encoder")]
[DisplayName("Host HX Encoder")]
[Description("Get or set the host HX encoder. Will always return the current host HX encoder value.")]
public sealed class HostHXEncoder : BaseEndpoint<HostModel>
{
    public HostHXEncoder(BridgeSettings subject) : base(subject.HostModel, x => nameof(HostModel.Encoder))
    {
    }

    [DisplayName("HX Encoder")]
    [Parameter("value", false, "0", "0 or 1 where 0 = h.264, 1 = HEVC (h.265)")]
    [Description("When provided on a POST request, the host HX encoder type will be set.")]
    public string HXEncoder { get; set; }

    protected override void Invoke(ServiceResponse serviceResponse)
    {
        var itemFound = !string.IsNullOrEmpty(HXEncoder);
        var itemValid = uint.TryParse(HXEncoder, out var newItem);
        // Example: "1" is cast to EncoderType 1, and the reply reads "1 : " followed by that
        // member's name. "2" parses but is out of range.
        if (itemFound && itemValid && newItem is >= 0 and <= 1)
        {
            Subject.Encoder = (EncoderType)newItem;
            serviceResponse.SetContent($"{(uint)Subject.Encoder} : {Subject.Encoder}");
        }
        else
        {
            serviceResponse.SetContentAndError($"{(uint)Subject.Encoder} : {Subject.Encoder}", $"'{HXEncoder}' must be 0 or 1 where 0 = h.264, 1 = HEVC (h.265).");
        }
    }
}
