using System.ComponentModel;
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.Models;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;

namespace Application.TORRALIX.Bridge.Service.Api.Join;

/// <summary>
/// Get or set the join HX encoder. Will always return the current join HX encoder value.
/// </summary>
[Get("join/hx_encoder")]
[Post("join/hx_encoder")]
[DisplayName("Join HX Encoder")]
[Description("Get or set the join HX encoder. Will always return the current join HX encoder value.")]
public sealed class JoinHXEncoder(BridgeSettings subject) : BaseEndpoint<ConnectionModel>(subject.JoinModel, x => nameof(Subject.Encoder))
{
    /// <summary>
    /// When provided on a POST request with a valid encoder type (0 or 1), the join HX encoder type will be set.
    /// </summary>
    [DisplayName("HX Encoder")]
    [Parameter("value", false, "0", "0 or 1 where 0 = h.264, 1 = HEVC (h.265)")]
    [Description("When provided on a POST request, the join HX encoder type will be set.")]
    public string? HXEncoder { get; set; }

    /// <summary>
    /// Binds to the join model taken from the settings.
    /// </summary>
    protected override void Invoke(ServiceResponse serviceResponse)
    {
        var received = !string.IsNullOrEmpty(HXEncoder);
        var parsed = uint.TryParse(HXEncoder, out var state);
        // The range check must stay in step with the members of EncoderType, because the cast does
        // not check them. The reply has the form "0 : name".
        if (received && parsed && state is >= 0 and <= 1)
        {
            Subject.Encoder = (EncoderType)state;
            serviceResponse.SetContent($"{(uint)Subject.Encoder} : {Subject.Encoder}");
        }
        else
        {
            serviceResponse.SetContentAndError($"{(uint)Subject.Encoder} : {Subject.Encoder}", $"'{HXEncoder}' must be 0 or 1 where 0 = h.264, 1 = HEVC (h.265).");
        }
    }
}
